namespace ALRITRA
{
    partial class Statistics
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
            this.headerStrip = new CS.HeaderStrip(this.components);
            this.labelHeader = new System.Windows.Forms.Label();
            this.dataGridSegments = new System.Windows.Forms.DataGridView();
            this.colDir = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colStart = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDuration = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAltDelta = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colVario = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSpeed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLD = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSegments)).BeginInit();
            this.SuspendLayout();
            // 
            // headerStrip
            // 
            this.headerStrip.ForeColor = System.Drawing.Color.White;
            this.headerStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.headerStrip.HeaderText = "[Enter Text]";
            this.headerStrip.Location = new System.Drawing.Point(0, 0);
            this.headerStrip.Name = "headerStrip";
            this.headerStrip.Size = new System.Drawing.Size(584, 25);
            this.headerStrip.TabIndex = 2;
            this.headerStrip.Text = "headerStrip";
            // 
            // labelHeader
            // 
            this.labelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelHeader.Location = new System.Drawing.Point(0, 25);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Padding = new System.Windows.Forms.Padding(4);
            this.labelHeader.Size = new System.Drawing.Size(584, 68);
            this.labelHeader.TabIndex = 1;
            // 
            // dataGridSegments
            // 
            this.dataGridSegments.AllowUserToAddRows = false;
            this.dataGridSegments.AllowUserToDeleteRows = false;
            this.dataGridSegments.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridSegments.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colDir,
            this.colStart,
            this.colDuration,
            this.colAltDelta,
            this.colVario,
            this.colSpeed,
            this.colDistance,
            this.colLD});
            this.dataGridSegments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridSegments.Location = new System.Drawing.Point(0, 93);
            this.dataGridSegments.Name = "dataGridSegments";
            this.dataGridSegments.ReadOnly = true;
            this.dataGridSegments.RowHeadersVisible = false;
            this.dataGridSegments.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridSegments.Size = new System.Drawing.Size(584, 369);
            this.dataGridSegments.TabIndex = 0;
            // 
            // colDir
            // 
            this.colDir.HeaderText = "Segment";
            this.colDir.Name = "colDir";
            this.colDir.ReadOnly = true;
            // 
            // colStart
            // 
            this.colStart.HeaderText = "Start";
            this.colStart.Name = "colStart";
            this.colStart.ReadOnly = true;
            // 
            // colDuration
            // 
            this.colDuration.HeaderText = "Duration";
            this.colDuration.Name = "colDuration";
            this.colDuration.ReadOnly = true;
            // 
            // colAltDelta
            // 
            this.colAltDelta.HeaderText = "Alt. Change";
            this.colAltDelta.Name = "colAltDelta";
            this.colAltDelta.ReadOnly = true;
            // 
            // colVario
            // 
            this.colVario.HeaderText = "Avg. Vario";
            this.colVario.Name = "colVario";
            this.colVario.ReadOnly = true;
            // 
            // colSpeed
            // 
            this.colSpeed.HeaderText = "Avg. Speed";
            this.colSpeed.Name = "colSpeed";
            this.colSpeed.ReadOnly = true;
            // 
            // colDistance
            // 
            this.colDistance.HeaderText = "Distance";
            this.colDistance.Name = "colDistance";
            this.colDistance.ReadOnly = true;
            // 
            // colLD
            // 
            this.colLD.HeaderText = "L/D";
            this.colLD.Name = "colLD";
            this.colLD.ReadOnly = true;
            // 
            // printDocument
            // 
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            // 
            // Statistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 462);
            this.Controls.Add(this.dataGridSegments);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.headerStrip);
            this.HideOnClose = true;
            this.Name = "Statistics";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Document;
            this.TabText = "Statistics";
            this.Text = "Statistics";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridSegments)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private CS.HeaderStrip headerStrip;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.DataGridView dataGridSegments;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDir;
        private System.Windows.Forms.DataGridViewTextBoxColumn colStart;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDuration;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAltDelta;
        private System.Windows.Forms.DataGridViewTextBoxColumn colVario;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpeed;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDistance;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLD;
        private System.Drawing.Printing.PrintDocument printDocument;
    }
}
