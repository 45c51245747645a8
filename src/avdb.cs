/*
 * Loads a binary aviation database of airports, runways, navaids, waypoints, frequencies, remarks
 * and airspaces (SUAs), merges each country's data into shared static lists, and draws the visible
 * part on a World Wind globe. Startup order matters: Init sets the world, camera data and render
 * object, ReadAv runs once per database file, GenerateDatabase freezes the lists into arrays and
 * builds the QuadSet that FetchPointData fills, and LoadUserWaypointFiles builds a second QuadSet
 * for user waypoints. At run time CAvDbRenderObject.Update queries both QuadSets and SuaDir for
 * the camera's area, Render draws those entries and records their screen rectangles, and
 * PerformSelectionAction hit-tests those rectangles for tooltips and selection. The render object
 * itself is the lock those three methods share, and Closing writes the SUA settings and user
 * waypoint files back to disk.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Windows.Forms;

using WorldWind;
using WorldWind.Renderable;

using System.Xml.Serialization;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ALRITRA
{
    public static class AvDb
    {
        /// <summary>
        /// Camera altitude above which Update clears the visible entries; it is also passed to both
        /// QuadSets as their maximum altitude.
        /// </summary>
        const int RENDER_AVDB_MAX_ALTITUDE = 1000000;
        /// <summary>
        /// Size of the shared vertex buffer globalPoints that Init allocates.
        /// </summary>
        const int MAX_SUA_POINTS = 100000; // might be dynamically allocated
        public static World currentWorld = null;
        /// <summary>
        /// Kept from Init and passed to each QuadSet constructor.
        /// </summary>
        static double distanceAboveSurface;

        const string strInvalidFile = "Corrupted Aviation Database file";

        /// <summary>
        /// Names of the database files ReadAv has read in full, so SetBrowserProps can add nodes
        /// for files loaded before the browser existed.
        /// </summary>
        static private List<string> avdbFiles = null;
        /// <summary>
        /// Filled by LoadUserWaypointFiles; FetchPointDataUserWaypoints, OnUserWaypointCreate and
        /// Closing all walk this list, so it must be set before they run.
        /// </summary>
        static internal List<CUserWaypointFile> userWaypointFiles = null;

        //Globals
        public static string suaconfigFileName;
        /// <summary>
        /// Path of the file that receives waypoints created on the globe; OnUserWaypointCreate
        /// finds that file among the loaded ones by exact string match.
        /// </summary>
        public static string internalWaypointFileName;

        /// <summary>
        /// Also used as the monitor object that guards the visible entry arrays across Update,
        /// Render and PerformSelectionAction.
        /// </summary>
        static public CAvDbRenderObject renderObject; // can be static since we have just one layer
        static public DrawArgs drawArgs;

        /// <summary>
        /// Set by SelectSUA to the airspace the camera was moved to.
        /// </summary>
        public static CSUA selectedSUA;
        public static DateTime selectedSUATime; // time when selectedSUA was selected

        // ref: http://www.faa.gov/air_traffic/publications/atpubs/AIR_TOC.htm
        static List<CAirport> Airports_List = new List<CAirport>();
        /// <summary>
        /// Each accumulator list below grows with every ReadAv call through AddCountryData, and
        /// GenerateDatabase copies each one into its matching public array.
        /// </summary>
        static List<string> AirportNames_List = new List<string>();

        static List<CNavaid> Navaids_List = new List<CNavaid>();
        static List<string> NavaidNames_List = new List<string>();

        static List<CWaypoint> Waypoints_List = new List<CWaypoint>();
        static List<CRunway> Runways_List = new List<CRunway>();
        static List<CAcom> Frequencies_List = new List<CAcom>();
        static List<string> FrequencyHours_List = new List<string>();
        static List<string> RemarkNames_List = new List<string>();
        static List<string> AirportCityNames_List = new List<string>();
        /// <summary>
        /// These arrays stay null until GenerateDatabase runs; after that they are snapshots, so
        /// changes made to the lists later do not show in them.
        /// </summary>
        public static CAirport[] Airports = null;
        public static string[] AirportNames = null;

        public static CNavaid[] Navaids = null;
        public static string[] NavaidNames = null;

        public static CWaypoint[] Waypoints = null;
        public static CRunway[] Runways = null;

        public static CAcom[] Frequencies = null;
        public static string[] FrequencyHours = null;

        public static string[] RemarkNames = null;

        public static string[] AirportCityNames = null;

        public static System.Drawing.Rectangle RectEmpty = new System.Drawing.Rectangle();
        public static Point lastMousePoint = new Point(); // last mouse position (for MouseMove or MouseClick)

        /// <summary>
        /// Vertex buffer of MAX_SUA_POINTS entries created in Init, which also resets
        /// globalPointsIx to 0.
        /// </summary>
        public static CustomVertex.PositionColored[] globalPoints = null;
        public static int globalPointsIx = 0;

        /// <summary>
        /// Absolute file offset of each SUA record, read from the directory block in ReadAv;
        /// country blocks refer to SUAs by their index into this array.
        /// </summary>
        public static int[] SuasFileDir = null;
        /// <summary>
        /// One flag per directory entry, set to 1 once that SUA has been read, so an airspace
        /// listed by several countries is deserialized and added only once per file.
        /// </summary>
        public static byte[] SuasFileDirLoaded = null;

        /// <summary>
        /// Loaded from Settings_SUA.xml in Init and written back in Closing.
        /// </summary>
        public static SuaConfigAll suaConfig = null;

        public static BrowserProps BP = null;

        public static QuadSet quadSet = null;
        public static QuadSet quadSetUserWaypoints = null;
        /// <summary>
        /// Kept in a static field next to the QuadSet it was given to.
        /// </summary>
        static InitializeQuadSetDelegate initDelegateUserWaypoints = null;

        public static CTasks tasks = null;

        /// <summary>
        /// Object of the last clicked point, which is also shown in the property grid;
        /// selectedPointEntryCartesianPoint holds its globe position.
        /// </summary>
        public static object selectedPointEntry;
        public static Microsoft.DirectX.Vector3 selectedPointEntryCartesianPoint;
        /// <summary>
        /// Object under the last click; a selection pass that hits no point sets it back to null.
        /// GetSelectedPointEntryDrag reads it.
        /// </summary>
        static private object selectedPointEntryDrag;

        /// <summary>
        /// Init always leaves suaConfig non-null, so the SUA settings are written at every shutdown
        /// after Init, changed or not.
        /// </summary>
        static public void Closing()
        {
            if (suaConfig != null)
            {
                suaConfig.Serialize(suaconfigFileName);
            }

            if (userWaypointFiles != null)
            {
                foreach (CUserWaypointFile wFile in userWaypointFiles)
                {
                    wFile.Save(); // saves if modified
                }
            }
        }

        // called at WorldWindow load
        static public void Init(World currentWorld_, double distanceAboveSurface_, DrawArgs drawArgs_)
        {
            RectEmpty = new System.Drawing.Rectangle();

            drawArgs = drawArgs_;
            currentWorld = currentWorld_;
            distanceAboveSurface = distanceAboveSurface_;

            // Both paths are built from Form1.ConfigPath, so Form1 must have set it before Init
            // runs.
            suaconfigFileName = System.IO.Path.Combine(Form1.ConfigPath, "Settings_SUA.xml");
            internalWaypointFileName = System.IO.Path.Combine(Form1.ConfigPath, "NewWaypoints.dat");
            //FAA
            globalPoints = new CustomVertex.PositionColored[MAX_SUA_POINTS];
            globalPointsIx = 0;

            // SUA
            XmlSerializer serializer = new XmlSerializer(typeof(SuaConfigAll));
            // Any failure here, such as a missing file, invalid XML or an exception in
            // AfterDeserialization, lands in the catch, which replaces the settings with defaults
            // and discards any partly loaded data.
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(suaconfigFileName, System.IO.FileMode.Open))
                    suaConfig = (SuaConfigAll)serializer.Deserialize(fs);
                // Each SUA entry receives its position in the array, ii, once the whole file has
                // been deserialized.
                for (int ii = 0; ii < suaConfig.sua.Length; ii++) suaConfig.sua[ii].AfterDeserialization(ii);
            }
            catch
            {
                suaConfig = new SuaConfigAll();
            }
            // END SUA

            // final inits after reading all
            renderObject = new CAvDbRenderObject(RENDER_AVDB_MAX_ALTITUDE); // maxDistance?

        } // Init


        //#############
        public static object GetSelectedPointEntry() { return AvDb.selectedPointEntry; }
        public static Vector3 GetSelectedPointEntryCartesianPoint() { return AvDb.selectedPointEntryCartesianPoint; }

        static internal object GetSelectedPointEntryDrag()
        {
            return AvDb.selectedPointEntryDrag;
        }

        public static void SelectPointEntryDrag(object o)
        {
            AvDb.selectedPointEntryDrag = o;
        }
        /// <summary>
        /// Publishes a clicked point: stores its object and globe position, lets the active tasks
        /// react, then shows the object in the property grid and refreshes the grid.
        /// </summary>
        public static void SelectPointEntry(PointEntry pe)
        {
            object o = pe.obj;
            AvDb.selectedPointEntry = o;
            AvDb.selectedPointEntryCartesianPoint = pe.cartesianPoint;
            if (AvDb.tasks != null) AvDb.tasks.OnSelectPointEntry(pe);
            if (Form1.propertyGrid != null)
            {
                Form1.propertyGrid.SelectedObject = o;
                Form1.propertyGrid.Refresh();
            }
        }

        //####
        public static int GetNumberOfLoadedAirports() { return Airports.Length; }
        /// <summary>
        /// These counts are valid only after GenerateDatabase, because the arrays are null before
        /// it runs.
        /// </summary>
        public static int GetNumberOfLoadedRunways() { return Runways.Length; }
        public static int GetNumberOfLoadedNAVs() { return Navaids.Length; }

        // Runs at loading so no need to lock
        public static void GenerateDatabase()
        {
            // Must run after Init and after every ReadAv call. It snapshots the merged lists,
            // closes the SUA directory, builds the QuadSet that FetchPointData fills from these
            // arrays, and registers the render object with the world.
            Airports = Airports_List.ToArray();
            AirportNames = AirportNames_List.ToArray();

            Navaids = Navaids_List.ToArray();
            NavaidNames = NavaidNames_List.ToArray();

            Waypoints = Waypoints_List.ToArray();

            Runways = Runways_List.ToArray();

            Frequencies = Frequencies_List.ToArray();
            FrequencyHours = FrequencyHours_List.ToArray();

            RemarkNames = RemarkNames_List.ToArray();

            AirportCityNames = AirportCityNames_List.ToArray();

            SuaDir.AddingFinished();

            // FetchPointData reads the arrays assigned just above, so they must be set before the
            // QuadSet is built.
            InitializeQuadSetDelegate initDelegate = new InitializeQuadSetDelegate(FetchPointData);
            quadSet = new QuadSet(initDelegate, "AviationDb", currentWorld, distanceAboveSurface, RENDER_AVDB_MAX_ALTITUDE);

            // Once the render object is added, the world starts calling Update, which locks and
            // queries both quadSet and quadSetUserWaypoints. Both must therefore exist by then:
            // quadSet is built just above, and quadSetUserWaypoints is built by
            // LoadUserWaypointFiles.
            currentWorld.RenderableObjects.Add(renderObject);
        }

        /// <summary>
        /// Stores the browser and adds a node for each database file that ReadAv has already
        /// recorded.
        /// </summary>
        public static void SetBrowserProps(BrowserProps bp)
        {
            BP = bp;
            // add all avdb files already loaded earlier
            if (avdbFiles != null)
            {
                foreach (string avdbFileName in avdbFiles)
                    BP.AddNodeAvDb(avdbFileName);
            }
        }

        /// <summary>
        /// Renderable layer that finds, draws and hit-tests the database points and airspaces near
        /// the camera. Update rebuilds _visiblePointEntries and _visiblePolygonEntries, Render
        /// draws them and stores each entry's screen rectangle, and PerformSelectionAction tests
        /// the mouse against those rectangles. All three hold the lock on AvDb.renderObject while
        /// they touch the arrays.
        /// </summary>
        public class CAvDbRenderObject : RenderableObject
        {
            private PointEntry[] _visiblePointEntries;
            private PolygonEntry[] _visiblePolygonEntries;
            /// <summary>
            /// When true, the next Update that gets past the time throttle skips the camera-change
            /// tests and rebuilds; Update then clears the flag.
            /// </summary>
            public bool fForceUpdate;

            /// <summary>
            /// Camera state at the last rebuild; Update compares against it to skip work when the
            /// view has not changed.
            /// </summary>
            private Angle prevUpdateLatitude;
            private Angle prevUpdateLongitude;
            private Angle prevUpdateVrd;
            private double prevUpdateAltitude;
            /// <summary>
            /// Stored squared so Update can compare it against the altitude squared; with 1000000
            /// passed in, it holds 1e12.
            /// </summary>
            protected double m_maximumDistanceSq;
            /// <summary>
            /// Starts at DateTime.MinValue, so the first Update is never throttled.
            /// </summary>
            private DateTime lastUpdateTime;

            public ToolTip tooltip;
            /// <summary>
            /// Set only by the DrawArgs overload of PerformSelectionAction, so the hover altitude
            /// test is skipped until that overload has been called once.
            /// </summary>
            private DrawArgs drawArgs;

            public CAvDbRenderObject(double maximumDisplayAltitude)
                : base("AvDb", AvDb.currentWorld.Position, Quaternion.RotationYawPitchRoll(0, 0, 0))
            {
                m_maximumDistanceSq = maximumDisplayAltitude * maximumDisplayAltitude;
                tooltip = new ToolTip();
                tooltip.AutoPopDelay = 0;
                tooltip.InitialDelay = 0;
                AvDb.lastMousePoint = new Point();
            }

            public override void Initialize(DrawArgs drawArgs)
            {
            }

            public override void Dispose()
            {
            }

            /// <summary>
            /// Handles a click from the world: keeps the DrawArgs, then hit-tests the last mouse
            /// position as a selection rather than a hover.
            /// </summary>
            public override bool PerformSelectionAction(DrawArgs drawArgs)
            {
                this.drawArgs = drawArgs;
                return PerformSelectionAction(DrawArgs.LastMousePosition, false);
            }

            /// <summary>
            /// Returns true when P falls inside the screen rectangle of a visible point or
            /// airspace. On hover, only airports and user waypoints get a tooltip; on a click, the
            /// point becomes both the selection and the drag object. Points are tested before
            /// airspaces, and the first hit in array order wins.
            /// </summary>
            public bool PerformSelectionAction(Point P, bool fOnMouseMove)
            {
                // Hover tests below an altitude of 350000 are skipped and report no hit.
                if (fOnMouseMove && drawArgs != null && drawArgs.WorldCamera.Altitude < 350000)
                    return false;

                // This is the same lock that Update and Render hold, so the arrays and their
                // rectangles cannot be replaced during the loops below; each return path releases
                // it.
                System.Threading.Monitor.Enter(AvDb.renderObject);
                if (_visiblePointEntries != null)
                {
                    foreach (PointEntry pe in _visiblePointEntries)
                    {
                        System.Drawing.Rectangle rect = pe.rect;
                        // pe.rect holds whatever the last Render stored, so hits follow the frame
                        // that was last drawn.
                        if (rect.Contains(P))
                        {
                            if (fOnMouseMove)
                            {
                                if (pe.obj is CAirport)
                                {
                                    CAirport airport = (CAirport)pe.obj;
                                    tooltip.SetToolTip(Program.mf.window3D.worldWindow, String.Format("{0} ({1})", airport.AirportName, airport.Identifier));
                                }
                                else if (pe.obj is CUserWpt)
                                {
                                    CUserWpt userWpt = (CUserWpt)pe.obj;
                                    tooltip.SetToolTip(Program.mf.window3D.worldWindow, String.Format("{0} ({1})", userWpt.Name, userWpt.ID));
                                }
                            }
                            else
                            {
                                AvDb.SelectPointEntry(pe);
                                AvDb.SelectPointEntryDrag(pe.obj);
                            }
                            System.Threading.Monitor.Exit(AvDb.renderObject);
                            return true;
                        }
                    }
                    // No point was hit, so the drag object and all tooltips are cleared before the
                    // airspaces are tested.
                    AvDb.SelectPointEntryDrag(null);
                    tooltip.RemoveAll();
                }

                // Airspaces are reached only when no point matched, because a point hit returns
                // above.
                if (_visiblePolygonEntries != null)
                {
                    foreach (PolygonEntry pg in _visiblePolygonEntries)
                    {
                        System.Drawing.Rectangle rect = pg.rect;
                        // An airspace hit selects its node under "Airspace" in the browser on
                        // hover as well as on a click.
                        if (rect.Contains(P))
                        {
                            AvDb.SelectTreeNode(pg.obj, "Airspace");
                            System.Threading.Monitor.Exit(AvDb.renderObject);
                            return true;
                        }
                    }
                }
                System.Threading.Monitor.Exit(AvDb.renderObject);
                return false;
            }

            /// <summary>
            /// Rebuilds the visible entries at most once every 1.5 seconds. Unless forced, it waits
            /// until the camera altitude is within 10% of the target, skips unchanged views, and
            /// clears everything above the maximum altitude. Otherwise it queries both QuadSets
            /// over a square around the camera and SuaDir over a half-size square, and it publishes
            /// the result only when the altitude is within 5% of the target.
            /// </summary>
            public override void Update(DrawArgs drawArgs)
            {
                TimeSpan sinceLastUpdate = DateTime.Now.Subtract(lastUpdateTime);
                if (sinceLastUpdate.TotalMilliseconds < 1500) return;
                lastUpdateTime = DateTime.Now;

                Angle vrd = drawArgs.WorldCamera.ViewRange;
                // Example: a target of 200000 gives an altitude tolerance of 20000 and a moving
                // tolerance of 10000. At an altitude of 215000 the rebuild runs but is not
                // published. At 225000 an unforced update returns early, while a forced one still
                // rebuilds without publishing.
                double altitudeTolerance = drawArgs.WorldCamera.TargetAltitude * 0.1f;
                double movingTolerance = drawArgs.WorldCamera.TargetAltitude * 0.05f;

                // camera still moving: compute but don't publish the new entries
                bool fMoving = false;
                if (Math.Abs(drawArgs.WorldCamera.Altitude - drawArgs.WorldCamera.TargetAltitude) > movingTolerance)
                    fMoving = true;

                if (!fForceUpdate)
                {
                    if (Math.Abs(drawArgs.WorldCamera.Altitude - drawArgs.WorldCamera.TargetAltitude) > altitudeTolerance)
                        return;

                    // When the camera is at the same position, a rebuild happens only if the view
                    // range has grown and the altitude has moved by 50 or more since the last
                    // rebuild.
                    if (prevUpdateLatitude == drawArgs.WorldCamera.Latitude && prevUpdateLongitude == drawArgs.WorldCamera.Longitude)
                    {
                        if (vrd == prevUpdateVrd || vrd < prevUpdateVrd)
                            return;
                        if (Math.Abs(prevUpdateAltitude - drawArgs.WorldCamera.Altitude) < 50)
                            return;
                    }

                    // Above the maximum altitude the entries are dropped, and prevUpdateVrd is set
                    // to zero so that coming back down over the same spot counts as a larger view
                    // range.
                    if (drawArgs.WorldCamera.Altitude * drawArgs.WorldCamera.Altitude > m_maximumDistanceSq)
                    {
                        prevUpdateVrd = Angle.Zero;
                        System.Threading.Monitor.Enter(AvDb.renderObject);
                        _visiblePointEntries = null;
                        _visiblePolygonEntries = null;
                        System.Threading.Monitor.Exit(AvDb.renderObject);
                        return;
                    }
                }

                // The camera state is recorded before the query, even when the result is later
                // left unpublished because the camera is still moving.
                fForceUpdate = false;
                prevUpdateAltitude = drawArgs.WorldCamera.Altitude;
                prevUpdateVrd = vrd;
                prevUpdateLatitude = drawArgs.WorldCamera.Latitude;
                prevUpdateLongitude = drawArgs.WorldCamera.Longitude;

                // Example: a camera at 40 N, 100 W with a 10 degree view range gives south 30,
                // north 50, west -110 and east -90. Latitude is clamped to ±90, but longitude is
                // passed on unclamped.
                double viewRange = vrd.Degrees;
                double north = drawArgs.WorldCamera.Latitude.Degrees + viewRange;
                if (north > 90) north = 90;
                double south = drawArgs.WorldCamera.Latitude.Degrees - viewRange;
                if (south < -90) south = -90;
                double east = drawArgs.WorldCamera.Longitude.Degrees + viewRange;
                double west = drawArgs.WorldCamera.Longitude.Degrees - viewRange;

                System.Collections.ArrayList pointEntries = new System.Collections.ArrayList();
                System.Collections.ArrayList polygonEntries = new System.Collections.ArrayList();

                // Each QuadSet is locked on itself during its query; LoadUserWaypointFiles takes
                // the same user waypoint lock while it reloads.
                System.Threading.Monitor.Enter(AvDb.quadSet);
                AvDb.quadSet.Update(drawArgs, pointEntries, south, north, west, east);
                System.Threading.Monitor.Exit(AvDb.quadSet);

                System.Threading.Monitor.Enter(AvDb.quadSetUserWaypoints);
                AvDb.quadSetUserWaypoints.Update(drawArgs, pointEntries, south, north, west, east);
                System.Threading.Monitor.Exit(AvDb.quadSetUserWaypoints);
                // The browser receives the point list on every rebuild, including rebuilds left
                // unpublished because the camera is moving.
                AvDb.UpdateUIForVisiblePointEntries(pointEntries);

                // airspaces use a smaller area
                double halfRange = viewRange * 0.5;
                // With the 10 degree example, the airspace box runs from 35 to 45 latitude and
                // from -105 to -95 longitude.
                north = drawArgs.WorldCamera.Latitude.Degrees + halfRange;
                if (north > 90) north = 90;
                south = drawArgs.WorldCamera.Latitude.Degrees - halfRange;
                if (south < -90) south = -90;
                east = drawArgs.WorldCamera.Longitude.Degrees + halfRange;
                west = drawArgs.WorldCamera.Longitude.Degrees - halfRange;

                SuaDir.Update(drawArgs, polygonEntries, south, north, west, east);

                // Both arrays are replaced together under the lock; until the next Render, the new
                // entries carry whatever rectangles the queries gave them.
                if (!fMoving)
                {
                    System.Threading.Monitor.Enter(AvDb.renderObject);
                    _visiblePointEntries = new PointEntry[pointEntries.Count];
                    pointEntries.CopyTo(_visiblePointEntries);
                    _visiblePolygonEntries = new PolygonEntry[polygonEntries.Count];
                    polygonEntries.CopyTo(_visiblePolygonEntries);
                    System.Threading.Monitor.Exit(AvDb.renderObject);
                }
            }

            /// <summary>
            /// Task graphics are drawn at any altitude, but database entries only at 1300000 and
            /// below. Each entry's Render returns the screen rectangle that PerformSelectionAction
            /// later tests, so the result is written back into the array element.
            /// </summary>
            public override void Render(DrawArgs drawArgs)
            {
                if (AvDb.tasks != null) AvDb.tasks.Render(drawArgs);

                if (drawArgs.WorldCamera.Altitude > 1300000) return;

                System.Threading.Monitor.Enter(AvDb.renderObject);
                if (_visiblePointEntries != null)
                {
                    for (int i = 0; i < _visiblePointEntries.Length; i++)
                    {
                        PointEntry pe = _visiblePointEntries[i];
                        // The type of pe.obj selects the renderer; an object of any other type is
                        // skipped and keeps its old rectangle.
                        if (pe.obj is CWaypoint)
                            _visiblePointEntries[i].rect = ((CWaypoint)pe.obj).Render(drawArgs, pe.cartesianPoint);
                        else if (pe.obj is CNavaid)
                            _visiblePointEntries[i].rect = ((CNavaid)pe.obj).Render(drawArgs, pe.cartesianPoint);
                        else if (pe.obj is CAirport)
                            _visiblePointEntries[i].rect = ((CAirport)pe.obj).Render(drawArgs, pe.cartesianPoint);
                        else if (pe.obj is CUserWpt)
                            _visiblePointEntries[i].rect = ((CUserWpt)pe.obj).Render(drawArgs, pe.cartesianPoint);
                    }
                }

                if (_visiblePolygonEntries != null)
                {
                    for (int i = 0; i < _visiblePolygonEntries.Length; i++)
                    {
                        // Only CSUA objects are drawn, and each one's rectangle comes from its own
                        // Render without a globe point.
                        PolygonEntry pg = _visiblePolygonEntries[i];
                        if (pg.obj is CSUA)
                            _visiblePolygonEntries[i].rect = ((CSUA)pg.obj).Render(drawArgs);
                    }
                }
                System.Threading.Monitor.Exit(AvDb.renderObject);
            }
        }

        /// <summary>
        /// Holds one country's blocks as ReadCountryBinary reads them, before AddCountryData merges
        /// them. A list stays null if its block is missing from the file, and element 0 of each
        /// list is a placeholder that the merge drops.
        /// </summary>
        public class CountryData
        {
            public List<CAirport> Airports = null;
            public List<string> AirportNames = null;
            public List<string> AirportCityNames = null;

            public List<CRunway> Runways = null;

            public List<CNavaid> Navaids = null;
            public List<string> NavaidNames = null;

            public List<CWaypoint> Waypoints = null;

            public List<CAcom> Frequencies = null;
            public List<string> FrequencyHours = null;

            public List<string> RemarkNames = null;

            /// <summary>
            /// SUA indices into AvDb.SuasFileDir, read from the SUA pointer block.
            /// </summary>
            public ushort[] iSuas = null;

            /// <summary>
            /// Reads an Int count followed by that many records, each holding the common base
            /// fields; a count of 0 gives an empty list, not null.
            /// </summary>
            public void DeserializeWaypointList(BufferedStream inp)
            {
                int nWaypoints = CDeserialize.Int(inp);
                Waypoints = new List<CWaypoint>();
                Waypoints.Capacity = nWaypoints;

                for (int iX = 0; iX < nWaypoints; iX++)
                {
                    CWaypoint Wpt = new CWaypoint();
                    DeserializeVfrBase(Wpt, inp);
                    Waypoints.Add(Wpt);
                }
            }

            /// <summary>
            /// Each navaid record holds the base fields, 4 skipped bytes, a Double frequency, a
            /// Short type and 6 more skipped bytes. Every byte must be consumed so the stream stays
            /// aligned for the next record.
            /// </summary>
            public void DeserializeNavaidList(BufferedStream inp)
            {
                int nNAVs = CDeserialize.Int(inp);
                Navaids = new List<CNavaid>();
                Navaids.Capacity = nNAVs;

                for (int iX = 0; iX < nNAVs; iX++)
                {
                    CNavaid N = new CNavaid();
                    DeserializeVfrBase(N, inp);

                    #region read unused
                    inp.ReadByte();
                    inp.ReadByte();
                    inp.ReadByte();
                    inp.ReadByte();
                    N.m_Frequency = CDeserialize.Double(inp);
                    N.m_Type = (ushort)CDeserialize.Short(inp);
                    #endregion

                    #region read unused(long version as used by Vatsim)
                    inp.ReadByte();
                    inp.ReadByte();
                    inp.ReadByte();
                    inp.ReadByte();
                    inp.ReadByte();
                    inp.ReadByte();
                    #endregion

                    Navaids.Add(N);
                }
            }

            /// <summary>
            /// Each record holds an Int ID, a Short comm type, a Short hours index and a
            /// 16-character frequency field; AddCountryData shifts the hours index, m_iAcomRemarks,
            /// by the merged hours count.
            /// </summary>
            public void DeserializeFrequencyArray(BufferedStream inp)
            {
                int nItems = CDeserialize.Int(inp);
                Frequencies = new List<CAcom>();
                Frequencies.Capacity = nItems;

                for (int iX = 0; iX < nItems; iX++)
                {
                    CAcom A = new CAcom();
                    A.m_ID = (uint)CDeserialize.Int(inp);
                    A.m_CommType = (CAcom.COMM_TYPE)CDeserialize.Short(inp);
                    A.m_iAcomRemarks = (ushort)CDeserialize.Short(inp);
                    A.aFrequency = CDeserialize.Str(16, inp);
                    Frequencies.Add(A);
                }
            }

            /// <summary>
            /// Each record holds an Int ID, a Short length, width and surface bytes, and then two
            /// ends, each with a coordinate, a 4-character sign and an 8-character lights field.
            /// </summary>
            public void DeserializeRunwayArray(BufferedStream inp)
            {
                int nItems = CDeserialize.Int(inp);
                Runways = new List<CRunway>();
                Runways.Capacity = nItems;

                for (int iX = 0; iX < nItems; iX++)
                {
                    CRunway R = new CRunway();
                    R.m_ID = (uint)CDeserialize.Int(inp);
                    R.m_Length = (ushort)CDeserialize.Short(inp);
                    // ReadByte returns -1 at the end of the stream, and the byte cast turns that
                    // into 255.
                    R.m_Width = (byte)inp.ReadByte();
                    R.m_Surface = (byte)inp.ReadByte();

                    // The two array elements are filled in place, one for each runway end.
                    R.m_End = new CRunwayEnd[2];
                    R.m_End[0].m_C.Deserialize(inp);
                    R.m_End[0].m_Sign = CDeserialize.Str(4, inp);
                    R.m_End[0].m_Lights = CDeserialize.Str(8, inp);

                    R.m_End[1].m_C.Deserialize(inp);
                    R.m_End[1].m_Sign = CDeserialize.Str(4, inp);
                    R.m_End[1].m_Lights = CDeserialize.Str(8, inp);

                    Runways.Add(R);
                }
            }

            /// <summary>
            /// Common prefix of waypoint, navaid and airport records; the state is read as an Int
            /// and narrowed to ushort.
            /// </summary>
            private void DeserializeVfrBase(CVfrBase V, BufferedStream inp)
            {
                V.m_C.Deserialize(inp);
                V.m_IDENT = CDeserialize.Str(6, inp);
                V.m_Country = CDeserialize.Str(2, inp);
                V.m_State = (ushort) CDeserialize.Int(inp);
            }

            /// <summary>
            /// After the base fields the record holds an Int ID, a Float variation, the airport
            /// flags, a 4-character fuels field, a Short elevation, six Short first/last indices
            /// into runways, comms and remarks, and 2 trailing bytes. The indices refer to this
            /// country's lists, with 0 meaning none, and AddCountryData rebases them.
            /// </summary>
            public CAirport DeserializeAirport(BufferedStream inp)
            {
                CAirport A = new CAirport();
                DeserializeVfrBase(A, inp);
                A.m_ID = (uint) CDeserialize.Int(inp);

                A.m_Variation = CDeserialize.Float(inp);
                A.m_Flags = CDeserialize.AirportFlags(inp);
                A.m_Fuels = CDeserialize.Str(4, inp);
                A.m_Elevation = CDeserialize.Short(inp);

                A.m_FirstRunway = (ushort) CDeserialize.Short(inp);
                A.m_LastRunway = (ushort) CDeserialize.Short(inp);
                A.m_FirstComm = (ushort) CDeserialize.Short(inp);
                A.m_LastComm = (ushort) CDeserialize.Short(inp);
                A.m_FirstRem = (ushort) CDeserialize.Short(inp);
                A.m_LastRem = (ushort) CDeserialize.Short(inp);

                inp.ReadByte();
                inp.ReadByte();

                return A;
            }

            public void DeserializeAirportList(BufferedStream inp)
            {
                int nAirports = CDeserialize.Int(inp);

                Airports = new List<CAirport>();
                Airports.Capacity = nAirports;
                for (int iX = 0; iX < nAirports; iX++)
                    Airports.Add(DeserializeAirport(inp));
            }
        }

        /// <summary>
        /// Directory entry for one country; m_FileOffset is the absolute stream position of its
        /// block, which ReadCountryBinary seeks to.
        /// </summary>
        public struct CCountry
        {
            public string m_Name;
            public string m_ProvinceName;

            public int m_FileOffset;
            public string m_Country;
            public string m_Province;
            public ushort m_wProvince; // same as m_Province except in shorts
            
            public bool m_fEnabled;
        }


        /// <summary>
        /// Reads the country directory: an Int count, then for each country a 24-character and a
        /// 16-character name, an Int offset, two 2-character codes, a Short province and a Short
        /// enabled flag, where any nonzero value means true.
        /// </summary>
        private static CCountry[] DeserializeCountryArray(BufferedStream inp)
        {
            int nCountries = CDeserialize.Int(inp);
            CCountry[] CArray = new CCountry[nCountries];

            for (int iX = 0; iX < nCountries; iX++)
            {
                CArray[iX].m_Name = CDeserialize.Str(24, inp);
                CArray[iX].m_ProvinceName = CDeserialize.Str(16, inp);
                CArray[iX].m_FileOffset = CDeserialize.Int(inp);
                CArray[iX].m_Country = CDeserialize.Str(2, inp);
                CArray[iX].m_Province = CDeserialize.Str(2, inp);
                CArray[iX].m_wProvince = (ushort)CDeserialize.Short(inp);
                int iEnabled = CDeserialize.Short(inp);
                CArray[iX].m_fEnabled = (iEnabled==0)?false:true;
            }
            return CArray;
        }

        /// <summary>
        /// Seeks to the country's block, checks its header tag, then reads tagged blocks in any
        /// order until the end tag. A wrong seek position, a wrong header or an unknown tag throws
        /// the invalid-file exception, so one bad country aborts the whole file.
        /// </summary>
        private static CountryData ReadCountryBinary(CCountry CY, BufferedStream inp)
        {
            CountryData Result = new CountryData();

            long pos = inp.Seek(CY.m_FileOffset, SeekOrigin.Begin);
            if (pos != CY.m_FileOffset)
            {
                throw new Exception(strInvalidFile);
            }

            int iType = CDeserialize.Int(inp);
            if (iType != CSerialize.TYPE_COUNTRY_HEADER)
            {
                throw new Exception(strInvalidFile);
            }

            while (true)
            {
                iType = CDeserialize.Int(inp);
                switch (iType)
                {
                    case CSerialize.TYPE_AIRPORT_ARRAY:
                        Result.DeserializeAirportList(inp);
                        break;

                    case CSerialize.TYPE_AIRPORT_NAME_ARRAY:
                        // Name lists are read whole; their element 0 is a placeholder that
                        // AddCountryData drops.
                        Result.AirportNames = CDeserialize.StringList(inp);
                        break;

                    case CSerialize.TYPE_CITY_NAME_ARRAY:
                        Result.AirportCityNames = CDeserialize.StringList(inp);
                        break;


                    case CSerialize.TYPE_RUNWAY_ARRAY:
                        Result.DeserializeRunwayArray(inp);
                        break;

                    case CSerialize.TYPE_ACOM_ARRAY:
                        Result.DeserializeFrequencyArray(inp);
                        break;

                    case CSerialize.TYPE_ACOM_HOURS_ARRAY:
                        Result.FrequencyHours = CDeserialize.StringList(inp);
                        break;

                    case CSerialize.TYPE_NAV_ARRAY:
                        Result.DeserializeNavaidList(inp);
                        break;

                    case CSerialize.TYPE_NAV_NAME_ARRAY:
                        Result.NavaidNames = CDeserialize.StringList(inp);
                        break;

                    case CSerialize.TYPE_WAYPOINT_ARRAY:
                        Result.DeserializeWaypointList(inp);                        
                        break;

                    case CSerialize.TYPE_REMARK_NAME_ARRAY:
                        Result.RemarkNames = CDeserialize.StringList(inp);
                        break;

                    case CSerialize.TYPE_SUA_POINTERS:
                        Result.iSuas = CDeserialize.UShortArray(inp);
                        break;

                    case CSerialize.TYPE_COUNTRY_END:
                        return Result;

                    default:
                        throw new Exception(strInvalidFile);
                }
            }
        }

        /// <summary>
        /// Reads one database file: a 512-byte header that is skipped, the country directory, the
        /// SUA directory, then each country block with its SUAs, merging each country into the
        /// static lists. If anything throws, the stream is still closed but the file name is not
        /// recorded, and countries merged before the failure stay in the lists.
        /// </summary>
        public static void ReadAv(string FileName)
        {
            Stream S = File.OpenRead(FileName);
            BufferedStream BS = new BufferedStream(S);
            try
            {
                byte[] ver = new byte[512];
                BS.Read(ver, 0, 512);

                CCountry[] CL= DeserializeCountryArray(BS);

                // The SUA directory must directly follow the country directory; any other tag
                // rejects the file.
                int iType = CDeserialize.Int(BS);
                if (iType != CSerialize.TYPE_SUA_DIR)
                {
                    throw new Exception("Invalid Aviation Db file.");
                }

                SuasFileDir = CDeserialize.IntArray(BS);
                // The flags are created anew for each file, so an SUA read from an earlier file is
                // read again if a later file lists it.
                SuasFileDirLoaded = new byte[SuasFileDir.Length];

                int iIxx = 0;
                while (iIxx<SuasFileDirLoaded.Length)
                {
                    SuasFileDirLoaded[iIxx++] = 0;
                }

                // Every directory entry is read, whatever its m_fEnabled value. ReadCountryBinary
                // seeks to each country's own offset, so the order of the blocks in the file does
                // not matter.
                foreach (CCountry C in CL)
                {
                    CountryData CD = ReadCountryBinary(C, BS);

                    // SUAs
                    // now using  singleton pattern to add already loaded
                    if (CD.iSuas != null)
                    {
                        for (int ii = 0; ii < CD.iSuas.Length; ii++)
                        {
                            int iCurr = CD.iSuas[ii];
                            // An SUA pointer past the end of the directory is skipped; the rest of
                            // the country and the file are still read.
                            if (iCurr >= SuasFileDir.Length) continue; // this happens
                            if (SuasFileDirLoaded[iCurr] != 0) continue;

                            // Seeking here leaves the country block, which ReadCountryBinary has
                            // already read in full, and the next country seeks to its own offset.
                            long suaSeek = SuasFileDir[iCurr];
                            long pos = BS.Seek(suaSeek, SeekOrigin.Begin);
                            if (pos != suaSeek)
                            {
                                throw new Exception(strInvalidFile);
                            }
                            CSUA sua = new CSUA();
                            sua.Deserialize(BS);
                            SuasFileDirLoaded[iCurr] = 1;
                            SuaDir.Add(sua);
                        }
                    } // if CD.iSuas

                    AddCountryData(CD);
                }
            }
            finally
            {
                BS.Close();
            }

            // The file is recorded only after a full read, because an exception leaves the method
            // before this point.
            if (null == avdbFiles)
            {
                avdbFiles = new List<string>();
            }
            avdbFiles.Add(FileName);
        }  // ReadAv

        // Add the data just read to the database
        private static void AddCountryData(CountryData CD)
        {
            // These are the list counts before the merge, used to rebase this country's indices.
            // Each is cast through ushort, so it wraps once a merged list passes 65535 entries,
            // matching the ushort index fields it feeds.
            uint iAirport = (ushort)Airports_List.Count;
            uint iRunway = (ushort)Runways_List.Count;
            uint iNavaid = (ushort)NavaidNames_List.Count;
            uint iAcom = (ushort)Frequencies_List.Count;
            uint iHours = (ushort)FrequencyHours_List.Count;
            uint iRemark = (ushort)RemarkNames_List.Count;
            uint iWaypoint = (ushort)Waypoints_List.Count;
            
            // list of airports associated with names; ignore 1st item
            if (CD.AirportNames.Count > 0) 
            {
                CD.AirportNames.RemoveAt(0); 
                AirportNames_List.AddRange(CD.AirportNames); // is a list of strings
            }

            // ignore 1st element, rest combine
            if (CD.AirportCityNames.Count > 0)
            {
                CD.AirportCityNames.RemoveAt(0);
                AirportCityNames_List.AddRange(CD.AirportCityNames);
            }

            // first get rid of the irrelevant 1st element
            // then make index references continue previous index count
            #region runways
            if (CD.Runways.Count > 0)
            {
                // Dropping element 0 keeps the runway order, so a file index r of 1 or more lands
                // at iRunway + r - 1.
                CD.Runways.RemoveAt(0);
                Runways_List.AddRange(CD.Runways);
            }
            #endregion

            #region airports
            if (CD.Airports.Count > 0)
            {
                // Dropping element 0 here is what makes the -1 in the rebases below line up.
                CD.Airports.RemoveAt(0);

                for (int j = 0; j < CD.Airports.Count; j++)
                {
                    CAirport APA = CD.Airports[j];
                    // Airport positions continue from the merged count: with 500 airports already
                    // held, this country's first airport gets index 500.
                    APA.m_index = (ushort)(iAirport + j);

                    // all 3 are a pointer into Runways;  -1 to discount the 1st element
                    // we could do it also when saving but then we would have duplicates
                    if (APA.m_FirstRunway != 0)
                    {
                        // Example: with 120 runways merged earlier, first and last indices 3 and 4
                        // become 122 and 123, the positions of file runways 3 and 4 after element
                        // 0 is dropped and the list is appended. A first index of 0 means none,
                        // and both indices are then left unchanged.
                        APA.m_FirstRunway = (ushort)(APA.m_FirstRunway - 1 + iRunway);
                        APA.m_LastRunway = (ushort)(APA.m_LastRunway - 1 + iRunway);
                    }

                    // all 3 are a pointer into Acom;  -1 to discount the 1st element
                    // we could do it also when saving but then we would have duplicates
                    if (APA.m_FirstComm != 0)
                    {
                        APA.m_FirstComm = (ushort)(APA.m_FirstComm - 1 + iAcom);
                        APA.m_LastComm = (ushort)(APA.m_LastComm - 1 + iAcom);
                    }


                    // all 3 are a pointer into Remarks;  -1 to discount the 1st element
                    // we could do it also when saving but then we would have duplicates
                    if (APA.m_FirstRem != 0)
                    {
                        APA.m_FirstRem = (ushort)(APA.m_FirstRem - 1 + iRemark);
                        APA.m_LastRem = (ushort)(APA.m_LastRem - 1 + iRemark);
                    }
                }
                Airports_List.AddRange(CD.Airports);
            }
            #endregion

            #region VORs
            if (CD.Navaids.Count > 0)
            {
                // Names and navaids both lose element 0, so name j and navaid j stay paired after
                // the merge; navaid indices continue from the merged name count.
                CD.NavaidNames.RemoveAt(0);
                CD.Navaids.RemoveAt(0);
                for (int j = 0; j < CD.Navaids.Count; j++)
                {
                    CNavaid VORn = CD.Navaids[j];
                    VORn.m_index = (ushort)(iNavaid + j);
                }
                Navaids_List.AddRange(CD.Navaids);
                NavaidNames_List.AddRange(CD.NavaidNames);
            }
            #endregion

            #region Frequencies
            // The hours list keeps its placeholder, so a file's hours index h lands at h plus the
            // count already held, and 0 still means none. The frequency and remark lists are
            // trimmed without a Count check: a country block missing these arrays leaves them
            // null, and an empty one makes RemoveAt(0) throw.
            FrequencyHours_List.AddRange(CD.FrequencyHours);

            // Only nonzero hours indices are shifted, so 0 still means none; the shift depends
            // only on iHours, so doing it before the RemoveAt below changes nothing.
            for (int j = 0; j < CD.Frequencies.Count; j++)
            {
                    CAcom AC = CD.Frequencies[j];
                    if (AC.m_iAcomRemarks != 0) 
                    {
                        AC.m_iAcomRemarks = (ushort)(AC.m_iAcomRemarks + iHours);
                    }
            }
            CD.Frequencies.RemoveAt(0);
            Frequencies_List.AddRange(CD.Frequencies);
            #endregion

            #region Remarks
            // Airport remark indices were rebased with iRemark minus one to match this drop.
            CD.RemarkNames.RemoveAt(0);
            RemarkNames_List.AddRange(CD.RemarkNames);
            #endregion

            #region Waypoints
            if (CD.Waypoints.Count > 0)
            {
                CD.Waypoints.RemoveAt(0);
                for (int j = 0; j < CD.Waypoints.Count; j++)
                {
                    CWaypoint Wpt = CD.Waypoints[j];
                    // Waypoint indices continue from the merged count, the same way as airport
                    // indices.
                    Wpt.m_index = (ushort)(iWaypoint + j);
                }
                Waypoints_List.AddRange(CD.Waypoints);
            }
            #endregion
        }  //AddCountryData             


        static private void FetchPointDataUserWaypoints(QuadSet Q)
        {
            // This is run by the QuadSet as its init delegate. It needs userWaypointFiles to be
            // set, which LoadUserWaypointFiles does before creating the set. The set is emptied
            // first: a file added before this first run has put its points there already.
            Q.Reset();
            // Files with no waypoints are skipped; each waypoint's globe position uses its stored
            // altitude as given.
            foreach (CUserWaypointFile wptFile in AvDb.userWaypointFiles)
            {
                if (wptFile.UserWaypoints_List.Count == 0) continue;
                foreach (CUserWpt U in wptFile.UserWaypoints_List)
                {
                    PointEntry pe = new PointEntry();
                    pe.C = U.m_C;
                    pe.obj = U;
                    pe.cartesianPoint = MathEngine.SphericalToCartesian(U.m_C.dLat, U.m_C.dLon, U.altitude);
                    Q.Add(pe);
                }
            }
        }
        /// <summary>
        /// Fills the database QuadSet from the arrays GenerateDatabase built: navaids at the
        /// equatorial radius, airports at the radius plus their scaled and exaggerated elevation,
        /// and waypoints at CWaypoint.m_Altitude. The airport and waypoint blocks sit inside the
        /// navaid null check, so all three are added only when Navaids is set, which
        /// GenerateDatabase always does.
        /// </summary>
        static private void FetchPointData(QuadSet Q)
        {
            if (AvDb.Navaids != null)
            {
                foreach (CNavaid Nav in AvDb.Navaids)
                {
                    PointEntry pe = new PointEntry();
                    pe.C = Nav.m_C;
                    pe.obj = Nav;
                    float localAltitude = 0.0f; // can be airport height
                    float altitude = (float)(currentWorld.EquatorialRadius + World.Settings.VerticalExaggeration * localAltitude);
                    pe.cartesianPoint = MathEngine.SphericalToCartesian(Nav.m_C.dLat, Nav.m_C.dLon, altitude);
                    Q.Add(pe);
                }

                if (AvDb.Airports != null)
                {
                    foreach (CAirport AP in AvDb.Airports)
                    {
                        PointEntry pe = new PointEntry();
                        pe.C = AP.m_C;
                        pe.obj = AP;
                        // The elevation is scaled by this constant, multiplied by the vertical
                        // exaggeration and added to the equatorial radius; the result is also
                        // stored on the airport as _altitude.
                        float localAltitude = (float)(AP.m_Elevation * 0.30480370641307); // can be airport height
                        AP._altitude = (float)(currentWorld.EquatorialRadius + World.Settings.VerticalExaggeration * localAltitude);
                        pe.cartesianPoint = MathEngine.SphericalToCartesian(AP.m_C.dLat, AP.m_C.dLon, AP._altitude);
                        Q.Add(pe);
                    }
                }

                if (AvDb.Waypoints != null)
                {
                    foreach (CWaypoint AP in AvDb.Waypoints)
                    {
                        PointEntry pe = new PointEntry();
                        pe.C = AP.m_C;
                        pe.obj = AP;
                        pe.cartesianPoint = MathEngine.SphericalToCartesian(AP.m_C.dLat, AP.m_C.dLon, CWaypoint.m_Altitude);
                        Q.Add(pe);
                    }
                }
            }
        } // FetchPointData

        /// <summary>
        /// Moves the camera over a position, first lifting it to 4000 above the terrain if it sits
        /// below the exaggerated ground height there. Example: ground at 1500 with an exaggeration
        /// of 2 gives 3000; a camera at 2500 is raised to 7000, while one at 8000 takes the other
        /// branch, which passes NaN for the altitude.
        /// </summary>
        static internal void GoTo(double dLat, double dLon)
        {
            // Nothing happens until Init has stored drawArgs.
            if (drawArgs != null)
            {
                // if the camera height is lower than the terrain height then change the camera altitude
                double dAltitude = Elevation.GetElevationAtMeters(dLat, dLon) * World.Settings.VerticalExaggeration;
                const double dHeightAboveTerrain = 4000;

                if (drawArgs.WorldCamera.Altitude < dAltitude)
                {
                    drawArgs.WorldCamera.Altitude = dAltitude + dHeightAboveTerrain;
                    drawArgs.WorldCamera.SetPosition(dLat, dLon, 0, drawArgs.WorldCamera.Altitude, Double.NaN, 0);
                }
                else
                {
                    drawArgs.WorldCamera.SetPosition(dLat, dLon, 0, Double.NaN, Double.NaN, 0);
                }
            }
        }

                
        /// <summary>
        /// Only a CAirport moves the camera; any other object is ignored.
        /// </summary>
        static internal void SelectAirport(object o)
        {
            if (o is CAirport)
            {
                CAirport airport = (CAirport)o;
                if (AvDb.drawArgs != null) AvDb.drawArgs.WorldCamera.SetPosition(airport.m_C.dLat, airport.m_C.dLon, 0, Double.NaN, Double.NaN, 0);
            }
        }

        /// <summary>
        /// Records the selected airspace and the time it was selected, then centers the camera on
        /// it; objects that are not SUAs are ignored.
        /// </summary>
        static internal void SelectSUA(object o)
        {
            if (o is CSUA)
            {
                CSUA sua = (CSUA)o;
                AvDb.selectedSUA = sua;
                AvDb.selectedSUATime = DateTime.Now;
                if (AvDb.drawArgs != null) AvDb.drawArgs.WorldCamera.SetPosition(sua.Center.dLat, sua.Center.dLon, 0, Double.NaN, Double.NaN, 0);
            }
        }

        /// <summary>
        /// SetBrowserProps must have set BP before this is called.
        /// </summary>
        static internal void SelectTreeNode(object p, string sParentNodeName)
        {
            BP.Select(); // focus
            BP.SelectTreeNode(p, sParentNodeName);
        }

        //********** 
        static internal void OnUserWaypointCreate(double dLat, double dLon, int elevationFt)
        {
            // Looks for the internal file among the loaded user files; LoadUserWaypointFiles must
            // have run so that userWaypointFiles is set.
            CUserWaypointFile waypointFile = null;
            bool fCreatingNewFile = true;
            foreach (CUserWaypointFile wptFile in AvDb.userWaypointFiles)
            {
                if (wptFile.FileName == AvDb.internalWaypointFileName)
                {
                    waypointFile = wptFile;
                    // The file is made writable before CreateWaypoint so the new point can be
                    // added.
                    waypointFile.ReadOnly = false; // allow adding
                    fCreatingNewFile = false;
                    break;
                }
            }

            // The first user waypoint creates the internal file; the waypoint is added below.
            if (waypointFile == null)
            {
                // if no user waypoint file create one
                waypointFile = new CUserWaypointFile(AvDb.internalWaypointFileName);
                // The new file name also goes into the waypoint config, so a later
                // LoadUserWaypointFiles reads the file from disk.
                Form1.wpConfig.UserWaypointFiles.Add(AvDb.internalWaypointFileName);
                AvDb.userWaypointFiles.Add(waypointFile);
                TreeNode nodeParent = AvDb.BP.FindNode("UserWaypointFiles");
                waypointFile.ToNodeAndQuadSet(nodeParent, null, AvDb.quadSetUserWaypoints);
            }
            Form1.wpConfig.UserWaypoints.Show = true; // always show a new waypoint
            CUserWpt waypoint = waypointFile.CreateWaypoint(dLat, dLon, (short)elevationFt);
            // For a new file, the waypoint's node is attached under the file's node; for an
            // existing file, null is passed.
            waypoint.WaypointToNodeAndQuadSet(fCreatingNewFile ? waypointFile.node : null, AvDb.quadSetUserWaypoints);

            waypointFile.ReadOnly = false; // now we can save
            waypointFile.Modified = true;
            // Forces the next Update to rebuild, once the 1.5 second throttle allows, so the new
            // point appears without moving the camera.
            AvDb.renderObject.fForceUpdate = true;
        } // onUserWaypointCreate


        /// <summary>
        /// Always reports the mouse press as not handled.
        /// </summary>
        static internal bool OnMouseDown(MouseEventArgs e)
        {
            return false;
        }

        static internal void OnMouseDownNoSelection(MouseEventArgs e)
        {
            if (AvDb.tasks != null) AvDb.tasks.OnMouseDownNoSelection(e);
        }

        static internal void SetTasks(CTasks _tasks)
        {
            AvDb.tasks = _tasks;
        }


        /// <summary>
        /// Stores the mouse position for tooltips and for the create-waypoint menu, then runs a
        /// hover pass.
        /// </summary>
        static internal void OnMouseMove(MouseEventArgs e)
        {
            AvDb.lastMousePoint.X = e.X;
            AvDb.lastMousePoint.Y = e.Y;
            AvDb.renderObject.PerformSelectionAction(AvDb.lastMousePoint, true);
        }

        /// <summary>
        /// The tasks object decides whether the menu opens, using the last mouse position; without
        /// tasks this returns false.
        /// </summary>
        static internal bool OnCreateWaypointHereOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (AvDb.tasks == null) return false;
            return AvDb.tasks.OnCreateWaypointHereOpening(AvDb.lastMousePoint);
        }

        static internal void OnCreateWaypointHereClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (AvDb.tasks == null) return;
            AvDb.tasks.OnCreateWaypointHereClosing();
        }



        /// <summary>
        /// Builds a tree node for each loaded user file; the points reach the QuadSet through its
        /// init delegate instead.
        /// </summary>
        static internal void AddWaypointFilesToNode(TreeNode nodeParent, ContextMenuStrip menuDelete)
        {
            if (AvDb.userWaypointFiles != null)
            {
                foreach (CUserWaypointFile wptFile in AvDb.userWaypointFiles)
                {
                    wptFile.ToNodeAndQuadSet(nodeParent, menuDelete, null); // no QS since its in a delegate
                }
            }
        }


        /// <summary>
        /// Reads every user waypoint file listed in the config and rebuilds the user waypoint
        /// QuadSet. The QuadSet and its delegate are created on the first call and reused after
        /// that. The QuadSet's lock is held across the reset, the reading and the reload, so Update
        /// cannot query it half-filled.
        /// </summary>
        static internal void LoadUserWaypointFiles()
        {
            userWaypointFiles = new List<CUserWaypointFile>();
            if (quadSetUserWaypoints == null)
            {
                initDelegateUserWaypoints = new InitializeQuadSetDelegate(FetchPointDataUserWaypoints);
                quadSetUserWaypoints = new QuadSet(initDelegateUserWaypoints, "UserWpts", AvDb.currentWorld, AvDb.distanceAboveSurface, RENDER_AVDB_MAX_ALTITUDE);
            }
            System.Threading.Monitor.Enter(AvDb.quadSetUserWaypoints);
            AvDb.quadSetUserWaypoints.Reset();
            foreach (string sFileName in Form1.wpConfig.UserWaypointFiles)
            {
                CUserWaypointFile wFile = new CUserWaypointFile(sFileName);
                wFile.ReadWaypointsFromDisk();
                wFile.ToNodeAndQuadSet(null, null, null); // don't add to QS because Reset finishes it here before a delegate
                userWaypointFiles.Add(wFile);
            }
            // userWaypointFiles is complete by this point, and FetchPointDataUserWaypoints reads
            // from it.
            AvDb.quadSetUserWaypoints.ReloadData();
            System.Threading.Monitor.Exit(AvDb.quadSetUserWaypoints);
        }

        /// <summary>
        /// Parses an OpenAir airspace file: lines are trimmed, lines shorter than 2 characters and
        /// lines starting with '*' are dropped, then segments are read until the index reaches the
        /// end. A read failure shows a message and adds nothing.
        /// </summary>
        static internal void ReadOpenAirFile(string FileName)
        {
            List<string> lines = new List<string>();

            string[] afile;
            int iLine = 0;
            // Reset at the start of each file, before parsing.
            oafXrecordSeen = false;
            try
            {
                using (StreamReader reader = new StreamReader(FileName))
                    for (; ; )
                    {
                        string line = reader.ReadLine();
                        if (line == null) break;
                        line = line.Trim();
                        if (line.Length < 2) continue;
                        if (line[0] == '*') continue; // comment
                        lines.Add(line);
                    }
            }
            catch
            {
                MessageBox.Show(String.Format("Cannot Read Airspace file {0}", FileName));
                return;
            }


            afile = lines.ToArray();
            do
            {
                // Each call returns the index where the next segment starts, or an index past the
                // end to stop.
                iLine = ReadOpenAirSegment(afile, iLine);
            } while (iLine < afile.Length);
        }

        static int ReadOpenAirSegment(string[] openAirFile, int iLine)
        {
            int iStartLine = iLine;
            CSUA sua = new CSUA(true);
            if (iLine >= openAirFile.Length) return iLine; // end of data
            // Lines before the first "AC" are skipped; if no "AC" line is found, the end index is
            // returned.
            while (!openAirFile[iLine].StartsWith("AC")) // skip all extra info if starting, also OpenAir comments
            {
                iLine++;
                if (iLine >= openAirFile.Length) return iLine; // end of data
            }

            do
            {
                try
                {
                    sua.InterpretOpenAirLine(openAirFile[iLine]);
                }
                catch
                {
                    MessageBox.Show(String.Format("User Airspace syntax error in line {0}", openAirFile[iLine]));
                    return openAirFile.Length + 1;
                }
                iLine++;
            } while ((iLine < openAirFile.Length) && (!openAirFile[iLine].StartsWith("AC")));

            // A segment with no ID or an unknown type is reported and dropped, and parsing resumes
            // at the next "AC" line.
            if ((sua.ID == null) || (sua.suaType > SUATYPE.SUA_LAST))
            {
                MessageBox.Show(String.Format("User Airspace syntax error in {0}", openAirFile[iStartLine]));
                return iLine;
            }

            // add adds the SUA to the render system.
            // The display and all the rest depends on the settings
            if (sua.UserSuaComplete()) // if it has enough data
            {
                SuaDir.Add(sua);
            }
            return iLine;

        } // func read

        // Call UpdateVisiblePointEntries
        static internal void UpdateUIForVisiblePointEntries(System.Collections.ArrayList visiblePointEntries)
        {
            // The visible points go to the browser only when it exists and is visible.
            if (AvDb.BP != null && BP.Visible)
            {
                BP.UpdateVisibleAirports(visiblePointEntries);
            }
        }


        /// <summary>
        /// Cleared by ReadOpenAirFile at the start of each file.
        /// </summary>
        public static bool oafXrecordSeen = false;
    } //class AvDb

}
