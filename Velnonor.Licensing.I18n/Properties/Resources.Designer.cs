using System.Globalization;
using System.Resources;

namespace Velnonor.Licensing.I18n.Properties
{
    /// <summary>
    /// Strings of Resources.resx, in the current UI culture unless <see cref="Culture"/> is set.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("Velnonor.Licensing.I18n.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string General_LicenseManager => ResourceManager.GetString("General_LicenseManager", Culture);

        public static string General_OpenLicenseManager => ResourceManager.GetString("General_OpenLicenseManager", Culture);

        public static string General_OpenLicenseManager_ToolTip => ResourceManager.GetString("General_OpenLicenseManager_ToolTip", Culture);

        public static string General_Exit => ResourceManager.GetString("General_Exit", Culture);
    }
}
