using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ALRITRA;
using Microsoft.DirectX;
using WeifenLuo.WinFormsUI.Docking;
using WorldWind;
using Xunit;

namespace ALRITRA.Tests
{
	/// <summary>
	/// The tasks as the program's start builds them: the main form, the 3D window and the Tasks
	/// panel, whose tasks are read when the 3D window has loaded. The tasks file is in a temporary
	/// folder.
	/// </summary>
	internal sealed class TasksStart : IDisposable
	{
		internal readonly string Dir = Path.Combine(Path.GetTempPath(), "taskstests-" + Guid.NewGuid().ToString("N"));
		internal Form1 Mf;
		internal BrowserTasks BT;
		internal Form Host;
		internal CUserWpt Alpha, Bravo, Charlie;

		internal TasksStart()
		{
			Directory.CreateDirectory(Dir);
			Start();
			Alpha = new CUserWpt("Alpha", "A1", 1000, 46.0, 14.0, null);
			Bravo = new CUserWpt("Bravo", "B2", 1200, 46.5, 14.5, null);
			Charlie = new CUserWpt("Charlie", "C3", 900, 46.0, 15.0, null);
		}

		/// <summary>
		/// A start of the program as far as the tasks go; a second call is the next start.
		/// </summary>
		internal void Start()
		{
			Dispose(false);
			Mf = new Form1();
			Program.mf = Mf;
			Mf.window3D = new Window3D(Mf, new ToolStripMenuItem());
			BT = new BrowserTasks(Mf);
			typeof(BrowserTasks).GetField("tasksFile", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BT, Path.Combine(Dir, "Settings_Tasks.xml"));
			// The 3D window's Load: of its own handler's work, the tasks need AvDb's world and the
			// elevations.
			AvDb.currentWorld = new World("Earth", Vector3.Empty, Quaternion.RotationYawPitchRoll(0, 0, 0), 6378137f, Dir, null);
			Elevation.Init(World.Settings.VerticalExaggeration, AvDb.currentWorld.EquatorialRadius, AvDb.currentWorld.TerrainAccessor);
			Mf.window3D.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), Mf.window3D, "Window3D_Load");
			typeof(Form).GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Mf.window3D, new object[] { EventArgs.Empty });
		}

		internal CTasks Tasks { get { return BT.tasks; } }
		internal TreeView Tree { get { return (TreeView)Get("treeTasks"); } }
		internal Button Button(string name) { return (Button)Get(name); }

		/// <summary>
		/// Docks the panel in a shown window, so the tree has a layout and the buttons can be clicked.
		/// </summary>
		internal void Show()
		{
			Host = new Form();
			Host.Size = new Size(400, 700);
			DockPanel panel = new DockPanel();
			panel.Theme = new DockTheme();
			panel.Dock = DockStyle.Fill;
			Host.Controls.Add(panel);
			Host.Show();
			BT.Show(panel, DockState.DockLeft);
			Application.DoEvents();
		}

		/// <summary>
		/// A click on a user waypoint on the globe (AvDb's selection of the point under the mouse).
		/// </summary>
		internal static void Click(CUserWpt w)
		{
			PointEntry pe = new PointEntry();
			pe.obj = w;
			pe.cartesianPoint = MathEngine.SphericalToCartesian(w.m_C.dLat, w.m_C.dLon, w.altitude);
			AvDb.SelectPointEntry(pe);
		}

		/// <summary>
		/// The drop of a waypoint dragged from the globe onto a node of the task tree.
		/// </summary>
		internal void Drop(CUserWpt w, TreeNode node)
		{
			Point p = Tree.PointToScreen(new Point(node.Bounds.X + 2, node.Bounds.Y + node.Bounds.Height / 2));
			DragEventArgs e = new DragEventArgs(new DataObject(w), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy);
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Tree, new object[] { e });
		}

		internal static string[] Names(CTask t)
		{
			return t.node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}

		object Get(string name)
		{
			return typeof(BrowserTasks).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(BT);
		}

		void Dispose(bool all)
		{
			if (Host != null) Host.Dispose();
			if (BT != null) BT.Dispose();
			if (Mf != null) { Mf.window3D.Dispose(); Mf.Dispose(); }
			Host = null;
			if (all) Directory.Delete(Dir, true);
		}

		public void Dispose()
		{
			Dispose(true);
			AvDb.SetTasks(null);
			Program.mf = null;
		}
	}

	[Collection("Program")]
	public class TasksTests
	{
		static CTaskWpt Wpt(double lat, double lon)
		{
			COORDINATE c = new COORDINATE(); c.dLat = lat; c.dLon = lon;
			return new CTaskWpt(null, "", "", c, 0, 0f, "", Vector3.Empty);
		}

		/// <summary>
		/// A task of legs through the given points, with its statistics and gates computed.
		/// </summary>
		static CTask Task(params CTaskWpt[] points)
		{
			CTask t = new CTask();
			t.waypoints.AddRange(points);
			t.UpdateStatistics();
			return t;
		}

		[Fact]
		public void TaskMadeOnTheGlobeShowsItsDistanceAndIsReadBackAtTheNextStart()
		{
			using (TasksStart s = new TasksStart())
			{
				s.Show();
				Assert.Equal(CTasks.TASKS_NR, s.Tree.Nodes.Count);
				Assert.Same(s.Tasks, AvDb.tasks);

				CTask t1 = s.Tasks.task[1];
				s.Tree.SelectedNode = t1.node;
				TasksStart.Click(s.Alpha);
				TasksStart.Click(s.Bravo);
				uint ab = Tools.Distance(s.Alpha.m_C, s.Bravo.m_C);
				Assert.Equal(new[] { "Alpha", "Bravo" }, TasksStart.Names(t1));
				Assert.Same(t1, s.Tasks.GetSelectedTask());
				Assert.Same(t1, s.Tasks.taskGrid.SelectedObject);
				Assert.Equal(string.Format("{0:f1}km", ab / 1000F), t1.Km);

				s.Drop(s.Charlie, s.Tasks.task[2].node);
				Assert.Equal(new[] { "Charlie" }, TasksStart.Names(s.Tasks.task[2]));

				s.BT.SaveTasks();
				s.Start();
				Assert.Same(s.Tasks, AvDb.tasks);
				CTask r1 = s.Tasks.task[1];
				Assert.Equal(new[] { "Alpha", "Bravo" }, TasksStart.Names(r1));
				Assert.Equal(ab, r1.waypoints[1].distanceTask);
				Assert.Equal(s.Bravo.m_C, r1.waypoints[1].Position);
				Assert.Equal(1200, r1.waypoints[1].elevation);
				// Its point in 3D lies the task's 500 ft above the 1200 ft elevation.
				Vector3 v = r1.waypoints[1].positionV3;
				Assert.InRange(MathEngine.CartesianToSpherical(v.X, v.Y, v.Z).X - Elevation.ElevationFtToAltitude(1700), -2f, 2f);
				Assert.Equal(1000u, r1.StartWidthMeters);
				Assert.Equal(new[] { "Charlie" }, TasksStart.Names(s.Tasks.task[2]));
			}
		}

		[Fact]
		public void OptimizedTaskIsListedWithItsDistanceThenRemovedAndNeverSaved()
		{
			// As OLC uses the panel: it may never have been shown.
			using (TasksStart s = new TasksStart())
			{
				CTask opt = Task(Wpt(46.0, 14.0), Wpt(46.0, 15.0));
				opt.Name = "OLC";
				s.BT.InsertOptimizedTask(CTask.OPTIMIZEDFOR.OLCClassic, opt);
				Assert.Same(opt, s.Tasks.task[CTasks.TASKS_NR]);
				Assert.Equal(CTasks.TASKS_NR + 1, s.Tree.Nodes.Count);
				Assert.Equal(Tools.Distance(opt.waypoints[0].Position, opt.waypoints[1].Position), opt.waypoints[1].legDistance);

				s.BT.SaveTasks();
				Assert.Equal(CTasks.TASKS_NR + 1, s.Tasks.task.Length);
				s.BT.ResetOptimizedTasks();
				Assert.Equal(CTasks.TASKS_NR, s.Tasks.task.Length);
				Assert.Equal(CTasks.TASKS_NR, s.Tree.Nodes.Count);

				s.Start();
				Assert.Equal(CTasks.TASKS_NR, s.Tasks.task.Length);
			}
		}

		[Fact]
		public void UpDownAndDeleteKeepTheEndsAndTheTaskBeingBuilt()
		{
			using (TasksStart s = new TasksStart())
			{
				s.Show();
				CTask t = s.Tasks.task[0];
				s.Tree.SelectedNode = t.node;
				TasksStart.Click(s.Alpha);
				TasksStart.Click(s.Bravo);
				TasksStart.Click(s.Charlie);
				Button up = s.Button("buttonUp"), down = s.Button("buttonDown"), delete = s.Button("buttonDelete");

				// The first point cannot go up, the last cannot go down.
				s.Tree.SelectedNode = t.waypoints[0].node;
				Assert.False(up.Enabled);
				s.Tasks.OnButtonUp();
				s.Tree.SelectedNode = t.waypoints[2].node;
				Assert.False(down.Enabled);
				s.Tasks.OnButtonDown();
				Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, TasksStart.Names(t));

				// A moved point stays selected; new points still go to the same task.
				s.Tree.SelectedNode = t.waypoints[1].node;
				up.PerformClick();
				Assert.Equal(new[] { "Bravo", "Alpha", "Charlie" }, TasksStart.Names(t));
				Assert.Same(t.waypoints[0].node, s.Tree.SelectedNode);
				Assert.False(up.Enabled);
				down.PerformClick();
				Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, TasksStart.Names(t));
				Assert.Same(t.waypoints[1].node, s.Tree.SelectedNode);

				delete.PerformClick();
				Assert.Equal(new[] { "Alpha", "Charlie" }, TasksStart.Names(t));
				Assert.Equal(Tools.Distance(s.Alpha.m_C, s.Charlie.m_C), t.waypoints[1].distanceTask);
				Assert.Equal(0, s.Tasks.ixPointAndClickTask);
				TasksStart.Click(s.Bravo);
				Assert.Equal(new[] { "Alpha", "Charlie", "Bravo" }, TasksStart.Names(t));

				// The globe drew the leg to the mouse from the last point; the task selected draws
				// none, and shows the legs alone.
				t.distFloatingLeg = 5000;
				s.Tree.SelectedNode = t.node;
				Assert.Same(t, s.Tasks.taskGrid.SelectedObject);
				Assert.Equal(string.Format("{0:f1}km", t.waypoints[2].distanceTask / 1000F), t.Km);
			}
		}

		[Fact]
		public void FaiAreaOfTheLegBeingDrawnShowsOnceSwitchedOn()
		{
			using (TasksStart s = new TasksStart())
			using (WorldWindow w = new WorldWindow())
			{
				w.Size = new Size(800, 600);
				w.CurrentWorld = AvDb.currentWorld;
				w.GotoLatLonAltitude(46.3, 14.5, 200000);
				DrawArgs.LastMousePosition = new Point(400, 300);
				s.Show();
				s.Tree.SelectedNode = s.Tasks.task[0].node;
				TasksStart.Click(s.Alpha);
				TasksStart.Click(s.Charlie);
				Assert.True(s.Tasks.fMouseDrawTaskLeg);

				// The area is the one fill drawn without texture, which it leaves off.
				s.Tasks.Render(w.DrawArgs);
				Assert.Equal(Microsoft.DirectX.Direct3D.TextureOperation.Modulate, w.DrawArgs.device.TextureState[0].ColorOperation);
				s.BT.FAIOn(true);
				s.Tasks.Render(w.DrawArgs);
				Assert.Equal(Microsoft.DirectX.Direct3D.TextureOperation.Disable, w.DrawArgs.device.TextureState[0].ColorOperation);
			}
		}

		[Fact]
		public void DistanceCountsTheLegsAndTheLegToTheMouse()
		{
			using (new TasksStart())
			{
				CTask t = Task(Wpt(46.0, 14.0));
				t.distFloatingLeg = 5000;
				Assert.Equal("0.0km", t.Km);

				t = Task(Wpt(46.0, 14.0), Wpt(47.0, 14.0), Wpt(47.0, 15.0));
				uint legs = t.waypoints[1].legDistance + t.waypoints[2].legDistance;
				t.distFloatingLeg = 5000;
				Assert.Equal(string.Format("{0:f1}km", (legs + 5000) / 1000F), t.Km);
				Assert.Equal(string.Format("{0:f1}nm", (legs + 5000) / 1852.0), t.NM);
				Assert.Equal(string.Format("{0:f1}sm", (legs + 5000) / 1609.344), t.SM);
			}
		}

		[Fact]
		public void FaiTriangleMustCloseOnItsStart()
		{
			using (new TasksStart())
			{
				CTaskWpt a = Wpt(46.0, 14.0), b = Wpt(46.0, 15.0), c = Wpt(46.7, 14.5);
				Assert.True(Task(a, b, c, Wpt(46.0, 14.0)).FAITriangle);
				Assert.False(Task(a, b, c, Wpt(46.0, 14.01)).FAITriangle);
				Assert.False(Task(a, b, c).FAITriangle);
			}
		}

		[Fact]
		public void GatesLieAcrossTheLegBehindTheStartAndBeyondTheFinish()
		{
			using (new TasksStart())
			{
				// A leg due north.
				CTaskWpt a = Wpt(46.0, 14.0), b = Wpt(46.5, 14.0);
				CTask t = Task(a, b);
				// A start line of 1000 m lies across the leg: 500 m west and east of the start.
				Assert.Equal(2, t.gStart.aCylinder.Length);
				Assert.InRange(Tools.Distance(a.Position, t.gStart.aCylinder[0]), 495u, 505u);
				Assert.InRange(Tools.TrueCourse(a.Position, t.gStart.aCylinder[0]) * 180 / Math.PI, 268.0, 272.0);
				Assert.InRange(Tools.TrueCourse(a.Position, t.gStart.aCylinder[1]) * 180 / Math.PI, 88.0, 92.0);

				// With its own bearing it lies north to south.
				t.StartType = CTask.GATETYPE.LineWithBearing;
				t.StartBearing = 90;
				t.UpdateStatistics();
				double north = Tools.TrueCourse(a.Position, t.gStart.aCylinder[0]) * 180 / Math.PI;
				Assert.True(north < 1.0 || north > 359.0);

				// The 90 degree sectors open behind the start and beyond the finish.
				t.StartType = CTask.GATETYPE.FAI_90_degrees;
				t.FinishType = CTask.GATETYPE.FAI_90_degrees;
				t.UpdateStatistics();
				COORDINATE[] start = t.gStart.aCylinder, finish = t.gFinish.aCylinder;
				Assert.Equal(a.Position, start[0]);
				Assert.Equal(b.Position, finish[finish.Length - 1]);
				foreach (COORDINATE p in start.Skip(1).Take(start.Length - 2))
				{
					Assert.InRange(Tools.Distance(a.Position, p), 990u, 1010u);
					Assert.InRange(Tools.TrueCourse(a.Position, p) * 180 / Math.PI, 134.9, 225.1);
				}
				foreach (COORDINATE p in finish.Skip(1).Take(finish.Length - 2))
				{
					double crs = Tools.TrueCourse(b.Position, p) * 180 / Math.PI;
					Assert.InRange(Tools.Distance(b.Position, p), 990u, 1010u);
					Assert.True(crs < 45.1 || crs > 314.9);
				}
			}
		}
	}
}
