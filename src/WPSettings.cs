/*
 * Holds the application's user settings as a tree of option groups whose properties carry Category
 * attributes so they can be grouped in a property grid, and writes the whole tree to XML through
 * WPSettings.Serialize. Some properties store nothing themselves: they pass straight through to
 * World.Settings or ask AvDb for counts on each read. Members marked XmlIgnore, and properties
 * without a setter, stay out of the file. WPSettings also keeps up to five recently opened flight
 * files and mirrors them as menu items. MergeMenuRecentFlights must run before
 * AddToMostRecentFlights, because it records the menu and window that the later rebuild reuses.
 */
using System;
using System.Collections.Generic;
using WorldWind;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;
using WorldWind.Renderable;
using static ALRITRA.OLC;

namespace ALRITRA
{
    /// <summary>
    /// Unit choices for display; the GetStringUnits* methods of WPSettings read these properties to
    /// produce short unit labels.
    /// </summary>
    public class CUnits
    {
        private UNITS_DISTANCE distance;
        private UNITS_SPEED speed;
        private UNITS_ALTITUDE altitude;
        private UNITS_LIFT lift;

        /// <summary>
        /// A new instance starts fully metric, and XmlSerializer also uses this constructor, so any
        /// unit missing from a settings file keeps these values.
        /// </summary>
        public CUnits()
        {
            distance = UNITS_DISTANCE.KM;
            speed = UNITS_SPEED.KMH;
            altitude = UNITS_ALTITUDE.meters;
            lift = UNITS_LIFT.MS;
        }

        [CategoryAttribute("Units")]
        public UNITS_DISTANCE Distance { get { return distance; } set { distance = value; } }
        [CategoryAttribute("Units")]
        public UNITS_SPEED Speed { get { return speed; } set { speed = value; } }
        [CategoryAttribute("Units")]
        public UNITS_ALTITUDE Altitude { get { return altitude; } set { altitude = value; } }
        [CategoryAttribute("Units")]
        public UNITS_LIFT Lift { get { return lift; } set { lift = value; } }
    }

    /// <summary>
    /// Navaid display toggles, all off by default.
    /// </summary>
    public class CNavaids
    {
        private bool fShowVOR;
        private bool fShowNDB;
        private bool fShowWpt;

        public CNavaids() { fShowVOR = false; fShowNDB = false; fShowWpt = false; }

        [CategoryAttribute("Show Navaids")]
        public bool VOR { get { return fShowVOR; } set { fShowVOR = value; } }
        [CategoryAttribute("Show Navaids")]
        public bool NDB { get { return fShowNDB; } set { fShowNDB = value; } }
        [CategoryAttribute("Show Navaids")]
        public bool Waypoints { get { return fShowWpt; } set { fShowWpt = value; } }
        /// <summary>
        /// Computed from AvDb on every read rather than stored; having no setter, it is shown in
        /// the grid but not written by XmlSerializer.
        /// </summary>
        [CategoryAttribute("Information")]
        public int LoadedNavaids { get { return AvDb.GetNumberOfLoadedNAVs(); } }
    }

    /// <summary>
    /// Airport display toggle, on by default, plus read-only load counts taken live from AvDb.
    /// </summary>
    public class CAirports
    {
        private bool fShow;

        public CAirports() { fShow = true; }

        [CategoryAttribute("Show Airports")]
        public bool Show { get { return fShow; } set { fShow = value; } }
        [CategoryAttribute("Information")]
        public int LoadedAirports { get { return AvDb.GetNumberOfLoadedAirports(); } }
        [CategoryAttribute("Information")]
        public int LoadedRunways { get { return AvDb.GetNumberOfLoadedRunways(); } }

    }

    /// <summary>
    /// User waypoint display options. The colour is persisted as an ARGB integer because Color
    /// itself is excluded from XML.
    /// </summary>
    public class CSUserWaypoints
    {
        private bool fShow;

        public CSUserWaypoints() { fShow = true; }

        /// <summary>
        /// The value XmlSerializer actually saves for the colour; Browsable(false) keeps this raw
        /// number out of the grid so only the Color editor shows.
        /// </summary>
        [Browsable(false)]
        public int icolor = Color.AliceBlue.ToArgb();
        [Editor("System.Windows.Forms.ColorEditorIndex, System.Design", typeof(UITypeEditor))]
        [CategoryAttribute("User Waypoints"), XmlIgnore]
        public Color Color { get { return Color.FromArgb(icolor); } set { icolor = value.ToArgb(); } }
        [CategoryAttribute("User Waypoints")]
        public bool Show { get { return fShow; } set { fShow = value; } }
    }

    /// <summary>
    /// Filter settings grouped under "Filters". Only two of them are range-checked.
    /// </summary>
    public class CStats
    {
        private uint minimumCirclingTime = 45;
        private uint groundSpeedFilter = 40;
        private uint varioFilter = 8;
        private uint headingTime = 15;
        private uint headingTreshold = 6;

        public CStats() { }

        [CategoryAttribute("Filters")]
        public uint MinimumCirclingTime { get { return minimumCirclingTime; } set { minimumCirclingTime = value; } }
        [CategoryAttribute("Filters")]
        public uint GroundSpeedFilter { get { return groundSpeedFilter; } set { if (value < 1) value = 1; groundSpeedFilter = value; } }
        [CategoryAttribute("Filters")]
        public uint VarioFilter { get { return varioFilter; } set { if (value < 1) value = 1; varioFilter = value; } }
        [CategoryAttribute("Filters")]
        public uint HeadingTime { get { return headingTime; } set { headingTime = value; } }
        [CategoryAttribute("Filters")]
        public uint HeadingTreshold { get { return headingTreshold; } set { headingTreshold = value; } }
    }

    /// <summary>
    /// Glider drawing options: scale, wind drawing and ground trace, with the defaults given on the
    /// fields.
    /// </summary>
    public class CGlider
    {
        private int gliderScale = 40;
        private bool drawWind = true;
        private bool drawGroundTrace = false;

        public CGlider() { }

        [CategoryAttribute("Glider")]
        public int Scale { get { return gliderScale; } set { gliderScale = value; } }
        [CategoryAttribute("Glider")]
        public bool DrawWind { get { return drawWind; } set { drawWind = value; } }
        [CategoryAttribute("Glider")]
        public bool DrawGroundTrace { get { return drawGroundTrace; } set { drawGroundTrace = value; } }
    }

    /// <summary>
    /// Miscellaneous options. TimeZone, OLC_Optimization and ShowPlacenames are stored here, while
    /// the other properties read and write World.Settings directly.
    /// </summary>
    public class CMisc
    {
        private bool oLC_Optimization = true;
        private int timeZone;
        [XmlIgnore]
        public RenderableObject roPlacenames;
        private bool showPlacenames;

        public CMisc() { }

        [CategoryAttribute("Misc")]
        public int TimeZone { get { return timeZone; } set { timeZone = value; } }
        [CategoryAttribute("Misc")]
        public float VerticalExaggeration { get { return World.Settings.VerticalExaggeration; } set { World.Settings.VerticalExaggeration = value; } }
        [CategoryAttribute("Misc")]
        public bool OLC_Optimization { get { return oLC_Optimization; } set { oLC_Optimization = value; } }
        [CategoryAttribute("Misc")]
        public bool ShowLatLonLines { get { return World.Settings.ShowLatLonLines; } set { World.Settings.ShowLatLonLines = value; } }
        [CategoryAttribute("Misc")]
        public bool ShowPosition { get { return World.Settings.ShowPosition; } set { World.Settings.ShowPosition = value; } }
        [CategoryAttribute("Misc")]
        public bool ShowPlacenames { get { return showPlacenames; } set { showPlacenames = value; if (roPlacenames != null) roPlacenames.IsOn = value; } }
        [CategoryAttribute("Misc")]
        public bool CameraHasInertia { get { return World.Settings.CameraHasInertia; } set { World.Settings.CameraHasInertia = value; } }
        [CategoryAttribute("Misc")]
        public bool CameraHasMomentum { get { return World.Settings.CameraHasMomentum; } set { World.Settings.CameraHasMomentum = value; } }
    }


    /// <summary>
    /// Pilot, glider and OLC task data edited in the grid. XmlSerializer writes only public
    /// members, so the attributes on the public properties decide what persists. These are the
    /// pilot names, birth date, glider index, call sign, motorglider flag, competition class and
    /// the two hidden selections. The task times, waypoints and points carry XmlIgnore.
    /// </summary>
    public class OLCDeclaration
    {
        [NonSerialized, XmlIgnore]
        private int selectedGlider = 0;
        /// <summary>
        /// Shared by the Index property and both Points getters, where 0 means "no index" and
        /// blanks the points.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public int gliderIndex = 0;
        [NonSerialized, XmlIgnore]
        private int selectedCountry = 37;
        private string lastName = "Doe";
        private string firstName = "John";
        private DateTime birthDate = new DateTime(1970, 12, 31);
        private string callSign;
        [NonSerialized, XmlIgnore]
        private bool motorglider = false;
        private CompetitionClass competitionClass;
        [NonSerialized, XmlIgnore]
        private string departureAirport;
        [NonSerialized, XmlIgnore]
        public string date;
        [NonSerialized, XmlIgnore]
        public string departureAirportName;
        [NonSerialized, XmlIgnore]
        private string engineShutdown;
        [NonSerialized, XmlIgnore]
        private string departureTime;
        [NonSerialized, XmlIgnore]
        private string finishTime;
        [NonSerialized, XmlIgnore]
        public float rawpointsClassic;
        [NonSerialized, XmlIgnore]
        public float rawpointsFAI;
        [NonSerialized, XmlIgnore]
        private string departureTimeFAI;
        [NonSerialized, XmlIgnore]
        private string finishTimeFAI;
        [NonSerialized, XmlIgnore]
        private string waypoint0FAI;
        [NonSerialized, XmlIgnore]
        private string waypoint1FAI;
        [NonSerialized, XmlIgnore]
        private string waypoint2FAI;
        [NonSerialized, XmlIgnore]
        private string waypoint3FAI;
        [NonSerialized, XmlIgnore]
        private string waypoint4FAI;
        [NonSerialized, XmlIgnore]
        private string waypoint0;
        [NonSerialized, XmlIgnore]
        private string waypoint1;
        [NonSerialized, XmlIgnore]
        private string waypoint2;
        [NonSerialized, XmlIgnore]
        private string waypoint3;
        [NonSerialized, XmlIgnore]
        private string waypoint4;
        [NonSerialized, XmlIgnore]
        private string waypoint5;
        [NonSerialized, XmlIgnore]
        private string waypoint6;

        [Browsable(false)]
        public int SelectedGlider { get { return selectedGlider; } set { selectedGlider = value; } }
        [Browsable(false)]
        public int SelectedCountry { get { return selectedCountry; } set { selectedCountry = value; } }
        [CategoryAttribute("Pilot")]
        public string LastName { get { return lastName; } set { lastName = value; } }
        [CategoryAttribute("Pilot")]
        public string FirstName { get { return firstName; } set { firstName = value; } }
        [CategoryAttribute("Pilot")]
        public DateTime BirthDate { get { return birthDate; } set { birthDate = value; } }
        /// <summary>
        /// Changing the index immediately changes the Points_Classic and Points_FAI strings, since
        /// they are recomputed on every read.
        /// </summary>
        [CategoryAttribute("Glider")]
        public int Index { get { return gliderIndex; } set { gliderIndex = value; } }
        [CategoryAttribute("Glider")]
        public string CallSign { get { return callSign; } set { callSign = value; } }
        [CategoryAttribute("Glider")]
        public bool Motorglider { get { return motorglider; } set { motorglider = value; } }
        [CategoryAttribute("Glider")]
        public CompetitionClass CompetitionClass { get { return competitionClass; } set { competitionClass = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string DepartureAirport_ID { get { return departureAirport; } set { departureAirport = value; } }
        /// <summary>
        /// Date and DepartureAirport_Name have no setter; their values come from the public fields
        /// date and departureAirportName.
        /// </summary>
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Date { get { return date; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string DepartureAirport_Name { get { return departureAirportName; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string EngineShutdown { get { return engineShutdown; } set { engineShutdown = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string TimeDeparture_UTC { get { return departureTime; } set { departureTime = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string TimeFinish_UTC { get { return finishTime; } set { finishTime = value; } }
        /// <summary>
        /// Hidden from the grid, which shows the index-adjusted Points_Classic string instead.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public float RawpointsClassic { get { return rawpointsClassic; } set { rawpointsClassic = value; } }
        /// <summary>
        /// The result is raw points scaled by 100 and divided by the glider index. For example, 500
        /// raw points with index 100 give "500.00", and 500 with index 110 give "454.55". With no
        /// glider index (0) it is empty.
        /// </summary>
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Points_Classic { get { return gliderIndex == 0 ? "" : string.Format("{0:f2}", rawpointsClassic * 100 / gliderIndex); } }
        [Browsable(false), XmlIgnore]
        public float RawpointsFAI { get { return rawpointsFAI; } set { rawpointsFAI = value; } }
        /// <summary>
        /// Uses the same formula as Points_Classic with the FAI raw points. For example, 300 raw
        /// points with index 120 give 300*100/120, shown as "250.00".
        /// </summary>
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string Points_FAI { get { return gliderIndex == 0 ? "" : string.Format("{0:f2}", rawpointsFAI * 100 / gliderIndex); } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string TimeDepartureFAI_UTC { get { return departureTimeFAI; } set { departureTimeFAI = value; } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string TimeFinishFAI_UTC { get { return finishTimeFAI; } set { finishTimeFAI = value; } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string Waypoint0_DepartureFAI { get { return waypoint0FAI; } set { waypoint0FAI = value; } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string Waypoint1FAI { get { return waypoint1FAI; } set { waypoint1FAI = value; } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string Waypoint2FAI { get { return waypoint2FAI; } set { waypoint2FAI = value; } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string Waypoint3FAI { get { return waypoint3FAI; } set { waypoint3FAI = value; } }
        [CategoryAttribute("Task OLC FAI"), XmlIgnore]
        public string Waypoint4_FinishFAI { get { return waypoint4FAI; } set { waypoint4FAI = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint0_Departure { get { return waypoint0; } set { waypoint0 = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint1 { get { return waypoint1; } set { waypoint1 = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint2 { get { return waypoint2; } set { waypoint2 = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint3 { get { return waypoint3; } set { waypoint3 = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint4 { get { return waypoint4; } set { waypoint4 = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint5 { get { return waypoint5; } set { waypoint5 = value; } }
        [CategoryAttribute("Task OLC Classic"), XmlIgnore]
        public string Waypoint6_Finish { get { return waypoint6; } set { waypoint6 = value; } }
    }

    /// <summary>
    /// FAI area drawing options whose setters clamp input to fixed ranges instead of rejecting it.
    /// </summary>
    public class CSFAIArea
    {
        private int width = 1;
        private int opacity = 60;
        private int elevationFt = 5000;

        [CategoryAttribute("FAI Area")]
        public int LineWidth
        {
            get { return width; }
            // Clamped to 1..10, so 0 becomes 1 and 15 becomes 10.
            set { if (value < 1) value = 1; if (value > 10) value = 10; width = value; }
        }
        [CategoryAttribute("FAI Area")]
        public int Opacity
        {
            get { return opacity; }
            // Clamped to 5..255, so 300 becomes 255 and 0 becomes 5.
            set { if (value > 255) value = 255; else if (value < 5) value = 5; opacity = value; }
        }
        [CategoryAttribute("FAI Area")]
        public int ElevationFt
        {
            get { return elevationFt; }
            // Only a lower bound applies: values under 300 become 300, with no upper limit.
            set { if (value < 300) value = 300; elevationFt = value; }
        }
    }

    /// <summary>
    /// Root of the settings tree. Its public fields become child elements in the XML, while the
    /// private menu and window references are not saved.
    /// </summary>
    public class WPSettings
    {
        /// <summary>
        /// These lists start empty in the constructor; XmlSerializer adds loaded entries to them.
        /// </summary>
        public List<string> UserSua;
        public List<string> UserWaypointFiles;
        public List<string> RecentFlights;
        public CUnits Units;
        public CNavaids Navaids;
        public CAirports Airports;
        public CSUserWaypoints UserWaypoints;
        public CSFAIArea FAIArea;
        public CStats Stats;
        public CMisc Misc;
        public CGlider Glider;
        public OLCDeclaration OLCDeclaration;
        /// <summary>
        /// Set only by MergeMenuRecentFlights. AddToMostRecentFlights reads _menuFiles, so a merge
        /// has to have happened first.
        /// </summary>
        private Window3D _window3D;
        private ToolStripMenuItem _menuFiles;

        #region Constructor

        /// <summary>
        /// Creates every group so a fresh instance never has a null section. Elements absent from a
        /// loaded file keep these defaults.
        /// </summary>
        public WPSettings()
        {
            UserSua = new List<string>();
            UserWaypointFiles = new List<string>();
            UserWaypoints = new CSUserWaypoints();
            Units = new CUnits();
            FAIArea = new CSFAIArea();
            Navaids = new CNavaids();
            Airports = new CAirports();
            RecentFlights = new List<string>();
            Stats = new CStats();
            Misc = new CMisc();
            Glider = new CGlider();
            OLCDeclaration = new OLCDeclaration();
        }
        #endregion

        #region MenuFiles
        /// <summary>
        /// Moves or adds File to the end of the recent list, trims the list to five entries and
        /// rebuilds this object's menu items. The list runs oldest first, newest last.
        /// </summary>
        public void AddToMostRecentFlights(string File)
        {
            // Don't store duplicates
            for (int i = 0; i < RecentFlights.Count; i++)
            {
                string s = RecentFlights[i];
                // The string comparison is exact and case-sensitive. Only the first match is
                // removed, which is enough because the list is kept free of duplicates.
                if (s == File)
                {
                    RecentFlights.RemoveAt(i);
                    break;
                }
            }
            // For example, [a,b,c,d,e] plus c becomes [a,b,d,e,c]. Adding f instead gives six
            // entries, so a, the oldest at index 0, is dropped, leaving [b,c,d,e,f].
            RecentFlights.Add(File);
            if (RecentFlights.Count > 5)
                RecentFlights.RemoveAt(0);


            // Delete existing menu items
            List<ToolStripItem> tobedeleted = new List<ToolStripItem>();
            // Only items tagged with this instance are recent-flight entries; any other items in
            // the menu are left in place. They are collected first and removed afterwards, because
            // removing from DropDownItems while enumerating it would break the foreach.
            foreach (ToolStripItem t in _menuFiles.DropDownItems)
            {
                if (t.Tag == this)
                {
                    tobedeleted.Add(t);
                }
            }
            foreach (ToolStripItem t in tobedeleted)
            {
                _menuFiles.DropDownItems.Remove(t);
            }

            // Add all flights
            MergeMenuRecentFlights(_menuFiles, _window3D);
        }

        /// <summary>
        /// Records the menu and window for later rebuilds, then appends one item per recent flight
        /// after any existing entries. It walks the list from the end so the newest flight appears
        /// first.
        /// </summary>
        public void MergeMenuRecentFlights(ToolStripMenuItem menu, Window3D window3D)
        {
            _window3D = window3D;
            _menuFiles = menu;

            if (RecentFlights.Count > 0)
                for (int i = RecentFlights.Count - 1; i >= 0; i--)
                {
                    string s = RecentFlights[i];
                    ToolStripMenuItem t;
                    t = new ToolStripMenuItem(s);
                    t.Click += new EventHandler(RecentFlight_Click);
                    // The Tag marks the item as owned by this settings object, which is how
                    // AddToMostRecentFlights finds the items to remove.
                    t.Tag = this;
                    menu.DropDownItems.Add(t);
                }

        }
        #endregion

        #region Units

        /// <summary>
        /// Each unit getter returns null for any enum value without a case. Callers building labels
        /// would get no unit text in that case.
        /// </summary>
        public string GetStringUnitsDistance()
        {
            switch (Units.Distance)
            {
                case UNITS_DISTANCE.KM: return "km";
                case UNITS_DISTANCE.NM: return "nm";
                case UNITS_DISTANCE.SM: return "sm";
            }
            return null;
        }
        public string GetStringUnitsSpeed()
        {
            switch (Units.Speed)
            {
                case UNITS_SPEED.KMH: return "km/h";
                case UNITS_SPEED.Knots: return "kts";
                case UNITS_SPEED.MPH: return "mph";
            }
            return null;
        }
        /// <summary>
        /// Lift is the unit behind the vario label, hence the different names.
        /// </summary>
        public string GetStringUnitsVario()
        {
            switch (Units.Lift)
            {
                case UNITS_LIFT.MS: return "m/s";
                case UNITS_LIFT.Fpm: return "fpm";
                case UNITS_LIFT.Kts: return "kts";
            }
            return null;
        }
        /// <summary>
        /// The altitude label covers only feet and meters.
        /// </summary>
        public string GetStringUnitsAltitude()
        {
            switch (Units.Altitude)
            {
                case UNITS_ALTITUDE.feet: return "ft";
                case UNITS_ALTITUDE.meters: return "m";
            }
            return null;
        }
        #endregion

        #region RecentFlight_Click
        /// <summary>
        /// The sender is the clicked menu item, whose ToString returns its text, which is the file
        /// path from RecentFlights. That path is passed to logManager.OpenLogFile.
        /// </summary>
        public void RecentFlight_Click(object sender, EventArgs e)
        {
            Program.mf.logManager.OpenLogFile(sender.ToString());
        }
        #endregion

        #region Serialisation

        /// <summary>
        /// Writes the whole tree to FileName, creating or overwriting it. XmlIgnore members and
        /// read-only properties such as the AvDb counts are left out.
        /// </summary>
        public void Serialize(string FileName)
        {
            XmlSerializer SerializerObj = new XmlSerializer(typeof(WPSettings));
            TextWriter WriteFileStream = new StreamWriter(FileName);
            SerializerObj.Serialize(WriteFileStream, this);
            WriteFileStream.Close();
        }
        #endregion
    }
}
