/*
 * Wraps one Valrizo app as a selectable row and keeps a checkbox state in step with the app's
 * requested modification. Setting Requested pushes install or keep-unchanged into the app. When
 * the app raises PropertyChanged for RequestedModification, the handler rewrites the private
 * requested field and re-announces the dependent properties. The label text and colour are derived
 * on each read from RequestedModification, Installed and Requested. The requested field is also
 * written by the CheckBoxVisibility getter.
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
        /// Starts false; the setter treats null like false and routes it to SetToKeepUnchanged.
        /// </summary>
        private bool? requested = false;

        /// <summary>
        /// Labels are read from resources on every access rather than cached.
        /// </summary>
        private static class TaskNames
        {
            public static string Install => Resources.TaskNames_Install;

            public static string Update => Resources.TaskNames_Update;

            public static string UpdateAvailable => Resources.TaskNames_UpdateAvailable;

            public static string AlreadyInstalled => Resources.TaskNames_AlreadyInstalled;

            public static string NewerInstalled => Resources.TaskNames_NewerVersionAlreadyInstalled;
        }

        /// <summary>
        /// Standard colours every row except an installed app that is not requested, which gets
        /// AlreadyInstalled.
        /// </summary>
        public Brush Standard = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#63A0C9"));
        public Brush AlreadyInstalled = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A4B3C7"));
        /// <summary>
        /// Scratch holder, overwritten on every read of TextBlockForeground.
        /// </summary>
        private Brush TaskForeground = null;

        public ValrizoAppBasicViewModel(IValrizoApp valrizoApp, IValrizoAppLooker valrizoAppLooker) : base(valrizoApp, valrizoAppLooker)
        {
            valrizoApp.PropertyChanged += ValrizoApp_PropertyChanged;
        }

        public bool? Requested
        {
            get => requested;
            set
            {
                // Equals(object, object) handles null and boxed bools, so assigning the current
                // value calls nothing on the app and raises nothing.
                if (Equals(value, requested)) return;

                // If the app raises PropertyChanged during this call, the handler's write to
                // requested is replaced below by the exact value given, so null stays null.
                if (value == true)
                    SetToModification();
                else
                    SetToKeepUnchanged();

                requested = value;
                OnPropertyChanged(nameof(Requested));
                OnPropertyChanged(nameof(TextBlockForeground));
            }
        }

        public string TextBlockInstallTask
        {
            get
            {
                // Example: an installed app with an upgrade available and KeepUnchanged shows
                // UpdateAvailable, Downgrade shows the already-installed label, and Uninstall
                // shows nothing.
                switch (ValrizoApp.RequestedModification)
                {
                    case ValrizoAppModification.KeepUnchanged:

                        if (ValrizoApp.Installed == true && ValrizoApp.UpgradeAvailable == false)
                            return TaskNames.AlreadyInstalled;

                        if (ValrizoApp.Installed == true && ValrizoApp.UpgradeAvailable == true)
                            return TaskNames.UpdateAvailable;

                        // Reached when Installed is false or null, giving an empty label.
                        return string.Empty;

                    case ValrizoAppModification.Install:
                        return TaskNames.Install;

                    case ValrizoAppModification.Uninstall:
                        return string.Empty;

                    case ValrizoAppModification.Upgrade:
                        return TaskNames.Update;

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
                // Both tests are exact, so a null Requested or a null Installed yields Standard.
                if (ValrizoApp.Installed == true && Requested == false)
                    TaskForeground = AlreadyInstalled;
                else
                    TaskForeground = Standard;
                return TaskForeground;
            }
        }


        public Visibility CheckBoxVisibility
        {
            get
            {
                if (ValrizoApp.RequestedModification == ValrizoAppModification.KeepUnchanged && ValrizoApp.Installed == true)
                {
                    // Hiding the box for an installed, unchanged app clears requested without
                    // raising a notification or informing the app.
                    requested = false;
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Writes the field rather than the property, so the setter does not call back into the
        /// add-in, then re-announces what depends on it.
        /// </summary>
        private void ValrizoApp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            if (e.PropertyName == nameof(IValrizoApp.RequestedModification))
            {
                if (sender is IValrizoApp app)
                {
                    // Any modification other than KeepUnchanged, including Uninstall or Downgrade,
                    // shows as checked.
                    requested = app.RequestedModification != ValrizoAppModification.KeepUnchanged;
                    OnPropertyChanged(nameof(TextBlockInstallTask));
                    OnPropertyChanged(nameof(Requested));
                    OnPropertyChanged(nameof(TextBlockForeground));
                }
            }
        }

        private void SetToKeepUnchanged()
        {
            ValrizoApp.SetToKeepUnchanged();
        }

        private void SetToModification()
        {
            // Checking always maps to SetToInstall, whatever the current install state.
            ValrizoApp.SetToInstall(null);
        }
    }
}
