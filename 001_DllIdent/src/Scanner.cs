using System;
using System.IO;

namespace DllIdent
{
    public class Scanner
    {
        public string startdir;
        public string outfile;
        public string errors;
        public string[] scantext;
        public int scantextidx;
        public int format;
        public DirIO m_DirIO = new DirIO();
        /// <summary>
        /// These are bit flags. ShowAll = 7 is ShowVersion | ShowFileName | ShowDateModified.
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

        public void OutputScanResults()
        {
            // An empty outfile sends the report to the console. A non-empty name creates that file
            // or overwrites it.
            if (outfile.Length > 0)
            {
                using (StreamWriter w = new StreamWriter(outfile))
                {
                    w.Write("Version Information ");
                    w.WriteLine(DateTime.Now);
                    w.WriteLine("-------------------");

                    // Null entries are skipped, so a partly filled scantext array prints only its
                    // filled slots.
                    foreach (String file in scantext)
                    {
                        if (file != null)
                            w.WriteLine(file.ToString());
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
                        Console.WriteLine(file.ToString());
                }
            }
        }

        public void AsciiDump(ref string str)
        {
            str += string.Format("Startdir: {0}\n", startdir);
            str += string.Format("Outfile: {0}\n", outfile);
            str += string.Format("Format: {0}\n", format);
        }

        /// <summary>
        /// This returns four lines, a heading followed by three fields. Each field string already
        /// ends in "\n".
        /// </summary>
        public string[] AsciiDump()
        {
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
