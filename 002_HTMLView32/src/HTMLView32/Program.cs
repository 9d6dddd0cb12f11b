/*
 * Starts the help viewer: reads the mode and product numbers from the command line, creates or
 * attaches to a 4096-byte named shared-memory block, then runs Form1. The block starts with an
 * iMap header whose ready flag and data offset form the protocol; the form polls
 * IsMappedDataReady, reads the command with MappedData and releases it with ClearDataReady.
 * LoadPageIndexFromIni maps the current mode to an html file name using a per-product ini file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MappedFileInterface;
using System.IO;

namespace HTMLView32
{
    static class Program
    {
        /// <summary>
        /// Set from the command line and later changed by Mode and Product commands.
        /// </summary>
        public static int ProductNum;
        public static int ModeNum;

        public static uint ERROR_ALREADY_EXISTS = 183;
        public static uint k32err = 0;


        /// <summary>
        /// piMap and mem_buffer hold the same base address; the iMap header overlays the start of
        /// the mapped block.
        /// </summary>
        static unsafe MappedFileInterface.iMap* piMap= null;

        public static string HtmlFileName;

        public static unsafe byte* mem_buffer = null;



        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string []args)
        {

            int argcnt = args.Length;
            if (argcnt > 0)
            {
                if (args[0].Length > 0)
                {
                    // Trailing commas are removed, so "3," gives mode 3; an empty argument gives
                    // 0, and a non-numeric one makes int.Parse throw.
                    ModeNum = int.Parse(args[0].TrimEnd(','));
                }
                else
                {
                    ModeNum = 0;
                }

            }
            else
            {
                ModeNum = 0;
            }


            if (argcnt > 1)
            {
                if (args[1].Length > 0)
                    ProductNum = int.Parse(args[1]);
                else
                    ProductNum = 0;
            }
            else
            {
                ProductNum = 0;
            }

            // The mapping is set up before the form exists, since its constructor and timer read
            // it.
            SetupFileMap();

            Application.Run(new Form1());
        }



        // =========================================================
        // =========================================================
        // file mapping stuff

        unsafe static void SetupFileMap()
        {

            UInt32 fs = 0x04;
            bool newMap = true;


            // 0x04 is PAGE_READWRITE and the name lets another process open the same 4096-byte
            // block.
            IntPtr memFile = FileMapper32.Kernel32.CreateFileMapping(0xFFFFFFFF, 0, fs, 0, 4096, "HelpMessageBuf");
            // Read straight after the create call so an already existing block can be told apart
            // from a new one.
            k32err = FileMapper32.Kernel32.GetLastError();

	        // Need to check for previous running instance
	        if (k32err == ERROR_ALREADY_EXISTS) 
		        newMap = false;


            // 0x0002 is FILE_MAP_WRITE; the whole 4096-byte block is mapped from offset 0.
            mem_buffer = (byte*) FileMapper32.Kernel32.MapViewOfFile(memFile, 0x0002, 0, 0, 4096).ToPointer();

            // Only a newly created block gets DataOffset 256 and DataReady 0; a block that already
            // existed keeps the header set by the other process.
            piMap = (iMap*)mem_buffer;


            k32err = FileMapper32.Kernel32.GetLastError();

            // was an error returned
            if (mem_buffer == null)
            {
                k32err = FileMapper32.Kernel32.GetLastError();
                return;
            }

		    // Don't initialize if we connected to an existing memory mapping
		    if(newMap)
		    {
			    (*piMap).DataOffset =256;
			    (*piMap).DataReady = 0;
            }
        }

        /// <summary>
        /// A nonzero DataReady byte means a command is waiting; 0 is returned when the block was
        /// never mapped.
        /// </summary>
        unsafe public static int IsMappedDataReady()
        {
            if (mem_buffer != null)
            {
                return (*piMap).DataReady;
            }
            return 0;
        }

        // Returns the NUL-terminated ASCII command stored at DataOffset.
        unsafe public static string MappedData()
        {
            // With DataOffset 256 the text starts exactly at Command, since the header fields
            // before it take 2+1+3+250 = 256 bytes.
            return new string((sbyte*)(mem_buffer + (*piMap).DataOffset));
        }

        unsafe public static void ClearDataReady()
        {
            if (mem_buffer != null)
                (*piMap).DataReady = 0;
        }




        // Loads html page data from parameters from a hard coded index file to select the html page to load.
        public static void LoadPageIndexFromIni()
        {
            // Reads Help<ProductNum>.ini of "index,page" lines, skipping blanks and lines starting
            // with '#'. Any failure, such as a missing file, a non-numeric index, a duplicate
            // index, a line without a comma or no entry for ModeNum, sets "Invalid.html"; an empty
            // file leaves HtmlFileName unchanged.
            Dictionary<int,string> pageTable = new Dictionary<int,string>();


            string fpath;
            fpath = Form1.GetWorkingDirectory();
        
            if (fpath.Length == 1)
            {
                fpath = "";
            }




            // For example product 2 in "C:\Help" gives "C:\Help\Help2.ini".
            string inifname = string.Format("{0}\\Help{1}.ini", fpath, ProductNum);

            


            try
            {


                using (StreamReader sr = File.OpenText(inifname))
                if (-1 != sr.Peek())
                {
                    while (!sr.EndOfStream)
                    {
                        string inputString = sr.ReadLine();

                        inputString = inputString.Trim();

                        if ((inputString.Length > 0) && (inputString[0] != '#')) // NOT a comment // valid data
                        {
                            // "3, RunMode.html" gives index 3 and " RunMode.html", trimmed later;
                            // text after a second comma is not used.
                            string[] data = inputString.Split(new char[] { ',' });
                            int index = int.Parse(data[0]); // index is first listed

                            pageTable.Add(index, data[1]);
                        }

                    }

                    HtmlFileName = pageTable[ModeNum];
                    HtmlFileName = HtmlFileName.Trim();
                }
            }
            catch
            {
                HtmlFileName = "Invalid.html";
            }
        }




    }



    

}




namespace MappedFileInterface
{

	/// <summary>
	/// Header at the start of the shared block that both processes read, so field order and sizes
	/// must stay fixed; the 256 bytes before Command match the offset set for a new block.
	/// </summary>
	public struct iMap
	{
		public UInt16 DataOffset;  //first in struct for backward compatability
		public byte DataReady;
        public unsafe fixed byte Reserved1[ 3];
        public unsafe fixed byte Info[250];
        public unsafe fixed byte Command[1024];
	}

}
