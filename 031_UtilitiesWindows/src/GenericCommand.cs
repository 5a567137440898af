/*
 * Implements a WPF command that runs a typed action and is enabled only while every registered
 * predicate accepts the parameter; its change notification is carried by CommandManager's global
 * requery event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace UtilitiesWindows
{
    public class GenericCommand<T> : ICommand
    {
        private readonly Action<T> m_execute = null;

        public GenericCommand(Action<T> execute) : this(execute, null) { }

        private readonly List<Predicate<T>> m_canExecute = new List<Predicate<T>>();
        public GenericCommand(Action<T> execute, Predicate<T> canExecute)
        {
            m_execute = execute;
            if (canExecute != null)
            {
                m_canExecute.Add(canExecute);
            }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicates TrueForAll returns true, so the command is then always enabled;
            // the parameter must be castable to T.
            return m_canExecute.TrueForAll(p => p((T)parameter));
        }

        public void Execute(object parameter)
        {
            m_execute?.Invoke((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void RaiseCanExecuteChanged()
        {
            // Dispatching to the application's UI thread lets this be called from any thread.
            Application.Current.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
        }

        public void AddCanExecute(Predicate<T> can_execute)
        {
            if(can_execute != null)
            {
                // Added predicates combine with the existing ones as a logical AND.
                m_canExecute.Add(can_execute);
            }
        }
    }
}
