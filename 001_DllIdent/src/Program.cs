/*
 * Entry point of a command-line tool that reports details of the .dll and .exe files under a
 * folder. Main presets the shared Scanner to write version.inf, show file versions and start in
 * the current folder. ParseArgs then overrides those fields from the -d:, -s: and -o: options. The
 * scan and output run whether or not parsing recognized anything; when it recognized nothing, the
 * help text is printed first.
 */
using System;

namespace DllIdent
{
    class Program
    {
        /// <summary>
        /// Single Scanner shared by every static method here. ParseArgs fills its fields, and the
        /// later steps read them.
        /// </summary>
        public static Scanner m_Scanner = new Scanner();

        [STAThread]
        static int Main(string[] args)
        {
            int returncode = 0;
            // These defaults hold unless an option overrides them. Because -s: letters are ORed
            // onto this preset, the version column stays on whatever letters are given.
            m_Scanner.outfile = "version.inf";
            m_Scanner.format = (int)Scanner.ScanType.ShowVersion;
            m_Scanner.startdir = ".\\";

            // Both branches run the same scan. A false result, which includes having no arguments
            // at all, only adds the help text.
            if (ParseArgs(ref args))
            {
                SetScanOptions();
                ScanFiles();
                returncode = OutputResults();
            }
            else
            {
                ShowHelp();
                SetScanOptions();
                ScanFiles();
                returncode = OutputResults();
            }

            return (returncode);
        }

        public static void ShowHelp()
        {
            Console.WriteLine("DllIdent Version 1.00 - show the version info for modules.");
            Console.WriteLine();
            Console.WriteLine("example");
            Console.WriteLine("     DllIdent -o:scan.txt -d:C:\\temp -s:vfd" );
            Console.WriteLine();
            Console.WriteLine("command");
            Console.WriteLine("     DllIdent [-o:outfile.txt] [-s:[v][f][d][a]] [-d:startdir]");
            Console.WriteLine();
            Console.WriteLine("details ");
            Console.WriteLine("    -o:file sets the output to file. Stdout is used otherwise.");
            Console.WriteLine("    -s:vfd sets the scan type. a = all, v = version, f = filename, d = date.");
            Console.WriteLine("       v, f, and d can be combined.  eg: vf menas version then filename.");
            Console.WriteLine("    -d:dir sets the starting dir for the recursive scan for files.");
            Console.WriteLine();
        }

        /// <summary>
        /// Returns true once any -d:, -s: or -o: option is seen, and skips other arguments
        /// silently. Repeating -d: or -o: lets the later value win, while repeating -s: only adds
        /// more flags.
        /// </summary>
        static bool ParseArgs(ref string[] args)
        {
            bool rc = false;
            string s;
            char c;

            for (int ix = 0; ix < args.Length; ix += 1)
            {
                s = args[ix];
                if (s.StartsWith("-d:"))
                {
                    string buf = s.Substring(3);
                    // A path may arrive split across several arguments, so the following
                    // non-option words are joined back on and ix moves past them.
                    ParseMultiLine(args, ref ix, ref buf);
                    m_Scanner.startdir = buf;
                    rc = true;
                } else
                    if (s.StartsWith("-s:"))
                    {   /* view flags */
                        rc = true;
                        // Each letter after "-s:" sets one bit, and unknown letters, including
                        // 'e', are ignored. For example, -s:fd adds 2 and 4 to the preset 1,
                        // giving 7.
                        for (int zz = 3; zz < s.Length; /* NOOP */)
                        {
                            c = s[zz++];
                            switch (c)
                            {
                                case 'a':
                                    m_Scanner.format |= (int)Scanner.ScanType.ShowAll;
                                    break;
                                case 'f':
                                    m_Scanner.format |= (int)Scanner.ScanType.ShowFileName;
                                    break;
                                case 'v':
                                    m_Scanner.format |= (int)Scanner.ScanType.ShowVersion;
                                    break;
                                case 'd':
                                    m_Scanner.format |= (int)Scanner.ScanType.ShowDateModified;
                                    break;
                                case 'e':
                                default:
                                    break;
                            }
                        }
                    }
                    else
                        if (s.StartsWith("-o:"))
                        {   /* output file */
                            rc = true;
                            string buf = s.Substring(3);
                            ParseMultiLine(args, ref ix, ref buf);
                            m_Scanner.outfile = buf;
                        }
            }

            return (rc);
        }

        /// <summary>
        /// This appends each following argument, joined by a single space, until one is empty or
        /// starts with '-' or the arguments run out. i is left on the last consumed argument so the
        /// caller's ix += 1 lands on the next option. For example, "-d:C:\My" "Docs" "-s:v" gives
        /// "C:\My Docs", with i on "Docs".
        /// </summary>
        static void ParseMultiLine(string[] args, ref int i, ref string strbuf)
        {
            for (int zz = i + 1; zz < args.Length; /* NOOP */ )
            {
                if (args[zz].Length == 0 || args[zz][0] == '-')
                {   /* multi line args stop at '-' or an empty arg */
                    break;
                }
                else
                {
                    strbuf += " " + args[zz++];
                    i += 1;
                }
            }
        }

        static void SetScanOptions()
        {
            m_Scanner.AsciiDump();
        }

        static void ScanFiles()
        {
            m_Scanner.ScanDir();
        }

        /// <summary>
        /// Returns 0. An exception thrown while writing the output is not caught here.
        /// </summary>
        static int OutputResults()
        {
            int rc = 0;

            m_Scanner.OutputScanResults();

            return (rc);
        }
    }
}
