using System.Configuration;

namespace Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties
{
    /// <summary>
    /// The user's settings, kept between starts by Save()
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The folder last chosen for firmware files
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SelectedFolder
        {
            get { return (string)this["SelectedFolder"]; }
            set { this["SelectedFolder"] = value; }
        }
    }
}
