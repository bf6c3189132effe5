/*
 * Drives the basic app-selection page over the recommended app list, with each model wrapped in a
 * ValrizoAppBasicViewModel. Any change to the recommended list rebuilds all wrappers and selects
 * the first. Before moving to the next page, it checks three things in order: that a visible app
 * is requested, that not every recommended app is installed, and that dependencies are met. The
 * first check that fails shows a message and cancels the move. Each wrapper gets the page as its
 * IValrizoAppLooker for dependency lookups.
 */
using Valrizo.ValrizoInstaller.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Unlike the advanced page, it has no version check and no ItemSelected event.
    /// </summary>
    class BM_SelectAppsViewModel : INotifyPropertyChanged, IValrizoAppLooker
    {
        private readonly INavigator navigator;
        private readonly ObservableCollection<IValrizoApp> recommendedValrizoApps;
        private ValrizoAppBasicViewModel selectedValrizoApp;

        public BM_SelectAppsViewModel(INavigator navigator, ObservableCollection<IValrizoApp> recommendedValrizoApps)
        {
            this.navigator = navigator;
            this.recommendedValrizoApps = recommendedValrizoApps;
            // Attached before the first fill, so the displayed list follows every later change to
            // the recommended list.
            this.recommendedValrizoApps.CollectionChanged += RecommendedValrizoApps_CollectionChanged;

            DisplayedValrizoApps = new ObservableCollection<ValrizoAppBasicViewModel>();
            FillValrizoApps();

            Navigate = new NavigatorCommand<string>(NavigateMethod);
        }

        /// <summary>
        /// Leaves the navigator, both lists and the command unset.
        /// </summary>
        public BM_SelectAppsViewModel()
        {
        }

        public NavigatorCommand<string> Navigate { get; }

        public string NavigateBack => "Welcome";

        public string NavigateNext => "EULA";

        public ObservableCollection<ValrizoAppBasicViewModel> DisplayedValrizoApps { get; set; }


        public ValrizoAppBasicViewModel SelectedValrizoApp
        {
            get => selectedValrizoApp;
            set
            {
                // An equal value raises nothing; a change raises the property notice and
                // SelectedValrizoAppNotNull.
                if (Equals(value, selectedValrizoApp)) return;
                selectedValrizoApp = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedValrizoAppNotNull));
            }
        }

        public bool SelectedValrizoAppNotNull => SelectedValrizoApp != null;

        public IValrizoApp GetValrizoApp(string productName)
        {
            // Gives null when no wrapper matches or the displayed list is unset.
            return DisplayedValrizoApps?.FirstOrDefault(x => x.ValrizoApp.ProductName == productName)?.ValrizoApp;
        }

        public IValrizoApp[] GetValrizoApps(string productName)
        {
            // No match gives an empty array rather than null.
            return DisplayedValrizoApps?.Where(x => x.ValrizoApp.ProductName == productName)?.Select(x => x.ValrizoApp)?.ToArray();
        }
        /// <summary>
        /// Only the Next route name is checked; Back and any other destination go straight to the
        /// navigator.
        /// </summary>
        private void NavigateMethod(string arg)
        {
            if (arg == NavigateNext)
            {
                if (!AtLeastOneAppIsSelected())
                {
                    MessageBox.Show(Resources.Msg_SelectAtLeastOneApplicationToInstall,
                        Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Reads the models, not the wrappers, so installed apps whose checkbox is hidden
                // still count.
                if (AllInstalled())
                {
                    MessageBox.Show(Resources.BM_Msg_AllAppllicationsInstalled,
                        Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Validated over the basic wrappers, and the result is shown as part of the
                // warning text.
                if (!DependencyValidator.Validate(DisplayedValrizoApps, out var message))
                {
                    MessageBox.Show($"{Resources.Msg_DependenciesNotMet}\r\n{message}",
                        Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            navigator.Navigate(arg);
        }

        private bool AtLeastOneAppIsSelected()
        {
            // A requested app whose checkbox is collapsed does not count, so hidden entries cannot
            // meet the selection check on their own.
            return DisplayedValrizoApps.Any(x => x.Requested == true && x.CheckBoxVisibility != Visibility.Collapsed);
        }

        private bool AllInstalled()
        {
            // An empty list would give true, but the selection check stops that case first.
            return recommendedValrizoApps.All(x => x.Installed);
        }

        /// <summary>
        /// The old wrappers are discarded, so the selection moves to the first new wrapper, or null
        /// when the list is empty.
        /// </summary>
        private void RecommendedValrizoApps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillValrizoApps();
            OnPropertyChanged(nameof(DisplayedValrizoApps));
            SelectedValrizoApp = DisplayedValrizoApps.FirstOrDefault();
        }

        private void FillValrizoApps()
        {
            // Clearing first and adding one wrapper per model keeps the displayed order the same
            // as the recommended list.
            DisplayedValrizoApps.Clear();
            foreach (var recommendedValrizoApp in recommendedValrizoApps)
                DisplayedValrizoApps.Add(new ValrizoAppBasicViewModel(recommendedValrizoApp, this));
        }

        public event PropertyChangedEventHandler PropertyChanged;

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
