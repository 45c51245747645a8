/*
 * Builds small aviation inputs in a temporary folder and drives the program's AvDb and
 * BrowserProps code with them, the way the program's own start would. Wa1Writer produces a binary
 * .wa1 database and the OpenAir and .dat texts. AvDbStart sets up the settings, the globe window
 * and the docked Settings panel, and adds helpers that select tree nodes, click menus, answer the
 * file dialog and run globe frames. Each test opens an AvDbStart, calls Globe or Run, works
 * through the tree, the property grid and AvDb, then checks what the panel, the camera or the
 * written files show. Form1.wpConfig, AvDb's statics and World.Settings are shared by all tests,
 * so AvDbStart resets the settings on entry and on exit, and the class runs in the "Program"
 * collection, which xUnit does not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using ALRITRA;
using Microsoft.DirectX;
using WeifenLuo.WinFormsUI.Docking;
using WorldWind;
using Xunit;

namespace ALRITRA.Tests
{
	/// <summary>
	/// Writes a .wa1 aviation database in the layout AvDb.ReadAv, CDeserialize and the Deserialize
	/// methods read: a 512-byte header, the country table, the airspace directory and records, then
	/// one block of tagged sections per country. Coordinates are stored in 1/36000 degree, airspace
	/// boxes in 1/360000 degree. Each list of a country block starts with a placeholder element, so
	/// the airport ranges and the hours index of a frequency count from 1 (0: none).
	/// </summary>
	internal static class Wa1Writer
	{
		/// <summary>
		/// Degrees, with north and east positive; Coord turns them into 1/36000 degree when they
		/// are written.
		/// </summary>
		internal class Point { public string Ident; public double Lat, Lon; }
		internal class Navaid : Point { public string Name; public ushort Type; public double MHz; }
		/// <summary>
		/// Surface is a code that the reader names: the tests below expect 1 to read as Asphalt and
		/// 2 as Concrete, with feet shown in metres (10827 ft as 3300 m, 148 ft as 45 m).
		/// </summary>
		internal class Runway { public string End0, End1; public ushort LengthFt; public byte WidthFt, Surface; public double Lat0, Lon0, Lat1, Lon1; }
		/// <summary>
		/// MHz stays text and goes into a 16-byte field. A null Hours writes hours index 0, which
		/// the reader shows as an empty hours text ("Tower 118.000 ").
		/// </summary>
		internal class Freq { public CAcom.COMM_TYPE Type; public string MHz, Hours; }
		/// <summary>
		/// Runways, Freqs and Remarks are not written inside the airport record. They are pooled
		/// per country, and the record keeps the 1-based range of each.
		/// </summary>
		internal class Airport : Point
		{
			public string Name, City; public short ElevationFt;
			public Runway[] Runways; public Freq[] Freqs; public string[] Remarks;
		}
		/// <summary>
		/// LatLon alternates latitude and longitude, one pair per vertex, so its length must be
		/// even. ID and Name go into 14- and 18-byte fields.
		/// </summary>
		internal class Airspace { public string ID, Name; public SUATYPE Type; public ALTITUDE Low, High; public double[] LatLon; }
		internal class Country
		{
			public string Name, Code; public Airport[] Airports; public Navaid[] Navaids; public Point[] Waypoints;
			/// <summary>
			/// 0-based indexes into the file's airspace directory, which all countries share.
			/// </summary>
			public ushort[] Airspaces;
		}

		/// <summary>
		/// Slovenia and Austria; both point at the first airspace, Austria also at the second.
		/// </summary>
		internal static void WriteSample(string path, string airspaceTag)
		{
			// Each remark starts with one kind byte: the tests expect Ljubljana's remark to read
			// "Opr Hours: 0600-2200" and the other two to start with "Misc:".
			Country si = new Country {
				Name = "Slovenia", Code = "SI", Airspaces = new ushort[] { 0 },
				Airports = new Airport[] {
					new Airport { Ident = "LJLJ", Name = "Ljubljana", City = "Brnik", Lat = 46.2237, Lon = 14.4576, ElevationFt = 1273,
						Runways = new Runway[] { new Runway { End0 = "12", End1 = "30", LengthFt = 10827, WidthFt = 148, Surface = 1,
							Lat0 = 46.2306, Lon0 = 14.4450, Lat1 = 46.2168, Lon1 = 14.4702 } },
						Freqs = new Freq[] { new Freq { Type = CAcom.COMM_TYPE.TWR, MHz = "118.000" },
							new Freq { Type = CAcom.COMM_TYPE.ATIS, MHz = "126.075", Hours = "H24" } },
						Remarks = new string[] { "\x10" + "0600-2200" } },
					new Airport { Ident = "LJMB", Name = "Maribor", City = "Maribor", Lat = 46.4797, Lon = 15.6861, ElevationFt = 876,
						Runways = new Runway[] { new Runway { End0 = "14", End1 = "32", LengthFt = 8202, WidthFt = 148, Surface = 2,
							Lat0 = 46.4870, Lon0 = 15.6780, Lat1 = 46.4720, Lon1 = 15.6940 } },
						Freqs = new Freq[] { new Freq { Type = CAcom.COMM_TYPE.TWR, MHz = "119.200", Hours = "0700-1900" } },
						Remarks = new string[] { "\x0f" + "PPR" } } },
				Navaids = new Navaid[] { new Navaid { Ident = "LJB", Name = "LJB", Lat = 46.30, Lon = 14.50, Type = 3, MHz = 114.3 } },
				Waypoints = new Point[] { new Point { Ident = "RADOL", Lat = 46.35, Lon = 14.15 } } };
			Country at = new Country {
				Name = "Austria", Code = "AT", Airspaces = new ushort[] { 0, 1 },
				Airports = new Airport[] {
					new Airport { Ident = "LOWG", Name = "Graz", City = "Graz", Lat = 46.9911, Lon = 15.4396, ElevationFt = 1115,
						Runways = new Runway[] { new Runway { End0 = "17C", End1 = "35C", LengthFt = 9843, WidthFt = 148, Surface = 1,
							Lat0 = 47.0040, Lon0 = 15.4380, Lat1 = 46.9780, Lon1 = 15.4410 } },
						Freqs = new Freq[] { new Freq { Type = CAcom.COMM_TYPE.TWR, MHz = "118.200", Hours = "0500-2100" } },
						Remarks = new string[] { "\x0f" + "Gliders call Graz Tower" } } },
				Navaids = new Navaid[0], Waypoints = new Point[0] };
			// airspaceTag is appended to both IDs, so files written with different tags carry
			// different airspace IDs. Each CTR's box is a rectangle given corner by corner.
			Airspace[] suas = {
				new Airspace { ID = "LJLJCTR" + airspaceTag, Name = "LJLJ CTR", Type = SUATYPE.SUA_C,
					Low = new ALTITUDE { type = ALTTYPE.SURFACE }, High = new ALTITUDE { type = ALTTYPE.MSL, altitude = 5000 },
					LatLon = new double[] { 46.35, 14.30, 46.35, 14.60, 46.10, 14.60, 46.10, 14.30 } },
				new Airspace { ID = "LOWGCTR" + airspaceTag, Name = "LOWG CTR", Type = SUATYPE.SUA_C,
					Low = new ALTITUDE { type = ALTTYPE.SURFACE }, High = new ALTITUDE { type = ALTTYPE.FL, altitude = 6500 },
					LatLon = new double[] { 47.10, 15.30, 47.10, 15.60, 46.90, 15.60, 46.90, 15.30 } } };
			Write(path, new Country[] { si, at }, suas);
		}

		/// <summary>
		/// Writes in one pass. It leaves zeroed offset slots (a country's block offset, each
		/// airspace's record offset) and fills each one through Patch just before the record it
		/// points at is written. On disk: 512 zero bytes, the country count, one 52-byte table
		/// entry per country, the directory tag, the airspace count, 4 bytes per airspace offset,
		/// the airspace records, then the country blocks.
		/// </summary>
		internal static void Write(string path, Country[] countries, Airspace[] airspaces)
		{
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				w.Write(new byte[512]);
				w.Write(countries.Length);
				long table = w.BaseStream.Position;
				foreach (Country c in countries)
				{
					// A table entry is 52 bytes: the name in 24, 16 empty, a 4-byte block offset
					// at byte 40 (0 here, patched later), the code in 2, 2 empty, then two shorts
					// 0 and 1. A name over 24 characters throws in Str.
					Str(w, c.Name, 24); Str(w, "", 16); w.Write(0); Str(w, c.Code, 2); Str(w, "", 2);
					w.Write((short)0); w.Write((short)1);
				}
				w.Write(CSerialize.TYPE_SUA_DIR);
				w.Write(airspaces.Length);
				// dir is where the offset slots start; slot i lies at dir + 4 * i.
				long dir = w.BaseStream.Position;
				w.Write(new byte[4 * airspaces.Length]);
				for (int i = 0; i < airspaces.Length; i++)
				{
					Patch(w, dir + 4 * i);
					WriteAirspace(w, airspaces[i]);
				}
				// Country blocks follow all airspace records, and each table entry's slot at byte
				// 40 receives its block's start.
				for (int i = 0; i < countries.Length; i++)
				{
					Patch(w, table + 52 * i + 40);
					WriteCountry(w, countries[i]);
				}
			}
		}

		/// <summary>
		/// Writes the current position (where the next record starts) at the given offset.
		/// </summary>
		static void Patch(BinaryWriter w, long at)
		{
			// Offsets are stored as 32-bit ints, so the position is cast. Seeking back to pos
			// leaves the writer at the record the offset points at.
			int pos = (int)w.BaseStream.Position;
			w.Seek((int)at, SeekOrigin.Begin);
			w.Write(pos);
			w.Seek(pos, SeekOrigin.Begin);
		}

		/// <summary>
		/// A fixed-width field: each character keeps only its low byte, and the rest stays zero. A
		/// string longer than len throws IndexOutOfRangeException; a shorter one is zero-padded.
		/// </summary>
		static void Str(BinaryWriter w, string s, int len)
		{
			byte[] b = new byte[len];
			for (int i = 0; i < s.Length; i++) b[i] = (byte)s[i];
			w.Write(b);
		}

		/// <summary>
		/// Longitude first, then latitude, each rounded to 1/36000 degree: 46.2237 gives 1664053
		/// (from 1664053.2), and 14.4576 gives 520474 (from 520473.6).
		/// </summary>
		static void Coord(BinaryWriter w, double lat, double lon)
		{
			w.Write((int)Math.Round(lon * 36000));
			w.Write((int)Math.Round(lat * 36000));
		}

		/// <summary>
		/// The 20 bytes that every point record starts with: the coordinate (8), the ident in 6,
		/// the country code in 2, and a zero int.
		/// </summary>
		static void VfrBase(BinaryWriter w, Point p, string country)
		{
			Coord(w, p.Lat, p.Lon); Str(w, p.Ident, 6); Str(w, country, 2); w.Write(0);
		}

		/// <summary>
		/// A string section: the tag, a count that includes the placeholder, a zero-length
		/// placeholder, then each string as a short length and its bytes. The first real string
		/// therefore has index 1, which Range and the hours index count on.
		/// </summary>
		static void Strings(BinaryWriter w, int tag, IList<string> list)
		{
			w.Write(tag);
			w.Write(list.Count + 1);
			w.Write((short)0);
			foreach (string s in list) { w.Write((short)s.Length); Str(w, s, s.Length); }
		}

		/// <summary>
		/// An inclusive range of 1-based indexes; an empty one has first = last + 1.
		/// </summary>
		static void Range(BinaryWriter w, int before, int count)
		{
			// Example: Ljubljana's two frequencies, with none before them, give 1..2. Maribor's
			// one then gives 3..3. An airport with none after that would give 3..2.
			w.Write((short)(before + 1));
			w.Write((short)(before + count));
		}

		static void WriteCountry(BinaryWriter w, Country c)
		{
			// The pools collect the country's runways, frequencies and remarks in airport order,
			// so each airport's Range is taken against what earlier airports added. They restart
			// for every country.
			List<Runway> runways = new List<Runway>();
			List<Freq> freqs = new List<Freq>();
			List<string> remarks = new List<string>();
			w.Write(CSerialize.TYPE_COUNTRY_HEADER);
			w.Write(CSerialize.TYPE_AIRPORT_ARRAY);
			w.Write(c.Airports.Length + 1);
			// The placeholder is as long as one airport record (52 bytes), so record n starts 52 *
			// n bytes after the count.
			w.Write(new byte[52]);
			foreach (Airport a in c.Airports)
			{
				// Airport record: the 20-byte base, a zero int, a 2.5 float, 4 attribute bytes, a
				// 4-byte fuel field, the elevation, three ranges and a closing zero short, 52
				// bytes in all.
				VfrBase(w, a, c.Code);
				w.Write(0); w.Write(2.5f);
				w.Write(new byte[] { 32, 0, 0, 0 }); // hard surface
				Str(w, "\x15", 4); // 100LL
				w.Write(a.ElevationFt);
				Range(w, runways.Count, a.Runways.Length); runways.AddRange(a.Runways);
				Range(w, freqs.Count, a.Freqs.Length); freqs.AddRange(a.Freqs);
				Range(w, remarks.Count, a.Remarks.Length); remarks.AddRange(a.Remarks);
				w.Write((short)0);
			}
			Strings(w, CSerialize.TYPE_AIRPORT_NAME_ARRAY, c.Airports.Select(a => a.Name).ToList());
			Strings(w, CSerialize.TYPE_CITY_NAME_ARRAY, c.Airports.Select(a => a.City).ToList());

			w.Write(CSerialize.TYPE_RUNWAY_ARRAY);
			w.Write(runways.Count + 1);
			// The placeholder and each runway record are 48 bytes: a zero int, length, width, the
			// surface byte, then for each end a coordinate, a 4-byte designator and 8 empty bytes.
			w.Write(new byte[48]);
			foreach (Runway r in runways)
			{
				w.Write(0); w.Write(r.LengthFt); w.Write(r.WidthFt); w.Write(r.Surface);
				Coord(w, r.Lat0, r.Lon0); Str(w, r.End0, 4); Str(w, "", 8);
				Coord(w, r.Lat1, r.Lon1); Str(w, r.End1, 4); Str(w, "", 8);
			}

			// Hours strings are pooled per country. A frequency's index is its hours' place in
			// this list counting from 1, with the placeholder taking 0. In the sample, Ljubljana's
			// ATIS gets 1, Maribor's tower 2, and Ljubljana's tower, which has no hours, gets 0.
			List<string> hours = new List<string>();
			w.Write(CSerialize.TYPE_ACOM_ARRAY);
			w.Write(freqs.Count + 1);
			// Frequency records are 24 bytes: a zero int, the type, the hours index, and the MHz
			// text in 16 bytes.
			w.Write(new byte[24]);
			foreach (Freq f in freqs)
			{
				if (f.Hours != null) hours.Add(f.Hours);
				w.Write(0); w.Write((short)f.Type); w.Write((short)(f.Hours == null ? 0 : hours.Count)); Str(w, f.MHz, 16);
			}
			Strings(w, CSerialize.TYPE_ACOM_HOURS_ARRAY, hours);

			w.Write(CSerialize.TYPE_NAV_ARRAY);
			w.Write(c.Navaids.Length + 1);
			// Navaid records are 40 bytes: the base, a zero int, MHz as an 8-byte double, the
			// type, and 6 empty bytes.
			w.Write(new byte[40]);
			foreach (Navaid n in c.Navaids)
			{
				VfrBase(w, n, c.Code); w.Write(0); w.Write(n.MHz); w.Write(n.Type); w.Write(new byte[6]);
			}
			Strings(w, CSerialize.TYPE_NAV_NAME_ARRAY, c.Navaids.Select(n => n.Name).ToList());

			w.Write(CSerialize.TYPE_WAYPOINT_ARRAY);
			w.Write(c.Waypoints.Length + 1);
			// Waypoint records are just the 20-byte base.
			w.Write(new byte[20]);
			foreach (Point p in c.Waypoints) VfrBase(w, p, c.Code);

			// Remarks come after the waypoints. The pool keeps the order that the airports' remark
			// ranges were counted against.
			Strings(w, CSerialize.TYPE_REMARK_NAME_ARRAY, remarks);

			// Unlike the other lists, this one has no placeholder: the count is the true count,
			// and each index is 0-based into the directory.
			w.Write(CSerialize.TYPE_SUA_POINTERS);
			w.Write(c.Airspaces.Length);
			foreach (ushort i in c.Airspaces) w.Write(i);
			w.Write(CSerialize.TYPE_COUNTRY_END);
		}

		/// <summary>
		/// Record layout: the bounding box as west, north, east, south in 1/360000 degree; the ID
		/// in 14 bytes plus two zero bytes; the type; the name in 18; the low and high altitudes as
		/// type and value; the mean of the vertices in 1/36000 degree; a zero int; the vertex count
		/// and the vertices. For LOWG CTR, west is 15.30 * 360000 = 5508000 and the mean is (47.0,
		/// 15.45), where the test below expects the camera after selecting it.
		/// </summary>
		static void WriteAirspace(BinaryWriter w, Airspace s)
		{
			// Even positions of LatLon are latitudes, odd positions longitudes.
			double[] lats = s.LatLon.Where((v, i) => i % 2 == 0).ToArray();
			double[] lons = s.LatLon.Where((v, i) => i % 2 == 1).ToArray();
			w.Write((int)Math.Round(lons.Min() * 360000)); w.Write((int)Math.Round(lats.Max() * 360000));
			w.Write((int)Math.Round(lons.Max() * 360000)); w.Write((int)Math.Round(lats.Min() * 360000));
			Str(w, s.ID, 14); w.Write((byte)0); w.Write((byte)0);
			w.Write((int)s.Type); Str(w, s.Name, 18);
			w.Write((int)s.Low.type); w.Write(s.Low.altitude); w.Write((int)s.High.type); w.Write(s.High.altitude);
			Coord(w, lats.Average(), lons.Average()); w.Write(0);
			w.Write(lats.Length);
			for (int i = 0; i < lats.Length; i++) Coord(w, lats[i], lons[i]);
		}

		/// <summary>
		/// An OpenAir file: a polygon, a circle and a counter-clockwise arc near Ljubljana.
		/// </summary>
		internal const string OpenAir =
			"* User airspace\r\n" +
			"AC R\r\nAN LJR5 Kamnik\r\nAL GND\r\nAH FL95\r\n" +
			"DP 46:12:00 N 014:34:00 E\r\nDP 46:12:00 N 014:40:00 E\r\nDP 46:08:00 N 014:40:00 E\r\nDP 46:08:00 N 014:34:00 E\r\n" +
			"\r\nAC C\r\nAN Bled Circle\r\nAL 2000ft MSL\r\nAH 6500ft MSL\r\nV X=46:22:00 N 014:06:00 E\r\nDC 3\r\n" +
			"\r\nAC P\r\nAN Vrhnika Arc\r\nAL 1000M\r\nAH UNL\r\nV D=-\r\nV X=46:00:00 N 014:18:00 E\r\nDA 4,0,90\r\n";

		/// <summary>
		/// A writable user waypoint file.
		/// </summary>
		internal const string Dat =
			"* User waypoints\r\n* readwrite *\r\n" +
			"KRANJ,46:14.400N,14:21.600E,1260F,T,Kranj,Bridge\r\n" +
			"DOBR,46:08.700N,14:27.000E,300M,AL,Dobrova,\r\n";
	}

	/// <summary>
	/// The program's start as far as AvDb goes, on a world of its own: the settings (Form1_Load),
	/// a globe window with AvDb, elevations and the user waypoint files (Window3D_Load), the
	/// databases and user airspace files with the final pass (WebFiles.DownloadSetupFiles), and the
	/// Settings panel docked in a dock panel. Files go to a temporary folder.
	/// </summary>
	internal sealed class AvDbStart : IDisposable
	{
		/// <summary>
		/// A new folder for each instance (a GUID in the name), so instances never share files;
		/// Dispose deletes it with everything in it.
		/// </summary>
		internal readonly string Dir = Path.Combine(Path.GetTempPath(), "avdbtests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Set by Globe and Run; they stay null until then, which Dispose checks.
		/// </summary>
		internal WorldWindow Window;
		internal Form Host;
		internal BrowserProps BP;
		internal TreeView Tree;
		internal PropertyGrid Grid;

		internal AvDbStart(WPSettings settings = null)
		{
			Directory.CreateDirectory(Dir);
			// Form1.wpConfig is static, so the program reads whatever is set here: fresh defaults,
			// or settings read back with Settings.
			Form1.wpConfig = settings ?? new WPSettings();
		}

		/// <summary>
		/// Form1_Load's reading of Settings_General.xml.
		/// </summary>
		internal static WPSettings Settings(string file)
		{
			using (FileStream fs = System.IO.File.OpenRead(file))
				return (WPSettings)new XmlSerializer(typeof(WPSettings)).Deserialize(fs);
		}

		/// <summary>
		/// Writes the text under Dir and returns the full path, which the tests also compare with
		/// tree node texts.
		/// </summary>
		internal string File(string name, string text)
		{
			string path = Path.Combine(Dir, name);
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		internal string Sample()
		{
			string path = Path.Combine(Dir, "Europe_1.wa1");
			Wa1Writer.WriteSample(path, "");
			return path;
		}

		/// <summary>
		/// Window3D_Load's part: the world, elevations, AvDb and the user waypoint files. No
		/// tasks until the Tasks panel loads. The test host has no icon folder beside it, so the
		/// point icons count as loaded (they draw nothing here anyway).
		/// </summary>
		internal AvDbStart Globe()
		{
			// The radius given here is the one the selection test projects the airport with, so
			// the projected point lies on this globe.
			World world = new World("Earth", Vector3.Empty, Quaternion.RotationYawPitchRoll(0, 0, 0), 6378137f, Dir, null);
			Window = new WorldWindow();
			Window.Size = new Size(800, 600);
			Window.CurrentWorld = world;
			// AvDb.Init is handed the window's DrawArgs, so the window and its world are set up
			// first.
			Elevation.Init(World.Settings.VerticalExaggeration, world.EquatorialRadius, world.TerrainAccessor);
			AvDb.Init(world, 10, Window.DrawArgs);
			// Both file names point into Dir before any waypoint file is read. Closing then writes
			// the SUA settings and new waypoints there, where the tests read them back.
			AvDb.suaconfigFileName = Path.Combine(Dir, "Settings_SUA.xml");
			AvDb.internalWaypointFileName = Path.Combine(Dir, "NewWaypoints.dat");
			AvDb.SetTasks(null);
			foreach (Type t in new Type[] { typeof(CAirport), typeof(CUserWpt) })
				t.GetField("m_fInitialized", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, true);
			AvDb.LoadUserWaypointFiles();
			return this;
		}

		/// <summary>
		/// Follows the start's order: databases, then the user airspace files named in the
		/// settings, then one GenerateDatabase over all of them. The panel is built only after
		/// that, so its lists see the loaded data. With no files, it still builds an empty
		/// database.
		/// </summary>
		internal AvDbStart Run(params string[] avdbFiles)
		{
			Globe();
			foreach (string f in avdbFiles) AvDb.ReadAv(f);
			foreach (string f in Form1.wpConfig.UserSua) AvDb.ReadOpenAirFile(f);
			AvDb.GenerateDatabase();

			// The host form is shown before BrowserProps docks into its panel.
			Host = new Form();
			Host.Size = new Size(400, 700);
			DockPanel panel = new DockPanel();
			panel.Theme = new DockTheme();
			panel.Dock = DockStyle.Fill;
			Host.Controls.Add(panel);
			Host.Show();
			// The panel fills itself when the globe window has loaded (the world and AvDb are
			// set up by Globe above, standing for that load).
			Program.mf = new Form1();
			// Program.mf is set on the line before, because the Window3D built here is handed it.
			BP = new BrowserProps(new Window3D(Program.mf, new ToolStripMenuItem()));
			BP.Show(panel, DockState.DockLeft);
			// The Load handler is private, so it is invoked through reflection with no sender. The
			// tree and grid are read from private fields only after it has run.
			typeof(BrowserProps).GetMethod("BrowserProps_Load", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(BP, new object[] { null, EventArgs.Empty });
			Tree = (TreeView)Field("treeSettings");
			Grid = (PropertyGrid)Field("propertyGrid");
			return this;
		}

		/// <summary>
		/// Puts the camera over a place and runs one frame of the globe (layers update, then render).
		/// </summary>
		internal void Frame(double lat, double lon, double altitude)
		{
			// OnApplicationIdle is called directly rather than through the message loop, so each
			// call runs exactly one frame at the new camera position.
			Window.GotoLatLonAltitude(lat, lon, altitude);
			Window.OnApplicationIdle(null, EventArgs.Empty);
		}

		internal TreeNode Node(string name)
		{
			// Finds by node Name (its key) at any depth. The first match wins, and a missing name
			// throws IndexOutOfRangeException.
			return Tree.Nodes.Find(name, true)[0];
		}

		internal static string[] Texts(TreeNode parent)
		{
			return parent.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
		}

		internal static TreeNode Child(TreeNode parent, string text)
		{
			// Matches the shown Text exactly; throws InvalidOperationException if no child has it.
			return parent.Nodes.Cast<TreeNode>().First(n => n.Text == text);
		}

		internal object Field(string name)
		{
			// Reads one of the panel's private instance fields by name. A wrong name gives a null
			// FieldInfo and a NullReferenceException.
			return typeof(BrowserProps).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(BP);
		}

		internal void Click(string menuItem)
		{
			((ToolStripMenuItem)Field(menuItem)).PerformClick();
		}

		/// <summary>
		/// A right click on a node, the button pressed and let go over it. (The node's menu it
		/// opens is left out; the tests click the menu's items themselves.)
		/// </summary>
		internal void RightClick(TreeNode node)
		{
			node.EnsureVisible();
			// EnsureVisible comes first because a scrolled-off node's bounds lie outside the view.
			// The point is 2 pixels inside the node's bounds.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0);
			// OnMouseDown and OnMouseUp are protected, so they are invoked through reflection on
			// the tree, in press-then-release order.
			foreach (string on in new string[] { "OnMouseDown", "OnMouseUp" })
				typeof(Control).GetMethod(on, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Tree, new object[] { e });
		}

		/// <summary>
		/// Clicks a menu item whose handler opens the panel's file dialog, and once the dialog is
		/// up types the file into its name box and presses Open. Any modal window still up after
		/// that (a message box) is closed, so the test cannot hang.
		/// </summary>
		internal void AddFile(string menuItem, string file)
		{
			OpenFileDialog dialog = (OpenFileDialog)Field("openFileDialog");
			bool answered = false;
			// A WinForms timer ticks on the UI thread. While the menu handler sits in ShowDialog,
			// the dialog's modal loop keeps delivering ticks, and that is how this code reaches a
			// dialog that Click has not returned from.
			using (Timer t = new Timer())
			{
				t.Interval = 100;
				t.Tick += delegate {
					// The last open modal form is taken to be the one on top.
					Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
					if (modal == null) return;
					// Only the first modal window gets the file name; any later one is closed on
					// the next tick.
					if (answered) { modal.Close(); return; }
					answered = true;
					// The filter box shows the first filter's description, so the name box is the
					// plain ComboBox whose text differs from it. This relies on the dialog being a
					// Form whose controls include that box and a button labelled Open.
					string filter = dialog.Filter.Split('|')[0];
					modal.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text != filter).Text = file;
					Button open = modal.Controls.OfType<Button>().First(c => c.Text == "Open");
					// Open is clicked through BeginInvoke, so it runs after this tick returns
					// rather than inside the timer callback.
					modal.BeginInvoke((MethodInvoker)delegate { open.PerformClick(); });
				};
				t.Start();
				// Click returns only after the dialog and anything it opened are closed; the using
				// then stops and frees the timer.
				Click(menuItem);
			}
		}

		/// <summary>
		/// What the property grid does with a typed-in value.
		/// </summary>
		internal static void Edit(object o, string property, object value)
		{
			// PropertyDescriptor.SetValue runs the setter without converting the value, so the
			// value must already have the property's type (hence 30u, (byte)200 and
			// UNITS_DISTANCE.NM below). Unlike an edit in the grid, it raises no
			// PropertyValueChanged on the grid.
			TypeDescriptor.GetProperties(o)[property].SetValue(o, value);
		}

		public void Dispose()
		{
			// The forms are disposed before the folder is deleted; Directory.Delete throws if a
			// file in the folder is still open.
			if (Host != null) Host.Dispose();
			if (BP != null) BP.Dispose();
			if (Window != null) Window.Dispose();
			Directory.Delete(Dir, true);
			Form1.wpConfig = new WPSettings(); // no files of the deleted folder for later tests
		}
	}

	/// <summary>
	/// The aviation database, airspace, user waypoint and Settings panel jobs, through AvDb and
	/// BrowserProps as the program joins them, and the rules they rest on.
	/// </summary>
	[Collection("Program")]
	public class AvDbTests
	{
		[Fact]
		public void DatabaseReadAtStartListsAirportsAndAirspaceInView()
		{
			using (AvDbStart s = new AvDbStart())
			{
				string db = s.Sample();
				// an airspace just west of the antimeridian
				Form1.wpConfig.UserSua.Add(s.File("fiji.txt", "AC C\r\nAN Taveuni\r\nAL GND\r\nAH FL95\r\n" +
					"DP 16:50:00 S 179:50:00 E\r\nDP 16:50:00 S 179:55:00 E\r\nDP 17:00:00 S 179:55:00 E\r\nDP 17:00:00 S 179:50:00 E\r\n"));
				// The Fiji file is named in the settings before Run, so it is read as a user
				// airspace file at start.
				s.Run(db);
				s.Frame(46.5, 14.9, 200000);
				// Assert.Subset takes the superset first: all three names must be listed, and
				// others may be too.
				Assert.Subset(new HashSet<string>(AvDbStart.Texts(s.Node("Airports"))),
					new HashSet<string> { "Ljubljana LJLJ", "Maribor LJMB", "Graz LOWG" });
				Assert.Subset(new HashSet<string>(AvDbStart.Texts(AvDbStart.Child(s.Node("Airspace"), "Class C"))),
					new HashSet<string> { "LJLJ CTR (LJLJCTR)", "LOWG CTR (LOWGCTR)" });
				// The AvDb node lists each database by its full path.
				Assert.Contains(db, AvDbStart.Texts(s.Node("AvDb")));

				// The view's east edge (15.34) lies a little way into the column of LOWG CTR; then a
				// view east of the antimeridian.
				foreach (double[] view in new double[][] { new double[] { 46.9, 14.6 }, new double[] { -16.9, -179.9 } })
				{
					System.Threading.Thread.Sleep(1600); // the lists are rebuilt at most every 1.5 s
					s.Frame(view[0], view[1], 200000);
					// The sign of the latitude tells the two views apart.
					Assert.Contains(view[0] > 0 ? "LOWG CTR (LOWGCTR)" : "Taveuni (Taveuni)", AvDbStart.Texts(AvDbStart.Child(s.Node("Airspace"), "Class C")));
				}
			}
		}

		[Fact]
		public void AirportClickedInTreeOrOnGlobeShowsRunwaysFrequenciesRemarks()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Run(s.Sample());
				s.Frame(46.5, 14.9, 200000);
				// Selecting a node shows its airport in the grid and moves the camera to the
				// airport's coordinates.
				s.Tree.SelectedNode = AvDbStart.Child(s.Node("Airports"), "Graz LOWG");
				CAirport graz = (CAirport)s.Grid.SelectedObject;
				// 9843 ft by 148 ft with surface 1 reads as 3000x45m Asphalt.
				Assert.Equal("17C-35C 3000x45m Asphalt", graz.Runway1);
				Assert.Equal("Tower 118.200 0500-2100", graz.Radio1);
				Assert.Equal("Misc: Gliders call Graz Tower", graz.Remark1);
				Assert.Equal(46.9911, s.Window.DrawArgs.WorldCamera.Latitude.Degrees, 3);
				Assert.Equal(15.4396, s.Window.DrawArgs.WorldCamera.Longitude.Degrees, 3);

				s.Frame(46.5, 14.9, 200000);
				// Projects Ljubljana's position on a sphere of the world's radius into the window
				// and puts the mouse there, so the pick lands on the airport.
				Vector3 p = s.Window.DrawArgs.WorldCamera.Project(MathEngine.SphericalToCartesian(46.2237, 14.4576, 6378137.0));
				DrawArgs.LastMousePosition = new System.Drawing.Point((int)p.X, (int)p.Y);
				// Returns true when something was picked; the pick also shows the airport in the
				// grid.
				Assert.True(AvDb.renderObject.PerformSelectionAction(s.Window.DrawArgs));
				CAirport ljlj = (CAirport)s.Grid.SelectedObject;
				Assert.Equal("Ljubljana", ljlj.AirportName);
				Assert.Equal("12-30 3300x45m Asphalt", ljlj.Runway1);
				Assert.Equal("ATIS 126.075 H24", ljlj.Radio2);
				Assert.Equal("Opr Hours: 0600-2200", ljlj.Remark1);
			}
		}

		[Fact]
		public void AirspaceSelectedInTreeIsSelectedOnGlobe()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Run(s.Sample());
				s.Frame(46.5, 14.9, 200000);
				TreeNode node = AvDbStart.Child(AvDbStart.Child(s.Node("Airspace"), "Class C"), "LOWG CTR (LOWGCTR)");
				s.Tree.SelectedNode = node;
				// The node's Tag is the same airspace object that AvDb holds as selected. The
				// camera goes to the mean of LOWG CTR's corners, (47.0, 15.45).
				Assert.Same(node.Tag, AvDb.selectedSUA);
				Assert.Equal(47.0, s.Window.DrawArgs.WorldCamera.Latitude.Degrees, 2);
				Assert.Equal(15.45, s.Window.DrawArgs.WorldCamera.Longitude.Degrees, 2);
			}
		}

		[Fact]
		public void ClickedAirportOrAirspaceStaysSelectedWhenTheListsAreRebuilt()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Run(s.Sample());
				s.Frame(46.5, 14.9, 200000);
				// Each is listed before another, which Mono selects when its list is cleared.
				foreach (Func<TreeNode> node in new Func<TreeNode>[] {
					() => AvDbStart.Child(s.Node("Airports"), "Ljubljana LJLJ"),
					() => AvDbStart.Child(AvDbStart.Child(s.Node("Airspace"), "Class C"), "LJLJ CTR (LJLJCTR)") })
				{
					s.Tree.SelectedNode = node();
					// The object and the camera position are noted before the rebuild so both can
					// be compared after it.
					object o = s.Tree.SelectedNode.Tag;
					double lat = s.Window.DrawArgs.WorldCamera.Latitude.Degrees;
					double lon = s.Window.DrawArgs.WorldCamera.Longitude.Degrees;
					System.Threading.Thread.Sleep(1600); // the lists are rebuilt at most every 1.5 s
					// This frame runs without moving the camera, so only the list rebuild could
					// change the selection or the view.
					s.Window.OnApplicationIdle(null, EventArgs.Empty);
					Assert.Same(o, s.Tree.SelectedNode.Tag);
					Assert.Same(o, s.Grid.SelectedObject);
					Assert.Equal(lat, s.Window.DrawArgs.WorldCamera.Latitude.Degrees, 3);
					Assert.Equal(lon, s.Window.DrawArgs.WorldCamera.Longitude.Degrees, 3);
				}
			}
		}

		[Fact]
		public void UserAirspaceFileAddedIsListedViewedRemovedAndReadAtNextStart()
		{
			using (AvDbStart s = new AvDbStart())
			{
				string file = s.File("user.txt", Wa1Writer.OpenAir);
				s.Run(s.Sample());
				// Answers the file dialog with the file; the panel then reads it as user airspace
				// and lists it under ufAirspace.
				s.AddFile("addAirspaceFileToolStripMenuItem", file);
				s.Frame(46.2, 14.4, 200000);
				// AC R, C and P land under Restricted, Class C and Prohibited. Each is listed as
				// the name and then the ID in brackets, which are the same text here.
				Assert.Contains("LJR5 Kamnik (LJR5 Kamnik)", AvDbStart.Texts(AvDbStart.Child(s.Node("Airspace"), "Restricted")));
				Assert.Contains("Bled Circle (Bled Circle)", AvDbStart.Texts(AvDbStart.Child(s.Node("Airspace"), "Class C")));
				Assert.Contains("Vrhnika Arc (Vrhnika Arc)", AvDbStart.Texts(AvDbStart.Child(s.Node("Airspace"), "Prohibited")));
				Assert.Equal(new string[] { file }, AvDbStart.Texts(s.Node("ufAirspace")));
				string settings = Path.Combine(s.Dir, "Settings_General.xml");
				// The settings are saved while the file is still listed, so the second start below
				// finds it.
				Form1.wpConfig.Serialize(settings);

				// View Source hands the file to Notepad, here a script on PATH that keeps its arguments.
				string notepad = s.File("Notepad.exe", "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
				// Needs sh and chmod; PATH entries are joined with ':' as on Unix.
				System.Diagnostics.Process.Start("chmod", "+x " + notepad).WaitForExit();
				string path = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", s.Dir + ":" + path);
				try
				{
					// the menu of the file's node, right-clicked while another node is selected
					s.Tree.SelectedNode = s.Node("Airports");
					s.RightClick(s.Node("ufAirspace").Nodes[0]);
					s.Click("viewSourceToolStripMenuItem");
					// Waits up to 50 x 100 ms for the args file, then 200 ms more so the echo has
					// finished writing it.
					for (int i = 0; i < 50 && !System.IO.File.Exists(notepad + ".args"); i++) System.Threading.Thread.Sleep(100);
					System.Threading.Thread.Sleep(200);
					Assert.Equal(file, System.IO.File.ReadAllText(notepad + ".args").Trim());
				}
				finally
				{
					Environment.SetEnvironmentVariable("PATH", path);
				}

				s.Tree.SelectedNode = s.Node("Airports");
				s.RightClick(s.Node("ufAirspace").Nodes[0]);
				// Delete removes the file both from the settings and from the tree.
				s.Click("toolStripDelete");
				Assert.Empty(Form1.wpConfig.UserSua);
				Assert.Empty(s.Node("ufAirspace").Nodes);

				// A second start with the settings saved before the delete and no database: it
				// must list the file again and read its airspace.
				using (AvDbStart next = new AvDbStart(AvDbStart.Settings(settings)))
				{
					next.Run();
					Assert.Equal(new string[] { file }, AvDbStart.Texts(next.Node("ufAirspace")));
					next.Frame(46.2, 14.4, 200000);
					Assert.Contains("LJR5 Kamnik (LJR5 Kamnik)", AvDbStart.Texts(AvDbStart.Child(next.Node("Airspace"), "Restricted")));
				}
			}
		}

		[Fact]
		public void UserWaypointFileAddedIsListedAndClickMovesCamera()
		{
			using (AvDbStart s = new AvDbStart())
			{
				string file = s.File("user.dat", Wa1Writer.Dat);
				s.Run();
				s.AddFile("addFileToolStripMenuItem", file);
				// The file's node is found by the file's full path.
				TreeNode fileNode = AvDbStart.Child(s.Node("UserWaypointFiles"), file);
				// Listed as ID and name, in file order.
				Assert.Equal(new string[] { "KRANJ Kranj", "DOBR Dobrova" }, AvDbStart.Texts(fileNode));
				Assert.Equal(new string[] { file }, Form1.wpConfig.UserWaypointFiles);
				// added before the camera first came low enough to list user waypoints: each once
				s.Frame(46.2, 14.4, 200000);
				Assert.Equal(new string[] { "KRANJ Kranj", "DOBR Dobrova" }, AvDbStart.Texts(s.Node("UserWaypoints")));

				s.Tree.SelectedNode = fileNode.Nodes[0];
				// 46:14.400N is 46 + 14.4/60 = 46.24; 14:21.600E is 14.36.
				Assert.Equal(46.24, s.Window.DrawArgs.WorldCamera.Latitude.Degrees, 6);
				Assert.Equal(14.36, s.Window.DrawArgs.WorldCamera.Longitude.Degrees, 6);

				// The added file is written back on exit like the files read at start.
				AvDbStart.Edit(s.Grid.SelectedObject, "Name", "Kranj Bridge");
				// Closing writes back the added file. Only the name changed, so the rest of the
				// line is as it was read.
				AvDb.Closing();
				Assert.Contains("KRANJ,46:14.400N,14:21.600E,1260F,T,Kranj Bridge,Bridge", System.IO.File.ReadAllLines(file));
			}
		}

		[Fact]
		public void WaypointFileReadAtStartIsListedOnceAndEditWrittenBackOnExit()
		{
			using (AvDbStart s = new AvDbStart())
			{
				string file = s.File("user.dat", Wa1Writer.Dat);
				// Named in the settings before Run, so it is read at start.
				Form1.wpConfig.UserWaypointFiles.Add(file);
				s.Run();
				s.Frame(46.2, 14.4, 200000);
				Assert.Equal(new string[] { "KRANJ Kranj", "DOBR Dobrova" }, AvDbStart.Texts(s.Node("UserWaypoints")));

				s.Tree.SelectedNode = AvDbStart.Child(AvDbStart.Child(s.Node("UserWaypointFiles"), file), "DOBR Dobrova");
				// Only Remark changes. The elevation, read as 300M, is written back in feet as
				// 984F.
				AvDbStart.Edit(s.Grid.SelectedObject, "Remark", "Field");
				AvDb.Closing();
				Assert.Contains("DOBR,46:08.700N,14:27.000E,984F,AL,Dobrova,Field", System.IO.File.ReadAllLines(file));
			}
		}

		[Fact]
		public void AddWaypointHereCreatesOneInNewWaypointsFile()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Run();
				// What Window3D's "Add waypoint here" does with the picked point (no terrain: 0 ft).
				AvDb.OnUserWaypointCreate(46.3, 14.7, 0);
				AvDb.Closing();
				// 46.3 is 46 degrees 18.000 minutes and 14.7 is 14 degrees 42.000 minutes. The new
				// waypoint gets ID 0, attribute W, the name New Waypoint and no remark. Header
				// lines start with '*' and are skipped.
				Assert.Equal(new string[] { "0,46:18.000N,14:42.000E,0F,W,New Waypoint," },
					System.IO.File.ReadAllLines(AvDb.internalWaypointFileName).Where(l => !l.StartsWith("*")).ToArray());
				Assert.Equal(new string[] { AvDb.internalWaypointFileName }, Form1.wpConfig.UserWaypointFiles);
				Assert.Equal(new string[] { "0 New Waypoint" },
					AvDbStart.Texts(AvDbStart.Child(s.Node("UserWaypointFiles"), AvDb.internalWaypointFileName)));
			}
		}

		[Fact]
		public void GeneralSettingsEditedInPanelAreSavedAndMiscWritesWorldSettings()
		{
			// World.Settings is static and shared, so its starting value is kept and restored in
			// finally.
			bool latLon = World.Settings.ShowLatLonLines;
			try
			{
				using (AvDbStart s = new AvDbStart())
				{
					s.Run();
					// Each settings node's Tag is the object the grid edits; the Statistics node's
					// object comes back as read.Stats.
					AvDbStart.Edit(s.Node("Units").Tag, "Distance", UNITS_DISTANCE.NM);
					AvDbStart.Edit(s.Node("FAIArea").Tag, "LineWidth", 3);
					AvDbStart.Edit(s.Node("Statistics").Tag, "MinimumCirclingTime", 30u);
					AvDbStart.Edit(s.Node("Glider").Tag, "Scale", 55);
					AvDbStart.Edit(s.Node("Misc").Tag, "TimeZone", 2);
					AvDbStart.Edit(s.Node("Misc").Tag, "ShowLatLonLines", !latLon);
					// ShowLatLonLines set on the Misc node reaches World.Settings at once.
					Assert.Equal(!latLon, World.Settings.ShowLatLonLines);

					string file = Path.Combine(s.Dir, "Settings_General.xml");
					Form1.wpConfig.Serialize(file);
					WPSettings read = AvDbStart.Settings(file);
					Assert.Equal(UNITS_DISTANCE.NM, read.Units.Distance);
					Assert.Equal(3, read.FAIArea.LineWidth);
					Assert.Equal(30u, read.Stats.MinimumCirclingTime);
					Assert.Equal(55, read.Glider.Scale);
					Assert.Equal(2, read.Misc.TimeZone);
					// XmlSerializer writes booleans in lower case, while bool.ToString gives True
					// or False, hence ToLower.
					Assert.Contains("<ShowLatLonLines>" + (!latLon).ToString().ToLower() + "</ShowLatLonLines>", System.IO.File.ReadAllText(file));
				}
			}
			finally
			{
				World.Settings.ShowLatLonLines = latLon;
			}
		}

		[Fact]
		public void AirspaceClassColourAndVisibilityAreSavedInSuaSettings()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Run(s.Sample());
				s.Frame(46.5, 14.9, 200000);
				TreeNode node = AvDbStart.Child(s.Node("Airspace"), "Class C");
				s.Tree.SelectedNode = node;
				SuaConfig classC = (SuaConfig)node.Tag;
				// The node's Tag is the same object as AvDb.suaConfig's class C entry.
				Assert.Same(AvDb.suaConfig.sua[(int)SUATYPE.SUA_C], classC);
				AvDbStart.Edit(classC, "Visible", false);
				AvDbStart.Edit(classC, "suaColor", Color.Orange);
				AvDbStart.Edit(classC, "Opacity", (byte)200);
				// the grid tells the panel of the new colour: the class's airspace takes it at once
				GridItem item = s.Grid.SelectedGridItem;
				while (item.Parent != null) item = item.Parent;
				// all flattens a grid item and everything under it. Starting from the root found
				// above, it reaches the suaColor row.
				Func<GridItem, IEnumerable<GridItem>> all = null;
				all = i => new[] { i }.Concat(i.GridItems.Cast<GridItem>().SelectMany(all));
				// Magenta is only the event's old value; the airspace takes the colour set above.
				typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(s.Grid,
					new object[] { new PropertyValueChangedEventArgs(all(item).First(i => i.Label == "suaColor"), Color.Magenta) });
				CSUA lowg = (CSUA)AvDbStart.Child(node, "LOWG CTR (LOWGCTR)").Tag;
				// Opacity 200 becomes the alpha byte over orange's RGB bytes.
				Assert.Equal((200 << 24) + (Color.Orange.ToArgb() & 0xffffff), lowg.linePoints[0].Color);
				AvDb.Closing();

				SuaConfigAll read;
				using (FileStream fs = System.IO.File.OpenRead(AvDb.suaconfigFileName))
					read = (SuaConfigAll)new XmlSerializer(typeof(SuaConfigAll)).Deserialize(fs);
				SuaConfig d = read.sua[(int)SUATYPE.SUA_C];
				Assert.False(d.Visible);
				Assert.Equal(200, d.Opacity);
				// The colour is kept without the opacity, which is stored separately.
				Assert.Equal(Color.Orange.ToArgb(), d.icolor);
			}
		}

		[Fact]
		public void Wa1ReaderMergesCountriesRebasingRangesNamesAndSharedAirspace()
		{
			using (AvDbStart s = new AvDbStart())
			{
				// A database is first generated with nothing new read. The counts then include
				// whatever AvDb's statics hold from earlier tests, and the new entries are taken
				// after them.
				s.Globe();
				AvDb.GenerateDatabase();
				int airports = AvDb.Airports.Length, navaids = AvDb.Navaids.Length, waypoints = AvDb.Waypoints.Length;
				int suas = SuaDir.GetNumberOfLoadedSUAs();
				string file = Path.Combine(s.Dir, "Europe_2.wa1");
				// A random tag gives this file's airspace IDs that no earlier file used.
				Wa1Writer.WriteSample(file, Guid.NewGuid().ToString("N").Substring(0, 6));
				AvDb.ReadAv(file);
				AvDb.GenerateDatabase();

				CAirport[] a = AvDb.Airports.Skip(airports).ToArray();
				Assert.Equal(new string[] { "Ljubljana", "Maribor", "Graz" }, a.Select(x => x.AirportName).ToArray());
				// Each country's ranges count from 1 within its own block. After merging, Graz
				// still gets its own runway, frequency and remark, not Ljubljana's.
				Assert.Equal(new string[] { "12-30 3300x45m Asphalt", "14-32 2500x45m Concrete", "17C-35C 3000x45m Asphalt" },
					a.Select(x => x.Runway1).ToArray());
				// Runway2 and Radio2 are null where the range holds only one entry.
				Assert.Null(a[0].Runway2);
				// A frequency with hours index 0 shows its MHz followed by an empty hours text, so
				// the text ends in a space.
				Assert.Equal(new string[] { "Tower 118.000 ", "Tower 119.200 0700-1900", "Tower 118.200 0500-2100" },
					a.Select(x => x.Radio1).ToArray());
				Assert.Equal("ATIS 126.075 H24", a[0].Radio2);
				Assert.Null(a[1].Radio2);
				Assert.Equal(new string[] { "Opr Hours: 0600-2200", "Misc: PPR", "Misc: Gliders call Graz Tower" },
					a.Select(x => x.Remark1).ToArray());

				CNavaid nav = AvDb.Navaids.Skip(navaids).Single();
				// m_index finds the navaid's name in NavaidNames, the merged name list.
				Assert.Equal("LJB", AvDb.NavaidNames[nav.m_index]);
				Assert.Equal(114.3, nav.m_Frequency);
				Assert.Equal("RADOL", AvDb.Waypoints.Skip(waypoints).Single().Identifier);
				// Both countries point at the first airspace; it is loaded once.
				Assert.Equal(suas + 2, SuaDir.GetNumberOfLoadedSUAs());
			}
		}

		[Fact]
		public void Wa1ReaderSkipsAnAirspacePointerPastTheDirectory()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Globe();
				AvDb.GenerateDatabase();
				int airports = AvDb.Airports.Length, suas = SuaDir.GetNumberOfLoadedSUAs();
				string file = Path.Combine(s.Dir, "Europe_3.wa1");
				Wa1Writer.WriteSample(file, Guid.NewGuid().ToString("N").Substring(0, 6));
				// a directory one entry short: Austria's second airspace points past its end
				byte[] b = System.IO.File.ReadAllBytes(file);
				// Byte offset: the 512-byte header, the 4-byte country count, two 52-byte table
				// entries, then the 4-byte directory tag. The count that follows is set to 1.
				BitConverter.GetBytes(1).CopyTo(b, 512 + 4 + 2 * 52 + 4);
				System.IO.File.WriteAllBytes(file, b);
				// The pointer past the directory is skipped without failing the file: all airports
				// still load, and only the first airspace does.
				AvDb.ReadAv(file);
				AvDb.GenerateDatabase();

				Assert.Equal(new string[] { "Ljubljana", "Maribor", "Graz" }, AvDb.Airports.Skip(airports).Select(x => x.AirportName).ToArray());
				Assert.Equal(suas + 1, SuaDir.GetNumberOfLoadedSUAs());
			}
		}

		[Fact]
		public void Wa1ReaderRejectsAFileWithoutAirspaceDirectoryOrWithAnUnknownSection()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Globe();
				string file = Path.Combine(s.Dir, "bad.wa1");
				Wa1Writer.WriteSample(file, "bad");
				byte[] b = System.IO.File.ReadAllBytes(file);
				// The first country's block offset, read from byte 40 of its table entry.
				int country = BitConverter.ToInt32(b, 512 + 4 + 40);
				// 99 is no section tag; it takes the place of the first tag after the country
				// header tag.
				BitConverter.GetBytes(99).CopyTo(b, country + 4);
				System.IO.File.WriteAllBytes(file, b);
				// ReadAv throws a plain Exception carrying this message.
				Assert.Equal("Corrupted Aviation Database file", Assert.Throws<Exception>(() => AvDb.ReadAv(file)).Message);
				System.IO.File.Open(file, FileMode.Open, FileAccess.Write, FileShare.None).Close(); // the damaged file is closed, so setup can replace it

				// b still carries the first damage. With the directory tag replaced as well, the
				// directory's message comes out, so the directory is checked before any country
				// block.
				BitConverter.GetBytes(99).CopyTo(b, 512 + 4 + 2 * 52);
				file = Path.Combine(s.Dir, "bad2.wa1");
				System.IO.File.WriteAllBytes(file, b);
				Assert.Equal("Invalid Aviation Db file.", Assert.Throws<Exception>(() => AvDb.ReadAv(file)).Message);
			}
		}

		static CSUA OpenAir(params string[] lines)
		{
			// oafXrecordSeen is static, so it is cleared to stop a centre from an earlier airspace
			// counting for this one.
			AvDb.oafXrecordSeen = false;
			CSUA sua = new CSUA(true);
			foreach (string line in lines) sua.InterpretOpenAirLine(line);
			// Every sample must give a complete airspace.
			Assert.True(sua.UserSuaComplete());
			return sua;
		}

		static COORDINATE Point(double lat, double lon)
		{
			COORDINATE c = new COORDINATE();
			c.dLat = lat;
			c.dLon = lon;
			return c;
		}

		[Fact]
		public void OpenAirLinesGivePolygonCircleArcAndAltitudes()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Globe();
				CSUA polygon = OpenAir("AC R", "AN LJR5 Kamnik", "AL GND", "AH FL95",
					"DP 46:12:00 N 014:34:00 E", "DP 46:12:00 N 014:40:00 E", "DP 46:08:00 N 014:40:00 E", "DP 46:08:00 N 014:34:00 E");
				Assert.Equal(SUATYPE.SUA_RESTRICTED, polygon.suaType);
				Assert.Equal("LJR5 Kamnik", polygon.ID);
				// GND becomes SURFACE 0, and FL95 becomes FL with 9500 feet.
				Assert.Equal(new string[] { "SURFACE", "0", "FL", "9500" },
					new string[] { polygon.AltitudeFrom_Type, polygon.AltitudeFrom, polygon.AltitudeTo_Type, polygon.AltitudeTo });
				Assert.Equal(4, polygon._coords.Length);
				// The centre is the middle of the four corners: 46:12 and 46:08 give 46:10, and
				// 014:34 and 014:40 give 014:37.
				Assert.Equal(46.0 + 10.0 / 60, polygon.Center.dLat, 6);
				Assert.Equal(14.0 + 37.0 / 60, polygon.Center.dLon, 6);

				CSUA circle = OpenAir("AC C", "AN Bled", "AL 2000ft MSL", "AH 6500ft MSL", "V X=46:22:00 N 014:06:00 E", "DC 3");
				Assert.Equal(SUATYPE.SUA_C, circle.suaType);
				Assert.Equal(new string[] { "MSL", "2000", "MSL", "6500" },
					new string[] { circle.AltitudeFrom_Type, circle.AltitudeFrom, circle.AltitudeTo_Type, circle.AltitudeTo });
				COORDINATE centre = Point(46.0 + 22.0 / 60, 14.1);
				// The circle is drawn as 119 points, each within 30 m of 3 NM (5556 m) from the
				// centre.
				Assert.Equal(119, circle._coords.Length);
				Assert.All(circle._coords, c => Assert.InRange(Tools.Distance(centre, c), (uint)(3 * 1852 - 30), (uint)(3 * 1852 + 30)));

				// D=- runs the arc counter-clockwise: from north (0) round by the west to east (90).
				CSUA arc = OpenAir("AC P", "AN Arc", "AL 1000M", "AH UNL", "V D=-", "V X=46:00:00 N 014:18:00 E", "DA 4,0,90");
				Assert.Equal(SUATYPE.SUA_PROHIBITED, arc.suaType);
				// 1000M is kept as MSL 3280 ft, and UNL as UNLIMITED with 18000.
				Assert.Equal(new string[] { "MSL", "3280", "UNLIMITED", "18000" },
					new string[] { arc.AltitudeFrom_Type, arc.AltitudeFrom, arc.AltitudeTo_Type, arc.AltitudeTo });
				centre = Point(46.0, 14.3);
				COORDINATE first = arc._coords[0], last = arc._coords[arc._coords.Length - 1];
				// 4 NM is about 0.067 degrees of latitude, so the first point, north of the
				// centre, lies above 46.06. The last point, east at 46 N, lies near 14.396.
				Assert.True(first.dLat > 46.06 && Math.Abs(first.dLon - 14.3) < 0.001);
				Assert.True(last.dLon > 14.39 && Math.Abs(last.dLat - 46.0) < 0.001);
				// Some point lies west of 14.21, which only a counter-clockwise run from north to
				// east passes through.
				Assert.Contains(arc._coords, c => c.dLon < 14.21);
				Assert.All(arc._coords, c => Assert.InRange(Tools.Distance(centre, c), (uint)(4 * 1852 - 40), (uint)(4 * 1852 + 40)));

				// A circle or arc needs its centre first.
				AvDb.oafXrecordSeen = false;
				// With no V X= line seen since the reset, a radius line throws.
				Assert.Throws<Exception>(() => new CSUA(true).InterpretOpenAirLine("DC 3"));
			}
		}

		[Fact]
		public void DatLinesAreReadAndWrittenBackOnlyWhenWritableAndModified()
		{
			using (AvDbStart s = new AvDbStart())
			{
				s.Globe();
				CUserWaypointFile f = new CUserWaypointFile(s.File("user.dat", Wa1Writer.Dat));
				f.ReadWaypointsFromDisk();
				// The "* readwrite *" line makes the file writable.
				Assert.False(f.ReadOnly);
				CUserWpt kranj = f.UserWaypoints_List[0], dobr = f.UserWaypoints_List[1];
				// T reads as turnpoint, and AL as airfield plus landing point. Coordinates are
				// degrees and decimal minutes: 46:14.400N is 46.24.
				Assert.Equal(new object[] { "KRANJ", "Kranj", "Bridge", USER_ATTR.turnpoint, 1260 },
					new object[] { kranj.ID, kranj.Name, kranj.Remark, kranj.Attributes, kranj.ElevationFeet });
				Assert.Equal(46.24, kranj.m_C.dLat, 9);
				Assert.Equal(14.36, kranj.m_C.dLon, 9);
				// Metres are kept in feet: 300 m is 984 ft.
				Assert.Equal(new object[] { "DOBR", USER_ATTR.airfield | USER_ATTR.landingpoint, 984, null },
					new object[] { dobr.ID, dobr.Attributes, dobr.ElevationFeet, dobr.Remark });

				// After a Save with nothing changed, the file text is still exactly the input,
				// header and line ends included.
				f.Save();
				Assert.Equal(Wa1Writer.Dat, System.IO.File.ReadAllText(f.FileName));
				dobr.Name = "Dobrova Field";
				f.Save();
				CUserWaypointFile again = new CUserWaypointFile(f.FileName);
				again.ReadWaypointsFromDisk();
				Assert.False(again.ReadOnly);
				Assert.Equal(new string[] { "Kranj", "Dobrova Field" }, again.UserWaypoints_List.Select(w => w.Name).ToArray());
				// Coordinates survive a write and a read unchanged.
				Assert.Equal(f.UserWaypoints_List.Select(w => w.m_C).ToArray(), again.UserWaypoints_List.Select(w => w.m_C).ToArray());
				Assert.Equal(984, again.UserWaypoints_List[1].ElevationFeet);

				// Without the readwrite line the file is read-only: the name change is refused in
				// memory, and Save leaves the file as it was.
				string readOnlyText = Wa1Writer.Dat.Replace("* readwrite *\r\n", "");
				CUserWaypointFile ro = new CUserWaypointFile(s.File("ro.dat", readOnlyText));
				ro.ReadWaypointsFromDisk();
				ro.UserWaypoints_List[0].Name = "Changed";
				ro.Save();
				Assert.Equal("Kranj", ro.UserWaypoints_List[0].Name);
				Assert.Equal(readOnlyText, System.IO.File.ReadAllText(ro.FileName));
			}
		}

		[Fact]
		public void CoordinatesParseFromDecimalMinutesAndWholeSeconds()
		{
			int read;
			// Atoll counts in 1/360000 degree: a degree is 360000, a minute 6000 and a thousandth
			// of a minute 6, so 46:14.400N is 16560000 + 84000 + 2400. read returns the 10
			// characters consumed.
			Assert.Equal(46 * 360000 + 14 * 6000 + 400 * 6, Tools.Atoll("46:14.400N", out read));
			Assert.Equal(10, read);
			// A second is 100 units: 30:15 gives 180000 + 1500.
			Assert.Equal(46 * 360000 + 30 * 6000 + 1500, Tools.Atoll("46:30:15N", out read));
			// S and W give negative values. One decimal digit counts tenths of a minute (.5 as
			// 3000), and two count hundredths (.25 as 1500).
			Assert.Equal(-(45 * 360000 + 30 * 6000 + 5 * 600), Tools.Atoll("45:30.5S", out read));
			Assert.Equal(-(14 * 360000 + 5 * 6000 + 25 * 60), Tools.Atoll("014:05.25W", out read));
			// LltoWs writes three decimals of a minute and drops the leading zero of a longitude's
			// degrees.
			Assert.Equal("46:14.400N", Tools.LltoWs(Tools.Atoll("46:14.400N", out read), true, false));
			Assert.Equal("14:05.250W", Tools.LltoWs(Tools.Atoll("014:05.25W", out read), false, false));

			COORDINATE c = Tools.AsciiGetPolygonPoint("46:12:00 N 014:34:00 E");
			Assert.Equal(46.2, c.dLat, 9);
			Assert.Equal(14.0 + 34.0 / 60, c.dLon, 9);
			// The space before the hemisphere letter is optional.
			c = Tools.AsciiGetPolygonPoint("46:12:00S 014:34:00W");
			Assert.Equal(-46.2, c.dLat, 9);
			Assert.Equal(-(14.0 + 34.0 / 60), c.dLon, 9);
			// A minutes value of 75 throws.
			Assert.Throws<Exception>(() => Tools.Atoll("46:75.000N", out read));
		}
	}
}
