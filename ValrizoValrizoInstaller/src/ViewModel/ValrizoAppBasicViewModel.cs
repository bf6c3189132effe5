/*
 * Presents one IValrizoApp as a checkbox choice. Ticking asks the app to install, and unticking
 * asks it to keep unchanged. The app's RequestedModification change event feeds back into the
 * requested flag, so changes made elsewhere show up too. Label text, colour and checkbox
 * visibility are all derived from the app's Installed, UpgradeAvailable and RequestedModification
 * values.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    public class ValrizoAppBasicViewModel : ValrizoAppViewModel
    {
        /// <summary>
        /// The type allows null, but the setter passes null to the app the same way as false.
        /// </summary>
        private bool? requested = false;
        /// <summary>
        /// Standard is the normal colour, and AlreadyInstalled is the muted colour for installed
        /// apps that are not ticked.
        /// </summary>
        public Brush Standard =  new SolidColorBrush((Color)ColorConverter.ConvertFromString("#63A0C9"));
        public Brush AlreadyInstalled = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A4B3C7"));

        public ValrizoAppBasicViewModel(IValrizoApp valrizoApp, IValrizoAppLooker valrizoAppLooker) : base(valrizoApp, valrizoAppLooker)
        {
            valrizoApp.PropertyChanged += ValrizoApp_PropertyChanged;
        }

        public bool? Requested
        {
            get => requested;
            set
            {
                // Setting the current value again, including null over null, calls nothing on the
                // app and raises no notification.
                if (Equals(value, requested)) return;

                // Only true asks for a modification, while false and null both lead to keep
                // unchanged.
                if (value == true)
                {
                    SetToModification();
                }
                else
                {
                    SetToKeepUnchanged();
                }

                requested = value;
                // TextBlockForeground reads Requested, so it has to be announced again along with
                // it.
                OnPropertyChanged("Requested");
                OnPropertyChanged("TextBlockForeground");
            }
        }

        public string TextBlockInstallTask
        {
            get
            {
                // For example, KeepUnchanged on an installed app with no upgrade shows
                // AlreadyInstalled, with an upgrade shows UpdateAvailable, and on an app that is
                // not installed shows nothing.
                switch (ValrizoApp.RequestedModification)
                {
                    case ValrizoAppModification.KeepUnchanged:
                        if (ValrizoApp.Installed && !ValrizoApp.UpgradeAvailable) return TaskNames.AlreadyInstalled;

                        if (ValrizoApp.Installed && ValrizoApp.UpgradeAvailable) return TaskNames.UpdateAvailable;

                        return string.Empty;
                    case ValrizoAppModification.Install:
                        return TaskNames.Install;
                    case ValrizoAppModification.Uninstall:
                        return string.Empty;
                    case ValrizoAppModification.Upgrade:
                        return TaskNames.Update;
                    // A downgrade shows the already-installed label, since there is no downgrade
                    // label.
                    case ValrizoAppModification.Downgrade:
                        return TaskNames.AlreadyInstalled;
                    default:
                        return string.Empty;
                }
            }
        }

        public Brush TextBlockForeground
        {
            get
            {
                // A null Requested keeps the standard colour, because only an explicit false on an
                // installed app turns it muted.
                if (ValrizoApp.Installed && Requested == false)
                {
                    return AlreadyInstalled;
                }
                else
                {
                    return Standard;
                }
            }
        }

        public Visibility CheckBoxVisibility
        {
            get
            {
                // Installed apps with nothing requested get no checkbox, and the flag is reset to
                // false here without a notification.
                if (ValrizoApp.RequestedModification == ValrizoAppModification.KeepUnchanged && ValrizoApp.Installed)
                {         
                    requested = false;
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        private void ValrizoApp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps requested in step when the modification is changed elsewhere, and
            // re-announces what depends on it.
            if (e.PropertyName == "RequestedModification")
            {
                var valrizoApp = sender as IValrizoApp;
                if (valrizoApp != null)
                {   
                    // Any modification other than KeepUnchanged, including Uninstall and
                    // Downgrade, counts as requested and ticks the box.
                    requested = (valrizoApp.RequestedModification != ValrizoAppModification.KeepUnchanged); 
                    OnPropertyChanged("TextBlockInstallTask");
                    OnPropertyChanged("Requested");
                    OnPropertyChanged("TextBlockForeground");
                }
            }
        }

        private void SetToKeepUnchanged()
        {
            ValrizoApp.SetToKeepUnchanged();
        }

        private void SetToModification()
        {
            // Ticking always goes through SetToInstall with a null argument from this class.
            ValrizoApp.SetToInstall(null);
        }

        private static class TaskNames
        {
            /// <summary>
            /// Each access reads the resource again, so the text follows the resource culture in
            /// effect at that moment.
            /// </summary>
            public static string Install => Resources.TaskNames_Install;
            public static string Update => Resources.TaskNames_Update;
            public static string UpdateAvailable => Resources.TaskNames_UpdateAvailable;
            public static string AlreadyInstalled => Resources.TaskNames_AlreadyInstalled;
            public static string NewerInstalled => Resources.TaskNames_NewerVersionAlreadyInstalled;
        }
    }
}
