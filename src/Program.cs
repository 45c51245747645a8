/*
 * Starts the application by creating the main form, which other classes reach through mf, and runs
 * its message loop while timing how long startup takes.
 */
using System;
using System.Windows.Forms;

namespace ALRITRA
{
    static class Program
    {
        public static Form1 mf;
        public static DateTime DTStart;
        public static TimeSpan TSpan;
        public static String HelpFile="WP3D.chm";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            DTStart = DateTime.Now;
            mf = new Form1();
            // TSpan holds the time since DTStart; it is measured again just before Run, so the
            // later value replaces this one.
            TSpan = DateTime.Now - DTStart;
            Properties.Settings.Default.SetMainForm(mf);
            Application.EnableVisualStyles();
            TSpan = DateTime.Now - DTStart;
            Application.Run(mf);
        }
    }
}
