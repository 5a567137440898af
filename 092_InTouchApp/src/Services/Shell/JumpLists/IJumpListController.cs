using InTouch.DTO;

namespace InTouch.App.Services.Shell.JumpLists;

/// <summary>
/// Configures the Windows Jumplist taskbar controller.
/// </summary>
public interface IJumpListController : IShellService
{
    /// <summary>
    /// Rebuilds the jump list without adding a recent item; UpdateRecentItemsWith puts one first.
    /// </summary>
    void RefreshJumpList();

    /// <summary>
    /// Repopulates recent and custom items by providing a given recent item to be added in the beginning of the list.
    /// </summary>
    /// <param name="app">Application item to be added in the beginning of the recent items list.</param>
    void UpdateRecentItemsWith(InTouch.DTO.App app);
}
