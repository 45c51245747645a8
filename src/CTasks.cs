/*
 * Keeps a fixed set of 25 flight tasks and ties them to a tree view, a property grid, a header
 * strip and up/down/delete buttons. It also draws every visible task in the 3D globe view each
 * frame. Selection state is shared by the UI handlers and the renderer: ixSlectedTask,
 * ixSlectedWaypoint, ixPointAndClickTask and fMouseDrawTaskLeg. The nested CFAIArea reads that
 * state to draw a rubber-band leg to the mouse, triangle tooltips and a shaded FAI area built from
 * distance arcs. InitTree must run before any selection, button or font method, because those
 * methods use the controls it stores. SerializeTasks writes the public fields that are not marked
 * XmlIgnore with XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using WorldWind;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Schema;
using Microsoft.DirectX.Direct3D;
using Font = System.Drawing.Font;
using Microsoft.DirectX;

using CS;

namespace ALRITRA
{
    //-----------------------------------------------------------------------------
    // Name: class CTasks
    //-----------------------------------------------------------------------------
    public class CTasks
    {
        /// <summary>
        /// The task count is fixed; the constructor, InitTree and SelectNode all loop over exactly
        /// this many entries.
        /// </summary>
        public const int TASKS_NR = 25;

        /// <summary>
        /// The tasks are created once in the constructor and never resized; serialized as a public
        /// field.
        /// </summary>
        public CTask[] task;

        /// <summary>
        /// Index into task, or -1 after SelectNode matched no tree node; GetSelectedTask then
        /// returns null.
        /// </summary>
        public int ixSlectedTask;       //currently selected task
        /// <summary>
        /// Index into the selected task's waypoints, or -1 when a task node or nothing is selected;
        /// the up, down and delete handlers act on it.
        /// </summary>
        private int ixSlectedWaypoint;         //currently selected waypoint

        /// <summary>
        /// Only AfterSelect changes this, when a task node (not a waypoint) is chosen; new
        /// waypoints from OnSelectPointEntry go to this task and only its FAI area is drawn.
        /// </summary>
        [XmlIgnore]
        public int ixPointAndClickTask = -1; //current task, for new added waypoints, -1 = none
        [XmlIgnore]
        public TreeNode ixPointAndClickTaskNode;

        /// <summary>
        /// While true, CFAIArea.Render draws a leg from the last waypoint to the mouse and a right
        /// click may open the create-waypoint marker.
        /// </summary>
        [XmlIgnore]
        public bool fMouseDrawTaskLeg;

        /// <summary>
        /// Screen point stored while the right-click menu is open; resetting it to (0,0) makes
        /// IsEmpty true, which stops the marker from being drawn.
        /// </summary>
        [XmlIgnore]
        private Point ptCreatedWaypoint;


        /// <summary>
        /// fFAIAreaLeft picks the side of the base leg the area is built on (direction +1 or -1);
        /// fFAIAreaOff hides it; both public, so both are saved.
        /// </summary>
        public bool
            fFAIAreaLeft,
            fFAIAreaOff;

        /// <summary>
        /// Shared with CFAIArea, which sets or clears its text every frame depending on where the
        /// mouse is.
        /// </summary>
        [XmlIgnore]
        public ToolTip tooltip;

        //----------------------------------------------
        //   members to show and manipulate in UI
        //----------------------------------------------
        private TreeView treeTasks;
        private CS.HeaderStrip hdrStrip;
        private Button btnUp, btnDown, btnDelete;
        [XmlIgnore]
        public PropertyGrid taskGrid;
        private Form1 _mf;

        /// <summary>
        /// Created with a back reference to this object so it can read the selection flags while
        /// rendering.
        /// </summary>
        CFAIArea faiArea;

        /// <summary>
        /// Three tree node fonts: regular for hidden tasks, bold for visible ones, bold underlined
        /// for the point-and-click task.
        /// </summary>
        Font treeFont,
             treeFontBold,
             treeFontBoldUnderline;

        
        



        /// <summary>
        /// Builds the 25 tasks named "Task 0" to "Task 24"; only task 0 starts visible and
        /// selected, with no waypoint and no point-and-click task.
        /// </summary>
        public CTasks()
        {
            task = new CTask[TASKS_NR];
            for (int i = 0; i < TASKS_NR; i++)
            {
                task[i] = new CTask();
                task[i].Name = String.Format("Task {0}", i);
            }

            task[0].Visible = true;
            ixSlectedWaypoint = ixPointAndClickTask = -1;
            ixSlectedTask = 0;
            
            faiArea = new CFAIArea(this);

            tooltip = new ToolTip();
            tooltip.AutoPopDelay = 0;
            tooltip.InitialDelay = 0;

            // The FAI area starts hidden until FAIOn(true) is called.
            fFAIAreaOff = true;
        }

        /// <summary>
        /// Returns null only when the last SelectNode matched no node.
        /// </summary>
        public CTask GetSelectedTask()
        {
            if (ixSlectedTask != -1)
                    return task[ixSlectedTask];
            else 
                return null;
        }
        



        //----------------------------------------------------------------
        //   Flightpath 3D  rendering
        //----------------------------------------------------------------
        
        internal void Render(DrawArgs drawArgs)
        {
            // Tasks draw in array order, so a later visible task is drawn over an earlier one.
            foreach (CTask t in task)
            {
                if (t.Visible)
                    t.Render(drawArgs);
            }

            // The FAI area and rubber-band leg are only for the point-and-click task, never for
            // other visible tasks.
            if (ixPointAndClickTask >= 0) //is any task yet created?
                faiArea.Render(drawArgs, task[ixPointAndClickTask]);

            if (!ptCreatedWaypoint.IsEmpty) //right click menu open
            {
                RenderPotentialNewWaypoint(drawArgs);
            }
        }

        /// <summary>
        /// Draws a 100-pixel cross centred on the ground point under the last mouse position,
        /// lifted to terrain height so it sits on the ground.
        /// </summary>
        private void RenderPotentialNewWaypoint(DrawArgs drawArgs)
        {
            Angle lat;
            Angle lon;
            drawArgs.WorldCamera.PickingRayIntersection(DrawArgs.LastMousePosition.X,DrawArgs.LastMousePosition.Y, out lat, out lon);
            // With no intersection, a NaN latitude, there is no ground point to mark.
            if (Angle.IsNaN(lat))
                return;

            //get elevation of ground					
            Elevation ele = Elevation.FromFeet(Elevation.GetElevationAtFeet(lat.Degrees, lon.Degrees));
            double eleMeters = ele.AltitudeM;

            Vector3 v3 = MathEngine.SphericalToCartesian(lat, lon, eleMeters);


            // Project turns the world position into screen pixels; the cross arms are then offset
            // by 50 pixels each way, e.g. a point at (400,300) gives a horizontal arm from x 350
            // to 450.
            Vector3 projected = drawArgs.WorldCamera.Project(v3);

            // A Direct3D line object is made and disposed on each call, so nothing is held between
            // frames.
            Line line = new Line(drawArgs.device);

            Vector2[] lineList = new Vector2[2];
            lineList[0].Y = lineList[1].Y = projected.Y;
            lineList[0].X = projected.X - 50;
            lineList[1].X = projected.X + 50;
            line.Draw(lineList, Color.Azure);

            lineList = new Vector2[2];
            lineList[0].X = lineList[1].X = projected.X;
            lineList[0].Y = projected.Y - 50;
            lineList[1].Y = projected.Y + 50;
            line.Draw(lineList, Color.Azure);

            line.Dispose();
        }


        //--------------------------------------------------------------------
        //                    Click from tree control
        //
        //                        Select Node
        //
        //--------------------------------------------------------------------

        internal void SelectNode(TreeNode treeNode)
        {
            // All buttons start disabled, so each return path enables only those that fit the
            // matched node, and an unmatched node leaves all three disabled.
            btnUp.Enabled =
            btnDown.Enabled =
            btnDelete.Enabled = false;
            // Each task's own node is checked before its waypoints; the first match wins and ends
            // the search.
            for (int ixTask = 0; ixTask < TASKS_NR; ixTask++)
            {
                if (task[ixTask].node == treeNode)  //if clicked node was from task
                {
                    ixSlectedTask = ixTask;
                    ixSlectedWaypoint = -1;
                    btnUp.Enabled = btnDown.Enabled = false;

                    // Delete on a task node is offered only when that task has at least one
                    // waypoint.
                    btnDelete.Enabled = task[ixTask].waypoints.Count > 0;
                    // No leg is drawn to the mouse now, so none is counted in the distance.
                    task[ixTask].distFloatingLeg = 0;
                    taskGrid.SelectedObject = task[ixTask];
                    hdrStrip.HeaderText = task[ixTask].Name;
                    fMouseDrawTaskLeg = false;

                    return;
                }


                for (int ixpt = 0; ixpt < task[ixTask].waypoints.Count; ixpt++)
                {
                    CTaskWpt pt = task[ixTask].waypoints[ixpt];
                    if (pt.node == treeNode)   //if clicked node was from waypoints
                    {
                        ixSlectedTask = ixTask;
                        ixSlectedWaypoint = ixpt;
                        // The task decides whether a leg should follow the mouse from this
                        // waypoint.
                        fMouseDrawTaskLeg = task[ixTask].ShouldMouseDrawLeg();

                        btnDelete.Enabled = true;
                        // Up needs a waypoint before it and down needs one after it; with 3
                        // waypoints, index 0 enables down only and index 2 enables up only.
                        btnUp.Enabled = ixpt > 0;
                        btnDown.Enabled = ixpt < task[ixTask].waypoints.Count - 1;

                        btnDelete.Enabled = true;

                        taskGrid.SelectedObject = pt;
                        hdrStrip.HeaderText = pt.Name;

                        return;
                    }

                }
            }
            // Reached when the node belongs to no task, such as a null node or a foreign one.
            ixSlectedTask = -1;  //no waypoints at all
            ixSlectedWaypoint = -1;
        }


        //--------------------------------------------------------------------
        //                    Button Functions
        //--------------------------------------------------------------------
        internal void OnButtonUp()
        {
            // The first waypoint (index 0) cannot move up, and nothing is done without a selected
            // task.
            if (ixSlectedTask < 0 || ixSlectedWaypoint < 1)
                return;

            CTask selTask = task[ixSlectedTask];
            // Rebuilding the nodes selects the task node first, which clears ixSlectedWaypoint, so
            // the index is kept here.
            int ixpt = ixSlectedWaypoint;
            selTask.MoveWaypointUp(ixpt);  

            // After the move the same waypoint sits at ixpt - 1; selecting its node keeps the tree
            // highlight on it.
            treeTasks.SelectedNode = selTask.waypoints[ixpt - 1].node;
        }


        internal void OnButtonDown()
        {
            CTask selTask = task[ixSlectedTask];
            // The last waypoint cannot move down; e.g. with 4 waypoints, index 3 returns here.
            if (ixSlectedTask < 0 || ixSlectedWaypoint >= selTask.waypoints.Count - 1)
                return;

            int ixpt = ixSlectedWaypoint;
            selTask.MoveWaypointDown(ixpt);
            // The moved waypoint now sits at ixpt + 1, and its node is reselected there.
            treeTasks.SelectedNode = selTask.waypoints[ixpt + 1].node;
        }


        internal void OnButtonDelete()
        {
            CTask selTask = task[ixSlectedTask];
            // With a task node selected, the whole task is handed to DeleteTask instead of
            // removing one waypoint.
            if (ixSlectedWaypoint == -1)
            {
                selTask.DeleteTask(-1);
                return;
            }

            selTask.MoveWaypointDelete(ixSlectedWaypoint);

            // The deleted index no longer names a waypoint, so selection and buttons are reset and
            // the tree highlight cleared.
            ixSlectedWaypoint = -1;

            btnUp.Enabled =
            btnDown.Enabled =
            btnDelete.Enabled = false;

            treeTasks.SelectedNode = null;

        }

        //--------------------------------------------------------------------
        //                        Serialization
        //--------------------------------------------------------------------


        public void SerializeTasks(String FileName)
        {
            // StreamWriter replaces any existing file; public fields are written, while private
            // and XmlIgnore members are skipped.
            XmlSerializer serializer = new XmlSerializer(typeof(CTasks));
            using (TextWriter writer = new StreamWriter(FileName))
                serializer.Serialize(writer, this);
        }




        //--------------------------------------------------------------------
        //                        Init
        //--------------------------------------------------------------------
        internal void InitTree(TreeView treeTasks, PropertyGrid taskGrid, Button buttonUp, Button buttonDown, Button buttonDel, CS.HeaderStrip hdrStrip, Form1 mf)
        {
            // Must run before SelectNode, UpdateTaskFonts or the button handlers, which use the
            // controls and fonts assigned here.
            this._mf = mf;
            this.treeTasks = treeTasks;

            for (int i = 0; i < TASKS_NR; i++)
            {
                task[i].AddTreeNode(treeTasks);
                Color c = task[i].Color;
                // A color whose ARGB value is 0, as an unset Color gives, gets a default that
                // varies red by index: task 3 gets (255, 30, Aqua.G, Aqua.B), and task 24 the
                // highest red, 240.
                if (c.ToArgb() == 0)
                {
                    task[i].Color = Color.FromArgb(255, i * 10, Color.Aqua.G, Color.Aqua.B);
                }
                // OnLoad runs after the node and color are set, once per task.
                task[i].OnLoad();
            }


            this.taskGrid = taskGrid;
            // Static back reference through which every CTask reaches this collection.
            CTask.tasks = this;
            btnUp = buttonUp;
            btnDown = buttonDown;
            btnDelete = buttonDel;

            // The tree's own font is used as the bold variant; the regular one strips Bold and the
            // underlined one adds Bold and Underline to it.
            treeFontBold = treeTasks.Font;
            treeFont = new Font(treeFontBold, treeFontBold.Style & ~FontStyle.Bold);
            treeFontBoldUnderline = new Font(treeFontBold, treeFontBold.Style | FontStyle.Bold | FontStyle.Underline);
            
            
            this.hdrStrip = hdrStrip;

            // Applies visibility and fonts for the initial selection, hiding all tasks but the
            // selected one.
            UpdateTaskFonts(false);
        }



        //----------------------------------------------
        //      Helper functions
        //----------------------------------------------
        public void UpdateTaskFonts(bool fMulitpleSelection)
        {
            // The selected task is always made visible; others are hidden unless multiple
            // selection keeps their current visibility. E.g. Ctrl-selecting task 3 while task 0 is
            // shown leaves both bold.
            for (int ixt = 0; ixt < task.Length; ixt++)
            {
                CTask t = task[ixt];
                if (ixt == ixSlectedTask)
                    t.Visible = true;
                else
                    if (!fMulitpleSelection)
                        t.Visible = false;
               
                //check font
                t.node.NodeFont = t.Visible ? treeFontBold : treeFont;

                // Overrides the bold/regular choice, so the point-and-click task is always
                // underlined whether or not it is visible.
                if (ixPointAndClickTask == ixt)
                    t.node.NodeFont = treeFontBoldUnderline;
            }

            treeTasks.Refresh();
        }

        internal int GetTaskIxFromNode(TreeNode tasknode)
        {
            // Only task nodes match, so a waypoint node also gives -1.
            for (int ixt = 0; ixt < task.Length; ixt++)
            {
                if (task[ixt].node == tasknode)
                    return ixt;
            }
            return -1;
        }

        internal void InsertWaypointFromNode(TreeNode waypointNode, PointEntry pe)
        {
            // SelectNode sets ixSlectedTask and ixSlectedWaypoint from the node; the insert uses
            // them as its target.
            SelectNode(waypointNode);
            if (ixSlectedTask == -1 && ixSlectedWaypoint == -1)
                return;

            CTask selTask = task[ixSlectedTask];
            // A task node leaves ixSlectedWaypoint at -1, and that value is passed on as the
            // insert position.
            selTask.InsertWaypoint(ixSlectedWaypoint, pe);

        }

        internal void UpdateStatistics()
        {
            foreach(CTask t in task)
                t.UpdateStatistics();
        }

        
        /// <summary>
        ///  On  treeView1 Node select event
        ///  Selects the node; a selected task becomes the point and click task (Ctrl keeps other tasks visible)
        /// </summary>
        /// <param name="treeNode">selected tree node</param>
        internal void AfterSelect(TreeNode treeNode)
        {
            // Only Ctrl alone counts; Ctrl+Shift compares unequal to Keys.Control and acts as a
            // plain click.
            bool fCtrlKeyDown = false;
            if (Control.ModifierKeys == Keys.Control)
            {
                fCtrlKeyDown = true;
            }
            SelectNode(treeNode);
                
            // Waypoint nodes select without changing the point-and-click task or task visibility.
            if (ixSlectedWaypoint == -1 && ixSlectedTask != -1)
            {
                ixPointAndClickTask = ixSlectedTask;
                ixPointAndClickTaskNode = treeNode;
                UpdateTaskFonts(fCtrlKeyDown);
            }

        }

        internal void OnSelectPointEntry(PointEntry pe)
        {
            // Points picked before any task node was chosen are ignored.
            if (ixPointAndClickTask == -1)     //check if task selected (first necessary)
                return;

            CTask pcTask = task[ixPointAndClickTask];
            
            // After the first waypoint the leg always follows the mouse; later ones also select
            // the new last waypoint and let the task decide.
            if (pcTask.InsertWaypoint(-1, pe))      //if true 1st waypoint
            {
                fMouseDrawTaskLeg = true;
            }
            else
            {
                ixSlectedWaypoint = pcTask.waypoints.Count - 1;
                fMouseDrawTaskLeg = pcTask.ShouldMouseDrawLeg();  
            }

            // Clears the status text once the point is added.
            _mf.Status("");
        }

        internal void OnMouseDownNoSelection(MouseEventArgs e)
        {
            // Stops the rubber-band leg, which also stops the FAI area and the right-click marker.
            fMouseDrawTaskLeg = false;
        }

        internal void FlipFAI()
        {
            // Only flips the side; the area is rebuilt on the other side on the next frame.
            fFAIAreaLeft = !fFAIAreaLeft;
        }
        
        internal void FAIOn(bool fOn)
        {
            fFAIAreaOff = !fOn;
        }

        //---------------------------------------------------------------
        //                   Right Mouse Button control
        //---------------------------------------------------------------
        internal bool OnCreateWaypointHereOpening(Point lastMousePoint)
        {
            // The marker point is kept only while a leg is being drawn; the return value reports
            // whether it was taken.
            if (fMouseDrawTaskLeg)
            {
                ptCreatedWaypoint = lastMousePoint;

                return true;
            }
            
            return false;
        }

        internal void OnCreateWaypointHereClosing()
        {
            // (0,0) is Point.Empty, so Render stops drawing the marker.
            ptCreatedWaypoint.X = ptCreatedWaypoint.Y = 0;
        }
    } //class

    /// <summary>
    /// Class to draw the FAI Area and triangle rendering
    /// </summary>
    public class CFAIArea
    {
        /// <summary>
        /// Back reference to the owning CTasks, read for the selection flags, the tooltip and the
        /// property grid.
        /// </summary>
        [XmlIgnore]
        CTasks tasks;

        [XmlIgnore]
        Microsoft.DirectX.Direct3D.Font areaFont;


        /// <summary>
        /// The font is fetched once here and reused for arc distance labels every frame.
        /// </summary>
        public CFAIArea(CTasks tasks)
        {
            this.tasks = tasks;
            areaFont = Fonts3D.GetFont(FONT_TYPE.SMALL);
        }


        /// <summary>
        /// Picks a base leg and an overlay by waypoint count. With 1 waypoint the base runs from it
        /// to the mouse; otherwise from waypoint 0 to 1. With 3, a tooltip shows the closed
        /// triangle; with 4, the area is off and a start-on-leg chord is shown. Then the
        /// rubber-band leg and, when still allowed, the FAI area are drawn.
        /// </summary>
        internal void Render(DrawArgs drawArgs, CTask T)
        {
            int col = T.Color.ToArgb();
            if (tasks.ixPointAndClickTask == -1) //no task selected at all
                return;

            bool fFAIAreaOn = !tasks.fFAIAreaOff;
            List<CTaskWpt> waypoints = T.waypoints;

            if (waypoints.Count == 0)
                return;

            Angle lat;
            Angle lon;
            drawArgs.WorldCamera.PickingRayIntersection(DrawArgs.LastMousePosition.X, DrawArgs.LastMousePosition.Y, out lat, out lon);
            //CAUTION: lat typ Angle
            if (Angle.IsNaN(lat))
                return;

            //get elevation of ground					
            Elevation ele = Elevation.FromFeet(Elevation.GetElevationAtFeet(lat.Degrees, lon.Degrees));
            double eleMeters = ele.AltitudeM;

            // The area floats at the first waypoint's elevation plus a configured offset, both in
            // feet, converted to whole metres.
            Elevation FAIele = Elevation.FromFeet(waypoints[0].elevation + Form1.wpConfig.FAIArea.ElevationFt);
            int FAIeleInt = (int)FAIele.AltitudeM;
            
            
            Line line = new Line(drawArgs.device);
            

            // The last waypoint starts the rubber-band leg and closes the triangle back to
            // waypoint 0.
            COORDINATE prevCoords = waypoints[waypoints.Count - 1].Position;
            Vector3 prevPosition = waypoints[waypoints.Count - 1].positionV3;

            COORDINATE mouseCoords = new COORDINATE();  //mouse pointer coords
            mouseCoords.dLat = lat.Degrees; mouseCoords.dLon = lon.Degrees;


            COORDINATE curCoords;
            COORDINATE meCoords;

            if (waypoints.Count == 1)
            {
                curCoords = waypoints[0].Position;
                meCoords = mouseCoords;
            }
            else
            {
                curCoords = waypoints[0].Position;
                meCoords = waypoints[1].Position;
            }

            
            if (waypoints.Count == 3)   //multiple task
            {
                uint distance = Tools.Distance(prevCoords, waypoints[0].Position);
                bool fDrawTriangle = Tools.IsFAITriangle(waypoints[1].legDistance, waypoints[2].legDistance, distance);
                uint triangleDistance  = waypoints[1].legDistance + waypoints[2].legDistance + distance;

                // Hit box 50×14 pixels around the task's first screen point; the tooltip shows
                // only while the mouse is inside it.
                Rectangle triangleStart = new Rectangle((int)T.FirstPoint.X - 8, (int)T.FirstPoint.Y - 10, 50, 14);
                if (triangleStart.Contains(new Point(DrawArgs.LastMousePosition.X , DrawArgs.LastMousePosition.Y)))
	            {
                    // The sum is the two stored legs plus the closing leg. E.g. 30,000 + 40,000 +
                    // 35,000 m gives "105.0km", prefixed "FAI triangle" when Tools.IsFAITriangle
                    // accepts the three legs.
                    tasks.tooltip.SetToolTip(Program.mf.window3D.worldWindow, 
                        String.Format("{0}: {1:f1}km",fDrawTriangle? "FAI triangle" : "Triangle",triangleDistance / 1000.0));
	            }
                else 
                {
                    tasks.tooltip.RemoveAll();
                }

            }

            if (waypoints.Count == 4)  //start on leg or triangle
            {
                // From 4 waypoints on the shaded area is never drawn; the base moves to waypoints
                // 1 and 3 for the chord.
                fFAIAreaOn = false;
                curCoords = waypoints[1].Position;
                meCoords = waypoints[3].Position;

                Rectangle startOnLeg = new Rectangle((int)T.FirstPoint.X - 8, (int)T.FirstPoint.Y - 10, 50, 14);
                if (startOnLeg.Contains(new Point(DrawArgs.LastMousePosition.X, DrawArgs.LastMousePosition.Y)))
                {
                    // The chord is shown only when the last waypoint is not named like the first.
                    if (waypoints[3].Name != waypoints[0].Name)
                    {
                        // The chord ends use the ground height under the mouse, not the FAI area
                        // altitude.
                        Vector3 v3c = MathEngine.SphericalToCartesian(curCoords.dLat, curCoords.dLon, eleMeters);
                        Vector3 v3me = MathEngine.SphericalToCartesian(meCoords.dLat, meCoords.dLon, eleMeters);

                        Vector3 projectedC = drawArgs.WorldCamera.Project(v3c);
                        Vector3 projectedMe = drawArgs.WorldCamera.Project(v3me);

                        Vector2[] startList = new Vector2[2];
                        startList[0].X = (int)projectedC.X;
                        startList[0].Y = (int)projectedC.Y;
                        startList[1].X = (int)projectedMe.X;
                        startList[1].Y = (int)projectedMe.Y;


                        line.Width = T.LineWidth;
                        line.Draw(startList, Color.Bisque);

                        // distanceTask is cumulative along the task, so this is the legs from
                        // waypoint 1 to 3. E.g. 90,000 - 20,000 = 70,000 m, plus a 30,000 m chord,
                        // shows 100.0 km.
                        uint distanceStart = waypoints[3].distanceTask - waypoints[1].distanceTask;
                        uint distanceMeCurrent = Tools.Distance(curCoords, meCoords);
                        uint distanceMeFirst = Tools.Distance(prevCoords, waypoints[0].Position);
                        uint totalChorddistanceMe = distanceStart + distanceMeCurrent;
                        // Total is the cumulative distance at the last waypoint plus the closing
                        // leg back to waypoint 0.
                        uint totalDistanceMe = waypoints[waypoints.Count - 1].distanceTask + distanceMeFirst;

                        bool fTriangle = Tools.IsFAITriangle(waypoints[2].legDistance,waypoints[3].legDistance, distanceMeCurrent);


                        tasks.tooltip.SetToolTip(Program.mf.window3D.worldWindow,
                            String.Format("{0}-Start On Leg: {1:f1}km (total {2:f1}km) ", 
                            fTriangle? "FAI triangle" : "Triangle",
                            totalChorddistanceMe /1000.0, totalDistanceMe / 1000.0));


                    }
                }
                else
                {
                    tasks.tooltip.RemoveAll();
                }
            }
            
            

            //mint 2 waypoints
            if (waypoints.Count > 4 || !tasks.fMouseDrawTaskLeg)
                fFAIAreaOn = false;


            //draw line from last waypoint to mouse position

            if (tasks.fMouseDrawTaskLeg)
            {
                // This runs after the area switch-off: more than 4 waypoints, or no leg following
                // the mouse, leaves no area. The property grid is refreshed only when the mouse
                // leg length changes, not every frame.
                uint distance = Tools.Distance(prevCoords, mouseCoords);
                if(distance != T.distFloatingLeg)
                {
                    T.distFloatingLeg = distance;
                    tasks.taskGrid.Refresh();
                }

                //get Vector3 of current waypoint
                Vector3 projectedC = drawArgs.WorldCamera.Project(prevPosition);
                // The last waypoint's stored 3D position is projected and rounded to pixels; the
                // other end is the raw mouse position.
                int projCX = (int)Math.Round(projectedC.X);
                int projCY = (int)Math.Round(projectedC.Y);

                Vector2[] lineList = new Vector2[2];
                lineList[0].X = projCX;
                lineList[0].Y = projCY;
                lineList[1].Y = DrawArgs.LastMousePosition.Y;
                lineList[1].X = DrawArgs.LastMousePosition.X;

                line.Width = T.LineWidth;
                line.Draw(lineList, col);
            }
            else
            {
                // With no leg following the mouse, the floating leg adds nothing to the task
                // distance.
                T.distFloatingLeg = 0;
            }

            if (fFAIAreaOn)
            {
                // The task's RGB is kept and the alpha byte replaced. E.g. opacity 0x50 and color
                // 0xFF1EFFFF give 0x501EFFFF.
                int color = (Form1.wpConfig.FAIArea.Opacity << 24) + (col & 0xffffff); // argb with configured opacity, color of FAI area
                // The sign picks the side of the base leg on which the arcs and the fan centre are
                // placed.
                int direction = tasks.fFAIAreaLeft ? 1 : -1;


                // Null means the base leg is shorter than 10 km and there is nothing to draw.
                FAIDisplay FAIarea = CreateFAIArea(drawArgs, direction, curCoords, meCoords, FAIeleInt, color);
                if (FAIarea != null)
                {
                    // Position-colored vertices with texturing off and no culling, so the fan
                    // shows from either side.
                    drawArgs.device.VertexFormat = CustomVertex.PositionColored.Format;
                    drawArgs.device.TextureState[0].ColorOperation = TextureOperation.Disable;
                    drawArgs.device.RenderState.CullMode = Cull.None;


                    // A triangle fan of N vertices has N - 2 triangles; vertex 0 is the fan
                    // centre.
                    drawArgs.device.DrawUserPrimitives(
                        PrimitiveType.TriangleFan,
                        FAIarea.aPosColored.Length - 2,
                        FAIarea.aPosColored);

                    //draw arcs



                    foreach (FAIDisplayArc item in FAIarea.displayArcs)
                    {
                        // Only arcs with two or more points can be drawn as a line.
                        if (item.aCoords.Length >= 2)
                        {
                            Vector2[] arcPoints = PrepareLine(drawArgs, item.aCoords, FAIeleInt);
                            line.Width = Form1.wpConfig.FAIArea.LineWidth;
                            line.Draw(arcPoints, col);
                            // The label goes at the arc's last point when the base leg's course is
                            // over π radians, else at its first.
                            int ixLabel = FAIarea.fLabelOnLeft ? arcPoints.Length - 1 : 0;
                            areaFont.DrawText(null, String.Format("{0}km", item.distanceKm),
                                        (int)(arcPoints[ixLabel].X), (int)(arcPoints[ixLabel].Y) - 6, T.Color);

                        }
                    }
                }

            }
            line.Dispose();


        }


        //-------------------------------------------------------
        // 
        // PrepareLine : convert polyline to Vector2
        //
        //-------------------------------------------------------

        private Vector2[] PrepareLine(DrawArgs drawArgs, COORDINATE[] aCoords, int altitude)
        {
            // Each coordinate is placed at the given altitude, projected to the screen and rounded
            // to whole pixels; output order matches input.
            Vector2[] line = new Vector2[aCoords.Length];

            for (int ix = 0; ix < aCoords.Length; ix++)
            {
                Vector3 V3 = MathEngine.SphericalToCartesian(aCoords[ix].dLat, aCoords[ix].dLon, altitude);

                Vector3 projected = drawArgs.WorldCamera.Project(V3);



                line[ix].X = (int)Math.Round(projected.X);
                line[ix].Y = (int)Math.Round(projected.Y);

            }
            return line;
        }

        //-------------------------------------------------------
        // 
        // CreateFAIArc : create coordinates for arc segment
        //
        //-------------------------------------------------------

        private List<COORDINATE> CreateFAIArc(int direction, uint distanceArc, COORDINATE C, COORDINATE B, COORDINATE MidBC, double a, double rCourseCB, bool fFillArc)
        {
            // Returns the points of one arc: where the apex of a triangle can sit when the base
            // leg a is fixed and the total perimeter is distanceArc. Totals of 750,000 m or more
            // use the large-triangle limits.
            uint limitA =  750000;

            bool fLargeTriangle = distanceArc < limitA ? false : true; 
            

            const float u0 = 0.25f;
            const float w0 = 0.28f;

            // Minimum share of the total any leg may have: 0.28, or 0.25 for large triangles.
            float C2 = fLargeTriangle ? u0 : w0;

            // c2 is the base leg's share of the total; u1 is each other leg's share when both are
            // equal. E.g. a = 50,000, total 120,000 gives c2 ≈ 0.4167, u1 ≈ 0.2917.
            float c2 = (float)(a / distanceArc);

            float u1 = (1 - c2) / 2;

            // Even equal remaining legs are below the minimum share, so no triangle of this total
            // exists and null is returned.
            if (u1 < C2)
                return null;

            List<COORDINATE> C_Arc = new List<COORDINATE>();

            float u2, u3;
            // For large triangles u2 starts at 0.25 and is raised so the third leg's share stays
            // at most 0.45.
            if (fLargeTriangle)
            {
                u2 = 0.25f;
                u3 = 1f - c2 - u2;

                if (u3 > 0.45f)
                {
                    u3 = 0.45f;
                    u2 = 1f - c2 - u3;
                }
            }
            else
                u2 = C2;

            // vsq is the height of the isosceles apex above the base midpoint, as a share of the
            // total; b turns it into metres. In the example, v ≈ 0.0417, vsq ≈ 0.204, b ≈ 24,495
            // m.
            float v = u1 * u1 - c2 * c2 / 4;
            double vsq = Math.Sqrt(v);

            // Angle at the base midpoint where the shorter side reaches its minimum share u2. In
            // the example W0 ≈ 0.078, so Y2 ≈ 0.078 rad and the arc spans about 1.492 to 1.649 rad
            // from the base course.
            double W0 = (u2 * u2 - c2 * c2 / 4 - v) / (-c2 * vsq);        //Y Axis

            double Y = Math.Acos(W0);
            double Y2 = Math.PI / 2 - Y;     //X Axis

            uint b = (uint)(vsq * distanceArc);         //line from C to B, unit in distance


            double a1 = (Math.PI / 2 - Y2); // from radian
            double b1 = (Math.PI / 2 + Y2);

            // Step of 2π/70 ≈ 0.0898 rad. A filled arc in the example adds points at 1.492 and
            // 1.582 plus the end at 1.649; an unfilled one gives only start and end.
            double W = 2 * Math.PI / 70;
            if (fFillArc)
            {
                for (double w = a1; (w < b1); w = w + W)
                {
                    C_Arc.Add(Tools.PointOnRadialFrom(MidBC, b, rCourseCB + direction * w));
                }
            }
            else
            {
                    // An unfilled arc is exactly two points, which CreateFAIArea reads as
                    // PartArc[0] and PartArc[1].
                    C_Arc.Add(Tools.PointOnRadialFrom(MidBC, b, rCourseCB + direction * a1));
            }
            
            
            // add end radial 
            C_Arc.Add(Tools.PointOnRadialFrom(MidBC, b, rCourseCB + direction * b1));

            return C_Arc;

        }


        //-------------------------------------------------------
        // 
        // CreateFAIArea
        //
        //-------------------------------------------------------
        private FAIDisplay CreateFAIArea(DrawArgs drawArgs, int direction,
            COORDINATE C1, COORDINATE C2, int altitude, int color)
        {
            //Distance from C to B in meters

            uint distance = Tools.Distance(C1, C2);
            // Base legs under 10 km give no area. Each arc point lies on a circle of radius b
            // around the base midpoint, at a course measured from the base course.
            if (distance < 10000)
                return null;

            FAIDisplay FAIarea = new FAIDisplay();
            FAIarea.displayArcs = new List<FAIDisplayArc>();
            List<COORDINATE> C_Area = new List<COORDINATE>();  //polygon
            List<COORDINATE> C_Area2 = new List<COORDINATE>();  //polygon second half

            double rCourseCB = Tools.TrueCourse(C1, C2);

            COORDINATE Mid = new COORDINATE();
            Mid.dLat = (C1.dLat + C2.dLat) / 2;
            Mid.dLon = (C1.dLon + C2.dLon) / 2;


            //middle arc

            uint r = distance * 100 / 44;
    

            //middle polygon
                uint a = (uint)(r * 0.17320508f);
            // r = distance / 0.44 is the smallest total where the base can still be a leg. a =
            // 0.1732·r ≈ √0.03·r is the isosceles apex height there, so M3 is the inner tip of the
            // area. E.g. 50,000 m gives r = 113,636 and a ≈ 19,681.
            COORDINATE M3 = Tools.PointOnRadialFrom(Mid, a, rCourseCB + direction * Math.PI / 2);
            C_Area.Add(M3);
            C_Area2.Insert(0, M3);

                //right biggest and last arc
            uint rMax = distance * 100 / 28;        //max distance for outer arc
            // rMax is the total where the base is 28% of it, e.g. 178,571 m for a 50 km base. From
            // a 196 km base on, the 25% large-triangle limit applies instead.
            if (rMax >= 700000)
                rMax = distance * 100 / 25;

            // The fan centre sits 32% of rMax out along the perpendicular, inside the area, so the
            // fan covers it.
            uint fanCenterDistance = (uint)(rMax * 0.32);
            COORDINATE fanCenter = 
                Tools.PointOnRadialFrom(Mid, fanCenterDistance, rCourseCB + direction * (Math.PI / 2));
              


                //all circles between mid polygon and outer arc
            uint stepDistance = 5000;      //round & FAI distances lines
            // Under 30 km the intermediate arcs are spaced 2.5 km apart instead of 5 km.
            if( distance < 30000)           //small multiple tasks
                stepDistance = 2500;


            uint arcDisLine = 10000;      //round and FAI distances lines
            // Labelled arcs thin out as the camera rises: 10 km apart up to 200,000, then 20, 50
            // and 100 km beyond 200,000, 450,000 and 1,000,000.
            if (drawArgs.WorldCamera.Altitude  > 1000000)
            {
                arcDisLine = 100000;
            }
            else if(drawArgs.WorldCamera.Altitude > 450000)
            {
                arcDisLine = 50000;
            }
            else if (drawArgs.WorldCamera.Altitude > 200000)
            {
                arcDisLine = 20000;
            }

            // Rounds r up to the next step: 113,636 with 5,000 steps gives 115,000, and arcs run
            // 115,000 to 175,000 below rMax.
            uint di1 = (r / stepDistance + 1) * stepDistance;        //rounded distance

            for (uint dis = di1; dis < rMax; dis = dis + stepDistance)
            {
                List<COORDINATE> PartArc;
                // Only totals that are multiples of the label spacing get a full drawn arc; in the
                // example 120,000 to 170,000 are labelled and 115,000 is not.
                bool fLabelArc = dis % arcDisLine == 0;
                PartArc = CreateFAIArc(direction,dis, C1, C2, Mid, distance, rCourseCB, fLabelArc);
                if (PartArc != null)
                {
                    if (fLabelArc)
                    {
                        FAIDisplayArc displayArc = new FAIDisplayArc();
                        displayArc.aCoords = PartArc.ToArray();
                        displayArc.distanceKm = dis / 1000;
                        FAIarea.displayArcs.Add(displayArc);
                        //add boundary arc to area polygon
                        C_Area.Add(displayArc.aCoords[0]);
                        // Start points are appended going out and end points are inserted at the
                        // front, so C_Area2 runs back inward on the other side.
                        C_Area2.Insert(0, displayArc.aCoords[displayArc.aCoords.Length - 1]);
                    }
                    else
                    {
                        C_Area.Add(PartArc[0]);
                        C_Area2.Insert(0, PartArc[1]);
                    }
                }
            } // for

            
            //last arc
            List<COORDINATE> outerArc = CreateFAIArc(direction, rMax, C1, C2, Mid, distance, rCourseCB, true);
            // After the left edge comes the full outer arc at rMax, then the right edge back to
            // M3, closing the outline.
            C_Area.AddRange(outerArc);
            C_Area.AddRange(C_Area2);

            FAIarea.aCoordsArea = C_Area.ToArray();


            //Draw this polygon as independent area
            //first point is in the middle
            FAIarea.aPosColored = new CustomVertex.PositionColored[FAIarea.aCoordsArea.Length + 1];

                // Vertex 0 is the fan centre and vertex ix + 1 holds outline point ix, so the
                // array is one longer than the outline.
                Vector3 V0 = MathEngine.SphericalToCartesian(fanCenter.dLat, fanCenter.dLon, altitude);
                FAIarea.aPosColored[0].X = V0.X;
                FAIarea.aPosColored[0].Y = V0.Y;
                FAIarea.aPosColored[0].Z = V0.Z;
                FAIarea.aPosColored[0].Color = color;
           
            for (int ix = 0; ix < FAIarea.aCoordsArea.Length; ix++)
            {
                Vector3 V3 = MathEngine.SphericalToCartesian(FAIarea.aCoordsArea[ix].dLat, FAIarea.aCoordsArea[ix].dLon, altitude);

                FAIarea.aPosColored[ix + 1].X = V3.X;
                FAIarea.aPosColored[ix + 1].Y = V3.Y;
                FAIarea.aPosColored[ix + 1].Z = V3.Z;
                FAIarea.aPosColored[ix + 1].Color = color;                
            }


            // Courses above π put labels at the arc's last point, the other end from the base
            // course direction.
            FAIarea.fLabelOnLeft = (rCourseCB > Math.PI);

            return FAIarea;
        }


        /// <summary>
        /// Arc in FAI Area display list
        /// </summary>
        class FAIDisplayArc
        {
            /// <summary>
            /// Total perimeter of this arc in whole km (integer division), shown as its label.
            /// </summary>
            public uint distanceKm;
            public COORDINATE[] aCoords;
        }

        /// <summary>
        /// Render FAI Area
        /// </summary>
        class FAIDisplay
        {
            /// <summary>
            /// aCoordsArea is the closed outline; aPosColored is the same ring with the fan centre
            /// prepended, ready for drawing.
            /// </summary>
            public COORDINATE[] aCoordsArea;
            public List<FAIDisplayArc> displayArcs;
            public CustomVertex.PositionColored[] aPosColored;
            public bool fLabelOnLeft;  
        }

       

    }
}
