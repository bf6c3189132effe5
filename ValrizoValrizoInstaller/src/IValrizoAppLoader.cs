using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller
{
    public interface IValrizoAppLoader
    {
        /// <summary>
        /// ValrizoAppLoader throws NotSupportedException here; only its IsInstalled overloads work.
        /// </summary>
        public IEnumerable<IValrizoApp> LoadApps();

        public bool IsInstalled(IValrizoApp valrizoApp, out string version, out string uninstallString);

        public bool IsInstalled(string upgradeCode, out string version, out string uninstallString);
    }
}
