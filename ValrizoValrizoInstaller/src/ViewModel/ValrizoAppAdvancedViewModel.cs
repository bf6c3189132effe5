/*
 * Backs one row of the advanced install list, where the user switches an app on or off and picks
 * Modify or Uninstall from a combo box. User input flows through Requested and SelectedInstallTask
 * into the app's SetToInstall, SetToUninstall or SetToKeepUnchanged. Changes to the app's
 * RequestedModification flow back through ValrizoApp_PropertyChanged into the backing fields. The
 * label text, colour and visibilities are recomputed from the app's Installed and UpgradeAvailable
 * flags and the two user values whenever their change notifications are raised.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    public class ValrizoAppAdvancedViewModel : ValrizoAppViewModel
    {
        public ValrizoAppAdvancedViewModel(IValrizoApp valrizoApp) : this(valrizoApp, null)
        {
            
        }
        public ValrizoAppAdvancedViewModel(IValrizoApp valrizoApp, IValrizoAppLooker valrizoAppLooker) : base(valrizoApp, valrizoAppLooker)
        {
            // The subscription keeps this view model in step with the app when its requested
            // modification is changed from elsewhere.
            valrizoApp.PropertyChanged += ValrizoApp_PropertyChanged;
        }

        private bool? requested = false;
        string selectedInstallTask;
        private string TbTaskName = string.Empty;
        public Brush Standard = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#63A0C9"));
        public Brush AlreadyInstalled = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A4B3C7"));
        public Brush Uninstall = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0000"));
 
        /// <summary>
        /// The combo and label entries are localized resource strings, and a selection is
        /// recognised by comparing text, so the Modify and Uninstall strings must differ.
        /// </summary>
        private static class CBTaskNames
        {
            public static string Modify => Resources.CBTaskNames_Modify;
            public static string Uninstall => Resources.CBTaskNames_Uninstall;
        }

        private static class TBTaskNames
        {
            public static string Install => Resources.TaskNames_Install;

            public static string AlreadyInstalled => Resources.TaskNames_AlreadyInstalled;
            public static string UpdateAvailable => Resources.TaskNames_UpdateAvailable;
        }
        public bool? Requested
        {
            get => requested;
            set
            {
                // An unchanged value is ignored only for apps that are not installed; for
                // installed apps the same value is applied again. True requests a modification
                // using the current combo choice, false resets the app to KeepUnchanged, and null
                // only stores the value. The notifications that follow cover every getter that
                // reads Requested.
                if (Equals(value, requested)
                    && !ValrizoApp.Installed)
                    return;

                if (value != null)
                {
                    if (value.Value)
                        SetToModification();
                    else
                        SetToKeepUnchanged();
                }

                requested = value;
                OnPropertyChanged();
                OnPropertyChanged("TextBlockItem");
                OnPropertyChanged("TextBlockVisibility");
                OnPropertyChanged("ComboBoxVisibility");
                OnPropertyChanged("TextBlockForeground");
            }
        }

        public string InstalledVersion
        {
            get { return ValrizoApp.InstalledVersion; }
        }
        
        private Visibility comboBoxVisibility = Visibility.Collapsed;

        public IEnumerable<IValrizoAppVersion> ValrizoAppVersions
        {
            get
            {
                return ValrizoApp.ValrizoAppVersions;
            }
        }
        /// <summary>
        /// Modify is offered only when the app lists versions, while Uninstall is always offered.
        /// With no versions the list is just [Uninstall], which then becomes the default choice in
        /// SetToModification and ValrizoApp_PropertyChanged.
        /// </summary>
        public string[] InstallTaskComboItems
        {
            get
            {
                var items = new List<string>();
                if (ValrizoAppVersions?.Any() == true) // New versions available
                    items.Add(CBTaskNames.Modify);
                items.Add(CBTaskNames.Uninstall);
                return items.ToArray();
            }
        }

        public string TextBlockItem
        {
            get
            {
                // For installed apps the label follows UpgradeAvailable. For an app that is not
                // installed it shows Install only while Requested is true. Otherwise it keeps the
                // text from the previous read, which starts empty.
                if (ValrizoApp.Installed && !ValrizoApp.UpgradeAvailable)
                {
                    TbTaskName = TBTaskNames.AlreadyInstalled;
                }
                else if (ValrizoApp.Installed && ValrizoApp.UpgradeAvailable)
                {
                    TbTaskName = TBTaskNames.UpdateAvailable;
                }
                else if (!ValrizoApp.Installed && Requested == true)
                {
                    TbTaskName = TBTaskNames.Install;
                };

                return TbTaskName;
            }
        }

        public Brush TextBlockForeground
        {
            get
            {
                // The first test wins. An installed app with no upgrade and Requested false gets
                // the muted brush, an Uninstall choice gets red, and everything else gets the
                // standard brush.
                if (ValrizoApp.Installed && !ValrizoApp.UpgradeAvailable && Requested == false)
                {
                    return AlreadyInstalled;
                }
                else if (selectedInstallTask == CBTaskNames.Uninstall)
                {
                    return Uninstall;
                }
                else
                {
                    return Standard;
                }

            }
        }

        public string SelectedInstallTask
        {
            get => selectedInstallTask;
            set
            {
                if (Equals(value, selectedInstallTask))
                    return;

                // The field is set before Requested, so SetToModification, reached through the
                // Requested setter, reads the new choice instead of picking the default.
                selectedInstallTask = value;
                // TBTaskNames.Install is accepted alongside Modify, and both lead to SetToInstall
                // with null. An empty or null choice sets Requested to false, which resets the app
                // to KeepUnchanged.
                if (value == TBTaskNames.Install | value == CBTaskNames.Modify)
                {
                    ValrizoApp.SetToInstall(null);
                }
                else if (value == CBTaskNames.Uninstall)
                {
                    ValrizoApp.SetToUninstall();
                }
                
                Requested = !string.IsNullOrEmpty(value);
                
                OnPropertyChanged();
                OnPropertyChanged("TextBlockForeground");
            }
        }

        public override IValrizoAppVersion RequestedVersion
        {
            get => base.RequestedVersion;
            set
            {
                // The warning text and its visibility both depend on the requested version, so
                // both are announced again.
                base.RequestedVersion = value;
                OnPropertyChanged("WarningMessage");
                OnPropertyChanged("WarningMessageVisibility");
            }

        }
        /// <summary>
        /// Writes the backing fields rather than the properties, then raises their changes. This way
        /// a change coming from the app does not run SetToModification or SetToKeepUnchanged and
        /// push back into the app.
        /// </summary>
        private void ValrizoApp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IValrizoApp.RequestedModification))
            {
                if (sender is IValrizoApp valrizoApp)
                {
                    requested = valrizoApp.RequestedModification != ValrizoAppModification.KeepUnchanged;
                    comboBoxVisibility = (requested ?? false) ? Visibility.Visible : Visibility.Hidden;

                    if (selectedInstallTask == null)
                    {
                        // When nothing is selected yet, the first combo entry is adopted, so a
                        // change made elsewhere still leaves a choice shown.
                        selectedInstallTask = InstallTaskComboItems.FirstOrDefault();
                        OnPropertyChanged("SelectedInstallTask");
                    }
                    OnPropertyChanged("Requested");
                    OnPropertyChanged("TextBlockItem");
                    OnPropertyChanged("TextBlockVisibility");
                    OnPropertyChanged("ComboBoxVisibility");
                    OnPropertyChanged("TextBlockForeground");
                }
            }
        }

        public Visibility ComboBoxVisibility {
            get
            {
                // The combo appears only for installed apps with Requested true; an app that is
                // not installed shows the Install label instead.
                if (ValrizoApp.Installed && Requested == true)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
            set
            {
                if (value == comboBoxVisibility)
                    return;

                comboBoxVisibility = value;
                OnPropertyChanged();
            }
        }

        private void SetToKeepUnchanged()
        {
            ValrizoApp.SetToKeepUnchanged();
        }

        private void SetToModification()
        {
            // An empty choice is replaced with the first combo entry. That assignment goes through
            // SelectedInstallTask's setter, which already applies the choice to the app.
            if (string.IsNullOrEmpty(SelectedInstallTask))
            {
                SelectedInstallTask = InstallTaskComboItems.FirstOrDefault();
            }

            if (SelectedInstallTask == CBTaskNames.Modify)
            {
                ValrizoApp.SetToInstall(null);
            }
            if (SelectedInstallTask == CBTaskNames.Uninstall)
            {
                ValrizoApp.SetToUninstall();
            }
        }

        public Visibility TextBlockVisibility
        {
            get
            {
                // The label shows for an installed app left unchanged, or for a requested app that
                // is not installed. A null Requested hides it in both cases.
                if (ValrizoApp.Installed && Requested == false
                    || ValrizoApp.Installed == false && Requested == true)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        
        public Visibility WarningMessageVisibility
        {
            get
            {
                // The warning shows when a version is chosen whose HasEffect is false; with no
                // version chosen, the message is empty text and stays collapsed.
                if (RequestedVersion != null && !RequestedVersion.HasEffect)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string WarningMessage
        {
            get
            {
                return RequestedVersion?.WarningMessage ?? "";
            }
        }
    }
}
