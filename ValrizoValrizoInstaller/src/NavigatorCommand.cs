using System;
using System.Windows.Input;
using Valrizo.ValrizoInstaller.MVVM;

namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// RelayCommand whose delegates take the command parameter as T, e.g. a NavigateTo page name.
    /// </summary>
    public class NavigatorCommand<T> : RelayCommand
    {
        public NavigatorCommand(Action<T> executeAction, Predicate<T> canExecuteAction = null)
            : base(parameter => executeAction((T)parameter),
                   canExecuteAction == null ? null : parameter => canExecuteAction((T)parameter))
        {
        }

        /// <summary>
        /// Makes bound controls query CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
