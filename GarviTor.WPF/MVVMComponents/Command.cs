using System;
using System.Windows.Input;

namespace GarviTor.WPF.MVVMComponents
{
    /// <summary>
    /// Command that runs an action; always enabled.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action m_Action;

        public Command(Action action)
        {
            m_Action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => m_Action?.Invoke();
    }

    /// <summary>
    /// Command that runs an action on its parameter (e.g. the event arguments of the event bound to it).
    /// </summary>
    public class Command<T> : ICommand
    {
        private readonly Action<T> m_Action;

        public Command(Action<T> action)
        {
            m_Action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => parameter == null || parameter is T;

        public void Execute(object parameter) => m_Action?.Invoke(parameter is T value ? value : default);
    }
}
