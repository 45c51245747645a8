using System;
using WorldWind;
using Font = Microsoft.DirectX.Direct3D.Font;

namespace ALRITRA
{
    /// <summary>
    /// Hands out the Direct3D fonts of the 3D labels. Window3D creates it once the device exists;
    /// GetFont may be called before that (SuaConfigAll and CFAIArea are built early) and then
    /// creates the fonts without a device.
    /// </summary>
    public class Fonts3D
    {
        static Font[] fonts;

        public Fonts3D(DrawArgs drawArgs)
        {
            CreateFonts(drawArgs.device);
        }

        public static Font GetFont(FONT_TYPE type)
        {
            if (fonts == null)
                CreateFonts(null);
            return fonts[(int)type];
        }

        static void CreateFonts(Microsoft.DirectX.Direct3D.Device device)
        {
            fonts = new Font[2];
            fonts[(int)FONT_TYPE.SMALL] = new Font(device, new System.Drawing.Font("Arial", 8.0f));
            fonts[(int)FONT_TYPE.MEDIUM] = new Font(device, new System.Drawing.Font("Arial", 10.0f, System.Drawing.FontStyle.Bold));
        }
    }
}
