namespace ALRITRA
{
	public struct GPSFIX
	{
		public COORDINATE	Pos;			// Lat-Lon-Altitude
		public int			TimeStamp;		// in secs since 00:00	// used for TRACE
		public int			timeElapsed;	// in secs since 00:00
		public float		SpeedKts;		// in Knots		// used for TRACE
		public float		SpeedTAS;		// in Knots  Air Speed
		public short		Course;			// used for TRACE	// use for true thermaling
		public short		Altitude;		// in meters		// used for TRACE
		public short		GPSAltitude;	// in meters
		public float		Vario;			// in m/sec
		public short		ENL;			// //Engine Noise Level (0-999); 
		public byte			fPilotEvent;	//0-normal; 1-pilot event
		public float		pitch;			// pitch up is +
		public float		roll;			// to right is +
		public short		WindFrom;		// ° direction - 360°
		public float		WindSpeedKmh;	// km/hr	
		public bool			WindNewSample;// new sample - pressed accept wind button - if true, do not update sample but rather update moving average
		public DIR_STATS	dirTurn;		// direction of turn in a stationary turn: 60 sec is 360 degrees turn
		public short		value;			// used for Optimum Altitude calculation
		public float		distance;		// used for Optimum Altitude calculation

		public float		distanceCumulative;	// used for Optimum Altitude calculation
		public uint			dp;				// measurement point

		public int			ixNonDP;		// index to record w/o dp

	public			bool		FromBRecord(string s, bool fZentaNixFile, bool fWPPRO, int ixENL)
		{
			int			ihh, imm, iss;
			int			ilat, ilatd, ilatmd, ilong, ilongd, ilongmd;
			// OLD: B1110001 46477 N 02050 E 361O83700/000
			// NEW: B1110001 46477 N 02050 E A 01833 02449 360O83700/000

			if (s[24]!='A') return false;		// This is what GPSDump gives us

			// HHMMSS
			ihh = (s[ 1]-48)*10 + (s[ 2]-48);
			imm = (s[ 3]-48)*10 + (s[ 4]-48);
			iss = (s[ 5]-48)*10 + (s[ 6]-48);
			// Seconds since midnight: 11:10:00 gives 11*3600 + 10*60 + 0 = 40200.
			TimeStamp = ihh*3600 + imm*60 + iss;
			// Coordinate:
			ilat  = (s[ 7]- 48) * 10 + (s[ 8]- 48);
			ilatd = (s[ 9]- 48) * 10 + (s[10]- 48);
			ilatmd= (s[11]- 48) * 100+ (s[12]- 48) * 10 + (s[13] - 48);
			char cns = s[14];
			ilong = (s[15]- 48) * 100 + (s[16]- 48) * 10 + (s[17] - 48);
			ilongd= (s[18]- 48) * 10 + (s[19]- 48);
			ilongmd=(s[20]- 48) * 100 + (s[21]- 48) * 10 + (s[22] - 48);
			char cew = s[23];
			Pos.FromIntegers(ilat, ilatd, ilatmd, cns=='N', ilong, ilongd, ilongmd, cew=='E');
			if (Pos.IsZero()) return false;												// exclude 0, 0; we just don't fly there
			// Altitude
			if (s[25]=='-')														// 'A00606' -88888
				Altitude = (short)(-((s[26]-48)*1000 + (s[27]-48)*100 + (s[28]-48)*10 + (s[29]-48)));
			else																// 'A11111'   8888
				Altitude = (short)((s[25]-48)*10000 + (s[26]-48)*1000 + (s[27]-48)*100 + (s[28]-48)*10 + (s[29]-48));
			// GPS Altitude
			if (s[30]=='-')														// 'A00606' -88888
				GPSAltitude = (short)(-((s[31]-48)*1000 + (s[32]-48)*100 + (s[33]-48)*10 + (s[34]-48)));
			else	// 'A11111'   8888
				GPSAltitude = (short)((s[30]-48)*10000 + (s[31]-48)*1000 + (s[32]-48)*100 + (s[33]-48)*10 + (s[34]-48));
			if (fZentaNixFile)
			{
			//ZentaNix
			// Heading course in degrees 0…359
			// Speed in knots 0…999
			// GPS altitude in m -999…9999
			// TEK in 0.1m/s -999…999
				Course =	(short)((s[35]-48)*100 + (s[36]-48)*10 + (s[37]-48));
				int ispeed =	(s[38]-48)*100 + (s[39]-48)*10 + (s[40]-48);
				// The speed field is taken as km/h: 100 becomes 53.9968 knots.
				SpeedKts = ispeed * 0.539968f; //CONVERSION KM/H INTO KNOT

				if (fWPPRO)
				{
				// PTAS
					int iptas, iptek;
					// As with altitude, a minus sign leaves two digits, giving -99 to 999.
					if (s[41]=='-')														// 'A00606' -88888
					{
						iptas = (s[42]-48)*10 + (s[43]-48);
						iptas = -iptas;
					}
					else
						iptas = (s[41]-48)*100 + (s[42]-48)*10 + (s[43]-48);
					if (s[44]=='-')														// 'A00606' -88888
					{
						iptek = (s[45]-48)*10 + (s[46]-48);
						iptek = -iptek;
					}
					else
						iptek = (s[44]-48)*100 + (s[45]-48)*10 + (s[46]-48);
					SpeedTAS = iptas * 0.539968f; //CONVERSION KM/H INTO KNOT
					// The field is in tenths of m/s, so 25 gives 2.5 m/s.
					Vario = (float)(iptek / 10.0);					// vario in 0.1 meter / sec
				}
				else
				{
					// Without a TAS field, ground speed is used as air speed and the vario is set
					// to zero.
					SpeedTAS = SpeedKts;		// This MUST be removed if we have PTAS
					Vario = 0;
				};
			};
		// ENL - Engine Noise
			if (ixENL > 0 && s.Length > ixENL+2)
				ENL =	(short)((s[ixENL]-48)*100 + (s[ixENL+1]-48)*10 + (s[ixENL+2]-48));
			else
				ENL = 0;

			return true;
		}//FromBRecord

		public override string ToString()
		{
			return string.Format("{0} {1}", Pos.ToString(), Tools.TimestampToTimeString(TimeStamp));
		}//ToString
	}//GPSFIX
}
