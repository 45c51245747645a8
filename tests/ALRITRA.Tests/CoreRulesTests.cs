/*
 * Checks the ALRITRA core rules against hand-built inputs with known answers. Byte buffers are fed
 * through the CDeserialize readers, and coordinates are built by hand for COORDINATE, GPSFIX, the
 * Tools geometry helpers, BBox and the CTaskWpt leg chain. Each test builds its own objects and
 * streams, so no state is shared between tests.
 */
using System;
using System.IO;
using ALRITRA;
using Microsoft.DirectX;
using Xunit;

namespace ALRITRA.Tests
{
    /// <summary>
    /// Rules the jobs rest on: the .wa1 record readers, coordinates, B records, distances,
    /// courses, the FAI triangle and a task leg.
    /// </summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// Each call wraps the bytes in a fresh MemoryStream, so every reader starts at position
        /// zero. The buffered wrapper matches the stream type the CDeserialize readers take.
        /// </summary>
        static BufferedStream Stream(params byte[] bytes)
        {
            return new BufferedStream(new MemoryStream(bytes));
        }

        [Fact]
        public void DeserializeReadsLittleEndianRecords()
        {
            // Int, then a 6-byte string padded with zeros, then a list of one string and one null.
            BufferedStream inp = Stream(0x10, 0x27, 0, 0, (byte)'L', (byte)'J', (byte)'L', 0, 0, 0,
                2, 0, 0, 0, 3, 0, (byte)'A', (byte)'B', (byte)'C', 0, 0);
            // These reads consume the same stream in order, so Int, Str and StringList must be
            // called in this sequence to land on their bytes.
            Assert.Equal(10000, CDeserialize.Int(inp));
            Assert.Equal("LJL", CDeserialize.Str(6, inp));
            var list = CDeserialize.StringList(inp);
            Assert.Equal(new string[] { "ABC", null }, list.ToArray());
        }

        [Fact]
        public void DeserializeCoordinatesScaleByTenAndDropPolarOverflow()
        {
            // Stored units are ten times coarser: 1620000 is 45 degrees; a latitude past 90
            // degrees zeroes the coordinate.
            byte[] b = new byte[4 + 16];
            // The first int is the element count, and each pair after it is stored longitude
            // first, then latitude.
            BitConverter.GetBytes(2).CopyTo(b, 0);
            BitConverter.GetBytes(-540000).CopyTo(b, 4);     // lon -15
            BitConverter.GetBytes(1620000).CopyTo(b, 8);     // lat 45
            BitConverter.GetBytes(0).CopyTo(b, 12);
            // 3300000 × 10 is 33000000, and divided by 360000 units per degree that is about 91.67
            // degrees, past the pole.
            BitConverter.GetBytes(3300000).CopyTo(b, 16);    // lat 91.6: out of range
            COORDINATE[] c = CDeserialize.CoordArray(Stream(b));
            Assert.Equal(45.0, c[0].dLat, 6);
            Assert.Equal(-15.0, c[0].dLon, 6);
            // The out-of-range entry still takes its slot in the array, but it is zeroed rather
            // than dropped.
            Assert.True(c[1].IsZero());
        }

        [Fact]
        public void AirportFlagsUnpackBits()
        {
            // 0b1010_1110: military 2, beacon 1, fuel 1, hardsurface 1, rwydir bit 1;
            // second byte 0b1100_1101: rwydir bits 01 -> 0b011, supgerman 1, prefrwy 1, type 3.
            AFLAGS f = CDeserialize.AirportFlags(Stream(0xAE, 0xCD, 0, 0));
            Assert.Equal(2, f.military);
            Assert.Equal(1, f.beacon);
            Assert.Equal(1, f.fuel);
            Assert.Equal(0, f.lights);
            Assert.Equal(1, f.hardsurface);
            Assert.Equal(3, f.rwydir);
            Assert.Equal(1, f.supgerman);
            Assert.Equal(1, f.prefrwy);
            Assert.Equal(3, f.type);
            // 0b0100_0000: type 1
            Assert.Equal(1, CDeserialize.AirportFlags(Stream(0, 0x40, 0, 0)).type);
        }

        [Fact]
        public void CoordinateConvertsBetweenUnitsAndText()
        {
            COORDINATE c = new COORDINATE();
            // The arguments are degrees, minutes, thousandths of a minute and a hemisphere flag. A
            // false flag makes longitude negative, so 14, 5, 250 gives -(14 + 5.25/60).
            c.FromIntegers(46, 30, 500, true, 14, 5, 250, false);
            Assert.Equal(46 + 30.5 / 60, c.dLat, 9);
            Assert.Equal(-(14 + 5.25 / 60), c.dLon, 9);
            // Minutes print with two integer digits and three decimals, so 5.25 shows as "05.250".
            Assert.Equal("46°30.500N; 14°05.250W", c.ToString());
            c.dLat = -0.5;
            // Lat counts 360000 units per degree: -0.5 × 360000 = -180000.
            Assert.Equal(-180000, c.Lat);
            Assert.Equal("0°30.000S; 14°05.250W", c.ToString());
        }

        [Fact]
        public void BRecordValidInEachHemisphere()
        {
            GPSFIX f = new GPSFIX();
            // The IGC B record carries time HHMMSS, latitude DDMMmmm with N/S, longitude DDDMMmmm
            // with E/W, validity A, then pressure and GPS altitudes of five characters each. So
            // 4647700N reads as 46°47.700'.
            Assert.True(f.FromBRecord("B1110004647700N01450250EA0183302449", false, false, 0));
            // TimeStamp counts seconds since midnight: 11:10:00 gives 40200.
            Assert.Equal(11 * 3600 + 10 * 60, f.TimeStamp);
            Assert.Equal(46 + 47.7 / 60, f.Pos.dLat, 9);
            Assert.Equal(14 + 50.25 / 60, f.Pos.dLon, 9);
            Assert.Equal(1833, f.Altitude);
            Assert.Equal(2449, f.GPSAltitude);

            // The same GPSFIX is reused, so a successful parse overwrites every field. A leading
            // minus in the altitude fields gives negative heights.
            Assert.True(f.FromBRecord("B0000013354000S07030000WA-0012-0020", false, false, 0));
            Assert.True(f.Pos.dLat < 0 && f.Pos.dLon < 0);
            Assert.Equal(-12, f.Altitude);
            Assert.Equal(-20, f.GPSAltitude);
        }

        [Fact]
        public void BRecordInvalidFixOrZeroPositionIsRejected()
        {
            GPSFIX f = new GPSFIX();
            // Validity flag V instead of A makes the parse fail.
            Assert.False(f.FromBRecord("B1110004647700N01450250EV0183302449", false, false, 0));
            // All-zero latitude and longitude is treated as no position and rejected.
            Assert.False(f.FromBRecord("B1110000000000N00000000EA0183302449", false, false, 0));
        }

        [Fact]
        public void DistanceAndCourse()
        {
            COORDINATE a = new COORDINATE(); a.dLat = 46.0; a.dLon = 14.0;
            COORDINATE north = new COORDINATE(); north.dLat = 47.0; north.dLon = 14.0;
            COORDINATE east = new COORDINATE(); east.dLat = 46.0; east.dLon = 15.0;
            // One degree of latitude on the 6378 km sphere is 111.3 km.
            Assert.InRange(Tools.Distance(a, north), 111300u, 111330u);
            Assert.InRange(Tools.ShortDistance(a, north), 111300f, 111330f);
            // East-west the short forms shrink by the latitude's cosine, as the great circle does.
            Assert.InRange(Tools.ShortDistance(a, east), Tools.Distance(a, east) - 100f, Tools.Distance(a, east) + 100f);
            Assert.InRange(Tools.ShortDistanceUint(a, east), Tools.Distance(a, east) - 100, Tools.Distance(a, east) + 100);
            // TrueCourse returns radians, with due north as zero.
            Assert.Equal(0.0, Tools.TrueCourse(a, north), 6);
            Assert.InRange(Tools.TrueCourse(a, east) * 180 / Math.PI, 89.0, 90.0);
            // The return course is not exactly 90 + 180 degrees, because the great-circle heading
            // changes along the path.
            Assert.InRange(Tools.TrueCourse(east, a) * 180 / Math.PI, 270.0, 271.0);
        }

        [Fact]
        public void FullWorldBoxHoldsEveryPoint()
        {
            BBox b = new BBox();
            // SetMax spans the whole world, so updating with an interior point leaves the north
            // and south limits at ±90.
            b.SetMax();
            COORDINATE c = new COORDINATE(); c.dLat = 46.0; c.dLon = 14.0;
            b.Update(c);
            Assert.Equal(90f, b.dNorth);
            Assert.Equal(-90f, b.dSouth);
        }

        [Fact]
        public void FaiTriangleLegLimits()
        {
            // Below 750 km each leg needs 28 % of the total: 84000 of 300000 passes, 83999 fails.
            Assert.True(Tools.IsFAITriangle(84000u, 108000u, 108000u));
            Assert.False(Tools.IsFAITriangle(83999u, 108001u, 108000u));
            // From 750 km on, 25 % to 45 %.
            Assert.True(Tools.IsFAITriangle(200000u, 300000u, 300000u));
            Assert.False(Tools.IsFAITriangle(150000u, 350000u, 300000u));
            // The float overload takes the total first: 85/300 is 28.3 % and passes, while 80/300
            // is 26.7 % and fails.
            Assert.True(Tools.IsFAITriangle(300f, 85f, 108f, 107f));
            Assert.False(Tools.IsFAITriangle(300f, 80f, 110f, 110f));
        }

        [Fact]
        public void TaskTurnpointLegFromPrevious()
        {
            COORDINATE a = new COORDINATE(); a.dLat = 46.0; a.dLon = 14.0;
            COORDINATE b = new COORDINATE(); b.dLat = 46.0; b.dLon = 15.0;
            COORDINATE c = new COORDINATE(); c.dLat = 45.0; c.dLon = 15.0;
            CTaskWpt p0 = new CTaskWpt(null, "A", "A", a, 1000, 0f, "", Vector3.Empty);
            CTaskWpt p1 = new CTaskWpt(null, "B", "B", b, 1000, 0f, "", Vector3.Empty);
            CTaskWpt p2 = new CTaskWpt(null, "C", "C", c, 1000, 0f, "", Vector3.Empty);
            // The chain starts from a cleared first point. Each later point derives its leg from
            // its predecessor, so updates must run in route order.
            p0.ClearStatistics();
            p1.UpdateStatistics(p0);
            p2.UpdateStatistics(p1);
            Assert.Equal(Tools.Distance(a, b), p1.legDistance);
            // courseTrue is in degrees, unlike the radians from Tools.TrueCourse.
            Assert.InRange(p1.courseTrue, 89.0, 90.0);
            Assert.InRange(p2.courseTrue, 179.9, 180.1);
            // distanceTask accumulates along the chain: it is the previous total plus this leg.
            Assert.Equal(p1.legDistance + p2.legDistance, p2.distanceTask);
        }
    }
}
