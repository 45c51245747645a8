/*
 * Keeps per-user settings through ApplicationSettingsBase: window placement, the active pane, the
 * start position and the glider offsets. All code shares the one synchronized instance returned by
 * Default. Saving has a set order. Once SetMainForm has been given a form, Save first calls that
 * form's SaveSettings and only then persists with the base Save, so any values the form assigns to
 * these properties during that call go into the same write.
 */
using System.Configuration;
using System.Drawing;

namespace ALRITRA.Properties
{
    /// <summary>
    /// Per-user program settings: window placement, the active PC browser pane, the start
    /// position of the camera and the glider model's attitude offsets.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so that its property reads and writes are locked for
        /// use from several threads. Every caller of Default gets this same object, which is made
        /// once when the class is first used.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Stays null until SetMainForm is called. While it is null, Save writes only the values
        /// already held.
        /// </summary>
        Form1 mainForm;

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Keeps the main form, so that saving first takes the camera position from it.
        /// </summary>
        public void SetMainForm(Form1 mf)
        {
            mainForm = mf;
        }

        public override void Save()
        {
            if (mainForm != null)
            {
                mainForm.SaveSettings();
            }
            base.Save();
        }

        /// <summary>
        /// The default string is parsed by Point's type converter, which gives X 40 and Y 40 while
        /// no user value is stored yet.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("40, 40")]
        public Point ScreenLocation
        {
            get
            {
                // The indexer returns object, so each getter unboxes with an exact-type cast. A
                // stored value of another type throws InvalidCastException instead of being
                // converted.
                return ((Point)(this["ScreenLocation"]));
            }
            set
            {
                this["ScreenLocation"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("850, 640")]
        public Size Size
        {
            get
            {
                return ((Size)(this["Size"]));
            }
            set
            {
                this["Size"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public int ActivePane
        {
            get
            {
                return ((int)(this["ActivePane"]));
            }
            set
            {
                this["ActivePane"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("39")]
        public float StartLatitude
        {
            get
            {
                return ((float)(this["StartLatitude"]));
            }
            set
            {
                this["StartLatitude"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("-119.5")]
        public float StartLongitude
        {
            get
            {
                return ((float)(this["StartLongitude"]));
            }
            set
            {
                this["StartLongitude"] = value;
            }
        }

        /// <summary>
        /// This is the only double among the numeric settings, because the other start values and
        /// the glider offsets are float. Assigning it to a float needs an explicit cast.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("5000000")]
        public double StartAltitude
        {
            get
            {
                return ((double)(this["StartAltitude"]));
            }
            set
            {
                this["StartAltitude"] = value;
            }
        }

        /// <summary>
        /// Yaw, pitch and roll all default to 0, so the three offsets read as zero until a user
        /// value is saved.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public float GliderOffsetYaw
        {
            get
            {
                return ((float)(this["GliderOffsetYaw"]));
            }
            set
            {
                this["GliderOffsetYaw"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public float GliderOffsetPitch
        {
            get
            {
                return ((float)(this["GliderOffsetPitch"]));
            }
            set
            {
                this["GliderOffsetPitch"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public float GliderOffsetRoll
        {
            get
            {
                return ((float)(this["GliderOffsetRoll"]));
            }
            set
            {
                this["GliderOffsetRoll"] = value;
            }
        }
    }
}
