using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;

namespace ALRITRA {
	/// <summary>
	/// Optimizes a flight as a sequence of legs.
	/// </summary>
	public abstract class LegOptimizer : Optimizer {
		/// <summary>
		/// Number of legs searched at most; a derived class must set it to at least 1 before
		/// calling OptimizeLegs, which otherwise throws.
		/// </summary>
		protected int LEGS;

		public LegOptimizer(Log flight) : base(flight) {
			optimizedTask = new CTask();
			optimizedTask.Name = "Task OLC Classic";
			optimizedTask.waypoints.Clear();
			optimizedTask.optimization = CTask.OPTIMIZEDFOR.OLCClassic;
		}

		/// <summary>
		/// Searches only the exact leg count LEGS, since the minimum equals the maximum.
		/// </summary>
		public void OptimizeLegs(ArrayList ranges) {
			OptimizeLegs(ranges, LEGS);
		}

		/// <summary>
		/// Fills the declaration fields in order: departure, up to five turn points, then finish;
		/// fields beyond the waypoint count stay empty.
		/// </summary>
		public override void InsertTaskIntoDeclaration() {
			int wpt = 0, waypointcount = optimizedTask.waypoints.Count;

			// All fields are cleared first so a shorter task leaves no text from an earlier,
			// longer one.
			Form1.wpConfig.OLCDeclaration.Waypoint0_Departure = Form1.wpConfig.OLCDeclaration.Waypoint1 = Form1.wpConfig.OLCDeclaration.Waypoint2 = Form1.wpConfig.OLCDeclaration.Waypoint3 = Form1.wpConfig.OLCDeclaration.Waypoint4 = Form1.wpConfig.OLCDeclaration.Waypoint5 = Form1.wpConfig.OLCDeclaration.Waypoint6_Finish = "";

			if (wpt < waypointcount) {
				Form1.browserOLC.SetOptimizedTask(optimizedTask);               

				// The departure entry has no leg distance; each later entry shows the leg ending
				// at that waypoint in km with one decimal, e.g. 123456 m gives "123.5km".
				Form1.wpConfig.OLCDeclaration.Waypoint0_Departure = String.Format("{0}", optimizedTask.waypoints[wpt++].Position.ToString());
				if (wpt < waypointcount) {
					Form1.wpConfig.OLCDeclaration.Waypoint1 = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
					wpt++;
					if (wpt < waypointcount) {
						Form1.wpConfig.OLCDeclaration.Waypoint2 = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
						wpt++;
						if (wpt < waypointcount) {
							Form1.wpConfig.OLCDeclaration.Waypoint3 = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
							wpt++;
							if (wpt < waypointcount) {
								Form1.wpConfig.OLCDeclaration.Waypoint4 = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
								wpt++;
								if (wpt < waypointcount) {
									Form1.wpConfig.OLCDeclaration.Waypoint5 = String.Format("{0} {1:f1}km", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0);
									wpt++;
									if (wpt < waypointcount) {
										// Only the seventh waypoint gets the finish time, taken
										// from the text set during OptimizeLegs.
										Form1.wpConfig.OLCDeclaration.Waypoint6_Finish = String.Format("{0} {1:f1} km {2}UTC", optimizedTask.waypoints[wpt].Position.ToString(), optimizedTask.waypoints[wpt].legDistance / 1000.0, Form1.browserOLC.txtTimeFinish);
									}
								}
							}
						}
					}
				}           
			}
		}
		
		/// <summary>
		/// Dynamic programming over the decimated fixes: for each leg count from LEGS down to
		/// minLegs and each index range, finds the weighted path of maximum length, keeps the best
		/// overall, then appends the waypoints to optimizedTask, which is not cleared here.
		/// </summary>
		public void OptimizeLegs(ArrayList ranges, int minLegs) {
			// iterator
			int r;

			// magic starts here
			GPSFIX[] dpStart = log._logDP;
			int logBreakPoints = dpStart.Length;
			int legs2OptFor;
			int bestLegs = LEGS;

			if (LEGS < 1)
				throw new Exception("internal error: no LEG specification in optimization class");

			// matrix to search over
			double[][] maxLenArray = new double[LEGS+1][]; // legs +1 for start point;
			int[][] mlaDecisions = new int[LEGS+1][];
			int[] decisions = new int[LEGS+1];
			int[] decisions2 = new int[LEGS+1];
			for(int wl=0; wl<LEGS+1; wl++) {
				maxLenArray[wl] = new double[logBreakPoints];
				mlaDecisions[wl] = new int[logBreakPoints];
			}

			double maxLen=0.0, maxLenCur;

			// iterate over legs: from LEGS down to minLegs
			for(legs2OptFor=LEGS; legs2OptFor >= minLegs; legs2OptFor--) {
				// iterate over all ranges
				foreach(int[] range in ranges) {
					int rangeStart = range[0];
					int rangeStop = range[1];

					// reset matrix
					for(int wl=0; wl<LEGS+1; wl++) {
						// Both tables are reused across ranges and leg counts, so they must be
						// zeroed before each search.
						System.Array.Clear(maxLenArray[wl], 0, logBreakPoints);
						System.Array.Clear(mlaDecisions[wl], 0, logBreakPoints);
					}

					// forward loop for calculating the max distance when hitting this logBreakPoint
					for(r=1; r<=legs2OptFor; r++) {
						// Leg r uses weight[r-1], so weight must hold at least LEGS entries.
						double w = weight[r-1];
						double[] maxLenArrayPrev = maxLenArray[r];
						int[] decisionsPrev = mlaDecisions[r];
						double[] maxLenArrayNext = maxLenArray[r-1];
						double logged;
						float[] lengthRow;

						// search for next turn point in the range, from start to the end point
						for(int n=rangeStart; n<=rangeStop; n++) {
							lengthRow = log.lengthMatrix[n];

							// dynamic programming core technique
							logged = maxLenArrayPrev[n];
							// Only earlier fixes in the same range are predecessors, which keeps
							// turn points in time order.
							for(int l=rangeStart; l<n; l++) {
								// Each length-matrix row is indexed only by smaller indices, with
								// n greater than l here.
								double distance = maxLenArrayNext[l] + w*(lengthRow[l]);
								if(distance>logged) {
									maxLenArrayPrev[n]=distance;
									decisionsPrev[n]=l;
									logged=distance;
								}
							}
						}
					}

					// determine max in out array (start)
					double[] maxLenArrayStop = maxLenArray[legs2OptFor];
					// A range with no positive path leaves maxLenCur at 0 and never replaces the
					// result.
					maxLenCur =  0;
					for(int n=rangeStart; n<=rangeStop; n++) {
						if(maxLenArrayStop[n] > maxLenCur) {
							maxLenCur = maxLenArrayStop[n];
							decisions2[legs2OptFor] = n;
						}
					}

					// if the current range is better than the previous ranges, set it as "result"
					if (maxLenCur > maxLen) {
						maxLen = maxLenCur;
						// decisions2 may still hold entries from earlier searches, but the
						// backward loop below overwrites every index below bestLegs.
						decisions2.CopyTo(decisions, 0);
						bestLegs = legs2OptFor;

						// backward loop for recreating the path
						for(r=legs2OptFor; r > 0; r--) {
							// Walks the stored predecessors back from the finish to recover each
							// turn point.
							decisions[r-1] = mlaDecisions[r][decisions[r]];
						}
					}
				}
			}

			// while there is information about the backward track, we need to convert it to CTask stuff
			// we need pos and altitude
			int relaseFromTow = log.ixReleaseFromTow;
			int lowindex = decisions[0];

			// lowest point between release from tow and the start point is the departure
			GPSFIX lowestFix = log[relaseFromTow];
			int relaseFromTowAlt = lowestFix.GPSAltitude;
			GPSFIX first = log._logDP[lowindex];
			// first.ixNonDP maps the decimated start fix back to an index in the full log, so the
			// search runs over every fix from release to the start.
			for (r = relaseFromTow; r < first.ixNonDP; r++) {
				if (log[r].GPSAltitude < relaseFromTowAlt) {
					lowestFix = log[r];
					relaseFromTowAlt = lowestFix.GPSAltitude;
				}
			}
			
			// Departure time is the time of the lowest fix found, not of the start point.
			Form1.wpConfig.OLCDeclaration.TimeDeparture_UTC = Tools.LogTimestampToString(lowestFix.TimeStamp);
			
			int timestamp1 = 0;
			int timestamp2;
			// Always adds bestLegs + 1 waypoints: Start, TP 1..bestLegs-1, Finish.
			for (r=0; r<=bestLegs; r++) {
				string name;
				if (r == 0) {
					name = "Start";
					GPSFIX n = dpStart[decisions[r]];
					timestamp1 = n.TimeStamp;
				} else if (r == bestLegs) {
					name = "Finish";
					timestamp2 = dpStart[decisions[r]].TimeStamp;
					if (timestamp2 < timestamp1)
						timestamp2 += 86400;
					Form1.wpConfig.OLCDeclaration.TimeFinish_UTC = Form1.browserOLC.txtTimeFinish = Tools.LogTimestampToString(timestamp2);
				} else
					name = "TP " + r;
				
				GPSFIX fix = dpStart[decisions[r]];
				// Altitude is converted with the platform's elevation helper before being placed
				// on the globe.
				double AltitudeAGL = Elevation.ElevationMToAltitude(fix.GPSAltitude);
				Vector3 position = WorldWind.MathEngine.SphericalToCartesian(fix.Pos.dLat,fix.Pos.dLon,AltitudeAGL);
				// 3.2808 converts metres to feet, e.g. 1000 m gives 3280 ft after truncation.
				CTaskWpt newpt = new CTaskWpt(null,name,"Optimized",fix.Pos,(int)(fix.GPSAltitude * 3.2808),0,"FromOptimizer", position);
				optimizedTask.waypoints.Add(newpt);
			}

			Form1.wpConfig.OLCDeclaration.EngineShutdown = Tools.LogTimestampToString(log[relaseFromTow].TimeStamp);
		}

		/// <summary>
		/// Check max elevation difference over given range.
		/// </summary>
		/// <param name="pointList">point list</param>
		/// <param name="start">array start point</param>
		/// <param name="stop">array stop point</param>
		/// <returns></returns>
		public virtual bool CheckMaxElevation(int[] pointList, int start, int stop) {
			return true;
		}


	}

}
