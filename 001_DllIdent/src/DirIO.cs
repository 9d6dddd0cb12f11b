/*
 * Walks directory trees with System.IO. It can copy a tree file by file while logging each
 * destination path into ScreenInfo, and it can count the folders, files and total bytes below a
 * folder through ref counters that the caller owns. It can also list the files in one folder that
 * match a wildcard. Scanner uses the counting pass to size its result array, and it calls the
 * matching method once for each pattern in each folder. The recursive methods descend into
 * subfolders themselves, so callers pass only the top folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace DllIdent
{
    public class DirIO
    {
        private int numdirs;
        private int numfiles;
        private Int64 bytecount;

        /// <summary>
        /// Text log built line by line. UpdateScreenInfo appends one line ending in CR LF, and the
        /// InitScreenInfo overloads reset it.
        /// </summary>
        public string ScreenInfo;

        private void Init()
        {
            InitCounters();
            InitScreenInfo();
        }

        private void InitCounters()
        {
            numdirs = 0;
            numfiles = 0;
            bytecount = 0;
        }

        public void UpdateScreenInfo(string str)
        {
            ScreenInfo += str;
            ScreenInfo += "\r\n";
        }

        public void InitScreenInfo(string str)
        {
            ScreenInfo = str;
        }

        public void InitScreenInfo()
        {
            ScreenInfo = "";
        }

        /// <summary>
        /// Creates the destination if needed and copies every file of source over any same-named
        /// file there, logging each target path. It then recurses into each subfolder using a
        /// matching path under destination. Nothing here catches exceptions, so a failed copy ends
        /// the whole call.
        /// </summary>
        public void CopyDirectory(DirectoryInfo source, 
                                  DirectoryInfo destination)
        {
            if (!destination.Exists)
            { 
                destination.Create(); 
            }

            // Copy all files.
            FileInfo[] files = source.GetFiles();
            foreach (FileInfo file in files)
            {
                string filename = Path.Combine(destination.FullName,
                                               file.Name);
                file.CopyTo(filename, true);
                UpdateScreenInfo(filename);
            }

            // Process subdirectories.
            DirectoryInfo[] dirs = source.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                string destinationDir = 
                    Path.Combine(destination.FullName, dir.Name);
                // Call CopyDirectory() recursively.
                CopyDirectory(dir, new DirectoryInfo(destinationDir));
            }
        }

        /// <summary>
        /// Adds to the caller's counters rather than resetting them, so callers should start them
        /// at zero. A subfolder adds one to numdirs before its contents are counted, and each file
        /// adds one to numfiles and its Length to bytecount. For example, a folder with one 10-byte
        /// file and a subfolder holding a 5-byte file gives 1, 2, 15.
        /// </summary>
        public void GetDirElementCount(DirectoryInfo source,
                                       ref int numdirs,
                                       ref int numfiles,
                                       ref Int64 bytecount)
        {
            FileSystemInfo[] files = source.GetFileSystemInfos();

            foreach (FileSystemInfo file in files)
            {
                if (file is DirectoryInfo)
                {
                    numdirs += 1;
                    DirectoryInfo di = (DirectoryInfo)file;
                    GetDirElementCount(di, ref numdirs, ref numfiles, ref bytecount);
                }
                else
                    if (file is FileInfo)
                    {
                        numfiles += 1;
                        bytecount += ((FileInfo)file).Length;
                    }
            }

            return;
        }
        
        /// <summary>
        /// Does not look into subfolders: files receives only the matching entries directly in
        /// startdir, and the return value is 0.
        /// </summary>
        public int GetMatchingFiles(ref FileInfo[] files, string match, string startdir)
        {
            int rc = 0;
            DirectoryInfo topdir = new DirectoryInfo( startdir );

            files = topdir.GetFiles(match);

            return (rc);
        }

        /// <summary>
        /// Gives the folder that holds the running assembly's first module, which is not
        /// necessarily the process's current directory.
        /// </summary>
        static string GetWorkingDirectory()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Module[] modules = assembly.GetModules();
            String path = Path.GetDirectoryName(modules[0].FullyQualifiedName);

            return (path);
        }
    }
}
