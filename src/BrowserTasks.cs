using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ALRITRA
{
    /// <summary>
    /// Docked task panel: the task tree, the property grid of the selected task or turnpoint,
    /// and the buttons that reorder, delete and send tasks.
    /// </summary>
    public partial class BrowserTasks : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        Form1 _mf;
        public CTasks tasks;
        string tasksFile = Path.Combine(Form1.ConfigPath, "Settings_Tasks.xml");

        public BrowserTasks(Form1 mainForm)
        {
            _mf = mainForm;
            InitializeComponent();
            // The tasks are built once the 3D window has loaded, whether or not this panel is ever
            // shown: saved tasks with legs compute their lines from AvDb's world.
            _mf.window3D.Load += new EventHandler(Window3D_Load);
        }

        private void Window3D_Load(object sender, EventArgs e)
        {
            // On a first run, or with an unreadable file, the 25 empty tasks are used.
            XmlSerializer serializer = new XmlSerializer(typeof(CTasks));
            try
            {
                FileStream fs = new FileStream(tasksFile, FileMode.Open);
                tasks = (CTasks)serializer.Deserialize(fs);
                fs.Close();
            }
            catch (Exception)
            {
                tasks = new CTasks();
            }

            tasks.InitTree(treeTasks, taskGrid, buttonUp, buttonDown, buttonDelete, headerStripDetails, _mf);
            AvDb.SetTasks(tasks);
        }

        /// <summary>
        /// Writes the user's tasks; the optimiser's tasks past the first TASKS_NR are left out.
        /// </summary>
        public void SaveTasks()
        {
            CTask[] all = tasks.task;
            Array.Resize(ref tasks.task, CTasks.TASKS_NR);
            tasks.SerializeTasks(tasksFile);
            tasks.task = all;
        }

        public void FlipFAI()
        {
            tasks.FlipFAI();
        }

        public void FAIOn(bool fOn)
        {
            tasks.FAIOn(fOn);
        }

        public void OnVerticalExagerationChange()
        {
            foreach (CTask t in tasks.task)
                t.OnLoad();
            tasks.UpdateStatistics();
        }

        /// <summary>
        /// Removes the optimiser's tasks, which are kept after the first TASKS_NR tasks.
        /// </summary>
        public void ResetOptimizedTasks()
        {
            for (int i = CTasks.TASKS_NR; i < tasks.task.Length; i++)
                tasks.task[i].node.Remove();
            Array.Resize(ref tasks.task, CTasks.TASKS_NR);
        }

        /// <summary>
        /// Appends an optimiser's task to the task list and computes its statistics, which the
        /// caller reads right after.
        /// </summary>
        public void InsertOptimizedTask(CTask.OPTIMIZEDFOR optimizedFor, CTask t)
        {
            t.optimization = optimizedFor;
            t.Visible = true;
            Array.Resize(ref tasks.task, tasks.task.Length + 1);
            tasks.task[tasks.task.Length - 1] = t;
            t.AddTreeNode(treeTasks);   // also updates the statistics
            t.OnLoad();
            tasks.UpdateTaskFonts(true);
        }

        private void treeTasks_AfterSelect(object sender, TreeViewEventArgs e)
        {
            tasks.AfterSelect(e.Node);
        }

        private void treeTasks_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(CAirport)) || e.Data.GetDataPresent(typeof(CUserWpt)))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// An airport or user waypoint dragged from the globe goes into the task (or before the
        /// turnpoint) it is dropped on.
        /// </summary>
        private void treeTasks_DragDrop(object sender, DragEventArgs e)
        {
            PointEntry pe = new PointEntry();
            if (e.Data.GetDataPresent(typeof(CAirport)))
                pe.obj = e.Data.GetData(typeof(CAirport));
            else
                pe.obj = e.Data.GetData(typeof(CUserWpt));
            // The drag starts on the globe's mouse down, which also stored the point's position.
            pe.cartesianPoint = AvDb.GetSelectedPointEntryCartesianPoint();

            TreeNode node = treeTasks.GetNodeAt(treeTasks.PointToClient(new Point(e.X, e.Y)));
            tasks.InsertWaypointFromNode(node, pe);
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            tasks.OnButtonUp();
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            tasks.OnButtonDown();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            tasks.OnButtonDelete();
        }

        private void taskGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            CTask t = tasks.GetSelectedTask();
            if (t != null)
                t.UpdateStatistics();
        }

        private void buttonPPC_Click(object sender, EventArgs e)
        {
            // The file is written first, so the device gets the tasks as they are now.
            SaveTasks();
            string fileName = Path.Combine(Form1.pocketPC.GetMyDocuments(), Path.GetFileName(tasksFile));
            Form1.pocketPC.FileToPPC(tasksFile, fileName, true);
        }
    }
}
