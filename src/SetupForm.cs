/*
 * Windows Forms dialog that installs or uninstalls the application, depending on the constructor
 * flag. On load it fills the key box from PresetKey and the folder box from the registry uninstall
 * entry's InstallLocation. If that entry is missing, it uses Program Files plus the publisher
 * name. A silent run calls Run at once and closes. Run either unpacks the embedded app, copies
 * itself as the uninstaller, saves the normalized key and registers the entry, or removes the
 * entry and the folder. The outcome is stored in status, which OnPaint draws.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DriverMateSetup
{
    class SetupForm : Form
    {
        public string PresetKey { get; set; }
        readonly bool uninstall, silent;
        readonly TextBox dir = new TextBox { Left = 110, Top = 90, Width = 350 };
        readonly TextBox key = new TextBox { Left = 110, Top = 130, Width = 350 };
        /// <summary>
        /// Text drawn at the bottom by OnPaint; OnLoad sets it when not elevated and each Run
        /// overwrites it.
        /// </summary>
        string status = "";

        public SetupForm(bool uninstall, bool silent)
        {
            this.uninstall = uninstall;
            this.silent = silent;
            Text = Program.ProductFull;
            ClientSize = new Size(480, 250);
            var go = new Button { Text = uninstall ? "卸载" : "安装", Left = 380, Top = 170, Width = 80 };
            go.Click += delegate { Run(); };
            dir.ReadOnly = uninstall;
            key.Visible = !uninstall;
            Controls.AddRange(new Control[] { dir, key, go });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // PresetKey must be assigned before the form loads, because it is copied into the box
            // only here.
            key.Text = PresetKey;
            // Reusing an existing InstallLocation makes a reinstall or uninstall target the folder
            // already recorded in the registry.
            using (var r = Registry.LocalMachine.OpenSubKey(Program.UninstallKey))
                dir.Text = r != null ? (string)r.GetValue("InstallLocation")
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Program.Publisher);
            if (!Program.IsAdmin()) status = "请以管理员身份运行安装程序。";
            if (silent) { Run(); Close(); }
        }

        void Run()
        {
            string job = uninstall ? "卸载" : "安装";
            try
            {
                string d = Path.GetFullPath(dir.Text);
                if (uninstall)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(Program.UninstallKey);
                    // A running executable cannot be deleted, so an uninstaller started from the
                    // install folder moves itself to a GUID-named temp file first, so the
                    // recursive delete can remove the folder.
                    if (Application.StartupPath == d) File.Move(Application.ExecutablePath, Path.GetTempPath() + Guid.NewGuid());
                    Directory.Delete(d, true);
                }
                else
                {
                    Directory.CreateDirectory(d);
                    using (var s = GetType().Assembly.GetManifestResourceStream(Program.AppExe))
                    using (var f = File.Create(Path.Combine(d, Program.AppExe)))
                        s.CopyTo(f);
                    // The setup executable doubles as the uninstaller, which UninstallString
                    // launches with /uninstall.
                    File.Copy(Application.ExecutablePath, Path.Combine(d, Program.UninstallExe), true);
                    string k = DriverMate.License.Normalize(key.Text);
                    // A blank or punctuation-only key normalizes to "" and writes no license file.
                    if (k != "") File.WriteAllText(Path.Combine(d, "license.key"), k);
                    using (var r = Registry.LocalMachine.CreateSubKey(Program.UninstallKey))
                    {
                        r.SetValue("DisplayName", Program.ProductFull);
                        r.SetValue("DisplayVersion", Program.Version);
                        r.SetValue("Publisher", Program.Publisher);
                        r.SetValue("InstallLocation", d);
                        r.SetValue("UninstallString", "\"" + Path.Combine(d, Program.UninstallExe) + "\" /uninstall");
                    }
                }
                status = job + "完成。";
            }
            catch (Exception ex) { status = job + "失败：" + ex.Message; }
            // Forces a repaint so OnPaint shows the new status.
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.FillRectangle(Brushes.SteelBlue, 0, 0, Width, 70);
            using (var big = new Font(Font.FontFamily, 16, FontStyle.Bold))
                g.DrawString(Program.ProductFull + " " + Program.Version, big, Brushes.White, 20, 22);
            g.DrawString("安装目录", Font, Brushes.Black, 20, 93);
            if (!uninstall) g.DrawString("许可证密钥", Font, Brushes.Black, 20, 133);
            g.DrawString(status, Font, Brushes.Black, 20, 215);
        }
    }
}
