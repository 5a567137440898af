/*
 * Holds the current CultureInfo, raises CultureChanged for listeners, and lists available cultures
 * keyed by string.
 */
using System.Globalization;

namespace InTouch.Bootstrap.Services.Translations
{
    public interface ICultureProvider
    {
        CultureInfo Culture { get; set; }

        event EventHandler CultureChanged;

        IDictionary<string, CultureInfo> AvailableCultures { get; }
    }
}
