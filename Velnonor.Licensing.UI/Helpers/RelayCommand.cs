using System;
using System.Windows.Input;

namespace Velnonor.Licensing.UI.Helpers
{
    /// <summary>
    /// A command that runs the given action; always enabled.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute) => _execute = execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
