using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace ALRITRA
{
    /// <summary>
    /// Document window of one flight: the IGC header above a grid of the flight's segments
    /// (thermals, glides and tries). The flight grid and the segment colouring read the segments
    /// back through SegmentFromFixIndex.
    /// </summary>
    public partial class Statistics : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        /// <summary>
        /// One stretch of the flight, fixes ixStart to ixEnd. Values are measured from the fix
        /// before ixStart, so the durations of all segments add up to the flight's.
        /// </summary>
        public class GridSegment
        {
            public DIR_STATS dir;           // Straight, Left, Right, Mixed or Try
            public int ixStart;
            public int ixEnd;
            public int duration;            // in s
            public int altDelta;            // in meters, negative when descending
            public float avgVario;          // in m/s
            public double avgGroundSpeed;   // in m/s, start to end
            public uint distance;           // in meters, start to end
            public float LD;                // meters flown per meter lost, 0 when not descending
        }

        LogManager.LOGDESCRIPTOR descriptor;
        /// <summary>
        /// Null until the first RefreshStats; replaced as a whole, never changed in place, since the
        /// flight grid reads it while the globe renders.
        /// </summary>
        List<GridSegment> segments;
        /// <summary>
        /// Seconds added to the UTC fix times, from the time zone setting in hours; set by
        /// RefreshStats.
        /// </summary>
        public int tz;
        int ixPrintRow;

        public Statistics(LogManager.LOGDESCRIPTOR descriptor)
        {
            this.descriptor = descriptor;
            InitializeComponent();
            headerStrip.HeaderText = descriptor.fileName;
            TabText = Text = Path.GetFileName(descriptor.fileName);
            printDocument.DocumentName = TabText;
        }

        /// <summary>
        /// Recomputes the segments with the current settings and refills the window. The first
        /// call, made when the flight is read, also hands the flight to the OLC panel when
        /// OLC_Optimization is on.
        /// </summary>
        public void RefreshStats()
        {
            bool fNewFlight = segments == null;
            Log log = descriptor.log;
            tz = Form1.wpConfig.Misc.TimeZone * 3600;
            segments = Split(log);

            IGCHDR hdr = log._hdr;
            labelHeader.Text = String.Format("Pilot: {0}{6}Glider: {1}    Registration: {2}    Contest number: {3}{6}Site: {4}{6}Date: {5}",
                hdr.Pilot, hdr.GliderType, hdr.GliderRegistration, hdr.GliderContestNr, hdr.Site, hdr.Date.ToLongDateString(), Environment.NewLine);

            dataGridSegments.Rows.Clear();
            foreach (GridSegment seg in segments)
            {
                int tsStart = Tools.TsNormalize(log[Math.Max(seg.ixStart - 1, 0)].TimeStamp + tz);
                // Speed, distance and L/D describe glides; like the flight grid, other segments leave them empty.
                bool fStraight = seg.dir == DIR_STATS.Straight;
                dataGridSegments.Rows.Add(seg.dir.ToString(),
                    Tools.TimestampToTimeString(tsStart),
                    Tools.TimestampToTimeString(seg.duration),
                    Tools.GetAltitudeStringFromMeters(seg.altDelta),
                    Tools.GetVarioStringFromMeters(seg.avgVario),
                    fStraight ? Tools.GetSpeedStringFromMS((float)seg.avgGroundSpeed) : null,
                    fStraight ? Tools.GetDistanceStringFromMeters(seg.distance) : null,
                    fStraight ? (object)seg.LD : null);
            }
            Program.mf.EnablePrint(true);

            if (fNewFlight && Form1.wpConfig.Misc.OLC_Optimization)
            {
                Form1.browserOLC.SetFlightLog(log);
                Form1.browserOLC.Compute(Program.mf.toolStripProgressBar);
                Program.mf.ShowOLC();
            }
        }

        /// <summary>
        /// The segment holding the fix, or null before the statistics are computed.
        /// </summary>
        public GridSegment SegmentFromFixIndex(int ixFix)
        {
            List<GridSegment> list = segments;
            if (list != null)
            {
                foreach (GridSegment seg in list)
                {
                    if (ixFix >= seg.ixStart && ixFix <= seg.ixEnd)
                        return seg;
                }
            }
            return null;
        }

        /// <summary>
        /// Cuts the log where the per-fix turn direction set by WindCalc changes between straight
        /// and turning (left or right) for at least HeadingTime seconds. A shorter run stays in the
        /// segment it interrupts, e.g. a few straight seconds while centring a thermal, or one
        /// correction turn on a glide.
        /// </summary>
        List<GridSegment> Split(Log log)
        {
            List<GridSegment> list = new List<GridSegment>();
            int headingTime = (int)Form1.wpConfig.Stats.HeadingTime;
            int ixStart = 0;
            bool fTurning = log[0].dirTurn != DIR_STATS.Straight;
            int ix = 1;
            while (ix < log.Length)
            {
                bool fThis = log[ix].dirTurn != DIR_STATS.Straight;
                if (fThis == fTurning)
                {
                    ix++;
                    continue;
                }
                // Measure the run of the other kind that starts here
                int ixRun = ix;
                int tRun = 0;
                while (ixRun < log.Length && (log[ixRun].dirTurn != DIR_STATS.Straight) == fThis)
                {
                    tRun += log[ixRun].timeElapsed;
                    ixRun++;
                }
                if (tRun >= headingTime)
                {
                    list.Add(NewSegment(log, ixStart, ix - 1, fTurning));
                    ixStart = ix;
                    fTurning = fThis;
                }
                ix = ixRun;
            }
            list.Add(NewSegment(log, ixStart, log.Length - 1, fTurning));
            return list;
        }

        /// <summary>
        /// A turning segment shorter than MinimumCirclingTime seconds is a Try. A longer one is
        /// circling Left or Right by the sign of its net heading change (right is positive, as in
        /// WindCalc), unless the net change averages less than HeadingTreshold degrees per second
        /// (at 6, slower than a 360 in 60 s): then left and right turns cancel out and it is Mixed.
        /// </summary>
        GridSegment NewSegment(Log log, int ixStart, int ixEnd, bool fTurning)
        {
            GridSegment seg = new GridSegment();
            seg.ixStart = ixStart;
            seg.ixEnd = ixEnd;
            int ixFrom = Math.Max(ixStart - 1, 0);
            GPSFIX first = log[ixFrom];
            GPSFIX last = log[ixEnd];

            int turn = 0;
            // Heading changes folded into -180..180, so 350 to 10 counts +20
            for (int ix = ixFrom + 1; ix <= ixEnd; ix++)
                turn += Tools.Wrap(log[ix - 1].Course, log[ix].Course);

            seg.duration = Tools.DurationTT(last.TimeStamp, first.TimeStamp);
            if (!fTurning)
                seg.dir = DIR_STATS.Straight;
            else if (seg.duration < Form1.wpConfig.Stats.MinimumCirclingTime)
                seg.dir = DIR_STATS.Try;
            else if (Math.Abs(turn) < Form1.wpConfig.Stats.HeadingTreshold * seg.duration)
                seg.dir = DIR_STATS.Mixed;
            else
                seg.dir = turn > 0 ? DIR_STATS.Right : DIR_STATS.Left;

            seg.altDelta = last.GPSAltitude - first.GPSAltitude;
            seg.distance = Tools.Distance(first.Pos, last.Pos);
            // A segment of the first fix alone lasts 0 s and keeps zero averages
            if (seg.duration > 0)
            {
                seg.avgVario = (float)seg.altDelta / seg.duration;
                seg.avgGroundSpeed = (double)seg.distance / seg.duration;
            }
            if (seg.altDelta < 0)
                seg.LD = (float)Math.Round((double)seg.distance / -seg.altDelta, 1);
            return seg;
        }

        /// <summary>
        /// Prints the header and the segment grid as shown, after the printer dialog.
        /// </summary>
        public void Print()
        {
            using (PrintDialog dlg = new PrintDialog())
            {
                dlg.Document = printDocument;
                dlg.UseEXDialog = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ixPrintRow = 0;
                    // Without an installed printer Mono's print system throws; it is reported, not fatal.
                    try
                    {
                        printDocument.Print();
                    }
                    catch (InvalidPrinterException e)
                    {
                        Program.mf.Status(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The first page starts with the file name and header; every page repeats the column
        /// titles, and rows that do not fit go to the next page.
        /// </summary>
        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rc = e.MarginBounds;
            float lineHeight = Font.GetHeight(g) + 2;
            float colWidth = rc.Width / dataGridSegments.Columns.Count;
            float y = rc.Top;
            using (Font fontBold = new Font(Font, FontStyle.Bold))
            {
                if (ixPrintRow == 0)
                {
                    g.DrawString(headerStrip.HeaderText, fontBold, Brushes.Black, rc.Left, y);
                    y += 2 * lineHeight;
                    SizeF size = g.MeasureString(labelHeader.Text, Font, rc.Width);
                    g.DrawString(labelHeader.Text, Font, Brushes.Black, new RectangleF(rc.Left, y, rc.Width, size.Height));
                    y += size.Height + lineHeight;
                }
                for (int c = 0; c < dataGridSegments.Columns.Count; c++)
                {
                    g.DrawString(dataGridSegments.Columns[c].HeaderText, fontBold, Brushes.Black, new RectangleF(rc.Left + c * colWidth, y, colWidth, lineHeight));
                }
                y += lineHeight;
            }
            while (ixPrintRow < dataGridSegments.Rows.Count)
            {
                if (y + lineHeight > rc.Bottom)
                {
                    e.HasMorePages = true;
                    return;
                }
                DataGridViewRow row = dataGridSegments.Rows[ixPrintRow++];
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    g.DrawString(String.Format("{0}", row.Cells[c].Value), Font, Brushes.Black, new RectangleF(rc.Left + c * colWidth, y, colWidth, lineHeight));
                }
                y += lineHeight;
            }
        }
    }
}
