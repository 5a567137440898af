using System;
using System.Linq;
using System.Windows;

namespace VELNONOR.Presentation
{
    /// <summary>
    /// Applies one of the suite's colour themes to an application: its resource dictionary replaces
    /// the theme that was applied before.
    /// </summary>
    public static class ThemeManager
    {
        private const string ThemesFolder = "/VELNONOR.Presentation;component/Themes/";

        public static void ApplyTheme(Application application, string theme)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            if (string.IsNullOrWhiteSpace(theme)) throw new ArgumentException("A theme name is required.", nameof(theme));

            var source = new Uri($"pack://application:,,,{ThemesFolder}{theme.ToLowerInvariant()}.xaml", UriKind.Absolute);
            var dictionaries = application.Resources.MergedDictionaries;

            foreach (var applied in dictionaries.Where(d => d.Source != null && d.Source.OriginalString.Contains(ThemesFolder)).ToList())
            {
                dictionaries.Remove(applied);
            }

            dictionaries.Add(new ResourceDictionary { Source = source });
        }
    }
}
