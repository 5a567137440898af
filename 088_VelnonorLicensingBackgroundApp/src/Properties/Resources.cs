using System.Drawing;

namespace Velnonor.Licensing.BackgroundApp.Properties
{
    /// <summary>
    /// Resources of the Licensing Manager: the tray icon.
    /// </summary>
    internal static class Resources
    {
        internal static Icon LicensingManager
        {
            get
            {
                using var stream = typeof(Resources).Assembly.GetManifestResourceStream("Velnonor.Licensing.BackgroundApp.Properties.LicensingManager.ico")!;
                return new Icon(stream);
            }
        }
    }
}
