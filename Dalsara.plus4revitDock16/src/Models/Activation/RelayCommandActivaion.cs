/*
 * ICommand wrapping an action and a predicate. Bound controls learn that CanExecute may have
 * changed only when RaiseCanExecuteChanged is called, since nothing else raises the event.
 */
using System;
using System.Windows.Input;

namespace Dalsara.plus4revitDock16.Models.Activation
{
	public class RelayCommandActivaion : ICommand
	{
		private readonly Action _TargetExecuteMethod;
		private readonly Func<bool> _TargetCanExecuteMethod;

		/// <summary>
		/// Without a predicate the command is always executable.
		/// </summary>
		public RelayCommandActivaion(Action executeMethod) : this(executeMethod, () => { return true; })
		{
		}

		public RelayCommandActivaion(Action executeMethod, Func<bool> canExecuteMethod)
		{
			_TargetExecuteMethod = executeMethod;
			_TargetCanExecuteMethod = canExecuteMethod;
		}

		public void RaiseCanExecuteChanged()
		{
            _CanExecuteChanged(this, EventArgs.Empty);
		}

		#region ICommand Members

		/// <summary>
		/// Returns false when no action was given; otherwise the predicate decides.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			if (_TargetExecuteMethod != null)
			{
				return _TargetCanExecuteMethod();
			}

			return false;
		}

        /// <summary>
        /// Starts with a no-op handler, so raising the event never meets a null delegate, even with
        /// no subscribers.
        /// </summary>
        private EventHandler _CanExecuteChanged = (o, e) => { };

        public event EventHandler CanExecuteChanged
		{
			add
			{
				_CanExecuteChanged += value;
			}
			remove
			{
				_CanExecuteChanged -= value;
			}
		}

		/// <summary>
		/// Calls the action without checking CanExecute first.
		/// </summary>
		public void Execute(object parameter)
		{
			if (_TargetExecuteMethod != null)
			{
				_TargetExecuteMethod();
			}
		}

		#endregion
	}
}
