/*
 * Wraps a delegate and an optional predicate as a WPF ICommand, so a view model can bind controls
 * to its methods. CanExecuteChanged hands subscriptions to CommandManager.RequerySuggested, so WPF
 * re-queries CanExecute on its own input events instead of the command raising the event itself.
 */
using System;
using System.Windows.Input;

namespace Valrizo.ValrizoInstaller.MVVM
{
    public class RelayCommand : ICommand
    {
        #region Fields
        readonly Action<object> _executeAction;
        readonly Predicate<object> _canExecuteAction;
        #endregion
        #region Constructors
        /// <summary>
        /// With no predicate, CanExecute returns true for every parameter.
        /// </summary>
        public RelayCommand(Action<object> executeAction)
        {
            _executeAction = executeAction;
            _canExecuteAction = null;
        }
        public RelayCommand(Action<object> executeAction, Predicate<object> canExecuteAction)
        {
            _executeAction = executeAction;
            _canExecuteAction = canExecuteAction;
        }
        #endregion
        #region ICommand Members   
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecuteAction == null ? true : _canExecuteAction(parameter);
        }
        public void Execute(object parameter)
        {
            // The parameter is passed through unchanged, whatever CanExecute last returned.
            _executeAction(parameter);
        }
        #endregion
    }
}
