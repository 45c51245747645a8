/*
 * Shows flights in a tree that can be grouped by file location, site, pilot or date, with a
 * TreeHandler building the tree for whichever pane is active. The four toolbar buttons pick the
 * pane, update the two header strips and tell the handler, and the chosen pane is saved to
 * settings and restored on Load. Selecting a node opens that node's text as a log file. In the
 * file pane, hovering decides whether top-level nodes offer a Refresh menu. RefreshTree can be
 * called from other threads and hands the work to the UI thread.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ALRITRA
{
    public partial class BrowserPC : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        /// <summary>
        /// Lets RefreshTree queue a call to itself on the UI thread.
        /// </summary>
        private delegate void RefreshTreeDelegate(NType Type);


        Form1 _mf;
        public Window3D _window3D;
        TreeHandler TH;
        /// <summary>
        /// The last node hovered while the file pane is active; the Refresh menu item acts on this
        /// node's text.
        /// </summary>
        TreeNode HoverNode;

        public BrowserPC(Window3D w3D, Form1 mainForm)
        {
            _mf = mainForm;
            _window3D = w3D;
            InitializeComponent();
            // Made here, not on Load: File > Open and Tools > Refresh All Drives use it before the
            // panel is first shown, and Mono loads an auto-hidden panel only when it slides out.
            TH = new TreeHandler(treeView1, _mf, this);
            TH.Init();
        }
        public void SaveSettings()
        {
            if (TH != null)
            {
                Properties.Settings.Default.ActivePane = (int)TH.GetActivePane();
            }
        }

        public void AddFileFromUI(string FullName)
        {
            if (TH != null)
                TH.AddFileFromUI(FullName);
        }


        /// <summary>
        /// All four buttons are cleared first, so only the clicked pane's button stays checked.
        /// </summary>
        void CheckButton(ToolStripButton b)
        {
            toolStripFiles.Checked = toolStripSites.Checked = toolStripPilots.Checked = toolStripDates.Checked = false;
            b.Checked = true;
        }       
        
       

      

        private void BrowserPC_Load(object sender, EventArgs e)
        {
            // The stored int is cast straight to NType, so any value other than site, pilot or
            // date falls through to the Files pane. The handlers ignore sender and args, so null
            // is passed.
            NType type = (NType)Properties.Settings.Default.ActivePane;
            if (type == NType.NSite)
            {
                toolStripSites_Click(null,null);
            }
            else if (type == NType.NPilot)
            {
                toolStripPilots_Click(null, null);
            }
            else if (type == NType.NDate)
            {
                toolStripDates_Click(null, null);
            }
            else
            {
                toolStripFiles_Click(null, null);
            }
        }

        private void toolStripSites_Click(object sender, EventArgs e)
        {
            CheckButton(toolStripSites);

            headerStripLarge.HeaderText = "Sites";
            headerStripSmall.HeaderText = "Flights Sorted by Site";


            TH.SetActivePane(NType.NSite);
        }

        private void toolStripFiles_Click(object sender, EventArgs e)
        {
            CheckButton(toolStripFiles);

            headerStripLarge.HeaderText = "Files";
            headerStripSmall.HeaderText = "Flights Sorted by File Location";

            TH.SetActivePane(NType.NFile);

        }
        private void toolStripPilots_Click(object sender, EventArgs e)
        {
            CheckButton(toolStripPilots);

            headerStripLarge.HeaderText = "Pilots";
            headerStripSmall.HeaderText = "Flights Sorted by Pilot Name";

            TH.SetActivePane(NType.NPilot);

        }
        private void toolStripDates_Click(object sender, EventArgs e)
        {
            CheckButton(toolStripDates);

            headerStripLarge.HeaderText = "Dates";
            headerStripSmall.HeaderText = "Flights Sorted by Flight Date";

            TH.SetActivePane(NType.NDate);

        }

        /// <summary>
        /// The node's display text is what gets passed as the log file name.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string s = e.Node.Text;
            Program.mf.logManager.OpenLogFile(s);
        }

        private void treeView1_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            // The context menu is only changed in the file pane; in other panes the last setting
            // stays.
            if (TH.GetActivePane() != NType.NFile)
            {
                return;
            }

            HoverNode = e.Node;

            int len = HoverNode.Text.Length;

            // Text with a dot fourth from the end, such as "flight.igc" (length 10, '.' at index
            // 6), counts as a file and gets no menu. Other text gets the Refresh menu only on a
            // root node: "C:\" is shorter than 5 characters and sits at level 0, so it gets the
            // menu.
            if ((len < 5) || (HoverNode.Text[len - 4] != '.'))
            {
                 if (HoverNode.Level == 0)
                {
                    treeView1.ContextMenuStrip = contextMenuNode;
                    
                }
                else
                {
                    treeView1.ContextMenuStrip = null;

                }

                
            }
            else
            {
                treeView1.ContextMenuStrip = null;
                
            }      

            
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // HoverNode was set by the hover handler, so the menu refreshes the root node under
            // the pointer when it opened.
            string s = HoverNode.Text;
            TH.RefreshDrive(s);
        }

       

        public void RefreshTree(NType Type)
        {
           

            // BeginInvoke queues the call and returns without waiting for the tree to refresh.
            if (this.InvokeRequired)
            {
                RefreshTreeDelegate del = new RefreshTreeDelegate(this.RefreshTree);
                this.BeginInvoke(del, new object[] { Type });
                return;
            }
            else
            {
                TH.RefreshTreeControl(Type);

            }
       }

       

        public void RefreshAllDrives()
        {
            TH.RefreshAll();
        }

 

        private void BrowserPC_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The handler is told to close and then joined before the form finishes closing.
            TH.Closing();
            TH.Join();
        }

        internal void OnExit()
        {

            if (TH != null)
            {
                TH.OnExit();
            }
        }

        internal void ResetTasks()
        {
        }

        private void buttonStatistics_Click(object sender, EventArgs e)
        {
         
        }

        private void BrowserPC_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, Program.HelpFile, "Main Windows\\Flights.htm#flights");
            // Marking the event handled stops it from being passed further up. Both the form and
            // the tree route help requests here.
            hlpevent.Handled = true;
        }
}
}
