/*
 * Loads the local aviation databases and then brings the program's setup files up to date from a
 * web folder. DownloadSetupFiles reads the newest database of each kind plus the user airspace
 * files, then downloads an XML list and walks it, where each element names a subfolder and each
 * File element a file to fetch. During the walk the current source URL and destination folder live
 * in _srcDir and _dstDir, saved and restored around each subfolder. Downloads run one at a time,
 * .7z archives are unpacked with the bundled 7za.exe, and the count of fetched files decides
 * whether to ask for a restart.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using WorldWind;
using WorldWind.Net;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace ALRITRA {
	class WebFiles
	{
		/// <summary>
		/// Base URL of the setup folder, which ALRITRA_SETUP_URL overrides. It needs a trailing
		/// slash because the list file name is appended by plain concatenation.
		/// </summary>
		static public string srcSetupFilesDir= Environment.GetEnvironmentVariable("ALRITRA_SETUP_URL") ?? "http://www.zentanix.com/3d/Setup/";
		static readonly public string ExePath= Path.GetDirectoryName(Application.ExecutablePath);
		static readonly public string Path7z		= ExePath + @"\System\7za.exe";

		// web files from website with directory structure
		const string SetupFile	= "SetupFilesVFR.xml";
		XmlDocument xDocFiles;
		XmlElement	xElmntFilesRoot;

		string	_dstDir;
		string	_srcDir;
		Form1	_mf;
		/// <summary>
		/// Raised for every attempted download, failed ones included; any non-zero value triggers
		/// the restart prompt.
		/// </summary>
		int		_countDownloadedFiles;
		string	_avDbError;

		public WebFiles(Form1 mf)
		{
			_mf = mf;
		}

		void DownloadWebFile(string dstFile, string srcFile)
		{
			// NOTE: dstFile is name of local file to save to
			_countDownloadedFiles++;
			// Archives are saved under their own name and unpacked; other files land in a .tmp
			// file that replaces the target only after a successful download, so a failed download
			// leaves the old file in place.
			bool fDecompress= (Path.GetExtension(dstFile) == ".7z");
			string tmpFileName = dstFile + (fDecompress ? "" : ".tmp");
			_mf.Status(string.Format("Downloading {0} ", tmpFileName));
			WebDownload wd = new WebDownload(srcFile);
			wd.DownloadType = WorldWind.Net.DownloadType.Unspecified;
			wd.CompleteCallback = new DownloadCompleteHandler(DownloadComplete);
			// download the file synchronously (hopefully, very few)!	
			wd.DownloadFile(tmpFileName);
			if(wd.Exception != null)
			{
				string msg = String.Format(CultureInfo.CurrentCulture,
					"Error downloading file {0}: {1}", wd.Url, wd.Exception.Message);
				_mf.Status(msg);
			}
			else
			{	// success
				if(fDecompress)
					DecompressFile7z(tmpFileName);
				else
				{	// move to Setup
					// File.Move will not overwrite an existing file, so the old copy is deleted
					// first.
					if (File.Exists(dstFile))
						File.Delete(dstFile);
					File.Move(tmpFileName, dstFile);
				}
				_mf.Status("Download OK.");
			}
		}

		void ProcessFile(XmlNode n)
		{
			n.InnerText.Trim();
			bool fReplace = false;
			if (n.Attributes != null) {
				foreach (XmlAttribute a in n.Attributes)
				{
					// A replace attribute with any value forces the file to be fetched again.
					if (a.Name == "replace") fReplace = true;
				}
			}
			string	dstFile = Path.Combine(_dstDir, n.InnerText);
			if (!InExePath(dstFile)) return;
			// Files already present are kept unless marked replace.
			if (File.Exists(dstFile) && !fReplace) return;
			string srcFile	= Path.Combine(_srcDir,n.InnerText);
			if (n.InnerText == "OLC_Glider_Index.7z") {
				Form1.browserOLC.hdrClassic.HeaderText = "Downloading OLC Data...";
			}
			DownloadWebFile(dstFile, srcFile);
			if (n.InnerText == "OLC_Glider_Index.7z") {
				Form1.browserOLC.fSetupComplete = true;
				Form1.browserOLC.hdrClassic.HeaderText = "Restart ZentaNix 3D.";
			}
		}

		// a path named by the setup list stays inside the program folder
		static bool InExePath(string path)
		{
			// The trailing separator stops a sibling folder from matching: with ExePath C:\App,
			// the path C:\AppX\f passes a plain prefix test but fails this one.
			return Path.GetFullPath(path).StartsWith(Path.GetFullPath(ExePath) + Path.DirectorySeparatorChar);
		}

		void ProcessFileNode(XmlNode xNode)
		{
			foreach(XmlNode n in xNode)
			{
				switch (n.NodeType)
				{
					case XmlNodeType.Element:
						string dirName = n.Name;
						if (dirName == "File") {
							ProcessFile(n);
							break; // finished processing file
						}
						// A folder that resolves outside the program folder is skipped along with
						// everything under it.
						if (!InExePath(Path.Combine(_dstDir, dirName))) break;
						// save
						string saveSrcDir = _srcDir;
						// Both paths are saved and restored around the recursive call, so sibling
						// entries resolve against this level again.
						_srcDir = Path.Combine(_srcDir, dirName);
						string saveDstDir = _dstDir;
						_dstDir = Path.Combine(_dstDir, dirName);
						if(!Directory.Exists(_dstDir))
						{	// create directory (one level only)
							Directory.CreateDirectory(_dstDir);
						}
						// create this directory
						ProcessFileNode(n);
						// restore
						_srcDir = saveSrcDir;
						_dstDir = saveDstDir;
						break;
					case XmlNodeType.Attribute: break;
					case XmlNodeType.Text: break;
				}
			}
		}


		// Enumerate directory contents and files
		private string FindNewestFile(string directory, string searchString)
		{
			DirectoryInfo info = new DirectoryInfo(directory);
			if (!info.Exists) return null;

			FileSystemInfo[] files = info.GetFileSystemInfos(searchString);
			
			if (files.Length == 0) return null;

			FileInfo newest = (FileInfo)files[0];

			foreach (FileSystemInfo f in files)
				if (f is FileInfo)
				{
					FileInfo fi = (FileInfo)f;
					// Picks the newest by creation time, not by name; on a tie the first listed
					// file wins.
					if (fi.CreationTime > newest.CreationTime) newest = fi;
				}

			if (newest != null)
				return (newest.FullName);

			return null;
		}
  
		// A damaged database is reported and skipped, so the others are still read.
		void ReadAv(string s)
		{
			try {
				AvDb.ReadAv(s);
			} catch (Exception e) {
				_avDbError = string.Format("Reading of {0} failed. {1}", s, e.Message);
				_mf.Status(_avDbError);
			}
		}

		public void DownloadSetupFiles()
		{
			// first, read available AV databases
			string datapath = Path.Combine(Form1.ExePath, "Data\\AvDb");
			string prefix = "Reading ";
			string s = FindNewestFile(datapath, "Europe*.wa1");
			if (s != null)
			{
				_mf.Status(prefix+s );
				ReadAv(s);
			}
			s = FindNewestFile(datapath, "USA_*.wa1");
			if (s != null)
			{
				_mf.Status(prefix+s );
				ReadAv(s);
			}
			s = FindNewestFile(datapath, "USA2_*.wa1");
			if (s != null)
			{
				_mf.Status(prefix+s );
				ReadAv(s);
			}
			s = FindNewestFile(datapath, "WPOther_*.wa1");
			if (s != null)
			{
				_mf.Status(prefix+s );
				ReadAv(s);
			}
			// user files
			foreach (var suaFile in Form1.wpConfig.UserSua) {
				_mf.Status(prefix + suaFile);
				AvDb.ReadOpenAirFile(suaFile);
			}
			// final pass
			AvDb.GenerateDatabase();
			if (_avDbError != null)
			{	// shown again once all are read, long enough to be seen
				_mf.Status(_avDbError);
				System.Threading.Thread.Sleep(1000);
			}

			// ok, continue downloading setup files...
			_mf.Status("Verifying Setup Files...");
			
			// Without the unpacker, nothing is downloaded.
			if(!File.Exists(Path7z))
			{	// instal ZentaNix again and it usually works
				MessageBox.Show("7z.exe NOT FOUND. Reinstall ZentaNix.", "File Not Found",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			_countDownloadedFiles = 0;
			string dstSetupFile = Path.Combine(Form1.ConfigPath, SetupFile);
			string src = srcSetupFilesDir + SetupFile;
			WebDownload wd = new WebDownload(src);
			wd.DownloadType = DownloadType.Unspecified;
			wd.CompleteCallback = new DownloadCompleteHandler(DownloadComplete);

			try {
				wd.DownloadFile(dstSetupFile);
			} catch {
				string msg = String.Format(CultureInfo.CurrentCulture,
					"Unable to download file {0}: {1}", wd.Url, wd.Exception.Message);
				_mf.Status(msg);
				System.Threading.Thread.Sleep(1000);
				_mf.Status("Off-line");
				return;
			}

			if(!File.Exists(dstSetupFile))
				return;

			try {
			// we got the file from the webserver, now read it and update the local setup if needed.
			xDocFiles = new XmlDocument(); 
			xDocFiles.Load(dstSetupFile);   
			xElmntFilesRoot = xDocFiles.DocumentElement;
			// Finds the first Files element anywhere in the document; without one, nothing is
			// downloaded.
			XmlNode xNodeFiles  = xDocFiles.SelectSingleNode("//Files");
			if (xNodeFiles == null) return;
			// The walk starts with the program folder and the base URL paired, so the two
			// hierarchies stay in step.
			_dstDir= ExePath;
			_srcDir= srcSetupFilesDir;
			// download files recursively
			ProcessFileNode(xNodeFiles);
			
			_mf.Status("Setup OK.");

			if (_countDownloadedFiles > 0)
			{	// ask to restart ALRITRA
				MessageBox.Show("Setup files have been updated. Please restart ZentaNix 3D.", "Setup update OK.", 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			} catch (Exception e) {
				_mf.Status(string.Format("Setup failed. {0}", e.Message));
			};
		}

		private void UpdateProgress(int pos, int total)
		{
            if (total == 0) total= 0xC800;
			pos		%= (total + 1);
			float	p= (float)pos / total;
		}
		 
		private void DownloadComplete(WebDownload downloadInfo)
		{
		}

		/// <summary>
		/// decompress a .7z file
		/// </summary>
		private void DecompressFile7z(string compfileName)
		{
            ProcessStartInfo psi = new ProcessStartInfo(Path7z);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            // x extracts with stored paths, -y answers yes to overwrite prompts, and -o targets
            // _dstDir, the folder of the archive's list entry.
            psi.Arguments = String.Format(" x -y -o\"{1}\" \"{0}\"", compfileName, _dstDir);
            using (Process decomp = Process.Start(psi))
            {
                decomp.WaitForExit();

                // Neither DownloadWebFile nor the walk catches this exception, so it ends the
                // whole walk and reaches the handler in DownloadSetupFiles.
                if (0 != decomp.ExitCode) //unable to decompress                
                    throw new ApplicationException("7z decompression of file '" + compfileName + "' failed.");
            }
    }

	}
}
