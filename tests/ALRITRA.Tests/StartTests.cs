using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace ALRITRA.Tests
{
    /// <summary>
    /// The program started as Program.Main starts it, in a folder of its own: the shipped world,
    /// layer set, model and icons copied there, the setup-file server pointed where nothing
    /// listens (the check ends off-line). The program finds its files next to its exe; under the
    /// test host that is elsewhere, so those paths are pointed at the folder; the file paths it
    /// opens with backslashes (which MONO_IOMAP resolves in the start command) are such names here.
    /// </summary>
    internal sealed class Start : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        public Form1 Mf;
        readonly List<KeyValuePair<FieldInfo, object>> _saved = new List<KeyValuePair<FieldInfo, object>>();
        readonly string _layerDir = Window3D.Settings.ConfigPath;
        bool _offline;
        // A modal box on the way would block the run: it is closed, and the start fails.
        readonly Timer _watch = new Timer { Interval = 200 };
        string _dialog;

        public Start()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(Dir, "Config", "Earth"));
            Directory.CreateDirectory(Path.Combine(Dir, @"Data\AvDb"));
            // A known, empty flight list keeps the Flights panel from scanning the drives.
            File.WriteAllText(Path.Combine(Dir, "Config", "Settings_FileList.xml"), "<Files />");
            File.Copy(Path.Combine(bin, "Config", "Earth", "Layers.xml"), Path.Combine(Dir, "Config", "Earth", "Layers.xml"));
            File.Copy(Path.Combine(bin, "Config", "Earth.xml"), Path.Combine(Dir, "Config", "Earth.xml"));
            File.Copy(Path.Combine(bin, "Model", "airplane2.x"), Path.Combine(Dir, @"Model\airplane2.x"));
            Set(typeof(Form1), "ExePath", Dir);
            Set(typeof(Form1), "ConfigPath", Path.Combine(Dir, "Config"));
            Set(typeof(Form1), "IconsPath", Path.Combine(bin, "Data", "Icons"));
            Set(typeof(WebFiles), "Path7z", Path.Combine(bin, "System", "7za.exe"));
            Set(typeof(WebFiles), "srcSetupFilesDir", "http://127.0.0.1:9/");
            Set(typeof(WorldWind.WorldSettings), "SettingsFile", Path.Combine(Dir, "Config", "WorldSettings.xml"));
            Window3D.Settings.ConfigPath = Path.Combine(Dir, "Config");
            _watch.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    _dialog = f.GetType().Name;
                    f.Close();
                }
            };
        }

        void Set(Type type, string name, object value)
        {
            FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            _saved.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
            f.SetValue(null, value);
        }

        public ToolStripItem Item(string strip, string item)
        {
            return ((ToolStrip)Mf.Controls.Find(strip, true)[0]).Items[item];
        }

        public ToolStripMenuItem Menu(string menu, string item)
        {
            return (ToolStripMenuItem)((ToolStripMenuItem)Item("menuStrip1", menu)).DropDownItems[item];
        }

        /// <summary>
        /// Creates and shows the main form, which loads it, and waits until the setup-file check
        /// has ended (off-line).
        /// </summary>
        public void Run()
        {
            _offline = false;
            Mf = new Form1();
            Program.mf = Mf;
            Properties.Settings.Default.SetMainForm(Mf);
            Item("statusStrip1", "toolStripStatusLabel1").TextChanged += (s, e) => _offline |= ((ToolStripItem)s).Text == "Off-line";
            _watch.Start();
            Mf.Show();
            Pump(() => _offline || _dialog != null);
            _watch.Stop();
            Assert.Null(_dialog);
        }

        public void Close()
        {
            Application.Idle -= Mf.window3D.worldWindow.OnApplicationIdle;
            Mf.Close();
        }

        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(done(), "timed out");
        }

        public void Dispose()
        {
            _watch.Dispose();
            if (Mf != null && !Mf.IsDisposed)
                Close();
            Properties.Settings.Default.SetMainForm(null);
            Program.mf = null;
            foreach (KeyValuePair<FieldInfo, object> s in _saved)
                s.Key.SetValue(null, s.Value);
            Window3D.Settings.ConfigPath = _layerDir;
            Directory.Delete(Dir, true);
        }
    }

    [Collection("Program")]
    public class StartTests
    {
        [Fact]
        public void StartJoinsPanelsAndNextStartRestoresLayout()
        {
            using (var p = new Start())
            {
                p.Run();
                // The 3D window is the docked document, the panels exist and the trial adds its
                // licence item; the program opens with the shipped world.
                Assert.Equal(DockState.Document, p.Mf.window3D.DockState);
                Assert.NotNull(p.Mf.window3D.GetWorld());
                Assert.NotNull(p.Mf.logManager);
                Assert.NotNull(p.Mf.browserProps);
                Assert.NotNull(p.Mf.browserPC);
                Assert.NotNull(Form1.browserTasks);
                Assert.NotNull(Form1.pocketPC);
                Assert.Contains("Get License Now", ((ToolStripMenuItem)p.Item("menuStrip1", "helpToolStripMenuItem")).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));

                p.Menu("propertiesWindows", "resetWToolStripMenuItem").PerformClick();
                p.Close();
                Assert.True(File.Exists(Path.Combine(p.Dir, "Config", "DockPanelVFR.config")));
                Assert.True(File.Exists(Path.Combine(p.Dir, "Config", "Settings_General.xml")));

                // As in a new process, the airspace settings are not read until the world opens.
                AvDb.suaConfig = null;
                p.Run();
                Assert.Equal(DockState.Document, p.Mf.window3D.DockState);
                Assert.Equal(DockState.DockLeft, p.Mf.browserProps.DockState);
                Assert.Equal(DockState.DockLeftAutoHide, p.Mf.browserPC.DockState);
                Assert.Equal(DockState.DockLeftAutoHide, Form1.pocketPC.DockState);
                Assert.Equal(DockState.DockRightAutoHide, Form1.browserTasks.DockState);
            }
        }

        [Fact]
        public void SettingsAreSavedWhenTheLayoutCannotBe()
        {
            using (var p = new Start())
            {
                p.Run();
                // the layout file cannot be written: a folder stands in its place
                Directory.CreateDirectory(Path.Combine(p.Dir, "Config", "DockPanelVFR.config"));
                p.Close();
                Assert.True(File.Exists(Path.Combine(p.Dir, "Config", "Settings_General.xml")));
                Assert.True(File.Exists(Path.Combine(p.Dir, "Config", "Settings_Tasks.xml")));
            }
        }

        [Fact]
        public void MapSourceListsShippedImageryAndTurnsTheChosenOneOnAlone()
        {
            using (var p = new Start())
            {
                p.Run();
                ToolStripItemCollection sources = p.Menu("propertiesWindows", "mapToolStripMenuItem").DropDownItems;
                Assert.Equal(new[] { "Blue Marble", "OpenStreetMap" }, sources.Cast<ToolStripItem>().Select(i => i.Text));

                // A second click on the checked source leaves it on: the sources act as one choice.
                sources[1].PerformClick();
                sources[1].PerformClick();
                foreach (ToolStripMenuItem source in sources)
                {
                    bool chosen = source == sources[1];
                    Assert.Equal(chosen, source.Checked);
                    Assert.Equal(chosen, ((WorldWind.Renderable.RenderableObject)source.Tag).IsOn);
                }
            }
        }

        [Fact]
        public void MapButtonsMoveTheCamera()
        {
            using (var p = new Start())
            {
                p.Run();
                // The map buttons lie after Zoom Out, where they are drawn and clicked.
                int zoomOutRight = p.Item("toolStrip2", "toolStripZoomOut").Bounds.Right;
                Assert.True(p.Item("toolStrip2", "toolbtn2d").Bounds.X >= zoomOutRight);
                Assert.True(p.Item("toolStrip2", "toolbtn3d").Bounds.X >= zoomOutRight);
                WorldWind.Camera.CameraBase camera = p.Mf.window3D.worldWindow.DrawArgs.WorldCamera;
                double altitude = camera.Altitude;
                p.Item("toolStrip2", "toolStripZoomIn").PerformClick();
                Assert.Equal(altitude / Math.Sqrt(2), camera.Altitude, 3);
                p.Item("toolStrip2", "toolStripZoomOut").PerformClick();
                Assert.Equal(altitude, camera.Altitude, 3);

                p.Item("toolStrip2", "toolbtn3d").PerformClick();
                Assert.Equal(45, camera.Tilt.Degrees, 6);
                // 2D looks straight down and rebuilds the heights with no exaggeration.
                p.Item("toolStrip2", "toolbtn2d").PerformClick();
                Assert.Equal(0, camera.Tilt.Degrees, 6);
                Assert.Equal(0f, Form1.wpConfig.Misc.VerticalExaggeration);
                Assert.Equal(0f, Elevation.VerticalExaggeration);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheProgramGoesOn()
        {
            // Get License Now: the Password dialog takes a wrong number and closes without OK, then
            // the main form says so. The timer plays the user in both modal dialogs.
            var mf = new Form1();
            Password dialog = null;
            Form message = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f is Password && dialog == null)
                    {
                        dialog = (Password)f;
                        f.Controls.Find("textPassword", true)[0].Text = "12345";
                        ((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick();
                    }
                    else if (f.Modal && !(f is Password))
                    {
                        message = f;
                        f.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                Assert.False(mf.VerifyPassword(0, false));
            }
            finally
            {
                timer.Dispose();
                mf.Dispose();
            }
            Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            Assert.Equal("12345", dialog.password);
            Assert.NotNull(message);
            Assert.False(Form1.fValidLicense);
        }
    }
}
