/*
 * Draws one radio navigation aid on the globe as an icon at its projected screen point, with its
 * identifier beside it, and returns the label's screen rectangle or AvDb.RectEmpty when no text is
 * drawn. The icon textures, their size and the sprite are static, loaded by the first Render
 * through Initialize and shared by every instance. Whether the aid appears at all depends on its
 * type code and the matching Navaids switch in Form1.wpConfig. The label is added only when the
 * camera is at or below 400000.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using WorldWind;
using WorldWind.Renderable;
using Font = Microsoft.DirectX.Direct3D.Font;

namespace ALRITRA
{
    /// <summary>
    /// Renderable VOR object
    /// </summary>
    /// 
    public class CNavaid : CVfrBase
    {
        public double m_Frequency;
        public ushort m_Type;

        /// <summary>
        /// Static, so the first Render of any navaid loads the textures and sprite for all of them;
        /// Initialize itself does not check this flag, so calling it directly again loads new
        /// objects and replaces the shared ones.
        /// </summary>
        private static bool m_fInitialized;

        public short m_Elevation;

        private static Texture m_TextureVOR;
        private static Texture m_TextureNDB;
        private static Rectangle m_spriteSize;
        private static Sprite m_sprite;

        public ushort m_index;


        public void Initialize(WorldWind.DrawArgs drawArgs)
        {
            m_TextureVOR = WorldWind.ImageHelper.LoadIconTexture(drawArgs.device, Path.Combine(Form1.IconsPath, "VOR.png"));
            m_TextureNDB = WorldWind.ImageHelper.LoadIconTexture(drawArgs.device, Path.Combine(Form1.IconsPath, "NDB.png"));


            // The size is read from the VOR texture's top surface and also serves as source
            // rectangle and centre for NDB icons, so NDB icons are drawn with the VOR icon's
            // dimensions.
            using (Surface pSurface = m_TextureVOR.GetSurfaceLevel(0))
            {
                SurfaceDescription desc = pSurface.Description;
                m_spriteSize = new Rectangle(0, 0, desc.Width, desc.Height);
            }
            // Create a new sprite object to render and scale the icon texture
            m_sprite = new Sprite(drawArgs.device);

            m_fInitialized = true;
        }

        public Rectangle Render(WorldWind.DrawArgs drawArgs, Vector3 cartesianPoint)
        {
            if (!m_fInitialized) 
            {
                Initialize(drawArgs);
            }

            bool showTextAndIcon = true;

            // This flag gates only the label: above 400000 the icon is still drawn, but Render
            // returns AvDb.RectEmpty before measuring or drawing any text.
            bool showTextOnly = drawArgs.WorldCamera.Altitude <= 400000;

            // Type codes 5, 7 and 9 select the NDB texture and the NDB switch; every other value
            // is treated as a VOR.
            bool NDB = (m_Type == 5 || m_Type == 7 || m_Type == 9);

            if (NDB)
            {
                if (!Form1.wpConfig.Navaids.NDB) return AvDb.RectEmpty;
            }
            else
            {
                if (!Form1.wpConfig.Navaids.VOR) return AvDb.RectEmpty;
            }

            Vector3 screenPoint = drawArgs.WorldCamera.Project(cartesianPoint);

            Font font;
            
            
            
            if (showTextAndIcon && m_sprite != null)
            {

                // Use medium font size
                font = Fonts3D.GetFont(FONT_TYPE.MEDIUM);
                Texture icontype = NDB? m_TextureNDB : m_TextureVOR         ;

                m_sprite.Begin(SpriteFlags.AlphaBlend);
                // Passing half the icon size as the sprite centre places the middle of the icon on
                // the projected point.
                m_sprite.Draw(icontype,
                    m_spriteSize,
                    new Vector3(m_spriteSize.Width / 2, m_spriteSize.Height / 2, 0),
                    new Vector3(screenPoint.X, screenPoint.Y, 0),
                    Color.White);

                // change x and  y to where to put the text:

                screenPoint.X += m_spriteSize.Width / 2 + 4;

                m_sprite.End();
            }
            else
            {
                font = Fonts3D.GetFont(FONT_TYPE.MEDIUM);                
            }

            if (!showTextOnly) return AvDb.RectEmpty;

            string Ident = AvDb.NavaidNames[m_index];

            Rectangle r = font.MeasureString(null, Ident, m_textFormat, Color.Blue);

            // Raising the point by half the measured text height centres the label vertically on
            // the icon.
            screenPoint.Y -= r.Height / 2;

            if (!showTextAndIcon)
            {
                screenPoint.X -= r.Width / 2;
            }

            int ix = (int)Math.Round(screenPoint.X);
            int iy = (int)Math.Round(screenPoint.Y);

            // Offsetting the measured rectangle by the draw position turns it into the label's
            // screen bounds, which Render returns.
            r.Offset(ix, iy);
            font.DrawText(null, Ident, ix, iy, Color.Blue);

            return r;
        }

        /// <summary>
        /// Text alignment
        /// </summary>
        private static DrawTextFormat m_textFormat = DrawTextFormat.None;

    }
}
