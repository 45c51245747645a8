/*
 * Keeps the user waypoints read from one text file, along with read-only and modified flags that
 * decide whether the list may be written back. ReadWaypointsFromDisk fills the list, and Save
 * rewrites the whole file from it. ToNodeAndQuadSet hangs the file and its waypoints under a tree
 * view node and passes each waypoint the same QuadSet.
 */
namespace ALRITRA
{
    using System;
    using System.Windows.Forms;
    using System.IO;
    using System.ComponentModel;

    using System.Collections.Generic;

    public class CUserWaypointFile
    {
        public string FileName;
        /// <summary>
        /// Starts true, so a file with no "readwrite" marker line loads as read-only.
        /// </summary>
        private bool fReadOnly = true;
        private bool fDirty = false;
        public TreeNode node;
        
        public List<CUserWpt> UserWaypoints_List = new List<CUserWpt>();

        public CUserWaypointFile(string FileName)
        {
            this.FileName = FileName;
        }

        [CategoryAttribute("User Waypoint File"),]
        public bool ReadOnly
        {
            get { return fReadOnly; }
            set { fReadOnly = value; }
        }

        [CategoryAttribute("User Waypoint File"),]
        public bool Modified
        {
            get { return fDirty; }
            set { fDirty = value; }
        }

        [CategoryAttribute("User Waypoint File"),]
        public string Name
        {
            get { return FileName; }
            // The setter ignores assignments, so the value always comes from FileName.
            set { }
        }

        [CategoryAttribute("User Waypoint File"),]
        public int Waypoints
        {
            get { return this.UserWaypoints_List.Count; }
            set { }
        }

        internal void ToNodeAndQuadSet(TreeNode nodeParent, ContextMenuStrip menuDelete, QuadSet Q)
        {
            // With a null parent, no node is created, and each waypoint gets whatever this.node
            // already holds.
            if (nodeParent != null)
            {
                this.node = nodeParent.Nodes.Add(this.FileName);
                this.node.Tag = this;
                this.node.ContextMenuStrip = menuDelete;
            }

            foreach (CUserWpt ap in this.UserWaypoints_List)
            {
                ap.WaypointToNodeAndQuadSet(this.node, Q);
            }
        }

        internal void ReadWaypointsFromDisk()
        {
            try
            {
                using (StreamReader sr = new StreamReader(this.FileName))
                {
                    string s;
                    while ((s = sr.ReadLine()) != null)
                    {
                        // After trimming, lines shorter than three characters are skipped, so
                        // blank lines never reach the parser.
                        s = s.Trim();
                        if (s.Length >= 3)
                        {
                            // A line starting with '*' is a comment, and any such line containing
                            // "readwrite" in any letter case makes the file writable.
                            if (s[0] == '*')
                            {
                                if (s.ToLower().Contains("readwrite"))
                                {
                                    this.fReadOnly = false;
                                }
                            }
                            else
                            {
                                CUserWpt.FromDatFile(this, s);
                            }
                        }
                    }
                }
            }
            catch
            {
                // A read error only shows a message and stops reading; the exception does not
                // reach the caller.
                System.Windows.Forms.MessageBox.Show(string.Format("Error reading Waypoints file {0}", this.FileName));
            }
        }

        internal void Save()
        {
            // Writing happens only when the file is both writable and modified.
            if (this.fReadOnly || this.fDirty == false) return;

            using (StreamWriter sw = new StreamWriter(this.FileName))
            {
                sw.WriteLine(string.Format("* Modified by ZentaNix 3D on {0}", System.DateTime.Now));
                // This marker makes the saved file load as writable again.
                sw.WriteLine("* readwrite *");
                sw.WriteLine("* Remove the line above to make this waypoint file Read only, all waypoint changes will be ignored *");

                foreach (CUserWpt up in UserWaypoints_List)
                {
                    up.ToDatFile(sw);
                }
                sw.WriteLine("*** End of File ***");
                sw.Close();
            }
        }

        internal CUserWpt CreateWaypoint(double dLat, double dLon, short ElevationFt)
        {
            // Adding a waypoint does not set Modified, so the caller must set it for Save to
            // write.
            CUserWpt uw = new CUserWpt("New Waypoint", "0", ElevationFt, dLat, dLon, this);
            this.UserWaypoints_List.Add(uw);
            return uw;
        }
    }
}
