/*
 * Async storage access: products per language, then each product's versions, version groups and
 * dependencies, plus downloads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller
{
    public interface IValrizoStorageAdapter
    {
        public Task<IEnumerable<IProductInfo>> GetValrizoProducts(string language);
        /// <summary>
        /// Versions link to version groups through the GroupNumber string they share.
        /// </summary>
        public Task<IEnumerable<IVersionInfo>> GetProductVersions(string productId, string language);
        public Task<IEnumerable<IVersionGroupInfo>> GetVersionGroups(string productId, string language);
        public Task<string> DownloadFile(string url);

        public Task<IEnumerable<IDependencyInfo>> GetProductDependencies(string productId, string language);
    }
}
