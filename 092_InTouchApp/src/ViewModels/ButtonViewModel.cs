/*
 * Immutable description of a dialog button: the constructor copies its five arguments into
 * get-only properties, so a button's text, command and flags are fixed once it is built.
 */
#region

using System.Windows.Input;

#endregion

namespace InTouch.App.ViewModels
{
    internal sealed class ButtonViewModel : IButtonViewModel
    {
        #region Constructors

        public ButtonViewModel(
            string automationId, string content, ICommand command, bool showUserAccessControl, bool isDefault)
        {
            // No argument is checked, so null identifiers, text or commands pass straight through
            // to the properties.
            AutomationId = automationId;
            Content = content;
            Command = command;
            ShowUserAccessControl = showUserAccessControl;
            IsDefault = isDefault;
        }

        #endregion

        #region Properties

        public string AutomationId { get; }

        public string Content { get; }

        public ICommand Command { get; }

        public bool ShowUserAccessControl { get; }

        public bool IsDefault { get; }

        #endregion
    }
}
