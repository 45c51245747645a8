/*
 * Holds one special-use airspace, filled either from a binary record (parameterless constructor,
 * then Deserialize) or from text records (the bool constructor, one InterpretOpenAirLine call per
 * line, then UserSuaComplete). Both paths end in WrapUp, which derives the lower and upper radii,
 * the centre vector and the WorldWind bounding box. Drawing geometry is built lazily by the first
 * Render through ComputeSpherical and DoXYZ and rebuilt by DoXYZ whenever the vertical
 * exaggeration setting changes. Render then draws the name label, translucent side walls when the
 * camera is tilted, and an outline thinned by camera altitude.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using WorldWind.Renderable;
using Font = Microsoft.DirectX.Direct3D.Font;

namespace ALRITRA
{
    /// <summary>
    /// Renderable Special Use Airspace object
    /// </summary>
    /// 
    public class CSUA
    {
        /// <summary>
        /// Incremented once per instance by ComputeSpherical, which Render calls only while
        /// linePoints is still null.
        /// </summary>
        public static int totalSUAs = 0;

        /// <summary>
        /// Polygon vertices; ComputeSpherical appends a copy of the first point when the ring is
        /// not already closed.
        /// </summary>
        public COORDINATE[] _coords;

        /// <summary>
        /// Two vertices per coordinate, upper then lower, drawn as a triangle strip to form the
        /// walls; linePoints2 keeps only the upper point of each pair and feeds the outline.
        /// </summary>
        public CustomVertex.PositionColored[] linePoints;
        private Vector3[] linePoints2;

        /// <summary>
        /// Exaggeration used by the last DoXYZ; Render compares it with the current setting to
        /// decide whether the vertices must be rebuilt.
        /// </summary>
        private float VerticalExaggeration;

        /// <summary>
        /// Per-vertex values from Tools.DoPoints; Render keeps a vertex for the outline only when
        /// its value exceeds a threshold derived from camera altitude.
        /// </summary>
        private uint[] lineDP;
        private double alt_Low;
        private double alt_Hi;

        public BBox BB;
        public WorldWind.BoundingBox WBB;

        public bool fUserSua;
        public override string ToString()
        {
            return name;
        }

        [Description("Airspace Identifier")]
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // readonly, no inline edit
            }
        }
        /// <summary>
        /// Indexes suaConfig.sua by the enum's integer value, so every SUATYPE value in use needs
        /// an entry there.
        /// </summary>
        public string SuaTypeName
        {
            get
            {
                return AvDb.suaConfig.sua[(int)suaType].Name;
            }
            set
            {
                // readonly, no inline edit
            }
        }

        [Description("Airspace Name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // readonly, no inline edit
            }
        }

        private string _ID;
        /// <summary>
        /// Deserialize reads Sector2 before Sector1, matching the byte order of the binary record.
        /// </summary>
        public char Sector1;
        public char Sector2;

        public SUATYPE suaType;
        private string name;

        /// <summary>
        /// Public because SuaDir.Update filters on the lower altitude.
        /// </summary>
        public ALTITUDE altLow;
        private ALTITUDE altHi;
        
        public string AltitudeTo_Type
        {
            get
            {
                return altHi.type.ToString();
            }
            set
            {
                // readonly, no inline edit
            }
        }
        [Description("Upper Altitude Limit")]
        public string AltitudeTo
        {
            get
            {
                return altHi.altitude.ToString();
            }
            set
            {
                // readonly, no inline edit
            }
        }
        public string AltitudeFrom_Type
        {
            get
            {
                return altLow.type.ToString();
            }
            set
            {
                // readonly, no inline edit
            }
        }
        [Description("Lower Altitude Limit")]
        public string AltitudeFrom
        {
            get
            {
                return altLow.altitude.ToString();
            }
            set
            {
                // readonly, no inline edit
            }
        }

        /// <summary>
        /// Read from the binary record, or set in UserSuaComplete to the midpoint of the bounding
        /// box.
        /// </summary>
        public COORDINATE Center;

        /// <summary>
        /// Positions from AT records; UserSuaComplete converts them to vLabels and then drops this
        /// list.
        /// </summary>
        private List<COORDINATE> labels;
        public Vector3[]    vLabels;

        private uint BBRadius;

        /// <summary>
        /// Assigned by SuaDir.Add and used there as an index into the per-update visited marks.
        /// </summary>
        public int m_index;
        public Vector3 vCenter;

        #region airspace sent by server or cachebased, from a binary source
        /// <summary>
        /// Allocates BB and Center so Deserialize and WrapUp can fill them in place.
        /// </summary>
        public CSUA()
        {
            BB = new BBox();
            Center = new COORDINATE();
        }

        /// <summary>
        /// Field order is fixed: box west, north, east, south; a 14-character ID; two sector bytes;
        /// type; an 18-character name; low type and altitude; high type and altitude; centre;
        /// radius; coordinate array. Reading any field out of order misaligns everything after it.
        /// WrapUp then derives the render values.
        /// </summary>
        public void Deserialize(BufferedStream inp)
        {
            BB.west =       CDeserialize.Int(inp);
            BB.north =      CDeserialize.Int(inp);
            BB.east =       CDeserialize.Int(inp);
            BB.south =      CDeserialize.Int(inp);
            _ID =           CDeserialize.Str(14, inp);
            Sector2 =       (char)inp.ReadByte();
            Sector1 =       (char)inp.ReadByte();
            suaType =       (SUATYPE) CDeserialize.Int(inp);
            name =          CDeserialize.Str(18, inp);
            altLow.type =   (ALTTYPE) CDeserialize.Int(inp);
            altLow.altitude=CDeserialize.Int(inp);
            altHi.type =    (ALTTYPE) CDeserialize.Int(inp);
            altHi.altitude =CDeserialize.Int(inp);
            Center.Deserialize(inp);
            BBRadius =      (uint)CDeserialize.Int(inp);
            _coords =       CDeserialize.CoordArray(inp);
            
            WrapUp();
        }
        #endregion

        #region Airspace defined by wpilot.cnf

        /// <summary>
        /// Whatever the argument, the instance is marked as user airspace and gets the list that
        /// DP, DA and DC records append to.
        /// </summary>
        public CSUA(bool fUserAirspace)
        {
            BB = new BBox();
            Center = new COORDINATE();
            fUserSua = true;
            _coordsList = new List<COORDINATE>();
        }

        /// <summary>
        /// Returns false only for an A record shorter than four characters or with an unknown class
        /// letter; any other unrecognised line returns true and changes nothing. DA and DC throw
        /// when no X record has been seen, and a malformed DA throws ArgumentException. An empty
        /// line throws at line[0].
        /// </summary>
        internal bool InterpretOpenAirLine(string line)
        {
            char R;

            switch (line[0])
            {
                case 'A':
                    if (line.Length < 4) return false;

                    // R is the fifth character and tells two-letter classes apart: "AC CTR" gives
                    // 'T' and SUA_OTHER, while "AC C" gives '\0' and SUA_C.
                    R = (line.Length > 4) ? line[4] : '\0';
                    switch (line[1])
                    {
                        case 'C':
                            // Each AC record resets the arc direction to +1, so a direction set by
                            // a V D record in an earlier airspace does not carry over.
                            oaArcDirection = 1;

                            switch (line[3])
                            {
                                case 'R': suaType = SUATYPE.SUA_RESTRICTED; break;
                                case 'Q': suaType = SUATYPE.SUA_DANGER; break;
                                case 'P': suaType = SUATYPE.SUA_PROHIBITED; break;
                                case 'A': suaType = SUATYPE.SUA_A; break;
                                case 'B': suaType = SUATYPE.SUA_B; break;
                                case 'C':
                                    if (R == 'T' || R == 't') suaType = SUATYPE.SUA_OTHER;
                                    else suaType = SUATYPE.SUA_C;
                                    break;
                                case 'D':
                                    if (R == 'S') suaType = SUATYPE.SUA_OTHER;
                                    else suaType = SUATYPE.SUA_D;
                                    break;
                                case 'E': suaType = SUATYPE.SUA_E; break;
                                // "AC GR" maps to SUA_LAST; any other G class maps to
                                // SUA_PROHIBITED.
                                case 'G':
                                    if (R == 'R') suaType = SUATYPE.SUA_LAST;
                                    else suaType = SUATYPE.SUA_PROHIBITED; break;
                                case 'W': suaType = SUATYPE.SUA_LAST; break;
                                default: return false;
                            }
                            break;

                        case 'H':
                            // AH and AL pass the text after the three-character prefix to
                            // Tools.StringToAlt.
                            altHi = Tools.StringToAlt(line.Substring(3));
                            break;

                        case 'L':
                            altLow = Tools.StringToAlt(line.Substring(3));
                            break;

                        case 'N':
                            // AN sets both name and ID, so user airspaces are keyed in SuaDir by
                            // their trimmed name.
                            name = line.Substring(3).Trim();
                            _ID = name;
                            break;
                        case 'T':
                            COORDINATE c = Tools.AsciiGetPolygonPoint(line.Substring(3));
                            if (labels == null) labels = new List<COORDINATE>();
                            labels.Add(c);
                            break;
                    }
                    break;

                case 'V':
                    // The variable letter follows V after trimming: for "V X=..." rest[0] is 'X'
                    // and Substring(2) skips "X="; a V line with nothing after it throws at
                    // rest[0].
                    string rest = line.Substring(1).Trim();

                    switch (rest[0])
                    {
                        case 'R':
                            oaRadius = Tools.AsciiGetRadius(rest.Substring(1));
                            break;
                        case 'X':
                            oaCenterPosition = Tools.AsciiGetPolygonPoint(rest.Substring(2));
                            // The flag lives in AvDb and is not cleared here, so one X record
                            // satisfies the check for later airspaces too.
                            AvDb.oafXrecordSeen = true;
                            break;

                        case 'D':
                            if (rest.Contains("-")) oaArcDirection = -1;
                            else
                                if (rest.Contains("+")) oaArcDirection = 1;
                            break;
                    }
                    break;

                case 'D':
                    switch (line[1])
                    {
                        case 'P':
                            _coordsList.Add(Tools.AsciiGetPolygonPoint(line.Substring(3)));
                            break;
                        case 'A':
                            if (!AvDb.oafXrecordSeen) throw (new Exception("X record missing"));

                            // Expects "radius,start,end" with whole-degree angles, for example "DA
                            // 5,270,290"; empty entries are dropped before the count check.
                            string[] dArc = line.Substring(3).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            if (dArc.Length != 3) throw (new ArgumentException("Invalid DA line"));
                            int DA_Radius = Tools.AsciiGetRadius(dArc[0]);
                            int DA_StartAngle = Convert.ToInt32(dArc[1]);
                            int DA_EndAngle = Convert.ToInt32(dArc[2]);
                            // Degrees to radians (π/180).
                            float start = (float)(DA_StartAngle * 0.01745329251994328);
                            float end = (float)(DA_EndAngle * 0.01745329251994328);
                            int cnt;
                            float d;

                            // Steps are 0.05235988 rad, which is 3 degrees, and the count covers
                            // the swept angle, adding a full turn when the arc crosses zero.
                            // Example with direction +1, start 350 and end 10: end < start, so cnt
                            // = (10 + 360 − 350) / 3 = 6.67, truncated to 6. Equal angles give a
                            // count of 1.
                            if (oaArcDirection < 0)                             // back counter clockwise
                            {
                                d = -0.05235988f;
                                if (end > start)
                                    cnt = (int)((start + 2 * Math.PI - end) / 0.05235987901687622);
                                else if (end < start)
                                    cnt = (int)((start - end) / 0.05235988f);
                                else
                                    cnt = 1;
                            }
                            else
                            {
                                d = 0.05235988f;
                                if (end < start)
                                    cnt = (int)((end + 2 * Math.PI - start) / 0.05235987901687622);
                                else if (end > start)
                                    cnt = (int)((end - start) / 0.05235988f);
                                else
                                    cnt = 1;
                            }
                            
                            // Starting one step back makes the first loop increment land exactly
                            // on the start angle.
                            float angle = start - d;

                            for (int i = 0; i < cnt; i++)
                            {
                                angle += d;
                                // Angles beyond one full turn are brought back by 2π.
                                if (angle > 2 * Math.PI) angle -= 6.2831855f;
                                COORDINATE p = Tools.PointOnRadialFrom(oaCenterPosition, (uint)DA_Radius, angle);
                                _coordsList.Add(p);
                            }
                            // The end point is appended separately because the truncated count
                            // stops short: in the 350-to-10 example the loop emits 350, 353, 356,
                            // 359, 362 and 365 degrees, then this adds 10.
                            d = end;
                            COORDINATE loc = Tools.PointOnRadialFrom(oaCenterPosition, (uint)DA_Radius, d);
                            _coordsList.Add(loc);
                            break;
                        case 'C':
                            if (!AvDb.oafXrecordSeen) throw (new Exception("X record missing"));
                            // A DC circle is 119 points at 3-degree steps from 0 through 354
                            // degrees; it is left open here and ComputeSpherical later closes it
                            // by repeating the first point.
                            DA_Radius = Tools.AsciiGetRadius(line.Substring(3));
                            cnt = 119;
                            d = -0.05235988f;
                            for (int i = 0; i < cnt; i++)
                            {
                                d += 0.05235988f;
                                COORDINATE p = Tools.PointOnRadialFrom(oaCenterPosition, (uint)DA_Radius, d);
                                _coordsList.Add(p);
                            }
                            break;
                    }
                    break;
            }

            return true;
        }
        /// <summary>
        /// Parse state carried between lines of one airspace: arc direction, radius and the centre
        /// from the last X record.
        /// </summary>
        private int oaArcDirection;
        private int oaRadius;
        private COORDINATE oaCenterPosition;

        private List<COORDINATE> _coordsList;

        /// <summary>
        /// Call after the last text record; with no points it returns false and changes nothing.
        /// Otherwise it moves the points into _coords and drops the list, so later DP, DA or DC
        /// lines on this instance would have no list to append to.
        /// </summary>
        public bool UserSuaComplete()
        {
            if (_coordsList.Count == 0) return false;

            _coords = _coordsList.ToArray();
            _coordsList.Clear();
            _coordsList.Capacity = 0;
            _coordsList = null;

            BB.UpdateFromArray(_coords);

            // The centre is the integer midpoint of the box: south 100 and north 201 give 150.
            Center.Lat = (BB.south + BB.north) / 2;
            Center.Lon = (BB.east + BB.west) / 2;

            if (labels != null)
            {
                vLabels = new Vector3[labels.Count];

                // Labels sit at the mean of the two limits, scaled by the same factor and
                // exaggeration as WrapUp, so they appear halfway up the walls.
                double alt = 0.5 * (altHi.altitude + altLow.altitude) * 0.30480370641307;


                alt = AvDb.currentWorld.EquatorialRadius + WorldWind.World.Settings.VerticalExaggeration * alt;

                for (int i = 0; i < labels.Count; i++)
                {
                    COORDINATE C = labels[i];
                    vLabels[i] = MathEngine.SphericalToCartesian(C.dLat, C.dLon, alt);
                }


                labels.Clear();
                labels.Capacity = 0;
                labels = null;
            }

            WrapUp();
            return true;
        }

        #endregion

        private static void OnIndexBufferCreate(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each radius is the equatorial radius plus exaggeration times altitude times the scale
        /// factor; an unlimited upper limit is taken as 18000. WBB spans the box and both radii and
        /// is what SuaDir.Update tests against the view frustum.
        /// </summary>
        private void WrapUp()
        {
            alt_Low = AvDb.currentWorld.EquatorialRadius + WorldWind.World.Settings.VerticalExaggeration * altLow.altitude * 0.30480370641307;
            alt_Hi = AvDb.currentWorld.EquatorialRadius + WorldWind.World.Settings.VerticalExaggeration * (altHi.type == ALTTYPE.UNLIMITED ? 18000.0 : altHi.altitude) * 0.30480370641307;
            vCenter = MathEngine.SphericalToCartesian(Center.dLat, Center.dLon, 0.5*(alt_Hi + alt_Low)); 


            WBB = new WorldWind.BoundingBox(BB.dSouth, BB.dNorth, BB.dWest, BB.dEast, (float)alt_Low, (float)alt_Hi);
        }



        /// <summary>
        /// Needs at least one coordinate, since it reads _coords[0].
        /// </summary>
        private void ComputeSpherical()
        {

            // When the last point differs from the first, a copy of the first is appended so both
            // the wall strip and the outline close the ring.
            if (_coords[0] != _coords[_coords.Length - 1])
            {
                COORDINATE[] newCoords = new COORDINATE[_coords.Length + 1];
                _coords.CopyTo(newCoords, 0);
                newCoords[newCoords.Length - 1] = newCoords[0];
                _coords = newCoords;
            }

            linePoints = new CustomVertex.PositionColored[_coords.Length * 2];
            linePoints2 = new Vector3[linePoints.Length / 2];

            // Render pairs lineDP[i] with linePoints2[i], so lineDP must not be longer than the
            // coordinate array.
            lineDP = Tools.DoPoints(_coords);


            DoXYZ();


            totalSUAs++;
        }
        /// <summary>
        /// Repeats the radius and centre calculation of WrapUp with the current exaggeration, then
        /// rewrites every vertex.
        /// </summary>
        private void DoXYZ()
        {
            VerticalExaggeration = WorldWind.World.Settings.VerticalExaggeration;

            int v = (int)suaType;

            alt_Low = AvDb.currentWorld.EquatorialRadius + VerticalExaggeration * altLow.altitude * 0.30480370641307;
            alt_Hi = AvDb.currentWorld.EquatorialRadius + VerticalExaggeration * (altHi.type == ALTTYPE.UNLIMITED ? 18000.0 : altHi.altitude) * 0.30480370641307;
            vCenter = MathEngine.SphericalToCartesian(Center.dLat, Center.dLon, 0.5 * (alt_Hi + alt_Low));

            int c = AvDb.suaConfig.sua[v].suaColor.ToArgb();
            int opacity = AvDb.suaConfig.sua[v].Opacity;

            // Replaces the alpha byte with the configured opacity: colour 0xFF00FF00 with opacity
            // 80 becomes 0x5000FF00.
            c = (opacity << 24) + (c & 0xffffff);

            int j = 0;
            int j2 = 0;

            // Coordinate i fills linePoints[2i] at the upper radius and linePoints[2i+1] at the
            // lower, so the strip alternates top and bottom and each neighbouring pair forms one
            // wall quad.
            for (int i = 0; i < _coords.Length; i++)
            {
                Vector3 up = MathEngine.SphericalToCartesian(_coords[i].dLat, _coords[i].dLon, alt_Hi);
                linePoints2[j2].X = linePoints[j].X = up.X;
                linePoints2[j2].Y = linePoints[j].Y = up.Y;
                linePoints2[j2].Z = linePoints[j].Z = up.Z;

                linePoints[j].Color = c;

                j++;
                j2++;


                Vector3 dwn = MathEngine.SphericalToCartesian(_coords[i].dLat, _coords[i].dLon, alt_Low);
                linePoints[j].X = dwn.X;
                linePoints[j].Y = dwn.Y;
                linePoints[j].Z = dwn.Z;
                linePoints[j].Color = c;

                j++;

            }
        }

        public Rectangle Render(WorldWind.DrawArgs drawArgs)
        {
            Rectangle labelRect = AvDb.RectEmpty;

            // While another airspace is selected, every other one skips drawing; once 7000 ms have
            // passed since the selection, the next other airspace to render clears it but still
            // draws nothing this frame.
            if (AvDb.selectedSUA != null && AvDb.selectedSUA != this)
            {
                // there is a selected airspace, we render it only
                TimeSpan ts = DateTime.Now.Subtract(AvDb.selectedSUATime);
                if (ts.TotalMilliseconds > 7000) AvDb.selectedSUA = null;// this would be a one frame lockout
                return labelRect;
            }

            // These are the same type, user and non-user filters that SuaDir.Update applies.
            if (!AvDb.suaConfig.sua[(int)suaType].Visible) return labelRect;

            if (!AvDb.suaConfig.ShowUserSua)
                if (fUserSua) return labelRect;
            if (!AvDb.suaConfig.ShowZentaNixSua)
                if (!fUserSua) return labelRect;

            // Labels are drawn only with the camera at or below 350000.
            bool showTextAndIcon = drawArgs.WorldCamera.Altitude <= 350000;

            if (showTextAndIcon && AvDb.suaConfig.ShowNames)
            {
                if (fUserSua && vLabels != null)
                {
                    // Every AT label is drawn, but only the last label's rectangle is returned.
                    foreach(Vector3 vec in vLabels)
                        labelRect = RenderLabel(drawArgs, vec, name);
                }
                else
                {
                    labelRect = RenderLabel(drawArgs,vCenter , name);
                }

            }

            // Geometry is built on first render and rebuilt whenever the exaggeration setting
            // differs from the value last used.
            if (linePoints == null)
            {
                ComputeSpherical();
            }
            else if (VerticalExaggeration != WorldWind.World.Settings.VerticalExaggeration)
                DoXYZ();

            // Walls are drawn only when the camera tilts more than 5 degrees and exaggeration is
            // non-zero. Culling is turned off so both faces show, and texture stage 0 is disabled
            // so vertex colours apply; both states are restored afterwards. A strip of n vertices
            // gives n − 2 triangles: a closed five-point ring has 10 vertices and 8 triangles.
            if (drawArgs.WorldCamera.Tilt.Degrees > 5.0)
            {
                if (WorldWind.World.Settings.VerticalExaggeration != 0)
                {
                    if (linePoints != null)
                    {
                        if (AvDb.suaConfig.sua[(int)suaType].Visible)
                        {
                            // The sides, drawn without culling
                            Cull oldCull = drawArgs.device.RenderState.CullMode;
                            drawArgs.device.RenderState.CullMode = Cull.None;

                            // Draw the sides
                            drawArgs.device.VertexFormat = CustomVertex.PositionColored.Format;

                            TextureOperation oldTextureState = drawArgs.device.TextureState[0].ColorOperation;
                            drawArgs.device.TextureState[0].ColorOperation = TextureOperation.Disable;
                            drawArgs.device.DrawUserPrimitives(PrimitiveType.TriangleStrip, linePoints.Length - 2, linePoints);

                            drawArgs.device.RenderState.CullMode = oldCull;
                            drawArgs.device.TextureState[0].ColorOperation = oldTextureState;
                        }
                    }
                }
            }


            #region draw outline

            // A new Line is created for each frame and disposed once the outline is drawn.
            Line line = new Line(drawArgs.device);
            // Threshold is camera altitude divided by VisibleDensity: at 100000 with a density of
            // 1000 it is 100, so a vertex valued 100 is dropped and 101 is kept; higher cameras
            // keep fewer vertices.
            uint visibleDensity = (uint)(drawArgs.WorldCamera.Altitude / AvDb.suaConfig.VisibleDensity);

            List<Vector3> ll = new List<Vector3>();
            for (int i = 0; i < lineDP.Length; i++)
            {
                if (lineDP[i] > visibleDensity)
                {
                    ll.Add(linePoints2[i]);
                }
            }
            Vector3[] parray = ll.ToArray();

            Vector2[] points = new Vector2[parray.Length];
            ll.Clear();

            // Each kept upper vertex is projected to screen coordinates for the 2D line.
            for (int i = 0; i < parray.Length; i++)
            {
                Vector3 vIn = parray[i];
                Vector3 screenPoint = drawArgs.WorldCamera.Project(vIn);

                points[i].X = screenPoint.X;
                points[i].Y = screenPoint.Y;
            }
            line.Width = 3.0f;
            line.Draw(points, AvDb.suaConfig.sua[(int)suaType].suaColor);
            line.Dispose();

            #endregion

            return labelRect;
        }

        /// <summary>
        /// Centres the text on the projected point in the type's configured colour, including that
        /// colour's own alpha rather than the opacity setting, and returns its screen rectangle.
        /// </summary>
        private Rectangle RenderLabel(DrawArgs drawArgs, Vector3 vCenter, string name)
        {
            Rectangle labelRect;


            Vector3 screenPoint = drawArgs.WorldCamera.Project(vCenter);

            Font font = AvDb.suaConfig.GetFont();

            // airspace name
            {

                string Ident = name;

                int i = (int)suaType;
                

                int col = AvDb.suaConfig.sua[i].suaColor.ToArgb();
                
                labelRect = font.MeasureString(null, Ident, 0, col);

                screenPoint.Y -= labelRect.Height / 2;
                screenPoint.X -= labelRect.Width / 2;

                int ix = (int)Math.Round(screenPoint.X);
                int iy = (int)Math.Round(screenPoint.Y);

                labelRect.Offset(ix, iy);
                font.DrawText(null, Ident, ix, iy, col);
            }
            return labelRect;
        }

        
    }

}
