/*
 * Implements ICommand in two ways. RelayCommand runs a parameterless action and keeps its own
 * CanExecuteChanged handler list, which fires only when RaiseCanExecuteChanged is called.
 * RelayCommand<T> casts the command parameter to T, and its CanExecuteChanged forwards to
 * CommandManager.RequerySuggested, so WPF's global requery reaches it. RelayCommandOld fixes T to
 * object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Calretec.Controls.Commands
{
	public class RelayCommand : ICommand
	{
		private readonly Func<bool>? _canExecute;
		private readonly Action _execute;

		public RelayCommand(Action execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool>? canExecute)
		{
			_execute = execute ?? throw new System.ArgumentNullException("execute");
			_canExecute = canExecute;
		}

		private EventHandler CanExecuteChangedHandlers;
		public event EventHandler? CanExecuteChanged
		{
			// A lock-free add. If another thread replaces the field between the read and the
			// CompareExchange, the returned value differs from existing, and the loop retries with
			// the newer list.
			add
			{
				EventHandler handlers = CanExecuteChangedHandlers;
				while (true)
				{
					EventHandler existing = handlers;
					EventHandler updated = (EventHandler)Delegate.Combine(existing, value);
					handlers = System.Threading.Interlocked.CompareExchange(ref CanExecuteChangedHandlers, updated, existing);
					if (handlers == existing)
						break;
				}
			}

			// Removes a handler with the same retry loop as add, so concurrent adds and removes
			// are not lost.
			remove
			{
				EventHandler handlers = CanExecuteChangedHandlers;
				while (true)
				{
					EventHandler existing = handlers;
					EventHandler updated = (EventHandler)Delegate.Remove(existing, value);
					handlers = System.Threading.Interlocked.CompareExchange(ref CanExecuteChangedHandlers, updated, existing);
					if (handlers == existing)
						break;
				}
			}
		}

		/// <summary>
		/// Copies the field to a local first, so a concurrent removal cannot turn it null between
		/// the check and the call.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			var handler = CanExecuteChangedHandlers;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#region ICommand

		public bool CanExecute(object? parameter)
		{
			// The parameter is ignored. With no predicate the command is always executable.
			return (_canExecute == null || _canExecute());
		}

		public void Execute(object? parameter)
		{
			_execute();
		}

		#endregion
	}

	public class RelayCommandOld : RelayCommand<object>
	{
		public RelayCommandOld(Action<object> execute)
			: base(execute)
		{ }

		public RelayCommandOld(Action<object> execute, Predicate<object>? canExecute)
			: base(execute, canExecute)
		{ }
	}

	public class RelayCommand<T> : ICommand
	{
		private readonly Predicate<T>? _canExecute;
		private readonly Action<T> _execute;

		public RelayCommand(Action<T> execute)
			: this(execute, null)
		{ }

		public RelayCommand(Action<T> execute, Predicate<T>? canExecute)
		{
			_execute = execute ?? throw new System.ArgumentNullException("execute");
			_canExecute = canExecute;
		}

		public event EventHandler? CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <summary>
		/// InvalidateRequerySuggested asks every RequerySuggested subscriber to requery, not only
		/// the handlers of this command.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			CommandManager.InvalidateRequerySuggested();
		}

		#region ICommand

		public bool CanExecute(object? parameter)
		{
			// A null parameter is passed as default(T), since casting null to a value-type T would throw.
			return (_canExecute == null || _canExecute(parameter == null ? default(T)! : (T)parameter));
		}

		public void Execute(object? parameter)
		{
			// Null maps to default(T), as in CanExecute. A non-null parameter that is not a T
			// fails at the cast.
			_execute(parameter == null ? default(T)! : (T)parameter);
		}

		#endregion
	}
}
