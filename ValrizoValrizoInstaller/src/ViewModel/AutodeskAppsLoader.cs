/*
 * Merges the apps found by six Autodesk loaders into one list with no repeated display names.
 * Loaders are queried in array order, and the first app seen for a name is kept. The three Reg
 * loaders come after the other three, so on a name clash the entry from the earlier loader wins.
 */
using Valrizo.ValrizoInstaller.ApplicationLoaders;
using System.Collections.Generic;
using System.Linq;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class AutodeskAppsLoader : IAutodeskAppLoader
    {
        public IEnumerable<IAutodeskApp> LoadApps()
        {
            var returnList = new List<IAutodeskApp>();

            IAutodeskAppLoader[] vLoaders = new IAutodeskAppLoader[]
            {
                new InventorLoader(),
                new RevitLoader(),
                new VaultLoader(),
                new InventorRegLoader(),
                new RevitRegLoader(),
                new VaultRegLoader()
            };

            if(vLoaders != null)
            {
                foreach (var item in vLoaders)
                {
                    if (item.LoadApps() != null)
                    {
                        foreach (var autodeskApp in item.LoadApps())
                        {
                            // The match is exact string equality on DisplayName, and the whole
                            // list is scanned for each candidate.
                            if (returnList.Where(p => p.DisplayName == autodeskApp.DisplayName).FirstOrDefault() == null)
                            {
                                returnList.Add(autodeskApp);
                            }
                        }
                    }
                }
            }
            return returnList;
        }
    }
}
