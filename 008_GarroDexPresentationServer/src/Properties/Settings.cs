using System.Configuration;

namespace GarroDex.Presentation.Server.Properties
{
    /// <summary>
    /// User settings of the dialogs, kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Whether the scanner settings of the range finder dialog are expanded.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsLlpSettingsExpanded
        {
            get { return (bool)this[nameof(IsLlpSettingsExpanded)]; }
            set { this[nameof(IsLlpSettingsExpanded)] = value; }
        }
    }
}
