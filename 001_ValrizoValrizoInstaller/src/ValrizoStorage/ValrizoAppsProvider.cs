/*
 * Builds the list of apps shown by the installer from remote storage. It fetches the product list
 * for a language and keeps only products in the requested lifecycle state. For each product it
 * loads an image, creates an app through the InstallerFactory singleton, and attaches its versions
 * in that same state, sorted in reverse comparer order. A second pass asks the app loader whether
 * each app is installed. If it is, the pass records the installed version and uninstall string.
 * The storage calls are awaited one after another, product by product.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class ValrizoAppsProvider : IValrizoAppsProvider
    {
        private readonly IValrizoStorageAdapter valrizoStorageAdapter;
        private readonly IValrizoAppLoader valrizoAppLoader;
        private readonly InstallerFactory installerFactory = InstallerFactory.Instance;

        public ValrizoAppsProvider(IValrizoStorageAdapter valrizoStorageAdapter, IValrizoAppLoader valrizoAppLoader)
        {
            this.valrizoStorageAdapter = valrizoStorageAdapter;
            this.valrizoAppLoader = valrizoAppLoader;
        }

        public async Task<IEnumerable<IValrizoApp>> GetValrizoApps(string language = "en", string region = "neutral",
            LifecycleState lifecycleState = LifecycleState.Active)
        {
            // A null, empty or whitespace language falls back to "en". That value is used for both
            // the product and version lookups.
            string lng = String.IsNullOrWhiteSpace(language) ? "en" : language;
            var valrizoProducts = await valrizoStorageAdapter.GetValrizoProducts(lng);
            var valrizoApps = new List<IValrizoApp>();

            // fill the object
            foreach (var productInfo in valrizoProducts)
            {
                // A product in any other lifecycle state is skipped along with all of its
                // versions.
                if (productInfo.LifecycleState != lifecycleState)
                    continue;

                var productImage = await ProductImage(productInfo);
                var valrizoApp = installerFactory.ValrizoApp(productInfo.ProductName,
                    productInfo.DisplayName,
                    productInfo.Description, productImage,
                    false, "", productInfo.ProductPageUrl, productInfo.EulaHtmlUrl,
                    productInfo.ValrizoAppId, productInfo.UpgradeCode, productInfo.SoftwarePlatform);
                // LongName falls back to DisplayName when storage gives none.
                valrizoApp.LongName = productInfo.LongName ?? productInfo.DisplayName;

                var productVersions = await valrizoStorageAdapter.GetProductVersions(productInfo.ProductName, lng);
                var valrizoAppVersions = new List<IValrizoAppVersion>();
                foreach (var productVersion in productVersions)
                {
                    // This explicitly drops Unknown-state versions even when Unknown is the
                    // requested state, because the next check alone would let them through.
                    if (productVersion.LifecycleState == LifecycleState.Unknown)
                        continue;

                    if (productVersion.LifecycleState != lifecycleState)
                        continue;

                    // Missing or non-numeric bounds default to 0 and 99. For example, "12" gives
                    // 12, while "" or null gives 0 for the minimum and 99 for the maximum.
                    if (!Int32.TryParse(productVersion.ApiVersionMin, out var apiMin))
                        apiMin = 0;
                    if (!Int32.TryParse(productVersion.ApiVersionMax, out var apiMax))
                        apiMax = 99;
                    var valrizoAppVersion = installerFactory.ValrizoAppVersion(productVersion.VersionId, productVersion.DisplayName,
                        productVersion.DownloadUrl, apiMin, apiMax);

                    valrizoAppVersion.UpgradeCode = productVersion.UpgradeCode;

                    valrizoAppVersions.Add(valrizoAppVersion);
                }

                // Sort orders the versions ascending by Helpers.CompareVersions. Reverse then puts
                // the version that comparer ranks highest first.
                valrizoAppVersions.Sort((x, y) => Helpers.CompareVersions(x.Version, y.Version));
                valrizoAppVersions.Reverse();

                valrizoApp.ValrizoAppVersions = valrizoAppVersions;
                valrizoApps.Add(valrizoApp);
            }

            // set installed state
            foreach (var valrizoApp in valrizoApps)
            {
                // The check is made once per app. Apps the loader reports as not installed get
                // only Installed = false; their version and uninstall string are left untouched.
                var isInstalled = valrizoAppLoader.IsInstalled(valrizoApp, out var version, out var uninstallString);
                valrizoApp.Installed = isInstalled;
                if (!isInstalled)
                    continue;

                valrizoApp.InstalledVersion = version;
                valrizoApp.UninstallString = uninstallString;

                version = null;
                uninstallString = null;
            }

            return valrizoApps;
        }

        /// <summary>
        /// Downloads the image and builds a BitmapImage from the returned value as a Uri. Any
        /// exception from the download, the Uri or the bitmap returns the bundled logo instead, so
        /// one bad image never stops the listing.
        /// </summary>
        private async Task<ImageSource> ProductImage(IProductInfo productInfo)
        {
            try
            {
                var imageUrl = productInfo.ImageUrl;
                var imageFile = await valrizoStorageAdapter.DownloadFile(imageUrl);
                ImageSource img = new BitmapImage(new Uri(imageFile));
                return img;
            }
            catch (Exception)
            {
                return Helpers.ToImageSource(Resources.BeSmartLogo);
            }
        }
    }
}
