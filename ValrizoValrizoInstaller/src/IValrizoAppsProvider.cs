/*
 * Single async query for apps by language, region and lifecycle state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller
{
    public interface IValrizoAppsProvider
    {
        public Task<IEnumerable<IValrizoApp>> GetValrizoApps(string language, string region, LifecycleState lifecycleState);
    }
}
