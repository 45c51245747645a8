/*
 * Main window of a flight-log viewer with a 3D map. InitializeComponent builds the menus, four
 * toolbars, a dock panel and a status strip. Form1_Load then checks the DirectX version, reads the
 * XML settings, creates the docked windows, restores their saved layout, runs the password or
 * evaluation check and starts idle-time rendering of the world view. Playback buttons drive the
 * selected task when no log is open, and LogManager otherwise. Static fields let other classes
 * reach the shared settings and browsers once Load has set them, and closing saves each piece of
 * state separately.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.Diagnostics;
using System.Xml.Serialization;
using Microsoft.Win32;
using ALRITRA.Properties;
using WeifenLuo.WinFormsUI.Docking;
using System.Diagnostics;

namespace ALRITRA
{
	public class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Name of the value under Application.CommonAppDataRegistry that holds the entered
        /// password; VerifyPassword writes it and Form1_Load reads it.
        /// </summary>
        public const string licenseKey = "lv";
        public WorldWind.Splash splashScreen;
        public Window3D window3D;
        public BrowserPC browserPC;
        public BrowserProps browserProps;
        /// <summary>
        /// Static so other classes can reach these windows through Form1; they stay null until
        /// Form1_Load creates them.
        /// </summary>
        public static BrowserTasks browserTasks;
        public static PocketPC pocketPC;
        public static OLC browserOLC;
        /// <summary>
        /// Read from the DirectX diagnostics in Form1_Load; a major version below 9 ends the
        /// program there.
        /// </summary>
        public static int dxVersionMajor;
        public static int dxVersionMinor;
        public static string dxVersionLetter;
        public static PropertyGrid propertyGrid;
        string wpconfigFile;
        string dockconfigFile;
        /// <summary>
        /// Set to true only by VerifyPassword, either on a matching password or after the dialog
        /// returns OK.
        /// </summary>
        public static bool fValidLicense; 
        /// <summary>
        /// Deserialized from Settings_General.xml in Form1_Load, replaced by defaults if that
        /// fails, and written back in Form1_FormClosing.
        /// </summary>
        public static WPSettings wpConfig;
        /// <summary>
        /// Passed to DockPanel.LoadFromXml so the saved layout is rebuilt from the instances
        /// created in Load rather than from new windows.
        /// </summary>
        DeserializeDockContent _deserializeDockContent;

        public LogManager logManager;
        /// <summary>
        /// Last window size seen in the Normal state with a height of at least 30; Form1_Resize
        /// uses it to restore a window squeezed below that height.
        /// </summary>
        public Size FormSize;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertiesWindows;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshAllDrivesToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripPlay;
        private System.Windows.Forms.ToolStripButton toolStripPause;
        private System.Windows.Forms.ToolStripButton toolStripBack;
        private System.Windows.Forms.ToolStripButton toolStripForward;
        private System.Windows.Forms.ToolStripMenuItem mapToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripZoomIn;
        private System.Windows.Forms.ToolStripButton toolStripZoomOut;
        private System.Windows.Forms.ToolStripButton toolbtn2d;
        private System.Windows.Forms.ToolStripButton toolbtn3d;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStrip toolStripFAI;
        private System.Windows.Forms.ToolStripButton toolStripFAIShow;
        private System.Windows.Forms.ToolStripButton toolStripFAIFlip;
        public System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripButton toolStripStatistics;
        private System.Windows.Forms.ToolStripMenuItem resetWToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printStatisticsToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripPrint;
        private System.Windows.Forms.ToolStripDropDownButton btnAnimationSpeed;
        private System.Windows.Forms.ToolStripMenuItem animationSpeed1;
        private System.Windows.Forms.ToolStripMenuItem animationSpeed10;
        private System.Windows.Forms.ToolStripMenuItem animationSpeed20;
        private System.Windows.Forms.ToolStripMenuItem animationSpeed40;
        private System.Windows.Forms.ToolStripMenuItem animationSpeed100;
        private System.Windows.Forms.ToolStripMenuItem animationSpeed200;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tasksToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pocketPCToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem statisticsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem flightsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem window3DToolStripMenuItem1;
        private System.Windows.Forms.ToolStripComboBox btnFiles;
        private System.Windows.Forms.ToolStripButton toolStripRemoveFlight;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox btnColoring;
        /// <summary>
        /// Separate from the local ComponentResourceManager in InitializeComponent;
        /// programPropertiesToolStripMenuItem_Click takes the "Properties3D" icon from it.
        /// </summary>
        private System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));

        /// <summary>
        /// The icon and config folders are resolved against the executable's folder, not the
        /// working directory.
        /// </summary>
        public static readonly string ExePath = Path.GetDirectoryName(Application.ExecutablePath);
        public static readonly string IconsPath = Path.Combine(ExePath, "Data\\Icons");
        public static readonly string ConfigPath = Path.Combine(ExePath, "Config");
        /// <summary>
        /// Whole days since the first-run time stamp stored in the registry; Form1_Load computes it
        /// and VerifyPassword hands it to the password dialog.
        /// </summary>
        public static int EvaluationDaysElepased = 0;
        /// <summary>
        /// Set at the start of Form1_Load and cleared only when Load reaches its last line.
        /// </summary>
        public static bool fInLoad = false;

		public Form1()
		{
			// Every control and event handler is created here, so Load can use any toolbar or menu
			// item.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-built layout: the menu and four toolbars sit in the top panel, and the dock
		/// panel fills the content panel. Location and Size are bound to Settings.Default with
		/// OnPropertyChanged, so moving or resizing the window updates the settings that FormClosed
		/// saves. Each animation-speed item keeps its multiplier as a string in Tag, with "x 10"
		/// checked at the start. btnFiles starts with a single "All" entry at index 0.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printStatisticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.flightsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.window3DToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.pocketPCToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.statisticsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.tasksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.propertiesWindows = new System.Windows.Forms.ToolStripMenuItem();
			this.mapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.refreshAllDrivesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resetWToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
			this.dockPanel.Theme = new DockTheme();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.toolStripZoomIn = new System.Windows.Forms.ToolStripButton();
			this.toolStripZoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolbtn2d = new System.Windows.Forms.ToolStripButton();
			this.toolbtn3d = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripPlay = new System.Windows.Forms.ToolStripButton();
			this.toolStripPause = new System.Windows.Forms.ToolStripButton();
			this.toolStripBack = new System.Windows.Forms.ToolStripButton();
			this.toolStripForward = new System.Windows.Forms.ToolStripButton();
			this.btnAnimationSpeed = new System.Windows.Forms.ToolStripDropDownButton();
			this.animationSpeed1 = new System.Windows.Forms.ToolStripMenuItem();
			this.animationSpeed10 = new System.Windows.Forms.ToolStripMenuItem();
			this.animationSpeed20 = new System.Windows.Forms.ToolStripMenuItem();
			this.animationSpeed40 = new System.Windows.Forms.ToolStripMenuItem();
			this.animationSpeed100 = new System.Windows.Forms.ToolStripMenuItem();
			this.animationSpeed200 = new System.Windows.Forms.ToolStripMenuItem();
			this.btnFiles = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripRemoveFlight = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.btnColoring = new System.Windows.Forms.ToolStripComboBox();
			this.toolStrip3 = new System.Windows.Forms.ToolStrip();
			this.toolStripStatistics = new System.Windows.Forms.ToolStripButton();
			this.toolStripPrint = new System.Windows.Forms.ToolStripButton();
			this.toolStripFAI = new System.Windows.Forms.ToolStrip();
			this.toolStripFAIShow = new System.Windows.Forms.ToolStripButton();
			this.toolStripFAIFlip = new System.Windows.Forms.ToolStripButton();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.menuStrip1.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.toolStrip3.SuspendLayout();
			this.toolStripFAI.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.propertiesWindows,
            this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(837, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.printStatisticsToolStripMenuItem,
            this.exitToolStripMenuItem,
            this.toolStripMenuItem1});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.openToolStripMenuItem.Text = "Open";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// printStatisticsToolStripMenuItem
			// 
			this.printStatisticsToolStripMenuItem.Name = "printStatisticsToolStripMenuItem";
			this.printStatisticsToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.printStatisticsToolStripMenuItem.Text = "Print Statistics";
			this.printStatisticsToolStripMenuItem.Click += new System.EventHandler(this.printStatisticsToolStripMenuItem_Click);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(150, 6);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.flightsToolStripMenuItem,
            this.window3DToolStripMenuItem1,
            this.pocketPCToolStripMenuItem1,
            this.statisticsToolStripMenuItem1,
            this.tasksToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
			this.viewToolStripMenuItem.Text = "View";
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.Image = global::ALRITRA.Properties.Resources.Properties;
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.settingsToolStripMenuItem.Text = "Settings";
			this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsMenuItem_Click);
			// 
			// flightsToolStripMenuItem
			// 
			this.flightsToolStripMenuItem.Image = global::ALRITRA.Properties.Resources.Localizar;
			this.flightsToolStripMenuItem.Name = "flightsToolStripMenuItem";
			this.flightsToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.flightsToolStripMenuItem.Text = "Flights";
			this.flightsToolStripMenuItem.Click += new System.EventHandler(this.pCBrowserToolStripMenuItem_Click);
			// 
			// window3DToolStripMenuItem1
			// 
			this.window3DToolStripMenuItem1.Image = global::ALRITRA.Properties.Resources.World;
			this.window3DToolStripMenuItem1.Name = "window3DToolStripMenuItem1";
			this.window3DToolStripMenuItem1.Size = new System.Drawing.Size(139, 22);
			this.window3DToolStripMenuItem1.Text = "Window 3D";
			this.window3DToolStripMenuItem1.Click += new System.EventHandler(this.window3DToolStripMenuItem_Click);
			// 
			// pocketPCToolStripMenuItem1
			// 
			this.pocketPCToolStripMenuItem1.Image = global::ALRITRA.Properties.Resources.pda;
			this.pocketPCToolStripMenuItem1.Name = "pocketPCToolStripMenuItem1";
			this.pocketPCToolStripMenuItem1.Size = new System.Drawing.Size(139, 22);
			this.pocketPCToolStripMenuItem1.Text = "Pocket PC";
			this.pocketPCToolStripMenuItem1.Click += new System.EventHandler(this.pocketPCToolStripMenuItem_Click);
			// 
			// statisticsToolStripMenuItem1
			// 
			this.statisticsToolStripMenuItem1.Image = global::ALRITRA.Properties.Resources.Statistics;
			this.statisticsToolStripMenuItem1.Name = "statisticsToolStripMenuItem1";
			this.statisticsToolStripMenuItem1.Size = new System.Drawing.Size(139, 22);
			this.statisticsToolStripMenuItem1.Text = "Statistics";
			this.statisticsToolStripMenuItem1.Click += new System.EventHandler(this.toolStripStatistics_Click);
			// 
			// tasksToolStripMenuItem
			// 
			this.tasksToolStripMenuItem.Name = "tasksToolStripMenuItem";
			this.tasksToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
			this.tasksToolStripMenuItem.Text = "Tasks";
			this.tasksToolStripMenuItem.Click += new System.EventHandler(this.tasksMenuItem_Click);
			// 
			// propertiesWindows
			// 
			this.propertiesWindows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mapToolStripMenuItem,
            this.refreshAllDrivesToolStripMenuItem,
            this.resetWToolStripMenuItem});
			this.propertiesWindows.Name = "propertiesWindows";
			this.propertiesWindows.Size = new System.Drawing.Size(44, 20);
			this.propertiesWindows.Text = "Tools";
			// 
			// mapToolStripMenuItem
			// 
			this.mapToolStripMenuItem.Name = "mapToolStripMenuItem";
			this.mapToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.mapToolStripMenuItem.Text = "Map Source";
			// 
			// refreshAllDrivesToolStripMenuItem
			// 
			this.refreshAllDrivesToolStripMenuItem.Image = global::ALRITRA.Properties.Resources.refresh;
			this.refreshAllDrivesToolStripMenuItem.Name = "refreshAllDrivesToolStripMenuItem";
			this.refreshAllDrivesToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.refreshAllDrivesToolStripMenuItem.Text = "Refresh All Drives";
			this.refreshAllDrivesToolStripMenuItem.Click += new System.EventHandler(this.refreshAllDrivesToolStripMenuItem_Click);
			// 
			// resetWToolStripMenuItem
			// 
			this.resetWToolStripMenuItem.Name = "resetWToolStripMenuItem";
			this.resetWToolStripMenuItem.Size = new System.Drawing.Size(170, 22);
			this.resetWToolStripMenuItem.Text = "Arrange Windows";
			this.resetWToolStripMenuItem.Click += new System.EventHandler(this.resetWToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1,
            this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			this.helpToolStripMenuItem.Text = "Help";
			// 
			// helpToolStripMenuItem1
			// 
			this.helpToolStripMenuItem1.Image = global::ALRITRA.Properties.Resources.help;
			this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
			this.helpToolStripMenuItem1.Size = new System.Drawing.Size(114, 22);
			this.helpToolStripMenuItem1.Text = "Help";
			this.helpToolStripMenuItem1.Click += new System.EventHandler(this.helpToolStripMenuItem1_Click);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
			this.aboutToolStripMenuItem.Text = "About";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.ContentPanel.AutoScroll = true;
			this.toolStripContainer1.ContentPanel.Controls.Add(this.dockPanel);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(837, 507);
			this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.Size = new System.Drawing.Size(837, 556);
			this.toolStripContainer1.TabIndex = 1;
			this.toolStripContainer1.Text = "toolStripContainer1";
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip3);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStripFAI);
			// Mono sizes the auto-sized panel as if the menu and the toolbars shared one row.
			this.toolStripContainer1.TopToolStripPanel.MinimumSize = new System.Drawing.Size(0, 49);
			// 
			// dockPanel
			// 
			this.dockPanel.ActiveAutoHideContent = null;
			this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dockPanel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			this.dockPanel.Location = new System.Drawing.Point(0, 0);
			this.dockPanel.Name = "dockPanel";
			this.dockPanel.Size = new System.Drawing.Size(837, 507);
			this.dockPanel.TabIndex = 0;
			// 
			// toolStrip2
			// 
			this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripZoomIn,
            this.toolStripZoomOut,
            this.toolbtn2d,
            this.toolbtn3d});
			this.toolStrip2.Location = new System.Drawing.Point(3, 24);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(104, 25);
			this.toolStrip2.TabIndex = 2;
			// 
			// toolStripZoomIn
			// 
			this.toolStripZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripZoomIn.Image = global::ALRITRA.Properties.Resources.Zoomin_1;
			this.toolStripZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripZoomIn.Name = "toolStripZoomIn";
			this.toolStripZoomIn.Size = new System.Drawing.Size(23, 22);
			this.toolStripZoomIn.Text = "Zoom In";
			this.toolStripZoomIn.Click += new System.EventHandler(this.toolStripZoomIn_Click);
			// 
			// toolStripZoomOut
			// 
			this.toolStripZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripZoomOut.Image = global::ALRITRA.Properties.Resources.Zoomout_1;
			this.toolStripZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripZoomOut.Name = "toolStripZoomOut";
			this.toolStripZoomOut.Size = new System.Drawing.Size(23, 22);
			this.toolStripZoomOut.Text = "Zoom Out";
			this.toolStripZoomOut.Click += new System.EventHandler(this.toolStripZoomOut_Click);
			// 
			// toolbtn2d
			// 
			this.toolbtn2d.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtn2d.Image = ((System.Drawing.Image)(resources.GetObject("toolbtn2d.Image")));
			this.toolbtn2d.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbtn2d.Name = "toolbtn2d";
			this.toolbtn2d.Size = new System.Drawing.Size(23, 22);
			this.toolbtn2d.Text = "Show Map in 2D";
			this.toolbtn2d.Click += new System.EventHandler(this.toolbtn2d_Click);
			// 
			// toolbtn3d
			// 
			this.toolbtn3d.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbtn3d.Image = ((System.Drawing.Image)(resources.GetObject("toolbtn3d.Image")));
			this.toolbtn3d.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbtn3d.Name = "toolbtn3d";
			this.toolbtn3d.Size = new System.Drawing.Size(23, 22);
			this.toolbtn3d.Text = "Show Map in 3D";
			this.toolbtn3d.Click += new System.EventHandler(this.toolbtn3d_Click);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPlay,
            this.toolStripPause,
            this.toolStripBack,
            this.toolStripForward,
            this.btnAnimationSpeed,
            this.btnFiles,
            this.toolStripRemoveFlight,
            this.toolStripSeparator1,
            this.btnColoring});
			this.toolStrip1.Location = new System.Drawing.Point(125, 24);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip1.Size = new System.Drawing.Size(362, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripPlay
			// 
			this.toolStripPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripPlay.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPlay.Image")));
			this.toolStripPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripPlay.Name = "toolStripPlay";
			this.toolStripPlay.Size = new System.Drawing.Size(23, 22);
			this.toolStripPlay.Text = "Play";
			this.toolStripPlay.Click += new System.EventHandler(this.toolStripPlay_Click);
			// 
			// toolStripPause
			// 
			this.toolStripPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripPause.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPause.Image")));
			this.toolStripPause.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripPause.Name = "toolStripPause";
			this.toolStripPause.Size = new System.Drawing.Size(23, 22);
			this.toolStripPause.Text = "Pause";
			this.toolStripPause.ToolTipText = "Pause";
			this.toolStripPause.Click += new System.EventHandler(this.toolStripPause_Click);
			// 
			// toolStripBack
			// 
			this.toolStripBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBack.Image = ((System.Drawing.Image)(resources.GetObject("toolStripBack.Image")));
			this.toolStripBack.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripBack.Name = "toolStripBack";
			this.toolStripBack.Size = new System.Drawing.Size(23, 22);
			this.toolStripBack.Text = "Move Back";
			this.toolStripBack.ToolTipText = "Back";
			this.toolStripBack.Click += new System.EventHandler(this.toolStripBack_Click);
			// 
			// toolStripForward
			// 
			this.toolStripForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripForward.Image = ((System.Drawing.Image)(resources.GetObject("toolStripForward.Image")));
			this.toolStripForward.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripForward.Name = "toolStripForward";
			this.toolStripForward.Size = new System.Drawing.Size(23, 22);
			this.toolStripForward.Text = "Move Forward";
			this.toolStripForward.ToolTipText = "Forward";
			this.toolStripForward.Click += new System.EventHandler(this.toolStripForward_Click);
			// 
			// btnAnimationSpeed
			// 
			this.btnAnimationSpeed.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAnimationSpeed.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.animationSpeed1,
            this.animationSpeed10,
            this.animationSpeed20,
            this.animationSpeed40,
            this.animationSpeed100,
            this.animationSpeed200});
			this.btnAnimationSpeed.Image = global::ALRITRA.Properties.Resources.Clock;
			this.btnAnimationSpeed.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAnimationSpeed.Name = "btnAnimationSpeed";
			this.btnAnimationSpeed.Size = new System.Drawing.Size(29, 22);
			this.btnAnimationSpeed.Text = "Animation Speed";
			this.btnAnimationSpeed.ToolTipText = "Animation Speed";
			this.btnAnimationSpeed.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.btnAnimationSpeed_DropDownItemClicked);
			// 
			// animationSpeed1
			// 
			this.animationSpeed1.CheckOnClick = true;
			this.animationSpeed1.Name = "animationSpeed1";
			this.animationSpeed1.Size = new System.Drawing.Size(112, 22);
			this.animationSpeed1.Tag = "1";
			this.animationSpeed1.Text = "x 1";
			// 
			// animationSpeed10
			// 
			this.animationSpeed10.Checked = true;
			this.animationSpeed10.CheckOnClick = true;
			this.animationSpeed10.CheckState = System.Windows.Forms.CheckState.Checked;
			this.animationSpeed10.Name = "animationSpeed10";
			this.animationSpeed10.Size = new System.Drawing.Size(112, 22);
			this.animationSpeed10.Tag = "10";
			this.animationSpeed10.Text = "x 10";
			// 
			// animationSpeed20
			// 
			this.animationSpeed20.CheckOnClick = true;
			this.animationSpeed20.Name = "animationSpeed20";
			this.animationSpeed20.Size = new System.Drawing.Size(112, 22);
			this.animationSpeed20.Tag = "20";
			this.animationSpeed20.Text = "x 20";
			// 
			// animationSpeed40
			// 
			this.animationSpeed40.CheckOnClick = true;
			this.animationSpeed40.Name = "animationSpeed40";
			this.animationSpeed40.Size = new System.Drawing.Size(112, 22);
			this.animationSpeed40.Tag = "40";
			this.animationSpeed40.Text = "x 40";
			// 
			// animationSpeed100
			// 
			this.animationSpeed100.CheckOnClick = true;
			this.animationSpeed100.Name = "animationSpeed100";
			this.animationSpeed100.Size = new System.Drawing.Size(112, 22);
			this.animationSpeed100.Tag = "100";
			this.animationSpeed100.Text = "x 100";
			// 
			// animationSpeed200
			// 
			this.animationSpeed200.CheckOnClick = true;
			this.animationSpeed200.Name = "animationSpeed200";
			this.animationSpeed200.Size = new System.Drawing.Size(112, 22);
			this.animationSpeed200.Tag = "200";
			this.animationSpeed200.Text = "x 200";
			// 
			// btnFiles
			// 
			this.btnFiles.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.btnFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.btnFiles.Items.AddRange(new object[] {
            "All"});
			this.btnFiles.Name = "btnFiles";
			this.btnFiles.Size = new System.Drawing.Size(121, 25);
			this.btnFiles.ToolTipText = "Active IGC logs";
			this.btnFiles.SelectedIndexChanged += new System.EventHandler(this.btnFiles_SelectedIndexChanged);
			// 
			// toolStripRemoveFlight
			// 
			this.toolStripRemoveFlight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripRemoveFlight.Image = global::ALRITRA.Properties.Resources.DeleteHS;
			this.toolStripRemoveFlight.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripRemoveFlight.Name = "toolStripRemoveFlight";
			this.toolStripRemoveFlight.Size = new System.Drawing.Size(23, 22);
			this.toolStripRemoveFlight.Text = "Remove Flight";
			this.toolStripRemoveFlight.Click += new System.EventHandler(this.toolStripRemoveFlight_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// btnColoring
			// 
			this.btnColoring.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.btnColoring.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.btnColoring.Name = "btnColoring";
			this.btnColoring.Size = new System.Drawing.Size(75, 25);
			this.btnColoring.ToolTipText = "Trace Coloring";
			this.btnColoring.SelectedIndexChanged += new System.EventHandler(this.btnColoring_SelectedIndexChanged);
			// 
			// toolStrip3
			// 
			this.toolStrip3.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatistics,
            this.toolStripPrint});
			this.toolStrip3.Location = new System.Drawing.Point(501, 24);
			this.toolStrip3.Name = "toolStrip3";
			this.toolStrip3.Size = new System.Drawing.Size(58, 25);
			this.toolStrip3.TabIndex = 4;
			// 
			// toolStripStatistics
			// 
			this.toolStripStatistics.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripStatistics.Image = global::ALRITRA.Properties.Resources.Statistics;
			this.toolStripStatistics.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripStatistics.Name = "toolStripStatistics";
			this.toolStripStatistics.Size = new System.Drawing.Size(23, 22);
			this.toolStripStatistics.Text = "Statistics";
			this.toolStripStatistics.Click += new System.EventHandler(this.toolStripStatistics_Click);
			// 
			// toolStripPrint
			// 
			this.toolStripPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripPrint.Image = global::ALRITRA.Properties.Resources.printer;
			this.toolStripPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripPrint.Name = "toolStripPrint";
			this.toolStripPrint.Size = new System.Drawing.Size(23, 22);
			this.toolStripPrint.Text = "Print";
			this.toolStripPrint.Click += new System.EventHandler(this.toolStripPrint_Click);
			// 
			// toolStripFAI
			// 
			this.toolStripFAI.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStripFAI.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripFAIShow,
            this.toolStripFAIFlip});
			this.toolStripFAI.Location = new System.Drawing.Point(573, 24);
			this.toolStripFAI.Name = "toolStripFAI";
			this.toolStripFAI.Size = new System.Drawing.Size(89, 25);
			this.toolStripFAI.TabIndex = 3;
			// 
			// toolStripFAIShow
			// 
			this.toolStripFAIShow.Checked = true;
			this.toolStripFAIShow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripFAIShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripFAIShow.Image = ((System.Drawing.Image)(resources.GetObject("toolStripFAIShow.Image")));
			this.toolStripFAIShow.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripFAIShow.Name = "toolStripFAIShow";
			this.toolStripFAIShow.Size = new System.Drawing.Size(23, 22);
			this.toolStripFAIShow.Text = "Show FAI Area";
			this.toolStripFAIShow.Click += new System.EventHandler(this.toolStripFAIShow_Click);
			// 
			// toolStripFAIFlip
			// 
			this.toolStripFAIFlip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripFAIFlip.Image = ((System.Drawing.Image)(resources.GetObject("toolStripFAIFlip.Image")));
			this.toolStripFAIFlip.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripFAIFlip.Name = "toolStripFAIFlip";
			this.toolStripFAIFlip.Size = new System.Drawing.Size(23, 22);
			this.toolStripFAIFlip.Text = "Flip FAI Area";
			this.toolStripFAIFlip.Click += new System.EventHandler(this.toolStripFAIFlip_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar});
			this.statusStrip1.Location = new System.Drawing.Point(0, 556);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(837, 22);
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
			// 
			// toolStripProgressBar
			// 
			this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripProgressBar.Name = "toolStripProgressBar";
			this.toolStripProgressBar.Size = new System.Drawing.Size(100, 16);
			this.toolStripProgressBar.Visible = false;
			// 
			// Form1
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(837, 578);
			this.Controls.Add(this.toolStripContainer1);
			this.Controls.Add(this.statusStrip1);
			this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::ALRITRA.Properties.Settings.Default, "ScreenLocation", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.DataBindings.Add(new System.Windows.Forms.Binding("Size", global::ALRITRA.Properties.Settings.Default, "Size", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = global::ALRITRA.Properties.Settings.Default.ScreenLocation;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.Text = "WinPilot 3D";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.Form1_DragOver);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
			this.Activated += new System.EventHandler(this.Form1_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Form1_HelpRequested);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.toolStrip3.ResumeLayout(false);
			this.toolStrip3.PerformLayout();
			this.toolStripFAI.ResumeLayout(false);
			this.toolStripFAI.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Startup sequence, run once. It shows a splash screen, creates the windows and the
		/// LogManager, restores the layout and runs the license check, then shows the 3D window and
		/// hooks rendering to Application.Idle. An early return skips everything after the try
		/// block, but the splash screen is still disposed.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			fInLoad = true;
            // Program.TSpan is overwritten at each checkpoint with the time elapsed since
            // Program.DTStart, so it ends up holding the last checkpoint reached.
            Program.TSpan = DateTime.Now - Program.DTStart;
			try
			{
				splashScreen = new WorldWind.Splash();

				splashScreen.Owner = this;
				splashScreen.Show();
				splashScreen.SetText("Initializing...");
				// The DirectX version is read from the DxDiag "DxDiag_SystemInfo" container; the
				// casts expect integer major and minor fields and a string letter.
				Container dxContainer = new Container(false);
				ContainerData diagSystemInfo = dxContainer.GetContainer("DxDiag_SystemInfo");
				Container contDiagSystemInfo = diagSystemInfo.Container;
				PropertyData dxMajor = contDiagSystemInfo.GetProperty("dwDirectXVersionMajor");
				dxVersionMajor = (int)dxMajor.Data;
				PropertyData dxMinor = contDiagSystemInfo.GetProperty("dwDirectXVersionMinor");
				dxVersionMinor = (int)dxMinor.Data;
				PropertyData dxLetter = contDiagSystemInfo.GetProperty("szDirectXVersionLetter");
				dxVersionLetter = (string)dxLetter.Data;
				splashScreen.SetText(String.Format("Initializing...DirectX version {0}.{1}{2}", dxVersionMajor, dxVersionMinor, dxVersionLetter));
				// Too old a DirectX: show a message, start a browser process, ask the application
				// to exit, and leave Load; the finally block still disposes the splash.
				if (dxVersionMajor < 9)
				{
					MessageBox.Show("Get DirectX version 9 from www.misrosoft.com/directx", "Old Version of DirectX",MessageBoxButtons.OK, MessageBoxIcon.Error);
					Process.Start("IExplore.exe", "http://www.microsoft.com/directx");
					Application.Exit();
					return; 
				}
				// Stays disabled until btnFiles_SelectedIndexChanged selects an entry past index
				// 0.
				toolStripRemoveFlight.Enabled = false;
				wpconfigFile = Path.Combine(ConfigPath,"Settings_General.xml");
				XmlSerializer serializer = new XmlSerializer(typeof(WPSettings));
				// Printing starts disabled; only a later EnablePrint(true) turns it on.
				EnablePrint(false);
				// A missing, locked or malformed settings file, or any other failure here, falls
				// back to a default WPSettings instead of stopping startup.
				try
				{
					using (FileStream fs = new FileStream(wpconfigFile, FileMode.Open))
						wpConfig = (WPSettings)serializer.Deserialize(fs);
				}
				catch ( Exception )
				{
					wpConfig = new WPSettings();
				}
                Program.TSpan = DateTime.Now - Program.DTStart;
				// window3D must exist first because BrowserPC and BrowserProps take it in their
				// constructors.
				window3D = new Window3D(this, propertiesWindows);
				browserPC = new BrowserPC(window3D,this);
				browserProps = new BrowserProps(window3D);
				browserTasks = new BrowserTasks(this);
				browserOLC = new OLC();
				pocketPC = new PocketPC();
                Program.TSpan = DateTime.Now - Program.DTStart;
				// The aircraft model is required; if it is missing, the error is shown on the
				// splash, and the loop polls every 50 ms until the splash reports IsDone before
				// exiting.
				String fileName = Path.Combine(ExePath,@"Model\airplane2.x");
				dockconfigFile = Path.Combine(ConfigPath,"DockPanelVFR.config");
				// The FAI and statistics toolbars and the Statistics view item are hidden at
				// startup, although their handlers stay wired.
				toolStripFAI.Visible = false;
				toolStrip3.Visible = false;
				toolStripPlay.Text = "Fly through the Selected Route";
				viewToolStripMenuItem.DropDownItems.Remove(statisticsToolStripMenuItem1);
				if (File.Exists(fileName) == false)
				{
					splashScreen.SetError( String.Format(CultureInfo.CurrentCulture, "Aircraft model file '{0}' not Found, reinstall WInPilot 3D", fileName));
					while (!splashScreen.IsDone)
					{
						System.Threading.Thread.Sleep(50);
					}
					Application.Exit();
					return;
				}
                // LogManager receives the coloring and file combos, the flight grid, the world
                // window and the dock panel, so later toolbar and combo events act through it.
                logManager = new LogManager(
                    btnColoring, btnFiles, window3D.flightGridView, window3D.worldWindow, dockPanel, fileName);
                // Only if a saved layout exists; any load failure is swallowed and leaves the dock
                // panel as it is.
                _deserializeDockContent = new DeserializeDockContent(GetContentFromPersistString);
				// Load the custom configuration.
				try
				{
					if (File.Exists(dockconfigFile))
					{
						dockPanel.LoadFromXml(dockconfigFile, _deserializeDockContent);
					}
				}
				catch (Exception)
				{
				}


				// A stored value means a password was entered before; it is parsed as UInt32 and
				// checked again, and a failed check returns from Load after VerifyPassword has
				// asked the application to exit.
				uint existingPassword = 0;
				Object regObj = Application.CommonAppDataRegistry.GetValue(Form1.licenseKey);
				if (regObj != null)
				{
					existingPassword = UInt32.Parse((String)regObj);
					if ( existingPassword != 0)
					{
						if (!VerifyPassword(existingPassword, true))
						{
							return;
						}
					}
				}
				else
				{
					// No stored password: evaluation mode. A key under HKLM SOFTWARE records the
					// first-run time in ticks as a QWord named "info".
					String rootName = @"SOFTWARE";
					rootName = rootName + @"\" + "C07SSV";
					RegistryKey key = Registry.LocalMachine.OpenSubKey(rootName);
					// First run: create the key, stamp the current time, and set the initial world
					// settings.
					if (key == null)
					{
						key = Registry.LocalMachine.CreateSubKey(rootName);
						key.SetValue("info", DateTime.Now.Ticks, RegistryValueKind.QWord);
						WorldWind.World.Settings.VerticalExaggeration = 3.0f;
						WorldWind.World.Settings.ShowPosition = false;
					}
					else
					{
						// Elapsed days are truncated, e.g. a stamp 29 days and 23 hours old gives
						// diff.Days = 29 and no prompt, while 30 days or more opens the password
						// dialog, and a wrong password exits.
						DateTime dtStart = new DateTime((long)key.GetValue("info"));
						DateTime dtEnd = DateTime.Now;
						TimeSpan diff = dtEnd.Subtract(dtStart);
						EvaluationDaysElepased = diff.Days;
						key.Close();
						if (EvaluationDaysElepased >= 30)
						{
							VerifyPassword(0, true);
						}
					}
					// In evaluation mode camera inertia and momentum are turned off, and Help
					// gains a "Get License Now" item that calls I_Click.
					wpConfig.Misc.CameraHasInertia = false;
					wpConfig.Misc.CameraHasMomentum = false;
                    ToolStripMenuItem miGetKey = new ToolStripMenuItem("Get License Now"); 
                    miGetKey.Click += I_Click; 
                    miGetKey.Tag = this;
                    this.helpToolStripMenuItem.DropDownItems.Add(miGetKey);
				}
			}
			finally
			{
				// Runs on every path, including early returns and exceptions thrown out of Load.
				if(splashScreen != null)
					splashScreen.Dispose();
			}
            Program.TSpan = DateTime.Now - Program.DTStart;

			// Reached only when the try block completes without returning.
			window3D.Show(dockPanel);

            Program.TSpan = DateTime.Now - Program.DTStart;

            // Set initial position from program settings
            window3D.worldWindow.GotoLatLonAltitude(
                Settings.Default.StartLatitude,
                Settings.Default.StartLongitude,
                5e6);

			// Adds the recent-flight entries to the File menu.
			wpConfig.MergeMenuRecentFlights(fileToolStripMenuItem, window3D);
            btnColoring.SelectedItem = "One Color";
            // Index 0 is "One Color"; setting SelectedIndex raises
            // btnColoring_SelectedIndexChanged, which needs logManager to exist already.
            btnColoring.Items.AddRange(new object[] { 
                "One Color", "Altitude", "Vario", "Speed", "Segments", "Engine Noise", "Time"});
            btnColoring.SelectedIndex = 0;
            // LogManager keeps its own copy of the coloring index.
            logManager.selectedColoringIx = btnColoring.SelectedIndex; 
			// The OLC property grid edits wpConfig.OLCDeclaration directly, so changes are saved
			// with wpConfig on closing.
			browserOLC.pgOLC.SelectedObject = wpConfig.OLCDeclaration;
			// This runs on every start, after the first-run branch, so the exaggeration always
			// starts at 3.
			WorldWind.World.Settings.VerticalExaggeration = 3.0f;
			// This puts updating the worldWindow into the message pump.
			Application.Idle += new System.EventHandler(window3D.worldWindow.OnApplicationIdle);
			// Under Mono the map buttons keep stale places under the grip and Zoom In until the
			// strip is laid out again.
			toolStrip2.PerformLayout();
			// Cleared only on this path; an early return leaves fInLoad set.
			fInLoad = false;
		}

        /// <summary>
        /// Handler for "Get License Now": shows the password dialog without exiting on a wrong
        /// password, and ignores the result.
        /// </summary>
        public void I_Click(Object sender, EventArgs e)
        {
        	VerifyPassword(0, false);
			return;
        }

        /// <summary>
        /// Compares the argument with Password.GenerateValidPassword(). A 0 or a mismatch opens the
        /// dialog, and OK stores the dialog's password in the registry and returns true. Any other
        /// result shows an error, asks the application to exit if fCloseOnWrongPassword is set, and
        /// returns false; the caller still gets false because Application.Exit does not end the
        /// call. A match returns true without any dialog.
        /// </summary>
        public bool VerifyPassword(uint password, bool fCloseOnWrongPassword)
        {
            Password pDlg = new Password();
            uint correctPassword = pDlg.GenerateValidPassword();
            if (password == 0 || correctPassword != password)
            {
                pDlg.EvaluationDaysElepased = Form1.EvaluationDaysElepased;
                DialogResult dlgResult = pDlg.ShowDialog();
                if (dlgResult == DialogResult.OK)
                {
                    MessageBox.Show("Password OK!");
                    Application.CommonAppDataRegistry.SetValue(Form1.licenseKey, pDlg.password);
                    Form1.fValidLicense = true;
                    return true;
                }
                MessageBox.Show("We are sorry, but the password appears to be incorrect. Please check your order receipt, and enter password again.");
                if (fCloseOnWrongPassword)
                {
                    Application.Exit();
                }
                return false;
            }
            else
            {
                Form1.fValidLicense = true;
                return true;
            }
        }

		#region Status


		/// <summary>
		/// Lets worker threads update the status label.
		/// </summary>
		private delegate void updateStatusBarDelegate(String statusMsg);
		/// <summary>
		/// Off the UI thread, it posts itself with BeginInvoke and returns at once; the label
		/// changes later when the UI thread runs the posted call.
		/// </summary>
		public void Status(String statusMsg)
		{
			if (this.InvokeRequired)
			{
				updateStatusBarDelegate statusUpdater = new updateStatusBarDelegate(Status);
                this.BeginInvoke(statusUpdater, new Object[1] { statusMsg });
			}
			else
			{
				toolStripStatusLabel1.Text = statusMsg;
			}
		}
		#endregion

		/// <summary>
		/// window3D is null until Load creates it. Otherwise focus goes to the world window so
		/// keyboard input reaches the 3D view after activation.
		/// </summary>
		private void Form1_Activated(object sender, System.EventArgs e)
		{
			if (window3D != null)
			{
                window3D.worldWindow.BringToFront();
                window3D.worldWindow.Focus();
                window3D.worldWindow.Select();
			}
		}
		private void Form1_ResizeBegin(object sender, System.EventArgs e)
		{
			window3D.worldWindow.IsRenderDisabled = true;
		}
		private void Form1_ResizeEnd(object sender, System.EventArgs e)
		{
			window3D.worldWindow.IsRenderDisabled = false;
		}

		/// <summary>
		/// Settings.Default includes the bound ScreenLocation and Size, so the window placement is
		/// saved here along with the world settings.
		/// </summary>
		private void Form1_FormClosed(object sender, FormClosedEventArgs e)
		{
			Properties.Settings.Default.Save();
			WorldWind.World.Settings.Save();
        }

		private void propertiesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Close() ends the program and raises FormClosing, which saves the layout, and FormClosed,
		/// which saves the settings.
		/// </summary>
		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Closing the main form ends the program; unlike Application.Exit under Mono, it also
			// raises FormClosed, which saves the settings.
			Close();
		}

		#region Device connectivity

		/// <summary>
		/// Enables the PPC button on the tasks browser while a device is connected.
		/// </summary>
		public void OnDeviceConnected()
		{
			browserTasks.buttonPPC.Enabled = true;
		}

		public void OnDeviceDiscnnected()
		{
			browserTasks.buttonPPC.Enabled = false;
		}

		#endregion

		/// <summary>
		/// Copies the camera position into the start settings; Load reads back StartLatitude and
		/// StartLongitude but flies to a fixed altitude of 5e6.
		/// </summary>
		public void SaveSettings()
        {
            if (window3D != null && window3D.worldWindow.DrawArgs.WorldCamera != null)
            {
                Settings.Default.StartLatitude =
                    (float)window3D.worldWindow.DrawArgs.WorldCamera.Latitude.Degrees;
                Settings.Default.StartLongitude =
                    (float)window3D.worldWindow.DrawArgs.WorldCamera.Longitude.Degrees;
                Settings.Default.StartAltitude =
                    window3D.worldWindow.DrawArgs.WorldCamera.TargetAltitude;
            }
			// browserPC is null until Load creates it.
			if (browserPC != null)
			{
                browserPC.SaveSettings();
			}
		}

		private void dWindowPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Opens a property browser bound directly to WorldWind.World.Settings, so edits change
			// the world settings in place.
			WorldWind.PropertyBrowserForm window = new WorldWind.PropertyBrowserForm(WorldWind.World.Settings, "3D Window Properties");
			window.Show();

		}

		private void programPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			WorldWind.PropertyBrowserForm window = new WorldWind.PropertyBrowserForm(Settings.Default, "Props");
			window.Icon = (Icon)resources.GetObject("Properties3D");
			window.Show();
		}

		private void headerStripLarge_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
		}
		/// <summary>
		/// Called by LoadFromXml for each saved pane. It matches the full type name and returns the
		/// instance made in Load, so the restored layout reuses existing windows. OLC and any
		/// unknown name return null, so no content is supplied for them.
		/// </summary>
		private DockContent GetContentFromPersistString(string persistString)
		{
			if (persistString == typeof(Window3D).ToString())
				return window3D;
			if (persistString == typeof(BrowserPC).ToString())
				return browserPC;
			if (persistString == typeof(BrowserProps).ToString())
				return browserProps;
			if (persistString == typeof(BrowserTasks).ToString())
				return browserTasks;
			if (persistString == typeof(PocketPC).ToString())
				return pocketPC;
			if (persistString == typeof(OLC).ToString())
				return null;

			return null;
		}

		/// <summary>
		/// Each save step is tried on its own, so a step that fails skips none of the later saves.
		/// </summary>
		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// First launch may not have config set to save
			try { if (logManager != null) logManager.OnFormClosing(); } catch (Exception ) { }
			// Writes the layout file that Form1_Load restores at the next start.
			try { dockPanel.SaveAsXml(dockconfigFile); } catch (Exception ) { }
			try { wpConfig.Serialize(wpconfigFile); } catch (Exception ) { }
			try { browserTasks.SaveTasks(); } catch (Exception ) { }
			try { browserPC.OnExit(); } catch (Exception ) { }
			// Runs last.
			try { AvDb.Closing(); } catch (Exception ) { }
		}

		private void pCBrowserToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Each show call docks the existing instance in the given state, moving it if it is
			// already shown.
			browserPC.Show(dockPanel, DockState.DockLeftAutoHide);
		}

		private void window3DToolStripMenuItem_Click(object sender, EventArgs e)
		{
			window3D.Show(dockPanel,DockState.Document);
		}

		private void refreshAllDrivesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			browserPC.RefreshAllDrives();
		}

        /// <summary>
        /// Shows the file chooser for IGC logs; the file goes to LogManager for display and to the
        /// PC browser, and cancelling does nothing.
        /// </summary>
        public void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Filter = "IGC files (*.igc)|*.igc";
            fileDlg.FilterIndex = 1;
            fileDlg.RestoreDirectory = true;
            if (fileDlg.ShowDialog() == DialogResult.OK)
            {
                logManager.OpenLogFile(fileDlg.FileName);
                browserPC.AddFileFromUI(fileDlg.FileName);
            }
        }

		/// <summary>
		/// Zoom steps are ±0.5; the camera decides what one step means.
		/// </summary>
		private void toolStripZoomIn_Click(object sender, EventArgs e)
		{
			window3D.worldWindow.DrawArgs.WorldCamera.Zoom(+0.5f);
		}

		private void toolStripZoomOut_Click(object sender, EventArgs e)
		{
			window3D.worldWindow.DrawArgs.WorldCamera.Zoom(-0.5f);
		}

		/// <summary>
		/// Tasks take over only when no log is open, a task is selected and it has at least two
		/// waypoints. For example, with no log open and a selected task of 3 waypoints, the task
		/// plays. In every other case, including no logs and no usable task, LogManager.Play is
		/// called.
		/// </summary>
		private void toolStripPlay_Click(object sender, EventArgs e)
		{
			if ( (logManager.openLogs.Count == 0) && (browserTasks.tasks != null ) )
			{
				CTask t = browserTasks.tasks.GetSelectedTask();
				if (t != null)
				{
					if (t.waypoints.Count > 1)
					{
						t.Play();
						return;
					}
				}
			}
            logManager.Play();
		}

		/// <summary>
		/// Unlike Play, there is no fallback here: with no log open, only a task with two or more
		/// waypoints can be paused, and LogManager is not called.
		/// </summary>
		private void toolStripPause_Click(object sender, EventArgs e)
		{
			if (logManager.openLogs.Count == 0)
			{
				if (browserTasks.tasks != null)
				{
					CTask t = browserTasks.tasks.GetSelectedTask();
					if (t != null)
					{
						if (t.waypoints.Count > 1)
						{
							t.Pause();
						}
					}
				}
			}
			else
			{
                logManager.Pause();
			}

		}

		private void toolStripStop_Click(object sender, EventArgs e)
		{
			logManager.PlaybackStop();
		}
		/// <summary>
		/// Same routing as Pause: the selected task steps back only when no log is open.
		/// </summary>
		private void toolStripBack_Click(object sender, EventArgs e)
		{
			if (logManager.openLogs.Count == 0)
			{
				if (browserTasks.tasks != null)
				{
					CTask t = browserTasks.tasks.GetSelectedTask();
					if (t != null)
					{
						if (t.waypoints.Count > 1)
						{
							t.Backward();
						}
					}
				}
			}
			else
			{
                logManager.PlaybackBack();
			}
		}

		/// <summary>
		/// Same routing as Pause: the selected task steps forward only when no log is open.
		/// </summary>
		private void toolStripForward_Click(object sender, EventArgs e)
		{
			if (logManager.openLogs.Count == 0)
			{
				if (browserTasks.tasks != null)
				{
					CTask t = browserTasks.tasks.GetSelectedTask();
					if (t != null)
					{
						if (t.waypoints.Count > 1)
						{
							t.Forward();
						}
					}
				}
			}
			else
			{
                logManager.PlaybackForward();
			}
		}
		/// <summary>
		/// Sets the fifth camera argument to 0 and the vertical exaggeration to 0, flattening the
		/// view.
		/// </summary>
		private void toolbtn2d_Click(object sender, EventArgs e)
		{
			window3D.worldWindow.DrawArgs.WorldCamera.SetPosition(Double.NaN, Double.NaN, 0.0, double.NaN, 0.0, 0.0);
			window3D.OnVerticalExagerationChange(0.0f);
		}

		/// <summary>
		/// Sets the fifth camera argument to 45 and the stored exaggeration back to 3, without
		/// calling OnVerticalExagerationChange.
		/// </summary>
		private void toolbtn3d_Click(object sender, EventArgs e)
		{
			wpConfig.Misc.VerticalExaggeration = 3.0f; 
			window3D.worldWindow.DrawArgs.WorldCamera.SetPosition(Double.NaN, Double.NaN, 0.0, double.NaN, 45.0, 0.0);
		}

		/// <summary>
		/// Every dropped file ending in .igc, in any letter case, is opened and added to the PC
		/// browser; other files are ignored.
		/// </summary>
		internal void Form1_DragDrop(object sender, DragEventArgs e)
		{
			foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
			{
				if (Path.GetExtension(file).ToLower() == ".igc")
				{
					logManager.OpenLogFile(file);
					browserPC.AddFileFromUI(file);
				}
			}
		}

		/// <summary>
		/// Accepts only file drops; for other data Effect keeps its default, so no drop is offered.
		/// </summary>
		private void Form1_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop) == true)
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		private void tasksMenuItem_Click(object sender, EventArgs e)
		{
			browserTasks.Show(dockPanel, DockState.DockRightAutoHide);    
		}

        public void ShowOLC()
		{
			browserOLC.Show(dockPanel, DockState.DockRight);    
		}
        

        private void toolStripFAIFlip_Click(object sender, EventArgs e)
		{
			browserTasks.FlipFAI();    
		}

		/// <summary>
		/// The button has no CheckOnClick, so the check mark is toggled here, starting from
		/// checked, and its new state is sent to the tasks browser.
		/// </summary>
		private void toolStripFAIShow_Click(object sender, EventArgs e)
		{
            ToolStripButton btn = (ToolStripButton)sender;
            btn.Checked = !btn.Checked;
			browserTasks.FAIOn(btn.Checked);    
		}

		private void pocketPCToolStripMenuItem_Click(object sender, EventArgs e)
		{
			pocketPC.Show(dockPanel, DockState.DockLeftAutoHide);
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			About dlg = new About();
			dlg.ShowDialog();
		}

        private void resetTasksAssignedToIGCFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            browserPC.ResetTasks();
        }
        private void toolStripStatistics_Click(object sender, EventArgs e)
        {
            logManager.OnBtnClickStatisctics();
        }

		/// <summary>
		/// Re-docks the five main windows in their default states; the OLC window is not included.
		/// </summary>
		private void resetWToolStripMenuItem_Click(object sender, EventArgs e)
		{
			window3D.Show(dockPanel,DockState.Document);
			browserPC.Show(dockPanel,DockState.DockLeftAutoHide);
			browserProps.Show(dockPanel,DockState.DockLeft);
			browserTasks.Show(dockPanel,DockState.DockRightAutoHide);
			pocketPC.Show(dockPanel,DockState.DockLeftAutoHide);
		}

		/// <summary>
		/// The menu item and the print button call the same LogManager method.
		/// </summary>
		private void printStatisticsToolStripMenuItem_Click(object sender, EventArgs e)
		{
            logManager.OnBtnClickPrintStats();
		}

		private void toolStripPrint_Click(object sender, EventArgs e)
		{
			logManager.OnBtnClickPrintStats();
		}

		internal void EnablePrint(bool fEnable)
		{
			toolStripPrint.Enabled = fEnable;
		}

        /// <summary>
        /// Only in the Normal state: a height below 30 is undone by restoring the last size, or 640
        /// x 480 if none has been recorded yet. Any taller size is remembered as the size to
        /// restore.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            var f1 = (Form1)sender;
            if (f1.WindowState == FormWindowState.Normal)
            {
                if (f1.Size.Height < 30)
                {
                    if (FormSize.Width == 0)
                        FormSize.Width = 640;
                    if (FormSize.Height == 0)
                        FormSize.Height = 480;
                    f1.SuspendLayout();
                    f1.Width = FormSize.Width;
                    f1.Height = FormSize.Height;
                    f1.ResumeLayout();
                }
                else
                {
                    FormSize = f1.Size;
                }
            }

        }

        private void Form1_HelpRequested(Object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the keyboard page of the help file, and Handled stops the event from going
            // further.
            Help.ShowHelp(this, Program.HelpFile, @"Getting Started\Keyboard.htm");
            hlpevent.Handled = true; 
        }

        private void helpToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, Program.HelpFile, @"Getting Started\Keyboard.htm");
        }

        private void btnAnimationSpeed_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Tag holds the multiplier as a string, e.g. "40" sets Log.AnimationSpeed to 40.
            Log.AnimationSpeed = int.Parse((string)e.ClickedItem.Tag);
            // CheckOnClick toggles only the clicked item, so the others are cleared here to keep a
            // single check mark; the cast holds because every drop-down entry is a
            // ToolStripMenuItem.
            foreach (ToolStripMenuItem item in btnAnimationSpeed.DropDownItems)
            {
                if (e.ClickedItem != item)
                {
                    item.Checked = false;
                }
            }

        }

		private void settingsMenuItem_Click(object sender, EventArgs e)
		{
			browserProps.Show(dockPanel, DockState.DockLeftAutoHide);
		}

        /// <summary>
        /// Sizes the flight table under the 3D view so all rows fit. For example, 5 rows of 22 px
        /// need 28 + 110 = 138 px, so a 600 px window gets a splitter distance of 462, never less
        /// than Panel1MinSize. With no rows, or a window 26 px tall or less, the table panel is
        /// collapsed.
        /// </summary>
        internal void AdjustWindow3DSplitter()
        {
            if ( (window3D != null) )
            {
                if (window3D.flightGridView.Rows.Count > 0 && window3D.Height > (25 + 1))
                {
                    // 3D Window subpanel
                    window3D.splitContainer1.Panel2Collapsed = false;

                    // flight table -> show all rows
                    var flightTableHeightPx = 28 + window3D.flightGridView.Rows.Count * window3D.flightGridView.Rows[0].Height;
                    window3D.splitContainer1.SplitterDistance = Math.Max(window3D.splitContainer1.Panel1MinSize, window3D.Height - flightTableHeightPx);
                }
                else
                {
                    // hide panel
                    window3D.splitContainer1.Panel2Collapsed = true;
                }
            }
        }
        private void toolStripRemoveFlight_Click(object sender, EventArgs e)
        {
            // Removing the flight is left to LogManager.
            logManager.CloseLogFile();
        }
        // Combo changed: flights
        private void btnFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            logManager.OnSelectedItemChanged();
            // Index 0 is "All", so removal is enabled only while one particular log is selected.
            toolStripRemoveFlight.Enabled = (btnFiles.SelectedIndex > 0);
        }
        // Combo changed: colorings
        private void btnColoring_SelectedIndexChanged(object sender, EventArgs e)
        {
            logManager.OnSelectedIndexChangedColoring();
        }

        internal bool OnWindow3DMouseDown()
        {
            // Passes the result of LogManager.OnMouseDown back to the 3D window.
            return logManager.OnMouseDown();
        }

    }
}
