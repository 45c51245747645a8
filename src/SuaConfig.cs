/*
 * Holds the airspace display settings and writes them to an XML file: global filters such as the
 * flight level cap, camera height and density, plus a name, colour, opacity and visibility entry
 * for each airspace class. The constructor builds fifteen class entries in a fixed order and
 * records each one's array position in _ix. Colours travel through the int icolor, so
 * PrepareForSerialization must run before writing and AfterDeserialization after reading.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

using Microsoft.DirectX.Direct3D;
using System.IO;

namespace ALRITRA {
	#region SuaConfigAll

	public class SuaConfigAll {

		int			ignoreAboveFL;
		bool		fShowNames;
		bool		fShowUserSua;
		bool		fShowWpSua;
		int			density;
		int			displayIfLowerThan;
		public FONT_TYPE	suaFontType;
		Microsoft.DirectX.Direct3D.Font					suaFont;

		public SuaConfig[]		sua;

		[Category("General Airspace Settings"), Description("Ignore All Airspace Above this Flight Level")]
		public int IgnoreAboveFL
		{
			get { return ignoreAboveFL; }
			// Values outside 1 to 999 are dropped and the old level kept, so setting 1000 leaves
			// the default 180.
			set { if (value >= 1 && value < 1000) ignoreAboveFL = value;}
		}

		[Category("General Airspace Settings"), Description("Display Airspace Names")]
		public bool ShowNames
		{
			get { return fShowNames; }
			set { fShowNames = value; }
		}

		[Category("General Airspace Settings"), Description("Show User-Defined Airspace")]
		public bool ShowUserSua
		{
			get { return fShowUserSua; }
			set { fShowUserSua = value; }
		}

		[Category("General Airspace Settings"), Description("Show ZentaNix Airspace")]
		public bool ShowZentaNixSua
		{
			get { return fShowWpSua; }
			set { fShowWpSua = value; }
		}

		[Category("General Airspace Settings")]
		public int VisibleDensity
		{
			get { return density; }
			// Low values are raised rather than rejected, so 50 stores 100; there is no upper
			// bound.
			set { if (value < 100) value = 100;  density = value; }
		}

		[Category("General Airspace Settings"), Description("Show ZentaNix Airspace")]
		public int VisibleIfCameraLowerThanKm
		{
			get { return displayIfLowerThan; }
			// Only 6 to 1999 are stored; anything else, such as 5, leaves the previous value.
			set { if (value > 5  && value < 2000) displayIfLowerThan = value; }
		}

		public int WarningDistance = 100;

		[Category("Information")]
		public int LoadedSUAs
		{
			// Computed from SuaDir on every read and, having no setter, is not written by the XML
			// serializer.
			get { return SuaDir.GetNumberOfLoadedSUAs(); }
		}

		public SuaConfigAll()
		{
			ignoreAboveFL= 180;
			density= 600;
			fShowNames= true;
			fShowUserSua = fShowWpSua = true;
			displayIfLowerThan = 250;
			this.suaFontType = FONT_TYPE.MEDIUM;
			// The font is looked up once here; GetFont returns this cached one even if suaFontType
			// changes later.
			suaFont = Fonts3D.GetFont(suaFontType);
			sua= new SuaConfig[15];
			sua[0] = new SuaConfig();
			sua[0].Init("Other", Color.Gray, false);

			sua[1] = new SuaConfig();
			sua[1].Init("Class A", Color.Blue, false);

			sua[2] = new SuaConfig();
			sua[2].Init("Class B", Color.Green, true);

			sua[3] = new SuaConfig();
			sua[3].Init("Class C", Color.Magenta, true);  

			sua[4] = new SuaConfig();
			sua[4].Init("Class D", Color.BlueViolet, false);

			sua[5] = new SuaConfig();
			sua[5].Init("Class E", Color.Brown, false);

			sua[6] = new SuaConfig();
			sua[6].Init("Class F", Color.BurlyWood, false);

			sua[7] = new SuaConfig();
			sua[7].Init("Class G", Color.Magenta, false);

			sua[8] = new SuaConfig();
			sua[8].Init("Alert", Color.Red, false);

			sua[9] = new SuaConfig();
			sua[9].Init("Danger", Color.Red, false);

			sua[10] = new SuaConfig();
			sua[10].Init("MOA", Color.Red, false);

			sua[11] = new SuaConfig();
			sua[11].Init("Prohibited", Color.Red, true);

			sua[12] = new SuaConfig();
			sua[12].Init("Restricted", Color.Red, true);

			sua[13] = new SuaConfig();
			sua[13].Init("Temporary", Color.Purple, false);

			sua[14] = new SuaConfig();
			sua[14].Init("Warning", Color.Red, false);

			// Entries can later be matched to their class slot through _ix, e.g. 3 for Class C.
			for (int ix = 0; ix < sua.Length; ix++)
				sua[ix]._ix = ix;
		}

		public void Serialize(string FileName)
		{
			// Each colour is copied into icolor first, which is the value AfterDeserialization
			// reads back; otherwise the file holds stale colours.
			foreach (SuaConfig s in sua)
				s.PrepareForSerialization();

			System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(SuaConfigAll));
			System.IO.TextWriter writer = new StreamWriter(FileName);
			xs.Serialize(writer, this);
			writer.Close();
		}

		internal Microsoft.DirectX.Direct3D.Font GetFont() { return suaFont; }
	}
	#endregion

	#region SuaConfig
	public class SuaConfig {

		string	name;
		byte	opacity;
		[Browsable(false)]
		public int icolor;
		[NonSerialized]
		Color	suacolor;
		[NonSerialized]
		[Browsable(false)]
		public int _ix;
		bool	fVisible;

		public override string ToString()
		{
			return name;
		}

		[Category("Airspace Class"), ReadOnly(true)]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		[Category("Airspace Class"), Description("Opacity (20-255)")]
		public byte Opacity
		{
			get { return opacity; }
			set { opacity = value; }
		}

		[Category("Airspace Class")]
		public Color suaColor {
			get { return suacolor; }
			set { suacolor = value; }
		}

		[Category("Airspace Class")]
		public bool Visible
		{
			get { return fVisible; }
			set { fVisible = value; }
		}
	
		public void Init(string name, Color _color, bool fVisible)
		{
			this.fVisible = fVisible;
			Name = name;
			suacolor = _color;
			// Every class starts at the same opacity whatever its colour.
			opacity = 140;
		}

		public void PrepareForSerialization()
		{
			icolor = suacolor.ToArgb();
		}

		/// <summary>
		/// Rebuilds the colour from icolor and sets the index, which the caller must pass as the
		/// entry's array position.
		/// </summary>
		public void AfterDeserialization(int ix)
		{
			this.suacolor = Color.FromArgb(icolor);
			this._ix = ix;
		}
	}
	#endregion
}
