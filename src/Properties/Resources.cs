/*
 * Supplies the bitmaps that toolbar, menu and button code reads, such as the Delete and Pocket PC
 * button images set in BrowserTasks.Designer.cs. Every property calls Blank, so each read builds a
 * new empty 16x16 Bitmap.
 */
using System.Drawing;

namespace ALRITRA.Properties
{
    /// <summary>
    /// The toolbar and menu bitmaps. Each one is a blank 16x16 placeholder image.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Because a new object is made on every read, two reads of the same property never share
        /// one Bitmap, and each caller holds its own.
        /// </summary>
        static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }

        internal static Bitmap Properties { get { return Blank(); } }
        internal static Bitmap Localizar { get { return Blank(); } }
        internal static Bitmap World { get { return Blank(); } }
        internal static Bitmap pda { get { return Blank(); } }
        internal static Bitmap Statistics { get { return Blank(); } }
        internal static Bitmap refresh { get { return Blank(); } }
        internal static Bitmap help { get { return Blank(); } }
        internal static Bitmap Zoomin_1 { get { return Blank(); } }
        internal static Bitmap Zoomout_1 { get { return Blank(); } }
        internal static Bitmap Clock { get { return Blank(); } }
        internal static Bitmap DeleteHS { get { return Blank(); } }
        internal static Bitmap printer { get { return Blank(); } }
        internal static Bitmap ARROWOLC { get { return Blank(); } }
    }
}
