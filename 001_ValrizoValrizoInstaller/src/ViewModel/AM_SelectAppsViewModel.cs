/*
 * Backs the advanced app-selection page. It mirrors a shared catalogue of IValrizoApp into one
 * ValrizoAppAdvancedViewModel per app, and passes itself to each one so their requirement text can
 * look up other apps by product name. When the catalogue raises CollectionChanged, the list is
 * rebuilt, a change for DisplayedValrizoApps is raised and the first entry becomes the selection.
 * Moving to the next page runs three checks in order: some app is requested, every requested app
 * has a version, and dependencies are met. Each failing check shows a message box and stops. Any
 * other destination goes straight to the navigator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class AM_SelectAppsViewModel : INotifyPropertyChanged, IValrizoAppLooker
    {
        private readonly INavigator navigator;
        private readonly ObservableCollection<IValrizoApp> allValrizoApps;
        private ValrizoAppAdvancedViewModel selectedValrizoApp;

        public AM_SelectAppsViewModel(INavigator navigator, ObservableCollection<IValrizoApp> allValrizoApps)
        {
            this.navigator = navigator;
            this.allValrizoApps = allValrizoApps;
            // Subscribed so that every add, remove or reset in the catalogue triggers a full
            // rebuild of the displayed list.
            this.allValrizoApps.CollectionChanged += AllValrizoApps_CollectionChanged;
            // Must exist before FillValrizoApps, which clears and fills it.
            DisplayedValrizoApps = new ObservableCollection<ValrizoAppAdvancedViewModel>();
            FillValrizoApps();
            // Every destination string from the view passes through NavigateMethod, which
            // validates only when the destination equals NavigateNext.
            Navigate = new NavigatorCommand<string>(NavigateMethod);
        }

        public AM_SelectAppsViewModel()
        {
        }

        public ObservableCollection<ValrizoAppAdvancedViewModel> DisplayedValrizoApps { get; set; }
        public NavigatorCommand<string> Navigate { get; }

        /// <summary>
        /// These destination keys are compared in NavigateMethod and then forwarded to the
        /// navigator.
        /// </summary>
        public string NavigateBack => "Welcome";
        public string NavigateNext => "EULA";

        public ValrizoAppAdvancedViewModel SelectedValrizoApp
        {
            get { return selectedValrizoApp; }
            set
            {
                // Assigning the same item again raises nothing and does not fire ItemSelected.
                if (Equals(value, selectedValrizoApp)) return;
                selectedValrizoApp = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedValrizoAppNotNull));
                // Fired after both property notifications, so ItemSelected handlers already see
                // the new selection and flag.
                OnItemSelected();
            }
        }

        public bool SelectedValrizoAppNotNull => SelectedValrizoApp != null;
        

        public IValrizoApp GetValrizoApp(string productName)
        {
            // Returns the first displayed app whose product name matches exactly and
            // case-sensitively. It returns null when nothing matches or when the list itself is
            // null.
            return DisplayedValrizoApps?.FirstOrDefault(x => x.ValrizoApp.ProductName == productName)?.ValrizoApp;
        }

        public IValrizoApp[] GetValrizoApps(string productName)
        {
            // Unlike GetValrizoApp, this returns every match in display order: an empty array when
            // none match, and null only if the list is null. ValrizoAppViewModel.Requirements
            // lists their display names for each dependency.
            return DisplayedValrizoApps?.Where(x => x.ValrizoApp.ProductName == productName).Select(x => x.ValrizoApp).ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void AllValrizoApps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillValrizoApps();
            OnPropertyChanged(nameof(DisplayedValrizoApps));
            // On an emptied catalogue FirstOrDefault gives null, which clears the selection and
            // makes SelectedValrizoAppNotNull false.
            SelectedValrizoApp = DisplayedValrizoApps.FirstOrDefault();
        }

        private void FillValrizoApps()
        {
            // Reuses the same collection instance so bindings stay attached. It holds one view
            // model per catalogue app, in the same order.
            DisplayedValrizoApps.Clear();

            foreach (var valrizoApp in allValrizoApps)
                DisplayedValrizoApps.Add(new ValrizoAppAdvancedViewModel(valrizoApp, this));
        }
        
        /// <summary>
        /// we may place a conditional navigation here ...
        /// </summary>
        /// <param name="arg"></param>
        private void NavigateMethod(string arg)
        {
            // The checks run in this order and stop at the first failure, so the user sees one
            // message at a time; going back never validates.
            if (arg == NavigateNext)
            {
                if (!AtLeastOneAppIsSelected())
                {
                    MessageBox.Show(Resources.Msg_SelectAtLeastOneApplicationToInstall, Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);                     
                    return;
                }

                if (!AllSelectedAppsHasVersionSelected(out var msg))
                {
                    // msg holds one line per requested app that has no version, appended after the
                    // general text.
                    MessageBox.Show(Resources.Msg_SelectVersionForValrizoApp + "\r\n" + msg, Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                if (!DependenciesAreMet(out object failed))
                {
                    // failed is whatever DependencyValidator reports; string interpolation prints
                    // it after the general text.
                    MessageBox.Show($"{Resources.Msg_DependenciesNotMet}\r\n{failed}", Resources.ValrizoInstallerTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

            }
            navigator.Navigate(arg);
        }

        private bool DependenciesAreMet(out object result)
        {
            return DependencyValidator.Validate(DisplayedValrizoApps, out result);
        }

        private bool AllSelectedAppsHasVersionSelected(out string message)
        {
            bool ok = true;
            var sb = new System.Text.StringBuilder(); 
            foreach (var vm in DisplayedValrizoApps)
            {
                // Only apps whose Requested equals true are checked. For example, three requested
                // apps with one lacking a version give ok false and a single line naming that app.
                if (vm.Requested != true) continue;
                if (vm.RequestedVersion != null) continue;
                sb.AppendLine(Resources.Msg_SelectVersionFor + " " + vm.DisplayName);
                ok = false;
            }

            message = sb.ToString();
            return ok;
        }

        private bool AtLeastOneAppIsSelected()
        {
            // Compared with true, so only explicitly requested apps count.
            return DisplayedValrizoApps.Any(x => x.Requested == true); 
        }

        public event EventHandler<EventArgs> ItemSelected;

        /// <summary>
        /// Raised only from the SelectedValrizoApp setter, and only when the selection really
        /// changes.
        /// </summary>
        protected virtual void OnItemSelected()
        {
            ItemSelected?.Invoke(this, EventArgs.Empty);
        }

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
