using System;
using System.Collections;
using System.Collections.Generic;
using WorldWind ;

namespace ALRITRA
{
    /// <summary>
    /// Quad tree over latitude and longitude; only leaves hold points, and a tile that splits hands
    /// all of its points to its four children.
    /// </summary>
    public class QuadTile
    {
        List<PointEntry> entries;// The points in the boundary of the tile

        public double west, east, north, south;
        public Angle CenterLatitude;
        public Angle CenterLongitude;
        public double LatitudeSpan;
        public double LongitudeSpan;

        /// <summary>
        /// Root is level 0; each split adds one. Only Dump reads it.
        /// </summary>
        int level = 0;
       
		public double layerRadius;
		/// <summary>
		/// Becomes true only in SplitMe; from then on the child fields are non-null and the entry
		/// list is null.
		/// </summary>
		bool Im_parent;
		
        QuadTile northWestChild = null;
        QuadTile southWestChild = null;
        QuadTile northEastChild = null;
        QuadTile southEastChild = null;
       
		public WorldWind.BoundingBox BoundingBox;  //Axis aligned box

		/// <summary>
		/// Squared distance in the same world units as the camera position; with a limit of 1000
		/// the stored value is 1,000,000.
		/// </summary>
		double maximumDistanceSq;  // NM - if larger, don't display

		/// <summary>
        /// A simple quad tree to contain points.  Not ideal, but a start.
        /// </summary>
        /// <param name="south"></param>
        /// <param name="north"></param>
        /// <param name="west"></param>
        /// <param name="east"></param>
        /// <param name="level"></param>
		/// <param name="layerRadius">The radius of the layer (onto which points are projected)</param>
		/// <param name="maximumDistanceSq">The squared maximum distance from the camera a point can be to be displayed</param>
		public QuadTile(double south, double north, double west, double east, int level, double layerRadius, double maximumDistanceSq)
        {
            this.south = south;
            this.north = north;
            this.west = west;
            this.east = east;

			this.layerRadius = layerRadius;
            CenterLatitude = WorldWind.Angle.FromDegrees( 0.5 * (north + south));
            CenterLongitude = WorldWind.Angle.FromDegrees( 0.5 * (west + east));

            LatitudeSpan = Math.Abs(north - south);
            LongitudeSpan = Math.Abs(east - west);

            this.level = level;
			this.maximumDistanceSq = maximumDistanceSq;
            
			// Use Worldwind to create a new instance of a BoundingBox, which contains minimum and maximum Points in 3D space
			BoundingBox = new WorldWind.BoundingBox((float)south, (float)north, (float)west, (float)east, (float)layerRadius, (float)(layerRadius + 300000.0));
            entries = new List<PointEntry>();
        }
      
        public  void Update(WorldWind.DrawArgs drawArgs, ArrayList tempEntries, double south, double north, double west, double east)
        {
			// Culls whole subtrees whose extent does not overlap the query rectangle; the borders
			// count as overlapping.
			if (north < this.south ||
               south > this.north ||
               east < this.west ||
               west > this.east)
            {
				//Not in Tile Range - Return Empty List
                return;

            }

            if (Im_parent)
            {
				northWestChild.Update(drawArgs, tempEntries, south, north, west, east);
				southWestChild.Update(drawArgs, tempEntries, south, north, west, east);
				northEastChild.Update(drawArgs, tempEntries, south, north, west, east);
				southEastChild.Update(drawArgs, tempEntries, south, north, west, east);
            }
			else // Im_a Leaf
			{

				#region Check Entries

			    foreach (PointEntry e in entries)
				{
                    // Latitude uses a south-exclusive, north-inclusive range and longitude a
                    // west-exclusive, east-inclusive one, so a point lying on a query edge is
                    // counted on one side only.
                    if (e.C.dLat <= north && e.C.dLat > south && // Condition for being in the game area
                        e.C.dLon > west && e.C.dLon <= east)
                    {
                        // Squared distance, compared with maximumDistanceSq without taking a
                        // square root.
                        float distanceSq = Microsoft.DirectX.Vector3.LengthSq(e.cartesianPoint - drawArgs.WorldCamera.Position);
                        if (
                            // Checks if point is close enough to be displayed
                            (distanceSq <= maximumDistanceSq) &&
                            // Checks if points is within the view frustrum
                            drawArgs.WorldCamera.ViewFrustum.ContainsPoint(e.cartesianPoint)
                            )
                        {
                            #region Manage by Sub layer type
                            // Type filters run last, after the cheaper distance and frustum tests;
                            // continue skips only this one entry.
                            if (e.obj is CWaypoint)
                            {
                                if (!Form1.wpConfig.Navaids.Waypoints) { continue; }
                            }
                            else if (e.obj is CNavaid)
                            {
                                CNavaid n = (CNavaid)e.obj;
                                // Types 5, 7 and 9 are filtered under the NDB setting and every
                                // other navaid type under VOR.
                                bool isNdb = ((n.m_Type == 5)
                                    || (n.m_Type == 7)
                                    || (n.m_Type == 9));

                                if (isNdb)
                                {
                                    if (!Form1.wpConfig.Navaids.NDB) { continue; }
                                }
                                else
                                {
                                    if (!Form1.wpConfig.Navaids.VOR) { continue; }
                                }
                            }
                            else if (e.obj is CAirport)
                            {
                                if (!Form1.wpConfig.Airports.Show) { continue; }
                            }
                            else if (e.obj is CUserWpt)
                            {
                                // A missing UserWaypoints section throws here, and the catch then
                                // lets the point be shown.
                                try
                                {
                                    if (!Form1.wpConfig.UserWaypoints.Show) { continue; }
                                }
                                catch { /* DataField doesn't exist if using old configuration files, if that is the case the waypoints should be shown */}
                            }
                            #endregion
                            tempEntries.Add(e);
                        }
                    }
				}
				#endregion
 			}
		}

		/// <summary>
		/// Write out the quad tree
		/// </summary>
        public void Dump()
        {
            // These loops have empty bodies; Dump only walks the tree and writes nothing.
            for (int i = 0; i < level; i++)
            {
            }
            int count = 0;

            if (entries != null)
                count = entries.Count;

            if (Im_parent)
            {
                for (int i = 0; i < level; i++)
                {
                }

                northWestChild.Dump();
                for (int i = 0; i < level; i++)
                {
                }

                southWestChild.Dump();
                for (int i = 0; i < level; i++)
                {
                }

                northEastChild.Dump();
                for (int i = 0; i < level; i++)
                {
                }

                southEastChild.Dump();
            }
            else // Im_a Leaf
            {
                if (entries.Count != 0)
                {
                    for (int i = 0; i < level; i++)
                    {
                    }

                    for (int i = 0; i < entries.Count; i++ )
                    {
                        for (int i2 = 0; i2 < level; i2++)
                        {
                        }
                    }
                }
            }
		}

        private void QueryEntries(double south, double north, double west, double east, ArrayList tempEntries)
        {
        }

        public void AddPointEntry(PointEntry p)
        {
			if (!Im_parent)
			{
                // A leaf holds up to 16 points; the 17th insert splits it and is then routed to a
                // child.
                if (entries.Count > 15)
				{
					SplitMe();
				}
				else
				{
					entries.Add(p);
					return;
				}
			}
			// Reached when this tile already was a parent or has just split.
			AddPointEntryToChildren(p);
        }

        private void AddPointEntryToChildren(PointEntry p)
        {
            // A point exactly on the midpoint goes north or east. Points are split by their own
            // coordinates and never checked against the tile bounds.
            if (p.C.dLat >= 0.5 * (north + south))
            {
                if (p.C.dLon >= 0.5 * (west + east))
                {
                    northEastChild.AddPointEntry(p);
                }
                else
                {
                    northWestChild.AddPointEntry(p);
                }
            }
            else
            {
                if (p.C.dLon >= 0.5 * (west + east))
                {
                    southEastChild.AddPointEntry(p);
                }
                else
                {
                    southWestChild.AddPointEntry(p);
                }
            }
        }

        /// <summary>
        /// The midpoints halve both spans; for the root the children are 0..90 / 0..180 for NE,
        /// -90..0 / -180..0 for SW, and so on.
        /// </summary>
        private void SplitMe()
        {
            // Time to become a parent
            double tempNorth = north;
            double tempSouth = (north + south) * 0.5;
            double tempWest = west;
            double tempEast = (west + east) * 0.5;

			northWestChild = new QuadTile(tempSouth, tempNorth, tempWest, tempEast, this.level + 1, layerRadius, maximumDistanceSq);
            
			tempNorth = north;
            tempSouth = (north + south) * 0.5;
            tempWest = (west + east) * 0.5;
            tempEast = east;

            northEastChild = new QuadTile(tempSouth, tempNorth, tempWest, tempEast, this.level + 1, layerRadius, maximumDistanceSq);

            tempNorth = (north + south) * 0.5;
            tempSouth = south;
            tempWest = west;
            tempEast = (west + east) * 0.5;

            southWestChild = new QuadTile(tempSouth, tempNorth, tempWest, tempEast, this.level + 1, layerRadius, maximumDistanceSq);

            tempNorth = (north + south) * 0.5;
            tempSouth = south;
            tempWest = (west + east) * 0.5;
            tempEast = east;

            southEastChild = new QuadTile(tempSouth, tempNorth, tempWest, tempEast, this.level + 1, layerRadius, maximumDistanceSq);

            // Let the kids deal with their points.
            foreach(PointEntry e in this.entries)
            {
                this.AddPointEntryToChildren(e);
            }
			Im_parent = true; // Stop Storing Things in the Parent Tile

			// Nulled so that any later leaf-only use of the list fails loudly; Update and Dump
			// check Im_parent first.
			this.entries = null;	// This Parent no longer needs or uses the entry list
        }
	}
}
