using System.Collections.Generic;

namespace InTouch.Configurations.Client.Services.Configurations
{
    /// <summary>
    /// Applications starts as an empty list and has no setter, so it is never null.
    /// </summary>
    public class GlobalApplicationSettings
    {
        public GlobalApplicationSettings()
        {
            Applications = new List<ApplicationSettings>();
        }
        /// <summary>
        /// Settings by InTouch Application
        /// </summary>
        public List<ApplicationSettings> Applications { get; }
    }
    public class ApplicationSettings
    {
        /// <summary>
        /// InTouch Application Name (e.g. "MxAdministrator", "HistorianInfo", or "InTouchInfo")
        /// </summary>
        public string? ApplicationName { get; set; }
        /// <summary>
        /// Application-wide Opt-in flag (true: Opt-in, false: Opt-out)
        /// </summary>
        public bool OptIn { get; set; }
        /// <summary>
        /// Application feature-based opt-in settings
        /// </summary>
        public IEnumerable<FeatureOptIn> FeatureOptIn { get; }
        public ApplicationSettings()
        {
            FeatureOptIn = new List<FeatureOptIn>();
        }
    }
    public class FeatureOptIn
    {
        /// <summary>
        /// Feature identifier (e.g. for MxAdministrator can be "MxServices", which is the service account for the API architecture)
        /// </summary>
        public string? FeatureId { get; set; }
        /// <summary>
        /// Feature opt-in flag (true: Opt-in, false: Opt-out)
        /// </summary>
        public bool OptIn { get; set; }
    }

    public static class ConfigurationNames
    {
        /// <summary>
        /// These values are keys in the global settings JSON, and renaming one leaves entries
        /// stored under the old key unread. Culture holds the LCID that LanguageClient writes as a
        /// number.
        /// </summary>
        public static string Culture = "Culture";
        public static string ApplicationSettings = "Settings";
    }
}
