/*
 * Holds a position as latitude and longitude integers in hundredths of an arc second, plus
 * double-degree copies that every setter and loader refreshes. Values come in through the
 * properties, the binary reader used by CDeserialize.CoordArray, degree/minute/second integers, or
 * fixed-width text. They go out as degrees, radians or degree-and-decimal-minute text. Equality
 * and zero tests look at the integers only.
 */
#define TRACE
using System;
using System.Xml.Serialization;

namespace ALRITRA
{
	// Angles are stored as integers in units of 1/360000 degree (1/100 arc second)

	[Serializable]
	public struct COORDINATE
	{

		/// <summary>
		/// Only the integer fields are compared and the cached doubles play no part. Two values set
		/// through dLon whose doubles differ slightly but round to the same unit are therefore
		/// equal.
		/// </summary>
		public static bool operator ==(COORDINATE a, COORDINATE b)
		{
			return ((a.Longitude == b.Longitude) && (a.Latitude == b.Latitude));
		}

		public static bool operator !=(COORDINATE a, COORDINATE b)
		{
			return !((a.Longitude == b.Longitude) && (a.Latitude == b.Latitude));
		}

		public override bool Equals(object o)
		{
			if (!(o is COORDINATE))
				return false;
			return (this.Longitude == ((COORDINATE)o).Longitude) && (this.Latitude == ((COORDINATE)o).Latitude);
		}

		public override int GetHashCode()
		{
			// Returning one constant for every value keeps hashing consistent with Equals, since
			// equal coordinates must hash alike.
			return 0;
		}

		int Longitude;
		int Latitude;

		public const int MAX_LAT = 32400000; // 90 deg = 360000 * 90
		public const int MAX_LON = 64800000; // 180 deg = 360000 * 180

		public int Lon
		{
			get { return Longitude; }
			// Refreshes the degree cache: 18000000 units become 50.0 degrees.
			set { Longitude = value; _dLon = Longitude / 360000.0; }

		}
		public int Lat
		{
			get { return Latitude; }
			set
			{
				// These asserts are compiled in because TRACE is defined at the top of this file.
				System.Diagnostics.Trace.Assert(value <= MAX_LAT);
				System.Diagnostics.Trace.Assert(value >= -MAX_LAT);
				Latitude = value; _dLat = Latitude / 360000.0;
			}
		}

		/// <summary>
		/// The cached degrees are left out of formatter serialization, so the integer fields are
		/// the stored state. XmlSerializer round-trips through the public Lat and Lon setters,
		/// which rebuild the cache.
		/// </summary>
		[NonSerialized]
		double _dLon, _dLat; // double equivalents 
	
		[XmlIgnore]
		public double dLon
		{
			get { return _dLon; }
			// The exact double is kept while the integer is rounded to the nearest unit. For
			// example, 12.5 degrees stores 4500000, and dLon can differ slightly from Lon /
			// 360000.0.
			set { _dLon = value; Longitude = (int)Math.Round(this._dLon * 360000.0); }
		}
		[XmlIgnore]
		public double dLat
		{
			get { return _dLat; }
			set { _dLat = value; Latitude = (int)Math.Round(this._dLat * 360000.0); }
		}

		public void Deserialize(System.IO.BufferedStream inp)
		{
            // Stream values use units ten times coarser than the internal ones, so each is
            // multiplied by 10. Longitude comes first in the stream.
            Longitude = 10 * CDeserialize.Int(inp);
            Latitude = 10 * CDeserialize.Int(inp);
			// limit polar range
			if (Latitude > MAX_LAT || Latitude < -MAX_LAT)
			{
				// A latitude past either pole clears both axes, so the point then reports IsZero.
				Longitude = Latitude = 0; // dump the coordinate
			}
			this.DoubleFromInt();
			return;
		}

		public double rLon
		{
			// Converts degrees to radians using the factor pi / 180.
			get { return this._dLon * 0.01745329251994328; }
		}
		public double rLat
		{
			get { return this._dLat * 0.01745329251994328; }
		}
		public string ToDecimalString()
		{
			return string.Format("Lat:{0:F3}; Lon:{1:F3}; ", _dLat, _dLon);
		}

		public override string ToString()
		{
			string Ws1 = LltoWs(true);
			string Ws2 = LltoWs(false);
			return Ws1 + "; " + Ws2;
		}
		string LltoWs(bool fLatitude)
		{
			// converts to degrees and decimal minutes
			int nDeg; // number of degrees
			int nMin; // number of minutes
			int fs; // remainder below one minute
			int nThousandths; // thousandths of a minute
			char chIndicator;
			int arg = fLatitude ? Lat : Lon; // just to clarify

			if (arg < 0)
			{ // south or west
				if (fLatitude)
					chIndicator = 'S';
				else
					chIndicator = 'W';
				arg = -arg;
			}
			else
			{ // north or east
				if (fLatitude)
					chIndicator = 'N';
				else
					chIndicator = 'E';
			}
			// One degree is 360000 units and one minute is 6000, so a thousandth of a minute is 6
			// units.
			nDeg = arg / 360000;
			// Example: 1 deg 30.5 min = 360000 + 183000 gives nDeg 1, nMin 30, fs 3000, nThousandths 500,
			// shown as 1°30.500.
			nMin = (arg - nDeg * 360000) / 6000;
			fs = arg - nDeg * 360000 - (nMin * 6000);
			nThousandths = fs / 6;

			return string.Format("{0}°{1:00}.{2:000}{3}", nDeg, nMin, nThousandths, chIndicator);
		}
		public bool IsNonZero()
		{
			// ORing the two values gives a nonzero result exactly when at least one of them is
			// nonzero.
			return (Longitude | Latitude) != 0;
		}
		public bool IsZero()
		{
			return (Longitude == 0 && Latitude == 0);
		}
		public void SetZero()
		{
			Longitude = Latitude = 0;
			_dLon = _dLat = 0.0;
		}
		void DoubleFromInt()
		{
			_dLon = Longitude / 360000.0; 
			_dLat = Latitude / 360000.0;
		}
		public void FromIntegers(int degLat, int minLat, int secLat, bool North,
			int degLon, int minLon, int secLon, bool East)
		{
			// set from degree, minute and second integers
			Latitude = 360000 * degLat + 6000 * minLat + (secLat * 6);
			// The hemisphere flags negate the summed magnitude, so false means south or west.
			if (!North) Latitude = -Latitude;
			Longitude = 360000 * degLon + 6000 * minLon + (secLon * 6);
			if (!East) Longitude = -Longitude;
			this.DoubleFromInt();
		}

		internal void FromOLCLat(string p)
		{
			// NDDMMSS
			if (p.Length < 7) return;
			// A string shorter than seven characters leaves the coordinate unchanged. Any first
			// character other than N gives a southern latitude.
			bool N = (p[0] == 'N');
			int DEG = (p[1] - '0') * 10 + (p[2] - '0');
			int MIN = (p[3] - '0') * 10 + (p[4] - '0');
			int SEC = (p[5] - '0') * 10 + (p[6] - '0');

			// Seconds count 100 units each, so N473015 gives 47 * 360000 + 30 * 6000 + 15 * 100 =
			// 17101500.
			Latitude = 360000 * DEG + 6000 * MIN + (SEC * 100);
			if (!N) Latitude = -Latitude;
			DoubleFromInt();
		}

		internal void FromOLCLon(string p)
		{
			// EDDDMMSS
			if (p.Length < 8) return;
			// Only W makes the longitude negative, and any other leading letter is read as east.
			// W0083000 gives -(8 * 360000 + 30 * 6000) = -3060000.
			bool West = (p[0] == 'W');
			int DEG = (p[1] - '0') * 100 + (p[2] - '0') * 10 + (p[3] - '0');
			int MIN = (p[4] - '0') * 10 + (p[5] - '0');
			int SEC = (p[6] - '0') * 10 + (p[7] - '0');
			Longitude = 360000 * DEG + 6000 * MIN + (SEC * 100);
			if (West) Longitude = -Longitude;
			DoubleFromInt();
		}
	} // struct coordinate
} // namespace
