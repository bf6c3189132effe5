using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller
{
    public interface IValrizoAppInstaller
    {
        public IEnumerable<IAppToInstall> AppsToInstall { get; set; }

        /// <summary>
        /// ValrizoAppInstaller returns at once when AppsToInstall is null.
        /// </summary>
        public Task InstallAll();
    }
}
