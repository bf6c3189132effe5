/*
 * Drives the installer's app-selection screen. The constructor gets its loaders, storage adapter
 * and providers from the shared InstallerFactory. Initialize then picks a language from the UI
 * culture, loads the IAutodeskApp list and the active IValrizoApp catalogue, flags which apps and
 * versions fit the loaded IAutodeskApp entries, and builds RecommendedValrizoApps. That list is
 * rebuilt whenever a loaded IAutodeskApp raises PropertyChanged or the filter changes. It only
 * ever holds apps whose SoftwarePlatform equals the Code of an IAutodeskApp with InstallRequested
 * set. Changing Language reloads descriptions and display names for the loaded apps from the
 * storage adapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Valrizo.ValrizoInstaller.Model;
using Valrizo.ValrizoInstaller.ModelProvider;
using Newtonsoft.Json;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    public class SelectAppsViewModel : INotifyPropertyChanged
    {
        private string language;

        private IValrizoApp selectedValrizoApp;

        private LanguageModel selectedLanguage;
        
        private readonly IAutodeskAppLoader autodeskAppLoader;

        private readonly IValrizoStorageAdapter valrizoStorageAdapter;

        private readonly IValrizoAppInstaller valrizoAppInstaller;

        private readonly IValrizoAppsProvider valrizoAppsProvider;

        private readonly IAppsToInstallProvider appsToInstallProvider;

        private readonly InstallerFactory installFactory = InstallerFactory.Instance;

        /// <summary>
        /// The filter used by UpdateRecommendedValrizoApps, changed only through
        /// SetValrizoAppsFilter.
        /// </summary>
        private ValrizoAppsFilterEnum valrizoAppsFilter = ValrizoAppsFilterEnum.Browse;

        /// <summary>
        /// Browse keeps every matching app with at least one version, Recommended keeps those
        /// Helpers.IsRecommended accepts, Installed keeps those with Installed set, and Update
        /// keeps installed apps for which UpdateAvailable finds a newer version.
        /// </summary>
        public enum ValrizoAppsFilterEnum
        {
            Browse,
            Recommended,
            Installed,
            Update
        }

        public SelectAppsViewModel()
        {
            AutodeskApps = new System.Collections.ObjectModel.ObservableCollection<IAutodeskApp>();
            AllValrizoApps = new System.Collections.ObjectModel.ObservableCollection<IValrizoApp>();
            RecommendedValrizoApps = new System.Collections.ObjectModel.ObservableCollection<IValrizoApp>();
            autodeskAppLoader = installFactory.AutodeskAppLoader();
            valrizoStorageAdapter = installFactory.ValrizoStorageAdapter();
            IValrizoAppLoader valrizoAppLoader = installFactory.ValrizoAppLoader();
            valrizoAppInstaller = installFactory.ValrizoAppInstaller();
            // The apps provider receives the same storage adapter instance that later downloads
            // installation files and fetches product texts.
            valrizoAppsProvider = installFactory.ValrizoAppsProvider(valrizoStorageAdapter, valrizoAppLoader);
            appsToInstallProvider = installFactory.AppsToInstallProvider();
            // Called last, because Initialize reads every collection and dependency assigned
            // above.
            Initialize();
        }
        
        public System.Collections.ObjectModel.ObservableCollection<IAutodeskApp> AutodeskApps { get; }

        public System.Collections.ObjectModel.ObservableCollection<IValrizoApp> AllValrizoApps { get; }

        public System.Collections.ObjectModel.ObservableCollection<IValrizoApp> RecommendedValrizoApps { get; }
        

        #region Language
        public LanguageModel SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                // The value must not be null, since its ID is read to set Language, which
                // refreshes the app texts in turn.
                Language = value.ID;
            }
        }

        public string Language
        {
            get => language;
            set
            {
                language = value;
                // Each assignment starts a new fetch of product texts, even if the value is the
                // same.
                UpdateAllValrizoAppsLanguage();
            }
        }
        #endregion

        #region ValrizoApp


        public IValrizoApp SelectedValrizoApp
        {
            get => selectedValrizoApp;
            set
            {
                SetField(ref selectedValrizoApp, value);
                // SelectedValrizoAppNotNull is derived from this field, so bindings to it are
                // notified here as well.
                OnPropertyChanged(nameof(SelectedValrizoAppNotNull));
            }
        }

        public bool SelectedValrizoAppNotNull => SelectedValrizoApp != null;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;


        #region Load Apps Methods

        private void LoadAutodeskApps()
        {
            // Materialised once, so the instances that get the handler are the same ones added to
            // the collection.
            IAutodeskApp[] autodeskApps = autodeskAppLoader.LoadApps().ToArray();
            foreach (IAutodeskApp autodeskApp in autodeskApps)
            {
                // A PropertyChanged from any loaded app rebuilds the recommended list, because
                // that list depends on each app's InstallRequested flag.
                autodeskApp.PropertyChanged += LoadAutodeskApp_PropertyChanged;
            }

            // Cleared and refilled in place, so bindings to the ObservableCollection see the new
            // items.
            AutodeskApps.Clear();
            foreach (IAutodeskApp autodeskApp in autodeskApps)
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
            // Cleared before the await, so the list stays empty while the provider is loading.
            AllValrizoApps.Clear();

                    // Requests active apps for the current Language, which may still be null if no
                    // culture matched. Ordering by SoftwarePlatform groups the list by platform.
                    IEnumerable<IValrizoApp> valrizoApps = await valrizoAppsProvider.GetValrizoApps(Language, "neutral", LifecycleState.Active);
                    foreach (IValrizoApp valrizoApp in valrizoApps.OrderBy(x => x.SoftwarePlatform))
                    {
                        AllValrizoApps.Add(valrizoApp);
                    }
                

        }

        /// <summary>
        /// Downloads packages one at a time and records each file path and progress on the entry
        /// itself. Entries not marked for installation are left untouched.
        /// </summary>
        private async Task DownloadInstallationPackages(IEnumerable<IAppToInstall> appsToInstall)
        {
            foreach (IAppToInstall appToInstall in appsToInstall)
            {
                if (!appToInstall.HasInstallTask(InstallTaskEnum.Install))
                {
                    continue;
                }

                if (string.IsNullOrWhiteSpace(appToInstall.MsiDownloadLink))
                {
                    // With no download link, the entry is switched to KeepUnchanged, so it no
                    // longer counts as an install task.
                    appToInstall.InstallTask = InstallTaskEnum.KeepUnchanged;
                    continue;
                }
                // Progress goes to Downloading before the await and to Downloaded after it, and
                // MsiFullFileName is set in between.
                appToInstall.InstallationProgress = InstallationProgress.Downloading;
                string fullFileName = await valrizoStorageAdapter.DownloadFile(appToInstall.MsiDownloadLink);
                appToInstall.MsiFullFileName = fullFileName;
                appToInstall.InstallationProgress = InstallationProgress.Downloaded;
            }
        }

        #endregion

        /// <summary>
        /// The order matters: both app lists must be loaded before HasEffect is computed and before
        /// the recommended list is built, and default versions can only be set once that list
        /// exists.
        /// </summary>
        public async Task Initialize()
        {
            SetLanguageByCurrentCulture();
            LoadAutodeskApps();
            await LoadAllValrizoApps();

            SetHasEffectToValrizoApps();

            UpdateRecommendedValrizoApps();

            foreach (IValrizoApp valrizoApp in RecommendedValrizoApps)
            {
                // UpdateRecommendedValrizoApps keeps only apps that have at least one version, so
                // every app here gets its first version as the default.
                valrizoApp.RequestedVersion = valrizoApp.AvailableValrizoAppVersions.FirstOrDefault();
            }
        }

        private void SetHasEffectToValrizoApps()
        {
            foreach (IValrizoApp valrizoApp in AllValrizoApps)
            {
                // Reset first, so an app is flagged only if some loaded IAutodeskApp has the same
                // Code as its SoftwarePlatform.
                valrizoApp.HasEffect = false;
                foreach (IAutodeskApp autodeskApp in AutodeskApps)
                {
                    if (autodeskApp.Code != valrizoApp.SoftwarePlatform)
                    {
                        continue;
                    }
                    valrizoApp.HasEffect = true;

                    foreach (IValrizoAppVersion valrizoAppVersion in valrizoApp.ValrizoAppVersions)
                    {
                        // Flags a version when the app's version lies within ApiVersionMin to
                        // ApiVersionMax, bounds included. For example, min 2022, max 2024 and app
                        // version "2023" give true. Because of |=, a match for one IAutodeskApp is
                        // not undone by a later one.
                        valrizoAppVersion.HasEffect |= Helpers.CompareVersions(valrizoAppVersion.ApiVersionMin.ToString(), autodeskApp.Version) <= 0 &&
                                                      Helpers.CompareVersions(valrizoAppVersion.ApiVersionMax.ToString(), autodeskApp.Version) >= 0;
                    }
                }
            }
        }

        private void SetLanguageByCurrentCulture()
        {
            System.Globalization.CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            AllLanguagesModel allLanguagesModel = new AllLanguagesModel();
            foreach (LanguageModel LanguageModel in allLanguagesModel.AvailableLanguages)
            {
                // Case-insensitive match on the two-letter language of the UI culture, so "de-DE"
                // matches an ID of "de". The first match wins. With no match, SelectedLanguage and
                // Language stay unset.
                if (LanguageModel.ID.ToLower() == currentCulture.TwoLetterISOLanguageName.ToLower())
                {
                    SelectedLanguage = LanguageModel;
                    break;
                }
            }
        }

        // On Select App Tab
        private void UpdateRecommendedValrizoApps()
        {
            // Collected in a temporary list first, so RecommendedValrizoApps is cleared and
            // refilled only once per rebuild.
            List<IValrizoApp> recommendedValrizoApps = new List<IValrizoApp>();
            foreach (IAutodeskApp valrizoAutodeskApp in AutodeskApps)
            {
                // Only IAutodeskApp entries the user has asked to install add anything to the
                // list.
                if (!valrizoAutodeskApp.InstallRequested)
                {
                    continue;
                }

                int autodeskMajorVersion = int.Parse(valrizoAutodeskApp.Version.Split('.')[0]);
                string autodeskCode = valrizoAutodeskApp.Code;
                foreach (IValrizoApp valrizoApp in AllValrizoApps)
                {
                   
                    if (valrizoApp.SoftwarePlatform != autodeskCode)
                    {
                        continue;
                    }
                   
                    // Side effect: every app whose platform matches gets
                    // AvailableValrizoAppVersions set here, which UpdateAvailable and Initialize
                    // read later.
                    valrizoApp.AvailableValrizoAppVersions = valrizoApp.ValrizoAppVersions;
                    if (!valrizoApp.AvailableValrizoAppVersions.Any())
                    {
                        continue;
                    }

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
                            if (valrizoApp.Installed && UpdateAvailable(valrizoApp))
                            {
                                recommendedValrizoApps.Add(valrizoApp);
                            }
                            

                            break;
                        default:
                            // Reached only if the filter holds a value outside the four enum
                            // members.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            RecommendedValrizoApps.Clear();
            foreach (IValrizoApp valrizoApp in recommendedValrizoApps)
            {
                // An app can be added once per matching IAutodeskApp. For example, two requested
                // entries with the same Code add each matching app twice, and this check keeps one
                // copy.
                if (RecommendedValrizoApps.Contains(valrizoApp))
                {
                    continue;
                }
                RecommendedValrizoApps.Add(valrizoApp);
            }
        }

        /// <summary>
        /// True as soon as any available version makes Helpers.CompareVersions(available,
        /// installed) positive. For example, installed "1.2" with available "1.1" and "1.3" gives
        /// true at "1.3".
        /// </summary>
        private bool UpdateAvailable(IValrizoApp valrizoApp)
        {
            string installedVersion = valrizoApp.InstalledVersion;
            foreach (IValrizoAppVersion availableValrizoAppVersion in valrizoApp.AvailableValrizoAppVersions)
            {
                string availableVersion = availableValrizoAppVersion.Version;
                if (Helpers.CompareVersions(availableVersion, installedVersion) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        private async Task UpdateAllValrizoAppsLanguage()
        {
            string lng=null;
            // A blank or null Language falls back to "en" for the product lookup.
            if (string.IsNullOrWhiteSpace(Language)){
                lng = "en";
            }
            else
                lng = Language;

            IEnumerable<IProductInfo> valrizoProducts = await valrizoStorageAdapter.GetValrizoProducts(lng);
            foreach (IValrizoApp valrizoApp in AllValrizoApps)
            {
                // Matched by ProductName, taking the first product found. Apps with no match keep
                // their current description and display name.
                IProductInfo productInfo = valrizoProducts.FirstOrDefault(x => x.ProductName == valrizoApp.ProductName);
                if (productInfo == null)
                {
                    continue;
                }

                valrizoApp.Description = productInfo.Description;
                valrizoApp.ProductDisplayName = productInfo.DisplayName;
            }
        }

        #region INotifyPropertyChanged methods

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values under the default comparer raise no event and return false.
            // CallerMemberName supplies the calling property's name.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        public void SetValrizoAppsFilter(ValrizoAppsFilterEnum filter)
        {
            valrizoAppsFilter = filter;
            // The list is rebuilt immediately, so the new filter shows without another trigger.
            UpdateRecommendedValrizoApps();
        }
    }
}
