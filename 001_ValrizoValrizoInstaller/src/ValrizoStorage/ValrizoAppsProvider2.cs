/*
 * Builds the installer's app list from remote storage, with one app object for each version group
 * of each Active product. For each product it fetches the versions, version groups and
 * dependencies once and shares them across that product's groups. A group's versions are filtered
 * by group number, sorted in reverse comparer order and given their matching dependencies. Groups
 * that end up with no versions produce no app. Finally, UpdateInstallState checks each app's
 * version upgrade codes and then the product upgrade code to mark which apps are installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class ValrizoAppsProvider2 : IValrizoAppsProvider
    {
        private readonly IValrizoAppLoader valrizoAppLoader;
        private readonly IValrizoStorageAdapter valrizoStorageAdapter;
        private readonly InstallerFactory installerFactory = InstallerFactory.Instance;

        public ValrizoAppsProvider2(IValrizoStorageAdapter valrizoStorageAdapter, IValrizoAppLoader valrizoAppLoader)
        {
            this.valrizoStorageAdapter = valrizoStorageAdapter;
            this.valrizoAppLoader = valrizoAppLoader;
        }

        public async Task<IEnumerable<IValrizoApp>> GetValrizoApps(string language, string region,
            LifecycleState lifecycleState)
        {
            var valrizoApps = new List<IValrizoApp>();
            var valrizoProducts = await valrizoStorageAdapter.GetValrizoProducts(language);

            foreach (var valrizoProduct in valrizoProducts)
            {
                // Only Active products are listed. Products in every other state are skipped
                // entirely.
                if (valrizoProduct.LifecycleState != LifecycleState.Active)
                    continue;

                // For the product named "agacad-bimdock", the region is sent instead of the
                // language to all three storage lookups below.
                var languageOrRegion = valrizoProduct.ProductName == "agacad-bimdock" ? region : language;
                var productVersions = await GetProductVersions(valrizoProduct, languageOrRegion);
                var versionGroups = await GetVersionGroups(valrizoProduct, languageOrRegion);
                var productDependencies = await GetProductDependencies(valrizoProduct, languageOrRegion);

                // Each version group becomes its own app, so one product can appear several times,
                // told apart by VersionGroupDisplayName.
                foreach (var versionGroupInfo in versionGroups)
                {
                    var valrizoApp = await GetValrizoApp(valrizoProduct, versionGroupInfo, productVersions, productDependencies);
                    if (valrizoApp == null)
                        continue;

                    valrizoApps.Add(valrizoApp);
                }
            }

            UpdateInstallState(valrizoApps);
            return valrizoApps;
        }

        private async Task<IEnumerable<IDependencyInfo>> GetProductDependencies(IProductInfo valrizoProduct, string language)
        {
            return await valrizoStorageAdapter.GetProductDependencies(valrizoProduct.ProductName, language);
        }

        /// <summary>
        /// Versions are checked in list order, and the first upgrade code the loader reports as
        /// installed wins. Installed is only ever set to true here, so an app that neither check
        /// finds keeps the state the factory gave it.
        /// </summary>
        private void UpdateInstallState(IEnumerable<IValrizoApp> valrizoApps)
        {
            foreach (var valrizoApp in valrizoApps)
            {
                // find installed version from list by the upgrade code.
                foreach (var valrizoAppVersion in valrizoApp.ValrizoAppVersions)
                {
                    var isInstalled = valrizoAppLoader.IsInstalled(valrizoAppVersion.UpgradeCode, out var version, out var uninstallString);
                    if (!isInstalled)
                        continue;

                    valrizoApp.Installed = true;
                    valrizoApp.InstalledVersion = version;
                    valrizoApp.UninstallString = uninstallString;
                    break;
                }

                if (valrizoApp.Installed)
                    continue;

                // no installed version found - let's try the product upgrade code
                var isAppInstalled = valrizoAppLoader.IsInstalled(valrizoApp.UpgradeCode, out var appVersion, out var appUninstallString);
                if (!isAppInstalled)
                    continue;

                valrizoApp.Installed = true;
                valrizoApp.InstalledVersion = appVersion;
                valrizoApp.UninstallString = appUninstallString;
            }
        }

        private async Task<IValrizoApp> GetValrizoApp(IProductInfo valrizoProduct, IVersionGroupInfo versionGroupInfo,
            IEnumerable<IVersionInfo> productVersions, IEnumerable<IDependencyInfo> productDependencies)
        {
            var valrizoAppVersions = GetValrizoAppVersions(productVersions, versionGroupInfo);
            // Returning null here tells the caller to skip this group.
            if (valrizoAppVersions.Count == 0)
                return null;

            // The image is requested again for every group app of the same product.
            var productImage = await ProductImage(valrizoProduct);
            var valrizoApp = installerFactory.ValrizoApp(valrizoProduct.ProductName,
                valrizoProduct.DisplayName,
                valrizoProduct.Description, productImage, false, "", valrizoProduct.ProductPageUrl,
                valrizoProduct.EulaHtmlUrl, valrizoProduct.ValrizoAppId, valrizoProduct.UpgradeCode,
                valrizoProduct.SoftwarePlatform);

            valrizoApp.VersionGroupDisplayName = versionGroupInfo.DisplayName;
            valrizoApp.LongName = valrizoProduct.LongName ?? valrizoApp.DisplayName;

            foreach (var valrizoAppVersion in valrizoAppVersions)
            {
                // A dependency belongs to a version only when its VersionId equals the version
                // string exactly. With no match, the version's Dependencies list stays empty.
                var appDependencies = productDependencies.Where(x => x.VersionId == valrizoAppVersion.Version);
                foreach (var dependencyInfo in appDependencies)
                {
                    valrizoAppVersion.Dependencies.Add(dependencyInfo);
                }
            }

            valrizoApp.ValrizoAppVersions = valrizoAppVersions;
            // The list is non-empty at this point, so RequestedVersion is always set, to the first
            // entry of the reversed sort.
            valrizoApp.RequestedVersion = valrizoApp.ValrizoAppVersions.FirstOrDefault();

            return valrizoApp;
        }

        private List<IValrizoAppVersion> GetValrizoAppVersions(IEnumerable<IVersionInfo> productVersions, IVersionGroupInfo versionGroupInfo)
        {
            var valrizoAppVersions = new List<IValrizoAppVersion>();

            // load product versions from valrizo entities
            var versions = productVersions.Where(x => x.GroupNumber == versionGroupInfo.GroupNumber);
            foreach (var productVersion in versions)
            {
                // These bounds use the same defaults as the other provider: 0 for an unparseable
                // minimum and 99 for an unparseable maximum.
                if (!int.TryParse(productVersion.ApiVersionMin, out var apiMin))
                    apiMin = 0;
                if (!int.TryParse(productVersion.ApiVersionMax, out var apiMax))
                    apiMax = 99;

                var valrizoAppVersion = installerFactory.ValrizoAppVersion(productVersion.VersionId, productVersion.DisplayName,
                    productVersion.DownloadUrl, apiMin, apiMax);
                valrizoAppVersion.UpgradeCode = productVersion.UpgradeCode;

                valrizoAppVersions.Add(valrizoAppVersion);
            }

            // sort versions, newest first
            valrizoAppVersions.Sort((x, y) => Helpers.CompareVersions(x.Version, y.Version));
            valrizoAppVersions.Reverse();

            return valrizoAppVersions;
        }

        /// <summary>
        /// Any failure while downloading or decoding the image falls back to the bundled logo.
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

        /// <summary>
        /// A thin wrapper around the storage adapter, keyed by product name.
        /// </summary>
        private async Task<IEnumerable<IVersionGroupInfo>> GetVersionGroups(IProductInfo valrizoProduct, string language)
        {
            return await valrizoStorageAdapter.GetVersionGroups(valrizoProduct.ProductName, language);
        }

        private async Task<IEnumerable<IVersionInfo>> GetProductVersions(IProductInfo valrizoProduct, string language)
        {
            return await valrizoStorageAdapter.GetProductVersions(valrizoProduct.ProductName, language);
        }
    }
}
