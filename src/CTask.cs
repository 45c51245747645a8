/*
 * Defines one task: an ordered list of waypoints with start, finish and turnpoint gate rules. The
 * task appears as a property-grid object, as a tree node with one child per waypoint, and as lines
 * drawn on the WorldWind globe. Every waypoint edit goes through RefreshChildren or
 * UpdateStatistics. These recompute leg data, rebuild the gate outlines in gStart, gFinish and
 * each inner waypoint, and resample the legs into aSplitLines, aAltitudes and aXYZ. Render reads
 * those cached arrays every frame, so it depends on UpdateStatistics having run since the last
 * change. Play, Pause, Forward and Backward drive a fly-along camera animation that Render
 * advances from tick counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using WorldWind;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ALRITRA
{
    [Serializable]
    public class CTask
    {
        /// <summary>
        /// Tree node for this task, assigned by AddTreeNode. RefreshChildren and InsertWaypoint
        /// dereference it, so it must be set before either is called.
        /// </summary>
        [XmlIgnore]
        public TreeNode node;
        public string name;
        public bool visible;
        private int timeZone;

        /// <summary>
        /// Extra distance in metres added to the cumulative task distance by Km, SM and NM. It
        /// stays 0 unless set elsewhere.
        /// </summary>
        [XmlIgnore]
        public uint distFloatingLeg = 0;

        /// <summary>
        /// Screen position of the first vertex of the first polyline drawn in Render's wide-view
        /// branch. The close-view branch leaves it unchanged.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Vector2 FirstPoint = Vector2.Empty;

        /// <summary>
        /// UserCreated tasks draw turnpoint sectors and lift their lines by TaskAGL. The two OLC
        /// values draw neither and use an AGL of 0.
        /// </summary>
        public OPTIMIZEDFOR optimization = OPTIMIZEDFOR.UserCreated;

        public List<CTaskWpt> waypoints;

        /// <summary>
        /// aSplitLines, aAltitudes and aXYZ are parallel arrays filled together by SplitTaskLines,
        /// so equal indices describe the same sampled point. Render's close-view branch walks
        /// aSplitLines and aAltitudes in pairs.
        /// </summary>
        [XmlIgnore]
        private COORDINATE[] aSplitLines;
        private int[] aAltitudes;
        private Vector3[] aXYZ;
        /// <summary>
        /// Globe radii of the first and last waypoint, as computed by SplitTaskLines.
        /// </summary>
        double altStartGate = 0;
        double altFinishGate = 0;

        /// <summary>
        /// timeElapsed holds the milliseconds since the current animation leg began; Play uses it
        /// to resume after a pause. animationSpeed is the Log.AnimationSpeed last applied, so
        /// Render can detect a speed change.
        /// </summary>
        int timeElapsed = 0;
        int animationSpeed = 0;

        [NonSerialized]
        [XmlIgnore]
        [Browsable(false)]
        public static CTasks tasks = null;

        public TaskTypes taskType = TaskTypes.Unknown;

        /// <summary>
        /// Outline of a gate. aCylinder is the point list Render projects and draws: two end points
        /// for a line gate, a ring for a cylinder, or an arc closed at the gate point for a
        /// 90-degree sector. radLeft and radRight are angles in radians.
        /// </summary>
        public struct Gate
        {
            public double radLeft;
            public double radRight;
            public COORDINATE[] aCylinder;
        }

        /// <summary>
        /// gStart and gFinish are rebuilt on every UpdateStatistics call from the first and last
        /// waypoint.
        /// </summary>
        [NonSerialized]
        public Gate gStart;
        [NonSerialized]
        public Gate gFinish;

        /// <summary>
        /// Index of the waypoint the animation is flying toward. A value of 0 means not started;
        /// Play sets it to 1, so the first leg runs from waypoint 0 to waypoint 1.
        /// </summary>
        [NonSerialized]
        private int ixFlyingTo = 0;
        /// <summary>
        /// Tick count at which the current animation leg began, masked to be non-negative like
        /// every tick value used with it.
        /// </summary>
        private int ticksLegStart;

        private PlayState _PlayState;
        /// <summary>
        /// Kept within 1–10 by LineWidth.
        /// </summary>
        private int width = 3;
        /// <summary>
        /// Read by SplitTaskLines, Render and OnLoad to lift lines above terrain elevation.
        /// </summary>
        private int taskAGL = 500;   // default 500 ft AGL

        [Category("Task")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [Category("Task")]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        [Category("Task")]
        public int LineWidth
        {
            get { return width; }
            set
            {
                if (value < 1)
                    value = 1;
                if (value > 10)
                    value = 10;

                width = value;
            }
        }

        [Category("Task")]
        public int TaskAGL
        {
            get { return taskAGL; }
            set { taskAGL = value; }
        }


        [Category("Task")]
        public int TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; }
        }

        /// <summary>
        /// Edited as a Color but persisted through the ARGB integer icolor, since this property is
        /// excluded from XML.
        /// </summary>
        [Editor(
        "System.Windows.Forms.ColorEditorIndex, System.Design",
        typeof(UITypeEditor))]
        [XmlIgnore]
        [Category("Task")]
        public Color Color
        {
            get { return Color.FromArgb(icolor); }
            set { icolor = value.ToArgb(); }
        }
        [Browsable(false)]
        public int icolor = Color.Aqua.ToArgb();

        [Category("Data")]
        [XmlIgnore]
        public bool FAITriangle
        {
            get
            {
                if (this.waypoints.Count != 4)
                    return false;

                if (waypoints[0].Position != waypoints[3].Position)
                    return false;

                return Tools.IsFAITriangle(waypoints[1].legDistance, waypoints[2].legDistance, waypoints[3].legDistance);
            }
            set { }
        }

        [XmlIgnore]
        [Category("Data")]
        public string Km
        {
            get
            {
                uint totaldist = 0;

                if(waypoints.Count > 1)
                    totaldist = waypoints[waypoints.Count - 1].distanceTask + distFloatingLeg;

                double km = totaldist / 1000F;
                
                
                string text = string.Format("{0:f1}km", km);
                return text;
            }
            set { }
        }

        [Category("Data")]
        [XmlIgnore]
        public string SM
        {
            get
            {
                uint totaldist = 0;

                if (waypoints.Count > 1)
                    totaldist = waypoints[waypoints.Count - 1].distanceTask + distFloatingLeg;

                double sm = totaldist / 1609.344;
                string text = string.Format("{0:f1}sm", sm);
                return text;
            }
            set { }
        }

        [Category("Data")]
        [XmlIgnore]
        public string NM
        {
            get
            {
                uint totaldist = 0;

                if (waypoints.Count > 1)
                    totaldist = waypoints[waypoints.Count - 1].distanceTask + distFloatingLeg;

                double nm = totaldist / 1852.0;
                string text = string.Format("{0:f1}nm", nm);
                return text;
            }

            set { }
        }

        /// <summary>
        /// Line takes its bearing from the adjacent leg's course and LineWithBearing from
        /// StartBearing or FinishBearing. Cylinder makes a ring, and FAI_90_degrees a quarter
        /// sector built by ComputeGate90.
        /// </summary>
        public enum GATETYPE
        {
            Line,
            FAI_90_degrees,
            Cylinder,
            LineWithBearing,
        }

        public enum OPTIMIZEDFOR
        {
            UserCreated,
            OLCClassic,
            OLC_FAI,
        }

        private GATETYPE startType = GATETYPE.Line;
        [Category("Rule1: Start Gate")]
        public GATETYPE StartType
        {
            get
            {
                return this.startType;
            }
            set
            {
                this.startType = value;
            }

        }

        /// <summary>
        /// Start gate width in metres, shared by the Meters and Miles views. Only the rounded uint
        /// Meters value is serialized, so a width entered as 1 mile (1609.344 m) is saved as 1609.
        /// </summary>
        private float startWidth = 1000;
        [Category("Rule1: Start Gate")]
        public uint StartWidthMeters
        {
            get
            {
                return (uint)Math.Round(this.startWidth);
            }
            set
            {
                this.startWidth = value;
            }

        }

        /// <summary>
        /// Converts to miles rounded to two places, so 1000 m shows as 0.62. Setting a value stores
        /// metres.
        /// </summary>
        [Category("Rule1: Start Gate")]
        [XmlIgnore]
        public float StartWidthMiles
        {
            get
            {
                return (float)Math.Round(this.startWidth/1609.344, 2);
            }
            set
            {
                this.startWidth = (float)(value*1609.344);
            }
        }

        /// <summary>
        /// Degrees. Used only for LineWithBearing start gates, where ComputeGate converts it to
        /// radians.
        /// </summary>
        private uint startBearing;
        [Category("Rule1: Start Gate")]
        public uint StartBearing
        {
            get
            {
                return this.startBearing;
            }

            set
            {
                this.startBearing = value;
            }
        }

        private GATETYPE finishType = GATETYPE.Line;
        [Category("Rule2: Finish Gate")]
        public GATETYPE FinishType
        {
            get
            {
                return this.finishType;
            }
            set
            {
                this.finishType = value;
            }
        }

        /// <summary>
        /// Finish gate width in metres, shared by the Meters and Miles views in the same way as
        /// startWidth.
        /// </summary>
        private float finishWidth = 1000;
        [Category("Rule2: Finish Gate")]
        public uint FinishWidthMeters
        {
            get
            {
                return (uint)Math.Round(this.finishWidth);
            }
            set
            {
                this.finishWidth = value;
            }

        }
        
        [Category("Rule2: Finish Gate")]
        [XmlIgnore]
        public float FinishWidthMiles
        {
            get
            {
                return (float)Math.Round(this.finishWidth / 1609.344,2);
            }
            set
            {
                this.finishWidth = (float)(value * 1609.344);
            }
        }

        /// <summary>
        /// Degrees. Used only for LineWithBearing finish gates.
        /// </summary>
        private uint finishBearing;
        [Category("Rule2: Finish Gate")]
        public uint FinishBearing
        {
            get
            {
                return this.finishBearing;
            }

            set
            {
                this.finishBearing = value;
            }
        }

        /// <summary>
        /// Persisted ARGB value behind FinishColor.
        /// </summary>
        [Browsable(false)]
        public int icolorfinish = Color.Red.ToArgb();

        [Editor(
"System.Windows.Forms.ColorEditorIndex, System.Design",
typeof(UITypeEditor))]
        [Category("Rule2: Finish Gate")]
        [XmlIgnore]
        public Color FinishColor
        {
            get { return Color.FromArgb(icolorfinish); }
            set { icolorfinish = value.ToArgb(); }
        }

        /// <summary>
        /// Sector type passed to CTaskWpt.ComputeGate for every waypoint except the first and last.
        /// </summary>
        public enum WAYPOINTSECTOR
        {
            Cylinder,
            FAI_90_degrees,
        }

        private WAYPOINTSECTOR waypointType = WAYPOINTSECTOR.Cylinder;
        [Category("Rule3: Waypoint Sector")]
        public WAYPOINTSECTOR WaypointType
        {
            get
            {
                return this.waypointType;
            }
            set
            {
                this.waypointType = value;
            }
        }

        /// <summary>
        /// Turnpoint sector width in metres, default 3000, passed to each inner waypoint's
        /// ComputeGate.
        /// </summary>
        private float waypointWidth = 3000;
        [Category("Rule3: Waypoint Sector")]
        public uint WaypointWidthMeters
        {
            get
            {
                return (uint)Math.Round(this.waypointWidth);
            }
            set
            {
                this.waypointWidth = value;
            }
        }
        
        [Category("Rule3: Waypoint Sector")]
        [XmlIgnore]
        public float WaypointWidthMiles
        {
            get
            {
                return (float)Math.Round(this.waypointWidth / 1609.344,2);
            }
            set
            {
                this.waypointWidth = (float)(value * 1609.344);
            }
        }

        /// <summary>
        /// Persisted ARGB value behind WaypointColor.
        /// </summary>
        [Browsable(false)]
        public int icolorwaypoint = Color.OrangeRed.ToArgb();

        [Editor(
"System.Windows.Forms.ColorEditorIndex, System.Design",
typeof(UITypeEditor))]
        [Category("Rule3: Waypoint Sector")]
        [XmlIgnore]
        public Color WaypointColor
        {
            get { return Color.FromArgb(icolorwaypoint); }
            set { icolorwaypoint = value.ToArgb(); }
        }

        /// <summary>
        /// Shows the task name and its waypoint count, for example "Task 1: 4".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", name, waypoints.Count);
        }

        public CTask()
        {
            // Starts with an empty list so every Count check in the class works before any
            // waypoint is added.
            waypoints = new List<CTaskWpt>();
        }

        public enum TaskTypes
        {
            Unknown,
            FreeOut,
            FreeOutAndReturn,
            Triangle,
            TriangleStartOnLeg,
        }

        public void Play()
        {
            // With no waypoints there is nothing to fly, so the call does nothing.
            if (waypoints.Count < 1)
                return;
            // A finished animation restarts from the first leg.
            if (this._PlayState == PlayState.Finished)
                ixFlyingTo = 0;

            if (ixFlyingTo == 0)
            {
                // Starting a fresh run begins leg 1 at the current tick and asks Render to set
                // camera tilt and altitude once.
                ticksLegStart = Environment.TickCount & Int32.MaxValue;
                ixFlyingTo = 1;
                fSetTilt = true;
            }


            // Resuming from a pause backdates the leg start by the elapsed time Render last
            // recorded, so the camera continues from where it stopped.
            if (this._PlayState == PlayState.Paused)
            {
                int ticksNow = Environment.TickCount & Int32.MaxValue;
                ticksLegStart = ticksNow - timeElapsed;
            }
            // Records the speed now in force, so Render can rescale the elapsed time if the user
            // changes it later.
            animationSpeed = Log.AnimationSpeed;
            this._PlayState = PlayState.Playing;
        }

        bool fSetTilt = true;  // we only want to tilt camera on first pass through loop

        internal void Pause()
        {
            // Only the state changes. Render stops advancing, and timeElapsed keeps the value that
            // Play uses to resume.
            this._PlayState = PlayState.Paused;
        }

        public bool ShouldMouseDrawLeg()
        {
            // Decides whether a leg should follow the mouse. Zero waypoints gives false, one or
            // two give true, and longer tasks give false once the last waypoint has the same name
            // as the first. Names are compared here, not positions.
            switch (this.waypoints.Count)
            {
                case 0:
                    return false;
                case 1:
                    return true;
                case 2:
                    return true;

                default:
                    if (waypoints[0].Name == waypoints[waypoints.Count - 1].Name)
                        return false;

                    return true;
            }
        }

        /// <summary>
        /// Builds a 90-degree sector outline around gatePoint with radius GateWidth. The caller
        /// stores the returned points in gate.aCylinder; this method sets only gate.radLeft.
        /// </summary>
        public static COORDINATE[] ComputeGate90(CTaskWpt gatePoint, 
            CTaskWpt prevPoint, CTaskWpt nextPoint, uint GateWidth, ref Gate gate)
        {
            COORDINATE ptLine = gatePoint.Position;
            double rad0;

            if(prevPoint!=null && nextPoint!=null)
            {
                // With both neighbours present, crs0 is the reverse of the inbound course and crs1
                // the outbound course, both in whole degrees.
                int crs0 = (int) gatePoint.courseTrue + 180;
                if (crs0 >= 360)
                    crs0 -= 360;

                int crs1 = (int)nextPoint.courseTrue;

                int crs = (crs0 + crs1) / 2;

                // The plain average of two headings less than 180 degrees apart points between
                // them. Subtracting 180 turns it outward. For example, crs0 90 and crs1 180
                // average to 135, which becomes 315.
                if (Math.Max(crs0, crs1) - Math.Min(crs0, crs1) < 180)
                {
                    crs -=180;
                    if (crs < 0)
                        crs = 360 + crs;
                }

                // The arc starts 45 degrees below crs, so its 90-degree span can cover crs evenly.
                rad0 = ((crs - 45) * (Math.PI / 180.0));
            }
            else if(nextPoint!=null)
            {
                // Start gate: the first leg's course plus 135 degrees is 45 degrees short of the
                // reverse course. A first leg on course 90 gives 225, against a reciprocal of 270.
                rad0 = nextPoint.CourseTrueRadians + (Math.PI * 0.75);
            }
            else
            {
                // Finish gate: the arc starts 45 degrees below the inbound course of the last leg.
                rad0 = gatePoint.CourseTrueRadians - 0.7853981633974477;   // 45 degrees
            }

            int gatesectorpart = 360;

            // The step 0.004363323 rad is a quarter degree, so 360 steps sweep 90 degrees of arc.
            List<COORDINATE> accPoints = Tools.ComputeARC(rad0, 0.004363323f, gatesectorpart, ptLine, GateWidth);

            // Adding the gate point at both ends closes the arc into a wedge when drawn as one
            // polyline.
            accPoints.Insert(0, ptLine);
            accPoints.Add(ptLine);

            gate.radLeft = rad0;
            return accPoints.ToArray();
        }


        /// <summary>
        /// Builds line or cylinder gates. FAI_90_degrees is handled by ComputeGate90 in
        /// UpdateStatistics, so its case here leaves the gate untouched.
        /// </summary>
        internal void ComputeGate(COORDINATE StartPoint, GATETYPE gType, uint GateWidth, uint GateBearing, ref Gate gate)
        {
            // Angles are zeroed first, so a cylinder gate carries 0 in both.
            gate.radLeft = gate.radRight = 0.0;
            switch (gType)
            {
                case GATETYPE.Line:
                case GATETYPE.LineWithBearing:
                    double rad0 = GateBearing * (Math.PI / 180);

                    gate.aCylinder = new COORDINATE[2];

                    // The two ends lie perpendicular to the bearing and are wrapped into 0..2π.
                    // Bearing 90 puts them at 0 and 180 degrees.
                    gate.radLeft = rad0 - Math.PI/2;
                    if (gate.radLeft < 0)
                        gate.radLeft = gate.radLeft + Math.PI * 2;

                    gate.radRight = rad0 + Math.PI/2;
                    if (gate.radRight >= Math.PI * 2)
                        gate.radRight = gate.radRight - Math.PI * 2;

                    // Each end lies half the width from the gate point. Integer division means
                    // 1001 m gives 500 m per side.
                    uint radius1 = GateWidth/2;
                    gate.aCylinder[0] = Tools.PointOnRadialFrom(StartPoint, radius1, gate.radLeft);
                    gate.aCylinder[1] = Tools.PointOnRadialFrom(StartPoint, radius1, gate.radRight);

                    gate.radLeft = Math.PI*2 - gate.radLeft;  // turncounterclock
                    gate.radRight = Math.PI*2 - gate.radRight;  // opposite

                    break;

                case GATETYPE.Cylinder:
                    // The full GateWidth is passed to Tools.ComputeCylinder.
                    gate.aCylinder = Tools.ComputeCylinder(StartPoint, GateWidth).ToArray();
                    break;
                case GATETYPE.FAI_90_degrees:
                    break;

            }
        }
        internal void UpdateStatistics()
        {
            // With fewer than two waypoints, leg data, gates and split lines keep their previous
            // values, and Render draws nothing from them.
            if (waypoints.Count < 2)
                return;

            // Leg data is computed in order from each predecessor. The gate steps below read
            // courseTrue, so this must run first.
            waypoints[0].ClearStatistics();
            int i;
            for (i = 1; i < waypoints.Count; i++)
                waypoints[i].UpdateStatistics(waypoints[i - 1]);

            // Only inner waypoints get sectors, because their ComputeGate needs both neighbours.
            for (i = 1; i < waypoints.Count - 1; i++)
                waypoints[i].ComputeGate(WaypointType, WaypointWidthMeters, waypoints[i - 1], waypoints[i + 1]);

            CTaskWpt StartPoint = waypoints[0];
            CTaskWpt FinishPoint = waypoints[waypoints.Count-1];

            if (startType == GATETYPE.FAI_90_degrees)
            {
                gStart.aCylinder = ComputeGate90(StartPoint, null, waypoints[1], StartWidthMeters, ref gStart);
            }
            else
            {
                // A Line start gate uses the first leg's course, stored on waypoints[1], truncated
                // to whole degrees.
                uint bearing = (startType == GATETYPE.Line ? (uint)waypoints[1].courseTrue : StartBearing);
                ComputeGate(StartPoint.Position, startType, StartWidthMeters, bearing, ref gStart);
            }

            if (finishType == CTask.GATETYPE.FAI_90_degrees)
            {
                gFinish.aCylinder = ComputeGate90(FinishPoint, waypoints[waypoints.Count-2],null, FinishWidthMeters, ref gFinish);
            }
            else
            {
                // A Line finish gate uses the last leg's course, stored on the finish waypoint
                // itself.
                uint bearing = (finishType == GATETYPE.Line ? (uint)FinishPoint.courseTrue : FinishBearing);
                ComputeGate(FinishPoint.Position, finishType, FinishWidthMeters, bearing, ref gFinish);
            }

            // The split-line cache depends on the leg data just computed, so it is rebuilt last.
            SplitTaskLines();

            // The grid is refreshed only on its own thread; calls from other threads skip the
            // refresh.
            if (tasks != null && !tasks.taskGrid.InvokeRequired)
                tasks.taskGrid.Refresh();
        }


        internal void AddTreeNode(TreeView treeTasks)
        {
            // Adds a top-level node named after the task, then builds the waypoint children and
            // recomputes all derived data.
            node = treeTasks.Nodes.Add(name);
            RefreshChildren();
        }

        /// <summary>
        /// Samples each leg every quarter degree of great-circle arc and stores the points, their
        /// altitudes and their 3D positions in parallel arrays.
        /// </summary>
        private void SplitTaskLines()
        {
            List<COORDINATE> accs = new List<COORDINATE>();
            List<int> altitudes = new List<int>();
            List<Vector3> xyz = new List<Vector3>();

            WorldWind.Angle legArc;
            legArc = new Angle();

            double alt, finishAlt = 0.0;
            double crsRad;
            double step = 0.25;

            // Quarter degree in radians; 0.01745329251994328 is π/180.
            double steprad = step * 0.01745329251994328;
            Vector3 Target = new Vector3();

            int localAGL = TaskAGL;
            if(this.optimization == OPTIMIZEDFOR.OLC_FAI || this.optimization== OPTIMIZEDFOR.OLCClassic)
                localAGL = 0;        // wayponint lines do not have AGL


            for (int i = 0; i < waypoints.Count; i++)
            {
                CTaskWpt p0 = waypoints[i];
                finishAlt = 0;
                // Globe radius plus 30, plus the elevation and AGL scaled by the vertical
                // exaggeration and the factor 0.30480370641307. Render uses +10 for its own
                // altitudes.
                alt = AvDb.currentWorld.EquatorialRadius + 30 + World.Settings.VerticalExaggeration * (p0.elevation + localAGL) * 0.30480370641307;
                int steps = 1;

                if (i == 0)
                {
                    altStartGate = alt;
                }
                else if (i == waypoints.Count - 1)
                {
                    altFinishGate = alt;
                }
                CTaskWpt p1;

                if (i < waypoints.Count - 1)
                {
                    p1 = waypoints[i + 1];
                    Angle p0_lat = Angle.FromDegrees(p0.Position.dLat);
                    Angle p1_lat = Angle.FromDegrees(p1.Position.dLat);
                    Angle lon0 = Angle.FromDegrees(p0.Position.dLon);
                    Angle lon1 = Angle.FromDegrees(p1.Position.dLon);

                    legArc = MathEngine.SphericalDistance(p0_lat, lon0, p1_lat, lon1);

                    // A leg shorter than a quarter degree yields one sample, its start. A
                    // 1.1-degree leg yields 4 samples, at 0, 0.25, 0.5 and 0.75 degrees.
                    if (legArc.Degrees > step)
                        steps = (int)(legArc.Degrees / step);

                    // Each sample is placed along the leg's initial course from its start
                    // waypoint.
                    crsRad = p1.CourseTrueRadians;

                    double alt1 = AvDb.currentWorld.EquatorialRadius + 30 + World.Settings.VerticalExaggeration * (p1.elevation + localAGL) * 0.30480370641307;
                    finishAlt = alt1 - alt;

                }
                else
                {
                    // The last waypoint contributes a single sample, its own position, so the
                    // course is unused.
                    crsRad = 0.0;
                }

                for (int x = 0; x < steps; x++)
                {
                    COORDINATE acc;
                    double altPoint;
                    if (x == 0)
                    {
                        acc = p0.Position;
                        altPoint = alt;
                    }
                    else
                    {
                        double diff = steprad * x;
                        acc = Tools.PointOnRadialFrom(p0.Position, diff, crsRad);

                        // Altitude is interpolated linearly along the leg, so halfway across lies
                        // midway between the two end altitudes. legArc is non-zero whenever x > 0,
                        // because that needs more than one step.
                        altPoint = (diff / legArc.Radians) * finishAlt;
                        altPoint += alt;
                    }
                    Target = MathEngine.SphericalToCartesian(acc.dLat, acc.dLon, altPoint);
                    xyz.Add(Target);

                    altitudes.Add((int)altPoint);

                    accs.Add(acc);
                }
            }

            // The three lists always grow together, so the arrays have equal lengths.
            aSplitLines = accs.ToArray();
            aAltitudes = altitudes.ToArray();
            aXYZ = xyz.ToArray();
        }

        public void RefreshChildren()
        {
            // Removing the selected point lets Mono's tree select the next node, which may be
            // another task; the selection moves to this task first, where Windows' tree ends up.
            if (node.Nodes.Contains(node.TreeView.SelectedNode))
                node.TreeView.SelectedNode = node;
            // Rebuilds every child node in list order, so node index matches waypoint index.
            node.Nodes.Clear();
            for (int i = 0; i < waypoints.Count; i++)
            {
                waypoints[i].node= node.Nodes.Add(waypoints[i].Name);
                // The Tag lets a selected tree node lead back to its waypoint.
                waypoints[i].node.Tag = waypoints[i];
            }
            // internally updates task and also updates If it needs updating
            UpdateStatistics();
        }


        internal void MoveWaypointUp(int ixSlectedWaypoint)
        {
            // Index 0 cannot move up, and out-of-range indices are ignored.
            if (ixSlectedWaypoint < 1 || ixSlectedWaypoint >= this.waypoints.Count)
                return;

            CTaskWpt w = waypoints[ixSlectedWaypoint];

            // Removing and reinserting one place earlier swaps the waypoint with its predecessor,
            // so index 2 becomes 1.
            waypoints.RemoveAt(ixSlectedWaypoint);
            waypoints.Insert(ixSlectedWaypoint - 1, w);

            RefreshChildren();
        }

        internal void MoveWaypointDown(int ixSlectedWaypoint)
        {
            // The last waypoint cannot move down.
            if (ixSlectedWaypoint > this.waypoints.Count - 2)
                return;

            CTaskWpt w = waypoints[ixSlectedWaypoint];

            waypoints.RemoveAt(ixSlectedWaypoint);
            waypoints.Insert(ixSlectedWaypoint + 1, w);

            RefreshChildren();
        }

        internal void MoveWaypointDelete(int ixSlectedWaypoint)
        {
            // An index past the end is ignored.
            if (ixSlectedWaypoint >= this.waypoints.Count)
                return;

            waypoints.RemoveAt(ixSlectedWaypoint);

            RefreshChildren();
            // refresh tasks tree, to update fonts fonts
            CTask.tasks.UpdateTaskFonts(false);
        }

        internal void DeleteTask(int nr)
        {
            // With no waypoints left, RefreshChildren empties the children and UpdateStatistics
            // returns early, leaving the cached gates and lines as they were.
            waypoints.Clear();
            RefreshChildren();

            // A value of -1 keeps the current name; any other number renames the task to "Task n".
            if (nr != -1)
                this.Name = string.Format("Task {0}", nr);
        }

        internal void Render(WorldWind.DrawArgs drawArgs)
        {
            // Both altitudes are set by whichever drawing branch runs, and are then used for the
            // start and finish gates.
            double startAlt = 0;
            double finishAlt = 0;

            int localAGL = TaskAGL;
            if (this.optimization == OPTIMIZEDFOR.OLC_FAI || this.optimization == OPTIMIZEDFOR.OLCClassic)
                localAGL = 0;        // waypoint lines do not have AGL

            // While playing, each frame moves the camera along the current leg according to
            // elapsed time.
            if (this._PlayState == PlayState.Playing)
            {
                if (ixFlyingTo >= waypoints.Count)
                {
                    this._PlayState = PlayState.Finished;
                    return;
                }

                int ticksNow = Environment.TickCount & Int32.MaxValue;
                // Rescales elapsed time so distance flown stays the same across a speed change.
                // With offset 10000 ms and speed changing from 6 to 12, offset becomes 5000.
                // Distance was 10000×(6/3) = 20000 and stays 5000×(12/3) = 20000.
                if(animationSpeed!=Log.AnimationSpeed)
                {
                    int ticksOffset = ticksNow - ticksLegStart;
                    float fDivider = (float)animationSpeed / (float)Log.AnimationSpeed;
                    ticksLegStart = (int)(ticksNow - ticksOffset * fDivider);
                    animationSpeed = Log.AnimationSpeed;
                }

                timeElapsed = ticksNow - ticksLegStart;
                int legElapsed;
                uint legLen = this.waypoints[ixFlyingTo].legDistance;

                // Negative elapsed time, as after Backward moves the leg start 60 s ahead, is
                // treated as past the leg end. On the final leg the added 30000 outweighs the
                // 1000, so it is not.
                if (timeElapsed < 0)
                    legElapsed = (int)legLen + 1000;
                else
                {
                    // One millisecond counts as one metre. Above speed 1 it is multiplied by
                    // integer speed/3, so speed 6 doubles it.
                    int metersFlown = timeElapsed;

                    if (Log.AnimationSpeed > 1)
                        metersFlown *= (Log.AnimationSpeed / 3);

                    legElapsed = metersFlown;
                }

                // The final leg is extended so the camera flies on past the finish before the
                // animation ends.
                if (ixFlyingTo == waypoints.Count - 1)
                    legLen += 30000;       // add distance when finished
                // end of leg test, move to next

                if (legElapsed > legLen)
                {
                    // move to next waypoint
                    ixFlyingTo++;
                    if (ixFlyingTo >= waypoints.Count)
                    {
                        this._PlayState = PlayState.Finished;
                        return;
                    }
                    ticksLegStart = ticksNow;
                }
                else
                {
                    // Places the camera legElapsed along the leg's course from the previous
                    // waypoint, heading along it. Altitude 10000 and tilt 75 are passed only on
                    // the first frame; later frames pass NaN.
                    double crs = waypoints[ixFlyingTo].courseTrue;
                    COORDINATE ptStartLeg = waypoints[ixFlyingTo - 1].Position;

                    COORDINATE acc2 = Tools.PointOnRadialFrom(ptStartLeg, (uint)legElapsed, crs * 0.01745329251994328);
                    drawArgs.WorldCamera.SetPosition((float)acc2.dLat, (float)acc2.dLon, crs,
                        fSetTilt ? 10000.0 : double.NaN, fSetTilt ? 75 : double.NaN, 0);

                    fSetTilt = false;
                }
            }

            // Lines and gates need at least two waypoints.
            if (waypoints.Count < 2)
                return;

            Line line = new Line(drawArgs.device);

            Angle viewRange = drawArgs.WorldCamera.TrueViewRange;

            // In a close view (under 2 degrees) the cached split lines are drawn as wide
            // translucent lines.
            if (viewRange.Degrees < 2)
            {
                int alpha = 200;
                int argb = Color.ToArgb();
                // Replaces the task colour's alpha byte with 200 and keeps its RGB bits.
                argb = (alpha << 24) + (argb & 0x00ffffff);

                for (int i = 0; i < aSplitLines.Length - 1; i++)
                {
                    Tools.DrawWideLine(drawArgs.device, aSplitLines[i], aAltitudes[i], aSplitLines[i + 1], aAltitudes[i + 1],
                        LineWidth * 50, argb);
                }
                // Records start and finish altitudes, and draws turnpoint sectors for inner
                // waypoints of user-created tasks.
                for (int ixWp = 0; ixWp < this.waypoints.Count; ixWp++)
                {
                    CTaskWpt wp = this.waypoints[ixWp];
                    double alt = AvDb.currentWorld.EquatorialRadius + 10 + World.Settings.VerticalExaggeration * (wp.elevation + localAGL) * 0.30480370641307;

                    if (ixWp == 0)
                        startAlt = alt;
                    else
                    {
                        if (ixWp == this.waypoints.Count - 1)
                            finishAlt = alt;
                        else
                        {
                            if (this.optimization == OPTIMIZEDFOR.UserCreated)
                            {
                                Vector2[] aGate = Tools.ProjectCoordsToScreen(wp.gWaypoint.aCylinder, alt, drawArgs);
                                line.Draw(aGate, WaypointColor);
                            }
                        }
                    }
                }
            }
            else
            {
                // In a wider view the legs are resampled on the fly at one tenth of the view
                // range. A 30-degree view gives 3-degree steps.
                List<Vector2> aScreenPts = new List<Vector2>();
                List<Vector2[]> aBorderBreakupOutsidePolygon = new List<Vector2[]>();
                Vector3 ss = new Vector3();
                Vector3 ds = new Vector3();
                double diffx = drawArgs.WorldCamera.TrueViewRange.Degrees / 10;     // more parts, longer lines

                double steprad = diffx * 0.01745329251994328;
                bool isLastFrustumOutside = false;
                Angle legArc = new Angle();
                // State carries across waypoints, so a polyline continues through turnpoints.
                for (int ixWp = 0; ixWp < this.waypoints.Count; ixWp++)
                {
                    CTaskWpt wp = this.waypoints[ixWp];
                    double deltaAlt = 0.0;
                    double alt = AvDb.currentWorld.EquatorialRadius + 10 + World.Settings.VerticalExaggeration * (wp.elevation + localAGL) * 0.30480370641307;

                    if (ixWp == 0)
                        startAlt = alt;
                    else
                    {
                        if (ixWp == this.waypoints.Count - 1)
                            finishAlt = alt;
                        else
                        {
                            if (this.optimization == OPTIMIZEDFOR.UserCreated)
                            {
                                Vector2[] aGate = Tools.ProjectCoordsToScreen(wp.gWaypoint.aCylinder, alt, drawArgs);
                                line.Draw(aGate, WaypointColor);
                            }
                        }
                    }
                    int stepCrs = 1;
                    double crs;
                    if (ixWp < waypoints.Count - 1)
                    {
                        CTaskWpt nextPoint = this.waypoints[ixWp + 1];

                        Angle p0_lat = Angle.FromDegrees(wp.Position.dLat);
                        Angle p1_lat = Angle.FromDegrees(nextPoint.Position.dLat);
                        Angle lon0 = Angle.FromDegrees(wp.Position.dLon);
                        Angle lon1 = Angle.FromDegrees(nextPoint.Position.dLon);

                        legArc = MathEngine.SphericalDistance(p0_lat, lon0, p1_lat, lon1);

                        if (legArc.Degrees > diffx)
                            stepCrs = (int)(legArc.Degrees / diffx);
                        crs = nextPoint.CourseTrueRadians;

                        double alt1 = AvDb.currentWorld.EquatorialRadius + 10 + World.Settings.VerticalExaggeration * (nextPoint.elevation + localAGL) * 0.30480370641307;
                        deltaAlt = alt1 - alt;
                    }
                    else
                    {
                        crs = 0.0;  //  radian for end segment
                    }

                    for (int i = 0; i < stepCrs; i++)
                    {
                        COORDINATE acc;
                        double finalAlt;
                        if (i == 0)
                        {
                            acc = wp.Position;
                            finalAlt = alt;
                        }
                        else
                        {
                            double diffy = steprad * i;
                            acc = Tools.PointOnRadialFrom(wp.Position, diffy, crs);

                            finalAlt = (diffy / legArc.Radians) * deltaAlt;
                            finalAlt += alt;
                        }

                        ss = MathEngine.SphericalToCartesian(acc.dLat, acc.dLon, finalAlt);
                        // isOutside holds the frustum's ContainsPoint result for this sample.
                        bool isOutside = drawArgs.WorldCamera.ViewFrustum.ContainsPoint(ss);

                        bool fNewWrite = false;
                        // Points for which ContainsPoint is true are collected in runs. Each run
                        // is preceded by the sample just before it, projected from ds.
                        if (isOutside)
                        {
                            // ds is empty only before the first sample, so no earlier point is
                            // added then.
                            if (isLastFrustumOutside == false && ds != Vector3.Empty)
                            {
                                Vector3 d2 = drawArgs.WorldCamera.Project(ds);
                                Vector2 acc1 = new Vector2(d2.X, d2.Y);
                                aScreenPts.Add(acc1);
                            }

                            fNewWrite = true;
                        }
                        else
                        {
                            // The first sample after a run, where ContainsPoint turns false, is
                            // added to end it.
                            if (isLastFrustumOutside == true)
                                fNewWrite = true;
                        }

                        if (fNewWrite == true)
                        {
                            Vector3 d2 = drawArgs.WorldCamera.Project(ss);
                            Vector2 acc1 = new Vector2(d2.X, d2.Y);
                            aScreenPts.Add(acc1);
                        }

                        // Ending a run closes the polyline when it has at least two points and
                        // starts a new one. For samples false, false, true, true, false, the
                        // polyline is samples 1 to 4.
                        if (isLastFrustumOutside == true && isOutside == false)
                        {
                            if (aScreenPts.Count > 1)
                            {
                                aBorderBreakupOutsidePolygon.Add(aScreenPts.ToArray());
                                aScreenPts = new List<Vector2>();
                            }
                        }

                        isLastFrustumOutside = isOutside;

                        ds = ss;
                    }
                }
                // A run still open after the last sample is flushed here.
                if (aScreenPts.Count > 1)
                {
                    aBorderBreakupOutsidePolygon.Add(aScreenPts.ToArray());
                    aScreenPts = new List<Vector2>();
                }

                if (aBorderBreakupOutsidePolygon.Count > 0)
                {
                    FirstPoint = aBorderBreakupOutsidePolygon[0][0];

                    // Full line width applies while samples are under 7 degrees apart, a view
                    // under 70 degrees; wider views use width 1.
                    line.Width = diffx < 7 ? LineWidth : 1;
                    foreach (Vector2[] acc in aBorderBreakupOutsidePolygon)
                    {
                        if (acc.Length > 1)
                        {
                            line.Draw(acc, Color);
                        }
                    }
                }
            }
            // Both branches draw the start gate in the task colour and the finish gate in
            // FinishColor, at the altitudes recorded above.
            Vector2[] aGate1;

            aGate1 = Tools.ProjectCoordsToScreen(gStart.aCylinder, startAlt, drawArgs);
            line.Draw(aGate1, Color);

            aGate1 = Tools.ProjectCoordsToScreen(gFinish.aCylinder, finishAlt, drawArgs);
            line.Draw(aGate1, FinishColor);

            // The Line is created each frame, so it is disposed here.
            line.Dispose();
        }

        internal bool InsertWaypoint(int ixSlectedWaypoint, PointEntry pe)
        {
            // Accepts an existing CTaskWpt as is, or builds one from an airport or user waypoint.
            // Any other object is refused with no change.
            CTaskWpt acc;

            object o = pe.obj;
            if (o is CTaskWpt)
            {
                acc = (CTaskWpt)o;
            }
            else
            {
                if (o is CAirport)
                {
                    CAirport ap = (CAirport)o;
                    acc = new CTaskWpt(null, ap.AirportName, ap.Identifier, ap.m_C, ap.ElevationFeet, ap.Variation, "Airport from db", pe.cartesianPoint);
                }
                else
                {
                    if (o is CUserWpt)
                    {
                        CUserWpt uu = (CUserWpt)o;
                        acc = new CTaskWpt(null, uu.Name, uu.ID, uu.m_C, uu.ElevationFeet, 0.0f, "UserWaypoint", pe.cartesianPoint);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // A negative index, or the last waypoint's index or beyond, appends; any other index
            // inserts before the selected waypoint. With 3 waypoints, index 2 appends and index 1
            // inserts at 1.
            if (ixSlectedWaypoint < 0 || ixSlectedWaypoint >= waypoints.Count - 1)
            {
                // Only appending refuses a point at the same position as the current last
                // waypoint.
                if (waypoints.Count > 0 && waypoints[waypoints.Count - 1].Position == acc.Position)
                    return false;

                acc.node = node.Nodes.Add(acc.Name);
                waypoints.Add(acc);
            }
            else
            {
                // The tree node goes to the same index as the waypoint, so their orders stay
                // aligned.
                acc.node = node.Nodes.Insert(ixSlectedWaypoint, acc.Name);
                waypoints.Insert(ixSlectedWaypoint, acc);
            }
            // Recomputes leg data and caches without rebuilding the tree, then expands the task
            // node.
            UpdateStatistics();
            node.Expand();

            return true;
        }

        internal void OnLoad()
        {
            // Recomputes each waypoint's cached 3D position from its stored latitude, longitude
            // and elevation, using TaskAGL even for OLC tasks.
            foreach (CTaskWpt p in waypoints)
            {
                // The cached 3D position is at TaskAGL above the elevation, both in feet.
                p.positionV3 = 
                    MathEngine.SphericalToCartesian(p.Position.dLat, p.Position.dLon, Elevation.ElevationFtToAltitude(TaskAGL + p.elevation));
            }
        }

        internal void Forward()
        {
            // Moves the leg start 60 s earlier, so Render sees 60 s more elapsed time and the
            // camera jumps ahead along the leg.
            ticksLegStart -= 60000;
        }

        internal void Backward()
        {
            // Moves the leg start 60 s later. Elapsed time can turn negative, which Render treats
            // as the end of the leg.
            ticksLegStart += 60000;
        }

        internal void Clear()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
