/*
 * Reports whether every app needing EULA acceptance has accepted it; an empty list counts as
 * confirmed.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    class ConfirmAppsToInstallViewModel
    {
        public ObservableCollection<IAppToInstall> AppsToInstall { get; set; }

        public bool AllConfirmed => AppsToInstall.All(x => x.AcceptedEulaRequired ? x.AcceptedEula : true);
    }
}
