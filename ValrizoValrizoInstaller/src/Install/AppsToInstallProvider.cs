/*
 * Turns the app catalog entries into the install queue. Each entry that has a requested version,
 * and whose requested modification needs an MSI install, an uninstall or both, becomes one new
 * queue item from the shared factory. The item is filled from the entry and its requested version.
 * The queue comes back as an array whose items start at Unknown progress with the EULA not yet
 * accepted.
 */
using System;
using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller.Install
{
    internal class AppsToInstallProvider : IAppsToInstallProvider
    {
        private readonly InstallerFactory factory = InstallerFactory.Instance;

        public IEnumerable<IAppToInstall> GetAppsToInstall(IEnumerable<IValrizoApp> valrizoApps)
        {
            var installAppList = new List<IAppToInstall>();

            foreach (IValrizoApp valrizoApp in valrizoApps)
            {
                // Entries without a requested version are skipped, which also keeps the later
                // DownloadUrl and Version reads off null.
                if (valrizoApp.RequestedVersion == null)
                    continue;

                InstallTaskEnum installTask = GetInstallTask(valrizoApp);
                // Entries whose task carries neither the Install nor the UnInstall flag, such as
                // KeepUnchanged, produce no queue item.
                if (!installTask.HasFlag(InstallTaskEnum.Install) && !installTask.HasFlag(InstallTaskEnum.UnInstall))
                    continue;

                IAppToInstall appToInstall = factory.AppToInstall();
                appToInstall.InstallTask = installTask;
                appToInstall.DisplayName = valrizoApp.DisplayName;
                appToInstall.LongName = valrizoApp.LongName;
                appToInstall.Description = valrizoApp.Description;
                appToInstall.UninstallString = valrizoApp.UninstallString;
                // Items start with the EULA unaccepted. TryInstall in ValrizoAppInstaller fails
                // the install step with "Not confirmed EULA" unless this flag is set true before
                // installing.
                appToInstall.AcceptedEula = false;
                appToInstall.EulaHtmlLink = valrizoApp.EulaUrl;
                appToInstall.MsiDownloadLink = valrizoApp.RequestedVersion.DownloadUrl;
                // Only tasks with an install step need the EULA. A plain uninstall never asks for
                // it, while upgrade and downgrade do.
                appToInstall.AcceptedEulaRequired = installTask.HasFlag(InstallTaskEnum.Install);
                appToInstall.AppImage = valrizoApp.AppImage;

                // An uninstall targets the version already on the machine; every other
                // modification targets the requested one.
                if (valrizoApp.RequestedModification == ValrizoAppModification.Uninstall)
                {
                    appToInstall.VersionToInstall = valrizoApp.InstalledVersion;
                }
                else
                {
                    appToInstall.VersionToInstall = valrizoApp.RequestedVersion.Version;
                }

                appToInstall.RequestedModification = valrizoApp.RequestedModification;
                appToInstall.InstallationProgress = InstallationProgress.Unknown;
                installAppList.Add(appToInstall);
            }
            return installAppList.ToArray();
        }

        private static InstallTaskEnum GetInstallTask(IValrizoApp valrizoApp)
        {
            InstallTaskEnum result;
            // Upgrade and Downgrade both become UnInstall | Install, so the installer removes the
            // current version first and then installs the requested one. Unknown values fall back
            // to KeepUnchanged and are filtered out by the caller.
            switch (valrizoApp.RequestedModification)
            {
                case ValrizoAppModification.KeepUnchanged:
                    result = InstallTaskEnum.KeepUnchanged;
                    break;
                case ValrizoAppModification.Install:
                    result = InstallTaskEnum.Install;
                    break;
                case ValrizoAppModification.Uninstall:
                    result = InstallTaskEnum.UnInstall;
                    break;
                case ValrizoAppModification.Upgrade:
                    result = InstallTaskEnum.UnInstall | InstallTaskEnum.Install;
                    break;
                case ValrizoAppModification.Downgrade:
                    result = InstallTaskEnum.UnInstall | InstallTaskEnum.Install;
                    break;
                default:
                    result = InstallTaskEnum.KeepUnchanged;
                    break;
            }

            return result;
        }
    }
}
