/*
 * Keeps a list of IGC files in an XML document saved in the config folder, and shows it in a
 * TreeView grouped by drive, pilot, site or date. Init loads that list, or, when none exists,
 * starts a background scan of all fixed drives. A scan reads each .igc header for pilot, site and
 * date, writes File elements, rebuilds the hidden group trees and saves the document.
 * RefreshTreeControl copies one group tree into the control for the chosen pane. The UI and scan
 * threads share the document, the group trees and the thread fields, and most changes to them take
 * lock(this); a task Hashtable is loaded in Init and saved in OnExit.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;

namespace ALRITRA
{
	/// <summary>
	/// Summary description for TreeHandler.
	/// </summary>
	public class TreeHandler
	{
		/// <summary>
		/// The main form receives status text from the scan threads; _BP is told to redraw its file
		/// tree after each drive scan.
		/// </summary>
		Form1 _mf = null;
		BrowserPC _BP = null;
		string MyXmlFile; //path of where filelist settings are stored
		/// <summary>
		/// Each child of the Files root is a File element whose text is a full path, with optional
		/// Pilot, Site, Year, Month and Day attributes.
		/// </summary>
		XmlDocument xDocFiles;
		XmlElement xElmntFilesRoot;
		TreeView _tv;
		/// <summary>
		/// Five hidden roots indexed by (int)NType, of which only the children are shown: index 0
		/// groups by drive, 2 by pilot, 3 by site and 4 by year, month and day, while index 1 is
		/// created but left empty.
		/// </summary>
		TreeNode[] ANodes;
		/// <summary>
		/// One entry per File element in document order, rebuilt on every RefreshTreeControlData.
		/// </summary>
		FType[] aTextDescriptors;
		NType _ActivePane;
		static string MyXmlFile_Name = "Settings_FileList.xml";
		private const string FileNameHashBin = "IgcToTask.bin";
		/// <summary>
		/// Each thread field is non-null only while its scan runs, so the two serve as busy flags
		/// that keep a full scan and a single-drive scan from running together.
		/// </summary>
		Thread _tUpdate = null;
		Thread _tUpdateDrive = null;
		/// <summary>
		/// Set by Closing; the scan loops test it between entries and stop early.
		/// </summary>
		bool _fExit = false;
		/// <summary>
		/// Drive root handed to ThreadRefreshDrive, which takes no argument; the full scan sets it
		/// before each drive.
		/// </summary>
		string _updatedrive;

		/// <summary>
		/// Waits only for the all-drives scan; a single-drive thread is not joined.
		/// </summary>
		public void Join()
		{
			if (_tUpdate != null) {
				_tUpdate.Join();
			}
		}

		public TreeHandler(TreeView tv, Form1 mainForm, BrowserPC BP) {
			_mf = mainForm;
			_BP = BP;
			_tv = tv;
			ANodes = new TreeNode[5];	
		}

		public void Closing() {
			_fExit  = true;
		}

		public void Init()
		{
			// With a saved list the views are built at once; without one, an empty document is
			// made and a background scan fills and saves it.
			MyXmlFile = System.IO.Path.Combine(Form1.ConfigPath, MyXmlFile_Name);
			xDocFiles = new XmlDocument(); 
			if (File.Exists(MyXmlFile)) {
				xDocFiles.Load(MyXmlFile);
				xElmntFilesRoot = xDocFiles.DocumentElement;
				RefreshTreeControlData();
				RefreshTreeControl(NType.NFile);
			} else {
				CreateXMLDoc(xDocFiles);
				RefreshAll();
			}
			// load tasks
			string MyBinFile = Path.Combine(Form1.ConfigPath, FileNameHashBin);

			// Any failure, such as a missing file or unreadable data, leaves an empty task table,
			// so tasks is never null after Init.
			BinaryFormatter bf = new BinaryFormatter();
			try {
				using (FileStream fs = new FileStream(MyBinFile, FileMode.Open)) {
					tasks = (Hashtable) bf.Deserialize(fs);
				}
			} catch {
				tasks = new Hashtable();
			}
		}

		#region XML Document Handling
		
		public void SetActivePane(NType Type)
		{
			_ActivePane =  Type;
			RefreshTreeControl(Type);
		}

		public NType GetActivePane()
		{
			return _ActivePane;
		}

		private void CreateXMLDoc(XmlDocument xDoc)
		{
			// Clearing first lets the same document be rebuilt; the root must be named Files,
			// since RefreshTreeControlData finds it by that name.
			xDoc.RemoveAll(); 
			
			XmlProcessingInstruction xProcInst = xDoc.CreateProcessingInstruction("xml", "version='1.0'");
			xDoc.AppendChild(xProcInst); 
	
			XmlComment xComment = xDoc.CreateComment("ZentaNix 3D File Information"); 
			xDoc.AppendChild(xComment);
			
			xElmntFilesRoot = xDoc.CreateElement("Files");
			xDoc.AppendChild(xElmntFilesRoot);
		}		
		#endregion

		/// <summary>
		/// Adds a clone of nnew under the first child whose text equals sVal, creating that group
		/// when none matches, and returns the group; clones are used because one TreeNode can sit
		/// in only one collection.
		/// </summary>
		TreeNode MyAddNode(TreeNodeCollection c, string sVal, TreeNode nnew)
		{
			int i;

			for (i=0; i<c.Count; i++) {
				TreeNode n = c[i];
				if (n.Text == sVal) {
					n.Nodes.Add((TreeNode)nnew.Clone());
					return n;
				}
			}
			if (nnew == null)
				return null;
			TreeNode nn = c.Add(sVal);
			nn.Nodes.Add((TreeNode)nnew.Clone());
			return nn;
		}


		public void RefreshTreeControl(NType Type)
		{
			// Shares the lock with the data rebuild so a scan thread cannot replace ANodes while
			// the view is being filled; BeginUpdate and EndUpdate hold off repainting until all
			// nodes are in.
			lock(this){
				_tv.BeginUpdate();
				_tv.Nodes.Clear();
				TreeNode ttn = ANodes[(int)Type];
				if (ttn != null) {
					for (int i=0; i<ttn.Nodes.Count; i++) {
						_tv.Nodes.Add(ttn.Nodes[i]);
					}
				}
				_tv.EndUpdate();
			}
		}

		private void RefreshTreeControlData()
		{
			lock(this) {
				XmlNode root = xDocFiles.SelectSingleNode("//Files");
				if (root == null) {
					return;
				}
				// Fresh roots on each rebuild, so groups from an earlier pass never linger.
				for(int i=0;i<5; i++) {
					ANodes[i] = new TreeNode();
				}
 				int nFiles = root.ChildNodes.Count;
				aTextDescriptors = new FType[nFiles];
				for (int i=0;i<nFiles; i++) {
					XmlNode e = root.ChildNodes.Item(i);
					FType F;
					F = new FType();
					F.File = e.InnerText;

					XmlAttributeCollection elemAttr = e.Attributes;

					foreach (XmlAttribute attr in elemAttr)
					{
						string attrFound = attr.Value;
						if (attr.Name == "Pilot") {
							F.Pilot = attrFound;
						} else if (attr.Name == "Site") {
							F.Site = attrFound;
						} else if (attr.Name == "Year") {
							F.Year = attrFound;
						} else if (attr.Name == "Month") {
							F.Month = attrFound;
						} else if (attr.Name == "Day") {
							F.Day = attrFound;
						}
					}
					// A date is made only when all three parts exist; text that is not a number or
					// no real date, such as month 13, leaves D at DateTime's default.
					if (((F.Year!=null))&&(F.Month!=null)&&(F.Day!=null)) {
						try {
							F.D = new DateTime(Convert.ToInt32(F.Year), Convert.ToInt32(F.Month), Convert.ToInt32(F.Day));
						} catch {
							F.D = new DateTime();
						}
					}

					aTextDescriptors[i] = F;
				}

				// get drives
				TreeNodeCollection tc = ANodes[0].Nodes;

				string[] drives;
				try {
					// Floppy letters A and B are left out; if the drive list cannot be read, the
					// view starts empty and each file adds its own drive node below.
					drives = System.IO.Directory.GetLogicalDrives();
					for (int i=0; i<drives.Length; i++) {
						char c = drives[i][0];
						if (c!='A'&&c!='B')
							tc.Add(drives[i]);
					}
				} catch (Exception) {
					// oh well.
				}		

				for (int i=0; i<nFiles; i++) {
					FType Fi = aTextDescriptors[i];
					TreeNode tn = new TreeNode(Fi.File);
					// A missing pilot or site becomes one space, so every file lands in both
					// views, grouped under a blank-named node.
					if (Fi.Pilot == null) Fi.Pilot = " ";
					if (Fi.Site == null) Fi.Site = " ";

					string drive;
					int index;;
					// Cuts at the first separator from index 3 on, giving drive plus top folder:
					// "C:\Flights\a.igc" has it at 10, giving "C:\Flights"; a root file such as
					// "C:\a.igc" has none, so its whole path is used.
					index = Fi.File.IndexOf(Path.DirectorySeparatorChar, 3);
					if (index == -1) {
						drive = Fi.File;
					} else {
						drive = Fi.File.Substring(0, index);
					}
					char letter = drive[0];
					TreeNode na = null;
					// Top-level drive nodes are matched on first letter only.
					for (int j=0; j<tc.Count; j++) {
						na = tc[j];
						if (na.Text[0] == letter) {
							break;
						}
					}
					// A drive not present now, such as an unplugged one, gets a node of its own, named
					// like "C:\".
					if (na == null || na.Text[0] != letter) {
						na = tc.Add(drive.Substring(0, 3));
					}
					TreeNodeCollection tc2 = na.Nodes;
					TreeNode na2 = null;
					// The second level groups by that drive-and-folder text, and the file's clone
					// goes beneath it.
					for (int j=0; j<tc2.Count; j++) {
						if (tc2[j].Text == drive) {
							na2 = tc2[j];
							break;
						}
					}
					if (na2 == null) {
						na2 = tc2.Add(drive);
					}
					na2.Nodes.Add((TreeNode)tn.Clone());

					if (Fi.Site != null) {
						MyAddNode(ANodes[3].Nodes, Fi.Site, tn);
					}
					if (Fi.Pilot != null) {
						MyAddNode(ANodes[2].Nodes, Fi.Pilot, tn);
					}

					// Year, Month and Day nodes are each found by exact text or added: "2005",
					// "08", "15" gives 2005, then 08, then 15, then the file.
					if (Fi.Year != null) {
						TreeNodeCollection tY = ANodes[4].Nodes;
						TreeNode nY = null;
						for (int j=0; j<tY.Count; j++) {
							if (tY[j].Text == Fi.Year) {
								nY = tY[j];
								break;
							}
						}
						if (nY == null) {
							nY = tY.Add(Fi.Year);
						}
						TreeNodeCollection tM = nY.Nodes;
						TreeNode nM = null;
						for (int k=0; k<tM.Count; k++) {
							if (tM[k].Text == Fi.Month) {
								nM = tM[k];
								break;
							}
						}
						if (nM == null) {
							nM = tM.Add(Fi.Month);
						}
						TreeNodeCollection tD = nM.Nodes;
						TreeNode nD = null;
						for (int l=0; l<tD.Count; l++) {
							if (tD[l].Text == Fi.Day) {
								nD = tD[l];
								break;
							}
						}
						if (nD == null) {
							nD = tD.Add(Fi.Day);
						}
						nD.Nodes.Add((TreeNode)tn.Clone());
					}
				}
			}
		}

		public void RefreshAll()
		{
			// Does nothing while a full scan is already running.
			if (_tUpdate == null) {
				_tUpdate = new Thread(new ThreadStart(ThreadRefreshAllDrives));
				_tUpdate.Name = "ThreadRefreshAllDrives";
				_tUpdate.Start();
			}
		}

		private void ThreadRefreshAllDrives()
		{
			// A running single-drive scan cancels the full scan, and _tUpdate is cleared so
			// RefreshAll can be called again.
			if (_tUpdateDrive != null) {
				_mf.Status("Refreshing a drive. Try again later.");
				_tUpdate = null;
				return;
			}
			System.IO.DriveInfo[] di = System.IO.DriveInfo.GetDrives();

			foreach (System.IO.DriveInfo d in di) {
				if (_fExit) {
					_tUpdate = null;
					return;
				}
				// Only fixed drives are scanned, one after another on this same thread, by calling
				// ThreadRefreshDrive directly.
				if (d.DriveType == DriveType.Fixed) {
					_updatedrive = d.Name;
					ThreadRefreshDrive();
				}
			}
			_mf.Status(string.Format("Update finished."));
			_tUpdate = null;
		}

		public void RefreshDrive(string drive)
		{
			// Refused during a full scan; a second request while one drive is being scanned is
			// dropped without a message.
			if (_tUpdate != null) {
				_mf.Status("Refreshin all drives. Try again later.");
				return;
			}
			if (_tUpdateDrive == null) {
				_updatedrive = drive;
				_tUpdateDrive = new Thread(new ThreadStart(ThreadRefreshDrive));
				_tUpdateDrive.Name = "ThreadRefreshDrive";
				_tUpdateDrive.Start();
			}
		}

		public void ThreadRefreshDrive()
		{
			if (_fExit) {
				return;
			}
			// The document is changed under the lock of RefreshTreeControlData, which the UI's
			// AddFileFromUI takes too.
			lock(this) {
				// Every entry whose path begins with the drive text goes first, so deleted files
				// drop out and rescanned ones are not listed twice.
				RemoveDirectory(_updatedrive, xElmntFilesRoot);
			}
			if (Directory.Exists(_updatedrive)) {
				AddDirectory(_updatedrive, xDocFiles, xElmntFilesRoot);
			} else {
				_mf.Status(string.Format("Drive {0} is not active.", _updatedrive));
			}
			// On exit the rescanned document is neither shown nor saved.
			if (_fExit) {
				return;
			}
			RefreshTreeControlData();
			_BP.RefreshTree(NType.NFile);
			lock(this) {
				xDocFiles.Save(MyXmlFile);
			}
			_mf.Status(string.Format("Drive {0} updated.", _updatedrive));
			_tUpdateDrive = null;
		}

		private void AnalyzeFile(ref FType F)
		{	
			// Fills F in place from header lines; fields whose records are absent stay null, which
			// AddFile uses to leave out attributes.
			FileInfo fi = new FileInfo(F.File);
			StreamReader st = fi.OpenText();

			string s;
			while ((s = st.ReadLine()) != null) {
				if (s.StartsWith("HFDTE")) {
					if (s.Length >= 11) {
						// HFDTE is followed by DDMMYY: "HFDTE150805" gives Day "15", Month "08"
						// and year 05, which is 75 or less, so Year "2005"; "HFDTE010199" gives
						// 1999. Each digit is its char minus 48.
						int Y1 = s[9]-48;
						int Y2 = s[10]-48;
						int Y = (Y1)*10+(Y2);
						if (Y>75) {
							Y = 1900+Y;
						} else {
							Y = 2000+Y;
						}
						F.Day = s.Substring(5,2);
						F.Month = s.Substring(7,2);
						F.Year = Convert.ToString(Y);
					}
				} else {
					int n = s.IndexOf(':');
					if (n != -1) {
						if (s.StartsWith("HFPLTP")) {
							F.Pilot = s.Substring(n+1);
							F.Pilot = F.Pilot.Trim();
							// strip extra spaces!
							string spc = " ";
							// Splitting on single spaces yields empty strings for runs of spaces;
							// each word goes in an even slot followed by a space, and null slots
							// add nothing to Concat, so "A  B" becomes "A B " with one trailing
							// space.
							char[] C = new char[] { ' ' };
							string[] Sep = F.Pilot.Split(C);
							int nstrings = Sep.Length*2;
							string[] S = new string[nstrings];
							for (int j=0; j<Sep.Length; j++) {
								if (Sep[j]=="")
									continue;
								int i = j*2;
								S[i] = Sep[j];
								S[i+1] = spc;
							}
							F.Pilot = string.Concat(S);
						} else if (s.StartsWith("HFSITS")) {
							F.Site = s.Substring(n+1);
							F.Site = F.Site.Trim();
						}
						// These stops are reached only for lines that contain a colon and are not
						// HFDTE lines; both end the read.
						if (s[0] == 'B') {
							// only check header records
							break;
						}
						if (s[0] == 'L') {
							// don't check past task records
							st.Close();
							return;
						}
					}
				}
			}
			st.Close();
		}


		/// <summary>
		/// Exact text match, scanning from the end, so only the last matching entry is removed
		/// before returning true.
		/// </summary>
		bool RemoveFile(string sFileRemove, XmlElement root)
		{
			int nFiles = root.ChildNodes.Count;
			if (root.HasChildNodes) {
				for (int j=nFiles-1; j>=0; j--) {
					string Test = root.ChildNodes[j].InnerText;
					if (Test == sFileRemove) {
						root.RemoveChild(root.ChildNodes[j]);
						return true;
					}
				}
			}	
			return false;
		}

		private void RemoveDirectory(string sDir, XmlElement root)
		{
			int nFiles = root.ChildNodes.Count;
			if (root.HasChildNodes) {
				// Runs backward so a removal does not shift the children still to visit; the match
				// is a plain prefix, so "C:\Fl" also takes "C:\Flights2".
				for (int j=nFiles-1; j>=0; j--) {
					string Test = root.ChildNodes[j].InnerText;
					if (Test.StartsWith(sDir)) {
						root.RemoveChild(root.ChildNodes[j]);
					}
				}
			}	
		}


		public void AddFileFromUI(string FullName)
		{
			lock(this) {
				// Removing first keeps a re-added file to one entry; the document is saved before
				// the views are rebuilt, and the File view is shown whatever pane is active.
				RemoveFile(FullName, xElmntFilesRoot);
				AddFile(FullName, xDocFiles, xElmntFilesRoot);

				xDocFiles.Save(MyXmlFile);
			}
			RefreshTreeControlData();
			RefreshTreeControl(NType.NFile);
		}

		private void AddFile(string FullName, XmlDocument xDoc, XmlElement root)
		{
			
			FType F = new FType();
			F.File = FullName;
			AnalyzeFile(ref F);
			
			// Month and Day are written together with Year, keyed on Year alone.
			XmlElement e_ = (XmlElement)root.AppendChild(xDoc.CreateElement("File")); 
			e_.InnerText = FullName; 

			if (F.Pilot != null) {
				e_.SetAttribute("Pilot", F.Pilot);
			}
			if (F.Site != null) {
				e_.SetAttribute("Site", F.Site);
			}
			if (F.Year != null) {
				e_.SetAttribute("Year", F.Year);
				e_.SetAttribute("Month", F.Month);
				e_.SetAttribute("Day", F.Day);
			}
		}

		/// <summary>
		/// Current recursion depth of AddDirectory, used only to limit status messages.
		/// </summary>
		private int level=0;

		private void AddDirectory(string dirToDo, XmlDocument xDoc, XmlElement root)
		{
			// Paths containing these names are skipped outright; the match is case-sensitive, so
			// only the spelling shown is caught.
			try {
				// my special removal helpers
                if (dirToDo.IndexOf("SYSTEM VOLUME INFORMATION")!=-1)
                    return;
                if (dirToDo.IndexOf("I386")!=-1)
                    return;
                if (dirToDo.IndexOf("WINNT")!=-1)
                    return;
                if (dirToDo.IndexOf(".ZIP")!=-1)
					return;
                if (dirToDo.IndexOf(".zip")!=-1)
					return;

                // The depth is tested before it rises, so only the start folder and its direct
                // subfolders report: "C:\" at 0 and "C:\Flights" at 1 do, "C:\Flights\2005" at 2
                // does not.
                if ((level++)<2) {
					_mf.Status(string.Format("Looking for IGC files in: {0}", dirToDo));
				}
                DirectoryInfo d;

                d = new DirectoryInfo(dirToDo);

                if (!d.Exists) {
					return;
				}
                FileSystemInfo[] f = d.GetFileSystemInfos();

                foreach (FileSystemInfo i in f) {
					if (_fExit) {
						return;
					}
					// Skips hidden, system, temporary, compressed, offline and encrypted entries,
					// both files and folders, and links, which can lead back up the tree.
					if ((i.Attributes & (FileAttributes.Hidden | FileAttributes.System | FileAttributes.Temporary | FileAttributes.Compressed | FileAttributes.Offline | FileAttributes.Encrypted | FileAttributes.ReparsePoint))==0) {
						if (i is FileInfo) {
							string ext = i.Extension.ToLower();

							if (ext == ".igc") {
								try {
									// Each file is added under the lock so AddFileFromUI cannot
									// change the document at the same moment; a file that fails
									// shows a message and the scan goes on.
									lock(this) {
										AddFile(i.FullName, xDoc, root);
									}
                                } catch {
                                    MessageBox.Show(string.Format("Error analyzing file: {0}. \nPlease help us improve our program by emailing this file to: support@vendor.example.\nThank you.", i.FullName), i.FullName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
							}
						} else if (i is DirectoryInfo) {
							if (_fExit) {
								return;
							}
							// Upper-cased for the name check below only; the search goes on with
							// the real name, since file names are case-sensitive on Linux.
							string dirName = i.FullName.ToUpper();
							char letter = dirName[0];
							// On drive C, a folder whose path contains WINDOWS or PROGRAM FILES is
							// not entered; other drives are searched fully.
							if (letter == 'C') {
								if ((dirName.LastIndexOf("WINDOWS")!=-1)||(dirName.LastIndexOf("PROGRAM FILES")!=-1)) {
									// dont bother
								} else {
									AddDirectory(i.FullName, xDoc, root);	
								}
							} else {
								AddDirectory(i.FullName, xDoc, root);
							}
						}
					}
                }
            } catch (Exception) {

            }
		    // Errors such as a folder that cannot be listed are swallowed, and the depth is still
		    // lowered here.
		    level--;
        }

		internal void OnExit()
		{
			// save the tasks
			string MyBinFile = Path.Combine(Form1.ConfigPath, FileNameHashBin);

			BinaryFormatter sf = new BinaryFormatter();
			// FileMode.Create overwrites any earlier file, which Init reads back on the next
			// start.
			FileStream fd = new FileStream(MyBinFile, FileMode.Create);
			sf.Serialize(fd, tasks);
			fd.Close();
		}

		/// <summary>
		/// Public table kept between runs in IgcToTask.bin.
		/// </summary>
		public Hashtable tasks;
	}
}
