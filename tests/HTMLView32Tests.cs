/*
 * Drives the HTMLView32 viewer in two ways. In-process, it runs the viewer's entry point on an STA
 * thread and writes commands into the shared buffer. Out of process, it starts the built viewer
 * and a sender program and reads the viewer's standard error. Form state is read on the UI thread
 * through On. Send waits until the viewer's timer clears DataReady, so each command is carried out
 * before the next one is written. The shared collection makes xUnit run the in-process and
 * out-of-process classes one after the other, never at the same time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HTMLView32;
using Xunit;

namespace Tests
{
    // Starts the viewer as its Main does, on a thread of its own, for mode 2 of product 0.
    public class ViewerFixture : IDisposable
    {
        public readonly Form1 Form;
        readonly Thread thread;

        public ViewerFixture()
        {
            // The arguments "2," and "0" match what the command line "2, 0" splits into.
            thread = new Thread(() => typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "2,", "0" } }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Waits for the first open form, then for it to become visible, so tests never see the
            // form half-created.
            Form = (Form1)Viewer.WaitFor(() => Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);
            Viewer.WaitFor(() => Viewer.On(Form, () => Form.Visible) ? null : "hidden");
        }

        public void Dispose()
        {
            // The test named ExitEndsTheViewer shows that "254" closes the viewer, which lets the
            // thread's message loop return before Join.
            Viewer.Send("254");
            thread.Join(10000);
        }
    }

    // Both classes use the one buffer HelpMessageBuf, so they take turns.
    [Collection("HelpMessageBuf")]
    public class Viewer : IClassFixture<ViewerFixture>
    {
        readonly Form1 form;

        public Viewer(ViewerFixture fixture)
        {
            form = fixture.Form;
        }

        internal static object WaitFor(Func<object> found)
        {
            // Polls 200 times at 50 ms, giving up after about ten seconds with a TimeoutException.
            for (int tries = 0; tries < 200; tries++)
            {
                object result = found();
                if (result != null)
                    return result;
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        internal static T On<T>(Form form, Func<T> read)
        {
            // Invoke runs read on the form's UI thread, because WinForms controls must not be read
            // from the test thread.
            return (T)form.Invoke(read);
        }

        // Writes a command into the shared buffer as the driving program does and waits until
        // the viewer's timer has taken it.
        internal static unsafe void Send(string command)
        {
            // The command goes DataOffset bytes past the start of the mapped header. Each char is
            // cast to one byte, so only single-byte text such as digits and commas fits.
            byte* cmd = Program.mem_buffer + ((MappedFileInterface.iMap*)Program.mem_buffer)->DataOffset;
            for (int i = 0; i < command.Length; i++)
                cmd[i] = (byte)command[i];
            cmd[command.Length] = 0;
            ((MappedFileInterface.iMap*)Program.mem_buffer)->DataReady = 1;
            // The NUL terminator and the command bytes are written before DataReady is set, so the
            // viewer never reads a half-written command.
            WaitFor(() => Program.IsMappedDataReady() == 0 ? "taken" : null);
        }

        [Fact]
        public void StartShowsThePageThatTheIniFileNamesForTheMode()
        {
            Assert.Equal(@"HTML\DROMode.html", Program.HtmlFileName);
        }

        [Fact]
        public void MissingIniFileOrModeGivesTheInvalidPage()
        {
            Send("50,9");
            Send("30,1");
            // Each case restores the last good value afterwards, so "50,0" and the final "30,2"
            // return the shared form to the state the start test expects, whatever order the tests
            // run in.
            Assert.Equal("Invalid.html", Program.HtmlFileName);
            Send("50,0");
            Send("30,42");
            Assert.Equal("Invalid.html", Program.HtmlFileName);
            Send("30,2");
        }

        [Fact]
        public void CommandsFromTheSharedBufferAreCarriedOut()
        {
            Send("70,300,200");
            Send("20,40,60");
            // The size comes from "70,300,200" and the position from "20,40,60", giving Bounds
            // (40, 60, 300, 200).
            Assert.Equal(new System.Drawing.Rectangle(40, 60, 300, 200), On(form, () => form.Bounds));
            Send("110");
            Assert.True(On(form, () => form.Visible));
            Send("120");
            Assert.False(On(form, () => form.Visible));
            Send("30,5");
            Assert.Equal(@"HTML\MathHelp.html", Program.HtmlFileName);
            Send("30,2");
        }

        [Fact]
        public void CommandDataSplitsIntoNumberAndArguments()
        {
            int cmd;
            string args;

            // Spaces around the arguments are removed, giving "40,60"; a bare number gives an
            // empty argument string.
            form.ParseCmdData("20, 40,60 ", out cmd, out args);
            Assert.Equal(20, cmd);
            Assert.Equal("40,60", args);
            form.ParseCmdData("110", out cmd, out args);
            Assert.Equal(110, cmd);
            Assert.Equal("", args);
        }

        [Fact]
        public void UserShowsHidesAndDragsTheWindow()
        {
            Action<string, EventArgs> raise = (name, e) => form.Invoke((Action)(() =>
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { e })));

            raise("OnKeyDown", new KeyEventArgs(Keys.S));
            Assert.True(On(form, () => form.Visible));
            System.Drawing.Point start = On(form, () => form.Location);
            raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0));
            raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 30, 25, 0));
            // The drag runs from (10,10) to (30,25), so the window should move by (20,15).
            Assert.Equal(new System.Drawing.Point(start.X + 20, start.Y + 15), On(form, () => form.Location));
            On(form, () => form.TopMost = true);
            raise("OnMouseLeave", EventArgs.Empty);
            Assert.False(On(form, () => form.TopMost));
            raise("OnKeyDown", new KeyEventArgs(Keys.H));
            Assert.False(On(form, () => form.Visible));
        }
    }

    // Runs the built viewer as its own process and drives it with the sender; the Windows API
    // stand-in writes each posted message to the viewer's standard error.
    [Collection("HelpMessageBuf")]
    public class ViewerProcess
    {
        static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;

        static Process Start(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            info.WorkingDirectory = BinDir;
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        [Fact]
        public void NextAndPreviousPostTabAndShiftTabThenExitEndsTheViewer()
        {
            using (Process viewer = Start("mono", "HTMLView32.exe 2, 0"))
            {
                // The sender is retried until it exits with 0, which covers the time before the
                // viewer has set up the buffer.
                Viewer.WaitFor(() =>
                {
                    using (Process sender = Start(Path.Combine(BinDir, "send-help-command"), "40 100 254"))
                    {
                        sender.WaitForExit();
                        return sender.ExitCode == 0 ? "sent" : null;
                    }
                });
                // Reading standard error to the end returns only once the viewer closes it, which
                // happens when "254" ends the process.
                string stderr = viewer.StandardError.ReadToEnd();
                Assert.True(viewer.WaitForExit(10000));

                Assert.Contains("PostMessage 0 256 9 0\nPostMessage 0 257 9 0\n", stderr);
                Assert.Contains("PostMessage 0 256 16 0\nPostMessage 0 256 9 0\nPostMessage 0 257 9 0\nPostMessage 0 257 16 0\n", stderr);
            }
        }
    }
}
