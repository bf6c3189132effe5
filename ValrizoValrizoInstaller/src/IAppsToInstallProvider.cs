/*
 * Contract that maps a sequence of Valrizo apps to installable app entries.
 */
using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller
{
    public interface IAppsToInstallProvider
    {
        IEnumerable<IAppToInstall> GetAppsToInstall(IEnumerable<IValrizoApp> valrizoApps);
    }
}
