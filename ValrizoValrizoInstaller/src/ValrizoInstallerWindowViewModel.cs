/*
 * A wizard-style view model for the installer window that switches CurrentView through welcome,
 * app selection, EULA, summary and installation pages in response to Navigate calls. The welcome
 * page fixes language and region. LoadDataFromValrizoStorage then reads installed Autodesk apps
 * and the active Valrizo apps, marks which apps and versions match an installed Autodesk product,
 * and preselects the latest version of each recommended app. Reaching the EULA step turns the
 * selections in AllValrizoApps into AppsToInstall, a collection shared with the later pages.
 * Install downloads the packages, runs the installer, reports each result to analytics and shows a
 * summary message box.
 */
using Valrizo.ValrizoInstaller.Model;
using Valrizo.ValrizoInstaller.MVVM;
using Valrizo.ValrizoInstaller.Properties;
using Valrizo.ValrizoInstaller.UsageAnalytics;
using Valrizo.ValrizoInstaller.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// Acts as the main view model, the navigator handed to every page view model, and the
    /// change-notification source for CurrentView and PreventFromClosing.
    /// </summary>
    internal class ValrizoInstallerWindowViewModel : IMainViewModel, INotifyPropertyChanged, INavigator
    {
        /// <summary>
        /// The service fields are created once in the constructor from the shared InstallerFactory
        /// and are never replaced afterwards.
        /// </summary>
        private readonly IAppsToInstallProvider appsToInstallProvider;
        private readonly IAutodeskAppLoader autodeskAppLoader;
        private readonly InstallerFactory installFactory = InstallerFactory.Instance;
        private readonly IValrizoAppInstaller valrizoAppInstaller;
        private readonly IValrizoAppsProvider valrizoAppsProvider;
        private readonly IValrizoStorageAdapter valrizoStorageAdapter;

        private AllLanguagesModel allLanguagesModel;
        private AllRegionsModel allRegionsModel;
        private AM_SelectAppsViewModel amSelectAppsViewModel;
        private BM_SelectAppsViewModel bmSelectAppsViewModel;
        /// <summary>
        /// Holds whichever page view model the window shows; it is changed only through the
        /// CurrentView property so that bindings are notified.
        /// </summary>
        private object currentView;
        private EulaViewModel eulaViewModel;
        private Ga4Setup ga4Setup;
        private SelectAppsViewModel.ValrizoAppsFilterEnum valrizoAppsFilter;
        private InstallationViewModel installationViewModel;
        private NoItemsToDisplayViewModel noItemsToDisplayViewModel;
        /// <summary>
        /// While true, Close returns without closing, so the window cannot be closed mid-download
        /// or mid-install.
        /// </summary>
        private bool preventFromClosing;

        private SplashScreenViewModel splashScreenViewModel;
        private SummaryViewModel summaryViewModel;
        private WelcomeViewModel welcomeViewModel;

        /// <summary>
        /// The order matters. The collections are created before the page view models because each
        /// page receives these same instances. The welcome view model is created before the
        /// language and region defaults are set, because SelectedLanguage and SelectedRegion read
        /// and write through it.
        /// </summary>
        public ValrizoInstallerWindowViewModel()
        {
            AutodeskApps = new ObservableCollection<IAutodeskApp>();
            AllValrizoApps = new ObservableCollection<IValrizoApp>();
            RecommendedValrizoApps = new ObservableCollection<IValrizoApp>();
            AppsToInstall = new TrulyObservableCollection<IAppToInstall>();

            // The Valrizo apps provider is built from the storage adapter and app loader created
            // just before it, so those two must exist first.
            autodeskAppLoader = installFactory.AutodeskAppLoader();

            valrizoStorageAdapter = installFactory.ValrizoStorageAdapter();
            var valrizoAppLoader = installFactory.ValrizoAppLoader();
            valrizoAppInstaller = installFactory.ValrizoAppInstaller();
            valrizoAppsProvider = installFactory.ValrizoAppsProvider(valrizoStorageAdapter, valrizoAppLoader);
            appsToInstallProvider = installFactory.AppsToInstallProvider();

            allLanguagesModel = new AllLanguagesModel();
            allRegionsModel = new AllRegionsModel();

            // Every page receives this instance as its navigator, so a button on any page calls
            // back into Navigate with a destination name.
            splashScreenViewModel = new SplashScreenViewModel(this);
            welcomeViewModel = new WelcomeViewModel(allLanguagesModel, allRegionsModel, this, this);
            bmSelectAppsViewModel = new BM_SelectAppsViewModel(this, RecommendedValrizoApps);
            amSelectAppsViewModel = new AM_SelectAppsViewModel(this, AllValrizoApps);
            eulaViewModel = new EulaViewModel(this, AppsToInstall);
            summaryViewModel = new SummaryViewModel(this, AppsToInstall);
            installationViewModel = new InstallationViewModel(this, AppsToInstall, this);
            noItemsToDisplayViewModel = new NoItemsToDisplayViewModel(this);

            // Preselects the welcome page's language and region from the operating system
            // settings, falling back to defaults when nothing matches.
            SetLanguageByCurrentCulture();
            SetRegionByCurrentRegion();

            // The wizard starts on the welcome page; the app lists stay empty until
            // LoadDataFromValrizoStorage runs.
            CurrentView = welcomeViewModel;
            App.SessionStarted(); //send sessionStart to GA - App.cs
            Ga4Setup.SendData();
        }

        //Zum Speichern der zu installierenden Apps:
        public ObservableCollection<IAppToInstall> AppsToInstall { get; set; }
        /// <summary>
        /// Both IDs are read from the welcome page's current selection, so reading either one with
        /// no selection throws a NullReferenceException.
        /// </summary>
        public string Language
        {
            get { return SelectedLanguage.ID; } //e.g. en
        }
        public string Region
        {
            get { return SelectedRegion.ID; } //e.g. aut, gbr, fra
        }

        public ObservableCollection<IAutodeskApp> AutodeskApps { get; }
        public ObservableCollection<IValrizoApp> AllValrizoApps { get; }
        public ObservableCollection<IValrizoApp> RecommendedValrizoApps { get; }

        /// <summary>
        /// These hold no state of their own; the welcome view model is the single owner of the
        /// chosen language and region.
        /// </summary>
        private LanguageModel SelectedLanguage
        {
            get => welcomeViewModel.SelectedLanguage;
            set => welcomeViewModel.SelectedLanguage = value;
        }

        private LanguageModel SelectedRegion
        {
            get => welcomeViewModel.SelectedRegion;
            set => welcomeViewModel.SelectedRegion = value;
        }

        /// <summary>
        /// The Equals check skips a notification when the same page is set again, for example when
        /// the welcome page is chosen while it is already showing.
        /// </summary>
        public object CurrentView
        {
            get => currentView;
            private set
            {
                if (Equals(value, currentView))
                    return;

                currentView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds "Basic" or "Advanced", depending on which select page was last visited, and is
        /// passed to analytics when installation starts; it stays null if neither page was opened.
        /// </summary>
        private string UsedMode { get; set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged

        /// <summary>
        /// Shows the splash screen while loading and does not switch away from it afterwards.
        /// </summary>
        public async Task LoadDataFromValrizoStorage()
        {
            CurrentView = splashScreenViewModel;
            // Language and Region are read inside LoadAllValrizoApps, so the welcome page
            // selections must be final before this runs.
            LoadAutodeskApps();
            await LoadAllValrizoApps();

            // HasEffect must be set before UpdateRecommendedValrizoApps filters on it.
            SetHasEffectToValrizoApps();
            // This also fills AvailableValrizoAppVersions, which the loop below reads. Swapping
            // the two steps would preselect from an unset list.
            UpdateRecommendedValrizoApps();
            // Only recommended apps get a preselected version; apps outside that list keep
            // whatever install state they already had.
            foreach (var valrizoApp in RecommendedValrizoApps)
            {
                valrizoApp.SetToInstall(valrizoApp.AvailableValrizoAppVersions.FirstOrDefault()); // Default: Latest version
            }
        }

        /// <summary>
        /// Bound to the window, so the notification lets the UI react when closing is blocked or
        /// allowed again.
        /// </summary>
        public bool PreventFromClosing
        {
            get => preventFromClosing;
            set
            {
                if (value == preventFromClosing)
                    return;

                preventFromClosing = value;
                OnPropertyChanged();
            }
        }

        public string Title => string.Format("(v {0})", Assembly.GetExecutingAssembly().GetName().Version);

        /// <summary>
        /// The argument is ignored; the only check is the PreventFromClosing flag.
        /// </summary>
        public void Close(string s)
        {
            if (PreventFromClosing)
                return;

            Application.Current.MainWindow?.Close();
        }

        /// <summary>
        /// Navigation is driven by plain destination strings, and any unknown name is silently
        /// ignored. Because the method is async void, the Install branch returns control to the
        /// caller at its first await while the download and installation continue.
        /// </summary>
        public async void Navigate(string destination)
        {
            switch (destination)
            {
                case "Welcome":
                    CurrentView = welcomeViewModel;
                    break;

                // The NavigateBack values make the back buttons on the EULA and summary pages
                // return to whichever select page the user came from.
                case "SelectAppsBasic":
                    UsedMode = "Basic";
                    //Update navigateBack of following Views
                    eulaViewModel.NavigateBack = "SelectAppsBasic";
                    summaryViewModel.NavigateBack = "SelectAppsBasic";
                    // When no recommended apps are displayed, a placeholder page is shown instead
                    // of an empty list.
                    CurrentView = bmSelectAppsViewModel.DisplayedValrizoApps.Count == 0
                        ? (object)noItemsToDisplayViewModel
                        : bmSelectAppsViewModel;
                    // The region is passed on here, when a mode is chosen, because at this point
                    // the welcome selection is final.
                    App.SetRegion(Region);
                    break;

                case "SelectAppsAdvanced":
                    UsedMode = "Advanced";
                    //Update navigateBack of following Views
                    eulaViewModel.NavigateBack = "SelectAppsAdvanced";
                    summaryViewModel.NavigateBack = "SelectAppsAdvanced";
                    CurrentView = amSelectAppsViewModel;
                    App.SetRegion(Region);
                    break;

                case "EULA":
                    // The list is rebuilt from AllValrizoApps every time this page is reached, in
                    // both modes. Returning from the summary and changing the selection is
                    // reflected.
                    UpdateAppsToInstall();
                    // If no app to install requires EULA acceptance, including when the list is
                    // empty, the EULA page is skipped and the summary is shown directly.
                    CurrentView = AcceptEulaRequired() ? (object)eulaViewModel : summaryViewModel;
                    break;

                case "Summary":
                    CurrentView = summaryViewModel;
                    break;

                case "Install":
                    App.ChosenModeForInstallation(UsedMode);
                    // Closing is blocked before any await, so the window stays open for the whole
                    // download and install sequence.
                    PreventFromClosing = true;
                    CurrentView = installationViewModel;
                    try
                    {
                        // Packages are downloaded first, and the installer only receives the list
                        // once every download has finished. A download exception therefore skips
                        // InstallAll entirely.
                        await DownloadInstallationPackages(AppsToInstall);
                        valrizoAppInstaller.AppsToInstall = AppsToInstall;
                        await valrizoAppInstaller.InstallAll();
                    }
                    catch (Exception ex)
                    {
                        // A failed download stops the run before anything is removed or installed;
                        // the app it stopped at shows the error, and the result below is shown.
                        foreach (var appToInstall in AppsToInstall.Where(x => x.InstallationProgress == InstallationProgress.Downloading))
                        {
                            appToInstall.InstallationProgress = InstallationProgress.Failed;
                            appToInstall.InstallationFailedMessage = ex.Message;
                        }
                    }
                    // Reporting, unblocking and the message box run on both the success path and
                    // the failure path, because the catch does not rethrow.
                    App.AdjustGAForInstallationReport();
                    ReportInstallationResultsToGA();
                    // Closing is allowed again before the modal message box, so the window can be
                    // closed once the result is shown.
                    PreventFromClosing = false;
                    ShowInstallationResultMessage();
                    break;
            }
        }

        /// <summary>
        /// Sends one installation record per app, with mode, name, version, task and final
        /// progress, and then pushes the collected data in a single SendData call.
        /// </summary>
        private void ReportInstallationResultsToGA()
        {
            foreach (var appToInstall in AppsToInstall)
            {
                App.Installation(
                    UsedMode,
                    appToInstall.DisplayName,
                    appToInstall.VersionToInstall,
                    appToInstall.InstallTask,
                    appToInstall.InstallationProgress);
            }
            Ga4Setup.SendData();
        }

        /// <summary>
        /// An empty AppsToInstall leaves the flag true, so the completed message is shown even when
        /// nothing was installed. Any app not at Successful, including those set to KeepUnchanged,
        /// leads to the incomplete warning.
        /// </summary>
        private void ShowInstallationResultMessage()
        {
            bool allInstalledSuccessfully = true;

            foreach (var appToInstall in AppsToInstall)
            {
                if (appToInstall.InstallationProgress != InstallationProgress.Successful)
                {
                    allInstalledSuccessfully = false;
                    break;
                }
            }
            if (allInstalledSuccessfully)
            {
                MessageBox.Show(
                    Resources.InstallationCompleted,
                    Resources.ValrizoInstallerTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    Resources.InstallationIncomplete,
                    Resources.ValrizoInstallerTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        [Obsolete]
        private void Ga4InstalledApps()
        {
            if (AppsToInstall != null)
            {
                if (AppsToInstall.Count > 0)
                    foreach (var appinstall in AppsToInstall)
                    {
                        ga4Setup.SendEventToGa(appinstall.DisplayName + "_" + SelectedRegion.DisplayName + "_" + Language, 1);
                    }
                else
                {
                    ga4Setup.SendEventToGa("Installed_Nothing", 0);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one app needs EULA acceptance; an empty list returns false.
        /// </summary>
        private bool AcceptEulaRequired()
        {
            foreach (var appToInstall in AppsToInstall)
                if (appToInstall.AcceptedEulaRequired)
                    return true;

            return false;
        }

        /// <summary>
        /// Downloads run one after another in list order. Only apps whose tasks include Install are
        /// touched, so other tasks need no package.
        /// </summary>
        private async Task DownloadInstallationPackages(IEnumerable<IAppToInstall> appsToInstall)
        {
            foreach (var appToInstall in appsToInstall)
            {
                if (appToInstall.HasInstallTask(InstallTaskEnum.Install))
                {
                    // An install with no download link is downgraded to KeepUnchanged rather than
                    // failing, so the installer leaves that app alone.
                    if (string.IsNullOrWhiteSpace(appToInstall.MsiDownloadLink))
                    {
                        appToInstall.InstallTask = InstallTaskEnum.KeepUnchanged;
                    }
                    else
                    {
                        // The Downloading state is set before the await. If DownloadFile throws,
                        // this app is left at Downloading, which is how the catch in Navigate
                        // finds the app that failed. The apps after it are never downloaded.
                        appToInstall.InstallationProgress = InstallationProgress.Downloading;
                        string msiFullFileName = await valrizoStorageAdapter.DownloadFile(appToInstall.MsiDownloadLink);
                        appToInstall.MsiFullFileName = msiFullFileName;
                        appToInstall.InstallationProgress = InstallationProgress.Downloaded;
                    }
                }
            }
        }

        /// <summary>
        /// The list is rebuilt from the full app list rather than the recommended one, so
        /// selections made on either select page end up here.
        /// </summary>
        private void UpdateAppsToInstall()
        {
            // Clear and refill rather than replace, because the EULA, summary and installation
            // view models hold this same collection instance. AllValrizoApps and
            // RecommendedValrizoApps are refilled the same way for the select-apps view models.
            AppsToInstall.Clear();
            foreach (var appToInstall in appsToInstallProvider.GetAppsToInstall(AllValrizoApps))
                AppsToInstall.Add(appToInstall);
        }

        /// <summary>
        /// Each app is first reset to no effect and then re-marked for every installed Autodesk app
        /// whose Code equals its SoftwarePlatform. Running this again after a reload therefore does
        /// not keep stale app-level flags.
        /// </summary>
        private void SetHasEffectToValrizoApps()
        {
            foreach (var valrizoApp in AllValrizoApps)
            {
                valrizoApp.HasEffect = false;
                foreach (var autodeskApp in AutodeskApps)
                {
                    bool foundCorrectAutodeskApp = autodeskApp.Code == valrizoApp.SoftwarePlatform;
                    if (foundCorrectAutodeskApp)
                    {
                        valrizoApp.HasEffect = true;

                        foreach (var valrizoAppVersion in valrizoApp.ValrizoAppVersions)
                        {
                            // The |= lets a version stay marked once any installed copy of the
                            // platform falls in its range, for example two Revit installs. With
                            // ApiVersionMin 2023 and ApiVersionMax 2025, an installed 2024 lies
                            // inside the range and marks the version.
                            valrizoAppVersion.HasEffect |=
                                Helpers.CompareVersions(valrizoAppVersion.ApiVersionMin.ToString(),
                                    autodeskApp.Version) <= 0
                                && Helpers.CompareVersions(valrizoAppVersion.ApiVersionMax.ToString(),
                                    autodeskApp.Version) >= 0;

                            if (!valrizoAppVersion.HasEffect)
                            {
                                // When the minimum and maximum are equal, the warning names a
                                // single required version, such as "Autodesk Revit 2024";
                                // otherwise it names the range, such as "Autodesk Revit 2023 -
                                // 2025".
                                if (valrizoAppVersion.ApiVersionMin == valrizoAppVersion.ApiVersionMax)
                                {
                                    valrizoAppVersion.WarningMessage = Resources.Msg_RequiredAutodeskAppVersionNotFound
                                        + " (" + AdskAppFullName(valrizoApp) + " " + valrizoAppVersion.ApiVersionMin + ")";
                                }
                                else
                                {
                                    valrizoAppVersion.WarningMessage = Resources.Msg_RequiredAutodeskAppVersionNotFound
                                        + " (" + AdskAppFullName(valrizoApp) + " " + valrizoAppVersion.ApiVersionMin + " - " + valrizoAppVersion.ApiVersionMax + ")";
                                }
                            }
                        }
                    }
                }

                //Essentially, this checks if the valrizo application is not found in the autodesk application 
                if (!valrizoApp.HasEffect)
                {
                    // For an app with no matching installed product, every version gets the
                    // app-not-found message, which replaces any version-range warning.
                    foreach (var valrizoAppVersion in valrizoApp.ValrizoAppVersions)
                    {
                        valrizoAppVersion.HasEffect = false;
                        valrizoAppVersion.WarningMessage = Resources.Msg_RequiredAutodeskAppNotFound
                            + " (" + AdskAppFullName(valrizoApp) + ")";
                    }
                }
            }
        }

        /// <summary>
        /// Uses the current Language and Region, asks only for Active apps, and sorts them by
        /// platform code, so INV apps come before RVT and RVT before VLT.
        /// </summary>
        private async Task LoadAllValrizoApps()
        {
            AllValrizoApps.Clear();
            foreach (var valrizoApp in
                (await valrizoAppsProvider.GetValrizoApps(Language, Region, LifecycleState.Active)).OrderBy(x => x.SoftwarePlatform))
                AllValrizoApps.Add(valrizoApp);
        }

        /// <summary>
        /// The loaded apps are materialized once, so the instances that get event handlers are the
        /// same ones placed in AutodeskApps.
        /// </summary>
        private void LoadAutodeskApps()
        {
            var loadedAutodeskApps = autodeskAppLoader.LoadApps().ToArray();
            foreach (var loadedAutodeskApp in loadedAutodeskApps)
                loadedAutodeskApp.PropertyChanged += LoadAutodeskApp_PropertyChanged;

            AutodeskApps.Clear();
            foreach (var autodeskApp in loadedAutodeskApps)
                AutodeskApps.Add(autodeskApp);
        }

        /// <summary>
        /// Rebuilds only the recommended list; HasEffect is not recalculated here.
        /// </summary>
        private void LoadAutodeskApp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateRecommendedValrizoApps();
        }

        /// <summary>
        /// Returns true as soon as any available version compares above the installed version
        /// string. It returns false when the available list is empty.
        /// </summary>
        private bool UpdateAvailable(IValrizoApp valrizoApp)
        {
            string installedVersion = valrizoApp.InstalledVersion;
            foreach (var valrizoAppVersion in valrizoApp.AvailableValrizoAppVersions)
            {
                if (Helpers.CompareVersions(valrizoAppVersion.Version, installedVersion) > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears and refills rather than replacing the collection, because the basic select page
        /// holds this same instance.
        /// </summary>
        private void UpdateRecommendedValrizoApps()
        {
            // The Contains check keeps an app listed once even if AllValrizoApps holds it twice.
            var filteredValrizoApps = AllValrizoApps
                .Where(Helpers.IsRecommended)
                .ToList();

            RecommendedValrizoApps.Clear();
            foreach (var valrizoApp in filteredValrizoApps)
            {
                if (!RecommendedValrizoApps.Contains(valrizoApp))
                {
                    // A recommended app is offered all of its versions, unfiltered, so the
                    // FirstOrDefault in LoadDataFromValrizoStorage picks the first entry of
                    // ValrizoAppVersions.
                    valrizoApp.AvailableValrizoAppVersions = valrizoApp.ValrizoAppVersions;
                    RecommendedValrizoApps.Add(valrizoApp);
                }
            }
        }

        //###########################################
        // Determining the Languages based on the systemlanguage
        //###########################################
        //1.Determine the current language, 2. Choose the available languages, 
        private void SetLanguageByCurrentCulture()
        {
            //1. Pick current Language
            CultureInfo ciCurrent = Thread.CurrentThread.CurrentUICulture;
            //2. Check if the Language is available: When yes, mark the language.
            foreach (LanguageModel availableLanguage in allLanguagesModel.AvailableLanguages)
            {
                // Compares case-insensitively against the UI culture's two-letter code, so a de-AT
                // UI culture yields "de" and matches a language with ID "DE" or "de".
                if (availableLanguage.ID.ToLower() == ciCurrent.TwoLetterISOLanguageName.ToLower())
                {
                    SelectedLanguage = availableLanguage;
                    break;
                }
            }
            //3. Choose the default language (English)
            if (SelectedLanguage == null)
            {
                // The fallback is taken by list position, so it depends on the order of
                // AvailableLanguages.
                SelectedLanguage = allLanguagesModel.AvailableLanguages[2]; //English as default language
            }
        }

        /// <summary>
        /// Uses the system region rather than the UI culture, so the region can differ from the
        /// language chosen above.
        /// </summary>
        private void SetRegionByCurrentRegion()
        {
            //1. Pick current Region
            string RegionAbr = RegionInfo.CurrentRegion.ThreeLetterISORegionName;

            //2. Check if the Region is available: When yes, mark the region.
            foreach (LanguageModel availableRegion in allRegionsModel.AvailableRegions)
            {
                // RegionInfo gives an upper-case three-letter code such as "AUT", and lower-casing
                // both sides lets it match an ID like "aut".
                if (availableRegion.ID.ToLower() == RegionAbr.ToLower())
                {
                    SelectedRegion = availableRegion;
                    break;
                }
            }
            //3. Choose the default region (neutral)
            if (SelectedRegion == null)
            {
                // If no region has the ID "neutral", FirstOrDefault leaves the selection null, and
                // reading Region later throws.
                SelectedRegion = allRegionsModel.AvailableRegions
                    .FirstOrDefault(x => x.ID == "neutral"); //Neutral as standard
            }
        }

        #region helpers

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the CurrentView setter raises
        /// "CurrentView" without passing a string.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the property value and calls OnPropertyChanged(), if value has changed
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the default equality for T, so an equal value returns false and raises no
            // notification.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Maps a platform code to the product name used in warning messages; any other code,
        /// including null, returns an empty string.
        /// </summary>
        private string AdskAppFullName(IValrizoApp valrizoApp)
        {
            string str = "";
            switch (valrizoApp.SoftwarePlatform)
            {
                case "INV":
                    str = "Autodesk Inventor";
                    break;

                case "RVT":
                    str = "Autodesk Revit";
                    break;

                case "VLT":
                    str = "Autodesk Vault Professional";
                    break;
            }
            return str;
        }

        #endregion helpers
    }
}
