using System;
using System.Windows.Input;
using UtilitiesWindows;

namespace UserInterfaceLibrary.WindowServices
{
    /// <summary>
    /// One button of a multi-option dialog: its label and what it does.
    /// </summary>
    public class ActionWithLabel
    {
        public string Label { get; }

        public Action Action { get; }

        /// <summary>The button's command: runs the action.</summary>
        public ICommand Command => new GenericCommand(Action);

        public ActionWithLabel(string label, Action action)
        {
            Label = label;
            Action = action;
        }
    }
}
