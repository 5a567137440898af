/*
 * Holds the current UI culture, announces changes, and lists selectable cultures keyed by display
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace InTouch.FullUninstallerApp.Services;

public interface ICultureProvider
{
    CultureInfo Culture { get; set; }

    event EventHandler CultureChanged;

    IDictionary<string, CultureInfo> AvailableCultures { get; }
}
