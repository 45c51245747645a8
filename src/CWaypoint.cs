/*
 * Draws one waypoint as a 3-pixel point at its coordinates on a sphere of radius m_Altitude, then,
 * with the camera at or below 400000, its identifier in blue at the projected cartesianPoint.
 * Returns the label's screen rectangle or AvDb.RectEmpty, and draws nothing when the Waypoints
 * switch in Form1.wpConfig is off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using Font = Microsoft.DirectX.Direct3D.Font;

namespace ALRITRA
{
    /// <summary>
    /// Renderable Waypoint object
    /// </summary>
    /// 
    public class CWaypoint : CVfrBase
    {
        public const int m_Elevation = 2000;
        public ushort m_index;

        /// <summary>
        /// Static, so every waypoint's point is drawn on the same sphere; the value is passed to
        /// SphericalToCartesian as the radius.
        /// </summary>
        public static float m_Altitude;

        [Category("Waypoint")]
        public string Position
        {
            get
            {
                return m_C.ToString();
            }
            set
            {// readonly, no inline edit
            }
        }
        [Category("Waypoint")]
        public string Identifier
        {
            get
            {
                return m_IDENT;
            }
            set
            {
                // readonly, no inline edit
            }
        }


        public Rectangle Render(WorldWind.DrawArgs drawArgs, Vector3 cartesianPoint)
        {
            bool showTextAndIcon = drawArgs.WorldCamera.Altitude <= 400000;

            if (!Form1.wpConfig.Navaids.Waypoints) return AvDb.RectEmpty; 

            // The label follows the projected cartesianPoint, while the point is built from m_C
            // and m_Altitude, so the two positions come from different sources.
            Vector3 screenPoint = drawArgs.WorldCamera.Project(cartesianPoint);

            Font font;

            CustomVertex.PositionColored[] points = new CustomVertex.PositionColored[1];

            Vector3 vIn = MathEngine.SphericalToCartesian(m_C.dLat, m_C.dLon, m_Altitude);

            points[0].X = vIn.X;
            points[0].Y = vIn.Y;
            points[0].Z = vIn.Z;
            points[0].Color = Color.Bisque.ToArgb();

            // The larger point size applies only to this one draw and is then set back to 1.
            drawArgs.device.RenderState.PointSize = 3f;
            drawArgs.device.DrawUserPrimitives(PrimitiveType.PointList, 1, points);
            drawArgs.device.RenderState.PointSize = 1f;

            font = Fonts3D.GetFont(FONT_TYPE.MEDIUM);

            string Ident = m_IDENT;

            // The point is already drawn, so above 400000 the waypoint shows as a point without a
            // label.
            if (!showTextAndIcon) return AvDb.RectEmpty;

            Rectangle r = font.MeasureString(null, Ident, 0, Color.Blue);

            // The projected point becomes the label's top-left corner; the text is not centred.
            int ix = (int)Math.Round(screenPoint.X);
            int iy = (int)Math.Round(screenPoint.Y);

            r.Offset(ix, iy);
            font.DrawText(null, Ident, ix, iy, Color.Blue);

            return r;
        }
    }
}
