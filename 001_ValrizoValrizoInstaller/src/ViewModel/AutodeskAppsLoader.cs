/*
 * Collects Autodesk applications from six loaders, one per product and one registry-named variant
 * of each, into a single list. Loaders are queried in array order, and an app is added only if no
 * earlier app has the same display name. So the first loader to report a name decides which object
 * is kept. Each loader's LoadApps is called twice: once for the null check and once to enumerate.
 */
using System.Collections.Generic;
using System.Linq;

using ApplicationLoaders = Valrizo.ValrizoInstaller.ApplicationLoaders;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class AutodeskAppsLoader : IAutodeskAppLoader
    {
        public IEnumerable<IAutodeskApp> LoadApps()
        {
            var result = new List<IAutodeskApp>();

            IEnumerable<IAutodeskAppLoader> loader = new IAutodeskAppLoader[] { new ApplicationLoaders.InventorLoader(),
                                                                                 new ApplicationLoaders.RevitLoader(),
                                                                                 new ApplicationLoaders.VaultLoader(),
                                                                                 new ApplicationLoaders.InventorRegLoader(),
                                                                                 new ApplicationLoaders.RevitRegLoader(),
                                                                                 new ApplicationLoaders.VaultRegLoader()};

            if (loader != null)
            {
                foreach (var tmpLoader in loader)
                {
                    if (tmpLoader.LoadApps() != null)
                    {
                        foreach (var autodeskApp in tmpLoader.LoadApps())
                        {
                            // The == comparison is ordinal and case-sensitive, so names differing
                            // only in case are both kept; the lookup is a linear scan of the apps
                            // gathered so far.
                            var tmpApp = result.Where(p => p.DisplayName == autodeskApp.DisplayName).FirstOrDefault();

                            if (tmpApp == null)
                                result.Add(autodeskApp);
                        }
                    }
                }
            }

            return result;
        }
    }
}
