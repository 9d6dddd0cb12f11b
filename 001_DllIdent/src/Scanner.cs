/*
 * Holds the scan settings and results. ScanDir first counts every file under startdir to size
 * scantext. ScanFolder then walks the same tree and writes one tab-separated line for each .dll
 * and .exe file, with the columns chosen by the bits of format. OutputScanResults prints a header
 * and the filled lines to outfile, or to the console when outfile is empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace DllIdent
{
    public class Scanner
    {
        public string startdir;
        public string outfile;
        public string errors;
        /// <summary>
        /// Slots are filled from index 0 up to scantextidx. Slots left over for non-module files
        /// stay null.
        /// </summary>
        public string[] scantext;
        public int scantextidx;
        public int format;
        public DirIO m_DirIO = new DirIO();
        /// <summary>
        /// Bit flags; ShowAll is the three display bits together (1|2|4).
        /// </summary>
        public enum ScanType {
            ShowDefault=0,
            ShowVersion=1,
            ShowFileName=2,
            ShowDateModified=4,
            ShowAll=7
        };

        public void Init()
        {
            this.startdir = "";
            this.outfile = "";
            this.errors = "";
            scantextidx = 0;
            format = 0;
        }

        /// <summary>
        /// Fills scantext with one line for each module (*.dll, *.exe) in startdir and all its
        /// subfolders. A folder that cannot be read is noted in errors and the scan goes on.
        /// </summary>
        public void ScanDir()
        {
            int numdirs = 0;
            int numfiles = 0;
            Int64 bytecount = 0;

            try
            {
                m_DirIO.GetDirElementCount(new DirectoryInfo(startdir), ref numdirs, ref numfiles, ref bytecount);
            }
            catch
            {
                // ScanFolder notes the folder that cannot be read.
            }

            // Sized to every file the counting pass reached, which includes the module files that
            // ScanFolder writes.
            scantext = new string[numfiles];
            scantextidx = 0;

            ScanFolder(startdir);
        }

        private void ScanFolder(string dir)
        {
            FileInfo[] files = null;

            try
            {
                foreach (string match in new string[] { "*.dll", "*.exe" })
                {
                    // files is replaced for each pattern, so within a folder the .dll lines come
                    // before the .exe lines, and a folder's own modules come before those of its
                    // subfolders.
                    m_DirIO.GetMatchingFiles(ref files, match, dir);
                    foreach (FileInfo file in files)
                    {
                        List<string> fields = new List<string>();

                        if ((format & (int)ScanType.ShowVersion) != 0)
                            fields.Add(FileVersionInfo.GetVersionInfo(file.FullName).FileVersion);
                        if ((format & (int)ScanType.ShowFileName) != 0)
                            fields.Add(file.FullName);
                        if ((format & (int)ScanType.ShowDateModified) != 0)
                            fields.Add(file.LastWriteTime.ToString());

                        // Fields always appear in the order version, name, date, whatever order
                        // the -s: letters had. A missing FileVersion becomes an empty field, and
                        // format 0 gives an empty line.
                        scantext[scantextidx++] = string.Join("\t", fields);
                    }
                }

                foreach (DirectoryInfo subdir in new DirectoryInfo(dir).GetDirectories())
                {
                    ScanFolder(subdir.FullName);
                }
            }
            catch (Exception e)
            {
                // A failure drops the rest of this folder, including its subfolders, but lines
                // already stored stay in scantext.
                errors += string.Format("{0}: {1}\n", dir, e.Message);
            }
        }

        public void OutputScanResults()
        {
            if (outfile.Length > 0)
            {
                using (StreamWriter w = new StreamWriter(outfile))
                {
                    w.Write("Version Information ");
                    w.WriteLine(DateTime.Now);
                    w.WriteLine("-------------------");

                    foreach (String file in scantext)
                    {
                        // Skips the null slots left over by the file count.
                        if (file != null)
                            w.WriteLine(file);
                    }
                }
            }
            else
            {
                Console.Write("Version Information ");
                Console.WriteLine(DateTime.Now);
                Console.WriteLine("-------------------");

                foreach (String file in scantext)
                {
                    if (file != null)
                        Console.WriteLine(file);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's string rather than replacing it.
        /// </summary>
        public void AsciiDump(ref string str)
        {
            str += string.Format("Startdir: {0}\n", startdir);
            str += string.Format("Outfile: {0}\n", outfile);
            str += string.Format("Format: {0}\n", format);
        }

        public string[] AsciiDump()
        {
            // Four lines: a title, then the three fields, each of which already ends in "\n".
            string[] rc = new string[4];
            int zz = 0;

            rc[zz++] = "Scanner State:";
            rc[zz++] = string.Format("Startdir: {0}\n", startdir);
            rc[zz++] = string.Format("Outfile: {0}\n", outfile);
            rc[zz++] = string.Format("Format: {0}\n", format);

            return (rc);
        }
    }
}
