/*
 * Static helpers for flight logging and map display. They measure distances and bearings between
 * integer COORDINATE values, check FAI triangles, score track points for simplification, and parse
 * airspace-style altitude, radius and latitude/longitude text. They also build unit-aware display
 * strings, do seconds-of-day arithmetic, and draw circles and wide lines through WorldWind and
 * Direct3D. No instance state is kept; the only shared state is Form1.wpConfig.Units, which each
 * formatting method reads on every call, so the output follows the current unit setting. Text
 * becomes Lat/Lon in hundredths of an arc-second through Atoll, and LltoWs turns such values back
 * into text. ComputeCylinder calls ComputeARC, which calls PointOnRadialFrom, and DoPoints
 * recurses through FindMostDistant into CdistLine and ShortDistance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;

namespace ALRITRA
{
    internal struct Tools
    {
        /// <summary>
        /// Flat-earth approximation that is only good over short ranges. dLat is scaled straight to
        /// metres, and dLon is shrunk by the cosine of the mean latitude.
        /// </summary>
        public static float ShortDistance(COORDINATE C1, COORDINATE C2)
        {
            // Deltas come from the degree fields and are converted to radians here, while the
            // cosine reads the radian fields rLat. At 60° latitude, one degree of longitude
            // therefore counts as half a degree of latitude.
            float dLat = (float)((C2.dLat - C1.dLat) * (Math.PI / 180.0));
            float dLon = (float)((C2.dLon - C1.dLon) * (Math.PI / 180.0));
            float X = dLat;
            float Y = (float)Math.Cos((C1.rLat + C2.rLat) / 2) * dLon;

            // Pythagoras on the two angular offsets gives the separation in radians, which
            // Const.R2M then scales.
            float lenRad = (float)Math.Sqrt(X * X + Y * Y);
            return (float)(lenRad * Const.R2M);
        }

        /// <summary>
        /// Same flat-earth computation as ShortDistance, but the result is truncated to a whole
        /// uint, so 12.9 comes back as 12.
        /// </summary>
        public static uint ShortDistanceUint(COORDINATE C1, COORDINATE C2)
        {
            float dLat = (float)((C2.dLat - C1.dLat) * (Math.PI / 180.0));
            float dLon = (float)((C2.dLon - C1.dLon) * (Math.PI / 180.0));
            float X = dLat;
            float Y = (float)Math.Cos((C1.rLat + C2.rLat) / 2) * dLon;

            float lenRad = (float)Math.Sqrt(X * X + Y * Y);
            return (uint)(lenRad * Const.R2M);
        }


        /// <summary>
        /// Haversine great-circle distance: a is the squared half-chord, c is the central angle in
        /// radians, and the result is c times an equatorial radius of 6378.137 km. Unlike
        /// ShortDistance, it stays accurate over long legs.
        /// </summary>
        public static float ArcDistanceKm(COORDINATE C1, COORDINATE C2)
        {
            double dLat = (C2.dLat - C1.dLat) * (Math.PI / 180.0);
            double dLon = (C2.dLon - C1.dLon) * (Math.PI / 180.0);
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(C2.dLat * (Math.PI / 180)) * Math.Cos(C1.dLat * (Math.PI / 180)) * Math.Pow(Math.Sin(dLon / 2), 2);
            double c = 2 * Math.Asin(Math.Sqrt(a));

            float d = (float)(6378.137 * c);
            return d;
        }

        /// <summary>
        /// Same haversine as ArcDistanceKm with the radius given in metres, so c yields metres,
        /// truncated to uint. This is the metre scale the uint IsFAITriangle overload works in.
        /// </summary>
        public static uint Distance(COORDINATE C1, COORDINATE C2)
        {
            double dLat = (C2.dLat - C1.dLat) * (Math.PI / 180.0);
            double dLon = (C2.dLon - C1.dLon) * (Math.PI / 180.0);
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(C2.dLat * (Math.PI / 180)) * Math.Cos(C1.dLat * (Math.PI / 180)) * Math.Pow(Math.Sin(dLon / 2), 2);
            double c = 2 * Math.Asin(Math.Sqrt(a));

            uint d = (uint)(6378000.137 * c);
            return d;
        }


        /// <summary>
        /// Sums the legs and derives limits from the total using integer percentages that round
        /// down. From 750000 up, each leg must lie between 25% and 45% of the total; below it,
        /// between 28% and half. Example: three legs of 300000 give 900000, with limits 225000 and
        /// 405000, so the result is true. Legs 100000, 100000 and 250000 give 450000 with a minimum
        /// of 126000, so the first leg fails.
        /// </summary>
        public static bool IsFAITriangle(uint distanceLeg1, uint distanceLeg2, uint distanceLeg3)
        {
            uint totalDistance = distanceLeg1 + distanceLeg2 + distanceLeg3;
            uint maxLeg;
            uint minLeg;

            if (totalDistance >= 750000)
            {
                minLeg = (totalDistance * 25) / 100;
                maxLeg = (totalDistance * 45) / 100;
            }
            else
            {
                minLeg = (totalDistance * 28) / 100;
                maxLeg = totalDistance / 2;
            }

            if (distanceLeg1 < minLeg || distanceLeg1 > maxLeg)
                return false;
            else if (distanceLeg2 < minLeg || distanceLeg2 > maxLeg)
                return false;
            else if (distanceLeg3 < minLeg || distanceLeg3 > maxLeg)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Float variant with the same rules, except that the caller supplies the total and it is
        /// not compared with the sum of the legs. The 750 threshold matches kilometre values such
        /// as ArcDistanceKm returns. Example: total 300 with legs of 100 gives limits 84 and 150,
        /// so the result is true.
        /// </summary>
        public static bool IsFAITriangle(float totalDistance, float distanceLeg1, float distanceLeg2, float distanceLeg3)
        {
            float minLeg;
            float maxLeg;

            if (totalDistance >= 750f)
            {
                minLeg = totalDistance * 0.25f;
                maxLeg = totalDistance * 0.45f;
            }
            else
            {
                minLeg = totalDistance * 0.28f;
                maxLeg = totalDistance * 0.5f;
            }

            if (distanceLeg1 < minLeg || distanceLeg1 > maxLeg)
                return false;
            else if (distanceLeg2 < minLeg || distanceLeg2 > maxLeg)
                return false;
            else if (distanceLeg3 < minLeg || distanceLeg3 > maxLeg)
                return false;
            else
                return true;
        }


        public static string LogTimestampToString(int ts, int ti)
        {
            // ts is seconds since midnight, split into two-digit hours, minutes and seconds and
            // prefixed with t and the index ti: ts 3725 with ti 2 gives t2=01:02:05. Hours are not
            // wrapped, so values of 86400 or more print hours of 24 or higher.
            return string.Format("t{0}={1:00}:{2:00}:{3:00}", ti, (ts / 3600), (ts % 3600) / 60, (ts % 60));
        }

        public static string LogTimestampToString(int ts)
        {
            // Same clock text without the index prefix: 3725 gives 01:02:05.
            return string.Format("{0:00}:{1:00}:{2:00}", (ts / 3600), (ts % 3600) / 60, (ts % 60));
        }

        public static string CreateIGCFileName(DateTime DT)
        {
            // Builds a short log-file name from one character each for the last digit of the year,
            // the month and the day, followed by W, the three-digit 234 and the digit 1. Example:
            // day 5 of month 11 in a year ending in 3 gives 3B5W2341.
            int year = DT.Year % 10;
            int month = DT.Month + 0x30;

            if (DT.Month > 9)
            {
                month = 0x41 + (DT.Month - 10); // Месяца с Октября превращаются по другому правилу
            }

            // Days 1 to 9 stay digits and days 10 to 31 become A to V, so day 31 is V.
            int day = DT.Day + 0x30;

            if (DT.Day > 9)
            {
                day = 0x41 + (DT.Day - 10);
            }

            int factoryCountry = 234;
            int factoryNumber = 1;

            // igcfile= year month day "W" factory factoryNumber
            string igcFileName = string.Format("{0}{1}{2}W{3:000}{4}", year, Convert.ToChar(month), Convert.ToChar(day), factoryCountry, factoryNumber);
            return igcFileName;
        }

        public static string GetSpeedStringFromMS(float metersPerSecond)
        {
            // Formats m/s in the configured speed unit with two decimals: 10 m/s gives 36.00km/h,
            // 19.44kts or 22.37mph. A unit value outside the three cases leaves the result null.
            string sSpeed = null;

            switch (Form1.wpConfig.Units.Speed)
            {
                case UNITS_SPEED.KMH:
                    sSpeed = string.Format("{0:f2}km/h", metersPerSecond * 3.6f);
                    break;

                case UNITS_SPEED.Knots:
                    sSpeed = string.Format("{0:f2}kts", metersPerSecond * 1.943844);
                    break;

                case UNITS_SPEED.MPH:
                    sSpeed = string.Format("{0:f2}mph", metersPerSecond * 2.237414543194531);
                    break;
            }
            return sSpeed;
        }

        public static string GetDistanceStringFromMeters(uint distMeters)
        {
            // Converts whole metres to the configured distance unit with one decimal and a spaced
            // suffix: 12345 m gives 12.3 km, 7.7 sm or 6.7 nm. An unlisted unit returns null.
            string sDist = null;

            switch (Form1.wpConfig.Units.Distance)
            {
                case UNITS_DISTANCE.KM:
                    sDist = string.Format("{0:f1} km", (float)distMeters / 1000f);
                    break;

                case UNITS_DISTANCE.SM:
                    sDist = string.Format("{0:f1} sm", distMeters / 1609.344);
                    break;

                case UNITS_DISTANCE.NM:
                    sDist = string.Format("{0:f1} nm", (float)distMeters / 1852f);
                    break;
            }
            return sDist;
        }

        public static string GetDistanceStringFromMetersNoUnits(uint distMeters)
        {
            // Same conversions as GetDistanceStringFromMeters without the suffix, for callers that
            // print the unit separately.
            string sDist = null;

            switch (Form1.wpConfig.Units.Distance)
            {
                case UNITS_DISTANCE.KM:
                    sDist = string.Format("{0:f1}", (float)distMeters / 1000f);
                    break;

                case UNITS_DISTANCE.SM:
                    sDist = string.Format("{0:f1}", distMeters / 1609.344);
                    break;

                case UNITS_DISTANCE.NM:
                    sDist = string.Format("{0:f1}", (float)distMeters / 1852f);
                    break;
            }
            return sDist;
        }

        public static string GetAltitudeStringFromMeters(int meters)
        {
            // Feet use 3.2808 per metre rounded to a whole number, so 1000 m gives 3281ft; metres
            // print unchanged. An unlisted unit returns null.
            string sAlt = null;

            switch (Form1.wpConfig.Units.Altitude)
            {
                case UNITS_ALTITUDE.feet:
                    sAlt = string.Format("{0:f0}ft", meters * 3.2808);
                    break;

                case UNITS_ALTITUDE.meters:
                    sAlt = string.Format("{0}m", meters);
                    break;
            }
            return sAlt;
        }

        public static string GetAltitudeStringFromMetersNoUnits(int meters)
        {
            // Suffix-free twin of GetAltitudeStringFromMeters with the same factor and rounding.
            string sAlt = null;

            switch (Form1.wpConfig.Units.Altitude)
            {
                case UNITS_ALTITUDE.feet:
                    sAlt = string.Format("{0:f0}", meters * 3.2808);
                    break;

                case UNITS_ALTITUDE.meters:
                    sAlt = string.Format("{0}", meters);
                    break;
            }
            return sAlt;
        }

        public static string GetVarioStringFromMeters(float metersPerSecond)
        {
            // Vertical speed in the configured lift unit: fpm and knots as whole numbers, m/s with
            // one decimal, so 2 m/s gives 4kts or 2.0m/s. An unlisted unit returns null.
            string sVario = null;

            switch (Form1.wpConfig.Units.Lift)
            {
                case UNITS_LIFT.Fpm:
                    sVario = string.Format("{0:f0}fpm", (metersPerSecond * Const.MS2FPM));
                    break;

                case UNITS_LIFT.Kts:
                    sVario = string.Format("{0:f0}kts", (metersPerSecond * 1.943844));
                    break;

                case UNITS_LIFT.MS:
                    sVario = string.Format("{0:f1}m/s", (metersPerSecond));
                    break;
            }
            return sVario;
        }

        public static string GetVarioStringFromMetersNoUnits(float metersPerSecond)
        {
            // Starting from the m/s value means any unit other than fpm or knots, MS included,
            // prints unconverted. Unlike GetVarioStringFromMeters, every unit gets one decimal and
            // the result is never null.
            float f = metersPerSecond;

            switch (Form1.wpConfig.Units.Lift)
            {
                case UNITS_LIFT.Fpm:
                    f = (float)(metersPerSecond * Const.MS2FPM);
                    break;

                case UNITS_LIFT.Kts:
                    f = (float)(metersPerSecond * 1.943844);
                    break;
            }
            return string.Format("{0:f1}", f);
        }

        public static string GetClimbStringFromMetersPerSecond(float meterspersecond)
        {
            // Same conversions as GetVarioStringFromMeters, except that knots keep one decimal: 2
            // m/s gives 3.9kts here and 4kts there.
            string sClimb = null;

            switch (Form1.wpConfig.Units.Lift)
            {
                case UNITS_LIFT.Fpm:
                    sClimb = string.Format("{0:f0}fpm", meterspersecond * Const.MS2FPM);
                    break;

                case UNITS_LIFT.Kts:
                    sClimb = string.Format("{0:f1}kts", meterspersecond * 1.943844);
                    break;

                case UNITS_LIFT.MS:
                    sClimb = string.Format("{0:f1}m/s", meterspersecond);
                    break;
            }
            return sClimb;
        }

        public static int TsNormalize(int tsTime)
        {
            // Brings a seconds-of-day value back toward 0..86399 by adding or removing a single
            // day: 90000 gives 3600, and -100 gives 86300.
            if (tsTime >= 24 * 3600)
                tsTime -= 24 * 3600;

            if (tsTime < 0)
                tsTime += 24 * 3600;

            return tsTime;
        }

        public static int DurationTT(int tsLanding, int tsTakeoff)
        {
            // Equal stamps count as zero duration, not a full day.
            if (tsTakeoff == tsLanding)
                return 0;

            // At most one midnight crossing is assumed: takeoff 82800 and landing 3600 give 3600 +
            // (86400 - 82800) = 7200 seconds.
            int dur = (tsLanding > tsTakeoff) ? tsLanding - tsTakeoff : tsLanding + (24 * 3600 - tsTakeoff);
            return dur;
        }

        public static string TimestampToTimeString(int timestamp)
        {
            // Hours are not padded or wrapped, unlike LogTimestampToString: 7325 prints 2:02:05,
            // and a span over a day shows hours above 23.
            int hours = timestamp / 3600;
            int minutes = (timestamp - hours * 3600) / 60;
            int seconds = timestamp - hours * 3600 - minutes * 60;

            string ts = string.Format("{0}:{1:D2}:{2:D2}", hours, minutes, seconds);
            return ts;
        }

        public static double EulerIntegrate(double LastValue, double Error, int DeltaT, int TimeConst)
        {
            double newValue;
            // First-order lag step: adds the fraction DeltaT/TimeConst of Error to LastValue,
            // capped at the whole Error once DeltaT reaches TimeConst. Example: LastValue 10,
            // Error 4, DeltaT 1 and TimeConst 4 give 11, while DeltaT 5 gives 14.
            if (DeltaT >= TimeConst)
                newValue = LastValue + Error;
            else
                newValue = LastValue + (((double)DeltaT) / TimeConst) * Error;

            return newValue;
        }

        public static float EulerIntegrateF(float LastValue, float Error, int DeltaT, int TimeConst)
        {
            float newValue;
            if (DeltaT >= TimeConst)
                newValue = LastValue + Error;
            else
                newValue = LastValue + ((float)DeltaT / TimeConst) * Error;

            return newValue;
        }

        public static uint CdistLine(COORDINATE C, COORDINATE aP0, COORDINATE aP1)
        {
            // Return minimum distance between line segment vw and point p

            double dX = aP1.Lon - aP0.Lon;
            double dY = aP1.Lat - aP0.Lat;
            double l2 = Math.Abs(dX * dX + dY * dY);  // i.e. |w-v|^2 

            float dist_aP0;
            float dist_aP1;

            // t places the foot of the perpendicular from C as a fraction along the segment, with
            // 0 at aP0 and 1 at aP1. It is computed in raw integer Lat/Lon units, without the
            // longitude cosine that ShortDistance applies.
            double t = ((C.Lon - aP0.Lon) * dX + (C.Lat - aP0.Lat) * dY) / l2;

            uint iDistMin;
            // If the foot falls outside the segment, or the segment has zero length, the distance
            // to the nearer endpoint is returned instead.
            if (l2 == 0.0 || t < 0.0 || t > 1.0)
            {
                dist_aP0 = Tools.ShortDistance(C, aP0);
                dist_aP1 = Tools.ShortDistance(C, aP1);
                iDistMin = (uint)Math.Min(dist_aP0, dist_aP1);
            }
            else
            {
                // Inside the segment, the foot is interpolated, truncated to integer Lat/Lon and
                // measured with ShortDistance, so the result matches ShortDistance's scale.
                COORDINATE c = new COORDINATE();
                c.Lon = (int)(aP0.Lon + t * dX);
                c.Lat = (int)(aP0.Lat + t * dY);
                iDistMin = (uint)Tools.ShortDistance(C, c);
            }
            return iDistMin;
        }


        public static uint[] DoPoints(COORDINATE[] coords)
        {
            // Douglas–Peucker style scoring: each interior point gets its distance from the chord
            // in force when it was picked as the farthest point, and smaller scores mean it strays
            // less from a simpler track.
            uint[] DP = new uint[coords.Length];

            ReallyDoPoints(0, coords.Length - 1, coords, DP);
            // Both endpoints get 100000, which puts them above any interior score below that
            // value.
            DP[0] = DP[coords.Length - 1] = 100000;
            return DP;
        }

        private static void ReallyDoPoints(int iStart, int iEnd, COORDINATE[] coords, uint[] DP)
        {
            // A range that spans fewer than two steps has no interior point. Otherwise, the
            // farthest point is scored and both halves recurse, sharing it as an endpoint, so
            // every interior index is scored exactly once.
            if (iEnd - iStart < 2)
                return;

            int indexMaxDist = FindMostDistant(iStart, iEnd, coords, DP);
            ReallyDoPoints(iStart, indexMaxDist, coords, DP);
            ReallyDoPoints(indexMaxDist, iEnd, coords, DP);
        }

        private static int FindMostDistant(int indexStart, int indexEnd, COORDINATE[] coords, uint[] DP)
        {
            // If every point lies on the chord, the first interior index is chosen with score 0,
            // which still splits the range and lets the recursion finish.
            int indexDetected = indexStart + 1;

            uint dist;
            uint maxDist = 0;

            for (int i = indexStart + 1; i < indexEnd; i++)
            {
                dist = CdistLine(coords[i], coords[indexStart], coords[indexEnd]);
                if (dist > maxDist)
                {
                    maxDist = dist;
                    indexDetected = i;
                }
            }
            DP[indexDetected] = maxDist;

            return indexDetected;
        }

        public static COORDINATE PointOnRadialFrom(COORDINATE Center, uint RadiusInM, double radRadial)
        {
            // Negating the course here and subtracting the longitude offset below cancel out, so
            // courses run clockwise from north like TrueCourse. π/2 moves east, and latitude is
            // unaffected because cosine is even.
            radRadial = -radRadial;

            // The constant turns RadiusInM into the angular distance δ used in the formula below.
            double angleSpherical = 1.5678559428874e-07 * RadiusInM;
            double latCenter = Center.rLat;

            // φ2 = asin(sin φ1 * cos δ + cos φ1 * sin δ * cos θ)

            double latEndP = Math.Asin(Math.Sin(latCenter) * Math.Cos(angleSpherical) + Math.Cos(latCenter) * Math.Sin(angleSpherical) * Math.Cos(radRadial));
            // The longitude offset comes out in radians, and Const.R2TS brings it to the integer
            // scale of Center.Lon before it is combined.
            int lonEndP = Center.Lon - (int)(Const.R2TS * Math.Asin(Math.Sin(radRadial) * Math.Sin(angleSpherical) / Math.Cos(latEndP)));

            COORDINATE cEnd = new COORDINATE();
            // Latitude is truncated toward zero when converted to the integer scale.
            cEnd.Lat = (int)(Const.R2TS * latEndP);
            cEnd.Lon = lonEndP;

            return cEnd;
        }

        public static COORDINATE PointOnRadialFrom(COORDINATE Center, double angleRadians, double radRadial)
        {
            // Same construction as the metre overload, but the distance arrives as an angle in
            // radians, such as a haversine central angle.
            radRadial = -radRadial;

            double angleSpherical = angleRadians;
            double latCenter = Center.rLat;

            // φ2 = asin(sin φ1 * cos δ + cos φ1 * sin δ * cos θ)

            double latEndP = Math.Asin(Math.Sin(latCenter) * Math.Cos(angleSpherical) + Math.Cos(latCenter) * Math.Sin(angleSpherical) * Math.Cos(radRadial));
            int lonEndP = Center.Lon - (int)(Const.R2TS * Math.Asin(Math.Sin(radRadial) * Math.Sin(angleSpherical) / Math.Cos(latEndP)));

            COORDINATE cEnd = new COORDINATE();
            cEnd.Lat = (int)(Const.R2TS * latEndP);
            cEnd.Lon = lonEndP;

            return cEnd;
        }

        public static double TrueCourse(COORDINATE From, COORDINATE To)
        {
            double lat1 = From.rLat;
            double lon1 = From.rLon;
            double lat2 = To.rLat;
            double lon2 = To.rLon;

            // Initial great-circle bearing in radians, clockwise from north. Atan2 yields -π..π
            // and negatives are lifted by 2π, so due west comes back as 3π/2 and results lie in 0
            // up to but not including 2π.
            double TC1 = Math.Atan2(Math.Sin(lon2 - lon1) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon2 - lon1));
            if (TC1 < 0)
                TC1 = TC1 + 2 * Math.PI;
            return TC1;
        }

        public static ALTITUDE StringToAlt(string s)
        {
            int Nalt = 0;
            ALTITUDE AL = new ALTITUDE();

            // SFC or GND anywhere in the text gives surface 0, a leading UNL gives 18000 typed
            // UNLIMITED, and a leading FL scales the level by 100, so FL95 becomes 9500.
            if (s.Contains("SFC") || s.Contains("GND"))
            {
                AL.altitude = 0;
                AL.type = ALTTYPE.SURFACE;
                return (AL);
            }
            else if (s.StartsWith("UNL"))
            {
                AL.altitude = 18000;
                AL.type = ALTTYPE.UNLIMITED;
                return (AL);
            }
            else if (s.StartsWith("FL"))
            {
                // Convert.ToInt32 tolerates surrounding white space, so "FL 95" parses, but any
                // letters after the number throw.
                AL.altitude = Convert.ToInt32(s.Substring(2));
                AL.altitude *= 100;
                AL.type = ALTTYPE.FL;
                return (AL);
            }
            else
            {
                string alt = null;
                string unit = null;

                // Finds the first non-digit character. Nalt stays 0 both for an all-digit string
                // and for one that starts with a non-digit; in the second case the whole string
                // reaches Convert.ToInt32 and throws.
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] < '0' || s[i] > '9')
                    {
                        Nalt = i;
                        break;
                    }
                }

                if (Nalt > 0)
                {
                    alt = s.Substring(0, Nalt);
                    unit = s.Substring(Nalt).Trim();
                }
                else
                {
                    alt = s;
                }
                AL.altitude = Convert.ToInt32(alt);
                AL.type = ALTTYPE.MSL;

                // MS is tested before M because MSL contains M. So 3000 MSL stays 3000 as MSL,
                // while 1000M is treated as metres and becomes 3280 feet, truncated. STD retypes
                // the number as FL without scaling, and any other text, such as FT, keeps the
                // number as MSL.
                if (unit != null)
                {
                    if (unit.Contains("MS"))
                    {
                        AL.type = ALTTYPE.MSL;
                        return (AL);
                    }
                    else if (unit.Contains("M"))
                    {
                        AL.altitude = (int)(AL.altitude * 3.2808);
                        return (AL);
                    }
                    else if (unit.Contains("STD"))
                    {
                        AL.type = ALTTYPE.FL;
                        return (AL);
                    }
                }
                return (AL);
            }
        }

        public static COORDINATE AsciiGetPolygonPoint(string s)
        {
            COORDINATE cd = new COORDINATE();
            int iRead = 0;

            // iRead points just past the latitude's hemisphere letter, and the extra +1 skips one
            // separator. Example: "45:30.500N 007:15.250E" yields Lat 16383000 and Lon 2611500.
            cd.Lat = Atoll(s, out iRead);
            cd.Lon = Atoll(s.Substring(iRead + 1), out iRead);

            return cd;
        }

        public static int AsciiGetRadius(string p)
        {
            // Text from the first '*' or ',' onward is dropped unless that character is first. The
            // leading digits form the number and the rest is the unit.
            int i;

            int cpComma;
            cpComma = p.IndexOf('*');
            if (cpComma > 0)
                p = p.Substring(0, cpComma);

            cpComma = p.IndexOf(',');
            if (cpComma > 0)
                p = p.Substring(0, cpComma);

            int Nalt = 0;
            for (i = 0; i < p.Length; i++)
            {
                if (p[i] < '0' || p[i] > '9')
                {
                    Nalt = i;
                    break;
                }
            }
            string radius;
            string unit = null;
            if (Nalt > 0)
            {
                radius = p.Substring(0, Nalt);
                unit = p.Substring(Nalt).Trim();
            }
            else
                radius = p;

            int iRadius = Convert.ToInt32(radius);

            // KM and SM are tested before M because both contain M. KM multiplies by 1000, SM by
            // 1609.344 truncated, and other text containing M is taken as metres. No unit, or none
            // of these letters, means nautical miles, so "3" gives 5556.
            if (unit != null)
            {
                if (unit.Contains("KM"))
                    return iRadius * 1000;
                if (unit.Contains("SM"))
                    return (int)(iRadius * 1609.344);
                if (unit.Contains("M"))
                    return iRadius;
            }
            return (iRadius * 1852);
        }

        //****    Ascii To unsigned Long Strings     *****/
        public static int Atoll(string p, out int iRead)
        {
            // Parses degree, minute and second or decimal-minute text ending in N, S, E or W into
            // hundredths of an arc-second: 360000 per degree and 6000 per minute. Within each
            // field, characters other than digits and the expected separators are skipped. Degrees
            // above 179, minutes above 59, a seconds part of 60 or more, or more than three
            // decimal digits throw.
            bool fDecimal = false;
            int cb;
            const string Error = "Invalid Latitude/Longitude Value";

            int ic = -1;
            int iDeg = 0;
            int iMin = 0;
            int mms = 0;

            int l = p.Length;

            // ic starts at -1 so the post-increment makes the first read index 0. Each later loop
            // resumes just after the separator that ended the previous one.
            while (ic++ < l)
            {
                if ((p[ic] >= '0') && (p[ic] <= '9'))
                {
                    iDeg *= 10;
                    iDeg += (p[ic] - '0');
                }
                else if (p[ic] == 0)
                    throw new Exception(Error);
                else if (p[ic] == ':')
                    break;
            }

            if (iDeg > 179)
                throw new Exception(Error);

            while (ic++ < l)
            {
                if ((p[ic] >= '0') && (p[ic] <= '9'))
                {
                    iMin *= 10;
                    iMin += (p[ic] - '0');
                }
                else if (p[ic] == 0)
                    throw new Exception(Error);
                else if (p[ic] == ':')
                    break;
                else if (p[ic] == '.')
                {
                    fDecimal = true;
                    break;
                }
            }

            if (iMin > 59)
                throw new Exception(Error);

            // cb counts fraction digits so the switch below can choose the scale.
            cb = 0;
            while (ic++ < l)
            {
                if ((p[ic] >= '0') && (p[ic] <= '9'))
                {
                    mms *= 10;
                    mms += (p[ic] - '0');
                    cb++;
                }
                else if (p[ic] == '\r')
                    throw new Exception(Error);
                else if ((p[ic] == 'N') || (p[ic] == 'S') || (p[ic] == 'W') || (p[ic] == 'E'))
                    break;
            }

            int mm;
            // Default when there was no decimal point: mms is whole seconds, so 15 gives 1500.
            mm = mms * 100;

            if (fDecimal == true)
            {
                // The number of fraction digits sets the scale of mms to hundredths of a second.
                // One digit counts tenths of a minute (×600), two count hundredths (×60) and three
                // count thousandths (×6). With no decimal point, mms is taken as seconds and
                // multiplied by 100. Four or more digits are rejected.
                switch (cb)
                {
                    // Example: 30.5 gives mms 5 and mm 3000, half a minute; 30.50 gives 50 × 60,
                    // the same 3000.
                    case 1:
                        mm = mms * 60 * 10;
                        break;
                    case 2:
                        mm = mms * 6 * 10;
                        break;
                    case 3:
                        mm = mms * 6;
                        break;
                    default:
                        throw new Exception(Error);
                }
            }

            if (mm > 5999)
                throw new Exception(Error);

            // Example: 45:30:15N gives 360000 × 45 + 6000 × 30 + 1500 = 16381500.
            int result = 360000 * iDeg + 6000 * iMin + mm;

            // p[ic] is the hemisphere letter that ended the last loop; W and S make the value
            // negative.
            if (p[ic] == 'W' || p[ic] == 'S')
                result = -result;

            // One past the hemisphere letter, which AsciiGetPolygonPoint uses to find where the
            // longitude starts.
            iRead = ic + 1;
            return result;
        }

        //****    Long Lat TO (signed) Ascii Strings     *****/
        public static string LltoWs(int Ll, bool fLatitude, bool f302)
        {
            // Formats a signed value on Atoll's scale as degrees, two-digit minutes and
            // three-digit thousandths of a minute, with a hemisphere letter chosen by sign and
            // fLatitude. Dividing the leftover hundredths of a second by 6 gives thousandths of a
            // minute, truncated. Example: 16383000 gives 45:30.500N, and -2611500 as a longitude
            // gives 7:15.250W, which Atoll reads back to the same value.
            int iDeg, iMin, iThousandths;

            char card;

            if (Ll < 0)
            {
                if (fLatitude)
                    card = 'S';
                else
                    card = 'W';

                Ll = -Ll;
            }
            else
            {
                if (fLatitude)
                    card = 'N';
                else
                    card = 'E';
            }

            iDeg = Ll / 360000;
            iMin = (Ll - iDeg * 360000) / 6000;
            iThousandths = Ll - iDeg * 360000 - iMin * 6000;
            iThousandths /= 6;

            if (f302)
            {

                throw new System.Exception("NYI");
            }
            string s;

            s = string.Format("{0}:{1}.{2}{3}", iDeg, iMin.ToString("00"), iThousandths.ToString("000"), card);

            return s;
        }

        public static bool IsThreadNotRunning(Thread T)
        {
            // True when the thread is unstarted or stopped. In other words, true when it is not
            // running.
            bool fNotRunning = ((T.ThreadState & System.Threading.ThreadState.Unstarted) == System.Threading.ThreadState.Unstarted) || ((T.ThreadState & System.Threading.ThreadState.Stopped) == System.Threading.ThreadState.Stopped);

            return fNotRunning;
        }

        public static string AttrToString(USER_ATTR A)
        {
            // Writes one letter per set flag in the fixed order A, T, M, L, S, F, H, W, and no
            // flags gives an empty string. AtoATTRNew reads these letters back.
            string s = "";

            if ((A & USER_ATTR.airfield) != 0)
                s += 'A';
            if ((A & USER_ATTR.turnpoint) != 0)
                s += 'T';
            if ((A & USER_ATTR.markpoint) != 0)
                s += 'M';
            if ((A & USER_ATTR.landingpoint) != 0)
                s += 'L';
            if ((A & USER_ATTR.start) != 0)
                s += 'S';
            if ((A & USER_ATTR.finish) != 0)
                s += 'F';
            if ((A & USER_ATTR.home) != 0)
                s += 'H';
            if ((A & USER_ATTR.waypoint) != 0)
                s += 'W';

            return s;
        }

        internal static USER_ATTR AtoATTRNew(string p)
        {
            // Each known letter ORs in its flag, so order and repeats do not matter: "AT" and "TA"
            // both give airfield plus turnpoint. Any other character, U and V included, adds
            // nothing.
            USER_ATTR attr = 0;

            foreach (char i in p)
            {
                switch (i)
                {
                    case 'A':
                        attr |= USER_ATTR.airfield;
                        break;
                    case 'F':
                        attr |= USER_ATTR.finish;
                        break;
                    case 'H':
                        attr |= USER_ATTR.home;
                        break;
                    case 'T':
                        attr |= USER_ATTR.turnpoint;
                        break;
                    case 'M':
                        attr |= USER_ATTR.markpoint;
                        break;
                    case 'L':
                        attr |= USER_ATTR.landingpoint;
                        break;
                    case 'S':
                        attr |= USER_ATTR.start;
                        break;
                    case 'W':
                        attr |= USER_ATTR.waypoint;
                        break;
                    case 'U':
                        break;
                    case 'V':
                        break;
                }
            }

            return attr;
        }

        public static List<COORDINATE> ComputeCylinder(COORDINATE center, uint radius)
        {
            int CIRCLE_STEPS_MAX = 360;
            int CIRCLE_STEPS_MIN = 25;

            // One step per 25 m of radius, clamped to 25..360: 400 m gives 25 steps, 5000 m gives
            // 200 and 20000 m gives 360.
            int steps = (int)(radius / 25);

            if (steps > CIRCLE_STEPS_MAX)
                steps = CIRCLE_STEPS_MAX;
            else if (steps < CIRCLE_STEPS_MIN)
                steps = CIRCLE_STEPS_MIN;

            float deltaAngle = (float)(2 * Math.PI / steps);

            List<COORDINATE> aCoord;
            aCoord = ComputeARC(0.0, deltaAngle, steps, center, radius);
            // ComputeARC stops one step short of a full turn, so the first point is appended again
            // to close the ring, giving steps + 1 entries.
            aCoord.Add(aCoord[0]);

            return aCoord;
        }

        public static List<COORDINATE> ComputeARC(double courseStart, float deltaAngle, int steps, COORDINATE cCenter, uint Radius)
        {
            List<COORDINATE> aCoord = new List<COORDINATE>();

            COORDINATE cEnd;

            for (int i = 0; i < steps; i++)
            {
                // Courses are radians clockwise from north, as PointOnRadialFrom expects. Going
                // past 2π reduces the course by one turn, and the arc does not include the final
                // course courseStart + steps × deltaAngle.
                double course = courseStart + i * deltaAngle;
                if (course > (2 * Math.PI))
                    course -= (2 * Math.PI);

                cEnd = Tools.PointOnRadialFrom(cCenter, Radius, course);

                aCoord.Add(cEnd);
            }
            return aCoord;
        }


        public static Vector2[] ProjectCoordsToScreen(COORDINATE[] aCoords, double altitude, DrawArgs drawArgs)
        {
            // Each coordinate is placed at the shared altitude in WorldWind's Cartesian space,
            // then projected through the current camera. Screen X and Y are kept and depth is
            // dropped, with one output per input in the same order.
            Vector2[] circle2d = new Vector2[aCoords.Length];
            int i = 0;
            
            foreach (COORDINATE c in aCoords)
            {
                Vector3 point3d = MathEngine.SphericalToCartesian(c.dLat, c.dLon, altitude);
                Vector3 projected = drawArgs.WorldCamera.Project(point3d);
                circle2d[i].X = projected.X;
                circle2d[i].Y = projected.Y;
                i++;
            }
            return circle2d;
        }

        public static void DrawWideLine(Device device, COORDINATE c1, int altitude1, COORDINATE c2, int altitude2, int lineWidth, int color)
        {
            // Draws a flat-coloured ribbon lineWidth metres wide from c1 to c2 as two triangles.
            // Vertices 0 and 1 straddle c1 and vertices 2 and 3 straddle c2, so the strip forms
            // triangles 0-1-2 and 1-2-3.
            CustomVertex.PositionColored[] verts = new CustomVertex.PositionColored[4];

            float courseStart = (float)TrueCourse(c1, c2);
            float PI2 = (float)(2 * Math.PI);

            // The side courses sit 90° either side of the track and are wrapped into 0..2π, the
            // range TrueCourse returns.
            float course1 = (float)(courseStart - Math.PI / 2);
            if (course1 < 0) course1 += PI2;

            float course2 = (float)(courseStart + Math.PI / 2);
            if (course2 >= PI2) course2 -= PI2;

            // Integer halving drops a metre from an odd width: 5 gives 2 on each side.
            uint half = (uint)lineWidth / 2;
            COORDINATE corner;
            corner=PointOnRadialFrom(c1, half, course1);
            Vector3 start = MathEngine.SphericalToCartesian(corner.dLat, corner.dLon, altitude1);
            verts[0].X =  start.X;
            verts[0].Y =  start.Y;
            verts[0].Z =  start.Z;

            corner = PointOnRadialFrom(c1, half, course2);
            start = MathEngine.SphericalToCartesian(corner.dLat, corner.dLon, altitude1);
            verts[1].X = start.X;
            verts[1].Y = start.Y;
            verts[1].Z = start.Z;

            corner = PointOnRadialFrom(c2, half, course1);
            start = MathEngine.SphericalToCartesian(corner.dLat, corner.dLon, altitude2);
            verts[2].X = start.X;
            verts[2].Y = start.Y;
            verts[2].Z = start.Z;

            corner = PointOnRadialFrom(c2, half, course2);
            start = MathEngine.SphericalToCartesian(corner.dLat, corner.dLon, altitude2);
            verts[3].X = start.X;
            verts[3].Y = start.Y;
            verts[3].Z = start.Z;

            verts[0].Color = verts[1].Color = verts[2].Color = verts[3].Color = color;

            device.VertexFormat = CustomVertex.PositionColored.Format;
            // Texturing is switched off on stage 0 so the vertex colour shows, and it is restored
            // after the draw. Culling is disabled so the strip appears whichever side faces the
            // camera.
            TextureOperation oldColorOperation = device.TextureState[0].ColorOperation;
            device.TextureState[0].ColorOperation = TextureOperation.Disable;

            device.RenderState.CullMode = Cull.None;
            device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, verts);
            device.TextureState[0].ColorOperation = oldColorOperation;
        }

        internal static int Wrap(int degCourse1, int degCourse2)
        {
            // Signed turn in -180..180, positive meaning clockwise: 350 to 10 gives -340 + 360 =
            // 20, and 10 to 350 gives -20.
            int diff = degCourse2 - degCourse1;
            if (diff < -180)
                diff += 360;
            else if (diff > 180)
                diff -= 360;

            return diff;
        }

        /// <summary>
        /// Decompresses the file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="fileName">Name of the file.</param>
        internal static void DecompressFile7z(string path, string fileName)
        {
            // Runs the 7z tool at WebFiles.Path7z without a window. The x command extracts
            // fileName into the folder given by -o, and -y answers yes to every prompt, so
            // existing files are overwritten.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(WebFiles.Path7z);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.Arguments = String.Format(" x -y -o\"{1}\" \"{0}\"", fileName, path);

            // Blocks until 7z exits. A nonzero exit code throws before the delete below, so the
            // archive is removed only after a successful extraction.
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new System.ApplicationException("7z decompression of file '" + fileName + "' failed.");
            }
            System.IO.File.Delete(fileName);
        }
    }
}
