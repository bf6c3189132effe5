/*
 * Drives the advanced app-selection page: each app in the catalogue list is wrapped in a
 * ValrizoAppAdvancedViewModel, and the wrappers are shown, selected and checked before the page
 * moves on. Any change to the catalogue list throws away all wrappers, builds new ones, and resets
 * the selection to the first. The page passes itself to each wrapper as the IValrizoAppLooker, so
 * wrappers resolve dependency names against the displayed list. Going to the next page runs four
 * checks in a fixed order, and the first that fails shows a message and stops. Any other
 * destination is passed to the navigator unchecked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Advanced selection page. It wraps each catalogue app in an advanced view-model and checks
    /// the selection before moving to the licence page.
    /// </summary>
    class AM_SelectAppsViewModel : INotifyPropertyChanged, IValrizoAppLooker
    {
        /// <summary>
        /// Receives every route name that NavigateMethod lets through.
        /// </summary>
        private readonly INavigator navigator;
        /// <summary>
        /// The shared catalogue list; it is read directly by the action check and the rebuild,
        /// while the other checks read the wrappers.
        /// </summary>
        private readonly ObservableCollection<IValrizoApp> allValrizoApps;
        private ValrizoAppAdvancedViewModel selectedValrizoApp;

        public AM_SelectAppsViewModel(INavigator navigator, ObservableCollection<IValrizoApp> allValrizoApps)
        {
            this.navigator = navigator;
            this.allValrizoApps = allValrizoApps;
            // Subscribed before the list is built, so every later change to the catalogue apps
            // rebuilds the displayed list.
            this.allValrizoApps.CollectionChanged += AllValrizoApps_CollectionChanged;

            // Must exist before FillValrizoApps, which clears and refills it.
            DisplayedValrizoApps = new ObservableCollection<ValrizoAppAdvancedViewModel>();
            FillValrizoApps();

            // Back and Next both go through NavigateMethod; only the Next route name triggers the
            // checks.
            Navigate = new NavigatorCommand<string>(NavigateMethod);
        }

        /// <summary>
        /// Leaves the navigator, both lists and the command unset; none of the subscriptions in the
        /// other constructor happen.
        /// </summary>
        public AM_SelectAppsViewModel()
        {
        }

        public ObservableCollection<ValrizoAppAdvancedViewModel> DisplayedValrizoApps { get; set; }

        public NavigatorCommand<string> Navigate { get; }

        public string NavigateBack => "Welcome";

        public string NavigateNext => "EULA";

        /// <summary>
        /// Assigning a value equal to the current one raises nothing; any real change raises both
        /// property notices and then ItemSelected.
        /// </summary>
        public ValrizoAppAdvancedViewModel SelectedValrizoApp
        {
            get => selectedValrizoApp;
            set
            {
                if (Equals(value, selectedValrizoApp)) return;
                selectedValrizoApp = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedValrizoAppNotNull));
                OnItemSelected();
            }
        }

        public bool SelectedValrizoAppNotNull => SelectedValrizoApp != null;

        /// <summary>
        /// Returns the model of the first wrapper with that product name, or null when none match
        /// or the displayed list is unset.
        /// </summary>
        public IValrizoApp GetValrizoApp(string productName)
        {
            return DisplayedValrizoApps?.FirstOrDefault(x => x.ValrizoApp.ProductName == productName)?.ValrizoApp;
        }

        /// <summary>
        /// Returns every matching model; no match gives an empty array, and only an unset displayed
        /// list gives null.
        /// </summary>
        public IValrizoApp[] GetValrizoApps(string productName)
        {
            return DisplayedValrizoApps?.Where(x => x.ValrizoApp.ProductName == productName)?.Select(x => x.ValrizoApp)?.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs on any kind of catalogue change (add, remove, reset), always rebuilding the whole
        /// list.
        /// </summary>
        private void AllValrizoApps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillValrizoApps();
            // The collection instance is the same one; this notice lets bindings on the property
            // re-read it.
            OnPropertyChanged(nameof(DisplayedValrizoApps));
            // The old selection was one of the discarded wrappers, so the first new wrapper is
            // selected, or null when the catalogue is empty; this also raises ItemSelected.
            SelectedValrizoApp = DisplayedValrizoApps.FirstOrDefault();
        }

        private void FillValrizoApps()
        {
            // Every rebuild creates new wrappers, so references to earlier wrappers no longer
            // match any displayed item.
            DisplayedValrizoApps.Clear();
            foreach (var valrizoApp in allValrizoApps)
                DisplayedValrizoApps.Add(new ValrizoAppAdvancedViewModel(valrizoApp, this));
        }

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

                // Reads the model list, not the wrappers, so any app whose modification is not
                // KeepUnchanged counts.
                if (!AtLeastOneActionToBeCarriedOut())
                {
                    MessageBox.Show(Resources.Msg_NoActionsInOrderToProceedDetected,
                        Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Runs only after at least one app is requested, so the message lists only
                // requested apps that lack a version.
                if (!AllSelectedAppsHasVersionSelected(out var messageSelectVersion))
                {
                    MessageBox.Show($"{Resources.Msg_SelectVersionForValrizoApp}\r\n{messageSelectVersion}",
                        Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Checked last, so every requested app already has a version when dependencies are
                // validated.
                if (!DependenciesAreMet(out var message))
                { 
                    MessageBox.Show($"{Resources.Msg_DependenciesNotMet}\r\n{message}",
                        Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            navigator.Navigate(arg);
        }

        private bool DependenciesAreMet(out object result)
        {
            // The validator's result comes back as an object and is only interpolated into the
            // warning text.
            return DependencyValidator.Validate(DisplayedValrizoApps, out result);
        }

        /// <summary>
        /// Adds one line per requested app with no version; for example, two such apps give two
        /// lines and false, and none give an empty message and true.
        /// </summary>
        private bool AllSelectedAppsHasVersionSelected(out string message)
        {
            var response = true;
            var builder = new StringBuilder();
            foreach (var app in DisplayedValrizoApps)
            {
                if (app.Requested == true && app.RequestedVersion == null)
                {
                    builder.AppendLine($"{Resources.Msg_SelectVersionFor} {app.DisplayName}");
                    response = false;
                }
            }

            message = builder.ToString();
            return response;
        }

        private bool AtLeastOneAppIsSelected()
        {
            // Only a Requested value equal to true counts as selected.
            return DisplayedValrizoApps.Any(x => x.Requested == true);
        }

        private bool AtLeastOneActionToBeCarriedOut()
        {
            return allValrizoApps.Any(x => x.RequestedModification != ValrizoAppModification.KeepUnchanged);
        }

        /// <summary>
        /// Raised by the SelectedValrizoApp setter after its property notices.
        /// </summary>
        public event EventHandler<EventArgs> ItemSelected;

        protected virtual void OnItemSelected()
        {
            ItemSelected?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the values equal.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
