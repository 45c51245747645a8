using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ALRITRA;
using Microsoft.DirectX;
using WorldWind;
using Xunit;

namespace ALRITRA.Tests
{
	/// <summary>
	/// The OLC panel: reading the setup files when it is built, the Classic and FAI optimisation of
	/// a flight (OLC.SetFlightLog and Compute on a Log read from an IGC file, as the statistics
	/// hand each new flight on), the glider index and airfield formats, and the claim URL.
	/// </summary>
	[Collection("Program")]
	public class OlcTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "olctests-" + Guid.NewGuid().ToString("N"));
		readonly string _saveDataPath = OLC.DataPath;
		readonly Form1 _saveMf = Program.mf;
		readonly OLC _saveOlc = Form1.browserOLC;
		readonly BrowserTasks _saveTasks = Form1.browserTasks;
		readonly CTasks _saveAvDbTasks = AvDb.tasks, _saveCTaskTasks = CTask.tasks;
		readonly Form1 _mf = new Form1();
		readonly WorldWindow _window = new WorldWindow();

		// Turnpoints in thousandths of a minute of arc (latitude north, longitude east), the unit of
		// the B records: the home field T, the release A 3 km north of it, then B and C.
		static readonly int[] T = { 46 * 60000 + 950, 14 * 60000 };
		static readonly int[] A = { 46 * 60000 + 2570, 14 * 60000 };
		static readonly int[] B = { 46 * 60000 + 2570, 14 * 60000 + 38860 };
		static readonly int[] C = { 45 * 60000 + 39200, 14 * 60000 + 19400 };

		const string Gliders = "<?xml version=\"1.0\"?><olc2006><!-- index --> " +
			"<glider><typ>Club Trainer</typ><idx>100</idx><klasse>2</klasse><id>CT</id><motor>1</motor></glider>" +
			"<glider><typ>Motor Eighteen</typ><idx>118</idx><klasse>6</klasse><id>M18</id><motor>2</motor></glider></olc2006>";

		// The home field at 46°00'57"N; North Strip 1 minute (1.85 km) north of it.
		const string Airfields = "<?xml version=\"1.0\"?><olc>" +
			"<airfields><id>1001</id><name>Home Field</name><icao_id>XXHF</icao_id><country>SI</country><latitude>N460057</latitude><longitude>E0140000</longitude></airfields>" +
			"<airfields><id>1002</id><name>North Strip</name><icao_id>XXNS</icao_id><country>SI</country><latitude>N460157</latitude><longitude>E0140000</longitude></airfields>" +
			"<airfields><id>1003</id><name>Far Field</name><country>AT</country><latitude>N470000</latitude><longitude>E0150000</longitude></airfields></olc>";

		public OlcTests()
		{
			Directory.CreateDirectory(_dir);
			Form1.wpConfig = new WPSettings();
			Program.mf = _mf;
			_window.CurrentWorld = new World("Earth", Vector3.Empty, Quaternion.RotationYawPitchRoll(0, 0, 0), 6378137f, _dir, null);
			OLC.DataPath = _dir;
		}

		public void Dispose()
		{
			OLC.DataPath = _saveDataPath;
			Program.mf = _saveMf;
			Form1.browserOLC = _saveOlc;
			Form1.browserTasks = _saveTasks;
			AvDb.tasks = _saveAvDbTasks;
			CTask.tasks = _saveCTaskTasks;
			_window.Dispose();
			_mf.Dispose();
			Directory.Delete(_dir, true);
		}

		void SetupFiles()
		{
			File.WriteAllText(Path.Combine(_dir, "OLC_Glider_Index.xml"), Gliders);
			File.WriteAllText(Path.Combine(_dir, "OLC_Airfields.xml"), Airfields);
		}

		static COORDINATE Pos(int[] p)
		{
			COORDINATE c = new COORDINATE();
			c.FromIntegers(p[0] / 60000, p[0] % 60000 / 1000, p[0] % 1000, true, p[1] / 60000, p[1] % 60000 / 1000, p[1] % 1000, true);
			return c;
		}

		/// <summary>
		/// Fixes every 10 s: six on the ground at T, an aerotow climbing north to A, the triangle
		/// A-B-C-A level at 1000 m (about 150 km/h) and back to T. Returns the fixes as lat, lon, alt.
		/// </summary>
		static List<int[]> Flight()
		{
			List<int[]> fixes = new List<int[]>();
			for (int i = 0; i < 6; i++)
				fixes.Add(new int[] { T[0], T[1], 500 });
			int[][] legs = { T, A, B, C, A, T };
			int[] steps = { 8, 120, 120, 120, 8 };
			for (int l = 0; l < steps.Length; l++)
				for (int k = 1; k <= steps[l]; k++)
				{
					int[] p = legs[l], q = legs[l + 1];
					fixes.Add(new int[] { p[0] + (q[0] - p[0]) * k / steps[l], p[1] + (q[1] - p[1]) * k / steps[l],
						l == 0 ? 500 + 500 * k / steps[l] : 1000 });
				}
			return fixes;
		}

		string WriteIgc(List<int[]> fixes)
		{
			StringBuilder igc = new StringBuilder("AXXX001\r\nHFDTE150607\r\nHFPLTPILOTINCHARGE:Test Pilot\r\n");
			int t = 10 * 3600;
			foreach (int[] f in fixes)
			{
				igc.AppendFormat("B{0:00}{1:00}{2:00}{3:00}{4:00000}N{5:000}{6:00000}EA{7:00000}{7:00000}\r\n",
					t / 3600, t % 3600 / 60, t % 60, f[0] / 60000, f[0] % 60000, f[1] / 60000, f[1] % 60000, f[2]);
				t += 10;
			}
			string path = Path.Combine(_dir, "triangle.igc");
			File.WriteAllText(path, igc.ToString());
			return path;
		}

		Log ReadLog(string path)
		{
			DataGridView grid = new DataGridView();
			grid.ColumnCount = 13;
			LogManager.LOGDESCRIPTOR descriptor = new LogManager.LOGDESCRIPTOR();
			descriptor.fileName = path;
			descriptor.logRow = grid.Rows[grid.Rows.Add()];
			Log log = new Log(_window, descriptor, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Model", "airplane2.x"), 0);
			Assert.True(log.ReadLog(path));
			return log;
		}

		[Fact]
		public void OptimisesATriangleFlightIntoClassicAndFaiTasks()
		{
			File.WriteAllText(Path.Combine(_dir, "OLC_Glider_Index.xml"), Gliders);
			OLC olc = Form1.browserOLC = new OLC();
			Assert.True(olc.fSetupComplete);
			// The task panel with its task list and the aviation database's world, which the 3D
			// window's Load builds in the program.
			_mf.window3D = new Window3D(_mf, new ToolStripMenuItem());
			Form1.browserTasks = new BrowserTasks(_mf);
			AvDb.Init(_window.CurrentWorld, 10, _window.DrawArgs);
			typeof(BrowserTasks).GetMethod("Window3D_Load", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(Form1.browserTasks, new object[] { null, EventArgs.Empty });
			List<int[]> fixes = Flight();

			// The completion comes back to this thread through its message queue, as in the program.
			Action<List<int[]>> compute = f =>
			{
				SynchronizationContext saved = SynchronizationContext.Current;
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				try
				{
					olc.SetFlightLog(ReadLog(WriteIgc(f)));
					olc.Compute(new ToolStripProgressBar());
					DateTime deadline = DateTime.Now.AddSeconds(60);
					while (olc.fOptimizationInProgress && DateTime.Now < deadline)
					{
						Application.DoEvents();
						Thread.Sleep(5);
					}
				}
				finally
				{
					SynchronizationContext.SetSynchronizationContext(saved);
				}
			};
			// Without the airfields the search for the departure airfield throws: the run is
			// reported as failed and gives no task.
			compute(fixes);
			Assert.StartsWith("OLC Optimization failed", ((StatusStrip)_mf.Controls.Find("statusStrip1", true)[0]).Items["toolStripStatusLabel1"].Text);
			Assert.Equal(CTasks.TASKS_NR, Form1.browserTasks.tasks.task.Length);
			SetupFiles();
			olc.ReadOLCAirports(Path.Combine(_dir, "OLC_Airfields.xml"));
			compute(fixes);

			// Release is detected on the first fix after the turn at A (R). The Classic route runs
			// R-B-C-A, padded at R to six waypoints, so its last leg ends on the sixth and counts
			// 0.8 in the points; the FAI triangle is B-C-A.
			COORDINATE r = Pos(fixes[6 + 8]);
			uint rb = Tools.Distance(r, Pos(B)), bc = Tools.Distance(Pos(B), Pos(C)), ca = Tools.Distance(Pos(C), Pos(A)), ab = Tools.Distance(Pos(A), Pos(B));
			OLCDeclaration decl = Form1.wpConfig.OLCDeclaration;
			CTask[] tasks = Form1.browserTasks.tasks.task;
			Assert.Equal(new[] { "Task OLC Classic", "Task OLC FAI" }, tasks.Skip(CTasks.TASKS_NR).Select(t => t.Name));
			Assert.Equal(rb + bc + ca, tasks[CTasks.TASKS_NR].waypoints.Last().distanceTask);
			Assert.Equal("OLC Classic: 149.8km", olc.hdrClassic.HeaderText);
			Assert.Equal((rb + bc + 0.8f * ca) / 1000f, decl.RawpointsClassic, 2);
			Assert.Equal(bc + ca + ab, tasks[CTasks.TASKS_NR + 1].waypoints.Last().distanceTask);
			Assert.Equal("OLC FAI: 150.3km", olc.hdrFAI.HeaderText);
			Assert.Equal((bc + ca + ab) / 1000f, decl.RawpointsFAI, 2);
			Assert.Equal("11:02:10", decl.TimeFinish_UTC);
			Assert.Equal("1001", decl.DepartureAirport_ID);
			Assert.Equal("Home Field", decl.DepartureAirport_Name);

			// A local flight next, out to A and back: no triangle, so no FAI result remains.
			compute(fixes.Take(6 + 8).Concat(fixes.Take(6 + 8).Reverse()).ToList());
			Assert.Equal("", olc.hdrFAI.HeaderText);
			Assert.Equal(0, decl.RawpointsFAI);
			Assert.Equal("", decl.Waypoint1FAI);
		}

		[Fact]
		public void GliderIndexSkipsCommentsAndRestoresTheSavedGlider()
		{
			// Without the index the setup is not complete, nothing is optimised and no points are
			// shown.
			OLC olc = new OLC();
			Assert.False(olc.fSetupComplete);
			Assert.Equal("", Form1.wpConfig.OLCDeclaration.Points_Classic);

			string file = Path.Combine(_dir, "gliders.xml");
			File.WriteAllText(file, Gliders);
			Form1.wpConfig.OLCDeclaration.SelectedGlider = 1;
			olc.ReadGliders(file);
			Assert.Equal(new object[] { "Club Trainer", "Motor Eighteen" }, olc.cbGliders.Items.Cast<object>());
			OLCDeclaration decl = Form1.wpConfig.OLCDeclaration;
			Assert.Equal(118, decl.gliderIndex);
			Assert.Equal(OLC.CompetitionClass.Class_18m, decl.CompetitionClass);
			Assert.True(decl.Motorglider);
			olc.cbGliders.SelectedIndex = 0;
			Assert.Equal(OLC.CompetitionClass.ClubClass, decl.CompetitionClass);
			Assert.False(decl.Motorglider);
		}

		[Fact]
		public void AirfieldCoordinatesReadDegreesMinutesSecondsAndHemisphere()
		{
			COORDINATE c = new COORDINATE();
			c.FromOLCLat("S334512");
			c.FromOLCLon("W0701030");
			Assert.Equal(-(33 * 360000 + 45 * 6000 + 12 * 100), c.Lat);
			Assert.Equal(-(70 * 360000 + 10 * 6000 + 30 * 100), c.Lon);
			c.FromOLCLat("N460057");
			Assert.Equal(46 + 57 / 3600.0, c.dLat, 9);
		}

		[Fact]
		public void FaiStrideStaysCoarseOverALongSoaringRange()
		{
			// Over 13618 fixes the estimate for stride 1 passes 2^32; stride 48 is the cheapest.
			MethodInfo calc = typeof(TriangleOptimizer).GetMethod("CalcStepSize", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.Equal(48, calc.Invoke(new OLC2006FAI(null), new object[] { 0, 13617 }));
		}

		[Fact]
		public void ClaimUrlCarriesDeclarationAndTurnpoints()
		{
			SetupFiles();
			OLCDeclaration decl = Form1.wpConfig.OLCDeclaration;
			decl.SelectedGlider = 1;
			decl.SelectedCountry = 26; // USA-Region 1, a country split into regions
			OLC olc = Form1.browserOLC = new OLC();

			Log log = new Log(_window, new LogManager.LOGDESCRIPTOR(), null, 0);
			log.FileName = "/flights/07F_day.igc";
			log._hdr.Date = new DateTime(2007, 6, 15);
			olc.SetFlightLog(log);
			decl.FirstName = "Jörg";
			decl.LastName = "Mc Doe";
			decl.BirthDate = new DateTime(1970, 12, 31);
			decl.CallSign = "T1";
			decl.DepartureAirport_ID = "1001";
			decl.EngineShutdown = "10:02:20";
			decl.TimeDeparture_UTC = "10:05:00";
			decl.TimeDepartureFAI_UTC = "10:06:00";
			olc.txtTimeTakeoff = "10:01:10";
			olc.txtTimeFinish = "11:02:10";
			olc.txtTimeFinishFAI = "11:01:00";

			CTask task = new CTask();
			task.optimization = CTask.OPTIMIZEDFOR.OLCClassic;
			COORDINATE p = new COORDINATE();
			p.FromIntegers(33, 45, 123, false, 70, 5, 7, false);
			task.waypoints.Add(new CTaskWpt(null, "Start", "Optimized", p, 0, 0, "", new Vector3()));
			olc.SetOptimizedTask(task);

			// Days since 1 Jan 1601 for the flight date; times as the declaration holds them.
			Assert.Equal("http://www.segelflugszene.de/olc-cgi/olc-usa/olc?OLCvnolc=J%C3%B6rg&na=Mc%20Doe&geb=31.12.70" +
				"&igcfn=07F_day&Klasse=6&igty=M18&ft=148453&t0=10:01:10&s0=10:05:00&s6=11:02:10&flugzeug=2&sta=1001" +
				"&fstart=10:02:20&ffinish=11:02:10&region=u01&gid=T1" +
				"&w0bh=S&w0bg=33&w0bm=45&w0bmd=123&w0lh=W&w0lg=070&w0lm=05&w0lmd=007",
				olc.CreateOlcURL(CTask.OPTIMIZEDFOR.OLCClassic));

			// The FAI claim takes the FAI times and "fai" turnpoint fields.
			task.optimization = CTask.OPTIMIZEDFOR.OLC_FAI;
			olc.SetOptimizedTask(task);
			string fai = olc.CreateOlcURL(CTask.OPTIMIZEDFOR.OLC_FAI);
			Assert.Contains("&s0=10:06:00&s6=11:01:00&", fai);
			Assert.EndsWith("&fai0bh=S&fai0bg=33&fai0bm=45&fai0bmd=123&fai0lh=W&fai0lg=070&fai0lm=05&fai0lmd=007", fai);
		}
	}
}
