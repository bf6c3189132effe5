/*
 * Holds the apps picked for installation and tells whether every required EULA is accepted.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class ConfirmAppsToInstallViewModel
    {
        public ObservableCollection<IAppToInstall> AppsToInstall { get; set; }

        /// <summary>
        /// Apps without a EULA requirement always pass, and an empty collection gives true.
        /// </summary>
        public bool AllConfirmed => AppsToInstall.All(x => x.AcceptedEulaRequired ? x.AcceptedEula : true);
    }
}
