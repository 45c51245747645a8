/*
 * Loads an IGC flight log into an array of fixes, derives speed, climb rate, course, roll, pitch
 * and wind for each fix, and draws the track on the WorldWind globe as a coloured line. ReadLog
 * drives loading. ReadLogHDR parses header records from a shared reader up to the first B record,
 * and ReadLogIGC then parses the fixes and builds engine-run segments. After that, ToXYZ builds
 * the vertices and their colours, and ComputeLeftRightWind finds the takeoff, release and
 * soaring-stop indexes. For scoring, PrepareForOLCOptimization ranks fixes, keeps the high-ranked
 * fixes of the soaring stretch with a distance matrix, and hands the Log to two Optimizer
 * subclasses, whose base class turns task legs into weighted points.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using WorldWind;
using WorldWind.Renderable;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using static ALRITRA.LogManager;

namespace ALRITRA
{
    /// <summary>
    /// A Log has no data until ReadLog succeeds. _log, _logxyz and _bb stay null before that, and
    /// Render, Length and the indexer read them without checks. Playback and the glider model are
    /// delegated to Inter.
    /// </summary>
    public class Log : RenderableObject
    {
        public enum ValueType { Fixed, Altitude, Vario, GroundSpeed, Time, Task };
        /// <summary>
        /// Static, so one value is shared by every Log instance.
        /// </summary>
        public static int AnimationSpeed = 10;
        public string FileName;
        public IGCHDR _hdr;
        public GPSFIX[] _log;
        public const int TicsPerS = 1000;
        /// <summary>
        /// Bounds of the current selection set by SetSelection. -1 means no selection.
        /// </summary>
        int ixStart = -1;
        int ixEnd = -1;
        /// <summary>
        /// These start outside the expected range so that the first fix read replaces them.
        /// ReadLogIGC keeps them as the running extremes of GPSAltitude.
        /// </summary>
        public short maxAltitude = -1000;
        public short minAltitude = 10000;
        /// <summary>
        /// Running maximum of SpeedKts, updated in ReadLogIGC. It is the divisor for SPEED
        /// colouring.
        /// </summary>
        public float maxSpeed = -100f;
        /// <summary>
        /// Subset of _log kept by CreateSimplifiedLog. Its indexes, not those of _log, address
        /// lengthMatrix, StartAltitude and FinishAltitude once preparation is done.
        /// </summary>
        public GPSFIX[] _logDP;
        public System.Collections.Generic.List<Optimizer> optimizedTasks;
        /// <summary>
        /// Row f holds f+1 distances, from fix f of _logDP to each earlier fix j. The diagonal
        /// entry is left at 0.
        /// </summary>
        public float[][] lengthMatrix;
        /// <summary>
        /// StartAltitude[i] is the lowest altitude from the first fix up to i. FinishAltitude[i] is
        /// the highest altitude from i to the last fix. DoPoints fills them over _log, and
        /// CreateSimplifiedLog then replaces them over _logDP.
        /// </summary>
        public int[] StartAltitude;
        public int[] FinishAltitude;

        // In fixes per second
        public short FixRate;

        // Relevant indexes in the log
        private List<EngineSegment> lEngineSegment;
        /// <summary>
        /// These are 0 until ComputeLeftRightWind runs. It relies on that default, treating
        /// ixTakeoff == 0 and ixReleaseFromTow == 0 as "not found yet".
        /// </summary>
        public int ixTakeoff;
        public int ixReleaseFromTow;
        public int ixSoaringStop;
        private int ixENL;

        private BBox _bb;
        private COORDINATE _center;
        Form1 _mf; // Main form
        public Interpolator Inter;
        /// <summary>
        /// One vertex per fix, index-aligned with _log. ComputeLogColor relies on that alignment
        /// when it reads _log[ix] for vertex ix.
        /// </summary>
        public Microsoft.DirectX.Direct3D.CustomVertex.PositionColored[] _logxyz;
        /// <summary>
        /// Copy of a slice of _logxyz, drawn instead of the full track while fSelection is set.
        /// </summary>
        Microsoft.DirectX.Direct3D.CustomVertex.PositionColored[] _logxyzSelection;

        DrawArgs _drawArgs;
        private WindCalc windCalc;
        /// <summary>
        /// Reset zeroes every field, and the constructor calls it, so a new instance starts from
        /// all zeros.
        /// </summary>
        public class CirclingArgs
        {
            public int Heading;
            public int LastHeading;
            public int DeltaT;
            public double AverageDeltaHeading;
            public double iLeftTurn;
            public CirclingArgs() { Reset(); }
            public void Reset() { Heading = LastHeading = DeltaT = 0; AverageDeltaHeading = iLeftTurn = 0; }
        }

        bool fSelection;

        // Attributes
        int colorLog;
        /// <summary>
        /// Static, so changing the colouring mode affects every Log the next time its
        /// ComputeLogColor runs.
        /// </summary>
        public static LogColoring logColoring;
        WorldWindow worldWindow;
        LogManager.LOGDESCRIPTOR descriptor;

        public int Length { get { return _log.Length; } }
        public GPSFIX this[int index] { get { return _log[index]; } }
        /// <summary>
        /// Running maximum of the filtered vario. ReadLogIGC caps it at 3.5, so VARIO colouring
        /// saturates at that climb rate.
        /// </summary>
        public float maxVario = 0f;

        // ===================================================
        // Constructors

        public Log(WorldWindow worldWindow, LOGDESCRIPTOR Descriptor, string sModel, int colorLog) : base("Log")
        {
            this.colorLog = colorLog;
            this.worldWindow = worldWindow;
            this.descriptor = Descriptor;
            _hdr = new IGCHDR();
            _center = new COORDINATE();
            _mf = Program.mf;
            Inter = new Interpolator(this, worldWindow, Descriptor, sModel);
            windCalc = new WindCalc();
            optimizedTasks = new List<Optimizer>();
        }

        // ===================================================
        #region properties

        public COORDINATE Center
        {
            // Set to the bounding-box centre by ReadLogIGC. Before that it is a default
            // COORDINATE.
            get { return _center; }
        }

        public BBox Box
        {
            // Null until ReadLogIGC creates the box and widens it with each accepted B-record
            // position.
            get { return _bb; }
        }

        #endregion

        /// <summary>
        /// Order matters: dp scores, then the simplified log, then its distance matrix, before the
        /// optimizers read them. Any exception is passed on; the OLC run reports it as failed.
        /// </summary>
        public void PrepareForOLCOptimization()
        {
            try
            {
                DoPoints();
                CreateSimplifiedLog();
                ComputeFixDistances();
                optimizedTasks.Add(new OLC2006Classic(this));
                optimizedTasks.Add(new OLC2006FAI(this));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills lengthMatrix from _logDP, so CreateSimplifiedLog must have run first. Storage
        /// grows as np*(np+1)/2 floats: 1000 kept fixes give 500500 entries.
        /// </summary>
        public void ComputeFixDistances()
        {
            // Calculates distances for the optimizer

            int f, j;
            int np = _logDP.Length;

            lengthMatrix = new float[np][];
            for (f = 0; f < np; f++)
            {
                lengthMatrix[f] = new float[f + 1]; // lower triangular matrix, keep main diagonal
            }

            for (f = 0; f < np; f++)
            {
                // Checked once per row. On cancellation the method returns and the remaining rows
                // stay zero-filled.
                if (Form1.browserOLC.bwkClassic.CancellationPending)
                {
                    return;
                }
                float[] lineF = lengthMatrix[f];
                GPSFIX logF = _logDP[f];
                COORDINATE PosF = logF.Pos;

                for (j = 0; j < f; j++)
                {
                    GPSFIX logJ = _logDP[j];
                    COORDINATE PosJ = logJ.Pos;

                    // Only j < f is computed. A caller needing the distance for j > f must read
                    // lengthMatrix[j][f] instead.
                    lineF[j] = Tools.ArcDistanceKm(PosJ, PosF);
                }
            }
        }

        // ===============================================================
        private void ComputeLeftRightWind(bool fZentaNixPRO)
        {

            // Needs at least two fixes, because _log[1] is read before the loop.
            CirclingArgs circling = new CirclingArgs();
            circling.LastHeading = _log[1].Course;
            this.windCalc.SetHeading(_log[0].Course);
            _log[0].ixNonDP = 0;
            for (int ix = 1; ix < _log.Length; ix++)
            {
                GPSFIX gpsThis = _log[ix];
                GPSFIX gpsPrevious = _log[ix - 1];
                // Out-of-order timestamps are treated as zero elapsed time rather than a negative
                // step.
                int dT = gpsThis.TimeStamp - gpsPrevious.TimeStamp;
                if (dT < 0)
                {
                    dT = 0;
                }
                circling.LastHeading = circling.Heading;

                // Speeds are stored in knots, and 0.5144446 converts them to m/s for the wind
                // estimator. dirTurn is passed by ref so the estimator can record the turn
                // direction in the fix itself.
                _log[ix].WindNewSample = this.windCalc.UpdateWind(gpsThis.SpeedTAS * 0.5144446f, gpsThis.SpeedKts * 0.5144446f, gpsThis.Course, gpsThis.GPSAltitude, dT, ref _log[ix].dirTurn);

                // 3.6 converts the estimator's m/s magnitude to km/h.
                _log[ix].WindSpeedKmh = this.windCalc.WindAdvMagnitude * 3.6f;
                _log[ix].WindFrom = this.windCalc.WindAdvDir;
                _log[ix].ixNonDP = ix;
                // The first segment of this log
                if (ixTakeoff == 0)
                {
                    // Every fix before the first one with SpeedTAS of 20 or more is marked as
                    // straight flight. That first fast fix becomes the takeoff, which moves later
                    // fixes on to the release test.
                    if (gpsThis.SpeedTAS < 20f)
                        _log[ix].dirTurn = DIR_STATS.Straight;
                    else
                        ixTakeoff = ix;
                }
                else if (ixReleaseFromTow == 0)
                {
                    // If average heading change is above 20 degree/s we
                    // consider this to be the release from aerotow
                    if (this.windCalc.AverageDeltaHeading > 20)
                        ixReleaseFromTow = ix;
                }
            }

            // First guess
            ixSoaringStop = _log.Length - 1;

            // With engine data, the longest stretch without the engine is taken as the soaring
            // period, overriding the heading-based release found above.
            int iBiggestDistance = 0;
            // Example: log of 1000 fixes, takeoff 20, release 30, engine runs 100–150 and 400–450.
            // The first run starts after takeoff, so stop becomes 100 and best gap 70. The gap
            // 150→400 of 250 then gives release 150 and stop 400. The tail 450→999 of 549 wins,
            // giving release 451 and stop 999.
            if (lEngineSegment.Count > 0)
            {
                // If first segment doesn't begin the log it means that
                // log has two segments at least; the stretch before it is the first candidate
                if (lEngineSegment[0].ixStart > ixTakeoff)
                {
                    ixSoaringStop = lEngineSegment[0].ixStart;
                    iBiggestDistance = ixSoaringStop - ixReleaseFromTow;
                }

                // Now calculate the distance between engine stats
                for (int t = 0; t < lEngineSegment.Count; t++)
                {
                    // Gap in fixes between the end of one engine run and the start of the next;
                    // ties keep the earlier gap. The first run has no run before it, so no gap.
                    int iDistance = t > 0 ? lEngineSegment[t].ixStart - lEngineSegment[t - 1].ixEnd : iBiggestDistance;
                    // Strict comparison, so of two equal gaps the earlier one is kept. For t == 0,
                    // iDistance equals iBiggestDistance, so this branch, and its t-1 index, never
                    // runs then.
                    if (iDistance > iBiggestDistance)
                    {
                        ixReleaseFromTow = lEngineSegment[t - 1].ixEnd;
                        ixSoaringStop = lEngineSegment[t].ixStart;
                        iBiggestDistance = iDistance;
                    }
                    if (t == lEngineSegment.Count - 1)
                    {
                        // Last engine segment, calculate if it could be the better choice
                        iDistance = _log.Length - 1 - lEngineSegment[t].ixEnd;
                        if (iDistance > iBiggestDistance)
                        {
                            ixSoaringStop = _log.Length - 1;
                            // Release is set one fix past the end of the run, which can pass the
                            // last fix when the run reaches the end of the log. The check below
                            // keeps the release no later than the stop.
                            ixReleaseFromTow = lEngineSegment[t].ixEnd + 1;
                            if (ixReleaseFromTow > ixSoaringStop)
                            {
                                // Weird...
                                ixReleaseFromTow = ixSoaringStop;
                            }
                        }
                    }
                }
            }
        }

        // ===============================================================
        private bool ReadLogHDR(StreamReader sr)
        {
            // Reading ends at end of stream, or when the next character is 'B'. Peek returns -1 at
            // end of stream, which is never 'B', so the ReadLine null test then ends the loop.
            string sLogText;
            // A 'B' line ends the header; reading stops before it, so ReadLogIGC takes it as the
            // first fix.
            while (sr.Peek() != 'B' && (sLogText = sr.ReadLine()) != null)
            {
                // Blank lines are skipped because the 'I' test below reads sLogText[0].
                if (sLogText.Length == 0)
                    continue;
                if (sLogText.StartsWith("AWIN"))
                {
                    // This might the a ZentaNix file
                    _hdr._fZentaNixFile = true;
                }
                else if (sLogText.StartsWith("HFDTE"))
                {
                    // HFDTE holds DDMMYY from character 5, or after the colon in the longer
                    // form HFDTEDATE:DDMMYY,NN; the digits are taken without validation, so a
                    // malformed date makes DateTime throw.
                    int iDate = sLogText.IndexOf(':') + 1;
                    // Without a colon the digits start right after the five-character prefix. With
                    // one, IndexOf+1 points just past it.
                    if (iDate == 0)
                        iDate = 5;
                    // Six digits must be present. Otherwise Date falls back to the default
                    // DateTime.
                    if (sLogText.Length > iDate + 5)
                    {
                        int DD = 10 * (sLogText[iDate] - '0') + sLogText[iDate + 1] - '0';
                        int MM = 10 * (sLogText[iDate + 2] - '0') + sLogText[iDate + 3] - '0';
                        int YY = 10 * (sLogText[iDate + 4] - '0') + sLogText[iDate + 5] - '0';
                        // Two-digit years above 85 go to the 1900s, all others to the 2000s.
                        if (YY > 85)
                        {
                            YY += 1900;
                        }
                        else
                        {
                            YY += 2000;
                        }
                        _hdr.Date = new System.DateTime(YY, MM, DD);
                    }
                    else
                    {
                        _hdr.Date = new System.DateTime();
                    }
                }
                else if (sLogText.StartsWith("HFPLTP"))
                {
                    int iPos = sLogText.IndexOf(':');
                    if (iPos > 0)
                    {
                        // The value is taken from after the colon only when the whole line is
                        // longer than 12 characters, whatever the colon's position.
                        if (sLogText.Length > 12)
                        {
                            _hdr.Pilot = sLogText.Substring(iPos + 1).Trim();
                        }
                    }
                }
                else if (sLogText.StartsWith("HFGTYG"))
                {
                    int iPos = sLogText.IndexOf(':');
                    if (iPos > 0)
                    {
                        if (sLogText.Length > iPos + 2)
                        {
                            _hdr.GliderType = sLogText.Substring(iPos + 1).Trim();
                        }
                    }
                }
                else if (sLogText.StartsWith("HFGIDG"))
                {
                    int iPos = sLogText.IndexOf(':');
                    if (iPos > 0)
                    {
                        if (sLogText.Length > iPos + 1)
                        {
                            _hdr.GliderRegistration = sLogText.Substring(iPos + 1).Trim();
                        }
                    }
                }
                else if (sLogText.StartsWith("HFCIDC"))
                {
                    int iPos = sLogText.IndexOf(':');
                    if (iPos > 0)
                    {
                        if (sLogText.Length > iPos + 1)
                        {
                            _hdr.GliderContestNr = sLogText.Substring(iPos + 1).Trim();
                        }
                    }
                }
                else if (sLogText.StartsWith("HFSITS"))
                {
                    int iPos = sLogText.IndexOf(':');
                    if (iPos > 0)
                    {
                        if (sLogText.Length > iPos + 1)
                        {
                            _hdr.Site = sLogText.Substring(iPos + 1).Trim();
                        }
                    }
                }
                else if (sLogText[0] == 'I')
                {
                    // The TAS marker is looked for only after an AWIN line has flagged the file.
                    // It sets the PRO flag, which ReadLog passes to ReadLogIGC.
                    if (_hdr._fZentaNixFile == true)
                    {
                        if (sLogText.IndexOf("TAS") > 0)
                        {
                            _hdr._fZentaNixPRO = true;
                        }
                    }
                    // Look for a possible declaration of the ENL engine noise level...
                    int index = sLogText.IndexOf("ENL");
                    if (index != -1)
                    {
                        // Retrieve the declared positioning of the ENL field in the B record
                        index -= 4;

                        // decode wisely
                        ixENL = (sLogText[index] - 48) * 10 + sLogText[index + 1] - 48;
                        // Example: in "I023638FXA3941ENL", "ENL" is at 14. Stepping back four
                        // gives "39", which becomes 38 as a zero-based index.
                        ixENL--; // field is declared in the IGC file count starting from 1, but ixENL should be a 0 based index
                    }
                }
            }
            return true;
        }       // ReadLogHDR

        // ===============================================================
        // Standard IGC file reading routine
        //
        // Also accepting a variant file, generated by "ZentaNix"
        // 1.) Does not contain a date in the header record, thus, the recording date can not be retrieved. However, but
        //     a few B-records and the existing time record will do to check that
        // 2.) In any fix record, GSP relate parameters would be enter as value -1, since they are not available
        private bool ReadLogIGC(StreamReader sr, bool fWPFile, bool WPPROFile)
        {
            // Indexes of fixes that precede E records. They are applied to _log after the array is
            // built.
            List<int> listEvents = new System.Collections.Generic.List<int>();
            lEngineSegment = new System.Collections.Generic.List<EngineSegment>();
            // EngineSegment is a struct, so each Add stores a copy, and reusing this one variable
            // for the next run does not change earlier entries.
            EngineSegment segment = new EngineSegment();
            bool fEngine = false;
            _bb = new BBox();
            string sLogText;
            var logList = new List<GPSFIX>();
            while ((sLogText = sr.ReadLine()) != null)
            {
                if (sLogText == "") // Skip empty lines, if any
                    continue;
                GPSFIX gpsThis = new GPSFIX();
                if (sLogText[0] == 'E')
                {
                    // An E record marks the fix read just before it as the pilot event.
                    if (logList.Count > 0) // should not appear as first record, but we stepped into such a beast...
                        listEvents.Add(logList.Count - 1);
                }
                else if (sLogText[0] == 'B')
                {
                    if (gpsThis.FromBRecord(sLogText, fWPFile, WPPROFile, ixENL))
                    {
                        _bb.Update(gpsThis.Pos);
                        int iPreviousIndex = logList.Count > 0 ? logList.Count - 1 : 0;

                        // ENL of 700 or more counts as engine running. A run starts at the last
                        // quiet fix before the rise and ends at the last loud fix, because
                        // iPreviousIndex is taken before the current fix is added.
                        if (gpsThis.ENL >= 700)
                        {
                            if (fEngine == false)
                            {
                                segment.ixStart = iPreviousIndex;
                                fEngine = true;
                            }
                        }
                        else
                        {
                            if (fEngine == true)
                            {
                                segment.ixEnd = iPreviousIndex;
                                lEngineSegment.Add(segment);
                                fEngine = false;
                            }
                        }
                        logList.Add(gpsThis);

                        // Find log's max/min altitudes 
                        short nAltitude = gpsThis.GPSAltitude;
                        // The starting values -1000 and 10000 assume altitudes inside that range.
                        if (nAltitude > maxAltitude)
                            maxAltitude = nAltitude;
                        if (nAltitude < minAltitude)
                            minAltitude = nAltitude;
                    }
                }
            }
            // With no accepted B record, control falls through to the exception at the end.
            if (logList.Count > 0)
            {
                // A run still open at the end of the file is closed at the last fix.
                if (fEngine == true)
                {
                    // Last segment is with engine, fill an EngineSegment
                    segment.ixEnd = logList.Count - 1;
                    lEngineSegment.Add(segment);
                }

                _log = new GPSFIX[logList.Count];
                Array.Copy(logList.ToArray(), _log, logList.Count);

                foreach (int ixEvent in listEvents)
                {
                    _log[ixEvent].fPilotEvent = 1;
                }
                _center = _bb.Center();

                // The first fix has no predecessor, so its distances are zero and its speed and
                // vario keep the values parsed from the B record.
                _log[0].distance = 0;
                _log[0].distanceCumulative = 0;
                if (WPPROFile == false)
                {
                    // Calculate distances, distance cumulative, all speeds en vario...
                    const float fMperSToKts = 1.943844f;
                    // Filter strengths from the configuration, passed to Tools.EulerIntegrateF for
                    // ground speed and vario smoothing.
                    int Eval_speedfiltering = (int)Form1.wpConfig.Stats.GroundSpeedFilter;
                    int Eval_variofiltering = (int)Form1.wpConfig.Stats.VarioFilter;

                    // The speed filter is seeded with the first fix's parsed SpeedTAS, and the
                    // vario filter with zero.
                    float speed_kts = _log[0].SpeedTAS; // speed filtering starts with first speed calculated in IGCD's
                    float vario_mps = 0.0f;
                    for (int ix = 1; ix < _log.Length; ix++)
                    {
                        GPSFIX gpsPrevious = _log[ix - 1];
                        GPSFIX gpsThis = _log[ix];

                        float fDistThis = gpsThis.distance = (float)Tools.Distance(gpsPrevious.Pos, gpsThis.Pos);
                        // Also, calculate the true course between to fixes, and use it instead of basic IGC sentence in the B-record...
                        float bearing_rad = (float)Tools.TrueCourse(gpsPrevious.Pos, gpsThis.Pos);
                        gpsThis.distanceCumulative = gpsPrevious.distanceCumulative + fDistThis;

                        if (fWPFile == false)
                        {
                            if (fDistThis > 0)
                            {
                                // The bearing is converted to degrees and folded into 0–359. When
                                // two fixes share a position the bearing carries no information,
                                // so the previous course is kept.
                                gpsThis.Course = (short)(57.29577951308232 * bearing_rad);
                                if (gpsThis.Course < 0) gpsThis.Course = (short)(gpsThis.Course + 360);
                            }
                            else
                            {
                                gpsThis.Course = gpsPrevious.Course;
                            }
                        }
                        // A zero or negative gap would make the per-second rates divide by zero.
                        // Those fixes copy speed and vario from the previous fix instead.
                        int timeElapsed = Tools.DurationTT(gpsThis.TimeStamp, gpsPrevious.TimeStamp);
                        if (timeElapsed > 0)
                        {
                            if (fWPFile == false)
                            {
                                // Speed computing is rough, GSP noise is notable especially with high sampling (5 s.)
                                // So fix average speed between to points data to TAS, and apply noise filtering.
                                // Don't bother to forward "compute" past speeds, just go ahead...
                                // Keep in "running speed" the past speed computed (for the noise filtering function).
                                float fSpeedKtsThis = fDistThis * fMperSToKts / timeElapsed;
                                speed_kts = Tools.EulerIntegrateF(speed_kts, fSpeedKtsThis - speed_kts, timeElapsed, Eval_speedfiltering); // filter out noise
                                gpsThis.SpeedTAS = gpsThis.SpeedKts = speed_kts;
                            }

                            int iAltitudeDiff = gpsThis.GPSAltitude - gpsPrevious.GPSAltitude;
                            gpsThis.Vario = ((float)iAltitudeDiff) / (float)timeElapsed;

                            // Above 15 kts the raw altitude change is shrunk by 1 + Δspeed²/10.
                            // Example: a speed change of 5 kts gives 3.5, so a 14 m gain over 2 s
                            // becomes 4 m, giving 2 m/s instead of 7 m/s.
                            if (gpsThis.SpeedKts > 15)
                            {
                                float speedDelta = gpsThis.SpeedKts - gpsPrevious.SpeedKts;
                                float deltaSquared = speedDelta * speedDelta;
                                float varioCompensation = 1 + deltaSquared / 10f;
                                iAltitudeDiff = (int)(iAltitudeDiff / varioCompensation);
                                gpsThis.Vario = ((float)iAltitudeDiff) / (float)timeElapsed;
                            }
                            vario_mps = Tools.EulerIntegrateF(vario_mps, gpsThis.Vario - vario_mps, timeElapsed, Eval_variofiltering);
                            gpsThis.Vario = vario_mps;
                        }
                        else // TAS[ix] = TAS[ix - 1]
                        {
                            gpsThis.SpeedTAS = gpsThis.SpeedKts = gpsPrevious.SpeedKts;
                            gpsThis.Vario = gpsPrevious.Vario;
                        }

                        // The previous fix is read back from _log, so it carries the course, speed
                        // and roll already stored for it in the prior iteration.
                        PitchAndRoll(ref gpsThis, _log[ix - 1]);

                        // Find log's max speed
                        if (gpsThis.SpeedKts > maxSpeed)
                            maxSpeed = gpsThis.SpeedKts;

                        // Find log's max vario
                        if (gpsThis.Vario > maxVario)
                            maxVario = gpsThis.Vario;

                        gpsThis.timeElapsed = timeElapsed;

                        // Later iterations read _log[ix-1] as their previous fix, so the filtered
                        // values must be stored here before moving on.
                        _log[ix] = gpsThis; // put it back...
                    }
                }
                else
                {
                    // ZentaNix, PRO or not, provide most parameters needed. But calculating I-Record extensions
                    for (int ix = 1; ix < _log.Length; ix++)
                    {
                        GPSFIX gpsPrevious = _log[ix - 1];
                        GPSFIX gpsThis = _log[ix];

                        _log[ix].timeElapsed = Tools.DurationTT(gpsThis.TimeStamp, gpsPrevious.TimeStamp);
                        _log[ix].distance = (float)Tools.Distance(gpsPrevious.Pos, gpsThis.Pos);
                        _log[ix].distanceCumulative = gpsPrevious.distanceCumulative + _log[ix].distance;
                        PitchAndRoll(ref _log[ix], _log[ix - 1]);
                        if (gpsThis.SpeedKts > maxSpeed)
                            maxSpeed = gpsThis.SpeedKts;
                        if (gpsThis.Vario > maxVario)
                            maxVario = gpsThis.Vario;
                    }
                }

                // The cap makes VARIO colouring reach full green at 3.5 m/s, so stronger climbs
                // all show the same shade.
                if (maxVario > 3.5f)
                    maxVario = 3.5f;
                return true; // file read with success
            }

            throw (new System.Exception("File has no valid fixes."));
        }

        // ===================================================
        private void PitchAndRoll(ref GPSFIX FixThis, GPSFIX FixPrevious)
        {
            // Raw timestamp difference, clamped below to 1 so the divisions cannot hit zero.
            int deltaT = FixThis.TimeStamp - FixPrevious.TimeStamp;
            int course = FixThis.Course - FixPrevious.Course;
            // Folds the course change into the range -180 to 180. Example: from 350 to 10 gives
            // -340, and adding 360 gives 20.
            if (course > 180)
                course -= 360;
            else if (course < -180)
                course = 360 + course;

            if (deltaT < 1)
                deltaT = 1;
            if (FixThis.SpeedTAS > 10) // m/s of TAS
            {
                // Example: a 20-degree course change in 1 s gives 0.8. After negation that is
                // -0.8, which the clamp limits to -π/4, about -0.785.
                FixThis.roll = course / (deltaT * 25f);	// A turn shears a degree in anticipation along the second, so roll is proportional to the shear
                FixThis.roll = -FixThis.roll;
                if (FixThis.roll > Math.PI / 4f)
                    FixThis.roll = (float)(Math.PI / 4f);
                else if (FixThis.roll < -Math.PI / 4f)
                    FixThis.roll = (float)(-Math.PI / 4f);

            }
            else
                FixThis.roll = 0;
            // And filter the roll...
            float filteredRoll = Tools.EulerIntegrateF(FixPrevious.roll, FixThis.roll - FixPrevious.roll, deltaT, 12);
            FixThis.roll = filteredRoll;
            float dv = FixThis.SpeedKts - FixPrevious.SpeedKts;
            // Pitch is the speed change per second scaled by 1/10. Losing speed gives a negative
            // value.
            FixThis.pitch = dv / (deltaT * 10f);
        }

        // ===================================================
        public void ComputeLogColor()
        {
            // Rewrites only the Color field of every vertex. It needs _logxyz from ToXYZ, with one
            // vertex per entry of _log.
            float fValue;
            switch (logColoring)
            {
                case LogColoring.ONE_COLOR:
                    {
                        for (int ix = 0; ix < _logxyz.Length; ix++)
                            _logxyz[ix].Color = colorLog;
                        break;
                    }
                case LogColoring.VARIO:
                    {
                        // Climb is green and sink is red, each scaled by |vario|/maxVario and
                        // capped at full intensity.
                        for (int ix = 0; ix < _logxyz.Length; ix++)
                        {
                            fValue = _log[ix].Vario;
                            if (fValue > 0)
                            {
                                fValue /= maxVario;
                                if (fValue > 1f)
                                    fValue = 1f;
                                byte c = (byte)(255.0f * fValue);
                                _logxyz[ix].Color = Color.FromArgb(0, c, 0).ToArgb();
                            }
                            else
                            {
                                fValue /= -maxVario;
                                if (fValue > 1f)
                                    fValue = 1f;
                                byte c = (byte)(255.0f * fValue);
                                _logxyz[ix].Color = Color.FromArgb(c, 0, 0).ToArgb();
                            }
                        }
                        break;
                    }

                case LogColoring.ENL:
                    {
                        for (int ix = 0; ix < _logxyz.Length; ix++)
                        {
                            // ENL is scaled against 750 and capped, going from green at zero to
                            // red at 750 or more.
                            fValue = _log[ix].ENL / 750f; // According with IGC convention
                            if (fValue > 1f)
                                fValue = 1f;
                            byte c = (byte)(255.0f * fValue);
                            _logxyz[ix].Color = Color.FromArgb(c, 255 - c, 0).ToArgb();
                        }
                        break;
                    }

                case LogColoring.SPEED:
                    {
                        for (int ix = 0; ix < _logxyz.Length; ix++)
                        {
                            // This scale has no clamp. It depends on SpeedKts staying within 0 and
                            // maxSpeed so the byte cast stays in range.
                            fValue = _log[ix].SpeedKts / maxSpeed;
                            byte c = (byte)(255.0f * fValue);
                            _logxyz[ix].Color = Color.FromArgb(c, 255 - c, 0).ToArgb();
                        }
                        break;
                    }

                case LogColoring.ALTITUDE:
                    {
                        // The low end is raised by 300 before scaling, so every fix up to 300
                        // above the minimum is pure red. Example: min 500, max 2500, fix at 1800
                        // gives (1800-800)/2000 = 0.5, so c is 127.
                        float fDiff = maxAltitude - minAltitude;
                        int minAltitudeShifted = minAltitude + 300;
                        for (int ix = 0; ix < _logxyz.Length; ix++)
                        {
                            fValue = (_log[ix].GPSAltitude - minAltitudeShifted) / fDiff;
                            if (fValue > 1f) fValue = 1f;
                            if (fValue < 0f) fValue = 0f;
                            byte c = (byte)(255.0f * fValue);
                            _logxyz[ix].Color = Color.FromArgb(255 - c, c, 0).ToArgb();
                        }
                        break;
                    }

                case LogColoring.TIME:
                    {
                        // With i0 at 0 every fix takes the alternating branch. The colour flips
                        // between blue and red each time more than 900 s have accumulated.
                        int i0 = 0;
                        bool fState = true;
                        int t = 0;
                        int cBlue = Color.Blue.ToArgb();
                        int cRed = Color.Red.ToArgb();
                        for (int ix = 0; ix < _logxyz.Length; ix++)
                        {
                            if (ix < i0)
                                _logxyz[ix].Color = Color.Gray.ToArgb();
                            else
                            {
                                t += _log[ix].timeElapsed;
                                if (t > 15 * 60)
                                {
                                    fState = !fState; t = 0;
                                }
                                _logxyz[ix].Color = fState ? cBlue : cRed;
                            }
                        }
                        break;
                    }

                case LogColoring.SEGMENTS:
                    {
                        int cStraight = Color.Gray.ToArgb();
                        int cLeft = Color.Blue.ToArgb();
                        int cRight = Color.Green.ToArgb();
                        int cTry = Color.Red.ToArgb();
                        int cSometimes = Color.Yellow.ToArgb();
                        // cColor carries over between fixes. A fix with no segment, or a direction
                        // not listed, keeps the previous fix's colour. Without stats the vertex
                        // colours are left unchanged.
                        int cColor = Color.Black.ToArgb();

                        if (descriptor.stats != null)
                        {
                            for (int ix = 0; ix < _logxyz.Length; ix++)
                            {
                                Statistics.GridSegment segment = descriptor.stats.SegmentFromFixIndex(ix);
                                if (segment != null)
                                {
                                    switch (segment.dir)
                                    {
                                        case DIR_STATS.Left: { cColor = cLeft; break; }
                                        case DIR_STATS.Right: { cColor = cRight; break; }
                                        case DIR_STATS.Straight: { cColor = cStraight; break; }
                                        case DIR_STATS.Mixed: { cColor = cSometimes; break; }
                                        case DIR_STATS.Try: { cColor = cTry; break; }
                                    }
                                }
                                _logxyz[ix].Color = cColor;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Rebuilds the vertex buffer from _log and recolours it. ReadLog calls it after the fixes
        /// are parsed and before rendering.
        /// </summary>
        public void ToXYZ()
        {
            // Update local buffer "_logxyz"...
            _logxyz = new Microsoft.DirectX.Direct3D.CustomVertex.PositionColored[_log.Length];

            Vector3 vector;
            for (int ix = 0; ix < _log.Length; ix++)
            {
                GPSFIX Fix = _log[ix];
                // The radius adds 5 plus the altitude times the global vertical exaggeration, so
                // the track floats above the surface and changing the exaggeration requires
                // calling ToXYZ again.
                vector = MathEngine.SphericalToCartesian(Fix.Pos.dLat, Fix.Pos.dLon, worldWindow.CurrentWorld.EquatorialRadius + 5.0d + World.Settings.VerticalExaggeration * Fix.GPSAltitude);
                _logxyz[ix].X = vector.X;
                _logxyz[ix].Y = vector.Y;
                _logxyz[ix].Z = vector.Z;
            }
            ComputeLogColor();
        }

        // ===========================================================
        // ============================================
        // Fonction qui ouvre un fichier .igc
        // renvoie vrai si le fichier est reconnu faux sinon
        public bool ReadLog(string FileName)
        {
            this.FileName = FileName;
            // The using block disposes the reader on every path, including the exception
            // ReadLogIGC throws for a file with no valid fixes, which propagates to the caller.
            using (StreamReader sr = new StreamReader(FileName))
            {
                // Default fix rate is 1 fix/s
                FixRate = 1;
                // Header and fixes share one reader: ReadLogHDR stops before the first B record,
                // which ReadLogIGC then reads as the first fix.
                if (ReadLogHDR(sr))
                {
                    // The header flags choose how fixes are parsed. The ZentaNix flag is passed as
                    // fWPFile and the PRO flag as WPPROFile.
                    if (ReadLogIGC(sr, _hdr._fZentaNixFile, _hdr._fZentaNixPRO))
                    {
                        if (_log.Length > 3)
                        {
                            // Taken from fixes 1 and 2 rather than 0 and 1, and only when there
                            // are more than three fixes. Otherwise it stays 1.
                            FixRate = (short)(_log[2].TimeStamp - _log[1].TimeStamp);
                        }
                        ToXYZ();
                        // Must follow ReadLogIGC, which builds lEngineSegment, which this reads.
                        // The indexes it sets are used later by CreateSimplifiedLog.
                        ComputeLeftRightWind(_hdr._fZentaNixPRO);
                        Inter.OnNewLog();
                        // A log in which the glider never moves gets no glider and is refused.
                        return Inter.glider != null;
                    }
                    return false;
                }
                return false;
            }
        }           // ReadLog

        public override void Initialize(DrawArgs drawArgs)
        {
            _drawArgs = drawArgs;
            
        }

        public override void Dispose()
        {
            
        }

        public override bool PerformSelectionAction(DrawArgs drawArgs)
        {
            return false;
        }

        public override void Update(DrawArgs drawArgs)
        {
            // isInitialized is not set here, so this calls Initialize on every Update until the
            // base class marks the object initialized.
            if (!isInitialized) Initialize(drawArgs);
        }

        /// <summary>
        /// Pause and Play also switch the camera's glider-following flag before passing the call to
        /// the interpolator.
        /// </summary>
        public void Pause()
        {
            worldWindow.DrawArgs.WorldCamera.CameraOnGlider = false;
            Inter.Pause();
        }

        public void PlaybackStop()
        {
            Inter.PlaybackStop();
        }

        public void PlaybackBack()
        {
            Inter.PlaybackBack();
        }

        public void PlaybackForward()
        {
            Inter.PlaybackForward();
        }

        public void Play()
        {
            worldWindow.DrawArgs.WorldCamera.CameraOnGlider = true;
            Inter.Play();
        }

        public override void Render(DrawArgs drawArgs)
        {
            // Inter.glider is used without a null check, which relies on ReadLog having accepted
            // the log only when a glider was created.
            if (_logxyz.Length == 0)
            {
                return;
            }

            // Render the glider
            Inter.glider.Render(drawArgs);
            Inter.Update(drawArgs); // Times the animation

            drawArgs.device.RenderState.PointSize = 3;
            drawArgs.device.VertexFormat = CustomVertex.PositionColored.Format;
            // The texture colour operation is saved and restored around the draw, so the line
            // takes its colour from the vertices without changing state for later renderers.
            TextureOperation texOldColorOperation = drawArgs.device.TextureState[0].ColorOperation;
            drawArgs.device.TextureState[0].ColorOperation = TextureOperation.SelectArg1;
            if (fSelection)
            {
                if (_logxyzSelection.Length > 1)
                    drawArgs.device.DrawUserPrimitives(PrimitiveType.LineStrip, _logxyzSelection.Length - 1, _logxyzSelection);
            }
            else
            {
                // A line strip of n vertices has n-1 segments, the primitive count
                // DrawUserPrimitives expects.
                drawArgs.device.DrawUserPrimitives(PrimitiveType.LineStrip, _logxyz.Length - 1, _logxyz);
            }
            drawArgs.device.TextureState[0].ColorOperation = texOldColorOperation;
        }

        //--------------------------------------------------
        // Restricts the drawn line to a range of fixes
        internal void SetSelection(int ixStart, int ixEnd)
        {
            this.ixStart = ixStart;
            this.ixEnd = ixEnd;
            // A negative start clears the selection. Otherwise ixEnd-ixStart vertices are copied
            // starting at ixStart, and the range must lie inside _logxyz or Array.Copy throws.
            if (ixStart >= 0)
            {
                int stCount = ixEnd - ixStart;
                _logxyzSelection = new Microsoft.DirectX.Direct3D.CustomVertex.PositionColored[stCount];
                Array.Copy(_logxyz, ixStart, _logxyzSelection, 0, stCount);
                fSelection = true;
            }
            else
            {
                _logxyzSelection = null;
                fSelection = false;
            }
        }

        internal void ShowFirstFix()
        {
            Inter.NewPair(0);
        }

        /// <summary>
        /// Each interior fix gets a dp rank from the recursive split. Then altitude-extreme fixes
        /// are forced to 9999 so that every dp threshold in CreateSimplifiedLog keeps them.
        /// </summary>
        internal void DoPoints()
        {
            int nStart = 0;
            int nEnd = Length - 1;
            ReallyDoPoints(nStart, nEnd);
            StartAltitude = new int[Length];
            StartAltitude[0] = _log[0].GPSAltitude;
            // Running minimum from the start. Example: altitudes 500, 400, 600, 450 give 500, 400,
            // 400, 400, and fix 1 is forced to 9999 as a new low.
            for (int f = 1; f < Length; f++)
            {
                int prevAlt = StartAltitude[f - 1];
                int currAlt = _log[f].GPSAltitude;
                if (currAlt < prevAlt)
                {
                    StartAltitude[f] = currAlt;
                    _log[f].dp = 9999;
                }
                else
                {
                    StartAltitude[f] = prevAlt;
                }
            }
            FinishAltitude = new int[Length];
            FinishAltitude[Length - 1] = _log[Length - 1].GPSAltitude;
            // Running maximum from the end. For the same altitudes the values are 600, 600, 600,
            // 450, and fix 2 is forced to 9999 as a new high.
            for (int f = Length - 2; f >= 0; f--)
            {
                int prevAlt = FinishAltitude[f + 1];
                int currAlt = _log[f].GPSAltitude;
                if (currAlt > prevAlt)
                {
                    FinishAltitude[f] = currAlt;
                    _log[f].dp = 9999;
                }
                else
                {
                    FinishAltitude[f] = prevAlt;
                }
            }
        }

        /// <summary>
        /// Splits like the Douglas–Peucker algorithm but without a tolerance, so every interior fix
        /// is visited and gets a dp value. Ranges with no interior fix end the recursion.
        /// </summary>
        private void ReallyDoPoints(int iStart, int iEnd)
        {
            if (iEnd - iStart < 2)
                return;

            int f = FindMostDistant(iStart, iEnd);
            ReallyDoPoints(iStart, f);
            ReallyDoPoints(f, iEnd);
        }

        /// <summary>
        ///  Find most distant from line spanned by indexes iStart and iEnd
        /// </summary>
        /// <param name="indexStart"></param>
        /// <param name="indexEnd"></param>
        /// <returns></returns>
        private int FindMostDistant(int indexStart, int indexEnd)
        {
            // If every interior distance is 0, the first interior fix is returned with dp 0. That
            // still shrinks the range, so the recursion ends.
            int indexFarthest = indexStart + 1;
            uint distanceFarthest;
            uint distanceMax = 0;

            COORDINATE fixStart = this[indexStart].Pos;
            COORDINATE fixEnd = this[indexEnd].Pos;

            for (int i = indexStart + 1; i < indexEnd; ++i)
            {
                distanceFarthest = Tools.CdistLine(this[i].Pos, fixStart, fixEnd);
                // Strict comparison, so on a tie the earlier fix is kept.
                if (distanceFarthest > distanceMax)
                {
                    distanceMax = distanceFarthest;
                    indexFarthest = i;
                }
            }
            // The first and last fixes of the log are never chosen here, so their dp keeps
            // whatever value it had before.
            _log[indexFarthest].dp = distanceMax;
            return indexFarthest;
        }

        /// <summary>
        /// Requires DoPoints for the dp ranks and ComputeLeftRightWind for the release and stop
        /// indexes. Longer logs use a higher threshold to keep the result small.
        /// </summary>
        internal void CreateSimplifiedLog()
        {
            uint dpTarget = 20; // Default value if too few records
            List<GPSFIX> listLogDP = new List<GPSFIX>(3000);
            // The release fix is always the first entry, whatever its dp. The loop's strict upper
            // bound excludes the soaring-stop fix itself.
            listLogDP.Add(_log[ixReleaseFromTow]);
            int nPoints = _log.Length;
            // Check that this value not yield a too small log. If length less than 2500 I
            // assume a final log of less than 1000 points

            if (nPoints > 5000)
                dpTarget = 100;
            else if (nPoints > 2500)
                dpTarget = 60;
            for (int f = ixReleaseFromTow + 1; f < ixSoaringStop; f++)
            {
                if (_log[f].dp > dpTarget)
                {
                    listLogDP.Add(_log[f]);
                }
            }
            _logDP = listLogDP.ToArray();  // Optimized log to do all the operations

            // Then compute altitude margins 
            int nNt = _logDP.Length;
            StartAltitude = new int[nNt];
            StartAltitude[0] = _logDP[0].GPSAltitude;
            for (int i = 1; i < nNt; i++)
            {
                int prevAlt = StartAltitude[i - 1];

                int currAlt = _logDP[i].GPSAltitude;
                if (currAlt < prevAlt)
                {
                    StartAltitude[i] = currAlt;
                }
                else
                {
                    StartAltitude[i] = prevAlt;
                }
            }
            FinishAltitude = new int[nNt];
            FinishAltitude[nNt - 1] = _logDP[nNt - 1].GPSAltitude;
            for (int i = nNt - 2; i >= 0; i--)
            {
                int prevAlt = FinishAltitude[i + 1];
                int currAlt = _logDP[i].GPSAltitude;
                if (currAlt > prevAlt)
                {
                    FinishAltitude[i] = currAlt;
                }
                else
                {
                    FinishAltitude[i] = prevAlt;
                }
            }
        }

        //***************************************************************************************************************
        // An struct to hold indexes of beginning and ending of engine use
        private struct EngineSegment
        {
            public int ixStart;
            public int ixEnd;
        }
    }


    class CWorld
    {
        public CWorld()
        {            
        }             
    }
    public class FAITriangle
    {
        public double length;
        public int p1;
        public int p2;
        public int p3;
        public int idx1;
        public int idx2;

        public FAITriangle()
        {

        }
    }

    // An strcut to hold a leg length from an index, and the length itself
    public struct LegStartIdx
    {
        /// <summary>
        /// Pairs a leg length with the index it starts from.
        /// </summary>
        public double length;
        public int idx;
        public LegStartIdx(double lenght, int idx)
        {
            this.length = lenght;
            this.idx = idx;
        }
    }

    /// <summary>
    /// Base class for task optimizers. A subclass runs Optimize to fill optimizedTask and weight
    /// from the Log passed to the constructor, after PrepareForOLCOptimization has built _logDP and
    /// lengthMatrix.
    /// </summary>
    public abstract class Optimizer
    {
        protected OptimizataionStatus status;
        protected Log log;
        public CTask optimizedTask;
        protected float[] weight;

        public Optimizer(Log flight)
        {
            log = flight;
        }

        public OptimizataionStatus Status
        {
            get
            {
                return status;
            }
        }
        public CTask OptimizedTask
        {
            get
            {
                return optimizedTask;
            }
        }
        /// <summary>
        /// Sums leg length in km times the leg weight. Example: legs of 100 km and 50 km with
        /// weights 1.0 and 0.8 give 140 points.
        /// </summary>
        public float TaskPoints
        {
            get
            {
                float iTask = 0;
                for (int i = 0; i < optimizedTask.waypoints.Count; i++)
                {
                    CTaskWpt wpt = optimizedTask.waypoints[i];
                    float length = (float)wpt.legDistance;
                    float points;
                    if (optimizedTask.taskType != CTask.TaskTypes.TriangleStartOnLeg)
                    {
                        // legDistance is in metres; points are per km.
                        points = length * GetLegWeight(i) / 1000f;
                    }
                    else
                    {
                        // For TriangleStartOnLeg only waypoints 2 to Count-3 score, using weights
                        // 0 upward. Example: seven waypoints score i = 2, 3 and 4. Since i == 2
                        // implies Count > 4, waypoints[4] exists, and the distance from waypoint 2
                        // to waypoint 4 replaces that leg's stored length.
                        if (i > 1 && i < optimizedTask.waypoints.Count - 2)
                        {
                            // Delete start leg for triangle aver area task
                            if (i == 2)
                            {
                                // Recalculate last leg (b)
                                length = Tools.Distance(wpt.Position, optimizedTask.waypoints[4].Position);
                            }
                            points = length * GetLegWeight(i - 2) / 1000f;
                        }
                        else
                        {
                            points = 0;
                        }
                    }
                    iTask += points;
                }
                return iTask;
            }
        }

        public float GetLegWeight(int leg)
        {
            // Legs past the end of the weight array count with weight 1.
            if (leg >= weight.Length)
            {
                return 1;
            }
            return weight[leg];
        }

        public abstract void InsertTaskIntoDeclaration();

        public abstract void Optimize(System.ComponentModel.BackgroundWorker backgroundWorker);

        public override string ToString()
        {
            return base.ToString();
        }
    }

}
