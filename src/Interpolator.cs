/*
 * Plays back a loaded flight log by moving a 3D glider model, and optionally the camera, between
 * consecutive GPS fixes in real time. OnNewLog finds the first usable fix, creates the model and
 * places the camera there. Play, Pause and PlaybackStop switch the shared play state. Update runs
 * each frame and works out how far through the current fix pair the clock is; once a pair is used
 * up it calls NewPair, which moves ixLog forward by the elapsed time, precomputes the pair's
 * differences and refreshes the log's grid row.
 */
using System;
using Microsoft.DirectX;
using System.Windows.Forms;

using static ALRITRA.LogManager;

namespace ALRITRA
{
    #region Interpolator

    public class Interpolator
    {
        /// <summary>
        /// Static, so the counter is shared by every Interpolator: the first log without a contest
        /// number is shown as "1", the next as "2", and so on.
        /// </summary>
        private static int GlobalContestNumber = 1;  // assign unqiue contestnumbers if there was no GCID record in GPS unit

        private PlayState _PlayState;

		private WorldWind.WorldWindow worldWindow;
        private Log log;
        public GPSFIX fixStart;
        public GPSFIX fixEnd;
        public GPSFIX fixDifference;
        /// <summary>
        /// Every tick value here is Environment.TickCount masked with int.MaxValue, which clears
        /// the sign bit so that values stay non-negative after the counter wraps.
        /// </summary>
        int timeStart;			// (aniamtor) time at which we started animating the two log points we are currently interpolating
        int timeNextPair;	// absolute time at which we start interpolation of next pair of points 
        int durationThisPair;     // real time that current pair of points should take to animate 
        int ticksLastPair;    // (animator) tick count 
        /// <summary>
        /// Index in log._log, and in log._logxyz, of the current start fix.
        /// </summary>
        int ixLog;
        private GPSFIX fixInterpolated;
		public COORDINATE posLastDisplayed;

		WorldWind.DrawArgs _drawArgs;
		private Vector3 vProjectedPosition;
        LogManager.LOGDESCRIPTOR descriptor;

        public MeshObject glider;

        string sModel;
		public bool IHaveCamera = true;

        /// <summary>
        /// Only stores its inputs; the glider model is not created until OnNewLog runs.
        /// </summary>
        public Interpolator(Log log, WorldWind.WorldWindow worldWindow, LOGDESCRIPTOR Descriptor, string sModel)
        {
			this.worldWindow = worldWindow;
            this.descriptor = Descriptor;

            this.log = log;
            this.ixLog = 0;

            fixDifference = new GPSFIX();
            fixInterpolated = new GPSFIX();

            this._PlayState = PlayState.Unstarted;
        	timeStart = 0;
            this.sModel = sModel;
            vProjectedPosition = new Vector3();
        }

        /// <summary>
        /// Picks the first fix faster than 10 TAS as the starting point, fills the file name and
        /// contest number cells, then builds the glider there.
        /// </summary>
        internal void OnNewLog()
        {
            if (log._log.Length < 1)
                return;
            ixLog = 0;
			while (ixLog < log._log.Length)
			{
				if (log._log[ixLog].SpeedTAS > 10)
					break;
				ixLog++;
			}
			// Requires at least one fix after the found one so a start/end pair can be formed; a
			// log with no fix above 10 TAS stops here, no glider is created and ReadLog refuses it.
			if (ixLog >= log._log.Length - 1)	// we didnt find valid fix pair
				return;
			// display in table
            this.descriptor.logRow.Cells[0].Value = this.descriptor.fileName;
			this.descriptor.logRow.Cells[1].Value = log._hdr.GliderContestNr == null ? (GlobalContestNumber++).ToString() : log._hdr.GliderContestNr;
			
			this.posLastDisplayed = log._log[ixLog].Pos;
			this.glider = new MeshObject("Plane", sModel, this.worldWindow.CurrentWorld, this.worldWindow.DrawArgs, Form1.wpConfig.Glider.Scale);
			this.glider.SetOffset(180.0f, 0, 180.0f);
			this.glider.SetPosition((float)posLastDisplayed.dLat, (float)posLastDisplayed.dLon, log._log[ixLog].GPSAltitude, 0, 0, 0, false);

			// Places the camera 15000 above the fix's GPS altitude.
			this.worldWindow.DrawArgs.WorldCamera.SetPosition((float)posLastDisplayed.dLat, (float)posLastDisplayed.dLon, 0, log._log[ixLog].GPSAltitude + 15000, 35, 0);
			return;
		}

        /// <summary>
        /// Sets up the fix pair that is current after milisecondsAdvance real milliseconds and
        /// returns the tick at which that pair notionally began. Update stores the returned tick in
        /// ticksLastPair.
        /// </summary>
        public int NewPair(int milisecondsAdvance)
        {
			this.timeStart = Environment.TickCount & int.MaxValue;

			#region advanceins
			// set new pair (play)
            if (milisecondsAdvance <= 0)	
	        {
				// Going backwards moves by whole seconds of advance, truncated: -2500 moves back 2
				// fixes, and 0 keeps the index, as AdvanceFix relies on.
				this.ixLog += milisecondsAdvance / 1000;
	            if (ixLog < 0)
	                ixLog = 0;
	            this.fixStart = log._log[ixLog];
	            this.fixEnd = log._log[ixLog+1];
	        }
	        else
	        {                
                if (ixLog >= log._log.Length - 1)
                {
                    _PlayState = PlayState.Finished;
					return timeStart;
                }
				// avoid log index out of array bounds
                this.fixStart = log._log[ixLog];
                this.fixEnd = log._log[ixLog+1];
                
                int ix = 0;
                int relOffset = 0;
                // Walks forward, adding each following fix's real playback span, until the next
                // span would overshoot. With AnimationSpeed 10, 4 s fixes and an advance of 900:
                // spans of 400 reach 800, and the third would make 1200, so ixLog moves 2 fixes.
                for (; relOffset < milisecondsAdvance; )
                {
                    if (ixLog + ix + 1 >= log._log.Length - 1)
                    {
                        _PlayState = PlayState.Finished;
						return timeStart;
                    }
                	GPSFIX fix = log._log[ixLog + ix + 1];
					if (relOffset + fix.timeElapsed * 1000 / Log.AnimationSpeed > milisecondsAdvance)
                    {
		                this.ixLog += ix;
                        fixStart = log._log[ixLog];
                        fixEnd = log._log[ixLog + 1];
						break;
                    }
                    ix++;
                    
                    relOffset += fix.timeElapsed * 1000 / Log.AnimationSpeed;
                }
                // rewind the start time so we skip the correct portion of the starting interval
                int skipSpan = milisecondsAdvance - relOffset;
				this.timeStart -= skipSpan;            
			}
			#endregion
            // pregenerated per pair. some are redundant recalc
            fixDifference.TimeStamp = 1000 * fixEnd.timeElapsed;
            fixDifference.GPSAltitude = (short)(fixEnd.GPSAltitude - fixStart.GPSAltitude);
            fixDifference.Pos.Lat = fixEnd.Pos.Lat - fixStart.Pos.Lat;
            fixDifference.Pos.Lon = fixEnd.Pos.Lon - fixStart.Pos.Lon;
            fixDifference.pitch = fixEnd.pitch - fixStart.pitch;
            fixDifference.roll = fixEnd.roll - fixStart.roll;
            // The course difference comes from Tools.Wrap rather than plain subtraction, and
            // Update adds a fraction of it to the start course.
            fixDifference.Course = (short)Tools.Wrap(fixStart.Course, fixEnd.Course);

            this.timeNextPair = timeStart + fixDifference.TimeStamp / Log.AnimationSpeed;
            this.durationThisPair = (1000 * fixEnd.timeElapsed / Log.AnimationSpeed);

            this.vProjectedPosition.X = log._logxyz[ixLog].X;
            this.vProjectedPosition.Y = log._logxyz[ixLog].Y;
            this.vProjectedPosition.Z = log._logxyz[ixLog].Z;
            
            // update the gridview of the main window (the satelite data .net object gridview only updates once per sec)
            DataGridViewCellCollection cells = this.descriptor.logRow.Cells;
            // The fix time is shifted by the descriptor's time zone and passed through
            // Tools.TsNormalize before it is formatted.
            int adjTimestamp = this.fixStart.TimeStamp + this.descriptor.TimeZone;
            adjTimestamp = Tools.TsNormalize(adjTimestamp);
            cells[2].Value = Tools.TimestampToTimeString(adjTimestamp);
            cells[3].Value = Tools.GetAltitudeStringFromMeters(fixStart.GPSAltitude);
            cells[4].Value = Tools.GetVarioStringFromMeters(fixStart.Vario);
            // Dividing by 1.943844 converts knots to metres per second.
            cells[5].Value = Tools.GetSpeedStringFromMS((float)(fixStart.SpeedKts / 1.943844));
            // Segment columns 6 to 12 are only touched when statistics exist. Columns 10 to 12
            // apply only to straight segments and are blanked otherwise.
            if (this.descriptor.stats != null)
            {
                Statistics.GridSegment seg = this.descriptor.stats.SegmentFromFixIndex(ixLog);
                if (seg != null)
                {
                    cells[6].Value = seg.dir.ToString();
                    cells[9].Value = Tools.GetVarioStringFromMeters(seg.avgVario);
                    cells[7].Value = Tools.TimestampToTimeString(seg.duration);
                    cells[8].Value = Tools.GetAltitudeStringFromMeters(seg.altDelta);
                    if (seg.dir == DIR_STATS.Straight)
                    {
                        cells[10].Value = Tools.GetSpeedStringFromMS((float)seg.avgGroundSpeed);
                        cells[11].Value = Tools.GetDistanceStringFromMeters(seg.distance);
                        cells[12].Value = seg.LD;
                    }
                    else // clear straight data
                        cells[10].Value = cells[11].Value = cells[12].Value = null;
                }
                else // clear segment data
                    cells[12].Value = cells[11].Value = cells[6].Value = cells[10].Value = cells[9].Value = cells[7].Value = cells[8].Value = null;
            }
			return timeStart;
        }

		/// <summary>
		/// Called once per frame. Only the Playing and Paused states move the model; any other
		/// state returns at once.
		/// </summary>
		internal void Update(WorldWind.DrawArgs drawArgs)
		{
			this._drawArgs = drawArgs;

			int currentTick = Environment.TickCount & int.MaxValue;
			// interpolate fix
			float fPercentOfFullPair;
			if (this._PlayState == PlayState.Playing)
			{
				// if the time to animate this pair is done then switch to next pair
				float durationLastPair = currentTick - this.ticksLastPair;
				// durationThisPair is an int, but durationLastPair is a float, so the division is
				// in floating point. While durationThisPair is still zero on the first frame after
				// Play, any elapsed time gives a result above 1, and NewPair sets up the first
				// pair.
				fPercentOfFullPair = durationLastPair / this.durationThisPair;

                if (fPercentOfFullPair > 1)
                {
                    // Passes the whole elapsed time so that NewPair can skip several short pairs
                    // at once, then recomputes the fraction against the new pair's start.
                    ticksLastPair = NewPair(currentTick - ticksLastPair);
                    fPercentOfFullPair = (float)(currentTick - ticksLastPair) / durationThisPair;
                }
			}
			else
			{
				if (this._PlayState != PlayState.Paused)
					return;
				// When paused, the model is held exactly at the start fix of the current pair.
				fPercentOfFullPair = 0;
			}

            // Lat, lon and altitude deltas are scaled and then truncated to integers before they
            // are added, so positions move in whole stored units.
            fixInterpolated.Pos.Lat = fixStart.Pos.Lat + (int)(fixDifference.Pos.Lat * fPercentOfFullPair);
            fixInterpolated.Pos.Lon = fixStart.Pos.Lon + (int)(fixDifference.Pos.Lon * fPercentOfFullPair);
            fixInterpolated.GPSAltitude = (short)(fixStart.GPSAltitude + (short)(fixDifference.GPSAltitude * fPercentOfFullPair));
            fixInterpolated.pitch = fixStart.pitch + fixDifference.pitch * fPercentOfFullPair;
            fixInterpolated.roll = fixStart.roll + fixDifference.roll * fPercentOfFullPair;
            fixInterpolated.Course = (short)(fixStart.Course + fixDifference.Course * fPercentOfFullPair);

            glider.SetWind(fixStart.WindFrom, fixStart.WindSpeedKmh);
            // Multiplying by 0.0174532925199433 (pi/180) converts the course from degrees to
            // radians.
            glider.SetPosition((float)fixInterpolated.Pos.dLat, (float)fixInterpolated.Pos.dLon, fixInterpolated.GPSAltitude, (float)(fixInterpolated.Course * 0.0174532925199433), fixInterpolated.pitch, fixInterpolated.roll, this.IHaveCamera);
			if (this.IHaveCamera)
				drawArgs.WorldCamera.SetPosition((float)fixInterpolated.Pos.dLat, (float)fixInterpolated.Pos.dLon, 0, fixInterpolated.GPSAltitude, double.NaN, 0);
		}

		/// <summary>
		/// Jumps iAdvance fixes, clamped to the log's range, and redraws at once. It does nothing
		/// until Update has stored draw arguments.
		/// </summary>
		private void AdvanceFix(int iAdvance)
		{
			if (this._drawArgs == null)
				return;

			// Advancing onto or past the last fix pins the index to it and marks playback finished.
			if (this.ixLog + iAdvance >= this.log._log.Length - 1)
			{
				this.ixLog = this.log._log.Length-1;
				this._PlayState = PlayState.Finished; // max
				return;
			}
			else if (this.ixLog+iAdvance < 0)
				this.ixLog = 0;
			else
				this.ixLog += iAdvance;

			// The index has moved already: zero keeps it while the pair is set up there.
			NewPair(0);
			Update(this._drawArgs);
		}

		/// <summary>
		/// Logs with fewer than 4 fixes are ignored without any message.
		/// </summary>
		public void Play()
		{
			if (log._log.Length < 4)
				return;
		    if (this.glider == null || log._log.Length == 0)
		    {
				Program.mf.Status("No glider selected.");
		        return;
		    }
            // After a finished playback, or after a stop that reset the index, playback starts
            // again from the first fix faster than 5 kts, and the view is moved there.
            if (this._PlayState == PlayState.Finished)
                this.ixLog = 0;
            if (this.ixLog == 0)
            {
				this.ixLog = 0;
				// start at first point thats more than 5 kts
				while (this.ixLog < log._log.Length)
				{
					if (log._log[ixLog].SpeedKts > 5)
						break;
					ixLog++;
				}
                // The view altitude is the fix altitude scaled by the vertical exaggeration, plus
                // 10000.
                this.worldWindow.GotoLatLonAltitude(this.log._log[ixLog].Pos.dLat, this.log._log[ixLog].Pos.dLon, WorldWind.World.Settings.VerticalExaggeration * this.log._log[ixLog].Altitude + 10000);
            }
            // Resets the pair clock. The first Update then measures elapsed time from here.
            this.ticksLastPair = Environment.TickCount & int.MaxValue; 
			this.worldWindow.DrawArgs.WorldCamera.CameraOnGlider = true;
			this.IHaveCamera = true;
            this._PlayState = PlayState.Playing;
            
		}
		
		public void Pause()
		{
			// Only valid while Playing. Releases the camera, so that the next Update leaves it in
			// place.
			if (this._PlayState != PlayState.Playing)
				return;

            this._PlayState = PlayState.Paused;
			this.worldWindow.DrawArgs.WorldCamera.CameraOnGlider=false;
			this.IHaveCamera = false;
		}

		/// <summary>
		/// Allowed from any state. After the Stop state Update no longer moves anything, and the
		/// reset index makes the next Play choose a starting fix again.
		/// </summary>
		public void PlaybackStop()
		{
			this._PlayState = PlayState.Stop;
			this.worldWindow.DrawArgs.WorldCamera.CameraOnGlider=false;
			ixLog = 0;
		}

		public void PlaybackBack()
		{
			// The jump is counted in fixes: with a FixRate of 4 it is 75 fixes. A FixRate of zero
			// throws DivideByZeroException.
			int i30Secs = 300 / log.FixRate;
			AdvanceFix(-i30Secs);
		}

		public void PlaybackForward()
		{
			int i30Secs = 300 / log.FixRate;
			AdvanceFix(i30Secs);
		}
    }
    #endregion
}
