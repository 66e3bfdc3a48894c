using System.Configuration;

namespace Syvilin.Bat1.Ui.Properties
{
    /// <summary>
    /// Per-user settings, saved in the user's own configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings) Synchronized(new Settings());

        /// <summary>
        /// The chosen SwLanguage as its number; 0 until a language is chosen.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public byte SwLanguage
        {
            get { return (byte) this["SwLanguage"]; }
            set { this["SwLanguage"] = value; }
        }
    }
}
