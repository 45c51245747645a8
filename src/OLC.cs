/*
 * Docked window that turns a loaded flight log into an OLC submission. The constructor reads the
 * glider index and the airfield list from XML under DataPath and fills the glider and country
 * combo boxes, whose selections are written straight into Form1.wpConfig.OLCDeclaration.
 * SetFlightLog stores the log and its day count, and Compute then starts bwkClassic, which on a
 * background thread picks the airfield nearest an early log fix and runs each of the log's
 * optimizers. On completion the classic and FAI results go to the task browser, the declaration
 * and the headers, and the send button is enabled once a classic result arrives. CreateOlcURL
 * packs the declaration, times and optimized waypoints into a query string that the button passes
 * to an external process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Xml;


namespace ALRITRA
{
    public class OLC : DockContent
    {
        /// <summary>
        /// One entry of the country combo box, used by CreateOlcURL. id is lowercased into the URL
        /// path, and region_param, when not null, is added as a region argument; several entries
        /// share an id and differ only in region_param.
        /// </summary>
        public struct CountryDescriptor
        {
            public string name;
            public string id;
            public string region_param;

            /// <summary>
            /// Plain country entry: region_param stays null, so CreateOlcURL adds no region
            /// argument.
            /// </summary>
            public CountryDescriptor(string name, string id)
            {
                this.name = name;
                this.id = id;
                this.region_param = null;
            }

            public CountryDescriptor(string name, string id, string region_param)
            {
                this.name = name;
                this.id = id;
                this.region_param = region_param;
            }
        }

        /// <summary>
        /// One airfield read from the airfield XML by ReadOLCAirports. SelectClosestAirport
        /// compares pos against a log fix, and its id and name go into the declaration.
        /// </summary>
        public struct OLCAirport
        {
            public string id;
            public string name;
            public string icao;
            public string country;
            public COORDINATE pos;

            /// <summary>
            /// Display text is the name followed by the position, using COORDINATE's own string
            /// form.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0} ({1})", this.name, this.pos);
            }
        }

        /// <summary>
        /// Competition classes, numbered as in the glider index; ReadGliders casts the file's
        /// integer straight to this type without a range check.
        /// </summary>
        public enum CompetitionClass
        {
            Unknown = 0,
            WorldClass = 1,
            ClubClass = 2,
            StandardClass = 3,
            SportClass = 4,
            FAIClass = 5,
            Class_18m = 6,
            DoubleSeater = 7,
            OpenClass = 8,
        }

        /// <summary>
        /// One glider from the index. motor is true only when the file's motor value is 2, and code
        /// is sent as the glider type argument of the OLC URL.
        /// </summary>
        public struct GliderDescriptor 
        {
            public string type;
            public int index;
            public CompetitionClass CompClass;
            public string code;
            public bool motor;
        }

        /// <summary>
        /// Owns the header strips created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStripOLC;
        public CS.HeaderStrip hdrFile;
        public System.Windows.Forms.PropertyGrid pgOLC;
        public System.Windows.Forms.ComboBox cbGliders;
        private System.Windows.Forms.ComboBox cbCountries;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btn_SendToOlc;
        public System.ComponentModel.BackgroundWorker bwkClassic;
        public CS.HeaderStrip hdrClassic;
        public CS.HeaderStrip hdrFAI;

        /// <summary>
        /// Whole days from the fixed start date used in SetFlightLog to the flight date; sent as
        /// the ft argument.
        /// </summary>
        private int flight_date_julian;
        private Log log;
        /// <summary>
        /// Latest classic result, stored by SetOptimizedTask; CreateOlcURL turns its waypoints into
        /// the "w" parameters.
        /// </summary>
        private CTask task;
        /// <summary>
        /// Latest FAI result, stored by SetOptimizedTask; CreateOlcURL turns its waypoints into the
        /// "fai" parameters.
        /// </summary>
        private CTask taskFAI;
        private OLCAirport closestAirport;
        /// <summary>
        /// Takeoff time text, set by bwkClassic_DoWork and sent as the t0 argument.
        /// </summary>
        public string txtTimeTakeoff;
        /// <summary>
        /// Finish time of the classic flight; CreateOlcURL sends it as both s6 and ffinish.
        /// </summary>
        public string txtTimeFinish;
        public string txtTimeFinishFAI;
        /// <summary>
        /// Set once the glider index file has been found and read; Compute does nothing without it.
        /// </summary>
        public bool fSetupComplete;
        /// <summary>
        /// Guards Compute against starting a second run while bwkClassic is busy; cleared in
        /// bwkClassic_RunWorkerCompleted.
        /// </summary>
        public bool fOptimizationInProgress;
        /// <summary>
        /// Progress bar passed to Compute, kept for the progress and completion handlers.
        /// </summary>
        private ToolStripProgressBar bar;
        /// <summary>
        /// Sized by the number of child nodes of the index, comments included, but only the first
        /// entries up to the count of gliders read are filled.
        /// </summary>
        private GliderDescriptor[] aGliderDescriptor;
        private OLCAirport[] aOlcAirports;

        /// <summary>
        /// Order matters: cbCountries lists these names in this order, and its SelectedIndex, also
        /// stored as SelectedCountry, indexes straight back into this array.
        /// </summary>
        private CountryDescriptor[] aCountryDescriptor = new CountryDescriptor[]
        {
            new CountryDescriptor("Germany", "DE"),
            new CountryDescriptor("Austria", "AT"),
            new CountryDescriptor("Switzerland", "CH"),
            new CountryDescriptor("Slovenia", "SI"),
            new CountryDescriptor("Czech Republic/Slovakia", "SK"),
            new CountryDescriptor("France", "FR"),
            new CountryDescriptor("Africa", "AF"),
            new CountryDescriptor("Belgium", "BE"),
            new CountryDescriptor("Brasil", "BR"),
            new CountryDescriptor("Denmark", "DK"),
            new CountryDescriptor("Finland", "FI"),
            new CountryDescriptor("Greece", "GR"),
            new CountryDescriptor("Hungary", "HU"),
            new CountryDescriptor("Italy", "IT"),
            new CountryDescriptor("Japan", "JP"),
            new CountryDescriptor("The Netherlands", "NL"),
            new CountryDescriptor("New Zealand", "NZ"),
            new CountryDescriptor("Norway", "NO"),
            new CountryDescriptor("Poland", "PL"),
            new CountryDescriptor("Spain", "ES"),
            new CountryDescriptor("Sweden", "SE"),
            new CountryDescriptor("United Kingdom", "UK"),
            new CountryDescriptor("Argentinia", "AR"),
            new CountryDescriptor("Luxembourg", "LU"),
            new CountryDescriptor("Israel", "IL"),
            new CountryDescriptor("Portugal", "PT"),
            new CountryDescriptor("USA-Region 1 (CT/ME/MA/NH/RI/VT)", "USA", "u01"),
            new CountryDescriptor("USA-Region 2 (NJ/NY-S/PA-E)", "USA", "u02"),
            new CountryDescriptor("USA-Region 3 (NY-N/PA-W)", "USA", "u03"),
            new CountryDescriptor("USA-Region 4 (DE/DC/MD/VA/WV)", "USA", "u04"),
            new CountryDescriptor("USA-Region 5 (AL/FL/GA/MS/NC/SC/TN/PR/VI)", "USA", "u05"),
            new CountryDescriptor("USA-Region 6 (IN/KY/MI/OH)", "USA", "u06"),
            new CountryDescriptor("USA-Region 7 (IL/IA/MN/MO-E/ND/SD/WI)", "USA", "u07"),
            new CountryDescriptor("USA-Region 8 (AK/ID/MT/OR/WA)", "USA", "u08"),
            new CountryDescriptor("USA-Region 9 (AZ/CO/NM/UT/WY)", "USA", "u09"),
            new CountryDescriptor("USA-Region 10 (AR/KS/LA/MO-W/NE/OK/TX)", "USA", "u10"),
            new CountryDescriptor("USA-Region 11 (CA-N/GU/HI/NV)", "USA", "u11"),
            new CountryDescriptor("USA-Region 12 (CA-S)", "USA", "u12"),
            new CountryDescriptor("Canada - BC,AB", "CA", "aca"),
            new CountryDescriptor("Canada - SK,MB", "CA", "skm"),
            new CountryDescriptor("Canada - ON,QC", "CA", "onq"),
            new CountryDescriptor("Canada - Maritimes", "CA", "mar"),
            new CountryDescriptor("Australia - Top 50", "AU", "a01"),
            new CountryDescriptor("Australia - > 200hrs", "AU", "a02"),
            new CountryDescriptor("Australia - < 200hrs", "AU", "a04"),
            new CountryDescriptor("Australia - Club,2siters", "AU", "a03")
        };

        /// <summary>
        /// The setup files unpack OLC_Glider_Index.7z here: the glider index and the airfields.
        /// </summary>
        public static string DataPath = Path.Combine(Form1.ExePath, "Data\\OLC");

        /// <summary>
        /// The glider file is read only when it exists, and only then is setup marked complete.
        /// ReadOLCAirports checks for its own file and quietly leaves aOlcAirports unset when it is
        /// absent.
        /// </summary>
        public OLC()
        {
            InitializeComponent();
            string glidersFile = Path.Combine(DataPath, "OLC_Glider_Index.xml");
            if (File.Exists(glidersFile))
            {
                ReadGliders(glidersFile);
                fSetupComplete = true;
            }
            ReadOLCAirports(Path.Combine(DataPath, "OLC_Airfields.xml"));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires the combo box, button and background worker
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OLC));
            this.toolStripOLC = new System.Windows.Forms.ToolStrip();
            this.pgOLC = new System.Windows.Forms.PropertyGrid();
            this.cbGliders = new System.Windows.Forms.ComboBox();
            this.cbCountries = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btn_SendToOlc = new System.Windows.Forms.Button();
            this.bwkClassic = new System.ComponentModel.BackgroundWorker();
            this.hdrFAI = new CS.HeaderStrip(this.components);
            this.hdrClassic = new CS.HeaderStrip(this.components);
            this.hdrFile = new CS.HeaderStrip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripOLC
            // 
            this.toolStripOLC.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStripOLC.Location = new System.Drawing.Point(0, 388);
            this.toolStripOLC.Name = "toolStripOLC";
            this.toolStripOLC.Size = new System.Drawing.Size(274, 25);
            this.toolStripOLC.TabIndex = 0;
            this.toolStripOLC.Text = "toolStrip1";
            // 
            // pgOLC
            // 
            this.pgOLC.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.pgOLC.CommandsVisibleIfAvailable = false;
            this.pgOLC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgOLC.HelpVisible = false;
            this.pgOLC.Location = new System.Drawing.Point(0, 212);
            this.pgOLC.Name = "pgOLC";
            this.pgOLC.Size = new System.Drawing.Size(274, 176);
            this.pgOLC.TabIndex = 1;
            this.pgOLC.ToolbarVisible = false;
            this.pgOLC.ViewBackColor = System.Drawing.SystemColors.InactiveCaptionText;
            // 
            // cbGliders
            // 
            this.cbGliders.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbGliders.FormattingEnabled = true;
            this.cbGliders.Location = new System.Drawing.Point(3, 83);
            this.cbGliders.Name = "cbGliders";
            this.cbGliders.Size = new System.Drawing.Size(165, 23);
            this.cbGliders.TabIndex = 6;
            this.cbGliders.SelectedIndexChanged += new System.EventHandler(this.cbGliders_SelectedIndexChanged);
            // 
            // cbCountries
            // 
            this.cbCountries.FormattingEnabled = true;
            this.cbCountries.Location = new System.Drawing.Point(3, 112);
            this.cbCountries.Name = "cbCountries";
            this.cbCountries.Size = new System.Drawing.Size(165, 21);
            this.cbCountries.TabIndex = 7;
            this.cbCountries.SelectedIndexChanged += new System.EventHandler(this.cbCountries_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_SendToOlc);
            this.panel1.Controls.Add(this.cbCountries);
            this.panel1.Controls.Add(this.cbGliders);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 75);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(274, 137);
            this.panel1.TabIndex = 8;
            // 
            // btn_SendToOlc
            // 
            this.btn_SendToOlc.Font = new System.Drawing.Font("Abadi MT Condensed", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_SendToOlc.ForeColor = System.Drawing.Color.Red;
            this.btn_SendToOlc.Image = global::ALRITRA.Properties.Resources.ARROWOLC;
            this.btn_SendToOlc.Location = new System.Drawing.Point(3, 4);
            this.btn_SendToOlc.Name = "btn_SendToOlc";
            this.btn_SendToOlc.Size = new System.Drawing.Size(130, 73);
            this.btn_SendToOlc.TabIndex = 8;
            this.btn_SendToOlc.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btn_SendToOlc.UseVisualStyleBackColor = true;
            this.btn_SendToOlc.Click += new System.EventHandler(this.btn_SendToOlc_Click);
            // 
            // bwkClassic
            // 
            this.bwkClassic.WorkerReportsProgress = true;
            this.bwkClassic.WorkerSupportsCancellation = true;
            this.bwkClassic.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwkClassic_DoWork);
            this.bwkClassic.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwkClassic_RunWorkerCompleted);
            this.bwkClassic.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwkClassic_ProgressChanged);
            // 
            // hdrFAI
            // 
            this.hdrFAI.ForeColor = System.Drawing.Color.White;
            this.hdrFAI.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.hdrFAI.HeaderText = "";
            this.hdrFAI.Location = new System.Drawing.Point(0, 50);
            this.hdrFAI.Name = "hdrFAI";
            this.hdrFAI.Size = new System.Drawing.Size(274, 25);
            this.hdrFAI.TabIndex = 10;
            this.hdrFAI.Text = "OLC FAI";
            // 
            // hdrClassic
            // 
            this.hdrClassic.ForeColor = System.Drawing.Color.White;
            this.hdrClassic.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.hdrClassic.HeaderText = "Optimizing...";
            this.hdrClassic.Location = new System.Drawing.Point(0, 25);
            this.hdrClassic.Name = "hdrClassic";
            this.hdrClassic.Size = new System.Drawing.Size(274, 25);
            this.hdrClassic.TabIndex = 9;
            this.hdrClassic.Text = "Classic";
            // 
            // hdrFile
            // 
            this.hdrFile.ForeColor = System.Drawing.Color.Black;
            this.hdrFile.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.hdrFile.HeaderStyle = CS.AreaHeaderStyle.Small;
            this.hdrFile.HeaderText = "file";
            this.hdrFile.Location = new System.Drawing.Point(0, 0);
            this.hdrFile.MinimumSize = new System.Drawing.Size(250, 0);
            this.hdrFile.Name = "hdrFile";
            this.hdrFile.Size = new System.Drawing.Size(274, 25);
            this.hdrFile.TabIndex = 2;
            this.hdrFile.Text = "headerStrip1";
            // 
            // OLC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 413);
            this.Controls.Add(this.pgOLC);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.hdrFAI);
            this.Controls.Add(this.hdrClassic);
            this.Controls.Add(this.hdrFile);
            this.Controls.Add(this.toolStripOLC);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OLC";
            this.Text = "OLC";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Parses the glider index, then fills both combo boxes and restores the stored selections.
        /// Setting SelectedIndex fires the selection handlers, which write the chosen glider's data
        /// back into the declaration. A read error, or a file without an olc2006 node, returns
        /// before either combo box is filled.
        /// </summary>
        public void ReadGliders(string glidersFile)
        {
            int nGliders = 0;
            int i;
            int nCountries;
            try
            {
                FileInfo fi = new FileInfo(glidersFile);
                if (fi.Exists)
                {
                    using (StreamReader sr = new StreamReader(glidersFile))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, loading does not fetch external entities or DTDs.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(sr);

                        XmlNode glidersNode = xmlDoc.SelectSingleNode("//olc2006");
                        if (glidersNode == null)
                            return;

                        int childCount = glidersNode.ChildNodes.Count;
                        aGliderDescriptor = new GliderDescriptor[childCount];

                        for (int it = 0; it < childCount; it++)
                        {
                            XmlNode glider = glidersNode.ChildNodes.Item(it);
                            // Comment nodes are skipped but still count toward the array size.
                            if (glider.NodeType != XmlNodeType.Comment)
                            {
                                foreach (XmlNode node in glider.ChildNodes)
                                {
                                    if (node.Name == "typ")
                                    {
                                        aGliderDescriptor[nGliders].type = node.InnerText;
                                    }
                                    else if (node.Name == "idx")
                                    {
                                        // A non-numeric value throws and ends the whole read in
                                        // the catch below.
                                        aGliderDescriptor[nGliders].index = Convert.ToInt32(node.InnerText);
                                    }
                                    else if (node.Name == "klasse")
                                    {
                                        int classIndex = Convert.ToInt32(node.InnerText);
                                        CompetitionClass compClass = (CompetitionClass)classIndex;
                                        aGliderDescriptor[nGliders].CompClass = compClass;
                                    }
                                    else if (node.Name == "id")
                                    {
                                        aGliderDescriptor[nGliders].code = node.InnerText;
                                    }
                                    else if (node.Name == "motor")
                                    {
                                        // The motor element closes a glider: its value is stored,
                                        // the count moves on, and any later child elements of this
                                        // entry are ignored. An entry without a motor element is
                                        // never counted, and its fields are overwritten by the
                                        // next entry.
                                        int motorG = Convert.ToInt32(node.InnerText);
                                        aGliderDescriptor[nGliders].motor = motorG == 2 ? true : false;
                                        nGliders++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                } // if (fi.Exists)
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured while reading OLC glider file\n\n" + glidersFile + "\n\n" + ex.Message + "\n\n",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            cbGliders.BeginUpdate();
            for (i = 0; i < nGliders; i++)
            {
                cbGliders.Items.Add(aGliderDescriptor[i].type);
            }
            // Restores the glider chosen in an earlier session; the saved index must still be
            // within the loaded list.
            cbGliders.SelectedIndex = Form1.wpConfig.OLCDeclaration.SelectedGlider;
            cbGliders.EndUpdate();

            cbCountries.BeginUpdate();
            for (nCountries = 0; nCountries < aCountryDescriptor.Length; nCountries++)
            {
                cbCountries.Items.Add(aCountryDescriptor[nCountries].name);
            }
            cbCountries.SelectedIndex = Form1.wpConfig.OLCDeclaration.SelectedCountry;
            cbCountries.EndUpdate();
        }

        /// <summary>
        /// Collects every "airfields" element into an OLCAirport, taking only the child elements it
        /// knows. A missing child leaves that field at its default, and on an error aOlcAirports
        /// keeps its earlier value.
        /// </summary>
        public void ReadOLCAirports(string airportsFile)
        {
            OLCAirport oa;
            List<OLCAirport> airportsList = new List<OLCAirport>();
            try
            {
                FileInfo fi = new FileInfo(airportsFile);
                if (fi.Exists)
                {
                    using (StreamReader sr = new StreamReader(airportsFile))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(sr);
                        foreach (XmlNode airport in xmlDoc.GetElementsByTagName("airfields"))
                        {
                            oa = new OLCAirport();
                            foreach (XmlNode xmlNode in airport.ChildNodes)
                            {
                                switch (xmlNode.Name)
                                {
                                    case "id":
                                        oa.id = xmlNode.InnerText;
                                        break;
                                    case "name":
                                        oa.name = xmlNode.InnerText;
                                        break;
                                    case "icao_id":
                                        oa.icao = xmlNode.InnerText;
                                        break;
                                    case "country":
                                        oa.country = xmlNode.InnerText;
                                        break;
                                    case "latitude":
                                        // Latitude and longitude text is converted by COORDINATE's
                                        // OLC parsers.
                                        oa.pos.FromOLCLat(xmlNode.InnerText);
                                        break;
                                    case "longitude":
                                        oa.pos.FromOLCLon(xmlNode.InnerText);
                                        break;
                                }
                            }
                            airportsList.Add(oa);
                        }
                    }
                    // Replaces the whole array only after the file has been read to the end.
                    aOlcAirports = airportsList.ToArray();
                    airportsList.Clear();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in reading OLC airports\n\n" + airportsFile + "\n\n" + ex.Message + "\n\n" + ex.StackTrace,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Returns null when no log is loaded or no country is chosen. Otherwise it builds the
        /// query from the declaration, picks the classic or FAI task and finish time, and adds one
        /// group of parameters for each waypoint.
        /// </summary>
        internal string CreateOlcURL(CTask.OPTIMIZEDFOR optimization)
        {
            if (this.log == null)
                return null;
            if (cbCountries.SelectedIndex < 0)
                return null;

            int i;
            long latDeg;
            double latMin;

            CountryDescriptor country = aCountryDescriptor[cbCountries.SelectedIndex];
            // The lowercased country id selects the server path, so all USA regions share one path
            // and differ only by the region argument.
            string url = string.Format("http://www.segelflugszene.de/olc-cgi/olc-{0}/olc?", country.id.ToLower());

            string filename = Path.GetFileNameWithoutExtension(this.hdrFile.HeaderText);

            bool fai = false;
            string optimizedFor_prefix = null;
            CTask ot = null;
            if (optimization == CTask.OPTIMIZEDFOR.OLCClassic)
            {
                optimizedFor_prefix = "w";
                ot = this.task;
            }
            else
            {
                optimizedFor_prefix = "fai";
                ot = this.taskFAI;
                fai = true;
            }

            int nSelectedGlider = Form1.wpConfig.OLCDeclaration.SelectedGlider;
            string flightTimeSec = optimization == CTask.OPTIMIZEDFOR.OLCClassic ? this.txtTimeFinish : this.txtTimeFinishFAI;
            // Format index 13 (t0, the takeoff time) sits out of order in the pattern, and
            // flightTimeSec fills both s6 and ffinish. Names, birth date, file name and call sign
            // are escaped; the glider code and airport id are inserted as they are.
            url += string.Format(
                "OLCvnolc={0}&na={1}&geb={2}&igcfn={3}&Klasse={4}&igty={5}&ft={6}&t0={13}&s0={7}&s6={8}&flugzeug={9}&sta={10}&fstart={11}&ffinish={12}",
                Uri.EscapeDataString(Form1.wpConfig.OLCDeclaration.FirstName ?? ""), Uri.EscapeDataString(Form1.wpConfig.OLCDeclaration.LastName ?? ""),
                Form1.wpConfig.OLCDeclaration.BirthDate.ToString("dd.MM.yy"), Uri.EscapeDataString(filename ?? ""),
                (int)Form1.wpConfig.OLCDeclaration.CompetitionClass,
                this.aGliderDescriptor[nSelectedGlider].code, this.flight_date_julian,
                fai ? Form1.wpConfig.OLCDeclaration.TimeDepartureFAI_UTC : Form1.wpConfig.OLCDeclaration.TimeDeparture_UTC,
                flightTimeSec,
                Form1.wpConfig.OLCDeclaration.Motorglider ? 2 : 1,
                Form1.wpConfig.OLCDeclaration.DepartureAirport_ID,
                Form1.wpConfig.OLCDeclaration.EngineShutdown, flightTimeSec, this.txtTimeTakeoff);
            if (country.region_param != null)
                url += string.Format("&region={0}", country.region_param);

            if (Form1.wpConfig.OLCDeclaration.CallSign != null)
                url += string.Format("&gid={0}", Uri.EscapeDataString(Form1.wpConfig.OLCDeclaration.CallSign));

            if (ot != null)
            {
                for (i = 0; i < ot.waypoints.Count; i++)
                {
                    CTaskWpt wpt = ot.waypoints[i];
                    // Coordinates are in units of 360000 per degree and 6000 per minute. For Lat
                    // 17345000: 17345000 / 360000 = 48 degrees, the remainder 65000 / 6000 =
                    // 10.83, so 10 minutes, and 65000 % 6000 / 6 = 833 thousandths.
                    latDeg = Math.Abs(wpt.Position.Lat) / 360000;
                    latMin = (double)Math.Abs(wpt.Position.Lat) % 360000 / 6000d;
                    long lonDeg = Math.Abs(wpt.Position.Lon) / 360000;
                    double lonMin = (double)Math.Abs(wpt.Position.Lon) % 360000 / 6000d;

                    // Each key is the prefix, the waypoint index and a field name, as in w0bh or
                    // fai2lg. Degrees and minutes are zero padded, and a latitude of exactly zero
                    // is sent as "S".
                    string defineWaypoint = string.Format(
                        "&{0}{1}bh={2}&{0}{1}bg={3:00}&{0}{1}bm={4:00}&{0}{1}bmd={5:000}&{0}{1}lh={6}&{0}{1}lg={7:000}&{0}{1}lm={8:00}&{0}{1}lmd={9:000}",
                        optimizedFor_prefix, i,
                        wpt.Position.Lat > 0 ? "N" : "S", latDeg,
                        (int)Math.Floor(latMin), Math.Abs(wpt.Position.Lat) % 6000 / 6,
                        wpt.Position.Lon < 0 ? "W" : "E", lonDeg,
                        (int)Math.Floor(lonMin), Math.Abs(wpt.Position.Lon) % 6000 / 6);

                    url += defineWaypoint;
                }
            }

            // Shows the finished URL in the main status bar.
            Program.mf.Status(url);

            return url;
        }

        /// <summary>
        /// Parses a two- or four-digit year date and returns the same day count that SetFlightLog
        /// stores.
        /// </summary>
        private int JulianDate(string date)
        {
            DateTime utcdate = DateTime.ParseExact(date, new string[] { "dd.MM.yy", "dd.MM.yyyy" }, null, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
            DateTime jstart = new DateTime(1601, 1, 1);
            TimeSpan diff = (utcdate - jstart);
            return diff.Days;
        }

        /// <summary>
        /// Copies the chosen glider's index, class and motor flag into the declaration and redraws
        /// the grid. It also runs when ReadGliders sets the saved selection.
        /// </summary>
        private void cbGliders_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nSelectedGlider = cbGliders.SelectedIndex;
            Form1.wpConfig.OLCDeclaration.SelectedGlider = nSelectedGlider;
            Form1.wpConfig.OLCDeclaration.gliderIndex = this.aGliderDescriptor[nSelectedGlider].index;
            Form1.wpConfig.OLCDeclaration.CompetitionClass = this.aGliderDescriptor[nSelectedGlider].CompClass;
            Form1.wpConfig.OLCDeclaration.Motorglider = this.aGliderDescriptor[nSelectedGlider].motor;
            this.pgOLC.Refresh();
        }

        /// <summary>
        /// Only the index is stored; CreateOlcURL reads the country from the combo box itself.
        /// </summary>
        private void cbCountries_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nSelectedCountry = cbCountries.SelectedIndex;
            Form1.wpConfig.OLCDeclaration.SelectedCountry = nSelectedCountry;
            this.pgOLC.Refresh();
        }

        /// <summary>
        /// Routes a result by its optimization: OLCClassic goes to task and any other value to
        /// taskFAI.
        /// </summary>
        public void SetOptimizedTask(CTask task)
        {
            if (task.optimization == CTask.OPTIMIZEDFOR.OLCClassic)
                this.task = task;
            else
                this.taskFAI = task;
        }

        /// <summary>
        /// Must be called before Compute, because the worker and CreateOlcURL use the stored log.
        /// The header text, read back in CreateOlcURL as the file name, is set on Form1.browserOLC
        /// rather than this instance.
        /// </summary>
        internal void SetFlightLog(Log log)
        {
            this.log = log;
            Form1.browserOLC.hdrFile.HeaderText = log.FileName;
            DateTime dt = log._hdr.Date;
            int day = dt.Day;
            int month = dt.Month;
            int year = dt.Year;
            DateTime jstart = new DateTime(1601, 1, 1);
            TimeSpan diff = (dt - jstart);
            this.flight_date_julian = diff.Days;
            // The date is written as two-digit day, month and year since 2000, so day 5 of month 7
            // gives "05.07." followed by the year.
            Form1.wpConfig.OLCDeclaration.date = string.Format("{0:00}.{1:00}.{2:00}", day, month, year - 2000);
        }

        /// <summary>
        /// Finds the airfield with the smallest sum of absolute latitude and longitude differences.
        /// For dlat 300 and dlon 400 the distance is 700. Airfields no closer than
        /// COORDINATE.MAX_LON are never chosen, and with none chosen the earlier closestAirport
        /// stays in place.
        /// </summary>
        private void SelectClosestAirport(GPSFIX fix)
        {
            int minDistance = COORDINATE.MAX_LON;
            int dlat, dlon, dist;
            int lat = fix.Pos.Lat;
            int lon = fix.Pos.Lon;

            foreach (OLCAirport arpt in this.aOlcAirports)
            {
                dlat = arpt.pos.Lat - lat;
                if (dlat < 0)
                    dlat = -dlat;

                dlon = arpt.pos.Lon - lon;
                if (dlon < 0)
                    dlon = -dlon;

                dist = dlat + dlon;
                if (dist < minDistance)
                {
                    minDistance = dist;
                    this.closestAirport = arpt;
                }
            }

            Form1.wpConfig.OLCDeclaration.DepartureAirport_ID = this.closestAirport.id;
            Form1.wpConfig.OLCDeclaration.departureAirportName = this.closestAirport.name;
        }

        /// <summary>
        /// Builds the classic URL and hands it as the argument to the executable named in
        /// StartInfo.
        /// </summary>
        private void btn_SendToOlc_Click(object sender, EventArgs e)
        {
            string url = CreateOlcURL(CTask.OPTIMIZEDFOR.OLCClassic);
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = "IEXPLORE.EXE";
            proc.StartInfo.Arguments = url;
            proc.Start();
        }

        private void btn_OLCFAI_Click(object sender, EventArgs e)
        {
            string url = CreateOlcURL(CTask.OPTIMIZEDFOR.OLC_FAI);
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = "IEXPLORE.EXE";
            proc.StartInfo.Arguments = url;
            proc.Start();
        }

        /// <summary>
        /// Disables the send button first, even when a run is already going or setup is incomplete.
        /// With setup complete it clears earlier optimized tasks in the task browser, shows the bar
        /// and starts the worker.
        /// </summary>
        internal void Compute(ToolStripProgressBar bar)
        {
            this.bar = bar;
            btn_SendToOlc.Enabled = false;

            if (this.fOptimizationInProgress)
                return;
            if (this.fSetupComplete)
            {
                Program.mf.Status("Maximizing OLC points...");
                this.fOptimizationInProgress = true;
                Form1.browserTasks.ResetOptimizedTasks();
                bar.Maximum = 100;
                bar.Minimum = 0;
                bar.Visible = true;
                bwkClassic.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs off the UI thread. A log of two fixes or fewer ends without work, so the completion
        /// handler still runs and walks the log's optimizers. Cancellation is checked after each
        /// step, and any exception is passed to the completion handler in e.Error.
        /// </summary>
        private void bwkClassic_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (this.log._log.Length > 2)
                {
                    // The departure airfield is chosen from the fix at index 1, not the first fix.
                    this.SelectClosestAirport(this.log._log[1]);
                    if (bwkClassic.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else
                    return;
                // Must run before the takeoff index is read and before the optimizers run.
                this.log.PrepareForOLCOptimization();
                Form1.browserOLC.txtTimeTakeoff = Tools.LogTimestampToString(this.log[this.log.ixTakeoff].TimeStamp);
                if (bwkClassic.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Each optimizer gets the worker, so it can see CancellationPending; the loop also
                // checks it between optimizers.
                foreach (Optimizer op in this.log.optimizedTasks)
                {
                    op.Optimize(bwkClassic);
                    if (bwkClassic.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // Passed on, so RunWorkerCompleted gets it in e.Error.
                throw;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker ends. It clears the busy flag and hides the bar,
        /// then, unless the run was cancelled or failed, writes each optimizer's result into the
        /// task browser, declaration and headers.
        /// </summary>
        private void bwkClassic_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.fOptimizationInProgress = false;
            this.bar.Visible = false;
            if (e.Cancelled)
            {
                Program.mf.Status("Optimization cancelled.");
                return;
            }
            if (e.Error != null)
            {
                Program.mf.Status("OLC Optimization failed: " + e.Error.Message);
                return;
            }

            Program.mf.Status("OLC Optimization done.");
            foreach (Optimizer op in this.log.optimizedTasks)
            {
                switch (op.OptimizedTask.optimization)
                {
                    case CTask.OPTIMIZEDFOR.OLCClassic:
                        // Only a classic result re-enables the send button.
                        Form1.browserTasks.InsertOptimizedTask(op.OptimizedTask.optimization, op.optimizedTask);
                        op.InsertTaskIntoDeclaration();
                        Form1.browserOLC.hdrClassic.HeaderText = "OLC Classic: " + op.optimizedTask.Km;
                        Form1.wpConfig.OLCDeclaration.RawpointsClassic = op.TaskPoints;
                        Form1.browserOLC.btn_SendToOlc.Enabled = true;
                        break;
                    case CTask.OPTIMIZEDFOR.OLC_FAI:
                        // The FAI result is turned into a closed triangle: the points at positions
                        // 1, 2 and 3, then back to 1. Fewer than five points (no triangle) clear
                        // the FAI result of an earlier log.
                        if (op.optimizedTask.waypoints.Count >= 5)
                        {
                            CTask fai = new CTask();
                            fai.waypoints.Add(op.optimizedTask.waypoints[1]);
                            fai.waypoints.Add(op.optimizedTask.waypoints[2]);
                            fai.waypoints.Add(op.optimizedTask.waypoints[3]);
                            fai.waypoints.Add(op.optimizedTask.waypoints[1]);
                            fai.optimization = CTask.OPTIMIZEDFOR.OLC_FAI;
                            fai.Name = op.optimizedTask.Name;
                            Form1.browserTasks.InsertOptimizedTask(op.OptimizedTask.optimization, fai);
                            op.InsertTaskIntoDeclaration();
                            Form1.browserOLC.hdrFAI.HeaderText = "OLC FAI: " + fai.Km;
                            Form1.wpConfig.OLCDeclaration.RawpointsFAI = op.TaskPoints;
                        }
                        else
                        {
                            op.InsertTaskIntoDeclaration();
                            Form1.browserOLC.hdrFAI.HeaderText = "";
                            Form1.wpConfig.OLCDeclaration.RawpointsFAI = 0;
                        }
                        break;
                }
            }
            Form1.browserOLC.pgOLC.Refresh();
        }


        /// <summary>
        /// Moves the bar to the percentage reported during the run; the bar range is set to 0 to
        /// 100 in Compute.
        /// </summary>
        private void bwkClassic_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.bar.Value = e.ProgressPercentage;
        }
    }
}
