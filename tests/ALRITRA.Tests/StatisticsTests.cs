using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ALRITRA;
using Xunit;

namespace ALRITRA.Tests
{
    [Collection("Program")]
    public class StatisticsTests
    {
        /// <summary>
        /// The segments in fix order, as the flight grid and the segment colouring ask for them.
        /// </summary>
        static List<Statistics.GridSegment> Segments(LogManager.LOGDESCRIPTOR flight)
        {
            var list = new List<Statistics.GridSegment>();
            for (int ix = 0; ix < flight.log.Length; ix++)
            {
                Statistics.GridSegment seg = flight.stats.SegmentFromFixIndex(ix);
                if (list.Count == 0 || list[list.Count - 1] != seg)
                    list.Add(seg);
            }
            return list;
        }

        [Fact]
        public void ClimbInCirclesThenGlide()
        {
            using (var p = new FlightProgram())
            {
                Form1.wpConfig.Misc.TimeZone = 2;
                p.Logs.OpenLogFile(p.Igc("a.igc"));
                LogManager.LOGDESCRIPTOR flight = p.Logs.openLogs[0];
                string header = flight.stats.Controls.Find("labelHeader", true)[0].Text;
                DataGridView grid = (DataGridView)flight.stats.Controls.Find("dataGridSegments", true)[0];

                foreach (string s in new[] { "Pilot: John Smith", "Glider: ASW 27", "Registration: D-1234", "Contest number: XY", "Site: Testfield", new DateTime(2024, 7, 15).ToLongDateString() })
                    Assert.Contains(s, header);
                var segs = Segments(flight);
                Assert.Equal(new[] { DIR_STATS.Straight, DIR_STATS.Right, DIR_STATS.Straight }, segs.Select(s => s.dir).ToArray());
                Assert.Equal(new[] { "Straight", "Right", "Straight" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // the circles start 80 s after the start at 680 m and count until the turn rate has
                // settled, 16 s into the glide: 240 s at 1.5 m/s, then 16 s at -1 m/s
                Assert.Equal(7200, flight.TimeZone);
                Assert.Equal("12:01:20", grid.Rows[1].Cells[1].Value);
                Assert.Equal(256, segs[1].duration);
                Assert.Equal(344, segs[1].altDelta);
                Assert.Equal(1.34f, segs[1].avgVario, 2);
                // the glide: 284 s at -1 m/s and 30 m/s north with 5 m/s of wind across, 30.4 m/s
                Statistics.GridSegment glide = segs[2];
                Assert.Equal(new object[] { 284, -284, -1f }, new object[] { glide.duration, glide.altDelta, glide.avgVario });
                Assert.InRange(glide.distance, 8617u, 8657u);
                Assert.Equal(30.4f, glide.LD);
                Assert.Equal(0f, segs[1].LD);
            }
        }

        [Fact]
        public void ShortTurnsTriesAndDirectionChanges()
        {
            using (var p = new FlightProgram())
            {
                // a two-fix correction on the glide, a turn of 20 s, then three circles right and
                // three left
                string igc = Igc.Write(p.Dir, "e.igc", null, (20, 0, 0, 0), (60, 0, 3, 30), (40, 0, -1, 30), (8, 36, -1, 30),
                    (60, 0, -1, 30), (20, 36, 0, 25), (80, 0, -1, 30), (120, 36, 1.5, 25), (120, -36, 1.5, 25), (100, 0, -1, 30));
                p.Logs.OpenLogFile(igc);
                LogManager.LOGDESCRIPTOR flight = p.Logs.openLogs[0];

                // the correction turns for less than HeadingTime and stays in the glide; the turn,
                // with its settling, lasts less than MinimumCirclingTime; the circles right and
                // left cancel out
                var segs = Segments(flight);
                Assert.Equal(new[] { DIR_STATS.Straight, DIR_STATS.Try, DIR_STATS.Straight, DIR_STATS.Mixed, DIR_STATS.Straight }, segs.Select(s => s.dir).ToArray());
                Assert.InRange(segs[1].duration, 15, 44);
                Assert.InRange(segs[3].duration, 240, 260);

                Form1.wpConfig.Stats.MinimumCirclingTime = (uint)segs[1].duration;
                flight.stats.RefreshStats();
                Assert.NotEqual(DIR_STATS.Try, Segments(flight)[1].dir);
            }
        }
    }
}
