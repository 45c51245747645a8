using System;
using System.Drawing;
using Microsoft.DirectX;

namespace ALRITRA
{
	/// <summary>
	/// Colouring of a flight track. Form1 fills btnColoring in this order and LogManager casts the
	/// selected index, so the order must not change.
	/// </summary>
	public enum LogColoring { ONE_COLOR, ALTITUDE, VARIO, SPEED, SEGMENTS, ENL, TIME }

	public enum PlayState { Unstarted, Playing, Paused, Finished, Stop }

	/// <summary>
	/// Turning direction of a fix, and kind of a statistics segment. The names show in the flight
	/// grid's Dir column.
	/// </summary>
	public enum DIR_STATS { Straight, Left, Right, Mixed, Try, CircleLeft, CircleRight }

	/// <summary>
	/// Flights panel panes. The value indexes TreeHandler.ANodes.
	/// </summary>
	public enum NType { NFile = 0, NPilot = 2, NSite = 3, NDate = 4 }

	/// <summary>
	/// Airspace class, in the order of SuaConfigAll.sua; SUA_LAST is the last slot (Warning).
	/// </summary>
	public enum SUATYPE
	{
		SUA_OTHER, SUA_A, SUA_B, SUA_C, SUA_D, SUA_E, SUA_F, SUA_G, SUA_ALERT, SUA_DANGER,
		SUA_MOA, SUA_PROHIBITED, SUA_RESTRICTED, SUA_TEMPORARY, SUA_LAST
	}

	public enum ALTTYPE { SURFACE, MSL, FL, UNLIMITED }

	public enum AIRPORTTYPE { Civil, Military, CivilMilitary, Private }

	public enum FONT_TYPE { SMALL, MEDIUM }

	public enum OptimizataionStatus { }

	/// <summary>
	/// Header of an IGC file, as Log reads it.
	/// </summary>
	public class IGCHDR
	{
		public DateTime Date;
		public string Pilot;
		public string GliderType;
		public string GliderRegistration;
		public string GliderContestNr;
		public string Site;
		public bool _fZentaNixFile;
		public bool _fZentaNixPRO;
	}

	/// <summary>
	/// A flight file of the Flights panel with the header values it is sorted by.
	/// </summary>
	public struct FType
	{
		public string File;
		public string Pilot;
		public string Site;
		public string Year;
		public string Month;
		public string Day;
		public DateTime D;
	}

	/// <summary>
	/// An airspace limit; altitude is in feet.
	/// </summary>
	public struct ALTITUDE
	{
		public ALTTYPE type;
		public int altitude;
	}

	/// <summary>
	/// Airport flags, filled bit by bit by CDeserialize.AirportFlags.
	/// </summary>
	public struct AFLAGS
	{
		public byte military;
		public byte beacon;
		public byte fuel;
		public byte lights;
		public byte hardsurface;
		public byte suplement;
		public byte rwydir;
		public byte supgerman;
		public byte prefrwy;
		public byte type;
	}

	public struct CRunwayEnd
	{
		public COORDINATE m_C;
		public string m_Sign;
		public string m_Lights;
	}

	/// <summary>
	/// A point object in a QuadSet; rect is where it was last drawn on the screen.
	/// </summary>
	public struct PointEntry
	{
		public COORDINATE C;
		public object obj;
		public Vector3 cartesianPoint;
		public Rectangle rect;
	}

	public struct PolygonEntry
	{
		public object obj;
		public Rectangle rect;
	}

	public delegate void InitializeQuadSetDelegate(QuadSet Q);

	internal struct Const
	{
		/// <summary>Metres per radian of the earth's surface.</summary>
		public const double R2M = 6378137.0;
		/// <summary>Radians to the 1/360000-degree units of COORDINATE.</summary>
		public const double R2TS = 360000.0 * 180.0 / Math.PI;
		/// <summary>Metres per second to feet per minute.</summary>
		public const double MS2FPM = 60.0 / 0.3048;
	}

	/// <summary>
	/// Section tags of a .wa1 database file.
	/// </summary>
	public struct CSerialize
	{
		public const int TYPE_COUNTRY_HEADER = 1;
		public const int TYPE_COUNTRY_END = 2;
		public const int TYPE_AIRPORT_ARRAY = 3;
		public const int TYPE_AIRPORT_NAME_ARRAY = 4;
		public const int TYPE_CITY_NAME_ARRAY = 5;
		public const int TYPE_RUNWAY_ARRAY = 6;
		public const int TYPE_ACOM_ARRAY = 7;
		public const int TYPE_ACOM_HOURS_ARRAY = 8;
		public const int TYPE_NAV_ARRAY = 9;
		public const int TYPE_NAV_NAME_ARRAY = 10;
		public const int TYPE_WAYPOINT_ARRAY = 11;
		public const int TYPE_REMARK_NAME_ARRAY = 12;
		public const int TYPE_SUA_POINTERS = 13;
		public const int TYPE_SUA_DIR = 14;
	}
}

namespace CS
{
	public enum AreaHeaderStyle { Large, Small }
}
