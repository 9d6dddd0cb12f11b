/*
 * Tests the DllIdent command-line tool by running it under Mono against a throwaway folder tree
 * and parsing the report it prints or writes. Each test gets a fresh instance, so the constructor
 * builds a new tree in a unique temp folder and Dispose deletes it. Run starts the tool and
 * returns its console text, and Report turns that text into rows of tab-separated fields below the
 * heading. The tests check which modules appear, which fields each row carries, and where the
 * report goes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    // Runs the built DllIdent.exe under Mono over a folder with a module at the top, one in a
    // subfolder whose name has a space, and a text file.
    public class DllIdentTests : IDisposable
    {
        static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A new Guid per instance keeps the folders of separate tests apart.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "dllident-" + Guid.NewGuid().ToString("N"));
        readonly string topModule, subModule;

        public DllIdentTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "sub dir"));
            topModule = Path.Combine(root, "DllIdent.exe");
            subModule = Path.Combine(root, "sub dir", "xunit.assert.dll");
            File.Copy(Path.Combine(BinDir, "DllIdent.exe"), topModule);
            File.Copy(Path.Combine(BinDir, "xunit.assert.dll"), subModule);
            File.WriteAllText(Path.Combine(root, "notes.txt"), "not a module");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        static string Run(string workdir, string arguments)
        {
            // The tool's path is quoted so it survives a space in the build folder; the arguments
            // go through as given, so callers quote folders themselves.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, "DllIdent.exe") + "\" " + arguments);
            info.WorkingDirectory = workdir;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // MONO_IOMAP makes Mono resolve Windows-style path names, which the tool may produce
            // or accept.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                // Output is read to the end before waiting, so a full pipe cannot block the child
                // while this thread waits for it to exit.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        // The lines after the heading, each split into its tab-separated fields.
        static string[][] Report(string text)
        {
            string[] lines = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int heading = Array.FindIndex(lines, l => l.StartsWith("Version Information "));
            // Passing the whole text as the message shows the tool's output when the heading is
            // missing.
            Assert.True(heading >= 0, text);
            Assert.Equal("-------------------", lines[heading + 1]);
            return lines.Skip(heading + 2).Select(l => l.Split('\t')).ToArray();
        }

        [Fact]
        public void ReportListsEveryModuleOfTheTreeOnTheConsole()
        {
            // "-s:f" asks for the full path after the version, so each row is {version, path}.
            string[][] lines = Report(Run(root, "-d:\"" + root + "\" -s:f -o:"));

            Assert.Equal(2, lines.Length);
            Assert.Contains(new[] { "1.0.0.0", topModule }, lines);
            Assert.Contains(new[] { FileVersionInfo.GetVersionInfo(subModule).FileVersion, subModule }, lines);
        }

        [Fact]
        public void ScanTypeLettersAddFieldsAndUnknownOnesAreIgnored()
        {
            // With "d", the second field is the write time in this machine's default format; "x"
            // and "z" must add nothing.
            string[][] lines = Report(Run(root, "-d:\"" + root + "\" -s:dxz -o:"));

            Assert.Contains(new[] { "1.0.0.0", File.GetLastWriteTime(topModule).ToString() }, lines);
        }

        [Fact]
        public void OutputFileGetsTheReportInsteadOfTheConsole()
        {
            // An empty console plus two rows in the file shows the report moved. report.txt sits
            // inside root but is not counted as a module.
            Assert.Equal("", Run(root, "-d:\"" + root + "\" -o:report.txt"));
            Assert.Equal(2, Report(File.ReadAllText(Path.Combine(root, "report.txt"))).Length);
        }

        [Fact]
        public void StartFolderSplitOverArgumentsIsJoined()
        {
            // The folder is left unquoted, so "sub dir" reaches the tool as two arguments. The
            // single version-only row shows it joined them back into one path.
            string[][] lines = Report(Run(root, "-d:" + root + "/sub dir -o:"));

            Assert.Equal(new[] { FileVersionInfo.GetVersionInfo(subModule).FileVersion }, lines.Single());
        }

        [Fact]
        public void MissingStartFolderStillGivesTheReport()
        {
            // Run still asserts exit code 0, and the heading is still printed, just with no rows.
            Assert.Empty(Report(Run(root, "-d:\"" + root + "/missing\" -o:")));
        }

        [Fact]
        public void NoRecognisedOptionShowsUsageThenScansTheCurrentFolderIntoVersionInf()
        {
            string output = Run(root, "unknown");

            // The usage text comes first on the console. The report then goes to version.inf in
            // the working folder, which is root here.
            Assert.StartsWith("DllIdent Version 1.00", output);
            Assert.Equal(2, Report(File.ReadAllText(Path.Combine(root, "version.inf"))).Length);
        }
    }
}
