/*
 * Turns a set of apps, each with a requested modification, into the work items the installer
 * consumes. An app yields an item only if it has a requested version and its modification maps to
 * an install or uninstall step. The item is created through the factory, takes the app's names,
 * links, image and version, and starts with EULA not accepted and progress Unknown. The items are
 * returned as an array.
 */
namespace Valrizo.ValrizoInstaller.Install
{
    using System.Collections.Generic;

    internal class AppsToInstallProvider : IAppsToInstallProvider
    {
        private readonly InstallerFactory factory = InstallerFactory.Instance;

        public IEnumerable<IAppToInstall> GetAppsToInstall(IEnumerable<IValrizoApp> valrizoApps)
        {
            var appsToInstall = new List<IAppToInstall>();
            foreach (var valrizoApp in valrizoApps)
            {
                // Apps without a requested version are skipped, since the download link and
                // version below are read from it.
                if (valrizoApp.RequestedVersion == null)
                    continue;

                var installTask = GetInstallTask(valrizoApp);
                // Entries whose task carries neither the Install nor the UnInstall flag produce no
                // item.
                if (!installTask.HasFlag(InstallTaskEnum.Install) && !installTask.HasFlag(InstallTaskEnum.UnInstall))
                    continue;

                var appToInstall = factory.AppToInstall();

                appToInstall.InstallTask              = installTask;
                appToInstall.DisplayName              = valrizoApp.DisplayName;
                appToInstall.LongName                 = valrizoApp.LongName;
                appToInstall.Description              = valrizoApp.Description;
                appToInstall.UninstallString          = valrizoApp.UninstallString;
                appToInstall.AcceptedEula             = false;
                appToInstall.EulaHtmlLink             = valrizoApp.EulaUrl;
                appToInstall.MsiDownloadLink          = valrizoApp.RequestedVersion.DownloadUrl;
                // Only a task containing the Install flag needs EULA acceptance; AcceptedEula
                // starts false, so the installer refuses the install step until it is set.
                appToInstall.AcceptedEulaRequired     = installTask.HasFlag(InstallTaskEnum.Install);
                appToInstall.AppImage                 = valrizoApp.AppImage;
                appToInstall.VersionToInstall         = valrizoApp.RequestedVersion.Version;
                appToInstall.RequestedModification    = valrizoApp.RequestedModification;
                appToInstall.InstallationProgress = InstallationProgress.Unknown;

                appsToInstall.Add(appToInstall);
            }

            return appsToInstall.ToArray();
        }

        private static InstallTaskEnum GetInstallTask(IValrizoApp valrizoApp)
        {
            // Upgrade and Downgrade both combine the two flags, so the installer removes the
            // present version and then installs the requested one; unlisted values fall back to
            // KeepUnchanged.
            var installTask = valrizoApp.RequestedModification switch
            {
                ValrizoAppModification.KeepUnchanged => InstallTaskEnum.KeepUnchanged,
                ValrizoAppModification.Install       => InstallTaskEnum.Install,
                ValrizoAppModification.Uninstall     => InstallTaskEnum.UnInstall,
                ValrizoAppModification.Upgrade       => InstallTaskEnum.UnInstall | InstallTaskEnum.Install,
                ValrizoAppModification.Downgrade     => InstallTaskEnum.UnInstall | InstallTaskEnum.Install,
                _                                   => InstallTaskEnum.KeepUnchanged
            };

            return installTask;
        }
    }
}
