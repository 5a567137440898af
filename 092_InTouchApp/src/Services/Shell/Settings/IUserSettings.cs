/*
 * User settings held as a shell service: a dismiss-hides-instead-of-close toggle, an auto-update
 * notifications toggle, the custom jump items and the main page filter options.
 */
using System.Collections.Generic;
using InTouch.App.Flow.Presentation.MainPage.Streams;
using InTouch.App.Services.Shell.JumpLists;

namespace InTouch.App.Services.Shell.Settings;

public interface IUserSettings : IShellService
{
    bool DismissHideInsteadOfClose { get; set; }

    bool AutoUpdateNotifications { get; set; }
    
    IEnumerable<CustomJumpItem> JumpItems { get; set; }

    IEnumerable<AppFilterOption> FilterOptions { get; set; }
}
