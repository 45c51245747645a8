/*
 * Indexes airspaces in 360 one-degree longitude columns and keeps per-type lists of those visible
 * in the current view. Add places each airspace in every column its box spans and assigns its
 * m_index; AddingFinished must then be called once to size the per-index marks. On each update,
 * Update clears and refills the visible lists under a lock, adds a PolygonEntry to the caller's
 * list for each airspace that passes the filters and the frustum test, and hands the lists to
 * AvDb.BP. SetSuaColor recolours the vertices of airspaces currently in the visible lists.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ALRITRA
{
    static class SuaDir
    {
        /// <summary>
        /// Column 0 covers longitude −180 to −179 and column 359 covers 179 to 180.
        /// </summary>
        public static ArrayList[] dirSUA;
        

        /// <summary>
        /// One list per type, indexed by (int)suaType, so SUATYPE values must stay below 15.
        /// </summary>
        public static ArrayList[] dirVisibleSUA;

        /// <summary>
        /// Keys are airspace IDs already added; the values are unused nulls.
        /// </summary>
        static Hashtable hashLoadedSuas = new Hashtable(10000);

        static SuaDir()
        {
            dirSUA = new ArrayList[360];
            for (int i = 0; i < dirSUA.Length; i++) dirSUA[i] = new ArrayList();

            dirVisibleSUA = new ArrayList[15];
            for (int i = 0; i < dirVisibleSUA.Length; i++) dirVisibleSUA[i] = new ArrayList();
        }
        /// <summary>
        /// _index counts added airspaces and supplies the next m_index; _LoadedSuas marks which
        /// indexes Update has already taken, so an airspace listed in several columns is added
        /// once.
        /// </summary>
        static int _index = 0;
        static int[] _LoadedSuas;

        /// <summary>
        /// Examples: −180 gives 0, −179.2 gives 0, and 13.5 gives 193.
        /// </summary>
        private static int GetColumn(double longitude)
        {
            return (int)Math.Floor(Math.Abs(longitude + 180.0));
        }

        #region color
        /// <summary>
        /// Valid only after AddingFinished has created the array.
        /// </summary>
        public static int GetNumberOfLoadedSUAs()
        {
            return _LoadedSuas.Length;
        }

        /// <summary>
        /// Only vertex arrays of airspaces in the visible lists change; the new alpha replaces the
        /// old one as in CSUA.DoXYZ.
        /// </summary>
        public static void SetSuaColor(SUATYPE stype, byte opacity, int scolor)
        {
            int c = (opacity << 24) + (scolor & 0xffffff);
            foreach (ArrayList al in dirVisibleSUA)
            {
                foreach (CSUA s in al)
                {
                    if (s.suaType == stype)
                    {
                        for (int i = 0; i < s.linePoints.Length; i++)
                        {
                            s.linePoints[i].Color = c;
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Must run after the last Add and before Update; indexes handed out by later Adds fall
        /// outside the array.
        /// </summary>
        static public void AddingFinished()
        {
            _LoadedSuas = new int[_index];
        }
        /// <summary>
        ///  Add airspace to proper buckets
        /// </summary>
        /// <param name="S"></param>
        static public void Add(CSUA S)
        {
            // A repeated ID is dropped for non-user airspace, while user airspace is added again
            // under a new index.
            if (hashLoadedSuas.ContainsKey(S.ID))
            {
                if(!S.fUserSua) return;
            }
            else
            {
                hashLoadedSuas.Add(S.ID, null);
            }

            S.m_index = _index++;

            int col = GetColumn(S.BB.dWest);

            // Extra columns from the integer box width: west 10.2 degrees and a width of 90000
            // give 2, so the airspace lands in columns 190, 191 and 192.
            int cols = (S.BB.east - S.BB.west) / 36000;

            for (int i = col; i <= col + cols; i++)
            {
                int j = i % 360;
                dirSUA[j].Add(S);
            }
        }
        internal static void Update( WorldWind.DrawArgs drawArgs, ArrayList tempPolygonEntries, double south, double north, double west, double east)
        {
            // nothing to show if the camera is too high
            if (drawArgs.WorldCamera.Altitude > AvDb.suaConfig.VisibleIfCameraLowerThanKm * 1000)
            {
                return;
            }

            // A view reaching west of -180 is moved a turn east, so its columns run on past 359.
            if (west < -180) { west += 360; east += 360; }
            int col = GetColumn(west);
            #region test
            // Number of columns from the western column to the east edge, counting a partly
            // covered last column, with a minimum of one.
            int cols = (int)Math.Ceiling(east - (col - 180));
            if (cols < 1) cols = 1;
            #endregion

            // Clears the marks left by the previous update.
            for (int i = 0; i < _LoadedSuas.Length;) _LoadedSuas[i++] = 0;

            // Flight level times 100: a limit of 100 gives 10000, and airspaces whose lower
            // altitude is at or above it are skipped.
            int MaxAlt = AvDb.suaConfig.IgnoreAboveFL*100;

            // Clearing and refilling happen under the lock on dirVisibleSUA, so other code locking
            // the same array does not see a half-built set.
            lock (dirVisibleSUA)
            {
                foreach (ArrayList al in dirVisibleSUA) al.Clear();


                for (int j = col; j < col + cols; j++)
                {
                    // Wraps across the antimeridian, as in Add.
                    ArrayList al = dirSUA[j % 360];
                    foreach (object O in al)
                    {
                        CSUA S = (CSUA)O;

                        int Index = S.m_index;
                        if (_LoadedSuas[Index] == 0 )
                        {
                            if (AvDb.suaConfig.sua[(int)S.suaType].Visible)
                            {
                                if(S.altLow.altitude < MaxAlt)
                                {
                                    if (!AvDb.suaConfig.ShowUserSua)
                                        if (S.fUserSua) continue;

                                    if (!AvDb.suaConfig.ShowZentaNixSua)
                                        if (!S.fUserSua) continue;

                                    if (drawArgs.WorldCamera.ViewFrustum.Intersects(S.WBB))
                                    {
                                        PolygonEntry p = new PolygonEntry();

                                        p.obj = O; tempPolygonEntries.Add(p);
                                        // Marking the index keeps this airspace from being added
                                        // again from another column in the same update.
                                        _LoadedSuas[Index] = 1;


                                        dirVisibleSUA[(int)S.suaType].Add(O);
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }

            // The refreshed visible lists are passed to AvDb.BP only when it exists and is
            // visible.
            if (AvDb.BP != null)
            {
                if(AvDb.BP.Visible)
                    AvDb.BP.UpdateVisibleSuaNodes(dirVisibleSUA);
            }
        }

    }
}
