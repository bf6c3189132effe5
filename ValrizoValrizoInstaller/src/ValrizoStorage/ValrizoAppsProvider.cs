/*
 * Builds the catalogue of installable apps from the storage adapter. It fetches the products for a
 * language and keeps those in the requested lifecycle state. For each one it loads an image and
 * collects the versions that are in the same state, sorted newest first. A second pass then asks
 * the app loader whether each app is installed. Products are handled one after another, and each
 * awaits its image and version list before the next one starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    internal class VersionDependency
    {
        public IValrizoApp ValrizoApp { get; set; }
        public IValrizoAppVersion ValrizoAppVersion { get; set; }
    }
    public class ValrizoAppsProvider : IValrizoAppsProvider
    {
        private readonly IValrizoStorageAdapter valrizoStorageAdapter;
        private readonly IValrizoAppLoader valrizoAppLoader;

        /// <summary>
        /// Every app and version object comes from this shared factory, not from direct
        /// construction.
        /// </summary>
        private readonly InstallerFactory installerFactory = InstallerFactory.Instance;

        public ValrizoAppsProvider(IValrizoStorageAdapter valrizoStorageAdapter, IValrizoAppLoader valrizoAppLoader)
        {
            this.valrizoStorageAdapter = valrizoStorageAdapter;
            this.valrizoAppLoader = valrizoAppLoader;
        }


        public async Task<IEnumerable<IValrizoApp>> GetValrizoApps(string language = "en", string region = "neutral", LifecycleState lifecycleState = LifecycleState.Active)
        {
            // A null, empty or blank language falls back to "en", and that value is used for both
            // the product query and the version query.
            var lng = string.IsNullOrWhiteSpace(language) ? "en" : language;

            var valrizoProducts = await this.valrizoStorageAdapter.GetValrizoProducts(lng);
            var valrizoApps = new List<IValrizoApp>();

            foreach (var productInfo in valrizoProducts)
            {
                // Products in any other state are dropped whole, before any image is downloaded.
                if (! (productInfo.LifecycleState == lifecycleState))
                    continue;

                // ProductImage does not throw: a failed download gives the built-in logo.
                var productImage = await this.ProductImage(productInfo);
                var valrizoApp = this.installerFactory.ValrizoApp(productInfo.ProductName, productInfo.DisplayName, productInfo.Description, productImage, false,"", productInfo.ProductPageUrl, productInfo.EulaHtmlUrl, productInfo.ValrizoAppId, productInfo.UpgradeCode, productInfo.SoftwarePlatform);
                // LongName falls back to DisplayName when the product has none.
                valrizoApp.LongName = productInfo.LongName ?? productInfo.DisplayName;
                
                var productVersions = await this.valrizoStorageAdapter.GetProductVersions(productInfo.ProductName, lng);


                var valrizoAppVersions = new List<IValrizoAppVersion>();
                foreach (var productVersion in productVersions)
                {
                    // Unknown versions are skipped even when Unknown is the requested state.
                    if (productVersion.LifecycleState == LifecycleState.Unknown)
                        continue;
                    if (productVersion.LifecycleState != lifecycleState)
                        continue;

                    // Bounds that do not parse widen the range. For example, ApiVersionMin "" and
                    // ApiVersionMax "24" give the range 0 to 24, and two bad values give 0 to 99.
                    if (!int.TryParse(productVersion.ApiVersionMin, out var apiVersionMin))
                    {
                        apiVersionMin = 0;
                    }

                    if (!int.TryParse(productVersion.ApiVersionMax, out var apiVersionMax))
                    {
                        apiVersionMax = 99;
                    }

                    var valrizoAppVersion = this.installerFactory.ValrizoAppVersion(productVersion.VersionId, productVersion.DisplayName, productVersion.DownloadUrl, apiVersionMin, apiVersionMax);
                    valrizoAppVersion.UpgradeCode = productVersion.UpgradeCode;
                    valrizoAppVersions.Add(valrizoAppVersion);
                }

                // Newest version first, as in ValrizoAppsProvider2.
                valrizoAppVersions.Sort((x, y) => Helpers.CompareVersions(x.Version, y.Version));
                // Sort puts the versions in ascending order by Helpers.CompareVersions, and
                // Reverse turns that into descending order.
                valrizoAppVersions.Reverse();
                valrizoApp.ValrizoAppVersions = valrizoAppVersions;
                // Unlike ValrizoAppsProvider2, an app is added even when it has no versions.
                valrizoApps.Add(valrizoApp);
            }

            // Install state is checked per app, not per version, and only once every app has been
            // built.
            foreach (var valrizoApp in valrizoApps)
            {
                var installed = this.valrizoAppLoader.IsInstalled(valrizoApp, out var version, out var installString);

                valrizoApp.Installed = installed;
                // When the app is not installed, InstalledVersion and UninstallString keep
                // whatever the factory gave them.
                if (installed)
                {
                    valrizoApp.InstalledVersion = version;
                    valrizoApp.UninstallString = installString;
                }
            }

            return valrizoApps;
        }

        /// <summary>
        /// Any exception from the download or from building the bitmap out of the returned path
        /// falls back to the embedded logo, so one bad image never stops the catalogue.
        /// </summary>
        private async Task<System.Windows.Media.ImageSource> ProductImage(IProductInfo productInfo)
        {
            try
            {
                var url = productInfo.ImageUrl;
                var filePath = await this.valrizoStorageAdapter.DownloadFile(url);
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(filePath));
            }
            catch (Exception)
            {
                return Helpers.ToImageSource(Properties.Resources.BeSmartLogo);
            }
        }
    }
}
