/*
 * Runs the setup-file download job on the test thread, against a local server started from a shell
 * script or against a port where nothing listens. It then checks the status label, the caption of
 * any message box and the files left in a temporary program folder. The constructor points the
 * static paths of Form1 and WebFiles at that folder through Set, which records each old value so
 * Dispose can put it back. Download drives the job and closes its box with a timer, and FreePort
 * supplies the port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ALRITRA;
using Microsoft.DirectX;
using WorldWind;
using Xunit;

namespace ALRITRA.Tests
{
	/// <summary>
	/// The setup-file download job (WebFiles.DownloadSetupFiles, as Window3D starts it after
	/// AvDb.Init) against the stand-in server on 127.0.0.1, and its off-line path. The program's
	/// folder (under the test host it is the host's) is pointed at a temporary folder, and 7za.exe
	/// at the one copied beside the tests.
	/// </summary>
	[Collection("Program")]
	public class WebFilesTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "webfiles-" + Guid.NewGuid().ToString("N"));
		readonly List<KeyValuePair<FieldInfo, object>> _saved = new List<KeyValuePair<FieldInfo, object>>();
		readonly Form1 _mf = new Form1();

		public WebFilesTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "Config"));
			Set(typeof(Form1), "ExePath", _dir);
			Set(typeof(Form1), "ConfigPath", Path.Combine(_dir, "Config"));
			Set(typeof(WebFiles), "ExePath", _dir);
			Set(typeof(WebFiles), "Path7z", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System", "7za.exe"));
			// Saving the current value back into itself records it, so Dispose also undoes the
			// tests' own direct assignments to srcSetupFilesDir.
			Set(typeof(WebFiles), "srcSetupFilesDir", WebFiles.srcSetupFilesDir);
			Form1.wpConfig = new WPSettings();
			World world = new World("Earth", Vector3.Empty, Quaternion.RotationYawPitchRoll(0, 0, 0), 6378137f, null, null);
			AvDb.Init(world, 10, null);
		}

		void Set(Type type, string name, object value)
		{
			// Only public static fields are found. Any other name gives null, GetValue then throws
			// NullReferenceException, and nothing is recorded for it.
			FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
			_saved.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			f.SetValue(null, value);
		}

		public void Dispose()
		{
			foreach (var s in _saved)
				s.Key.SetValue(null, s.Value);
			_mf.Dispose();
			Directory.Delete(_dir, true);
		}

		string StatusText()
		{
			return ((StatusStrip)_mf.Controls.Find("statusStrip1", true)[0]).Items["toolStripStatusLabel1"].Text;
		}

		/// <summary>
		/// Runs the job on this thread. A message box runs its own message loop, in which a timer
		/// closes it; returns the box's caption, or null when none was shown.
		/// </summary>
		string Download()
		{
			string box = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				// The job runs on this thread, so the timer ticks inside the message box's own
				// loop. The first open form other than _mf is taken as the box: its caption is
				// kept and the form is closed. If no box appears, box stays null.
				timer.Tick += delegate {
					foreach (Form f in Application.OpenForms)
						if (f != _mf) { box = f.Text; f.Close(); break; }
				};
				timer.Start();
				new WebFiles(_mf).DownloadSetupFiles();
			}
			return box;
		}

		static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port. Stopping the listener frees it
			// again, so nothing listens there until a server takes it.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static string RepoDir([CallerFilePath] string file = "")
		{
			// CallerFilePath fills in this source file's path at compile time; two folders up,
			// /repo/tests/ALRITRA.Tests/WebFilesTests.cs gives /repo.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
		}

		[Fact]
		public void DownloadsMissingFilesUnpacksArchivesAndKeepsExistingOnes()
		{
			// The server's folder: a setup list naming a subfolder with a plain file, a .7z archive
			// and a file the program's folder already has.
			string srv = Path.Combine(_dir, "Server");
			Directory.CreateDirectory(Path.Combine(srv, "Data", "Maps"));
			File.WriteAllText(Path.Combine(srv, "Data", "plain.txt"), "plain");
			File.WriteAllText(Path.Combine(srv, "Data", "kept.txt"), "server");
			File.WriteAllText(Path.Combine(srv, "Data", "Maps", "map.txt"), "map");
			Process.Start(new ProcessStartInfo("7za", "a -bd Maps.7z Maps")
				{ WorkingDirectory = Path.Combine(srv, "Data"), UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
			Directory.Delete(Path.Combine(srv, "Data", "Maps"), true);
			File.WriteAllText(Path.Combine(srv, "SetupFilesVFR.xml"),
				"<Setup><Files><Data><File>plain.txt</File><File>Maps.7z</File><File>kept.txt</File></Data></Files></Setup>");
			string dst = Path.Combine(_dir, "Data");
			Directory.CreateDirectory(dst);
			// The local text differs from the server's, so the last check shows that an existing
			// file is not overwritten.
			File.WriteAllText(Path.Combine(dst, "kept.txt"), "local");

			int port = FreePort();
			Process server = Process.Start(new ProcessStartInfo(Path.Combine(RepoDir(), "stubs", "SetupServer", "serve.sh"),
				srv + " " + port) { UseShellExecute = false, RedirectStandardError = true });
			string box;
			try
			{
				// Waits up to 100 tries of 100 ms, about 10 s, for the server to accept a
				// connection before the job starts.
				for (int i = 0; i < 100; i++)
				{
					try { new TcpClient("127.0.0.1", port).Close(); break; }
					catch (SocketException) { System.Threading.Thread.Sleep(100); }
				}
				WebFiles.srcSetupFilesDir = "http://127.0.0.1:" + port + "/";
				box = Download();
			}
			finally
			{
				// Killing the server in finally stops it even when the download throws.
				server.Kill();
			}
			Assert.Equal("Setup OK.", StatusText());
			Assert.Equal("Setup update OK.", box);
			Assert.Equal("plain", File.ReadAllText(Path.Combine(dst, "plain.txt")));
			Assert.Equal("map", File.ReadAllText(Path.Combine(dst, "Maps", "map.txt")));
			Assert.Equal("local", File.ReadAllText(Path.Combine(dst, "kept.txt")));
		}

		[Fact]
		public void DamagedDatabaseIsReportedAndTheOthersAreStillRead()
		{
			// the name the program asks for (MONO_IOMAP resolves it in the start command)
			string avdb = Path.Combine(_dir, @"Data\AvDb");
			Directory.CreateDirectory(avdb);
			string bad = Path.Combine(avdb, "Europe_1.wa1");
			Wa1Writer.WriteSample(bad, "bad");
			byte[] b = File.ReadAllBytes(bad);
			// An Int32 read from the file is used as an offset, and the four bytes four past it
			// are overwritten with 99. This damages Europe_1.wa1 while USA_1.wa1 stays intact.
			BitConverter.GetBytes(99).CopyTo(b, BitConverter.ToInt32(b, 512 + 4 + 40) + 4);
			File.WriteAllBytes(bad, b);
			Wa1Writer.WriteSample(Path.Combine(avdb, "USA_1.wa1"), "good");
			string user = Path.Combine(_dir, "user.txt");
			File.WriteAllText(user, Wa1Writer.OpenAir);
			Form1.wpConfig.UserSua.Add(user);
			AvDb.GenerateDatabase();
			int airports = AvDb.Airports.Length, suas = SuaDir.GetNumberOfLoadedSUAs();
			// The handler is attached after GenerateDatabase, so status collects only the texts
			// written during the download job.
			List<string> status = new List<string>();
			((StatusStrip)_mf.Controls.Find("statusStrip1", true)[0]).Items["toolStripStatusLabel1"].TextChanged += (s, e) => status.Add(((ToolStripItem)s).Text);

			WebFiles.srcSetupFilesDir = "http://127.0.0.1:" + FreePort() + "/";
			// Nothing listens on the freed port, so the job ends off-line and shows no box.
			Assert.Null(Download());
			Assert.Contains("Reading of " + bad + " failed. Corrupted Aviation Database file", status);
			Assert.Equal("Off-line", StatusText());
			Assert.Equal(airports + 3, AvDb.Airports.Length);
			Assert.Equal(suas + 2 + 3, SuaDir.GetNumberOfLoadedSUAs());
		}

		[Fact]
		public void NoServerIsOffLine()
		{
			WebFiles.srcSetupFilesDir = "http://127.0.0.1:" + FreePort() + "/";
			Assert.Null(Download());
			Assert.Equal("Off-line", StatusText());
		}
	}
}
