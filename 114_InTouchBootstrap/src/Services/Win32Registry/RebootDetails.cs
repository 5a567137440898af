using InTouch.Bootstrap.Services.InstallSession;
using GDPR.Ux;
using System.Collections.Generic;

namespace InTouch.Bootstrap.Services.Win32Registry
{
    /// <summary>
    /// Adds new details required for Setup when Windows restarts
    /// </summary>
    public class RebootDetails
    {
        /// <summary>
        /// Values kept across a reboot so a resumed setup can restore the language, the mode, the
        /// GDPR choice and the selected apps.
        /// </summary>
        public int Language { get; set; }
        /// <summary>
        /// Flag the reboot page to show once Setup was resumed
        /// </summary>
        public int RebootPage { get; set; }
        public SetupMode Mode { get; set; }
        public GDPRResult GDPR { get; set; }
        public IReadOnlyCollection<string> SelectedApps { get; set; }
    }
}
