/*
 * Holds the state behind an app selection screen: the constructor takes its collaborators from the
 * InstallerFactory singleton and starts Initialize. Initialize picks a language from the UI
 * culture, loads the installed Autodesk apps, fetches active Valrizo apps in that language, marks
 * which apps and versions apply to the Autodesk apps found, and builds the recommended list.
 * RecommendedValrizoApps is rebuilt whenever any loaded Autodesk app raises PropertyChanged or the
 * filter changes. It keeps only apps whose platform matches an Autodesk app with InstallRequested
 * set. The three observable collections are created once and then cleared and refilled in place,
 * so bindings to them stay valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Valrizo.ValrizoInstaller.Model;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    public class SelectAppsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to Browse, the first enum member, until SetValrizoAppsFilter is called.
        /// </summary>
        private ValrizoAppsFilterEnum valrizoAppsFilter;
        /// <summary>
        /// Two-letter language ID copied from SelectedLanguage; it stays null when no available
        /// language matches the UI culture.
        /// </summary>
        private string language;
        private IValrizoApp selectedValrizoApp;
        private LanguageModel selectedLanguage;

        private readonly IAutodeskAppLoader autodeskAppLoader;
        private readonly IValrizoStorageAdapter valrizoStorageAdapter;
        private readonly IValrizoAppInstaller valrizoAppInstaller;
        private readonly IValrizoAppsProvider valrizoAppsProvider;
        private readonly IAppsToInstallProvider appsToInstallProvider;
        /// <summary>
        /// Field initializers run before the constructor body, so the factory is ready when the
        /// collaborators are created below.
        /// </summary>
        private readonly InstallerFactory installFactory = InstallerFactory.Instance;

        public SelectAppsViewModel()
        {
            AutodeskApps = new ObservableCollection<IAutodeskApp>();
            AllValrizoApps = new ObservableCollection<IValrizoApp>();
            RecommendedValrizoApps = new ObservableCollection<IValrizoApp>();
            autodeskAppLoader = installFactory.AutodeskAppLoader();
            valrizoStorageAdapter = installFactory.ValrizoStorageAdapter();
            var valrizoAppLoader = installFactory.ValrizoAppLoader();
            valrizoAppInstaller = installFactory.ValrizoAppInstaller();
            // The provider gets the same storage adapter that is later used for downloads and
            // description lookups.
            valrizoAppsProvider = installFactory.ValrizoAppsProvider(valrizoStorageAdapter, valrizoAppLoader);
            appsToInstallProvider = installFactory.AppsToInstallProvider();

            // The returned task is not awaited, so the constructor returns while Valrizo apps are
            // still being fetched; bound views see the collections fill through their change
            // notifications.
            Initialize();            
        }
        public ObservableCollection<IAutodeskApp> AutodeskApps { get; }
        public ObservableCollection<IValrizoApp> AllValrizoApps { get; }
        public ObservableCollection<IValrizoApp> RecommendedValrizoApps { get; }
        public LanguageModel SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                // Setting Language is what starts the description reload; SelectedLanguage itself
                // raises no PropertyChanged.
                Language = value.ID;
            }
        }
        public string Language
        {
            get => language;
            set
            {
                language = value;
                // The returned task is not awaited, so the setter returns before any description
                // changes. Only apps already in AllValrizoApps when the product list arrives get
                // new texts. Apps added after that keep theirs until the language is set again.
                UpdateAllValrizoAppsLanguage();
            }
        }
        public IValrizoApp SelectedValrizoApp
        {
            get => selectedValrizoApp;
            set
            {
                SetField(ref selectedValrizoApp, value);
                // SetField raises nothing when the value is unchanged, but this notification is
                // raised on every assignment.
                OnPropertyChanged(nameof(SelectedValrizoAppNotNull));
            }
        }

        public bool SelectedValrizoAppNotNull => SelectedValrizoApp != null;

        private void LoadAutodeskApps()
        {
            // Materialized once so the same instances are both subscribed and added, even if the
            // loader's sequence would yield new objects on a second pass.
            var autodeskApps = autodeskAppLoader.LoadApps().ToArray();
            foreach (var autodeskApp in autodeskApps)
            {
                // Any property change on any Autodesk app rebuilds the whole recommended list, not
                // just the change to InstallRequested.
                autodeskApp.PropertyChanged += LoadAutodeskApp_PropertyChanged;
            }
            AutodeskApps.Clear();
            foreach (var autodeskApp in autodeskApps)
            {
                AutodeskApps.Add(autodeskApp);
            }
        }

        private void LoadAutodeskApp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateRecommendedValrizoApps();
        }

        private async Task LoadAllValrizoApps()
        {
            AllValrizoApps.Clear();
            // Language may be null here. OrderBy is stable, so apps on the same platform keep the
            // provider's order.
            foreach (var valrizoApp in (await valrizoAppsProvider.GetValrizoApps(Language, "neutral", LifecycleState.Active)).OrderBy(x => x.SoftwarePlatform))
            {
                AllValrizoApps.Add(valrizoApp);
            }
        }
        
        /// <summary>
        /// Downloads run one after another, each finishing before the next starts. Only apps with
        /// an Install task are touched. Those without a link are set to KeepUnchanged, so install
        /// steps that check for the Install task pass them over.
        /// </summary>
        private async Task DownloadInstallationPackages(IEnumerable<IAppToInstall> appsToInstall)
        {                        
            foreach (IAppToInstall appToInstall in appsToInstall)
            {
                if (appToInstall.HasInstallTask(InstallTaskEnum.Install))
                {
                    if (string.IsNullOrWhiteSpace(appToInstall.MsiDownloadLink))
                    {
                        // Address for the msi download is undefined
                        appToInstall.InstallTask = InstallTaskEnum.KeepUnchanged;
                    }
                    else
                    {
                        // Download file from the provider.
                        appToInstall.InstallationProgress = InstallationProgress.Downloading;
                        var fileName = await valrizoStorageAdapter.DownloadFile(appToInstall.MsiDownloadLink);
                        // The local path returned by the adapter is kept for the later msi
                        // install.
                        appToInstall.MsiFullFileName = fileName;
                        appToInstall.InstallationProgress = InstallationProgress.Downloaded;
                    }
                }
            }
            
        }
        
        /// <summary>
        /// The order matters. The language is set first because LoadAllValrizoApps requests apps
        /// in that language. HasEffect and the recommendations both need AutodeskApps and
        /// AllValrizoApps to be loaded.
        /// </summary>
        public async Task Initialize()
        {
            SetLanguageByCurrentCulture();
            LoadAutodeskApps();
            await LoadAllValrizoApps();
            SetHasEffectToValrizoApps();
            UpdateRecommendedValrizoApps();

            foreach (var valrizoApp in RecommendedValrizoApps)
            {
                // Every app in this list passed the Any check when it was collected, so this takes
                // the first version in provider order rather than null.
                valrizoApp.RequestedVersion = valrizoApp.AvailableValrizoAppVersions.FirstOrDefault();
            }
        }

        /// <summary>
        /// An app is marked as having an effect when any loaded Autodesk app has the same code as
        /// its SoftwarePlatform; the flag is reset first, so this call alone decides it.
        /// </summary>
        private void SetHasEffectToValrizoApps()
        {
            foreach (var valrizoApp in AllValrizoApps)
            {
                valrizoApp.HasEffect = false;
                foreach (var autodeskApp in AutodeskApps)
                {
                    if (autodeskApp.Code == valrizoApp.SoftwarePlatform)
                    {
                        valrizoApp.HasEffect = true;
                        foreach (var valrizoAppVersion in valrizoApp.ValrizoAppVersions)
                        {
                            // The version counts when CompareVersions puts ApiVersionMin at or
                            // below the Autodesk version and ApiVersionMax at or above it, so both
                            // ends are inclusive: Min 2022 and Max 2024 accept an Autodesk version
                            // of 2024. Because of the or-assignment, a version flagged true is
                            // never set back to false here.
                            valrizoAppVersion.HasEffect |=
                                Helpers.CompareVersions(valrizoAppVersion.ApiVersionMin.ToString(), autodeskApp.Version) <= 0 &&
                                Helpers.CompareVersions(valrizoAppVersion.ApiVersionMax.ToString(), autodeskApp.Version) >=
                                0;
                        }
                    }
                }
            }
        }

        private void SetLanguageByCurrentCulture()
        {
            // The match is case-insensitive on the two-letter name: a UI culture of de-AT yields
            // "de" and matches an ID of "DE". The first match wins, and with no match nothing is
            // set.
            var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            foreach (var availableLanguage in new AllLanguagesModel().AvailableLanguages)
            {
                if (availableLanguage.ID.ToLower() == culture.TwoLetterISOLanguageName.ToLower())
                {
                    SelectedLanguage = availableLanguage;
                    return;
                }
            }
        }

        private void UpdateRecommendedValrizoApps()
        {
            List<IValrizoApp> recommendedValrizoApps = new List<IValrizoApp>();
            foreach (var autodeskApp in AutodeskApps)
            {
                if (autodeskApp.InstallRequested)
                {
                    var year = int.Parse(autodeskApp.Version.Split('.')[0]);
                    var platformCode = autodeskApp.Code;
                    foreach (var valrizoApp in AllValrizoApps)
                    {
                        if (valrizoApp.SoftwarePlatform == platformCode)
                        {
                            // All versions are offered, not only those flagged HasEffect;
                            // UpdateAvailable reads this list.
                            valrizoApp.AvailableValrizoAppVersions = valrizoApp.ValrizoAppVersions;
                            if (valrizoApp.AvailableValrizoAppVersions.Any())
                            {
                                // A value outside the enum throws ArgumentOutOfRangeException as
                                // soon as a requested platform has an app with versions.
                                switch (valrizoAppsFilter)
                                {
                                    case ValrizoAppsFilterEnum.Browse:
                                        recommendedValrizoApps.Add(valrizoApp);
                                        break;
                                    case ValrizoAppsFilterEnum.Recommended:
                                        if (Helpers.IsRecommended(valrizoApp))
                                        {
                                            recommendedValrizoApps.Add(valrizoApp);
                                        }
                                        break;
                                    case ValrizoAppsFilterEnum.Installed:
                                        if (valrizoApp.Installed)
                                        {
                                            recommendedValrizoApps.Add(valrizoApp);
                                        }
                                        break;                                        
                                    case ValrizoAppsFilterEnum.Update:
                                        // Requires both an installed copy and at least one offered
                                        // version that compares newer.
                                        if (valrizoApp.Installed && UpdateAvailable(valrizoApp))
                                        {
                                            recommendedValrizoApps.Add(valrizoApp);
                                        }
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                        }
                    }
                }
            }

            // One Valrizo app matches every requested Autodesk app with the same code, so it can
            // be collected more than once; duplicates are dropped here. The list is built first so
            // the bound collection is cleared and refilled in one pass.
            RecommendedValrizoApps.Clear();
            // Contains checks the collection being filled, so the first occurrence keeps its
            // position and later repeats are skipped.
            foreach (var app in recommendedValrizoApps)
            {
                if (!RecommendedValrizoApps.Contains(app))
                {
                    RecommendedValrizoApps.Add(app);
                }
            }
        }
        /// <summary>
        /// Scans every offered version against InstalledVersion. Installed "1.2" with offers "1.0"
        /// and "1.3" returns true at "1.3". An empty list returns false.
        /// </summary>
        private bool UpdateAvailable(IValrizoApp valrizoApp)
        {
            var installed = valrizoApp.InstalledVersion;
            foreach (var availableValrizoAppVersion in valrizoApp.AvailableValrizoAppVersions)
            {
                if (Helpers.CompareVersions(availableValrizoAppVersion.Version, installed) > 0)
                {
                    // newer version is available
                    return true;
                }
            }
            return false;
        }

        private async Task UpdateAllValrizoAppsLanguage()
        {
            // Null or blank Language falls back to "en" here, unlike LoadAllValrizoApps, which
            // passes it unchanged.
            var language = string.IsNullOrWhiteSpace(Language) ? "en" : Language;
            var products = await valrizoStorageAdapter.GetValrizoProducts(language);
            foreach (var valrizoApp in AllValrizoApps)
            {
                IProductInfo product =
                    products.FirstOrDefault(x => x.ProductName == valrizoApp.ProductName);
                if (product != null)
                {
                    valrizoApp.Description = product.Description;
                    valrizoApp.ProductDisplayName = product.DisplayName;
                }
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising safe when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer uses Equals, so for reference types that do not override it
            // only the same instance counts as equal.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        /// <summary>
        /// Browse is the zero value, which is why an unset filter field behaves as Browse.
        /// </summary>
        public enum ValrizoAppsFilterEnum
        {
            Browse,
            Recommended,
            Installed,
            Update
        }

        /// <summary>
        /// The list is rebuilt at once. No PropertyChanged is raised for the filter, so views see
        /// the change only through the collection's notifications.
        /// </summary>
        public void SetValrizoAppsFilter(ValrizoAppsFilterEnum filter)
        {
            valrizoAppsFilter = filter;
            UpdateRecommendedValrizoApps();
        }

    }
    
}
