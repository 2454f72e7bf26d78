/*
 * Entry point of a setup program that reads command-line switches and then either captures the
 * setup window to a PNG file or runs it as a modal dialog. Switches may start with slashes or
 * dashes and are matched without regard to case. A key option is normalized and passed to the form
 * as PresetKey. ShotMode is set before the form is built in capture mode, and exceptions from the
 * dialog end in an error message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace DriverMateSetup
{
    static class Program
    {
        public const string Version = "1.1.0";
        public const string ProductName = "驱动管家";
        public const string ProductFull = "驱动管家 DriverMate";
        public const string Publisher = "DriverMate";
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DriverMate";
        public const string AppExe = "DriverMate.exe";
        public const string UninstallExe = "卸载驱动管家.exe";
        public static bool ShotMode;

        /// <summary>
        /// If reading the identity or checking the role throws, this returns false rather than
        /// failing.
        /// </summary>
        public static bool IsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch { return false; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            bool silent = false;
            bool uninstall = false;
            bool shot = false;
            string presetKey = "";
            foreach (string a in args)
            {
                // Any mix of leading slashes and dashes is stripped, so "/s", "-s" and "--s" all
                // match. opt keeps its casing, so the key text after the prefix is not lowercased.
                string opt = a.TrimStart('/', '-');
                string name = opt.ToLowerInvariant();
                if (name == "s" || name == "silent" || name == "quiet" || name == "q") silent = true;
                else if (name == "uninstall" || name == "u" || name == "remove") uninstall = true;
                else if (name == "uishot") shot = true;
                else if (name.StartsWith("key:")) presetKey = DriverMate.License.Normalize(opt.Substring(4));
                else if (name.StartsWith("key=")) presetKey = DriverMate.License.Normalize(opt.Substring(4));
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Capture mode passes false for silent and never sets PresetKey.
            if (shot)
            {
                ShotMode = true;
                var f = new SetupForm(uninstall, false);
                f.Show();
                // Messages are pumped before and after the pause so the form has painted before
                // DrawToBitmap runs.
                Application.DoEvents();
                Thread.Sleep(600);
                Application.DoEvents();
                using (var bmp = new Bitmap(f.Width, f.Height))
                {
                    f.DrawToBitmap(bmp, new Rectangle(0, 0, f.Width, f.Height));
                    bmp.Save(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "setup-ui.png"), System.Drawing.Imaging.ImageFormat.Png);
                }
                f.Close();
                return;
            }
            try
            {
                // ShowDialog blocks until the form closes, and Main returns after that.
                new SetupForm(uninstall, silent) { PresetKey = presetKey }.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("安装程序异常：\r\n" + ex.Message, ProductFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
