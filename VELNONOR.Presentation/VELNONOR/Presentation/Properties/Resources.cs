/*
 * Reads the window chrome tool tip texts from this assembly's embedded resource table. One
 * ResourceManager is made on first use and shared by all the text properties. Each property looks
 * up its own key in the culture stored in Culture, or in the current UI culture while Culture is
 * null.
 */
using System.Globalization;
using System.Resources;

namespace VELNONOR.Presentation.Properties
{
    /// <summary>
    /// The texts of the suite's window chrome (caption button tool tips), shared by the apps' translations.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        /// <summary>
        /// The base name must match the embedded resource's namespace and file name, or the lookups
        /// fail.
        /// </summary>
        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("VELNONOR.Presentation.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        /// <summary>
        /// A key missing from the table gives null instead of an exception.
        /// </summary>
        public static string Window_CloseButton_Tooltip => ResourceManager.GetString("Window_CloseButton_Tooltip", resourceCulture);

        public static string Window_MaximizeButton_Tooltip => ResourceManager.GetString("Window_MaximizeButton_Tooltip", resourceCulture);

        public static string Window_MinimizeButton_Tooltip => ResourceManager.GetString("Window_MinimizeButton_Tooltip", resourceCulture);

        public static string Window_RestoreButton_Tooltip => ResourceManager.GetString("Window_RestoreButton_Tooltip", resourceCulture);
    }
}
