/*
 * Manages the set of open IGC flight logs and keeps three views of them in step: a file combo box
 * whose item 0 is a summary entry, a grid with one row per flight, and the 3D world's render list.
 * Opening a file reads it into a Log, gives it a cycling colour, then adds a grid row, a combo
 * entry and a docked Statistics window. Closing reverses those steps. Playback, colouring, camera
 * and print commands act on all flights when the summary entry is selected, or only on the flight
 * whose file name matches the selection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Schema;

namespace ALRITRA
{
    /// <summary>
    /// Each open flight is tracked by one LOGDESCRIPTOR in openLogs, matched to the combo box by
    /// its full file name and to the grid by its row object.
    /// </summary>
    public class LogManager
    {
        ToolStripComboBox btnFiles;
        ToolStripComboBox btnColoring;
        DataGridView flightGridView;
        public List<LOGDESCRIPTOR> openLogs;

        /// <summary>
        /// Colours are handed out in turn as files open; ixlogColor is the next one to use and
        /// wraps to 0 after the last entry.
        /// </summary>
        public static Color[] logColors = new Color[] {
            Color.Red,  Color.Blue, Color.Green, Color.HotPink, Color.Indigo, Color.Lavender };
        public static int ixlogColor = 0;
        string selectedFlight;
        /// <summary>
        /// Index 0 is the summary entry, so a value of 0 makes the playback methods act on every
        /// open flight.
        /// </summary>
        int selectedFlightIx;
        public int selectedColoringIx;
        WorldWind.WorldWindow worldWindow;
        WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
        string sModel;

        public LogManager(ToolStripComboBox btnColoring, ToolStripComboBox btnFiles, DataGridView flightGridView, WorldWind.WorldWindow worldWindow, WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel, string sModel)
        {
            this.dockPanel = dockPanel;
            this.worldWindow = worldWindow;
            this.btnFiles = btnFiles;
            this.btnColoring = btnColoring;
            this.flightGridView = flightGridView;
            this.sModel = sModel;
            openLogs = new List<LOGDESCRIPTOR>();
        }

        public void btnFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectedFlight = (string)btnFiles.SelectedItem;
        }


        /// <summary>
        /// The combo index is cast straight to LogColoring, so the item order must match the enum
        /// order; every log then recomputes its coordinates to apply the new colouring.
        /// </summary>
        internal void OnSelectedIndexChangedColoring()
        {
            selectedColoringIx = btnColoring.SelectedIndex;
            Log.logColoring = (LogColoring)btnColoring.SelectedIndex;
            foreach (var od in openLogs)
            {
                od.log.ToXYZ();
            }
        }

        /// <summary>
        /// Gives the camera to the first remaining log, or takes it off the glider when no log is
        /// open, so that exactly one log or none holds it.
        /// </summary>
        public void ReassignCamera()
        {
            foreach (LOGDESCRIPTOR od in openLogs)
            {
                od.log.Inter.IHaveCamera = false;
            }
            if (openLogs.Count > 0)
            {
                openLogs[0].log.Inter.IHaveCamera = true;
            }
            else
            {
                worldWindow.DrawArgs.WorldCamera.CameraOnGlider = false;

            }
        }

        /// <summary>
        /// Turns off the flag on every other log, so only the given log keeps the camera.
        /// </summary>
        private void CameraFollow(Log log)
        {
            foreach (LOGDESCRIPTOR od in openLogs)
            {
                if (od.log == log)
                {
                    od.log.Inter.IHaveCamera = true;
                }
                else
                {
                    od.log.Inter.IHaveCamera = false;
                }
            }
        }

        public void CloseLogFile()
        {
            // Item 0 is the summary entry, so fewer than two items means no flight file is listed.
            if (btnFiles.Items.Count < 2)
            {
                return;
            }
            string selectedFlight = btnFiles.SelectedItem.ToString();
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (logData.fileName == selectedFlight)
                {
                    // Read before the log is removed, because ReassignCamera only looks at logs
                    // still in openLogs.
                    bool bIHaveCamera = logData.log.Inter.IHaveCamera;
                    flightGridView.Rows.Remove(logData.logRow);
                    // Removing from the list being enumerated is only valid because of the break
                    // below; continuing the foreach would throw.
                    openLogs.Remove(logData);
                    if (bIHaveCamera)
                    {
                        ReassignCamera();
                    }
                    logData.stats.Close();
                    // Cancels a running optimisation only when it is working on the file being
                    // closed.
                    if (Form1.browserOLC.hdrFile.HeaderText == logData.log.FileName &&
                        Form1.browserOLC.fOptimizationInProgress == true)
                    {
                        Form1.browserOLC.bwkClassic.CancelAsync();
                    }
                    worldWindow.CurrentWorld.RenderableObjects.Remove(logData.log);
                    btnFiles.Items.Remove(selectedFlight);
                    Program.mf.AdjustWindow3DSplitter();
                    // After removal, Count - 1 is the number of flight entries left; with two
                    // flights open and one closed, this reads "1 files.".
                    btnFiles.Items[0] = String.Format("{0} files.", btnFiles.Items.Count - 1);
                    btnFiles.SelectedIndex = 0;
                    flightGridView.ClearSelection();
                    if (btnFiles.Items.Count == 1)
                    {
                        // Restarts the colour cycle once no flights remain, so the next file
                        // opened gets the first colour again.
                        ixlogColor = 0;
                    }
                    break;
                }
            }
        }


        public void OpenLogFile(String FileName)
        {
            // The extension is lowercased, so ".IGC" is accepted too; any other extension is
            // ignored without a status message.
            string sExt = Path.GetExtension(FileName).ToLower();
            if (sExt != ".igc")
                return;
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                // Duplicates are found by exact full-path string comparison.
                if (logData.fileName == FileName)
                {
                    Program.mf.Status(String.Format("Flight {0} is already open!", FileName));
                    return;
                }
            }
            LOGDESCRIPTOR descriptor = new LOGDESCRIPTOR();
            string[] row;
            row = new string[13];
            // The grid row is created before the Log is built, so the descriptor already holds its
            // row; both failure paths below remove it again.
            int index = flightGridView.Rows.Add(row);
            descriptor.fileName = FileName;
            // For example, with ixlogColor at 5 this takes Lavender, the index becomes 6, and it
            // wraps to 0.
            Color c = logColors[ixlogColor++];
            if (ixlogColor >= logColors.Length)
                ixlogColor = 0;
            descriptor.logRow = flightGridView.Rows[index];
            flightGridView.ClearSelection();
            
            descriptor.log = new Log(worldWindow, descriptor, sModel, c.ToArgb());
            try
            {
                if (descriptor.log.ReadLog(FileName))
                {
                    Program.mf.Status(String.Format("{0} read OK.", FileName));
                }
                else
                {
                    Program.mf.Status(String.Format("Reading of {0} failed.", FileName));
                    // On failure the descriptor is never added to openLogs or the combo box, so
                    // only the grid row needs undoing.
                    descriptor.log.Dispose();
                    flightGridView.Rows.Remove(descriptor.logRow);
                    return;
                }
                worldWindow.CurrentWorld.RenderableObjects.Add(descriptor.log);

            }
            catch (Exception E)
            {
                Program.mf.Status(String.Format("Reading of {0} failed. {1}", FileName, E.Message));
                descriptor.log.Dispose();
                flightGridView.Rows.Remove(descriptor.logRow);
                return;
            }


            descriptor.logRow.Cells[0].Style.BackColor = c;
            Form1.wpConfig.AddToMostRecentFlights(FileName);
            // FileName is full name

            int ix = btnFiles.Items.Add(descriptor.fileName);
            // Because item 0 is the summary, the new item's index equals the number of files
            // listed; the first file gets index 1.
            btnFiles.Items[0] = String.Format("{0} files.", ix);

            // A lone flight is selected directly; once several are open, the summary entry is
            // selected so commands reach all of them.
            if (ix == 1)
            {
                btnFiles.SelectedIndex = ix;
            }
            else
            {
                btnFiles.SelectedIndex = 0;
            }
            descriptor.stats = new Statistics(descriptor);
            descriptor.stats.RefreshStats();
            // Taken after RefreshStats so the time zone comes from the freshly computed
            // statistics.
            descriptor.TimeZone = descriptor.stats.tz;


            descriptor.stats.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
            descriptor.log.ShowFirstFix();
            // In segment colouring the coordinates are recomputed as soon as the file is loaded.
            if (Log.logColoring == LogColoring.SEGMENTS)
            {
                descriptor.log.ToXYZ();
            }
            // Added only after reading and setup succeed, so every entry in openLogs has a log, a
            // row and a statistics window.
            openLogs.Add(descriptor);

            Program.mf.AdjustWindow3DSplitter();
            Program.mf.window3D.Show();
            if (Program.mf.window3D.glider != null)
            {
                worldWindow.CurrentWorld.RenderableObjects.Remove(Program.mf.window3D.glider);
                Program.mf.window3D.glider = null;        // do not dispose here as it may still be being rendered in a separate thread
            }
        }

        internal void OnFormClosing()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                logData.stats.Close();
            }
        }

        /// <summary>
        /// Refreshes windows that are already visible and re-docks those that were closed.
        /// </summary>
        internal void OnBtnClickStatisctics()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (logData.stats.Visible)
                {
                    logData.stats.RefreshStats();
                }
                else
                {
                    logData.stats.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
                }
            }
        }

        internal void OnBtnClickPrintStats()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                logData.stats.Print();
            }
        }


        /// <summary>
        /// When the summary entry is selected no file name matches, so the camera stays on the log
        /// that already holds it.
        /// </summary>
        internal void OnSelectedItemChanged()
        {
            selectedFlight = (string)btnFiles.SelectedItem;
            selectedFlightIx = btnFiles.SelectedIndex;
            if (openLogs.Count != 0)
            {
                foreach (LOGDESCRIPTOR logData in openLogs)
                {
                    if (selectedFlight == logData.fileName)
                    {
                        CameraFollow(logData.log);
                        break;
                    }
                }
            }
        }

        internal void Play()
        {
            // With nothing open this runs the open-file handler, and any flight it loads is then
            // played by the loop below.
            if (openLogs.Count == 0)
            {
                Program.mf.openToolStripMenuItem_Click(null, null);
            }
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                // Index 0 plays every flight; otherwise the loop stops at the first flight whose
                // name matches.
                if (selectedFlightIx == 0)
                {
                    logData.log.Play();
                }
                else if (logData.fileName == selectedFlight)
                {
                    logData.log.Play();
                    break;
                }
            }
        }

        internal void Pause()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (selectedFlightIx == 0)
                {
                    logData.log.Pause();
                }
                else if (logData.fileName == selectedFlight)
                {
                    logData.log.Pause();
                    break;
                }
            }
        }

        public void PlaybackStop()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (selectedFlightIx == 0)
                {
                    logData.log.PlaybackStop();
                }
                else if (logData.fileName == selectedFlight)
                {
                    logData.log.PlaybackStop();
                    break;
                }
            }
        }
        internal void PlaybackBack()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (selectedFlightIx == 0)
                {
                    logData.log.PlaybackBack();
                }
                else if (logData.fileName == selectedFlight)
                {
                    logData.log.PlaybackBack();
                    break;
                }
            }
        }
        internal void PlaybackForward()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (selectedFlightIx == 0)
                {
                    logData.log.PlaybackForward();
                }
                else if (logData.fileName == selectedFlight)
                {
                    logData.log.PlaybackForward();
                    break;
                }
            }
        }

        /// <summary>
        /// Hit-tests the last mouse position against each glider's screen rectangle; the first hit
        /// selects that flight in the combo box and grid, and true tells the caller the click was
        /// used.
        /// </summary>
        internal bool OnMouseDown()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (logData.log.Inter.glider.rectGlider.Contains(WorldWind.DrawArgs.LastMousePosition))
                {
                    btnFiles.SelectedItem = logData.fileName;
                    flightGridView.CurrentCell = logData.logRow.Cells[1];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the combo entry whose flight owns the grid's current row.
        /// </summary>
        internal void OnRowSelectionChanged()
        {
            int ixSelected = flightGridView.CurrentRow.Index;
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                if (logData.logRow == flightGridView.CurrentRow)
                {
                    btnFiles.SelectedItem = logData.fileName;
                }
            }

        }

        /// <summary>
        /// Recomputes every log's coordinates so the new vertical exaggeration takes effect.
        /// </summary>
        internal void OnVerticalExagerationChange()
        {
            foreach (LOGDESCRIPTOR logData in openLogs)
            {
                logData.log.ToXYZ();
            }
        }

        /// <summary>
        /// Ties one open flight to its parsed log, statistics window, grid row and the time zone
        /// taken from its statistics.
        /// </summary>
        public class LOGDESCRIPTOR
        {
            public string fileName;
            public Statistics stats;
            public Log log;
            public DataGridViewRow logRow;
            public int TimeZone;
        }
    }
}
