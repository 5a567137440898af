using System.Globalization;
using System.Resources;

namespace LocalisationLib
{
    /// <summary>
    ///   Messages of the renderers. Reads the strings of Rendering.resx.
    /// </summary>
    public class Rendering
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("LocalisationLib.Rendering", typeof(Rendering).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to The resolution must be greater than zero..
        /// </summary>
        public static string RESOLUTION_MUST_BE_GREATER_THAN_ZERO => ResourceManager.GetString("RESOLUTION_MUST_BE_GREATER_THAN_ZERO", Culture);
    }
}
