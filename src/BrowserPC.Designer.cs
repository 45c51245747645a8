namespace ALRITRA
{
    partial class BrowserPC
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserPC));
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.headerStripSmall = new CS.HeaderStrip(this.components);
            this.headerStripLarge = new CS.HeaderStrip(this.components);
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripFiles = new System.Windows.Forms.ToolStripButton();
            this.toolStripPilots = new System.Windows.Forms.ToolStripButton();
            this.toolStripDates = new System.Windows.Forms.ToolStripButton();
            this.toolStripSites = new System.Windows.Forms.ToolStripButton();
            this.contextMenuNode = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.contextMenuNode.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.treeView1);
            this.splitContainer2.Panel1.Controls.Add(this.headerStripSmall);
            this.splitContainer2.Panel1.Controls.Add(this.headerStripLarge);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.toolStrip2);
            this.splitContainer2.Size = new System.Drawing.Size(368, 582);
            this.splitContainer2.SplitterDistance = 379;
            this.splitContainer2.TabIndex = 1;
            this.splitContainer2.Text = "splitContainer2";
            // 
            // treeView1
            // 
            this.treeView1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 50);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(364, 325);
            this.treeView1.TabIndex = 0;
            this.treeView1.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.treeView1_NodeMouseHover);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // headerStripSmall
            // 
            this.headerStripSmall.ForeColor = System.Drawing.Color.Black;
            this.headerStripSmall.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.headerStripSmall.HeaderStyle = CS.AreaHeaderStyle.Small;
            this.headerStripSmall.HeaderText = "[Enter Text]";
            this.headerStripSmall.Location = new System.Drawing.Point(0, 25);
            this.headerStripSmall.Name = "headerStripSmall";
            this.headerStripSmall.Size = new System.Drawing.Size(364, 25);
            this.headerStripSmall.TabIndex = 1;
            this.headerStripSmall.Text = "headerStrip1";
            // 
            // headerStripLarge
            // 
            this.headerStripLarge.ForeColor = System.Drawing.Color.White;
            this.headerStripLarge.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.headerStripLarge.HeaderText = "[Enter Text]";
            this.headerStripLarge.Location = new System.Drawing.Point(0, 0);
            this.headerStripLarge.Name = "headerStripLarge";
            this.headerStripLarge.Size = new System.Drawing.Size(364, 25);
            this.headerStripLarge.TabIndex = 2;
            this.headerStripLarge.Text = "headerStrip2";
            // 
            // toolStrip2
            // 
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFiles,
            this.toolStripPilots,
            this.toolStripDates,
            this.toolStripSites});
            this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip2.Size = new System.Drawing.Size(364, 195);
            this.toolStrip2.TabIndex = 0;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripFiles
            // 
            this.toolStripFiles.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripFiles.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.toolStripFiles.Image = ((System.Drawing.Image)(resources.GetObject("toolStripFiles.Image")));
            this.toolStripFiles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFiles.Name = "toolStripFiles";
            this.toolStripFiles.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.toolStripFiles.Size = new System.Drawing.Size(362, 25);
            this.toolStripFiles.Text = "Files";
            this.toolStripFiles.Click += new System.EventHandler(this.toolStripFiles_Click);
            // 
            // toolStripPilots
            // 
            this.toolStripPilots.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripPilots.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.toolStripPilots.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPilots.Image")));
            this.toolStripPilots.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPilots.Name = "toolStripPilots";
            this.toolStripPilots.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.toolStripPilots.Size = new System.Drawing.Size(362, 25);
            this.toolStripPilots.Text = "Pilots";
            this.toolStripPilots.Click += new System.EventHandler(this.toolStripPilots_Click);
            // 
            // toolStripDates
            // 
            this.toolStripDates.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.toolStripDates.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDates.Image")));
            this.toolStripDates.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDates.Name = "toolStripDates";
            this.toolStripDates.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.toolStripDates.Size = new System.Drawing.Size(362, 25);
            this.toolStripDates.Text = "Dates";
            this.toolStripDates.Click += new System.EventHandler(this.toolStripDates_Click);
            // 
            // toolStripSites
            // 
            this.toolStripSites.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.toolStripSites.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSites.Image")));
            this.toolStripSites.ImageTransparentColor = System.Drawing.Color.Black;
            this.toolStripSites.Name = "toolStripSites";
            this.toolStripSites.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.toolStripSites.Size = new System.Drawing.Size(362, 25);
            this.toolStripSites.Text = "Sites";
            this.toolStripSites.Click += new System.EventHandler(this.toolStripSites_Click);
            // 
            // contextMenuNode
            // 
            this.contextMenuNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem});
            this.contextMenuNode.Name = "contextMenuStrip1";
            this.contextMenuNode.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.contextMenuNode.Size = new System.Drawing.Size(124, 26);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Image = global::ALRITRA.Properties.Resources.refresh;
            this.refreshToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // BrowserPC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(368, 582);
            this.Controls.Add(this.splitContainer2);
            this.HideOnClose = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BrowserPC";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeftAutoHide;
            this.TabText = "Flights";
            this.Text = "Flights";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrowserPC_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BrowserPC_HelpRequested);
            this.treeView1.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.BrowserPC_HelpRequested);
            this.Load += new System.EventHandler(this.BrowserPC_Load);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            this.splitContainer2.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.contextMenuNode.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private CS.HeaderStrip headerStripSmall;
        private CS.HeaderStrip headerStripLarge;
        private System.Windows.Forms.ContextMenuStrip contextMenuNode;
        private System.Windows.Forms.ToolStripButton toolStripFiles;
        private System.Windows.Forms.ToolStripButton toolStripPilots;
        private System.Windows.Forms.ToolStripButton toolStripDates;
        private System.Windows.Forms.ToolStripButton toolStripSites;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
    }
}
