/*
 * Drives the real PrinterHelper window through xUnit tests, checking the item its combo box
 * selects and the message its install button produces against what the CUPS tools report. Each
 * test builds a window, runs it with Application.Run, and acts from the Shown event so the window
 * and its controls exist. ClickInstall polls with a timer for a second open form, reads its text
 * and closes it. Cups runs a command-line tool and returns its standard output, both to reset K660
 * before a test and to inspect the result afterward.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Installation
{
    // Runs the real window under Xvfb, with cupsd running and stubs/ on PATH (see README).
    public class PrinterHelperTests
    {
        [Fact]
        public void WindowShowsK660Selected()
        {
            string selected = null;
            var form = new PrinterHelper();
            // Reads the combo box once the form is shown, then closes the form so Application.Run
            // returns; Single throws unless exactly one combo box exists.
            form.Shown += (s, e) =>
            {
                selected = (string)form.Controls.OfType<ComboBox>().Single().SelectedItem;
                form.Close();
            };
            Application.Run(form);

            Assert.Equal("K660", selected);
        }

        [Fact]
        public void InstallAddsK660AsDefault()
        {
            // Removes any existing K660 so the install takes the add path rather than reporting
            // that the printer exists.
            Cups("lpadmin", "-x K660");
            // Started from another folder, as from a shortcut: K660.inf beside the program is still found.
            string elsewhere = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

            Assert.Equal(Properties.Resources.CMSG_PRINTER_ADD, ClickInstall(elsewhere));
            Assert.Contains("system default destination: K660", Cups("lpstat", "-d"));
        }

        [Fact]
        public void InstallWithoutDriverFileFails()
        {
            Cups("lpadmin", "-x K660");
            string driver = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "K660.inf");
            // Hides the driver file by renaming it; the finally block restores it even when an
            // assertion fails.
            File.Move(driver, driver + ".away");
            try
            {
                Assert.Equal(Properties.Resources.CMSG_PRINTER_ADD_FAILED, ClickInstall(AppDomain.CurrentDomain.BaseDirectory));
                Assert.DoesNotContain("K660", Cups("lpstat", "-p"));
            }
            finally
            {
                File.Move(driver + ".away", driver);
            }
        }

        [Fact]
        public void InstallSaysK660Exists()
        {
            Cups("lpadmin", "-p K660 -E -v parallel:/dev/lp0");

            Assert.Equal(Properties.Resources.CMSG_PRINTER_EXIST, ClickInstall(AppDomain.CurrentDomain.BaseDirectory));
        }

        // Clicks 安装驱动 from the given folder and returns the text of the last message box shown;
        // any other window, such as an error dialog, is closed and yields null.
        static string ClickInstall(string folder)
        {
            Directory.SetCurrentDirectory(folder);
            string shown = null;
            var form = new PrinterHelper();
            var timer = new Timer { Interval = 100 };
            // Timer ticks are still dispatched while the button's click handler blocks, so a box
            // it opens is read and closed here; the ?. yields null when the form has no
            // msgbox_text field.
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (box != null)
                {
                    shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box);
                    box.Close();
                }
            };
            form.Shown += (s, e) =>
            {
                timer.Start();
                form.Controls.OfType<Button>().Single().PerformClick();
                timer.Stop();
                form.Close();
            };
            Application.Run(form);
            return shown;
        }

        static string Cups(string command, string arguments)
        {
            var start = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                // Reads all output before waiting, so a full pipe cannot stall the child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
