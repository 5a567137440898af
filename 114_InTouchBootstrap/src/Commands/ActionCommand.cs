/*
 * Adapts a parameterless action, plus an optional predicate, to ICommand, ignoring the command
 * parameter in both calls. Listeners only re-query CanExecute when RaiseCanExecuteChanged is
 * called explicitly.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace InTouch.Bootstrap.Commands
{
    public class ActionCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public ActionCommand(Action execute) : this(execute, null) { }

        public ActionCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;
        public event EventHandler CanExecuteChanged;
        [DebuggerStepThrough]
        public void Execute(object parameter) => _execute();

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
