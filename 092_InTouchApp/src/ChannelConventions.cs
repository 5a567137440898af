/*
 * Holds the release channel names, their translation keys and display colours, and decides which
 * channels a profile may use. Both dictionaries compare keys case-insensitively, so "stable" finds
 * the Stable entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using InTouch.Conventions;

namespace InTouch.App
{
    internal class ChannelConventions
    {
        public static string Stable => "Stable";
        public static string EAP => "EAP";
        public static string Sprint => "Sprint";
        public static string Nightly => "Nightly";
        /// <summary>
        /// The display text differs from the member name, so lookups must use "Latest Working".
        /// </summary>
        public static string Unstable => "Latest Working";
        /// <summary>
        /// Order matters: IsAllowed takes the first three entries, Stable, EAP and Sprint.
        /// </summary>
        public static IReadOnlyList<string> Channels { get; } = new[] { Stable, EAP, Sprint, Nightly, Unstable };

        public static Dictionary<string, string> TranslationKey { get; } = new(System.StringComparer.InvariantCultureIgnoreCase)
        {
            { Stable, "ChannelTranslations_Stable" },
            { EAP, "ChannelTranslations_EAP" },
            { Sprint, "ChannelTranslations_Sprint" },
            { Nightly, "ChannelTranslations_Nightly" },
            { Unstable, "ChannelTranslations_Unstable" },
        };

        public static Dictionary<string, Color> Colors { get; } = new(System.StringComparer.InvariantCultureIgnoreCase)
        {
            { Stable, Color.FromRgb(103, 174, 110) },
            { EAP, Color.FromRgb(225, 160, 0) },
            { Sprint, Color.FromRgb(221, 120, 8) },
            { Nightly, Color.FromRgb(215, 67, 18) },
            { Unstable, Color.FromRgb(198, 67, 24) },
        };

        /// <summary>
        /// VRED allows only Stable. Maya limits the app named InTouchService.ShortName to the first
        /// three channels and allows any channel for other apps. Other profiles allow everything.
        /// For example, Maya with that app and "nightly" gives false.
        /// </summary>
        public static bool IsAllowed(InTouchProfile profile, string app, string channel)
        {
            return profile switch
            {
                InTouchProfile.AutodeskVRED => string.Equals(channel, Stable, System.StringComparison.InvariantCultureIgnoreCase),
                InTouchProfile.AutodeskMaya => !string.Equals(app, InTouchService.ShortName, System.StringComparison.InvariantCultureIgnoreCase)
                                               || Channels.Take(3).Contains(channel, System.StringComparer.InvariantCultureIgnoreCase),
                _ => true
            };
        }
    }
}
