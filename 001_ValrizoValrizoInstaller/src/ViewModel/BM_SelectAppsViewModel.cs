/*
 * Backs the basic app-selection page. It mirrors the recommended apps into one
 * ValrizoAppBasicViewModel each, passing itself as the looker for their dependency text. A change
 * in the recommended list rebuilds the displayed list in place, announces DisplayedValrizoApps and
 * selects the first entry. Moving to the next page stops first when every recommended app is
 * already installed, then requires at least one visible requested app, then checks dependencies;
 * each failure shows a message box and stays on the page. Unlike the advanced page, no version
 * check runs and selecting an item raises no extra event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using Valrizo.ValrizoInstaller.EmbedServer;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class BM_SelectAppsViewModel : INotifyPropertyChanged, IValrizoAppLooker
    {
        private readonly INavigator navigator;
        private readonly ObservableCollection<IValrizoApp> recommendedValrizoApps;
        private ValrizoAppBasicViewModel selectedValrizoApp;

        public BM_SelectAppsViewModel(INavigator navigator, ObservableCollection<IValrizoApp> recommendedValrizoApps)
        {
            this.navigator = navigator;
            this.recommendedValrizoApps = recommendedValrizoApps;
            // Every add, remove or reset in the recommended list triggers a full rebuild.
            this.recommendedValrizoApps.CollectionChanged += RecommendedValrizoApps_CollectionChanged;
            // Created before FillValrizoApps, which clears and refills this same instance.
            DisplayedValrizoApps = new ObservableCollection<ValrizoAppBasicViewModel>();
            FillValrizoApps();
            Navigate = new NavigatorCommand<string>(NavigateMethod);
        }

        public BM_SelectAppsViewModel()
        {
        }

        public NavigatorCommand<string> Navigate { get; }

        public string NavigateBack => "Welcome";
        public string NavigateNext => "EULA";

        public ObservableCollection<ValrizoAppBasicViewModel> DisplayedValrizoApps { get; set; }

        public ValrizoAppBasicViewModel SelectedValrizoApp
        {
            get { return selectedValrizoApp; }
            set
            {
                // Only a real change notifies, and the NotNull flag is raised with it so bindings
                // on that flag refresh too.
                if (Equals(value, selectedValrizoApp)) return;
                selectedValrizoApp = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedValrizoAppNotNull));
            }
        }

        public bool SelectedValrizoAppNotNull => SelectedValrizoApp != null;
        

        public IValrizoApp GetValrizoApp(string productName)
        {
            // Returns the first exact product-name match, or null; it is also null when the list
            // itself is null.
            return DisplayedValrizoApps?.FirstOrDefault(x => x.ValrizoApp.ProductName == productName)?.ValrizoApp;
        }

        public IValrizoApp[] GetValrizoApps(string productName)
        {
            // Returns all matches in display order. ValrizoAppViewModel.Requirements lists their
            // display names for each dependency.
            return DisplayedValrizoApps?.Where(x => x.ValrizoApp.ProductName == productName).Select(x => x.ValrizoApp).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// we may place a conditional navigation here ...
        /// </summary>
        /// <param name="arg"></param>
        private void NavigateMethod(string arg)
        {
            if (arg == NavigateNext)
            {
                // Checked first: when nothing is left to install, the selection checks below are
                // never reached.
                if (AllInstalled())
                {
                    MessageBox.Show(Resources.Msg_NoActionsInOrderToProceedDetected, Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                if (!AtLeastOneAppIsSelected())
                {
                    MessageBox.Show(Resources.Msg_SelectAtLeastOneApplicationToInstall, Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                
                // notmet is whatever the validator reports, shown after the general text through
                // string interpolation.
                if (!DependencyValidator.Validate(DisplayedValrizoApps, out var notmet))
                {
                    MessageBox.Show($"{Resources.Msg_DependenciesNotMet}\r\n{notmet}", Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            // Back and any other destination skip validation.
            navigator.Navigate(arg);
        }


        private bool AtLeastOneAppIsSelected()
        {
            // A requested row whose checkbox is collapsed does not count, so a hidden but ticked
            // app cannot pass this check on its own.
            return DisplayedValrizoApps.Any(x => x.Requested != null && x.Requested == true && x.CheckBoxVisibility != Visibility.Collapsed);
        }
        
        private bool AllInstalled()
        {
            // The conditional reduces to x.Installed. All on an empty list is true, so with no
            // recommended apps the page shows the no-actions message.
            return recommendedValrizoApps.All(x => x.Installed ? x.Installed : false);
        }
        
        private void RecommendedValrizoApps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillValrizoApps();
            OnPropertyChanged(nameof(DisplayedValrizoApps));
            // An empty list yields null, which clears the selection.
            SelectedValrizoApp = DisplayedValrizoApps.FirstOrDefault();
        }

        private void FillValrizoApps()
        {
            DisplayedValrizoApps.Clear();

            // Adds one basic view model per recommended app, in source order.
            foreach (var valrizoApp in recommendedValrizoApps)
                DisplayedValrizoApps.Add(new ValrizoAppBasicViewModel(valrizoApp, this));
        }


        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
