/*
 * Central factory for the installer's components. Callers reach one shared instance through
 * Instance and ask it for loaders, the storage adapter, app and version models, the installer and
 * providers, each typed as an interface. Most methods build a new object on every call, so results
 * of separate calls share no state. The select-apps view model is the exception: it is created on
 * first request and reused afterwards. The parameterless apps-provider method assembles its
 * provider from this factory's own storage adapter and app loader methods.
 */
using Valrizo.ValrizoInstaller.ApplicationLoaders;
using Valrizo.ValrizoInstaller.ValrizoStorage;
using Valrizo.ValrizoInstaller.Model;
using Valrizo.ValrizoInstaller.Install;
using System.Windows.Media;
using Valrizo.ValrizoInstaller.ViewModel;

namespace Valrizo.ValrizoInstaller
{
    public class InstallerFactory
    {
        /// <summary>
        /// Holds the single factory; stays null until Instance is first read.
        /// </summary>
        private static InstallerFactory _installerFactory;

        /// <summary>
        /// Cached view model returned by GetSelectAppsViewModel for as long as this factory lives.
        /// </summary>
        private SelectAppsViewModel selectAppsViewModel;

        /// <summary>
        /// Private so that Instance is the only way to obtain a factory.
        /// </summary>
        private InstallerFactory()
        {
        }

        public static InstallerFactory Instance
        {
            get
            {
                // The first access creates and stores the factory. Later accesses return that same
                // object.
                return _installerFactory ?? (_installerFactory = new InstallerFactory());
            }
        }

        public IAutodeskAppLoader AutodeskAppLoader()
        {
            return new AutodeskAppsLoader();
        }

        public IValrizoAppLoader ValrizoAppLoader ()
        {
            return new ValrizoAppLoader();
        }

        public IProductInfo ProductInfo()
        {
            return new ProductInfo();
        }

        public IVersionInfo VersionInfo()
        {
            return new VersionInfo();
        }

        /// <summary>
        /// Each call returns a new adapter whose BaseAddress is read from the application settings
        /// at that moment.
        /// </summary>
        public IValrizoStorageAdapter ValrizoStorageAdapter()
        {
            return new ValrizoStorageAdapter
            {
                BaseAddress = Properties.Settings.Default.ValrizoStorageBaseAddress
            };
        }

        public IAppToInstall AppToInstall()
        {
            return new AppToInstall();
        }

        public IValrizoAppInstaller ValrizoAppInstaller()
        {
            return new ValrizoAppInstaller();
        }

        /// <summary>
        /// Every call builds a fresh adapter and loader, so providers from separate calls share
        /// neither of them.
        /// </summary>
        public IValrizoAppsProvider ValrizoAppsProvider()
        {
            return new ValrizoAppsProvider(ValrizoStorageAdapter(), ValrizoAppLoader());
        }

        public IValrizoAppsProvider ValrizoAppsProvider(
            IValrizoStorageAdapter valrizoStorageAdapter,
            IValrizoAppLoader valrizoAppLoader)
        {
            // Builds ValrizoAppsProvider2, not ValrizoAppsProvider, so passing your own adapter
            // and loader also changes which provider class is used.
            return new ValrizoAppsProvider2(valrizoStorageAdapter, valrizoAppLoader);
        }

        /// <summary>
        /// Passes its arguments straight to the AutodeskApp constructor.
        /// </summary>
        public IAutodeskApp AutodeskApp(string displayName, string version, ImageSource appImage, string code)
        {
            return new AutodeskApp(displayName, version, appImage, code);
        }

        public IValrizoApp ValrizoApp(string productName,
                                    string displayName,
                                    string description,
                                    ImageSource image,
                                    bool installed,
                                    string installedVersion,
                                    string productPageUrl,
                                    string eulaHtmlUrl,
                                    int valrizoAppId,
                                    string upgradeCode,
                                    string softwarePlatform)
        {
            // Arguments are forwarded in the same order they are received.
            return new ValrizoApp(productName,
                                 displayName,
                                 description,
                                 image,
                                 installed,
                                 installedVersion,
                                 productPageUrl,
                                 eulaHtmlUrl,
                                 valrizoAppId,
                                 upgradeCode,
                                 softwarePlatform);
        }

        public IValrizoAppVersion ValrizoAppVersion(string versionId, 
                                                  string displayName, 
                                                  string downloadUrl, 
                                                  int apiMin, 
                                                  int apiMax)
        {
            // apiMin and apiMax are passed through unchanged; no range check is made here.
            return new ValrizoAppVersion(versionId, displayName, downloadUrl, apiMin, apiMax);
        }

        public IAppsToInstallProvider AppsToInstallProvider()
        {
            return new AppsToInstallProvider();
        }

        public SelectAppsViewModel GetSelectAppsViewModel()
        {
            // On the first request the view model is created. Every later request returns that
            // same instance, unlike the other methods here.
            if (selectAppsViewModel == null)
            {
                selectAppsViewModel = new SelectAppsViewModel();
            }
            return selectAppsViewModel;
        }


    }
}
