/*
 * Describes one airport from the AvDb tables and draws it on the globe. Its Category-tagged
 * properties turn stored codes into readable text: runway, frequency and remark lines come from
 * inclusive index ranges into AvDb.Runways, AvDb.Frequencies and AvDb.RemarkNames, and code
 * numbers pick names from the static lookup tables. Render lazily loads textures and a sprite
 * shared by every airport, then chooses icon, runway numbers and name label by camera altitude,
 * and returns the screen rectangle it covered.
 */
using System;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using WorldWind;
using System.Drawing;
using System.IO;

namespace ALRITRA
{
    public class CAirport : CVfrBase
    {
        /// <summary>
        /// Count of the hard-surface icons airport0.png to airport7.png; m_Flags.rwydir picks one
        /// of them, so it has to stay within 0 to 7.
        /// </summary>
        private const int AIRP_TEXTURES = 8;
        /// <summary>
        /// Format passed when measuring the name label; None applies no alignment flags.
        /// </summary>
        private static DrawTextFormat m_textFormat = DrawTextFormat.None;
        public uint m_ID;
        public AFLAGS m_Flags;
        public string m_Fuels;
        public short m_Elevation;
        /// <summary>
        /// Inclusive range: GetRunway and Render both use indices from m_FirstRunway up to and
        /// including m_LastRunway in AvDb.Runways.
        /// </summary>
        public ushort m_FirstRunway; //index in apt.dat
        public ushort m_LastRunway;
        /// <summary>
        /// Inclusive range into AvDb.Frequencies, used by GetRadio.
        /// </summary>
        public ushort m_FirstComm; //index in apt.dat
        public ushort m_LastComm;
        /// <summary>
        /// Inclusive range into AvDb.RemarkNames, used by GetRemark.
        /// </summary>
        public ushort m_FirstRem;
        public ushort m_LastRem;
        /// <summary>
        /// Indexed by the numeric value of CAcom.COMM_TYPE, so entry order follows that enum; index
        /// 0 serves UNKNOWN.
        /// </summary>
        private static string[] pFreqName = 
        {
            "?",
            "Approach/Dep Ctrl",
            "Air/Ground",
            "Airport Advisory Srvce",
            "Area Control Center",
            "Airligt Command Post",
            "Aerodrome Flight Info Service",
            "Approach Control", 
            "Arrival Control",
            "ARSA",
            "Air Route Traffic Control",
            "ASOS", 
            "ATIS",
            "AWOS",
            "Centralized Approach Control", 
            "Clearance Delivery",
            "Air Traffic Ctrl Center",
            "CTAF",
            "Departure Control",
            "DIRECTOR (radar/approach)", 
            "EMERGENCY",
            "Flight Comm Center",
            "Flight Operations Center",
            "Flight Service Station",
            "Ground Control Approach", 
            "Ground Ctrl/Clerance Delivery",
            "Ground Control",
            "Gate Control",
            "Helicopter Frequency",
            "Information", //29
            "Misc", 
            "Multicom",
            "Parameters", //32
            "Operations", 
            "Prelight",
            "Pilot To Metro Service",
            "Command Post", 
            "Pilot To Dispatcher", 
            "Remote Comm Outlet", 
            "Radio", //39
            "Radar Only Frequency", 
            "Remote Flight Service Station"  , 
            "Ramp Control",
            "Single Frequency Approach", 
            "Terminal Control Area",
            "Terminal Radar Service Area",
            "Tower", //46
            "Unicom" //47
        };

        /// <summary>
        /// Indexed directly by the byte CRunway.m_Surface.
        /// </summary>
        static private string[] pRunwaySfc =
        {
            "?",
            "Asphalt",
            "Concrete",
            "Composite>50%%",
            "Bituminour",
            "Asph/Concrete",
            "Permanent", //not documented in database
            "", //permanent
            "Clay",
            "Composite<50%%",
            "Coral",
            "Graded Soil",
            "Grass",
            "Gravel",
            "Ice",
            "Laterite",
            "Crushed Rock", //Macadam
            "Plastic", //membrane
            "Hardened Soil",
            "Steel",
            "Sand",
            "Snow",
            "Unpaved",
            "Unknown",
            "Dirt", //not documented in Database
            "?",
        };
        /// <summary>
        /// Indexed by the numeric value of each character in m_Fuels; see Fuel.
        /// </summary>
        static string[] pFuelName = 
        {
            "Jet A+, Kerosene fuel, Type A, Jet A or JP-1 With icing inhibitor.",
            "Jet A, without icing inhibitor",
            "Jet A1+, Jet A1 with icing inhibitor.",
            "Jet B. Wide cut turbine fuel. Without icing inhibitor.",
            "JP-4, wide cut turbine fuel.",
            "JP-5 Kerosene.",
            "Jet A1, without icing inhibitor.",
            "JP-7 Jet Propellant type 7", 
            "JP-8 SemiKerosene",
            "Jet B+, wide cut turbine fuel with icing inhibitor.",
            "115/145 octane gasoline, leaded.", 
            "100/130 octane gasoline, leaded.", 
            "91/96 octane gasoline, leaded.",
            "80/87 octane gasoline, leaded.", 
            "",
            "80 octane gasoline, unleaded.",
            "Aviation Gasoline (AVGAS), octane unknown.",
            "108/135 octane gasoline, leaded.",
            "",
            "Jet fuel available but type is unknown.",
            "73 octane gasoline, unleaded.",
            "100LL low lead, aviation gasoline.",
            "Type Unknown",
            "?"
        };

        /// <summary>
        /// The empty setter, repeated on every Category-tagged property here, drops assignments, so
        /// these values always come from the fields and AvDb.
        /// </summary>
        [System.ComponentModel.Category("Airport Data")]
        public string Position
        {
            get { return m_C.ToString(); }
            set { }
        }

        [System.ComponentModel.Category("Airport Data")]
        public string AirportName
        {
            get { return AvDb.AirportNames[m_index]; }
            set { }
        }
        [System.ComponentModel.Category("Airport Data")]
        public string Identifier
        {
            get { return m_IDENT; }
            set { }
        }
        [System.ComponentModel.Category("Airport Data")]
        public float Variation
        {
            get { return m_Variation; }
            set { }
        }
        [System.ComponentModel.Category("Airport Data")]
        public string Type
        {
            // Casts the military flag to AIRPORTTYPE and shows that enum member's name.
            get { return ((AIRPORTTYPE)m_Flags.military).ToString(); }
            set { }
        }
        [System.ComponentModel.Category("Airport Data")]
        public string Fuel
        {
            get {
                // An empty m_Fuels yields null. Otherwise each character is a code, not text: its
                // char value indexes pFuelName, and at most the first four codes are joined with
                // spaces.
                int n = m_Fuels.Length;
                if (n == 0) return null;
                // Example: characters with values 21 and 5 give "100LL low lead, aviation
                // gasoline. JP-5 Kerosene."
                int i = m_Fuels[0];
                string ss = pFuelName[i];
                // j runs 1 to 3 and stops early at the string's end, which caps the list at four
                // codes.
                for (int j = 1; j < 4; j++)
                {
                    if (j >= n) break;
                    i = m_Fuels[j];
                    ss += " " + pFuelName[i];
                }
                return ss;
            }
            set { }
        }
        [System.ComponentModel.Category("Airport Data")]
        public string Elevation
        {
            get {
                // m_Elevation is in feet; for the meters setting it is scaled by about 0.3048 and
                // the cast truncates, so 1000 ft becomes 304.8 and is shown as "304 meters";
                // otherwise the feet value is shown with the feet setting's name.
                int elev = m_Elevation; 
                if (Form1.wpConfig.Units.Altitude == UNITS_ALTITUDE.meters) 
                    elev = (int)(elev * 0.30480370641307);
                return string.Format("{0} {1}", elev, Form1.wpConfig.Units.Altitude);
            }
            set { }
        }
        
        [System.ComponentModel.Browsable(false)]
        public int ElevationFeet
        {
            // Raw feet value for code, hidden from property browsing by Browsable(false).
            get { return m_Elevation; }
        }

        private string GetRunway(int ixRunway)
        {
            // Runway length and width are stored in feet; under the KM distance setting they are
            // divided by 3.2808 to give meters. Example: length 8000, width 150, surface 1 and
            // ends "09"/"27" give "09-27 2438x46m Asphalt".
            float _ft = 1.0f;
            string unit = "ft";
            if (Form1.wpConfig.Units.Distance == UNITS_DISTANCE.KM)
            {
                _ft = 3.2808f;
                unit = "m";
            }
            int i = m_FirstRunway + ixRunway;
            // Past the last runway the result is null, so Runway1 to Runway5 show only as many
            // runways as the airport has, up to five.
            if (i > m_LastRunway) return null;
            CRunway rw = AvDb.Runways[i];
            string sfc = pRunwaySfc[rw.m_Surface];
            string ss = null;
            // When m_Flags.suplement is nonzero the width is left out, giving for example "09-27
            // 8000ft Asphalt".
            if (m_Flags.suplement == 0)
                ss = string.Format("{0}-{1} {2}x{3}{4} {5}",
                rw.m_End[0].m_Sign,
                rw.m_End[1].m_Sign,
                Math.Round(rw.m_Length / _ft), Math.Round(rw.m_Width / _ft),
                unit, sfc);
            else
                ss = string.Format("{0}-{1} {2}{3} {4}",
                rw.m_End[0].m_Sign,
                rw.m_End[1].m_Sign,
                Math.Round(rw.m_Length / _ft),
                unit, sfc);
          
            return ss;
        }
        [System.ComponentModel.Category("Airport Runways")]
        public string Runway1 { 
            get { return GetRunway(0);  }
            set { }
        }
        [System.ComponentModel.Category("Airport Runways")]
        public string Runway2 { 
            get { return GetRunway(1);  }
            set { }
        }
        [System.ComponentModel.Category("Airport Runways")]
        public string Runway3 { 
            get { return GetRunway(2);  }
            set { }
        }
        [System.ComponentModel.Category("Airport Runways")]
        public string Runway4 { 
            get { return GetRunway(3);  }
            set { }
        }
        [System.ComponentModel.Category("Airport Runways")]
        public string Runway5 { 
            get { return GetRunway(4);  }
            set { }
        }
        private string GetRadio(int ixRadio)
        {
            int i = m_FirstComm + ixRadio;
            // Same inclusive-range check as GetRunway; Radio1 to Radio9 cover at most nine
            // frequencies.
            if (i > m_LastComm) return null;
            CAcom acom = AvDb.Frequencies[i];
            
            string fhours = null;
            // Hours stay null when m_iAcomRemarks is 0; String.Format prints null as nothing, so a
            // TWR record with frequency "118.30" gives "Tower 118.30 " with a trailing space.
            if (acom.m_iAcomRemarks != 0) fhours = AvDb.FrequencyHours[acom.m_iAcomRemarks];
            string freq = pFreqName[(int)acom.m_CommType];
            string ss = string.Format("{0} {1} {2}", freq, acom.aFrequency, fhours);

            return ss;
        }

        [System.ComponentModel.Category("Frequencies")]
        public string Radio1 { 
            get { return GetRadio(0);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio2 { 
            get { return GetRadio(1);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio3 { 
            get { return GetRadio(2);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio4 { 
            get { return GetRadio(3);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio5 { 
            get { return GetRadio(4);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio6 { 
            get { return GetRadio(5);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio7 { 
            get { return GetRadio(6);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio8 { 
            get { return GetRadio(7);  }
            set { }
        }
        [System.ComponentModel.Category("Frequencies")]
        public string Radio9 { 
            get { return GetRadio(8);  }
            set { }
        }


        #region Txt
        /// <summary>
        /// Category names for remarks, indexed by the char value of the first character of each
        /// AvDb.RemarkNames entry.
        /// </summary>
        static string[] pRemarksLongName =
        {
            "" ,                    //0
            "CIRCLE1" ,             //1
            "CIRCLE2" ,               //2
            "CIRCLE3" ,               //3 
            "CIRCLE4" ,             //4 
            "Lights" ,                //5 
            "JASU" ,                   //6
            "Fuel" ,                   //7
            "TRANSIT ALERT" ,     //8
            "Restricted" ,        //9
            "CAUTION"  ,               //10
            "SERVICE CAUTION" , //11
            "TRAFFIC PATTERN" , //12
            "NOISE ABADMENT" ,   //13
            "CUSTOMS" ,                //14
            "Misc" ,                        //15
            "Opr Hours" ,                //16
            "WEIGHT BEARING" , //17
            "NS ABTMT" ,                  //18
            "RWY" ,                            //19
            "AF",                               //20
            "MC",                              //21
            "NG",                              //22
            "AOE",                             //23
            "N",                              //24
            "FLUID",            //25
            "CG",                   //26
            "OIL",                   //27
            "CSTM/AG/IMG NAV",  //28
            "AFRC",                 //29
            "NASA",                 //30
            "INBD NTC",            //31
            "403 WG AFRC",        //32
            "AFRC 934 AW",       //33
            "ANG 133 AW",         //34
            "FLUID NAVY",        //35
            "FUEL NAVY",          //36
            "OIL NAVY",           //37
            "JASU NAVY",         //38
            "MISC NAVY",         //39
            "NS ABTMT NAVY",     //40
            "OPR HOURS NAVY",  //41
            "RSTD NAVY",            //42
            "TRAN ALERT NAVY",   //43
            "LGT VFR",                //44
            "A",                                //45
            "AR",                              //46
            "ANG",                           //47
            "ARNG",                        //48
            "A-GEAR",                      //49
            "ANG ARNG",                  //50
            "ANG 150 TFG",              //51
            "City",                //52
            "ILS",                                //53
            "CSTMS/IMG",                     // 54
            "NG OPS",                                   //    55
            "SERVICE",                                 //56
            "FIRE",                  //57
            "REMARKS",                  //58
            "FUEL AF",                 //59
            "",
        };
        #endregion //Txt

        private string GetRemark(int ixRem)
        {
                // Each remark string starts with a one-character category code followed by the
                // text, so it needs at least one character. Codes 0 to 4 (blank and the CIRCLE
                // entries) give null, which means a Remark property can be null while later ones
                // still show text.
                int i = m_FirstRem + ixRem;
                if (i > m_LastRem) return null;
                string rem = AvDb.RemarkNames[i];
                int n = rem[0];
                {
                    // Example: a remark whose first character has value 7 followed by "100LL"
                    // gives "Fuel: 100LL".
                    if (n < 5)
                        return null;
                    else
                        return string.Format("{0}: {1}", pRemarksLongName[n], rem.Substring(1));
                }
         }

        // These functions return drawable strings; null if no drawable string.
        [System.ComponentModel.Category("Remarks")]
        public string Remark1 { 
            get { return GetRemark(0); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark2 { 
            get { return GetRemark(1); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark3 { 
            get { return GetRemark(2); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark4 { 
            get { return GetRemark(3); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark5 { 
            get { return GetRemark(4); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark6 { 
            get { return GetRemark(5); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark7 { 
            get { return GetRemark(6); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark8 { 
            get { return GetRemark(7); }
            set { }
        }
        [System.ComponentModel.Category("Remarks")]
        public string Remark9 { 
            get { return GetRemark(8); }
            set { }
        }
        // Load airport textures and record the icon size.
        private static Texture[] m_AirportTexture;
        /// <summary>
        /// Icon used when m_Flags.hardsurface is 0. These statics are shared by every airport and
        /// filled once by Initialize.
        /// </summary>
        private static Texture m_AirportTextureSoft;
        private static bool m_fInitialized = false;
        /// <summary>
        /// Taken from the first hard-surface texture and used as source rectangle and centre for
        /// every airport icon, so all icon files are expected to share that size.
        /// </summary>
        private static Rectangle m_spriteSize;
        private static Sprite m_sprite = null;
        public float m_Variation;
        /// <summary>
        /// Index into AvDb.AirportNames for this airport's name.
        /// </summary>
        public ushort m_index;
        /// <summary>
        /// Radius passed to SphericalToCartesian when placing runway-end labels.
        /// </summary>
        public float _altitude;

        

        /// <summary>
        /// Loads all eight hard-surface textures, then the soft-surface one, from Form1.IconsPath,
        /// reads the first texture's size and creates the shared sprite. The flag is set last, so
        /// if any step throws, Render runs the whole load again on its next call.
        /// </summary>
        public void Initialize(DrawArgs drawArgs)
        {
            int i;
            m_AirportTexture = new Texture[AIRP_TEXTURES];
            for (i = 0; i < AIRP_TEXTURES; i++)
            {
                string filename = string.Format("airport{0}.png", i);
                string path = Path.Combine(Form1.IconsPath,filename);

                m_AirportTexture[i] = ImageHelper.LoadIconTexture(drawArgs.device,path );
            }
            string path2 = Path.Combine(Form1.IconsPath, "AirportSoft.png"); 
            m_AirportTextureSoft = ImageHelper.LoadIconTexture(drawArgs.device, path2);
            // The using block releases the surface obtained only to read the texture size.
            using (Surface s = m_AirportTexture[0].GetSurfaceLevel(0))
            {
                SurfaceDescription desc = s.Description;
                m_spriteSize = new Rectangle(0, 0, desc.Width, desc.Height);
            }
           m_sprite = new Sprite(drawArgs.device);
            m_fInitialized = true;
        }

        /// <summary>
        /// Projects the point to screen space, centres the text on it and returns the text
        /// rectangle moved to where it was drawn; Render ignores the return value.
        /// </summary>
        public System.Drawing.Rectangle DrawLabel(DrawArgs drawArgs, Microsoft.DirectX.Direct3D.Font ft, Vector3 cartesianP, string label)
        {
            Vector3 pos = drawArgs.WorldCamera.Project(cartesianP);
            Rectangle rect = ft.MeasureString(null, label, 0, Color.White);
            pos.Y = pos.Y - rect.Height / 2;
            pos.X = pos.X - rect.Width / 2;
            ft.DrawText(null, label, (int)pos.X, (int)pos.Y, Color.White);
            rect.Offset((int)pos.X,(int)pos.Y);
            return rect;
        }

        public Rectangle Render(DrawArgs drawArgs, Vector3 cartesianPoint)
        {
            // Load the texture, if necessary.
            if (!m_fInitialized) Initialize(drawArgs);

            // Initialization runs before this check, so textures load even while airports are
            // hidden; hidden airports return AvDb.RectEmpty and draw nothing.
            if (!Form1.wpConfig.Airports.Show) return AvDb.RectEmpty;

            // Draw the icon when far away; otherwise draw the runway numbers.
            bool drawIcon = (drawArgs.WorldCamera.Altitude > 110000d ? true : false);
            
            // Draw the label when close enough to the airport.
            // If the airport is too far away for its label to appear legible, then don't draw its label.
            bool drawLabel = (drawArgs.WorldCamera.Altitude > 350000d ? false : true);
           // Determine 2D world texture coordinates.

            Vector3 pos = drawArgs.WorldCamera.Project(cartesianPoint);
            Microsoft.DirectX.Direct3D.Font ft = Fonts3D.GetFont(FONT_TYPE.MEDIUM);
            // Camera altitude gives three bands: above 350000 only the icon is drawn; above 110000
            // and up to 350000 the icon and the name; at 110000 or lower the runway-end numbers
            // and a centred name, with no icon.
            if (drawIcon)
            {
                if (m_sprite != null)
                {
                    Texture iconTexture;
                    if (m_Flags.hardsurface != 0)
                    {
                        // rwydir chooses one of the AIRP_TEXTURES hard-surface icons.
                        int i = m_Flags.rwydir;
                        iconTexture = m_AirportTexture[i];
                    }
                    else
                    {
                        iconTexture = m_AirportTextureSoft;
                    }

                    m_sprite.Begin(SpriteFlags.AlphaBlend);
                    // The centre argument puts the icon's middle on the projected point.
                    m_sprite.Draw(iconTexture, m_spriteSize, new Vector3(m_spriteSize.Width / 2, m_spriteSize.Height / 2, 0),
                        new Vector3(pos.X, pos.Y, 0), System.Drawing.Color.White);
                    // Moves the label start right by half the icon width plus 4 pixels; a 32-pixel
                    // icon shifts it by 20.
                    pos.X = pos.X + (m_spriteSize.Width / 2 + 4); //Work out how much to move right;
                    m_sprite.End();
                }
            }
            else
            {
                //Draw only Runway Numbers
                for(int i = m_FirstRunway;i <= m_LastRunway; i++)
                {
                    // Both ends of every runway in the inclusive range get their sign drawn, using
                    // _altitude as the radius.
                    CRunway rw = AvDb.Runways[i];
                    CRunwayEnd rwye = rw.m_End[0];
                    Vector3 loc0 = MathEngine.SphericalToCartesian((float)rwye.m_C.dLat, (float)rwye.m_C.dLon, (float)_altitude);
                    DrawLabel(drawArgs, ft, loc0, rwye.m_Sign);

                    rwye = rw.m_End[1];
                    Vector3 loc1 = MathEngine.SphericalToCartesian((float)rwye.m_C.dLat, (float)rwye.m_C.dLon, (float)_altitude);
                    DrawLabel(drawArgs, ft, loc1, rwye.m_Sign);
                }
            }
            if (drawLabel)
            {
                string airportName = AvDb.AirportNames[m_index];

                Rectangle labelBounds = ft.MeasureString(null, airportName, m_textFormat, Color.Magenta);
                // Vertically centred on the point; horizontally centred only in runway-number
                // mode, otherwise it starts right of the icon.
                pos.Y = pos.Y - labelBounds.Height / 2; //Center align
                if (!drawIcon) pos.X = pos.X - labelBounds.Width / 2;

                // The same rounded coordinates position both the text and the returned rectangle.
                int nx = (int)Math.Round(pos.X);
                int ny = (int)Math.Round(pos.Y);
                labelBounds.Offset(nx, ny);
                ft.DrawText(null,
                    airportName,
                    nx,
                    ny,
                    Color.Magenta);

                // The selected airport gets a 2-pixel magenta underline; the Line object is
                // created and disposed on each call.
                if(AvDb.GetSelectedPointEntry() == this)
                {
                    Line l = new Line(drawArgs.device);
                    Microsoft.DirectX.Vector2[] v = new Vector2[2];
                    v[0].X = nx;
                    v[1].X = nx + labelBounds.Width;
                    v[0].Y = v[1].Y = ny + labelBounds.Height;
                    l.Width = 2;
                    l.Draw(v, Color.Magenta);
                    l.Dispose();
                }
                if (drawIcon)
                {
                    // With an icon, the rectangle grows 20 pixels left and right and 4 up and
                    // down, then shifts 20 left, so it also covers the icon: a label at x 100
                    // width 60 becomes x 60 width 100, right edge still 160.
                    labelBounds.Inflate(20, 4);
                    labelBounds.Offset(-20, 0);
                }
                return labelBounds;
            }
            else
            {
                // Without a label, a 24x24 box whose top-left is 16 pixels left of and above the
                // current position is returned; pos.X has already been moved past the icon when
                // one was drawn.
                Point p = new Point((int)pos.X - 16, (int)pos.Y - 16);
                Size s = new Size(24, 24);
                Rectangle labelBounds = new Rectangle(p, s);
                return labelBounds;
            }
        }
   }
}
