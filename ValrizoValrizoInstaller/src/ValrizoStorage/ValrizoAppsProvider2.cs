/*
 * Builds the app catalogue with one app per version group rather than one per product. For each
 * active product it fetches versions, version groups and dependencies. It turns each group's
 * versions into an app sorted newest first, attaches dependencies to the matching versions, and
 * drops groups that end up with no versions. Once all products are handled, install state is
 * worked out per app: first from each version's upgrade code, then from the product's own upgrade
 * code. All the fetches and image downloads are awaited one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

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


        /// <summary>
        /// Products are kept only when their state is Active, whatever lifecycleState holds, and
        /// versions are not filtered by state. The language is passed to the adapter as given, with
        /// no default.
        /// </summary>
        public async Task<IEnumerable<IValrizoApp>> GetValrizoApps(string language, string region, LifecycleState lifecycleState)
        {
            var valrizoApps = new List<IValrizoApp>();

            var valrizoProducts = await this.valrizoStorageAdapter.GetValrizoProducts(language);

            foreach (var valrizoProduct in valrizoProducts)
            {
                if(!(valrizoProduct.LifecycleState == LifecycleState.Active))
                {
                    continue;
                }
                // The product named pelrelia-bimdock is queried by region ID (for example "nld"),
                // and every other product by language code (for example "nl"). The choice applies
                // to versions, groups and dependencies alike.
                var languageOrRegion = valrizoProduct.ProductName == "pelrelia-bimdock" ? region : language;

                var productVersions = await this.GetProductVersions(valrizoProduct, languageOrRegion);
                var versionGroups = await this.GetVersionGroups(valrizoProduct, languageOrRegion);
                var productDependencies = await this.GetProductDependencies(valrizoProduct, languageOrRegion);

                // A product with three groups can yield up to three apps that share a product name
                // and upgrade code, told apart by VersionGroupDisplayName. The product image is
                // downloaded once per group.
                foreach (var versionGroup in versionGroups)
                {
                    var valrizoApp = await this.GetValrizoApp(valrizoProduct, versionGroup, productVersions, productDependencies);
                    if(valrizoApp != null)
                    {
                        valrizoApps.Add(valrizoApp);
                    }
                }
            }
            // Runs after all products so that every app already has its final version list.
            UpdateInstallState(valrizoApps);

            return valrizoApps;
        }

        private async Task<IEnumerable<IDependencyInfo>> GetProductDependencies(IProductInfo valrizoProduct, string language)
        {
            return await this.valrizoStorageAdapter.GetProductDependencies(valrizoProduct.ProductName, language);
        }

        /// <summary>
        /// For each app, the first version in list order (newest first) whose upgrade code the
        /// loader reports as installed sets the app's state, and the loop stops there. The app's
        /// own UpgradeCode is tried only if no version matched. For example, with versions 3.0 and
        /// 2.0 and only 2.0 installed, 3.0 is skipped and InstalledVersion takes the loader's out
        /// value for 2.0.
        /// </summary>
        private void UpdateInstallState(IEnumerable<IValrizoApp> valrizoApps)
        {
            // These out variables are reused on every call and are read only right after a call
            // that returned true.
            string version, uninstallString;
            foreach (var valrizoApp in valrizoApps)
            {
                foreach (var valrizoAppVersion in valrizoApp.ValrizoAppVersions)
                {
                    var installed = this.valrizoAppLoader.IsInstalled(valrizoAppVersion.UpgradeCode, out version, out uninstallString);
                    if (!installed)
                    {
                        continue;
                    }
                    valrizoApp.Installed = true;
                    valrizoApp.InstalledVersion = version;
                    valrizoApp.UninstallString = uninstallString;
                    break;
                }
                // Skips the product-level check once a version has matched.
                if (valrizoApp.Installed)
                {
                    continue;
                }
                var isInstalled = this.valrizoAppLoader.IsInstalled(valrizoApp.UpgradeCode, out version, out uninstallString);
                if (!isInstalled)
                {
                    continue;
                }
                valrizoApp.Installed = true;
                valrizoApp.InstalledVersion = version;
                valrizoApp.UninstallString = uninstallString;
            }
        }

        /// <summary>
        /// Returns null for a group with no versions, and the caller skips that group. The image is
        /// downloaded only after this check, so an empty group costs no download.
        /// </summary>
        private async Task<IValrizoApp> GetValrizoApp(IProductInfo valrizoProduct, IVersionGroupInfo versionGroupInfo, IEnumerable<IVersionInfo> productVersions, IEnumerable<IDependencyInfo> productDependencies)
        {
            var valrizoAppVersions = this.GetValrizoAppVersions(productVersions, versionGroupInfo);
            if(valrizoAppVersions.Count == 0)
            {
                return null;
            }
            var productImage = await this.ProductImage(valrizoProduct);
            var valrizoApp = this.installerFactory.ValrizoApp(valrizoProduct.ProductName, valrizoProduct.DisplayName, valrizoProduct.Description, productImage, false,"", valrizoProduct.ProductPageUrl, valrizoProduct.EulaHtmlUrl, valrizoProduct.ValrizoAppId, valrizoProduct.UpgradeCode, valrizoProduct.SoftwarePlatform);
            valrizoApp.VersionGroupDisplayName = versionGroupInfo.DisplayName;
            valrizoApp.LongName = valrizoProduct.LongName ?? valrizoApp.DisplayName;
            foreach (var valrizoAppVersion in valrizoAppVersions)
            {
                // Dependencies are matched on VersionId equal to the version string, so each
                // version gets only its own entries, and a dependency that matches no version is
                // never attached.
                var versionDependencies = productDependencies.Where(x => x.VersionId == valrizoAppVersion.Version);
                foreach (var versionDependency in versionDependencies)
                {
                    valrizoAppVersion.Dependencies.Add(versionDependency);
                }
            }
            valrizoApp.ValrizoAppVersions = valrizoAppVersions;
            // The default requested version is the newest one; the list cannot be empty here
            // because of the check above.
            valrizoApp.RequestedVersion = valrizoApp.ValrizoAppVersions.FirstOrDefault();

            return valrizoApp;
        }

        private List<IValrizoAppVersion> GetValrizoAppVersions(IEnumerable<IVersionInfo> productVersions, IVersionGroupInfo versionGroupInfo)
        {
            var list = new List<IValrizoAppVersion>();
            // Only versions whose GroupNumber equals the group's number are kept, so versions that
            // belong to no listed group are never used.
            foreach (var productVersion in productVersions.Where(x => x.GroupNumber == versionGroupInfo.GroupNumber))
            {
                // Bounds that do not parse fall back to 0 and 99, as in ValrizoAppsProvider.
                if(!int.TryParse(productVersion.ApiVersionMin, out var apiVersionMin))
                {
                    apiVersionMin = 0;
                }

                if (!int.TryParse(productVersion.ApiVersionMax, out var apiVersionMax))
                {
                    apiVersionMax = 99;
                }

                var valrizoAppVersion = this.installerFactory.ValrizoAppVersion(productVersion.VersionId, productVersion.DisplayName, productVersion.DownloadUrl, apiVersionMin, apiVersionMax);
                valrizoAppVersion.UpgradeCode = productVersion.UpgradeCode;
                list.Add(valrizoAppVersion);
            }

            // The list is sorted ascending with Helpers.CompareVersions and then reversed, so
            // index 0 holds the newest version. Both GetValrizoApp and UpdateInstallState rely on
            // this order.
            list.Sort((x, y) => Helpers.CompareVersions(x.Version, y.Version));
            list.Reverse();
            return list;
        }

        /// <summary>
        /// Any exception from the download or from building the bitmap gives the embedded logo
        /// instead.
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

        /// <summary>
        /// This wrapper and GetProductVersions pass the product name and the language-or-region
        /// code straight to the adapter.
        /// </summary>
        private async Task<IEnumerable<IVersionGroupInfo>> GetVersionGroups(IProductInfo valrizoProduct, string language)
        {
            return await this.valrizoStorageAdapter.GetVersionGroups(valrizoProduct.ProductName, language);
        }

        private async Task<IEnumerable<IVersionInfo>> GetProductVersions(IProductInfo valrizoProduct, string language)
        {
           return await this.valrizoStorageAdapter.GetProductVersions(valrizoProduct.ProductName, language);
        }
    }
}
