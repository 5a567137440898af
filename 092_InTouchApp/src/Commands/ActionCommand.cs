/*
 * Adapts a parameterless Action, with an optional Func<bool> guard, to ICommand. The command
 * parameter is ignored by both, and CanExecuteChanged fires only when RaiseCanExecuteChanged is
 * called.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace InTouch.App.Commands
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

		/// <summary>
		/// With no guard supplied, the command is always executable.
		/// </summary>
		[DebuggerStepThrough]
		public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

		/// <summary>
		/// Вызывается когда нужно обновить CanExecute
		/// </summary>
		public event EventHandler CanExecuteChanged;

		[DebuggerStepThrough]
		public void Execute(object parameter)
		{
			_execute();
		}

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
