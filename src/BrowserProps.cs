/*
 * Shows a dockable settings panel: a tree of settings and data categories above a property grid
 * that edits whatever object sits in the selected node's Tag. The tree is built with fixed
 * category nodes, and their Names are the keys every later Find call uses. Once the Window3D has
 * loaded, the category nodes are tied to configuration objects and airspace nodes are added. The
 * map side then calls the Update and Select methods, often from other threads, to rebuild the
 * lists of visible airports, user waypoints and airspace. fIgnoreSelect keeps those rebuilds from
 * acting like user clicks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using WeifenLuo.WinFormsUI.Docking;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Font = System.Drawing.Font;
using CS;

namespace ALRITRA
{
	public class BrowserProps : DockContent
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TreeView treeSettings;
		private CS.HeaderStrip headerStrip1;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.ContextMenuStrip contextMenuAddAirspaceFile;
		private System.Windows.Forms.ToolStripMenuItem addAirspaceFileToolStripMenuItem;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.ContextMenuStrip contextMenuDeleteFile;
		private System.Windows.Forms.ToolStripMenuItem toolStripDelete;
		private System.Windows.Forms.ToolStripMenuItem viewSourceToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuAddUserWptFile;
		private System.Windows.Forms.ToolStripMenuItem addFileToolStripMenuItem;
        private CS.HeaderStrip headerStrip2;
        private System.Windows.Forms.ContextMenuStrip contextMenuSendToPPC;
        private System.Windows.Forms.ToolStripMenuItem sendToPocketPCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendToPocketPCToolStripMenuItem1;

		/// <summary>
		/// Set while a list is cleared or AddTreeNode reselects a rebuilt node, so AfterSelect does
		/// not treat it as a user click that recenters the map or reloads the grid.
		/// </summary>
		private bool fIgnoreSelect=false;

		/// <summary>
		/// Regular and bold versions of the tree font; airspace configuration nodes are drawn bold
		/// while their SuaConfig is Visible.
		/// </summary>
		private Font treeFont;
		private Font treeFontBold;

		/// <summary>
		/// Its Load event, not this panel's own, starts populating the tree, so it must be set
		/// before InitializeComponent runs.
		/// </summary>
		private Window3D _window3D;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the fixed category tree and its menus. Only the user airspace, user waypoint file
		/// and added file nodes get context menus, so NodeMouseClick selects only those on a right
		/// click.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Airports");
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Airspace");
			System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("User Waypoints");
			System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Navigational Aids");
			System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("User Airspace Files");
			System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("User Waypoint Files");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("WinPilot Databases");
			System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Files", new System.Windows.Forms.TreeNode[] {
                                treeNode5,
                                treeNode6,
                                treeNode7});
			System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Units");
			System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("FAI Area");
			System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Statistics");
			System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Glider");
			System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Misc");
			System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("General", new System.Windows.Forms.TreeNode[] {
                                treeNode9,
                                treeNode10,
                                treeNode11,
                                treeNode12,
                                treeNode13});
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserProps));
			this.contextMenuAddAirspaceFile = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addAirspaceFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuAddUserWptFile = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.treeSettings = new System.Windows.Forms.TreeView();
			this.headerStrip1 = new CS.HeaderStrip(this.components);
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.headerStrip2 = new CS.HeaderStrip(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.contextMenuDeleteFile = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.sendToPocketPCToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.viewSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSendToPPC = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.sendToPocketPCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuAddAirspaceFile.SuspendLayout();
			this.contextMenuAddUserWptFile.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.contextMenuDeleteFile.SuspendLayout();
			this.contextMenuSendToPPC.SuspendLayout();
            this.SuspendLayout();
            //
            // contextMenuAddAirspaceFile
            //
            this.contextMenuAddAirspaceFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                this.addAirspaceFileToolStripMenuItem});
			this.contextMenuAddAirspaceFile.Name = "contextMenuAddFile";
			this.contextMenuAddAirspaceFile.Size = new System.Drawing.Size(124, 26);
            //
            // addAirspaceFileToolStripMenuItem
            //
			this.addAirspaceFileToolStripMenuItem.Name = "addAirspaceFileToolStripMenuItem";
			this.addAirspaceFileToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
			this.addAirspaceFileToolStripMenuItem.Text = "Add File";
			this.addAirspaceFileToolStripMenuItem.Click += new System.EventHandler(this.addAirspaceFileToolStripMenuItem_Click);
            //
            // contextMenuAddUserWptFile
            //
            this.contextMenuAddUserWptFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                this.addFileToolStripMenuItem});
			this.contextMenuAddUserWptFile.Name = "contextMenuAddUserWptFile";
			this.contextMenuAddUserWptFile.Size = new System.Drawing.Size(124, 26);
            //
            // addFileToolStripMenuItem
            //
			this.addFileToolStripMenuItem.Name = "addFileToolStripMenuItem";
			this.addFileToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
			this.addFileToolStripMenuItem.Text = "Add File";
			this.addFileToolStripMenuItem.Click += new System.EventHandler(this.addFileToolStripMenuItem_Click);
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer1.Panel1.Controls.Add(this.treeSettings);
			this.splitContainer1.Panel1.Controls.Add(this.headerStrip1);
			this.splitContainer1.Panel2.Controls.Add(this.propertyGrid);
			this.splitContainer1.Panel2.Controls.Add(this.headerStrip2);
            this.splitContainer1.Size = new System.Drawing.Size(292, 628);
			this.splitContainer1.SplitterDistance = 346;
			this.splitContainer1.TabIndex = 0;
			this.treeSettings.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.treeSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.treeSettings.Location = new System.Drawing.Point(0, 25);
			this.treeSettings.Name = "treeSettings";
			treeNode1.Name = "Airports";
			treeNode1.Text = "Airports";
			treeNode2.Name = "Airspace";
			treeNode2.Text = "Airspace";
			treeNode3.Name = "UserWaypoints";
			treeNode3.Text = "User Waypoints";
			treeNode4.Name = "Navaids";
			treeNode4.Text = "Navigational Aids";
			treeNode5.ContextMenuStrip = this.contextMenuAddAirspaceFile;
			treeNode5.Name = "ufAirspace";
			treeNode5.Text = "User Airspace Files";
			treeNode6.ContextMenuStrip = this.contextMenuAddUserWptFile;
			treeNode6.Name = "UserWaypointFiles";
			treeNode6.Text = "User Waypoint Files";
			treeNode7.Name = "AvDb";
			treeNode7.Text = "WinPilot Databases";
			treeNode8.Name = "Files";
			treeNode8.Text = "Files";
			treeNode9.Name = "Units";
			treeNode9.Text = "Units";
			treeNode10.Name = "FAIArea";
			treeNode10.Text = "FAI Area";
			treeNode11.Name = "Statistics";
			treeNode11.Text = "Statistics";
			treeNode12.Name = "Glider";
			treeNode12.Text = "Glider";
			treeNode13.Name = "Misc";
			treeNode13.Text = "Misc";
			treeNode14.Name = "General";
			treeNode14.Text = "General";
			this.treeSettings.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
                                treeNode1,
                                treeNode2,
                                treeNode3,
                                treeNode4,
                                treeNode8,
                                treeNode14});
			this.treeSettings.Size = new System.Drawing.Size(288, 317);
			this.treeSettings.TabIndex = 1;
			this.treeSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeSettings_AfterSelect);
			this.treeSettings.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeSettings_NodeMouseClick);
			this.headerStrip1.ForeColor = System.Drawing.Color.White;
			this.headerStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.headerStrip1.HeaderText = "Settings";
			this.headerStrip1.Location = new System.Drawing.Point(0, 0);
			this.headerStrip1.Name = "headerStrip1";
			this.headerStrip1.Size = new System.Drawing.Size(288, 25);
			this.headerStrip1.TabIndex = 0;
			this.headerStrip1.Text = "headerStrip1";
			this.propertyGrid.CommandsBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.HelpBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.propertyGrid.HelpVisible = false;
			this.propertyGrid.LineColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.propertyGrid.Location = new System.Drawing.Point(0, 25);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(288, 249);
			this.propertyGrid.TabIndex = 0;
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.ViewBackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
			this.headerStrip2.ForeColor = System.Drawing.Color.Black;
			this.headerStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.headerStrip2.HeaderStyle = CS.AreaHeaderStyle.Small;
			this.headerStrip2.HeaderText = "Details";
			this.headerStrip2.Location = new System.Drawing.Point(0, 0);
			this.headerStrip2.Name = "headerStrip2";
			this.headerStrip2.Size = new System.Drawing.Size(288, 25);
			this.headerStrip2.TabIndex = 1;
			this.headerStrip2.Text = "headerStrip2";
            //
            // contextMenuDeleteFile
            //
            this.contextMenuDeleteFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                this.sendToPocketPCToolStripMenuItem1,
                                this.viewSourceToolStripMenuItem,
                                this.toolStripDelete});
			this.contextMenuDeleteFile.Name = "contextMenuDeleteFile";
			this.contextMenuDeleteFile.Opening += new System.ComponentModel.CancelEventHandler(this.sendToPocketPCToolStripMenuItem1_DropDownOpening);
			this.contextMenuDeleteFile.Size = new System.Drawing.Size(176, 70);
            //
            // sendToPocketPCToolStripMenuItem1
            //
			this.sendToPocketPCToolStripMenuItem1.Image = global::ALRITRA.Properties.Resources.pda;
			this.sendToPocketPCToolStripMenuItem1.Name = "sendToPocketPCToolStripMenuItem1";
			this.sendToPocketPCToolStripMenuItem1.Size = new System.Drawing.Size(175, 22);
			this.sendToPocketPCToolStripMenuItem1.Text = "Send To Pocket PC";
			this.sendToPocketPCToolStripMenuItem1.DropDownOpening += new System.EventHandler(this.sendToPocketPCToolStripMenuItem1_DropDownOpening);
			this.sendToPocketPCToolStripMenuItem1.Click += new System.EventHandler(this.sendToPocketPCToolStripMenuItem_Click);
			this.viewSourceToolStripMenuItem.Name = "viewSourceToolStripMenuItem";
			this.viewSourceToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
			this.viewSourceToolStripMenuItem.Text = "View Source";
			this.viewSourceToolStripMenuItem.Click += new System.EventHandler(this.viewSourceToolStripMenuItem_Click);
			this.toolStripDelete.Image = global::ALRITRA.Properties.Resources.DeleteHS;
			this.toolStripDelete.Name = "toolStripDelete";
			this.toolStripDelete.Size = new System.Drawing.Size(175, 22);
			this.toolStripDelete.Text = "Remove";
			this.toolStripDelete.Click += new System.EventHandler(this.toolStripDelete_Click);
            //
            // contextMenuSendToPPC
            //
            this.contextMenuSendToPPC.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                this.sendToPocketPCToolStripMenuItem});
			this.contextMenuSendToPPC.Name = "contextMenuSendToPPC";
			this.contextMenuSendToPPC.Opening += new System.ComponentModel.CancelEventHandler(this.sendToPocketPCToolStripMenuItem1_DropDownOpening);
			this.contextMenuSendToPPC.Size = new System.Drawing.Size(176, 26);
            //
            // sendToPocketPCToolStripMenuItem
            //
			this.sendToPocketPCToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("sendToPocketPCToolStripMenuItem.Image")));
			this.sendToPocketPCToolStripMenuItem.Name = "sendToPocketPCToolStripMenuItem";
			this.sendToPocketPCToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
			this.sendToPocketPCToolStripMenuItem.Text = "Send To Pocket PC";
			this.sendToPocketPCToolStripMenuItem.DropDownOpening += new System.EventHandler(this.sendToPocketPCToolStripMenuItem1_DropDownOpening);
			this.sendToPocketPCToolStripMenuItem.Click += new System.EventHandler(this.sendToPocketPCToolStripMenuItem_Click);
            //
            // BrowserProps
            //
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 628);
			this.Controls.Add(this.splitContainer1);
			this.HideOnClose = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "BrowserProps";
			this.Text = "Settings";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BrowserProps_HelpRequested);
			this.treeSettings.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BrowserProps_HelpRequested);
			_window3D.Load += new System.EventHandler(this.BrowserProps_Load);
			this.contextMenuAddAirspaceFile.ResumeLayout(false);
			this.contextMenuAddUserWptFile.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.contextMenuDeleteFile.ResumeLayout(false);
			this.contextMenuSendToPPC.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		/// <summary>
		/// Stores the Window3D first, because InitializeComponent subscribes BrowserProps_Load to
		/// that object's Load event.
		/// </summary>
		public BrowserProps(Window3D w3D)
		{
			_window3D = w3D;

			InitializeComponent();
			treeSettings.AllowDrop = true;
		}

		/// <summary>
		/// Sets each airspace configuration node to bold or regular according to its SuaConfig's
		/// Visible flag, so the tree follows a toggle made in the grid.
		/// </summary>
		private void UpdateAirspaceNodesFont() {
			TreeNodeCollection tnc = treeSettings.Nodes;
			TreeNode[] nodes = tnc.Find("Airspace", true);
			if (nodes.Length == 0) {
				return;
			}
			TreeNodeCollection tncAirspace = nodes[0].Nodes;
			foreach (TreeNode node in tncAirspace) {
				SuaConfig suaConfig = (SuaConfig)node.Tag;
				node.NodeFont = (suaConfig.Visible ? treeFontBold : treeFont);
			}
		}

		/// <summary>
		/// Searches the whole tree by node Name and returns the first match; a name with no match
		/// makes the index throw.
		/// </summary>
		public TreeNode FindNode(string NodeName) {
			TreeNode[] nodes = treeSettings.Nodes.Find(NodeName, true);
			return nodes[0];
		}

		/// <summary>
		/// Runs when the Window3D loads. It builds the bold font from the tree font and gives the
		/// grid to Form1 and the panel to AvDb. It then sets each category node's Tag to its
		/// configuration object so that selecting the node shows that object in the grid. Updates
		/// are suspended while nodes are added.
		/// </summary>
		private void BrowserProps_Load(object sender, System.EventArgs e) {
			treeFont = treeSettings.Font;
			treeFontBold = new Font(treeFont, treeFont.Style | FontStyle.Bold);

			Form1.propertyGrid = propertyGrid;

			treeSettings.BeginUpdate();

			AvDb.SetBrowserProps(this);

			TreeNodeCollection tnc;
			tnc = treeSettings.Nodes;
			// add nodes from treeview
			TreeNode[] nodes;
			nodes = tnc.Find("Airspace", true);
			if (nodes.Length==0) {
				return;
			}
			nodes[0].Tag = AvDb.suaConfig;
			// Adds one child per non-null SuaConfig. UpdateVisibleSuaNodes later fills these
			// children by position.
			foreach(SuaConfig s in AvDb.suaConfig.sua) {
				if (s != null) {
					TreeNode treeNode = new TreeNode(s.Name);
					treeNode.Tag = s;
                    treeNode.NodeFont = (s.Visible ? treeFontBold : treeFont);
					nodes[0].Nodes.Add(treeNode);
				}
			}

            nodes = tnc.Find("ufAirspace", true);
            if (nodes[0] == null) {
				return;
			}

			// Each stored user airspace path becomes a node whose text is the full path; removing,
			// viewing and sending the file all read the path from that text.
			foreach(string name in Form1.wpConfig.UserSua) {
                TreeNode treeNode = nodes[0].Nodes.Add(name);
                treeNode.ContextMenuStrip = contextMenuDeleteFile;
			}

			nodes = tnc.Find("UserWaypoints", true);
			if (nodes[0]==null) {
				return;
			}
			nodes[0].Tag = Form1.wpConfig.UserWaypoints;

            nodes = tnc.Find("UserWaypointFiles", true);
            if (nodes[0] == null) {
				return;
			}

            AvDb.AddWaypointFilesToNode(nodes[0], contextMenuDeleteFile);

            nodes = tnc.Find("Units", true);
			if (nodes.Length==0) {
				return;
			}

			nodes[0].Tag = Form1.wpConfig.Units;

			nodes = tnc.Find("FAIArea", true);
			if (nodes.Length==0) {
				return;
			}

			nodes[0].Tag = Form1.wpConfig.FAIArea;

            nodes = tnc.Find("Glider", true);
			if (nodes.Length==0) {
				return;
			}

			nodes[0].Tag = Form1.wpConfig.Glider;

			nodes = tnc.Find("Statistics", true);
			if (nodes.Length==0) {
				return;
			}

			nodes[0].Tag = Form1.wpConfig.Stats;

			nodes = tnc.Find("Misc", true);
			if (nodes.Length==0) {
				return;
			}

			nodes[0].Tag = Form1.wpConfig.Misc;

			nodes = tnc.Find("Navaids", true);
			if (nodes.Length==0) {
				return;
			}

			nodes[0].Tag = Form1.wpConfig.Navaids;

			nodes = tnc.Find("Airports", true);
			if (nodes.Length==0) {
				return;
			}
			nodes[0].Tag = Form1.wpConfig.Airports;

			treeSettings.CollapseAll();
			treeSettings.EndUpdate();
		}

		/// <summary>
		/// FullPath joins node texts with a backslash, and Level counts from zero at the root. A
		/// clicked airspace entry is Airspace, type node, entry, so it is level 2. An airport is
		/// level 1, and a waypoint inside a waypoint file is Files, User Waypoint Files, file,
		/// waypoint, so it is level 3.
		/// </summary>
		private void treeSettings_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e) {
			if (fIgnoreSelect) {
				return;
			}
			TreeNode treeNode = e.Node;
			string s = e.Node.FullPath;
			if (s.StartsWith("Airspace")) {
				if (e.Node.Level == 2) {
					AvDb.SelectSUA(treeNode.Tag);
				}
			}
			else if (s.StartsWith("Airports")) {
				if (e.Node.Level == 1) {
					AvDb.SelectAirport(treeNode.Tag);
				}
			}
			else if (s.StartsWith(@"Files\User Waypoint Files")) {
				if (e.Node.Level == 3) {
					CUserWpt wpt=(CUserWpt)e.Node.Tag;
					AvDb.GoTo(wpt.m_C.dLat, wpt.m_C.dLon);
				}
			}

			// Runs for every node that is not ignored, so category nodes show their configuration
			// object, and a node with no Tag shows nothing.
			propertyGrid.SelectedObject = treeNode.Tag;
		}

		private void treeSettings_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e) {
			// A right click opens the node's menu without selecting it, and the menu items act on
			// the selected node, so the clicked node is selected.
			if (e.Button == MouseButtons.Right && e.Node.ContextMenuStrip != null) {
				treeSettings.SelectedNode = e.Node;
			}
		}

		delegate void AddTreeNodeDelegate(TreeNodeCollection tnc, TreeNode nodeNew);
		/// <summary>
		/// Off the UI thread, the call is posted with BeginInvoke and returns at once, so the node
		/// is added later in posting order. On the UI thread, the node is added directly. If its
		/// Tag is the object the grid shows, it is reselected with AfterSelect suppressed, so the
		/// selection survives a rebuild without moving the map.
		/// </summary>
		private void AddTreeNode(TreeNodeCollection tnc, TreeNode nodeNew) {
			if (this.InvokeRequired) {
				AddTreeNodeDelegate d = new AddTreeNodeDelegate(AddTreeNode);
				BeginInvoke(d, new object[] { tnc, nodeNew });
			}
			else {
				tnc.Add(nodeNew);

				if (nodeNew.Tag == propertyGrid.SelectedObject) {
					fIgnoreSelect = true;
					treeSettings.SelectedNode = nodeNew;
					fIgnoreSelect = false;
				}
			}
		}

		delegate void ClearTreeNodeCollectionDelegate(TreeNodeCollection tnc);
		/// <summary>
		/// Uses the same posting as AddTreeNode, so a posted clear still runs before the adds
		/// posted after it.
		/// </summary>
		private void ClearTreeNodeCollection(TreeNodeCollection tnc) {
			if (this.InvokeRequired) {
				ClearTreeNodeCollectionDelegate d = new ClearTreeNodeCollectionDelegate(ClearTreeNodeCollection);
				BeginInvoke(d, new object[] { tnc });
			}
			else {
				// Mono selects another node when the selected one is cleared; that is no click.
				fIgnoreSelect = true;
				try {
					tnc.Clear();
				}
				catch {
				}
				fIgnoreSelect = false;
			}
		}

		/// <summary>
		/// Searches depth-first from ntop and compares Tags by reference. It selects the first
		/// match and stops. fIgnoreSelect is not set here, so the selection goes through
		/// AfterSelect like a click.
		/// </summary>
		private bool SelectTreeNodeInNode(TreeNode ntop, object o) {
			if (ntop.Tag == o) {
				treeSettings.SelectedNode = ntop;
				return true;
			}
			foreach(TreeNode n in ntop.Nodes) {
				if (SelectTreeNodeInNode(n, o)) {
					return true;
				}
			}
			return false;
		}

		delegate void SelectTreeNodeDelegate(object o, string sParentNodeName);
		/// <summary>
		/// sParentNodeName is a node Name such as "Airports" or "Airspace", and only that subtree
		/// is searched.
		/// </summary>
		public void SelectTreeNode(object o, string sParentNodeName) {
			if (this.InvokeRequired) {
				SelectTreeNodeDelegate d = new SelectTreeNodeDelegate(SelectTreeNode);
				BeginInvoke(d, new object[]{o, sParentNodeName});
			}
			else {
				TreeNode[] nodes = treeSettings.Nodes.Find(sParentNodeName, true);
				if (nodes == null) {
					return;
				}
				lock (nodes[0]) {
					SelectTreeNodeInNode(nodes[0], o);
				}
			}
		}

		delegate void UpdateVisibleAirportsDelegate(ArrayList visiblePointEntries);
		/// <summary>
		/// Rebuilds the Airports and User Waypoints lists from the entries now visible. This branch
		/// is already on the UI thread, so the clear and add helpers work directly. An airport is
		/// labelled with its name, looked up by m_index in AvDb.AirportNames, followed by its
		/// ident. A user waypoint shows its ID and then its name. Entries of other types are
		/// skipped.
		/// </summary>
		public void UpdateVisibleAirports(ArrayList visiblePointEntries) {
			if (this.InvokeRequired) {
				UpdateVisibleAirportsDelegate d = new UpdateVisibleAirportsDelegate(UpdateVisibleAirports);
				BeginInvoke(d, new object[]{visiblePointEntries});
			}
			else {
				TreeNodeCollection tnc = treeSettings.Nodes;
				// get reference to proper node, and clear it
				TreeNode[] nodes = tnc.Find("Airports", true);
				if (nodes == null) {
					return;
				}
				TreeNode[] userWptNodes = tnc.Find("UserWaypoints", true);
				if (userWptNodes == null) {
					return;
				}
				TreeNode wptChildNode = nodes[0];
				TreeNodeCollection tncWpt = wptChildNode.Nodes;
				ClearTreeNodeCollection(tncWpt);
				TreeNode userWptChildNode = userWptNodes[0];
				TreeNodeCollection tncUserWpt = userWptChildNode.Nodes;
				ClearTreeNodeCollection(tncUserWpt);
				// go through visible nodes, adding entries to treenode
				foreach(PointEntry pe in visiblePointEntries) {
					if (pe.obj is CAirport) {
						CAirport wpt = (CAirport)pe.obj;
						int i = wpt.m_index;
						TreeNode airportNode = new TreeNode(String.Format("{0} {1}", AvDb.AirportNames[i], wpt.m_IDENT));
						airportNode.Tag = pe.obj;
						AddTreeNode(tncWpt, airportNode);
					}
					else if (pe.obj is CUserWpt) {
						CUserWpt wpt = (CUserWpt)pe.obj;
						TreeNode userWptNode = new TreeNode(String.Format("{0} {1}", wpt.ID, wpt.Name));
						userWptNode.Tag = pe.obj;
						AddTreeNode(tncUserWpt, userWptNode);
					}
				}
			}
		}

		/// <summary>
		/// Works by position: child i of the Airspace node gets the entries in dirVisibleSUA[i] for
		/// i from 0 to 14, so the array and the children must follow the same order. Each entry is
		/// labelled "Name (ID)". The clear and add helpers handle the thread change themselves.
		/// </summary>
		public void UpdateVisibleSuaNodes(ArrayList[] dirVisibleSUA)
		{
			TreeNode[] nodes = treeSettings.Nodes.Find("Airspace", true);
			if (nodes == null) {
				return;
			}

			// Holds the array's lock while it is read; any other code that locks the same array
			// waits until the lists are built.
			lock (dirVisibleSUA) {
				for (int i = 0; i < 15; i++) {
					TreeNode parentNode = nodes[0].Nodes[i];
					TreeNodeCollection tnc = parentNode.Nodes;

					ClearTreeNodeCollection(tnc);

					// go through visible nodes, adding entires to treenode
					ArrayList visiblePointEntries = dirVisibleSUA[i];
					foreach(object o in visiblePointEntries) {
						CSUA suaEntry = (CSUA)o;
						TreeNode suaNode = new TreeNode(String.Format("{0} ({1})", suaEntry.Name, suaEntry.ID));
						suaNode.Tag = o;
						AddTreeNode(tnc, suaNode);
					}
				}
			}
		}

		private void propertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e) {
			PropertyGrid pg = (PropertyGrid)s;

			if (pg.SelectedObject is SuaConfig) {
				// Colour and opacity changes go to SuaDir at once, with _ix used as the airspace
				// type index. A Visible change only redraws the node fonts here.
				if (e.ChangedItem.Label == "suaColor" || e.ChangedItem.Label == "Opacity") {
					if (pg.SelectedObject is SuaConfig) {
						SuaConfig conf = (SuaConfig)pg.SelectedObject;
						SuaDir.SetSuaColor((SUATYPE)conf._ix, conf.Opacity, conf.suaColor.ToArgb());
					}
				}
				else if (e.ChangedItem.Label == "Visible") {
					UpdateAirspaceNodesFont();
				}
			}
		}

		private void addAirspaceFileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			openFileDialog.Title = "Select User Airspace File";
			openFileDialog.Filter = "OpenAir Airspace Files (*.txt)|*.txt";
			if (openFileDialog.ShowDialog() == DialogResult.OK) {
				try {
                    TreeNode[] nodes =treeSettings.Nodes.Find("ufAirspace", true);
					if (nodes.Length != 0) {
                        foreach (TreeNode n in nodes[0].Nodes) {
							// Paths are compared exactly, so choosing a file that is already
							// listed does nothing.
							if (n.Text == openFileDialog.FileName) {
								return;
							}
						}
					}

					// The file is read before it is recorded. If reading throws, the exception is
					// swallowed and neither the configuration list nor the tree gets the path.
					AvDb.ReadOpenAirFile(openFileDialog.FileName);
					SuaDir.AddingFinished();
					Form1.wpConfig.UserSua.Add(openFileDialog.FileName);

					TreeNode treeNode = nodes[0].Nodes.Add(openFileDialog.FileName);
					treeNode.ContextMenuStrip = contextMenuDeleteFile;
				}
				catch {
				}
			}
		}

		private void toolStripDelete_Click(object sender, System.EventArgs e)
		{
			// check if it's user airspace
			if (treeSettings.SelectedNode.FullPath.StartsWith(@"Files\User Airspace")) {
				// The node text is the full path, so it serves as the key in the configuration
				// list.
				Form1.wpConfig.UserSua.Remove(treeSettings.SelectedNode.Text);
				TreeNode[] nodes = treeSettings.Nodes.Find("ufAirspace", true);
				if (nodes.Length != 0) {
					foreach (TreeNode n in nodes[0].Nodes) {
						if (n.Text == treeSettings.SelectedNode.Text) {
							nodes[0].Nodes.Remove(n);
							break;
						}
					}
				}
			}

			else if (treeSettings.SelectedNode.FullPath.StartsWith(@"Files\User Waypoint Files")) {
				Form1.wpConfig.UserWaypointFiles.Remove(treeSettings.SelectedNode.Text);
                TreeNode[] nodes = treeSettings.Nodes.Find("UserWaypointFiles", true);
				if (nodes.Length != 0) {
					// Instead of removing one node, this reloads every remaining waypoint file and
					// rebuilds the whole file subtree from them.
					nodes[0].Nodes.Clear();
					AvDb.LoadUserWaypointFiles();
					AvDb.AddWaypointFilesToNode(nodes[0], contextMenuDeleteFile);
				}
			}
		}

		private void viewSourceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ProcessStartInfo psi = new ProcessStartInfo("Notepad.exe");
			psi.UseShellExecute = false;
			// Quotes are removed from the path before it is wrapped in quotes, so the argument
			// stays one path for Notepad.
			psi.Arguments = String.Format(
				" \"{0}\"", 
				treeSettings.SelectedNode.Text.Replace("\"", ""));
				Process.Start(psi);
		}

		private void addFileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			openFileDialog.Title = "Select User Waypoints File";
			openFileDialog.Filter = "User Waypoint Files (*.dat)|*.dat";

			if (openFileDialog.ShowDialog() == DialogResult.OK) {
				try {
					TreeNode[] nodes = treeSettings.Nodes.Find("UserWaypointFiles", true);
					if (nodes.Length != 0) {
						foreach (TreeNode n in nodes[0].Nodes) {
							if (n.Text == openFileDialog.FileName) {
								return;
							}
						}
					}

					Form1.wpConfig.UserWaypointFiles.Add(openFileDialog.FileName);
					CUserWaypointFile wp=new CUserWaypointFile(
                        openFileDialog.FileName);
					wp.ReadWaypointsFromDisk();
					AvDb.userWaypointFiles.Add(wp);
					wp.ToNodeAndQuadSet(nodes[0], contextMenuDeleteFile,
						AvDb.quadSetUserWaypoints);
				}
				catch {
				}
			}
		}

		/// <summary>
		/// Adds a WinPilot database node labelled with the file name; its menu offers only Send To
		/// Pocket PC.
		/// </summary>
		internal void AddNodeAvDb (string FileName) {
			// add to avdb
			TreeNode[] nodes = treeSettings.Nodes.Find("AvDb", true);
			if (nodes[0]==null) {
				return;
			}
			TreeNodeCollection tnc = nodes[0].Nodes;
			TreeNode node=new TreeNode(FileName);
			node.ContextMenuStrip=contextMenuSendToPPC;
			AddTreeNode(tnc, node);
		}

		private void treeSettings_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.Copy;
			}
		}

		private void sendToPocketPCToolStripMenuItem_Click(object sender, System.EventArgs e) {
			if (!Form1.pocketPC.Connected) {
				return;
			}

			string ext = Path.GetExtension(treeSettings.SelectedNode.Text);
			// Only these three extensions are sent, and the comparison is case-sensitive, so a
			// file ending in ".TXT" is skipped. The copy is placed in the device's My Documents
			// folder under the same file name.
			if (ext==".wa1" || ext==".dat" || ext==".txt") {
				string fileName = Path.GetFileName(treeSettings.SelectedNode.Text);
				fileName = Path.Combine(Form1.pocketPC.GetMyDocuments(), fileName);
				Form1.pocketPC.FileToPPC (treeSettings.SelectedNode.Text, fileName, true);
			}
		}

		private void sendToPocketPCToolStripMenuItem1_DropDownOpening(object sender, EventArgs e) {
			// Wired to both menus' Opening events and both items' DropDownOpening events, so each
			// Send item is enabled only while a Pocket PC is connected.
			sendToPocketPCToolStripMenuItem.Enabled = sendToPocketPCToolStripMenuItem1.Enabled = Form1.pocketPC.Connected;
		}

		private void BrowserProps_HelpRequested(object sender, HelpEventArgs hlpevent) {
			Help.ShowHelp(this, Program.HelpFile, @"Main Windows\Settings.htm#nodes");
			// Marking the request handled keeps it from passing on to the parent control's
			// HelpRequested handling.
			hlpevent.Handled = true;
		}
	}
}
