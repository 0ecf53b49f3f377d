/*
 * Wraps a delegate so WPF command bindings can run it; the binding's CommandParameter reaches the
 * action unchanged.
 */
using System;
using System.Windows.Input;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    /// <summary>
    /// ICommand that passes the command parameter to its action; always enabled.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers are discarded because CanExecute never changes its answer, so there is nothing
        /// to announce.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
