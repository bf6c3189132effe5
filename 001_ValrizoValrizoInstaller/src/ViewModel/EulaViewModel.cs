/*
 * Backs the licence-confirmation page over a shared list of apps to install.
 * AppsToEulaConfirmation holds the subset whose AcceptedEulaRequired is set and is rebuilt
 * whenever the source list changes. The Next destination can execute only while every such app has
 * AcceptedEula, while Back uses a separate command with no condition.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class EulaViewModel : INotifyPropertyChanged
    {
        private readonly INavigator navigator;
        private IAppToInstall selectedApp;

        /// <summary>
        /// CanExecute allows only these two destination values.
        /// </summary>
        public string NavigateBack { get; set; } = "Welcome";
        public string NavigateNext { get; set; } = "Summary";

        public EulaViewModel(INavigator navigator, ObservableCollection<IAppToInstall> appsToInstall)
        {
            this.navigator = navigator;
            AppsToInstall = appsToInstall;

            AppsToInstall.CollectionChanged += AppsToInstall_CollectionChanged;
            
            // Initial snapshot of the apps that need confirmation; later changes are applied by
            // the CollectionChanged handler.
            AppsToEulaConfirmation = new ObservableCollection<IAppToInstall>(appsToInstall.Where(x => x.AcceptedEulaRequired));
            Navigate = new NavigatorCommand<string>(this.navigator.Navigate, CanExecute);
            NavigateBackCmd = new NavigatorCommand<string>(this.navigator.Navigate);
            // Asks bound controls to re-query CanExecute against the initial list.
            Navigate.RaiseCanExecuteChanged();
        }

        private void AppsToInstall_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Re-queried first, since adding or removing apps can change AllConfirmed.
            Navigate.RaiseCanExecuteChanged();
            // Assigned to the field rather than the property, so the setter's null guard is
            // bypassed and an empty list clears the selection.
            selectedApp = AppsToInstall.FirstOrDefault(x => x.AcceptedEulaRequired);
            AppsToEulaConfirmation.Clear();
            foreach (var item in AppsToInstall.Where(x => x.AcceptedEulaRequired))
            {
                AppsToEulaConfirmation.Add(item);                
            }
            // Raised after the rebuild, so the view finds the selected app in the list.
            OnPropertyChanged(nameof(SelectedApp));
            OnPropertyChanged(nameof(SelectedAppNotNull));
        }

        public EulaViewModel(ObservableCollection<IAppToInstall> appsToInstall)
        {
            AppsToInstall = appsToInstall;                        
        }        
        
        public NavigatorCommand<string> NavigateBackCmd { get; }
        public NavigatorCommand<string> Navigate { get; }
        public ObservableCollection<IAppToInstall> AppsToInstall { get; }

        /// <summary>
        /// Apps that need no licence count as confirmed, and an empty list gives true.
        /// </summary>
        public bool AllConfirmed => AppsToInstall.All(x => x.AcceptedEulaRequired ? x.AcceptedEula : true);

        private bool CanExecute(string destination)
        {
            if (destination == NavigateBack) return true;
            // Example: if two apps need a licence and only one is accepted, Next stays disabled
            // until the second is accepted too.
            if (destination == NavigateNext) if (AllConfirmed) return true;
            return false;
        }
        public IAppToInstall SelectedApp
        {
            get => selectedApp; 
            set
            {
                // A null coming from the view is ignored and the current app is kept; only the
                // collection handler can clear it.
                if (value == null) return;
                if (Equals(value, selectedApp)) return;
                selectedApp = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedAppNotNull));
            }
        }

        public bool SelectedAppNotNull => SelectedApp != null;

        public ObservableCollection<IAppToInstall> AppsToEulaConfirmation { get; }

        
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return false without notifying; otherwise the field is stored and the
            // caller's member name is raised.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
