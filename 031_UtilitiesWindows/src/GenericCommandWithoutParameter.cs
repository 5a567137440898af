/*
 * Wraps a parameterless Action as a WPF ICommand that is always enabled and ignores the command
 * parameter. Its change notification is tied to the CommandManager's requery event.
 */
using System;
using System.Windows.Input;

namespace UtilitiesWindows
{
    /// <summary>
    /// ICommand for actions that take no parameter; it can always execute.
    /// </summary>
    public class GenericCommand : ICommand
    {
        private readonly Action m_execute;

        public GenericCommand(Action execute)
        {
            m_execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null action makes Execute do nothing instead of throwing.
            m_execute?.Invoke();
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
