using System;
using System.Windows.Input;

namespace InTouch.Bootstrap.WPF
{
    /// <summary>
    /// An ICommand built from delegates; a missing predicate means it can always execute.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        { }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// The parameter is cast to T, so a parameter of the wrong type throws
        /// InvalidCastException.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public event EventHandler CanExecuteChanged
        {
            // Tied to CommandManager, so CanExecute is checked again only when WPF requeries or
            // InvalidateRequerySuggested is called.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter) => _execute.Invoke((T)parameter);
    }
}
