/*
 * A help viewer window that starts hidden and is driven by another process through shared memory.
 * A 50 ms timer drains commands of the form "code,args" from Program's mapped buffer, parses them,
 * and dispatches each to a handler that navigates the browser, moves or resizes the window, shows
 * or hides it, or posts keystrokes. Position and size fields are shared: MoveTo applies them, and
 * the timer uses their centre to pick the window that receives posted keys. The help page comes
 * from Program, which maps the current mode and product to a file name through an ini file. The
 * window can also be dragged by the mouse, and a double-click exits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HTMLView32
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Window message codes posted to the target window to simulate key presses.
        /// </summary>
        const int WM_KEYDOWN = 0x100;
        const int WM_KEYUP = 0x0101;
        const int WM_CHAR = 0x0102;

        /// <summary>
        /// Window geometry used by MoveTo and by the timer to find the target window; a Size
        /// command changes only the stored width and height, which take effect at the next Locate.
        /// </summary>
        int m_Width = 685;
        int m_Height = 406;
        int m_Left = 4;
        int m_Top = 20;


        /// <summary>
        /// Incremented by the click, key and mouse handlers.
        /// </summary>
        int i;


        private int m_Mode;
        private int m_Product;
        /// <summary>
        /// Handle of the window under the centre of the stored geometry, refreshed before each
        /// command and used as the destination of posted keys.
        /// </summary>
        int m_hWnd;
        /// <summary>
        /// Index into Next_Clicked's page list; wraps back to 0 after the last page.
        /// </summary>
        int curfile;

        /// <summary>
        /// Client coordinates of the last mouse-down, valid only while haveFirstPoint is true
        /// during a drag.
        /// </summary>
        Point firstPoint;
	    bool haveFirstPoint;

        /// <summary>
        /// The first timer tick hides the window that Application.Run has just shown, so the viewer
        /// stays invisible until a Show command.
        /// </summary>
        bool m_FirstTime = true;



        /// <summary>
        /// Numeric codes sent as the first comma-separated field of a shared-memory command; codes
        /// not listed here are ignored by the timer's switch.
        /// </summary>
        enum Cmds : int {	Invalid=0,
						Exit = 254,
						File = 10,
						Locate = 20,
						Mode = 30,
						Next = 40,
						Product = 50,
						Text = 60,
						Size = 70,
						Up = 80,
						Down = 90,
                        Previous = 100,
                        Show = 110,
                        Hide = 120,
					};

        // Constructor of class.
        public Form1()
        {
            i = 0;
            InitializeComponent();
            // Loads the page for the mode and product parsed in Main before the form is first
            // shown.
            LoadFileFromTable(Program.ModeNum, Program.ProductNum);
            TopMost = false;
            this.BringToFront();


            m_FirstTime = true;
        }


        /// <summary>
        /// Returns the directory of the first module of the running assembly, i.e. the folder
        /// holding the executable; the html and ini paths are built from it.
        /// </summary>
        public static string GetWorkingDirectory()
        {
            string wrkFilePath;

            System.Reflection.Assembly Asm = System.Reflection.Assembly.GetExecutingAssembly();

            System.Reflection.Module[] m = Asm.GetModules();
            wrkFilePath = System.IO.Path.GetDirectoryName(m[0].FullyQualifiedName);
            return wrkFilePath;
        }



        private static string GetWebCurrentWorkingPath(string strAppDir)
        {
            string strTrimChar = "\\";
            char[] chrTrimChars;
            string strTemp;

            chrTrimChars = strTrimChar.ToCharArray();
            strAppDir = strAppDir.Trim(chrTrimChars);

            strTemp = "file:///" + strAppDir;
            return strTemp;
        }

        /// <summary>
        /// Replaces the browser contents with an inline HTML error page naming the file that could
        /// not be opened.
        /// </summary>
        private void ErrFileNotFound(string filename)
        {
            string msg;

            msg = "<font size=\"6\" color=\"DarkRed\">";
            msg += "<b> Error:</b><br><hr align=\"center\">";
            msg += "</font>";
            msg += "<center>";
            msg += "<font size=\"5\" color=\"Black\">";
            msg += "Unable to find the following HELP document:<br>";
            msg += "<br><b>";
            msg += filename;
            msg += "</b>.<br><br>";
            msg += "<hr align=\"center\">";
            msg += "Try shutting the system off and restarting.  If this fails to correct ";
            msg += "the problem, re-install the system or obatin and install an update.";
            msg += "</font>";
            msg += "</center>";
            webBrowser1.DocumentText = msg;
        }

        /// <summary>
        /// The page name is taken from Program.HtmlFileName, which LoadPageIndexFromIni fills from
        /// Program.ModeNum and Program.ProductNum, so callers set those statics before calling.
        /// </summary>
        public void LoadFileFromTable(int mode, int product)
        {

            Program.LoadPageIndexFromIni();
            //
            // look up the destination HTML path and filename.
            //

            //
            // get the full path to executable
            //
            string fpath;

            fpath = GetWorkingDirectory();


                // A directory shorter than two characters is dropped, leaving the page path to
                // start with a backslash.
                if (fpath.Length < 2)
                {
                    fpath = "";
                }

            // For example "C:\Help" and "RunMode.html" give "C:\Help\RunMode.html", which Uri
            // accepts as an absolute file path.
            fpath = fpath + '\\' + Program.HtmlFileName; 

	        try 
	        {	        	
                // If the path cannot form a Uri or Navigate throws, the error page shows the path
                // that was tried.
                Uri myUri = new Uri(fpath);

                webBrowser1.Navigate(myUri);
	        }
	        catch
	        {
                ErrFileNotFound(fpath);
	        }
            

        }


        private void Form1_DoubleClick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void Form1_Click(object sender, EventArgs e)
        {

            i++;
        }



        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {

            i++;

            // KeyData includes modifier keys, so only the plain L, S and H keys match; Shift+S,
            // for example, falls to default.
            switch (e.KeyData)
            {
                case Keys.L:
                    Uri myUri;

                    myUri = new Uri("http://www.google.com/");
                    this.webBrowser1.Navigate(myUri);

                    break;

                case Keys.S:

                        ShowWindow("");

                    break;

                case Keys.H:

                        HideWindow("");

                    break;

                default:

                    break;
            }



        }

        /// <summary>
        /// Starts a drag: the press point is stored in client coordinates and MouseMove shifts the
        /// window by the cursor's offset from it.
        /// </summary>
        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            firstPoint.X = e.X;
            firstPoint.Y = e.Y;
            haveFirstPoint = true;

            i++;
        }

        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if(haveFirstPoint)
            {
                // Because the window moves with the cursor, the press point stays at the same
                // client position; pressing at (10,10) and moving to (15,12) shifts the window by
                // (5,2).
                Size offset = default(Size);
                Point location = default(Point);
                offset.Width = e.X - firstPoint.X;
                offset.Height = e.Y - firstPoint.Y;

                location.Y = this.Top + offset.Height;
                location.X = this.Left + offset.Width;
                this.Left = location.X;
                this.Top = location.Y;
            }

            i++;
        }

        private void Form1_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends the drag, so later moves no longer shift the window.
            haveFirstPoint = false;

            i++;
        }

        private void Form1_MouseLeave(object sender, EventArgs e)
        {


            i++;
        }

        // Event handler.
        private void button1_Click(object sender,
            EventArgs e)
        {
            webBrowser1.Navigate(
                new Uri("http://www.google.com"));
        }

        // Event handler.
        private void button2_Click(object sender,
            EventArgs e)
        {
            Uri myUri = new Uri("file:///test.html");
            try
            {

                webBrowser1.Navigate(myUri);
            }
            catch
            {
                ErrFileNotFound(myUri.AbsoluteUri);
            }
        }



        /// <summary>
        /// Cycles through six fixed pages in the executable's HTML folder, showing the current one
        /// and then advancing.
        /// </summary>
        private void Next_Clicked(object sender, System.EventArgs e)
        {
            string[] pagelist = {
                                		@"HTML\SelectMode.html",
		                                @"HTML\RunMode.html",
		                                @"HTML\DROMode.html",
		                                @"HTML\ProgramMode.html",
		                                @"HTML\ProgramIO.html",
		                                @"HTML\MathHelp.html"
                                };

            string filepath,filename;

            filepath = GetWorkingDirectory();

            filename = filepath + '\\' + pagelist[curfile];

            Uri myUri;


	        try 
	        {	        	
                myUri = new Uri(filename);
                webBrowser1.Navigate(myUri);
	        }
	        catch
	        {
                ErrFileNotFound(filename);
	        }


            // The index advances even when navigation failed, so the next click moves on to the
            // following page.
            curfile++;

            if (curfile >= pagelist.Length)
            {
                curfile = 0;
            }

        }



        private void button3_Click(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            Application.Exit();
        }


        // =========================================================
        // =========================================================
        // file mapping stuff

        public void ParseCmdData(string data, out int cmd, out string args)
        {
            int idx;

            args = "";

            // Splits at the first comma only; "20,100,200" yields cmd 20 and args "100,200", and
            // input without a comma yields args "". int.Parse throws if the part before the comma
            // is not an integer, though surrounding spaces are allowed.
            idx = data.IndexOf(',');

            string scmd;

            if (idx == -1)
                scmd = data;
            else
            {
                scmd = data.Substring(0, idx);

                args = data.Substring(idx + 1);
            }

            cmd = int.Parse(scmd);

            args = args.Trim();
        }

        public void ExitApp(string args)
        {
            Application.Exit();
        }

        /// <summary>
        /// args is used as a full path or URI; on any failure the error page names it.
        /// </summary>
        public void ShowFile(string args)
        {
            try 
	        {	        	
                Uri myUri = new Uri(args);
                webBrowser1.Navigate(myUri);

                this.BringToFront();
	        }
	        catch
	        {
                ErrFileNotFound(args);
	        }
        }

        /// <summary>
        /// Expects "x,y"; with fewer than two parts the previous position is reused. Width and
        /// height are always reapplied, so "100,50" with default sizes gives a 685x406 window at
        /// (100,50).
        /// </summary>
        public void MoveTo(string args)
        {
            string[] strarray;
            char[] sepstr = { ',' };
            strarray = args.Split(sepstr);
            if (strarray.Length > 1)
            {
                m_Left = int.Parse(strarray[0]);
                m_Top = int.Parse(strarray[1]);
            }
            this.Left = m_Left;
            this.Top = m_Top;

            this.Width = m_Width;
            this.Height = m_Height;
        }

        /// <summary>
        /// Records the mode in Program and reloads the page, which rereads Help&lt;product&gt;.ini.
        /// </summary>
        public void ShowModeHelp(string args)
        {
            m_Mode = int.Parse(args);
            Program.ModeNum = m_Mode;
            this.BringToFront();
	        LoadFileFromTable(Program.ModeNum, Program.ProductNum);

        }
        public void TabForward(string args)
        {
            // Virtual-key 9 is Tab; a key-down and key-up pair moves focus forward in the target
            // window.
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYDOWN, 9, 0);
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYUP, 9, 0);
        }
        public void TabBack(string args)
        {
            // Virtual-key 16 is Shift; pressing Shift around a Tab press produces Shift+Tab,
            // moving focus backward.
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYDOWN, 16, 0);
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYDOWN, 9, 0);
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYUP, 9, 0);
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYUP, 16, 0);
        }

        public void SetProduct(string args)
        {
            // Only records the product; it takes effect the next time LoadFileFromTable reads the
            // ini file.
            m_Product = int.Parse(args);
            Program.ProductNum = m_Product;

        }

        /// <summary>
        /// Only stores the size; MoveTo applies it on the next Locate command.
        /// </summary>
        public void SetWindowSize(string args)
        {
            string[] strarray;
            char[] sepstr = { ',' };
            strarray = args.Split(sepstr);
            if (strarray.Length > 1)
            {
                m_Width = int.Parse(strarray[0]);
                m_Height = int.Parse(strarray[1]);
            }

        }


        public void ShowText(string args)
        {
            // args is everything after the first comma, so commas inside the text are kept and the
            // text is rendered as HTML.
            webBrowser1.DocumentText = args;
        }

        public void ShowInvalidCommand(string args)
        {
            string txt;
            txt = @"Invalid command";
            webBrowser1.DocumentText = txt;
        }

        public void ScrollDown(string args)
        {
            IntPtr hwnd;
            hwnd = this.webBrowser1.Handle;


            // Virtual-key 34 is Page Down, posted to the window found under the viewer's centre.
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYDOWN, 34, 0);


        }

        public void ScrollUp(string args)
        {

            // Virtual-key 33 is Page Up.
            FileMapper32.Kernel32.PostMessage(m_hWnd, WM_KEYDOWN, 33, 0);

        }

        public void ShowWindow(string args)
        {
            this.Visible = true;
            webBrowser1.Visible = true;
            this.BringToFront();
        }

        public void HideWindow(string args)
        {
            webBrowser1.Visible = false;
            this.Visible = false;
        }



        /// <summary>
        /// Each pass of the loop takes one command: it checks the ready flag, refreshes the target
        /// window, parses and dispatches the command, then clears the flag. The loop stops once the
        /// flag reads zero, so the writer must wait for the flag to clear before placing the next
        /// command in the single buffer.
        /// </summary>
        unsafe private void timer1_Tick(object sender, EventArgs e)
        {

            if (m_FirstTime)
            {
                m_FirstTime = false;
                HideWindow("");
            }

            unsafe
            {
                for (; ; )
                {
                    if (Program.IsMappedDataReady() <= 0)
                        break;

                    // With the default geometry the probe point is (4+685/2, 20+406/2) = (346,
                    // 223).
                    m_hWnd = FileMapper32.Kernel32.WindowFromPoint(m_Left +m_Width/2, m_Top +m_Height/2);


                    string args;
                    int cmd;

                    ParseCmdData(Program.MappedData(), out cmd, out args);

                    switch (cmd)
                    {
                        case (int)Cmds.Invalid:
                            ShowInvalidCommand(args);
                            break;

                        case (int)Cmds.Down:
                            ScrollDown(args);
                            break;
                        case (int)Cmds.Exit:
                            ExitApp(args);
                            break;
                        case (int)Cmds.File:
                            ShowFile(args);
                            break;
                        case (int)Cmds.Locate:
                            MoveTo(args);
                            break;
                        case (int)Cmds.Mode:
                            ShowModeHelp(args);
                            break;
                        case (int)Cmds.Next:
                            TabForward(args);
                            break;
                        case (int)Cmds.Previous:
                            TabBack(args);
                            break;
                        case (int)Cmds.Product:
                            SetProduct(args);
                            break;
                        case (int)Cmds.Text:
                            ShowText(args);
                            break;
                        case (int)Cmds.Size:
                            SetWindowSize(args);
                            break;
                        case (int)Cmds.Up:
                            ScrollUp(args);
                            break;

                        case (int)Cmds.Show:
                            ShowWindow(args);
                            break;

                        case (int)Cmds.Hide:
                            HideWindow(args);
                            break;

                        default:
                            break;

                    }

                    // Clearing the flag after the handler tells the writing process that the
                    // buffer can take the next command.
                    Program.ClearDataReady();
                }
            }
        }

        private void Form1_Leave(object sender, EventArgs e)
        {

        }

        private void Form1_MouseLeave_1(object sender, EventArgs e)
        {
            // Leaving the form with the mouse drops the always-on-top state.
            TopMost = false;
        }

    }
}
