namespace ALRITRA
{
    partial class BrowserTasks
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
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeTasks = new System.Windows.Forms.TreeView();
            this.flowButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonPPC = new System.Windows.Forms.Button();
            this.headerStripTasks = new CS.HeaderStrip(this.components);
            this.taskGrid = new System.Windows.Forms.PropertyGrid();
            this.headerStripDetails = new CS.HeaderStrip(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.flowButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeTasks);
            this.splitContainer1.Panel1.Controls.Add(this.flowButtons);
            this.splitContainer1.Panel1.Controls.Add(this.headerStripTasks);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.taskGrid);
            this.splitContainer1.Panel2.Controls.Add(this.headerStripDetails);
            this.splitContainer1.Size = new System.Drawing.Size(292, 628);
            this.splitContainer1.SplitterDistance = 346;
            this.splitContainer1.TabIndex = 0;
            // 
            // treeTasks
            // 
            this.treeTasks.AllowDrop = true;
            this.treeTasks.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.treeTasks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.treeTasks.HideSelection = false;
            this.treeTasks.Location = new System.Drawing.Point(0, 25);
            this.treeTasks.Name = "treeTasks";
            this.treeTasks.Size = new System.Drawing.Size(288, 287);
            this.treeTasks.TabIndex = 0;
            this.treeTasks.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeTasks_AfterSelect);
            this.treeTasks.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeTasks_DragDrop);
            this.treeTasks.DragOver += new System.Windows.Forms.DragEventHandler(this.treeTasks_DragOver);
            // 
            // flowButtons
            // 
            this.flowButtons.AutoSize = true;
            this.flowButtons.Controls.Add(this.buttonUp);
            this.flowButtons.Controls.Add(this.buttonDown);
            this.flowButtons.Controls.Add(this.buttonDelete);
            this.flowButtons.Controls.Add(this.buttonPPC);
            this.flowButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowButtons.Location = new System.Drawing.Point(0, 312);
            this.flowButtons.Name = "flowButtons";
            this.flowButtons.Size = new System.Drawing.Size(288, 30);
            this.flowButtons.TabIndex = 1;
            // 
            // buttonUp
            // 
            this.buttonUp.Enabled = false;
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(50, 23);
            this.buttonUp.TabIndex = 0;
            this.buttonUp.Text = "Up";
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // buttonDown
            // 
            this.buttonDown.Enabled = false;
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(50, 23);
            this.buttonDown.TabIndex = 1;
            this.buttonDown.Text = "Down";
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Image = global::ALRITRA.Properties.Resources.DeleteHS;
            this.buttonDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(65, 23);
            this.buttonDelete.TabIndex = 2;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonPPC
            // 
            this.buttonPPC.Enabled = false;
            this.buttonPPC.Image = global::ALRITRA.Properties.Resources.pda;
            this.buttonPPC.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonPPC.Name = "buttonPPC";
            this.buttonPPC.Size = new System.Drawing.Size(85, 23);
            this.buttonPPC.TabIndex = 3;
            this.buttonPPC.Text = "Pocket PC";
            this.buttonPPC.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonPPC.Click += new System.EventHandler(this.buttonPPC_Click);
            // 
            // headerStripTasks
            // 
            this.headerStripTasks.ForeColor = System.Drawing.Color.White;
            this.headerStripTasks.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.headerStripTasks.HeaderText = "Tasks";
            this.headerStripTasks.Location = new System.Drawing.Point(0, 0);
            this.headerStripTasks.Name = "headerStripTasks";
            this.headerStripTasks.Size = new System.Drawing.Size(288, 25);
            this.headerStripTasks.TabIndex = 2;
            this.headerStripTasks.Text = "headerStripTasks";
            // 
            // taskGrid
            // 
            this.taskGrid.CommandsBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.taskGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.taskGrid.HelpBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.taskGrid.HelpVisible = false;
            this.taskGrid.LineColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.taskGrid.Location = new System.Drawing.Point(0, 25);
            this.taskGrid.Name = "taskGrid";
            this.taskGrid.Size = new System.Drawing.Size(288, 249);
            this.taskGrid.TabIndex = 0;
            this.taskGrid.ToolbarVisible = false;
            this.taskGrid.ViewBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.taskGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.taskGrid_PropertyValueChanged);
            // 
            // headerStripDetails
            // 
            this.headerStripDetails.ForeColor = System.Drawing.Color.Black;
            this.headerStripDetails.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.headerStripDetails.HeaderStyle = CS.AreaHeaderStyle.Small;
            this.headerStripDetails.HeaderText = "Details";
            this.headerStripDetails.Location = new System.Drawing.Point(0, 0);
            this.headerStripDetails.Name = "headerStripDetails";
            this.headerStripDetails.Size = new System.Drawing.Size(288, 25);
            this.headerStripDetails.TabIndex = 1;
            this.headerStripDetails.Text = "headerStripDetails";
            // 
            // BrowserTasks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 628);
            this.Controls.Add(this.splitContainer1);
            this.HideOnClose = true;
            this.Name = "BrowserTasks";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockRightAutoHide;
            this.TabText = "Tasks";
            this.Text = "Tasks";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.flowButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeTasks;
        private System.Windows.Forms.FlowLayoutPanel flowButtons;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonDelete;
        public System.Windows.Forms.Button buttonPPC;
        private CS.HeaderStrip headerStripTasks;
        private System.Windows.Forms.PropertyGrid taskGrid;
        private CS.HeaderStrip headerStripDetails;
    }
}
