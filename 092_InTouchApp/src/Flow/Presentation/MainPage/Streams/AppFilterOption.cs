using System;

namespace InTouch.App.Flow.Presentation.MainPage.Streams;

/// <summary>
/// Filter option
/// </summary>
[Serializable]
public enum AppFilterOption
{
    /// <summary>
    /// Unknown is 0, so an unset filter reads as Unknown.
    /// </summary>
    Unknown,

    Installed,
    All
}
