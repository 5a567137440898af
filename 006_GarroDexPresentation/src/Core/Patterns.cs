using System;
using System.Windows.Input;

namespace GarroDex.Presentation.Core.Patterns
{
    /// <summary>
    /// A command that runs an action, when its guard (if any) allows.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute) : this(execute, null)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        /// <summary>
        /// Makes bound controls ask CanExecute again.
        /// </summary>
        public void RequeryCanExecute()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// A command that runs an action with its parameter, when its guard (if any) allows.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return TryConvert(parameter, out var value) && (_canExecute == null || _canExecute(value));
        }

        public void Execute(object parameter)
        {
            if (TryConvert(parameter, out var value) && (_canExecute == null || _canExecute(value)))
            {
                _execute(value);
            }
        }

        public void RequeryCanExecute()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// A parameter of another type (a slider's double for an int command, text for an enum) is
        /// converted; none gives the default. One that does not convert (a text box holding no
        /// number) cannot execute.
        /// </summary>
        private static bool TryConvert(object parameter, out T value)
        {
            value = default(T);
            if (parameter == null)
            {
                return true;
            }

            if (parameter is T typed)
            {
                value = typed;
                return true;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                value = type.IsEnum
                    ? (T)Enum.Parse(type, parameter.ToString())
                    : (T)System.Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
            {
                return false;
            }
        }
    }
}
