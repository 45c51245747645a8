/*
 * Finds the longest FAI-shaped triangle in the flight log and turns it into a five-point task.
 * Optimize runs the inherited OptimizeFAITriangle twice. The first run is a coarse grid over the
 * whole log, with a step from CalcStepSize, and keeps a ranked list of 25 candidates. The second
 * is a step-1 search in a window two steps wide around each candidate's turn points. The
 * top-ranked entry becomes Start, three turn points and Finish in optimizedTask, and its start and
 * finish times go to the OLC declaration and the OLC browser.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using System.ComponentModel;

namespace ALRITRA {
    /// <summary>
    /// Summary description for OLC2006FAI.
    /// </summary>
    public class OLC2006FAI : TriangleOptimizer
    {
        public OLC2006FAI(Log flight) : base(flight) {
            weight = new float[] { 1f, 1f, 1f};
            optimizedTask.optimization = CTask.OPTIMIZEDFOR.OLC_FAI;
        }

        public override void Optimize(BackgroundWorker backgroundWorker) {
            int loopA, step;

			int[] triangleStart = new int[3];
            int[] triangleStop = new int[3];
            ArrayList triangles = new ArrayList();
            FAITriangle[] trianglesOrdered = new FAITriangle[25];
            FAITriangle upperBounds = new FAITriangle();
            FAITriangle t;
            Vector3 position;
            CTaskWpt newpt;

			int minindex = 0;
			int maxindex = log._logDP.Length - 1;

            // The ranking starts with 25 fresh entries. OptimizeFAITriangle compares each
            // candidate against their lengths and keeps the list ordered longest first, so
            // triangles[0] holds the best triangle at the end.
            for (loopA = 0; loopA < 25; loopA++) {
                triangles.Add(new FAITriangle());
            }
            
            triangleStart[0] = minindex;
            triangleStart[1] = minindex;
            triangleStart[2] = minindex;
            triangleStop[0] = maxindex;
            triangleStop[1] = maxindex;
            triangleStop[2] = maxindex;

            // The coarse pass gives all three turn points the same full range of the log. firstRun
            // lets it move the lower bounds of the second and third points forward as it goes.
            step = CalcStepSize(minindex, maxindex);
            OptimizeFAITriangle(triangleStart, triangleStop, step, minindex, maxindex, triangles, true, backgroundWorker);

            // Refinement iterates over this array because the second OptimizeFAITriangle call
            // reorders the triangles list in place.
            triangles.CopyTo(trianglesOrdered);

            foreach(FAITriangle lt in trianglesOrdered) {
                // Each window runs from step before a coarse turn point to step after it, clamped
                // to the log. For example, step 4 and p1 at 10 give indices 6 to 14, searched at
                // step 1.
                triangleStart[0] = Math.Max(lt.p1 - step, minindex);
                triangleStart[1] = Math.Max(lt.p2 - step, minindex);
                triangleStart[2] = Math.Max(lt.p3 - step, minindex);

                triangleStop[0] = Math.Min(triangleStart[0] + 2 * step, maxindex);
                triangleStop[1] = Math.Min(triangleStart[1] + 2 * step, maxindex);
                triangleStop[2] = Math.Min(triangleStart[2] + 2 * step, maxindex);

				if (triangleStart[0] > 0 && triangleStart[1] > 0 && triangleStart[2] > 0 && triangleStop[0] < log._logDP.Length && triangleStop[1] < log._logDP.Length && triangleStop[2] < log._logDP.Length) {
                    OptimizeFAITriangle(triangleStart, triangleStop, 1, minindex, maxindex, triangles, false, backgroundWorker);
                }
            }

            // insert triangle to the CTask stuff
            t = (FAITriangle)triangles[0];

            // A zero length means no candidate passed the length, FAI and altitude checks, so no
            // waypoints are added.
            if (t.length > 0) {
                // quick design constraint check
                if ((t.p1 > t.p2) ||
                    (t.p1 > t.p3) ||
                    (upperBounds.p2 > t.p3 ))
                    return;

                // Waypoints are added in path order: task start idx1, turn points p1 to p3, then
                // task finish idx2. Each altitude is stored in feet using the metres-to-feet
                // factor 3.2808.
                GPSFIX g = log._logDP[t.idx1];
                double AltitudeAGL = Elevation.ElevationMToAltitude(g.GPSAltitude);
                position = WorldWind.MathEngine.SphericalToCartesian(g.Pos.dLat,g.Pos.dLon,AltitudeAGL);
                newpt = new CTaskWpt(null,"Start","Optimized",g.Pos,(int)(g.GPSAltitude * 3.2808),0,"FromOptimizer", position);
                optimizedTask.waypoints.Add(newpt);
				int startTimeStamp = g.TimeStamp;

				g = log._logDP[t.p1];
                AltitudeAGL = Elevation.ElevationMToAltitude(g.GPSAltitude);
                position = WorldWind.MathEngine.SphericalToCartesian(g.Pos.dLat,g.Pos.dLon,AltitudeAGL);
                newpt = new CTaskWpt(null,"TP1","Optimized",g.Pos,(int)(g.GPSAltitude * 3.2808),0,"FromOptimizer", position);
                optimizedTask.waypoints.Add(newpt);

                g = log._logDP[t.p2];
                AltitudeAGL = Elevation.ElevationMToAltitude(g.GPSAltitude);
                position = WorldWind.MathEngine.SphericalToCartesian(g.Pos.dLat,g.Pos.dLon,AltitudeAGL);
                newpt = new CTaskWpt(null,"TP2","Optimized",g.Pos,(int)(g.GPSAltitude * 3.2808),0,"FromOptimizer", position);
                optimizedTask.waypoints.Add(newpt);

                g = log._logDP[t.p3];
                AltitudeAGL = Elevation.ElevationMToAltitude(g.GPSAltitude);
                position = WorldWind.MathEngine.SphericalToCartesian(g.Pos.dLat,g.Pos.dLon,AltitudeAGL);
                newpt = new CTaskWpt(null,"TP3","Optimized",g.Pos,(int)(g.GPSAltitude * 3.2808),0,"FromOptimizer", position);
                optimizedTask.waypoints.Add(newpt);

                g = log._logDP[t.idx2];
                AltitudeAGL = Elevation.ElevationMToAltitude(g.GPSAltitude);
                position = WorldWind.MathEngine.SphericalToCartesian(g.Pos.dLat,g.Pos.dLon,AltitudeAGL);
                newpt = new CTaskWpt(null,"Finish","Optimized",g.Pos,(int)(g.GPSAltitude * 3.2808),0,"FromOptimizer", position);
                optimizedTask.waypoints.Add(newpt);

				// A finish earlier than the start means the flight crossed midnight, so one day is
				// added. For example, start 86000 and finish 400 give 86800.
				int finishTimeStamp = g.TimeStamp;
				if (finishTimeStamp < startTimeStamp)
					finishTimeStamp += 24*60*60;

				Form1.wpConfig.OLCDeclaration.TimeFinishFAI_UTC = Form1.browserOLC.txtTimeFinishFAI = Tools.LogTimestampToString(finishTimeStamp);
				Form1.wpConfig.OLCDeclaration.TimeDepartureFAI_UTC = Tools.LogTimestampToString(startTimeStamp);

				Tools.Distance(optimizedTask.waypoints[0].Position, optimizedTask.waypoints[4].Position);
            }
        }

        public override string ToString() {
            return "OLC 2006 FAI Triangle";
        }
    }
}
