/*
 * Describes a dialog button: automation id, content, command, a default flag and a user access
 * control flag.
 */
using System.Windows.Input;

namespace InTouch.App.ViewModels;

internal interface IButtonViewModel
{
    string AutomationId { get; }
    string Content { get; }

    ICommand Command { get; }

    bool ShowUserAccessControl { get; }

    bool IsDefault { get; }
}
