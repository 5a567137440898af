/*
 * Builds, once at type initialization, the full paths of the two help entry pages, each in a Help
 * folder beside this assembly, both as a neutral page and as a page inside a lowercase
 * current-culture subfolder.
 */
using System.Globalization;
using System.IO;
using System.Reflection;

namespace GarroDex.Presentation
{
    public static class HelpPaths
    {
        private const string QuantumXSeriesHelpBaseDirectory = "Help";

        private const string TorraRiaMaxHelpBaseDirectory = "Help";

        public static string QuantumXSeriesHelpFile { get; } =
            Path.Combine(
                Path.GetDirectoryName(typeof(HelpPaths).Assembly.Location),
                QuantumXSeriesHelpBaseDirectory,
                "index.html");

        /// <summary>
        /// A culture named de-DE yields &lt;assembly folder&gt;\Help\de-de\index.html; the culture
        /// is read only once, so a later culture change does not alter the path.
        /// </summary>
        public static string QuantumXSeriesHelpFileCurrentCulture { get; } =
            Path.Combine(
                Path.GetDirectoryName(typeof(HelpPaths).Assembly.Location),
                QuantumXSeriesHelpBaseDirectory,
                CultureInfo.CurrentCulture.Name.ToLower(),
                "index.html");

        public static string TorraRiaMaxHelpFile { get; } =
            Path.Combine(
                Path.GetDirectoryName(typeof(HelpPaths).Assembly.Location),
                TorraRiaMaxHelpBaseDirectory,
                "index.html");

        public static string TorraRiaMaxHelpFileCurrentCulture { get; } =
            Path.Combine(
                Path.GetDirectoryName(typeof(HelpPaths).Assembly.Location),
                TorraRiaMaxHelpBaseDirectory,
                CultureInfo.CurrentCulture.Name.ToLower(),
                "index.html");
    }
}
