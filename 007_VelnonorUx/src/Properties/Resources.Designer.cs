using System.Globalization;
using System.Resources;

namespace Velnonor.Ux.Properties
{
    /// <summary>
    /// Strings of the control library, read from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager ??= new ResourceManager("Velnonor.Ux.Properties.Resources", typeof(Resources).Assembly);
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string IpAddressControl_GeneralError
        {
            get { return ResourceManager.GetString("IpAddressControl_GeneralError", Culture); }
        }

        internal static string IpAddressControl_InvalidInputValue
        {
            get { return ResourceManager.GetString("IpAddressControl_InvalidInputValue", Culture); }
        }
    }
}
