using System.Reflection;

namespace UtilitiesLib
{
    public static class ApplicationInformation
    {
        /// <summary>
        /// Attempts to the application title from the entry assembly.
        /// </summary>
        /// <returns>Returns the read output.</returns>
        public static string GetExecutingAssemblyTitle()
        {
            // Starts as an empty string, so callers get an empty title rather than null when the
            // entry assembly has no title attribute.
            string applicationTitle = string.Empty;
            GetExecutingAssemblyTitle(ref applicationTitle);

            return applicationTitle;
        }

        /// <summary>
        /// Attempts to the application title from the entry assembly.
        /// </summary>
        /// <param name="applicationTitle">Stores the read output.</param>
        /// <returns>Returns a success flag.</returns>
        public static bool GetExecutingAssemblyTitle(ref string applicationTitle)
        {
            // GetEntryAssembly returns null when called from unmanaged code, and the next line
            // would then throw rather than return false.
            Assembly executing = Assembly.GetEntryAssembly();
            object[] attributes = executing.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                AssemblyTitleAttribute titleAttribute = attributes[0] as AssemblyTitleAttribute;
                if (titleAttribute != null)
                {
                    applicationTitle = titleAttribute.Title;
                    return true;
                }
            }

            return false;
        }
    }
}
