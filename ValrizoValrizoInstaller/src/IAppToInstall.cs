/*
 * Defines the bindable state of one app offered for installation, combining catalog texts, EULA
 * acceptance, download and uninstall details, the requested action and its progress.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// The action requested for an app, from leaving it as it is to installing, removing, or moving
    /// to a newer or older version.
    /// </summary>
    public enum ValrizoAppModification
    {
        KeepUnchanged,
        Install,
        Uninstall,
        Upgrade,
        Downgrade
    }

    public interface IAppToInstall : INotifyPropertyChanged
    {
        string DisplayName { get; set; }
        string LongName { get; set; }
        string Description { get; set; }
        string DisplayVersion { get; set; }

        bool AcceptedEula { get; set; }
        bool AcceptedEulaRequired { get; set; }
        string EulaHtmlLink { get; set; }
        string EulaRtfLink { get; set; }
        string MsiDownloadLink { get; set; }
        string MsiFullFileName { get; set; }
        InstallTaskEnum InstallTask { get; set; }
        string UninstallString { get; set; }
        ImageSource AppImage { get; set; }
        string VersionToInstall { get; set; }

        ValrizoAppModification RequestedModification { get; set; }

        InstallationProgress InstallationProgress { get; set; }
        string InstallationFailedMessage { get; set; }

        bool HasInstallTask(InstallTaskEnum task);
    }
}
