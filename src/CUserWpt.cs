/*
 * Holds a user-defined waypoint that belongs to a CUserWaypointFile and mirrors its file record.
 * FromDatFile parses one comma-separated line into a new waypoint and adds it to the file's list,
 * and ToDatFile writes the same layout back. Editable properties refuse changes when the file is
 * read-only and otherwise mark it modified. WaypointToNodeAndQuadSet registers the waypoint in a
 * tree view and a spatial set, and Render draws its icon and name with textures shared by all
 * waypoints, returning the screen rectangle it covered.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace ALRITRA
{
    public class CUserWpt:CVfrBase
    {
        private string _ID;
        private string _Name;
        private string _Remark;
        private USER_ATTR _Attr;
        private short _Elev; // ft above m.s.l.
        /// <summary>
        /// Radius used for the 3D position: the world's equatorial radius plus the elevation
        /// converted to meters and scaled by vertical exaggeration.
        /// </summary>
        public double altitude;

        [System.ComponentModel.Category("User Waypoint")]
        public string ID
        {
            get { return _ID; }
            // Changes to a read-only file are dropped silently; otherwise the file is marked
            // modified before the value is stored, even if the value is unchanged.
            set {
                    if (parentFile.ReadOnly) return;
                    parentFile.Modified = true;
                    _ID = value; }
        }
        [System.ComponentModel.Category("User Waypoint")]
        public string Name
        {
            get { return _Name; }
            set {
                    if (parentFile.ReadOnly) return;
                    parentFile.Modified = true;
                    _Name = value; }
        }
        [System.ComponentModel.Category("User Waypoint")]
        public string Remark
        {
            get { return _Remark; }
            set {
                    if (parentFile.ReadOnly) return;
                    parentFile.Modified = true;
                    _Remark = value; }
        }
        [System.ComponentModel.Category("User Waypoint")]
        public USER_ATTR Attributes
        {
            get { return _Attr; }
            set {
                    if (parentFile.ReadOnly) return;
                     parentFile.Modified = true;
                     _Attr = value; }
        }
        [System.ComponentModel.Category("User Waypoint")]
        public string Elevation
        {
            get {
                int elev = _Elev;
                // Unlike CAirport this rounds, so 1000 ft shows as "305 meters".
                if (Form1.wpConfig.Units.Altitude == UNITS_ALTITUDE.meters) elev = (int)Math.Round(elev * 0.30480370641307);
                return string.Format("{0} {1}", elev, Form1.wpConfig.Units.Altitude);
            }
            // Elevation cannot be edited here; the setter ignores assignments.
            set { }
        }
        [System.ComponentModel.Category("User Waypoint")]
        public string Position
        {
            get { return m_C.ToString(); }
            set { }
        }


        [System.ComponentModel.Category("User Waypoint")]
        public string File
        {
            // Name of the owning file; parentFile must be set before this is read.
            get { return parentFile.Name; }
            set { }
        }

        [System.ComponentModel.Browsable(false)]
        public int ElevationFeet
        {
            get { return _Elev; }
        }

        public CUserWpt()
        {
        }

        /// <summary>
        /// Builds a plain waypoint (attribute waypoint) with no remark.
        /// </summary>
        public CUserWpt(string name, string id, short elevationFt, double dLat, double dLon, CUserWaypointFile parentFile)
        {
            _Name = name;
            _ID = id;
            _Elev = elevationFt;
            m_C.dLat = dLat;
            m_C.dLon = dLon;
            _Attr = USER_ATTR.waypoint;
            this.parentFile = parentFile;
            // Example: 1000 ft with vertical exaggeration 1 gives EquatorialRadius + 304.8.
            altitude = AvDb.currentWorld.EquatorialRadius + WorldWind.World.Settings.VerticalExaggeration * elevationFt * 0.30480370641307; 
        }

        /// <summary>
        /// Either target may be null to skip it. The tree node shows "ID Name" and carries the
        /// waypoint in Tag; the point entry uses altitude as the radius for its Cartesian position.
        /// </summary>
        internal void WaypointToNodeAndQuadSet(TreeNode nodeParent, QuadSet Q)
        {
            if(nodeParent != null)
            {
                TreeNode node = nodeParent.Nodes.Add(string.Format("{0} {1}", _ID, _Name));
                node.Tag = this;
            }
            if(Q != null)
            {
                PointEntry pointEntry = new PointEntry();
                pointEntry.C = m_C;
                pointEntry.obj = this;
                pointEntry.cartesianPoint = MathEngine.SphericalToCartesian(m_C.dLat, m_C.dLon, altitude);
                Q.Add(pointEntry);
            }
        }

        /// <summary>
        /// Expects ID, latitude, longitude, elevation, attributes, name and an optional remark.
        /// Empty fields are removed by the split, so an empty field shifts later ones left. Any
        /// exception, from too few fields or an unreadable number, shows a message and adds
        /// nothing, because the list Add is the last step.
        /// </summary>
        internal static void FromDatFile(CUserWaypointFile parentFile, string line)
        {
            char[] delimiters = new char[] { ',' };
            string[] fields = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            try
            {
                if (fields.Length < 6) throw new Exception();

                CUserWpt uwpt = new CUserWpt();

                uwpt._ID = fields[0];
                int i;
                uwpt.m_C.Lat = Tools.Atoll(fields[1], out i);
                uwpt.m_C.Lon = Tools.Atoll(fields[2], out i);

                // e.g. fields[3] may be "8100FT", "8100 ft", "-900m", "3000M", or "4321".
                // <number>
                // <number>[FT]
                // <number> [FT]
                // <number>[M]
                // <number> [M]
                string number = null;
                string unit = null;
                string elev = fields[3];
                // Stays 0 when every character after an optional leading minus is a digit; that
                // case means no unit.
                int first_nondigit = 0;
                // Traces: "8100FT" stops at 4 giving "8100" and "FT"; "-900m" skips the minus and
                // stops at 4 giving "-900" and "m"; "8100 ft" stops at the space and Trim leaves
                // "ft"; "4321" has no unit.
                for (int p = (elev[0] == '-' ? 1 : 0); p < elev.Length; p++)
                {
                    if (elev[p] < '0' || elev[p] > '9')
                    {
                        first_nondigit = p;
                        break;
                    }
                }
                if(first_nondigit > 0)
                {
                    number = elev.Substring(0, first_nondigit);
                    unit = elev.Substring(first_nondigit).Trim();
                }
                else
                {
                    number = elev;
                }
                // number is in ft if unit starts with 'f' or 'F', else number is in meters.
                if(unit != null && (unit[0]=='f' || unit[0]=='F'))
                {
                    uwpt._Elev = Convert.ToInt16(number);
                }
                else
                {
                    // Anything but a unit starting with f or F, including no unit, is read as
                    // meters and converted to feet: "-900m" becomes -2953 and "4321" becomes
                    // 14176.
                    uwpt._Elev = (short)Math.Round(Convert.ToInt16(number) * 3.2808);
                }

                uwpt._Attr = Tools.AtoATTRNew(fields[4]);

                uwpt._Name = fields[5];
                // Fields beyond the seventh are ignored.
                if (fields.Length > 6) uwpt._Remark = fields[6];
                
                // Same radius formula as the constructor, from the stored feet value.
                uwpt.altitude = AvDb.currentWorld.EquatorialRadius + WorldWind.World.Settings.VerticalExaggeration * uwpt._Elev * 0.30480370641307;

                uwpt.parentFile = parentFile;

                // Record added to parentFile->UserWaypoints__List.
                parentFile.UserWaypoints_List.Add(uwpt);
            }
            catch
            {
                MessageBox.Show(string.Format("Invalid User Waypoint: {0}", line));
            }
        }

        internal void ToDatFile(StreamWriter sw)
        {
            // Writes the FromDatFile layout; elevation always gets an F suffix so it reads back as
            // feet, and a null remark leaves a trailing comma that the reader's split drops.
            sw.WriteLine(string.Format("{0},{1},{2},{3}F,{4},{5},{6}",
                _ID,
                Tools.LltoWs(m_C.Lat, true, false),
                Tools.LltoWs(m_C.Lon, false, false),
                _Elev,
                Tools.AttrToString(_Attr),
                _Name,
                _Remark));
        }

        // Render a waypoint icon and label.
        // Returns the rectangle enclosing the entire label-and-icon.
        // Caller uses this rectangle to discover whether the mouse is hovering on the label-and-icon.

        // Load waypoint texture and record the icon size.
        private static Texture m_TextureLandable;
        private static Texture m_TextureNonLandable;
        private static bool m_fInitialized = false;
        private static Rectangle m_spriteSize;
        private static Sprite m_sprite = null;
        public CUserWaypointFile parentFile;

        /// <summary>
        /// The sprite size comes from the non-landable texture and is used for both icons. The flag
        /// is set last, so a failed load is retried on the next Render.
        /// </summary>
        private void Initialize(DrawArgs drawArgs)
        {
            m_TextureLandable = ImageHelper.LoadIconTexture(drawArgs.device,Path.Combine(Form1.IconsPath, "airport_norunwayfuel.png"));
            m_TextureNonLandable = ImageHelper.LoadIconTexture(drawArgs.device, Path.Combine(Form1.IconsPath, "Intersection.png"));
            using (Surface s = m_TextureNonLandable.GetSurfaceLevel(0))
            {
                SurfaceDescription desc = s.Description;
                m_spriteSize = new Rectangle(0, 0, desc.Width, desc.Height);
            }
            m_sprite = new Sprite(drawArgs.device);
            m_fInitialized = true;
        }

        internal Rectangle Render(DrawArgs drawArgs, Vector3 cartesianPoint)
        {
            // Load the texture, if necessary.
            if (!m_fInitialized) Initialize(drawArgs);
            // Always draw the icon.
            bool drawIcon = true;

            // Draw the label when close enough to the waypoint.
            // If the waypoint is too far away for its label to appear legible, then don't draw its label.
            bool drawLabel = (drawArgs.WorldCamera.Altitude > 350000d ? false : true);

            // Determine 2D world texture coordinates.
            Vector3 pos = drawArgs.WorldCamera.Project(cartesianPoint);
            Microsoft.DirectX.Direct3D.Font ft = Fonts3D.GetFont(FONT_TYPE.MEDIUM);

            if (drawIcon)
            {
                if (m_sprite != null)
                {
                    Texture iconTexture;
                    // Either the airfield or the landingpoint attribute selects the landable icon.
                    if((Attributes & USER_ATTR.airfield) != 0 || (Attributes & USER_ATTR.landingpoint) != 0)
                    {
                        iconTexture = m_TextureLandable;
                    }
                    else
                    {
                        iconTexture = m_TextureNonLandable;
                    }
                    m_sprite.Begin(SpriteFlags.AlphaBlend);
                    m_sprite.Draw(iconTexture, m_spriteSize, new Vector3(m_spriteSize.Width / 2, m_spriteSize.Height / 2, 0),
                        new Vector3(pos.X, pos.Y, 0), System.Drawing.Color.White);
                    // Shifts the label start right by half the icon width plus 4 pixels.
                    pos.X = pos.X + (m_spriteSize.Width / 2 + 4);
                    m_sprite.End();
                }
            }
            // The label is drawn when camera altitude is 350000 or less; the icon is drawn at
            // every altitude.
            if (drawLabel)
            {
                System.Drawing.Rectangle labelBounds = ft.MeasureString(null, Name, 0, System.Drawing.Color.White);
                // Centres the label vertically on the point; it always starts right of the icon.
                pos.Y -= labelBounds.Height / 2;
                int nx = (int)Math.Round(pos.X);
                int ny = (int)Math.Round(pos.Y);
                labelBounds.Offset(nx, ny);
                ft.DrawText(null, Name, nx, ny, Form1.wpConfig.UserWaypoints.Color);

                // The selected waypoint gets a 2-pixel underline in the configured waypoint
                // colour.
                if(AvDb.GetSelectedPointEntry() == this)
                {
                    Line l = new Line(drawArgs.device);
                    Microsoft.DirectX.Vector2[] v = new Vector2[2];
                    v[0].X = nx;
                    v[1].X = nx + labelBounds.Width;
                    v[0].Y = v[1].Y = ny + labelBounds.Height;
                    l.Width = 2;
                    l.Draw(v, Form1.wpConfig.UserWaypoints.Color);
                    l.Dispose();
                }

                if (drawIcon)
                {
                    // Grows the hover rectangle to cover the icon on the left: 40 pixels wider and
                    // 8 taller, with the right edge unchanged.
                    labelBounds.Inflate(20,4);
                    labelBounds.Offset(-20, 0);
                }

                return labelBounds;
            }
            else
            {
                // Without a label a fixed 24x24 box near the shifted position is returned.
                Point p = new Point((int)pos.X - 16, (int)pos.Y - 16);
                Size s = new Size(24, 24);
                Rectangle labelBounds = new Rectangle(p, s);
                return labelBounds;
            }
        }
    }
}
