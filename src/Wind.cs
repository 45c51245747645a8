/*
 * Estimates wind from successive heading and ground-speed samples and files the estimates by
 * altitude. WindCalc.UpdateWind is the per-sample entry point. First, isCircling smooths the
 * heading change and sets the circling state. Only while circling does AdvWindCircle fit a circle
 * through the three latest ground-velocity vectors and smooth its centre into the current wind.
 * Each estimate then goes to WindMemory, which keeps the latest wind and accumulated time per 200
 * m and per 1000 ft band. It also goes into a three-slot history that isCircling uses to restore
 * the wind when turning stops.
 */
using System;
using System.Xml.Serialization;

namespace ALRITRA
{
	/* Memory keeps the wind magnitude, direction and accumulated seconds
	 * for each altitude segment, in meters and in feet.
	 */
	public class WindMemory
	{
		public const int MEMORY_SEGMENTS = 20;
		public const float SEGMENT_SIZE_METERS = 200.0f;	// number of meters in each segment
		public const float SEGMENT_SIZE_FEET = 1000f;

		/// <summary>
		/// Index i of MemoryMeters covers altitudes from i * 200 m, and index i of MemoryFeet
		/// covers i thousand feet. The top slot of each also takes everything higher.
		/// </summary>
		public RadialT[] MemoryMeters = new RadialT[MEMORY_SEGMENTS];
		public RadialT[] MemoryFeet = new RadialT[MEMORY_SEGMENTS];

		public struct RadialT
		{
			public float Magnitude;
			public float Direction;
			public int Seconds;
			public RadialT(float Mag, float Dirn, int Seconds)
			{
				this.Magnitude = Mag;
				this.Direction = Dirn;
				this.Seconds = Seconds;
			}

			/// <summary>
			/// Adds as vectors rather than adding angles, so 10@90 plus 10@270 cancel to magnitude
			/// 0. The seconds simply add.
			/// </summary>
			public static RadialT operator +(RadialT r1, RadialT r2)
			{
				WindCalc.Cartesian v1 = r1.ToCartesian();
				WindCalc.Cartesian v2 = r2.ToCartesian();
				WindCalc.Cartesian sum = v1 + v2;
				RadialT r3 = RadialT.ToRadial(sum, r1.Seconds + r2.Seconds);
				return r3;
			}

			public static RadialT ToRadial(WindCalc.Cartesian vCart, int Seconds)
			{
				RadialT vRad = new RadialT();
				vRad.Magnitude = (float)System.Math.Sqrt(vCart.x * vCart.x + vCart.y * vCart.y);
				// Atan2 gives the mathematical angle from the x axis. Subtracting it from 90
				// converts it to the angle from the y axis used by ToCartesian, folded into 0 to
				// 360. A vector (0, 5) yields 0 and (-5, 0) yields 270.
				vRad.Direction = (float)(System.Math.Atan2(vCart.y, vCart.x) / WindCalc.ToRad);
				vRad.Direction = 90.0f - vRad.Direction;
				if (vRad.Direction < 0)
					vRad.Direction += 360.0f;
				vRad.Seconds = Seconds;
				return vRad;
			}

			WindCalc.Cartesian ToCartesian()
			{
				WindCalc.Cartesian vCart = new WindCalc.Cartesian();
				vCart.x = (float)(this.Magnitude * System.Math.Sin(this.Direction * WindCalc.ToRad));
				vCart.y = (float)(this.Magnitude * System.Math.Cos(this.Direction * WindCalc.ToRad));
				return vCart;
			}
			public override string ToString()
			{
				return this.Magnitude + "@" + this.Direction + "deg";
			}

		}



		public static WindMemory operator +(WindMemory w1, WindMemory w2)
		{
			WindMemory w = new WindMemory();
			// Both memories hold MEMORY_SEGMENTS slots, so one loop over the meter array covers
			// the feet array too.
			for (int i = 0; i < w1.MemoryMeters.Length; i++)
			{
				w.MemoryMeters[i] = w1.MemoryMeters[i] + w2.MemoryMeters[i];
				w.MemoryFeet[i] = w1.MemoryFeet[i] + w2.MemoryFeet[i];
			}
			return w;
		}
		public void UpdateMemory(int Altitude, float Magnitude, float Direction, int seconds)
		{
			int segment;
			// The band index is clamped to 0..19, so 1150 falls in slot 5 and anything from 3800
			// up falls in slot 19.
			segment = (int)(Altitude / SEGMENT_SIZE_METERS);
			if (segment >= MEMORY_SEGMENTS)
				segment = MEMORY_SEGMENTS - 1;
			else if (segment < 0)
				segment = 0;

			// Magnitude and direction are overwritten with the latest reading while seconds
			// accumulate. Each slot thus reports the newest wind and the total time spent in its
			// band.
			this.MemoryMeters[segment].Magnitude = Magnitude;
			this.MemoryMeters[segment].Direction = Direction;
			this.MemoryMeters[segment].Seconds += seconds;

			// feet
			segment = (int)(Altitude * 3.2808 / 1000.0); //meters to thousands of feet
			if (segment >= MEMORY_SEGMENTS)
				segment = MEMORY_SEGMENTS - 1;
			else if (segment < 0)
				segment = 0;
			this.MemoryFeet[segment].Magnitude = Magnitude;
			this.MemoryFeet[segment].Direction = Direction;
			this.MemoryFeet[segment].Seconds += seconds;

		}
	}


	/***********************************************************************/

	public class WindCalc
	{
		private Radial AverageWindPro = new Radial(0, 0);
		private Radial AverageWindAdv = new Radial(0, 0);
		/// <summary>
		/// Holds three past wind estimates, newest at index 0. UpdateWind shifts them and
		/// isCircling reads them when circling ends.
		/// </summary>
		private Radial[] AdvPastWind = new Radial[3];
		private DIR_STATS lastDir = DIR_STATS.Straight;

		private WindMemory Memory = new WindMemory();

		private Cartesian proWind, advWind;
		/// <summary>
		/// Holds the ground-velocity vectors of the last three samples, newest at index 0, which
		/// serve as the points of the circle fit.
		/// </summary>
		private Cartesian[] Speeds = new Cartesian[3];
		/// <summary>
		/// Time constants for EulerIntegrate: a step of DeltaT moves the smoothed value by DeltaT /
		/// constant of the gap.
		/// </summary>
		private const int tcWind = 400;
		private const int tcWindAdv = 500;

		public const float ToRad = 0.017453292f;

		/// <summary>
		/// Time accumulated since the history last shifted.
		/// </summary>
		private int timeStamp;
		private int wcDeltaT;
		private float LastHeading;
		public float AverageDeltaHeading;
		private bool bCircling;


		public struct Radial
		{
			public float Magnitude;
			public float Direction;

			public Radial(float Mag, float Dirn)
			{
				this.Magnitude = Mag;
				this.Direction = Dirn;
			}
		}

		public struct Cartesian
		{
			public float x;
			public float y;
			public Cartesian(float xVal, float yVal)
			{
				this.x = xVal;
				this.y = yVal;
			}

			public static Cartesian operator +(Cartesian c1, Cartesian c2)
			{
				return new Cartesian(c1.x + c2.x, c1.y + c2.y);
			}

			public override string ToString()
			{
				return "x:" + this.x + ";y:" + this.y;
			}
		}

		/**********************************************************************************************/

		/* Properties */
		public Radial WindPro { get { return this.AverageWindPro; } }

		public short WindProDir { get { return (short)(this.AverageWindPro.Direction); } }

		public float WindProMagnitude { get { return this.AverageWindPro.Magnitude; } }

		public Radial WindAdv { get { return this.AverageWindAdv; } }

		public short WindAdvDir { get { return (short)AverageWindAdv.Direction; } }

		public float WindAdvMagnitude { get { return AverageWindAdv.Magnitude; } }

		public bool Circling { get { return this.bCircling; } }

		public bool UpdateWind(float AirSpeed, float GroundSpeed, float Heading,
			int Altitude, int deltaTime, ref DIR_STATS dir)
		{
			this.wcDeltaT = deltaTime;

			// isCircling must run first because it sets bCircling, which AdvWindCircle requires.
			// When it returns false, neither the estimate nor the memory is updated.
			if (!isCircling(Heading, this.wcDeltaT, GroundSpeed, ref dir))
				return false;

			//Updating average winds
			AverageWindAdv = AdvWindCircle(GroundSpeed, Heading);

			Memory.UpdateMemory(
					Altitude,
					AverageWindAdv.Magnitude,
					AverageWindAdv.Direction, deltaTime
				);

			this.timeStamp += deltaTime;
			// The history shifts once the accumulated time passes 10. With deltaTime 4 that
			// happens on the third call, at 12, and the counter then restarts at 0.
			if (this.timeStamp > 10)
			{
				this.AdvPastWind[2] = this.AdvPastWind[1];
				this.AdvPastWind[1] = this.AdvPastWind[0];
				this.AdvPastWind[0] = this.AverageWindAdv;
				this.timeStamp = 0;
			}
			return true;
		}

		private bool isCircling(float NewHeading, int DeltaT, float GroundSpeed, ref DIR_STATS dir)
		{

			// The absolute change is folded into 0 to 180, so a turn from 350 to 10 counts as 20,
			// not 340.
			float deltaHeading = Math.Abs(NewHeading - LastHeading);
			if (deltaHeading > 180)
				deltaHeading = 360 - deltaHeading; // this deltaHeading is required to be positive 

			// Smooths the per-sample heading change with time constant 15. With DeltaT 1 and an
			// average of 0, a 30-degree change lifts the average to 2.
			this.AverageDeltaHeading = EulerIntegrate(this.AverageDeltaHeading,
				deltaHeading - AverageDeltaHeading, DeltaT, 15);

			const float MAX_VALUE_SUM = 9.0f;

			// Circling is declared once the smoothed change exceeds 9 degrees per sample.
			if (this.AverageDeltaHeading > MAX_VALUE_SUM)
			{ //then it's Circling

				this.bCircling = true; // i.e (after this code) "IS still circling"

				// The signed change is wrapped into -180 to 180 so its sign gives the turn sense.
				// Going from 350 to 10 gives -340, which wraps to 20 and counts as CircleRight.
				int delta = ((int)(NewHeading - LastHeading)); // for sense info
				if (delta > 180) delta -= 360;
				else if (delta < -180) delta = 360 + delta;

				// Changes under 3 degrees repeat the previous sense instead of recomputing it.
				if (deltaHeading < 3)
					dir = this.lastDir;
				else
					dir = this.lastDir = ((delta > 0) ? DIR_STATS.CircleRight : DIR_STATS.CircleLeft);
			}
			else
			{ // flying straight...
				// On the switch from circling to straight, the wind falls back to the oldest
				// history entry. The two newer slots are overwritten with it, so the estimates
				// made late in the turn are dropped.
				if (bCircling)
				{
					//Restores memory
					this.AverageWindAdv = this.AdvPastWind[2];
					this.AdvPastWind[1] = this.AverageWindAdv;
					this.AdvPastWind[0] = this.AverageWindAdv;
				}
				this.bCircling = false;

				dir = this.lastDir = DIR_STATS.Straight;

			}

			// The heading is stored on both paths so the next call measures the change from this
			// sample.
			this.LastHeading = NewHeading;

			return this.bCircling;
		}

		/// <summary>
		/// Acts as a first-order lag: the value moves by DeltaT / TimeConst of Error, or by the
		/// whole Error once DeltaT reaches TimeConst. With LastValue 0, Error 30, DeltaT 5 and
		/// TimeConst 15, the result is 10.
		/// </summary>
		private float EulerIntegrate(float LastValue, float Error, int DeltaT, int TimeConst)
		{
			float integratedValue;

			if (DeltaT >= TimeConst)
				integratedValue = LastValue + Error;
			else
				integratedValue = (float)(LastValue + ((double) DeltaT / TimeConst) * Error);

			return integratedValue;
		}

		/// <summary>
		/// Takes the excess of ground speed over airspeed and combines it with the current
		/// estimate's component along the heading. The result, resolved along the heading, is fed
		/// into proWind with time constant tcWind.
		/// </summary>
		private WindCalc.Radial proWindCalc(double AirSpeed, double GroundSpeed,
			double Heading)
		{
			Radial r;
			Cartesian c;
			double v = GroundSpeed - AirSpeed;
			double v2 = -AverageWindPro.Magnitude * Math.Cos((Heading - AverageWindPro.Direction) * ToRad);
			c.x = (float)(Math.Sin(Heading * ToRad) * (v - v2));
			c.y = (float)(Math.Cos(Heading * ToRad) * (v - v2));

			proWind.x = EulerIntegrate(proWind.x, c.x, wcDeltaT, tcWind);
			proWind.y = EulerIntegrate(proWind.y, c.y, wcDeltaT, tcWind);

			r = toRadial(this.proWind);

			return r;
		}

		/// <summary>
		/// Direction is measured from the y axis toward the x axis, so 90 degrees maps to
		/// (Magnitude, 0).
		/// </summary>
		public static Cartesian toCartesian(Radial vRad)
		{
			Cartesian vCart = new Cartesian();
			vCart.x = (float)(vRad.Magnitude * Math.Sin(vRad.Direction * ToRad));
			vCart.y = (float)(vRad.Magnitude * Math.Cos(vRad.Direction * ToRad));
			return vCart;
		}

		public static Radial toRadial(Cartesian vCart)
		{
			Radial vRad = new Radial();
			vRad.Magnitude = (float)(Math.Sqrt((vCart.x) * (vCart.x) + (vCart.y) * (vCart.y)));
			// The components are negated before Atan2, so the reported direction is opposite to
			// the one toCartesian uses: toRadial of toCartesian(5 @ 0) is 5 @ 180.
			vRad.Direction = (float)(Math.Atan2(-vCart.x, -vCart.y) / ToRad);
			if (vRad.Direction < 0)
				vRad.Direction += 360.0f;
			return vRad;
		}

		private Radial AdvWindCircle(float GroundSpeed, float Bearing)
		{
			double[,] M = new double[3, 3];
			double[,] P = new double[3, 3];

			int i;
			Cartesian xEstimado = new Cartesian();

			xEstimado.x = 0;
			xEstimado.y = 0;
			double Det = 0;
			Speeds[2] = Speeds[1];
			Speeds[1] = Speeds[0];
			// Shifts the sample window so index 0 holds the newest ground velocity.
			Speeds[0] = WindCalc.toCartesian(new WindCalc.Radial(GroundSpeed, Bearing));

			// The fit needs three samples, so it waits until the oldest slot has both components
			// nonzero and the circling flag is set.
			if (Speeds[2].x != 0 && Speeds[2].y != 0 && bCircling)
			{

				for (i = 0; i < 3; i++)
				{
					// Each row encodes one point (x, y) in the equation -2x·a - 2y·b + (x² + y²)·c
					// = 1. Dividing a solution by c gives a circle centred at (a/c, b/c) that
					// passes through all three points.
					M[i, 0] = -2.0f * Speeds[i].x;
					M[i, 1] = -2.0f * Speeds[i].y;
					M[i, 2] = (Speeds[i].x * Speeds[i].x + Speeds[i].y * Speeds[i].y);
				}

				//Calculating determinant
				double determinant = M[0, 0] * (M[1, 1] * M[2, 2] - M[1, 2] * M[2, 1])
					- M[0, 1] * (M[1, 0] * M[2, 2] - M[1, 2] * M[2, 0])
					+ M[0, 2] * (M[1, 0] * M[2, 1] - M[1, 1] * M[2, 0]);

				//Calculating inverse of M: 

				for (int y = 0; y < 3; y++)
					for (int x = 0; x < 3; x++)
					{
						// P[x, y] is the cofactor of M at row y, column x, divided by the
						// determinant. It is built from the two rows other than y and the two
						// columns other than x. With the sign flip below, P is the inverse of M.
						int x1 = 0;
						if (x1 == y)
							x1++;
						int x2 = x1 + 1;
						if (x2 == y)
							x2++;

						int y1 = 0;
						if (y1 == x)
							y1++;
						int y2 = y1 + 1;
						if (y2 == x)
							y2++;

						P[x, y] = (M[x1, y1] * M[x2, y2] - M[x1, y2] * M[x2, y1]) / determinant;

						if ((x + y) % 2 == 1) P[x, y] = -P[x, y];
					}

				//supposing Speeds[2] is the oldest

				for (i = 0; i < 3; i++)
				{
					// Summing each row of P multiplies the inverse by (1, 1, 1), which gives the
					// solution a, b, c, with c accumulated in Det.
					xEstimado.x = (float)(xEstimado.x + P[0, i]);
					xEstimado.y = (float)(xEstimado.y + P[1, i]);
					Det = (float)(Det + P[2, i]);
				}
				// Dividing by c yields the circle centre, and this centre is the wind estimate.
				xEstimado.x = (float)(xEstimado.x / Det);
				xEstimado.y = (float)(xEstimado.y / Det);

				// Det is reused for the circle radius, the square root of 1/c plus the squared
				// distance of the centre. Fits with a radius of 250 or more are rejected and the
				// previous estimate stands.
				Det = Math.Sqrt(1 / Det + (xEstimado.x) * (xEstimado.x) + (xEstimado.y) * (xEstimado.y));
				if (Det < 250)
				{
					// An accepted centre pulls the smoothed wind toward itself with time constant
					// tcWindAdv.
					advWind.x = EulerIntegrate(advWind.x, xEstimado.x - advWind.x, wcDeltaT, tcWindAdv);
					advWind.y = EulerIntegrate(advWind.y, xEstimado.y - advWind.y, wcDeltaT, tcWindAdv);
				}
			}
			// The conversion runs on every call, so when the fit is skipped the previous smoothed
			// wind is returned.
			WindCalc.Radial r = toRadial(this.advWind);

			return r;
		}
		/// <summary>
		/// Seeds the heading so the next isCircling call measures change from this value, and
		/// resets the turn sense. The smoothed heading change and the circling flag are left as
		/// they are.
		/// </summary>
		internal void SetHeading(float headingDegrees)
		{
			this.LastHeading = headingDegrees;
			this.lastDir = DIR_STATS.Straight;
		}
	}
}
