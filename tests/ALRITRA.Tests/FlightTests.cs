/*
 * Builds IGC flight logs from simple legs and a windowless copy of the main form's flight parts,
 * then drives the program through its own entry points (drop, menus, toolbar buttons, combos, tree
 * clicks) to check how flights open, list, play, colour, select and parse. Igc.Write produces the
 * text, and FlightProgram wires Form1, the globe window, BrowserPC and LogManager in that order.
 * FlightProgram also points the Flights panel's private list-file field at a temp folder and puts
 * the old value back on Dispose. The tests share statics such as Form1.wpConfig, Log.logColoring
 * and LogManager.ixlogColor, so each one builds a fresh FlightProgram inside a using block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ALRITRA;
using Microsoft.DirectX;
using WeifenLuo.WinFormsUI.Docking;
using WorldWind;
using Xunit;

namespace ALRITRA.Tests
{
    /// <summary>
    /// IGC text for the tests: a header and a B record every 4 s along legs, each leg a time in
    /// seconds, a heading change per fix (positive turns right), a climb rate and an air speed
    /// in m/s; airborne legs drift with a 5 m/s wind from the west.
    /// </summary>
    internal static class Igc
    {
        /// <summary>
        /// Twenty seconds standing, 60 s of straight tow at 3 m/s, 240 s of right circles at 36°
        /// per record (10 records, or 40 s, per circle), then 300 s of glide sinking 1 m/s. That is
        /// 620 s in total and ends at 500 + 180 + 360 − 300 = 740 m, the figures
        /// LogReadsFixesTakeoffCirclingAndWind checks. It gives 155 records plus the first one, so
        /// the log indexes run from 0 to 155.
        /// </summary>
        public static readonly (int s, int turn, double vario, double speed)[] ClimbThenGlide =
        {
            (20, 0, 0, 0), (60, 0, 3, 30), (240, 36, 1.5, 25), (300, 0, -1, 30)
        };

        /// <summary>
        /// Each leg adds leg.s / 4 records with integer division, so a leg of 6 s adds one record
        /// and a leg of 2 s adds none. The return value is the full path of the written file.
        /// </summary>
        public static string Write(string dir, string name, string header, params (int s, int turn, double vario, double speed)[] legs)
        {
            // A non-null header replaces the whole H block, and the caller may put its own lines
            // there, as bad.igc does. The generated B records still follow it.
            var sb = new StringBuilder("AXXX001\r\n" + (header ?? "HFDTE150724\r\nHFPLTPILOTINCHARGE:John Smith\r\nHFGTYGLIDERTYPE:ASW 27\r\n" +
                "HFGIDGLIDERID:D-1234\r\nHFCIDCOMPETITIONID:XY\r\nHFSITSITE:Testfield\r\n"));
            // The heading and position carry over from leg to leg, so each leg starts where and as
            // the last one ended.
            double x = 0, y = 0, alt = 500, heading = 0;
            // 36000 s is 10:00:00, the base that the tests subtract to get seconds into the
            // flight.
            int t = 36000;
            // One record is written before any leg, so even a call with no legs yields a file with
            // one B record.
            B(sb, t, x, y, alt);
            foreach (var leg in legs)
            {
                for (int i = 0; i < leg.s / 4; i++)
                {
                    // The heading turns before the step is taken, so the first circling record has
                    // already turned 36°. Sixty circling records turn 2160°, six whole turns,
                    // which leaves the glide heading north again like the tow.
                    heading += leg.turn;
                    // The 5 m/s drift to the east is added only while moving, so standing records
                    // keep the same place. For example, at heading 0 and 30 m/s one step adds 20 m
                    // east and 120 m north.
                    x += 4 * (leg.speed * Math.Sin(heading * Math.PI / 180) + (leg.speed > 0 ? 5 : 0));
                    y += 4 * leg.speed * Math.Cos(heading * Math.PI / 180);
                    // The altitude stays a double here; B truncates it to whole metres when
                    // writing.
                    alt += 4 * leg.vario;
                    t += 4;
                    B(sb, t, x, y, alt);
                }
            }
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        // x east and y north in metres from 46N 14E; an altitude below 0 as IGC writes it, a
        // minus and four digits
        static void B(StringBuilder sb, int t, double x, double y, double alt)
        {
            // There are 111195 m to a degree of latitude, and a degree of longitude is shorter by
            // cos 46°. For example, y = 55597.5 m gives lat 46.5.
            double lat = 46 + y / 111195, lon = 14 + x / (111195 * Math.Cos(46 * Math.PI / 180));
            // The record holds the time as HHMMSS, then latitude as degrees and minutes ×1000
            // (46.5 gives 4630000N), longitude the same with three degree digits, the A flag, and
            // the same altitude twice. It is written as five digits, or as a minus and four
            // digits, so −400 becomes -0400.
            sb.AppendFormat("B{0:D2}{1:D2}{2:D2}{3:D2}{4:D5}N{5:D3}{6:D5}EA{7:00000;-0000}{7:00000;-0000}\r\n", t / 3600, t / 60 % 60, t % 60,
                (int)lat, (int)Math.Round((lat - (int)lat) * 60000), (int)lon, (int)Math.Round((lon - (int)lon) * 60000), (int)alt);
        }
    }

    /// <summary>
    /// The globe window without its Load, which reads the world from the program's folder (the
    /// test host's folder here); the test gives it a world instead.
    /// </summary>
    internal class QuietWindow3D : Window3D
    {
        /// <summary>
        /// The base constructor gets a new, unattached menu item. The world uses a radius of
        /// 6378137 m and is set on the world window before Show, so the frames that tests run have
        /// a world to draw.
        /// </summary>
        public QuietWindow3D(Form1 mf) : base(mf, new ToolStripMenuItem())
        {
            worldWindow.CurrentWorld = new World("Earth", new Vector3(), new Quaternion(), 6378137, null, null);
        }

        /// <summary>
        /// The override is empty so that the base load never runs; the world set in the constructor
        /// stands in for the one it reads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
        }
    }

    /// <summary>
    /// The main form's flight part as Form1_Load joins it: its toolbar, files and colouring combos,
    /// dock panel and status bar, the globe window's flight grid and world, the Flights panel on a
    /// file list in a temp folder, and the LogManager over them.
    /// </summary>
    internal sealed class FlightProgram : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each program its own folder, which Dispose deletes with
        /// everything in it.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "flights-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is a private static field of TreeHandler, reached by reflection, that holds the
        /// path of the Flights panel's list file.
        /// </summary>
        static readonly FieldInfo ListName = typeof(TreeHandler).GetField("MyXmlFile_Name", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// The value is read once when the instance is built, before the constructor changes the
        /// field, so Dispose can put it back for later tests.
        /// </summary>
        readonly object _listName = ListName.GetValue(null);
        public readonly Form1 Mf = new Form1();
        public readonly ToolStrip Bar;
        public readonly ToolStripComboBox Files;
        public readonly ToolStripComboBox Coloring;
        public readonly DockPanel Dock;
        public readonly ToolStripMenuItem FileMenu;
        public LogManager Logs { get { return Mf.logManager; } }
        public DataGridView Grid { get { return Mf.window3D.flightGridView; } }
        /// <summary>
        /// The status strip and label are looked up by name on every read, so each read gives the
        /// current text.
        /// </summary>
        public string StatusText { get { return ((StatusStrip)Mf.Controls.Find("statusStrip1", true)[0]).Items["toolStripStatusLabel1"].Text; } }

        /// <summary>
        /// The default list has no entries. Tests may pass a Files element with File children
        /// carrying Pilot, Site and date attributes.
        /// </summary>
        public FlightProgram(string fileList = "<Files />")
        {
            Directory.CreateDirectory(Dir);
            // These statics outlive any one form, so every program resets them here: the settings,
            // the OLC browser, the colour index, the speed and the colouring.
            Program.mf = Mf;
            Form1.wpConfig = new WPSettings();
            // OLC optimisation is turned off in the fresh settings.
            Form1.wpConfig.Misc.OLC_Optimization = false;
            Form1.browserOLC = new OLC();
            // ixlogColor starts at 0; SelectedFlightGetsTheCameraAndRemoveClosesIt sees it at 2
            // with two flights open and back at 0 once both are removed.
            LogManager.ixlogColor = 0;
            Log.AnimationSpeed = 10;
            Log.logColoring = LogColoring.ONE_COLOR;
            Bar = (ToolStrip)Mf.Controls.Find("toolStrip1", true)[0];
            Files = (ToolStripComboBox)Bar.Items["btnFiles"];
            Coloring = (ToolStripComboBox)Bar.Items["btnColoring"];
            Dock = (DockPanel)Mf.Controls.Find("dockPanel", true)[0];
            FileMenu = (ToolStripMenuItem)((MenuStrip)Mf.Controls.Find("menuStrip1", true)[0]).Items["fileToolStripMenuItem"];
            // The globe window has to exist before MergeMenuRecentFlights, BrowserPC and
            // LogManager, each of which is given it or its parts.
            Mf.window3D = new QuietWindow3D(Mf);
            Mf.window3D.Show(Dock);
            // This hooks the recent-flights list into the File menu, whose items
            // UnreadableOrRepeatedFileAddsNoRow clicks by their path text.
            Form1.wpConfig.MergeMenuRecentFlights(FileMenu, Mf.window3D);
            // The Flights panel keeps its list in Config; the test points it at its own folder.
            File.WriteAllText(Path.Combine(Dir, "list.xml"), fileList);
            // The list file is written and the field pointed at it before BrowserPC and LogManager
            // are created.
            ListName.SetValue(null, Path.Combine(Dir, "list.xml"));
            Mf.browserPC = new BrowserPC(Mf.window3D, Mf);
            // The airplane model path is under the test host's base folder, next to the test
            // assembly.
            Mf.logManager = new LogManager(Coloring, Files, Grid, Mf.window3D.worldWindow, Dock,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model", "airplane2.x"));
            // The item order matches the LogColoring indexes the tests choose: 1 for Altitude, 2
            // for Vario and 4 for Segments.
            Coloring.Items.AddRange(new object[] { "One Color", "Altitude", "Vario", "Speed", "Segments", "Engine Noise", "Time" });
            Coloring.SelectedIndex = 0;
        }

        public string Igc(string name)
        {
            return Tests.Igc.Write(Dir, name, null, Tests.Igc.ClimbThenGlide);
        }

        public void Click(string button)
        {
            // PerformClick raises the item's Click as a user's click would, running the form's
            // handler at once on this thread.
            Bar.Items[button].PerformClick();
        }

        /// <summary>
        /// Runs globe frames, as the idle loop does, for about the given time or until the
        /// condition holds.
        /// </summary>
        public void Frames(int milliseconds, Func<bool> until = null)
        {
            // The condition is checked before every frame, and each pass counts 20 ms. For
            // example, 10000 gives at most 500 frames. Because of the real sleep, playback moves
            // by wall-clock time.
            for (int t = 0; t < milliseconds && (until == null || !until()); t += 20)
            {
                Mf.window3D.worldWindow.OnApplicationIdle(null, EventArgs.Empty);
                System.Threading.Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // ColouringComboRecolours changes the static colouring; it is reset before the form
            // goes so other tests start with one colour.
            Log.logColoring = LogColoring.ONE_COLOR;
            ListName.SetValue(null, _listName);
            Mf.Dispose();
            // The folder is deleted after the form is disposed.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which keeps the shared statics and the
    /// form's state to one test at a time.
    /// </summary>
    [Collection("Program")]
    public class FlightTests
    {
        [Fact]
        public void DroppedFileOpensAsFlight()
        {
            // A drop of an IGC file together with a text file that does not exist opens only the
            // IGC file.
            using (var p = new FlightProgram())
            {
                string igc = p.Igc("a.igc");
                var drop = new DataObject(DataFormats.FileDrop, new[] { igc, Path.Combine(p.Dir, "notes.txt") });
                // OnDragDrop is protected on Control, so it is reached by reflection and called on
                // the form as a real drop would call it.
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(p.Mf, new object[] { new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });

                Assert.Equal(igc + " read OK.", p.StatusText);
                Assert.Equal(1, p.Grid.Rows.Count);
                Assert.Equal(igc, p.Grid.Rows[0].Cells[0].Value);
                Assert.Equal("XY", p.Grid.Rows[0].Cells[1].Value);
                // The first entry in the files combo is a count line, and the file paths follow
                // it.
                Assert.Equal(new object[] { "1 files.", igc }, p.Files.Items.Cast<object>());
                Assert.Equal("a.igc", p.Dock.Documents.OfType<Statistics>().Single().TabText);
                Assert.Contains(igc, Form1.wpConfig.RecentFlights);
                // After the drop, the Flights panel's list file holds the header's pilot name for
                // the new file.
                Assert.Contains("Pilot=\"John Smith", File.ReadAllText(Path.Combine(p.Dir, "list.xml")));
            }
        }

        [Fact]
        public void UnreadableOrRepeatedFileAddsNoRow()
        {
            using (var p = new FlightProgram())
            {
                string igc = p.Igc("a.igc");
                // This file brings its own header and B records in place of the default ones, and
                // has no legs after them.
                string bad = Tests.Igc.Write(p.Dir, "bad.igc", "HFDTE150724\r\nB1000004600000N01400000EV0050000500\r\nB1000044600000N01400000EV0050000500\r\n");
                p.Logs.OpenLogFile(igc);
                // The File menu's recent-flights entry for an open file reports that it is already
                // open instead of opening it again.
                p.FileMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == igc).PerformClick();
                Assert.Equal("Flight " + igc + " is already open!", p.StatusText);
                p.Logs.OpenLogFile(bad);
                Assert.StartsWith("Reading of " + bad + " failed.", p.StatusText);
                p.Logs.OpenLogFile(Path.Combine(p.Dir, "missing.igc"));
                // Only the prefix is checked for a file that does not exist.
                Assert.StartsWith("Reading of ", p.StatusText);
                // a logger left on at the airfield: the glider never moves
                string still = Tests.Igc.Write(p.Dir, "still.igc", null, (160, 0, 0, 0));
                p.Logs.OpenLogFile(still);
                Assert.Equal("Reading of " + still + " failed.", p.StatusText);
                Assert.Equal(1, p.Grid.Rows.Count);
                // The count line plus a.igc, so none of the failed files reached the combo.
                Assert.Equal(2, p.Files.Items.Count);
                Assert.Single(p.Logs.openLogs);
            }
        }

        [Fact]
        public void FlightsPanelSortsKnownAndOpenedFiles()
        {
            string known = Path.Combine(Path.GetTempPath(), "old", "k.igc");
            // The first entry has attributes and a path under a folder that is never created; the
            // second is a bare path on E:.
            using (var p = new FlightProgram("<Files><File Pilot=\"Ann Berg\" Site=\"Hill\" Year=\"2023\" Month=\"08\" Day=\"02\">" + known + "</File><File>E:/Flights/e.igc</File></Files>"))
            {
                string igc = p.Igc("a.igc");
                p.Mf.browserPC.AddFileFromUI(igc);
                TreeView tree = (TreeView)p.Mf.browserPC.Controls.Find("treeView1", true)[0];
                ToolStrip panes = (ToolStrip)p.Mf.browserPC.Controls.Find("toolStrip2", true)[0];
                // The lambda clicks a pane button, then walks the whole tree depth first and
                // returns each node as its path of trimmed texts joined by " > ".
                Func<string, string[]> pane = button =>
                {
                    panes.Items[button].PerformClick();
                    var texts = new List<string>();
                    Action<TreeNodeCollection, string> walk = null;
                    walk = (nodes, path) => { foreach (TreeNode n in nodes) { texts.Add(path + n.Text.Trim()); walk(n.Nodes, path + n.Text.Trim() + " > "); } };
                    walk(tree.Nodes, "");
                    return texts.ToArray();
                };

                // The folder is the path up to the first separator at index 3 or later, so the
                // drive root's own separator is skipped.
                string folder = igc.Substring(0, igc.IndexOf(Path.DirectorySeparatorChar, 3));
                Assert.Contains("/ > " + folder + " > " + igc, pane("toolStripFiles"));
                // a file on a drive not plugged in now
                Assert.Contains("E:/ > E:/Flights > E:/Flights/e.igc", pane("toolStripFiles"));
                Assert.Contains("Ann Berg > " + known, pane("toolStripPilots"));
                Assert.Contains("John Smith > " + igc, pane("toolStripPilots"));
                // The dates pane nests year, month and day as read from the HFDTE line, while
                // known uses the Year, Month and Day attributes.
                Assert.Contains("2024 > 07 > 15 > " + igc, pane("toolStripDates"));
                Assert.Contains("2023 > 08 > 02 > " + known, pane("toolStripDates"));
                Assert.Contains("Testfield > " + igc, pane("toolStripSites"));

                // a click: the tree raises AfterSelect once it has its window, as on screen
                Assert.NotEqual(IntPtr.Zero, tree.Handle);
                // This selects the first file under the site node, and LogManager then holds that
                // flight as its only open log.
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Testfield").Nodes[0];
                Assert.Equal(igc, p.Logs.openLogs.Single().fileName);
            }
        }

        [Fact]
        public void AllDrivesRefusedDuringADriveRefreshLeavesLaterRefreshesOpen()
        {
            using (var p = new FlightProgram())
            {
                // TH is BrowserPC's private TreeHandler, and the test locks on that same object.
                TreeHandler th = (TreeHandler)typeof(BrowserPC).GetField("TH", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.Mf.browserPC);
                p.Igc("a.igc");
                // Refresh All Drives while a folder's refresh runs, held here as while the panel
                // shows a pane: it is refused.
                lock (th)
                {
                    // The folder's refresh is started while the lock is held.
                    th.RefreshDrive(p.Dir);
                    th.RefreshAll();
                    // _tUpdate is the thread that RefreshAll may have started; joining it inside
                    // the lock waits for it to finish while the lock is still held.
                    var all = (System.Threading.Thread)typeof(TreeHandler).GetField("_tUpdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(th);
                    if (all != null) all.Join();
                }
                // Once the lock is released, the refresh of the folder has to finish and report in
                // the status bar.
                Start.Pump(() => p.StatusText == "Drive " + p.Dir + " updated.");

                string second = p.Igc("b.igc");
                // A second file and another refresh must reach list.xml, which shows that the
                // refused RefreshAll left later refreshes working.
                th.RefreshDrive(p.Dir);
                Start.Pump(() => File.ReadAllText(Path.Combine(p.Dir, "list.xml")).Contains(second));
            }
        }

        [Fact]
        public void PlaybackMovesTheGridAlong()
        {
            using (var p = new FlightProgram())
            {
                string igc = p.Igc("a.igc");
                p.Logs.OpenLogFile(igc);
                // Cells 6, 7 and 8 hold the segment's kind, its length and its height change; cell
                // 2 holds the time and cell 12 the value that reads 30.4 on the glide.
                DataGridViewCellCollection row = p.Grid.Rows[0].Cells;
                var speed = (ToolStripDropDownButton)p.Bar.Items["btnAnimationSpeed"];
                speed.DropDownItems["animationSpeed200"].PerformClick();
                Assert.Equal(200, Log.AnimationSpeed);

                p.Click("toolStripPlay");
                // At 200× speed, frames run until the segment cell first reads Right, or at most
                // 10 s.
                p.Frames(10000, () => "Right".Equals(row[6].Value));
                // circling: the segment of 4:16 that gained 344 m
                Assert.Equal(new object[] { "Right", "0:04:16", "344m" }, new[] { row[6].Value, row[7].Value, row[8].Value });
                p.Click("toolStripPause");
                string paused = (string)row[2].Value;
                p.Frames(300);
                // While paused, frames leave the time cell unchanged.
                Assert.Equal(paused, row[2].Value);
                p.Click("toolStripBack");
                // Back from here reaches the first record, whose time string the cell must show.
                int first = p.Logs.openLogs[0].log[0].TimeStamp;
                Assert.Equal(Tools.TimestampToTimeString(first), row[2].Value);
                // each press moves 300 s of log, whatever the speed
                speed.DropDownItems["animationSpeed1"].PerformClick();
                p.Click("toolStripForward");
                Assert.Equal(Tools.TimestampToTimeString(first + 300), row[2].Value);
                speed.DropDownItems["animationSpeed200"].PerformClick();
                p.Click("toolStripForward");
                Assert.Equal(Tools.TimestampToTimeString(first + 600), row[2].Value);
                p.Click("toolStripBack");
                Assert.Equal(Tools.TimestampToTimeString(first + 300), row[2].Value);

                p.Click("toolStripPlay");
                // Playback resumes from 300 s in and runs until the glide segment shows −284 m.
                p.Frames(10000, () => "-284m".Equals(row[8].Value));
                Assert.Equal(new object[] { "Straight", "0:04:44", "-284m", "30.4" },
                    new[] { row[6].Value, row[7].Value, row[8].Value, row[12].Value?.ToString() });

                // back on the tow, 400 ms a pair: the frame that passes into the next pair shows
                // the glider part way along it
                p.Click("toolStripPause");
                // At 10× speed, each 4 s pair of records takes 400 ms, so 600 ms of play plus one
                // frame lands inside the second pair.
                speed.DropDownItems["animationSpeed10"].PerformClick();
                p.Click("toolStripBack");
                p.Click("toolStripPlay");
                System.Threading.Thread.Sleep(600);
                p.Frames(20);
                Interpolator inter = p.Logs.openLogs[0].log.Inter;
                float lat = p.Mf.window3D.worldWindow.DrawArgs.WorldCamera.PositionGliderLatLon.X;
                // The strict bounds work because the glider is moving north here, so the end
                // record's latitude is greater than the start record's.
                Assert.True(lat > (float)inter.fixStart.Pos.dLat && lat < (float)inter.fixEnd.Pos.dLat);
            }
        }

        [Fact]
        public void ColouringComboRecolours()
        {
            using (var p = new FlightProgram())
            {
                p.Logs.OpenLogFile(p.Igc("a.igc"));
                Log log = p.Logs.openLogs[0].log;
                Func<int, Color> colour = ix => Color.FromArgb(log._logxyz[ix].Color);
                // Index 1 is on the ground (4 s), index 40 is in the circles (160 s) and the last
                // index is in the glide. Index 70 is also circling, at 280 s and higher up.
                int ground = 1, circling = 40, glide = log.Length - 1;

                // With ONE_COLOR, the first flight's track is red at every point.
                Assert.Equal(Color.Red.ToArgb(), colour(circling).ToArgb());
                p.Coloring.SelectedIndex = 4;
                Assert.Equal(LogColoring.SEGMENTS, Log.logColoring);
                // With Segments, circling is drawn green and gliding gray.
                Assert.Equal(Color.Green.ToArgb(), colour(circling).ToArgb());
                Assert.Equal(Color.Gray.ToArgb(), colour(glide).ToArgb());
                p.Coloring.SelectedIndex = 1;
                // With Altitude, the ground point is pure red, and the higher circling point at
                // index 70 has more green than the one at index 40.
                Assert.Equal(Color.FromArgb(255, 0, 0), colour(ground));
                Assert.True(colour(circling + 30).G > colour(circling).G);
                p.Coloring.SelectedIndex = 2;
                // With Vario, climbing points have green and no red, and sinking points have red
                // and no green.
                Assert.True(colour(circling).G > 0 && colour(circling).R == 0);
                Assert.True(colour(glide).R > 0 && colour(glide).G == 0);
            }
        }

        [Fact]
        public void SelectedFlightGetsTheCameraAndRemoveClosesIt()
        {
            using (var p = new FlightProgram())
            {
                // Both files are written from the same legs, so the two flights follow the same
                // track.
                string a = p.Igc("a.igc"), b = p.Igc("b.igc");
                p.Logs.OpenLogFile(a);
                p.Logs.OpenLogFile(b);
                Log logA = p.Logs.openLogs[0].log, logB = p.Logs.openLogs[1].log;
                Statistics statsA = p.Logs.openLogs[0].stats;

                // Setting the combo's selection moves the camera to that flight.
                p.Files.SelectedItem = b;
                Assert.True(logB.Inter.IHaveCamera);
                Assert.False(logA.Inter.IHaveCamera);

                // a click on flight A's glider, where the last frame drew it
                p.Frames(40);
                DrawArgs.LastMousePosition = new Point(logA.Inter.glider.rectGlider.X + 15, logA.Inter.glider.rectGlider.Y + 15);
                // The mouse-down handler reports that the click was handled, and it selects flight
                // A in the combo and gives it the camera.
                Assert.True(p.Mf.OnWindow3DMouseDown());
                Assert.Equal(a, p.Files.SelectedItem);
                Assert.True(logA.Inter.IHaveCamera);
                Assert.False(logB.Inter.IHaveCamera);

                // This removes the selected flight A; the camera passes to B, and A's grid row,
                // combo entry and Statistics document go.
                p.Click("toolStripRemoveFlight");
                Assert.Equal(b, p.Logs.openLogs.Single().fileName);
                Assert.True(logB.Inter.IHaveCamera);
                Assert.Equal(1, p.Grid.Rows.Count);
                Assert.Equal(new object[] { "1 files.", b }, p.Files.Items.Cast<object>());
                Assert.DoesNotContain(statsA, p.Dock.Documents);
                // Removing one of two flights leaves the colour index at 2, while removing the
                // last one resets it to 0 and takes the camera off the glider.
                Assert.Equal(2, LogManager.ixlogColor);

                p.Files.SelectedItem = b;
                p.Click("toolStripRemoveFlight");
                Assert.Empty(p.Logs.openLogs);
                Assert.Equal(0, LogManager.ixlogColor);
                Assert.False(p.Mf.window3D.worldWindow.DrawArgs.WorldCamera.CameraOnGlider);
            }
        }

        [Fact]
        public void SeveralFlightsOpenInAShortWindow()
        {
            using (var p = new FlightProgram())
            {
                // At 200 px high, four open flights must still leave the grid's panel shown.
                p.Mf.Height = 200;
                foreach (string name in new[] { "a.igc", "b.igc", "c.igc", "d.igc" })
                    p.Logs.OpenLogFile(p.Igc(name));
                Assert.Equal(4, p.Grid.Rows.Count);
                Assert.False(p.Mf.window3D.splitContainer1.Panel2Collapsed);
            }
        }

        [Fact]
        public void GliderModelsLoadAndDraw()
        {
            using (var p = new FlightProgram())
            {
                WorldWindow ww = p.Mf.window3D.worldWindow;
                // a .x model without materials, and a .ddd model of a square in two faces, one
                // coloured and one textured
                string x = Path.Combine(p.Dir, "plain.x");
                // This text .x file holds one triangle with three vertices and no material list.
                File.WriteAllText(x, "xof 0303txt 0032\r\nMesh Plain {\r\n 3;\r\n -1.0;0.0;0.0;,\r\n 1.0;0.0;0.0;,\r\n 0.0;0.0;2.0;;\r\n 1;\r\n 3;0,1,2;;\r\n}\r\n");
                // Two blank 8×8 bitmaps are saved under the texture names that the .ddd file
                // lists.
                using (var bmp = new Bitmap(8, 8))
                {
                    bmp.Save(Path.Combine(p.Dir, "wing.png"));
                    bmp.Save(Path.Combine(p.Dir, "body.png"));
                }
                string ddd = Path.Combine(p.Dir, "square.ddd");
                File.WriteAllText(ddd, "Test\r\n1\r\n256\r\nwing.png\r\nbody.png\r\n0 1\r\n4\r\n0 0 0\r\n1 0 0\r\n1 1 0\r\n0 1 0\r\n2\r\n" +
                    "3 0 1 2 0 0 1 255 0 0 0\r\n3 0 2 3 2 0 1 0 0 0 0\r\n3\r\n0 0\r\n256 0\r\n256 256\r\n2\r\n3 0 1 2\r\n3 0 2 1\r\n");
                foreach (string model in new[] { x, ddd })
                {
                    // Each model is loaded as a MeshObject, added to the world for one frame,
                    // checked, and then removed again before the next.
                    var glider = new MeshObject("Plane", model, ww.CurrentWorld, ww.DrawArgs, 1);
                    ww.CurrentWorld.RenderableObjects.Add(glider);
                    p.Frames(20);
                    // the last subset drawn, plain or textured, is lit white, not black
                    Assert.Equal(Color.White.ToArgb(), ww.DrawArgs.device.Material.Diffuse.ToArgb());
                    // and the globe's transform is as it was, for the flight's track drawn next
                    Assert.Equal(Matrix.Identity, ww.DrawArgs.device.Transform.World);
                    ww.CurrentWorld.RenderableObjects.Remove(glider);
                }
            }
        }

        [Fact]
        public void LogReadsFixesTakeoffCirclingAndWind()
        {
            using (var p = new FlightProgram())
            {
                // the wind is read from the unfiltered ground speeds of the circles
                Form1.wpConfig.Stats.GroundSpeedFilter = 1;
                p.Logs.OpenLogFile(p.Igc("a.igc"));
                Log log = p.Logs.openLogs[0].log;
                // Times are counted as seconds after the first record at 36000.
                Func<int, int> secs = ix => log[ix].TimeStamp - 36000;

                Assert.Equal(new object[] { "John Smith", "ASW 27", "D-1234", "XY", "Testfield", new DateTime(2024, 7, 15) },
                    new object[] { log._hdr.Pilot, log._hdr.GliderType, log._hdr.GliderRegistration, log._hdr.GliderContestNr, log._hdr.Site, log._hdr.Date });
                // 620 s and 740 m match the four legs of ClimbThenGlide.
                Assert.Equal(620, secs(log.Length - 1));
                Assert.Equal(500 + 180 + 360 - 300, log[log.Length - 1].GPSAltitude);
                // Records are 4 s apart, as Write spaces them.
                Assert.Equal(4, log.FixRate);
                // takeoff once the filtered speed passes 20 kt on tow, release at the first circles
                Assert.InRange(secs(log.ixTakeoff), 24, 80);
                Assert.InRange(secs(log.ixReleaseFromTow), 84, 100);
                for (int ix = 0; ix < log.Length; ix++)
                {
                    // Records from 84 s to 320 s are circling right, and those before 80 s or
                    // after 340 s are straight; the ones in between are not checked.
                    DIR_STATS expected = secs(ix) > 80 && secs(ix) <= 320 ? DIR_STATS.CircleRight : secs(ix) < 80 || secs(ix) > 340 ? DIR_STATS.Straight : log[ix].dirTurn;
                    Assert.Equal(expected, log[ix].dirTurn);
                }
                // the drift of the circles gives a wind from the west
                GPSFIX end = log[log.Length - 1];
                Assert.InRange(end.WindFrom, 260, 280);
                // The written drift is 5 m/s, which is 18 km/h, the top of the accepted range.
                Assert.InRange(end.WindSpeedKmh, 3, 18);

                // circles 400 m below sea level
                p.Logs.OpenLogFile(Tests.Igc.Write(p.Dir, "low.igc", null, (20, 0, 0, 0), (60, 0, -15, 30), (240, 36, 0, 25)));
                Log low = p.Logs.openLogs[1].log;
                Assert.Equal(-400, low[low.Length - 1].GPSAltitude);
                Assert.InRange(low[low.Length - 1].WindFrom, 260, 280);
            }
        }

        [Fact]
        public void HeaderAndRecordsAsLogReadsThem()
        {
            using (var p = new FlightProgram())
            {
                // a 1999 flight, an engine noise field declared at bytes 36-38, a pilot event, and
                // two engine runs: the soaring is the longer stretch between them
                var sb = new StringBuilder("AXXX001\r\nHFDTE010699\r\nHFPLTPILOT:\r\nI013638ENL\r\n");
                for (int i = 0; i < 30; i++)
                {
                    // Records are 2 s apart, and the latitude minutes grow by 0.030 each. ENL is
                    // 900 for i < 10 (0 to 18 s) and for 20 ≤ i < 25 (40 to 48 s), and 020 for the
                    // rest.
                    sb.AppendFormat("B1000{0:D2}46{1:D5}N01400000EA0050000500{2}\r\n", i * 2, i * 30, i < 10 || i >= 20 && i < 25 ? "900" : "020");
                    if (i == 20)
                        sb.Append("E1000401PEV\r\n");
                }
                string igc = Path.Combine(p.Dir, "e.igc");
                File.WriteAllText(igc, sb.ToString());
                p.Logs.OpenLogFile(igc);
                Log log = p.Logs.openLogs.Single().log;

                Assert.Equal(new DateTime(1999, 6, 1), log._hdr.Date);
                Assert.Null(log._hdr.Pilot);
                Assert.Equal(900, log[0].ENL);
                Assert.Equal(20, log[log.Length - 1].ENL);
                Assert.Equal(1, log._log.Single(f => f.TimeStamp == 36040).fPilotEvent);
                Assert.Equal(1, log._log.Count(f => f.fPilotEvent == 1));
                // The soaring runs from the last noisy record of the first run (18 s) to the last
                // quiet record before the second run (38 s). That is ten records, against five
                // after the second run.
                Assert.Equal(36018, log[log.ixReleaseFromTow].TimeStamp);
                Assert.Equal(36038, log[log.ixSoaringStop].TimeStamp);

                // the longer date line of newer recorders, and a self-launch: one engine run, the
                // soaring all after it
                sb = new StringBuilder("AXXX001\r\nHFDTEDATE:150724,01\r\nI013638ENL\r\n");
                for (int i = 0; i < 30; i++)
                    sb.AppendFormat("B1000{0:D2}46{1:D5}N01400000EA0050000500{2}\r\n", i * 2, i * 30, i < 10 ? "900" : "020");
                igc = Path.Combine(p.Dir, "s.igc");
                File.WriteAllText(igc, sb.ToString());
                p.Logs.OpenLogFile(igc);
                log = p.Logs.openLogs[1].log;
                Assert.Equal(new DateTime(2024, 7, 15), log._hdr.Date);
                Assert.Equal(36020, log[log.ixReleaseFromTow].TimeStamp);
                Assert.Equal(36058, log[log.ixSoaringStop].TimeStamp);
            }
        }
    }
}
