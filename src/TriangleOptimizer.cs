/*
 * Searches a flight log for FAI triangles and fills the OLC declaration's FAI waypoint fields from
 * the result. Subclasses call CalcStepSize to pick a coarse grid step, then OptimizeFAITriangle.
 * That method walks three nested turn-point indices over log.lengthMatrix and filters legs by
 * length and FAI shape. It then asks isValid whether an altitude-limited start and finish enclose
 * the triangle, and inserts the survivors into a ranked list the caller owns.
 * InsertTaskIntoDeclaration then formats optimizedTask's waypoints, in order, into up to five
 * declaration fields.
 */
using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using System.ComponentModel;

namespace ALRITRA {
	/// <summary>
	/// Summary description for TriangleOptimizer.
	/// </summary>
	public abstract class TriangleOptimizer : Optimizer {

		public TriangleOptimizer(Log flight) : base(flight) {
			optimizedTask = new CTask();
			optimizedTask.Name = "Task OLC FAI";
			optimizedTask.waypoints.Clear();
			optimizedTask.optimization = CTask.OPTIMIZEDFOR.OLC_FAI;
		}

		public override string ToString() {
			return base.ToString();
		}

		/// <summary>
		/// All five FAI fields are cleared first, so any field past the last waypoint stays empty.
		/// The first field gets only a position; the others get a position and the leg distance in
		/// kilometres, so a legDistance of 52340 gives 52.3km.
		/// </summary>
		public override void InsertTaskIntoDeclaration() {
			int wpt = 0, waypointcount = optimizedTask.waypoints.Count;

			Form1.wpConfig.OLCDeclaration.Waypoint0_DepartureFAI = Form1.wpConfig.OLCDeclaration.Waypoint1FAI = Form1.wpConfig.OLCDeclaration.Waypoint2FAI = Form1.wpConfig.OLCDeclaration.Waypoint3FAI = Form1.wpConfig.OLCDeclaration.Waypoint4_FinishFAI = "";
			
			Form1.browserOLC.SetOptimizedTask(optimizedTask);

			if (wpt < waypointcount) {
				Form1.wpConfig.OLCDeclaration.Waypoint0_DepartureFAI = String.Format("{0}", optimizedTask.waypoints[wpt++].Position.ToString());
				if (wpt < waypointcount) {
					Form1.wpConfig.OLCDeclaration.Waypoint1FAI = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
					wpt++;
					if (wpt < waypointcount) {
						Form1.wpConfig.OLCDeclaration.Waypoint2FAI = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
						wpt++;
						if (wpt < waypointcount) {
							Form1.wpConfig.OLCDeclaration.Waypoint3FAI = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
							wpt++;
							if (wpt < waypointcount) {
								Form1.wpConfig.OLCDeclaration.Waypoint4_FinishFAI = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
							}
						}
					}
				}           
			}
		}

		/// <summary>
		/// Accepts a triangle whose first turn point is loopA and last is loopC when the start
		/// altitude at loopA is at most 1000 above the finish altitude at loopC and a closing pair
		/// of points encloses it. startOfTask and stopOfTask carry over between calls. If loopA and
		/// loopC lie inside them, the old pair is reused. Otherwise rows from soaringStop down to
		/// loopC and columns from soaringStart up to loopA are searched for the first pair whose
		/// length is at most 1, which becomes the new pair. If no such pair exists, it returns
		/// false.
		/// </summary>
		protected bool isValid(int loopA, int loopC, int soaringStart, int soaringStop, ref int startOfTask, ref int stopOfTask) {
			int startAlt = log.StartAltitude[loopA], endAlt = log.FinishAltitude[loopC];

			// NOT a valid one if the difference is greater than 1000m, return false
			if (startAlt - endAlt > 1000)
				return false;

			float[] lengths;
			bool notfit = true;
			// ok now. if A before startOfTask, or C after stopOfTask, set notfit to false
			// optimization, if A > startOfTask && C < stopOfstask => notFit = true
			float[][] lengthmat = log.lengthMatrix;

			if (loopA < startOfTask || loopC > stopOfTask) {
				notfit = false;
				// Backwards over Curr -> Curr -> Curr
				for (int start = soaringStop; start >= loopC; start--) {
					lengths = lengthmat[start];
					// Find the longest time start from either B->Curr or A->Curr...
					for (int stop = soaringStart; stop <= loopA; stop++) {
						if (lengths[stop] <= 1f) {
							startOfTask = stop; stopOfTask = start;
							return true;
						}
					}
				}
			}
			return notfit;
		}

		protected void OptimizeFAITriangle(int[] triangleStart, int[] triangleStop, int step, int soaringStart, int soaringStop, ArrayList triangles, bool firstRun, BackgroundWorker backgroundWorker) {
			int a, b, c, i = 0, j;
			float[][] lengthmat = log.lengthMatrix;
			float[] lengths;
			float d01, d12, d02, distance;
			FAITriangle triangle;
			// Starting with startOfTask after stopOfTask makes the first isValid call always
			// search for a closing pair.
			int startOfTask = soaringStop, stopOfTask = soaringStart;
			int triangleStart0 = triangleStart[0];

			int startP1, stopP1, startP2, stopP2;
			startP1 = triangleStart[0]; stopP1 = triangleStop[0];
			int percentDone = 0;
			// On the first run, b starts at a + step - 1 and c at b + step - 1, so the three
			// points are visited in index order.
			for (a = startP1; a <= stopP1; a += step)	{
				if (firstRun)
					triangleStart[1] = a + step - 1;
				if (stopP1 > triangleStart0) {
					// Progress is the share of the first point's range already covered. For
					// example, a range of 0 to 200 with a at 50 reports 25.
					percentDone = (100*(a - triangleStart0)) / (stopP1 - triangleStart0);
					backgroundWorker.ReportProgress(percentDone, "Optimizing FAI triangle...");
				}
				startP2 = triangleStart[1]; stopP2 = triangleStop[1];
				for (b = startP2; b <= stopP2; b += step)	{
					if (firstRun)
						triangleStart[2] = b+step-1;
					// lengthMatrix rows are read with the larger index, so the length between a
					// and b comes from row max(a,b), column min(a,b). Legs under 15 are dropped
					// before the costlier FAI test.
					i = Math.Max(a, b);
					d02 = lengthmat[i][Math.Min(a, b)];
					// no way this can be a valid member of FAI
					if (d02 < 15)
						continue;
					for (c = triangleStart[2]; c <= triangleStop[2]; c += step) {
						lengths = lengthmat[Math.Max(i, c)];
						d12 = lengths[b];
						if (d12 < 15)
							continue;
						d01 = lengths[a];
						if (d01 < 15)
							continue;
						distance = d02+d12+d01;
						if (!Tools.IsFAITriangle(distance, d02, d12, d01))
							continue;
						if (!isValid(a, c, soaringStart, soaringStop, ref startOfTask, ref stopOfTask))
							continue;
						// Keeps triangles sorted longest first. A longer candidate overwrites the
						// last entry, then is swapped upward while it beats its predecessor, so
						// the shortest entry is dropped.
						for (j = triangles.Count-1; j >= 0; j--) {
							triangle = (FAITriangle)triangles[j];
							if (distance > triangle.length) {
								if (j == triangles.Count-1) {
									triangle.length = distance;
									triangle.p1 = a; triangle.p2 = b; triangle.p3 = c;
									triangle.idx1 = startOfTask; triangle.idx2 = stopOfTask;
								} else {
									triangles[j] = triangles[j+1];
									triangles[j+1] = triangle;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks the step from 1 to 99 with the lowest estimated evaluation count. The estimate
		/// adds a fine-grid cost over numElements/step to a coarse cost that grows with the step.
		/// The search stops once fewer than three coarse points would remain. For 4 points, step 1
		/// costs 5 and step 2 leaves only 2 points, so 1 is returned.
		/// </summary>
		protected int CalcStepSize(int start, int stop) {
			int stepsize = 1;
			long numElements = stop - start + 1;
			ulong globalEval = ulong.MaxValue, perTriangleEval;
			
			for(uint current = 1; current < 100; current++) {
				if (numElements/(long)current < 3)
					break;
				perTriangleEval = 1;
				uint a2 = 1;
				// finer grid cost
				for(uint a1=3; (long)a1 < numElements/(long)current;a1++) {
					a2 += a1;
					perTriangleEval += a2;
				}
				a2 = 1;
				// coarse grid cost
				for(uint a1=3; a1 < (current - 1)*(6); a1++) {
					a2 += a1;
					perTriangleEval += a2+a1;
				}
				// if new estimate cheaper, update
				if (perTriangleEval < globalEval) {
					globalEval = perTriangleEval;
					stepsize = (int)current;
				}
			}

			return stepsize;
		}
	}
}
