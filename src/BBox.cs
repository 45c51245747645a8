/*
 * Tracks a latitude/longitude box in integer units, 360000 per degree. A new box is zeroed, Update
 * and UpdateFromArray grow it to enclose points, and the d-properties convert to float degrees.
 */
namespace ALRITRA
{
	public class BBox
	{
		public int east;

		public int north;

		public int west;

		public int south;

		public override string ToString()
		{
			// F gives two decimals, so 1800000 prints as 5.00.
			return string.Format("w:{0:F}; n:{1:F}; e:{2:F}; s:{3:F} ", west / 360000d, north / 360000d, east / 360000d, south / 360000d);
		}

		public void Set(int e, int n, int w, int s)
		{
			east = e;
			north = n;
			west = w;
			south = s;
		}

		public void SetMax()
		{
			north = COORDINATE.MAX_LAT;
			south = -COORDINATE.MAX_LAT;
			west = -COORDINATE.MAX_LON;
			east = COORDINATE.MAX_LON;
		}

		public void Clear()
		{
			Set(0, 0, 0, 0);
		}

		public float dNorth
		{
			get
			{
				return north / 360000f;
			}
			set
			{
				// The cast truncates toward zero, so 0.000001 degrees becomes 0.
				north = (int)(value * 360000f);
			}
		}

		public float dSouth
		{
			get
			{
				return south / 360000f;
			}
			set
			{
				south = (int)(value * 360000f);
			}
		}

		public float dEast
		{
			get
			{
				return east / 360000f;
			}
			set
			{
				east = (int)(value * 360000f);
			}
		}

		public float dWest
		{
			get
			{
				return west / 360000f;
			}
			set
			{
				west = (int)(value * 360000f);
			}
		}

		public COORDINATE Center()
		{
			// Integer division truncates, e.g. north 7 and south 2 give Lat 4.
			return new COORDINATE { Lat = (north + south) / 2, Lon = (east + west) / 2 };
		}

		public BBox()
		{
			Clear();
		}

		private bool IsCoordIn(COORDINATE C)
		{
			// Points on an edge count as inside.
			if (C.Lat < south || C.Lat > north)
			{
				return false;
			}
			if (C.Lon > east || C.Lon < west)
			{
				return false;
			}
			return true;
		}

		public void Update(COORDINATE C)
		{
			// North and south both zero is read as an empty box, so the first point collapses the
			// box onto itself.
			if (north == 0 && south == 0)
			{
				Set(C.Lon, C.Lat, C.Lon, C.Lat);
				return;
			}
			if (C.Lon < west)
			{
				west = C.Lon;
			}
			if (C.Lon > east)
			{
				east = C.Lon;
			}
			if (C.Lat > north)
			{
				north = C.Lat;
			}
			if (C.Lat < south)
			{
				south = C.Lat;
			}
		}

		/// <summary>
		/// Each point widens the box only on sides it falls outside.
		/// </summary>
		public void UpdateFromArray(COORDINATE[] aC)
		{
			foreach (COORDINATE C in aC)
			{
				Update(C);
			}
		}
	}
}
