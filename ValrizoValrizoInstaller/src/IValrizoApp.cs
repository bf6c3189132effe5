using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// One add-in of the catalogue as the providers, view models and AppsToInstallProvider use it.
    /// </summary>
    public interface IValrizoApp : INotifyPropertyChanged
    {
        public string ProductName { get; }
        public string ProductDisplayName { get; set; }
        public string VersionGroupDisplayName { get; set; }
        public string DisplayName { get; }
        public string LongName { get; set; }
        public string Description { get; set; }
        public ImageSource AppImage { get; }
        public string ProductPageUrl { get; }
        public string EulaUrl { get; }
        public string UpgradeCode { get; }
        public string SoftwarePlatform { get; }

        /// <summary>
        /// Read by Helpers.IsRecommended together with the HasEffect of the versions.
        /// </summary>
        public bool HasEffect { get; set; }
        public bool Installed { get; set; }
        public string InstalledVersion { get; set; }
        public string UninstallString { get; set; }
        public bool UpgradeAvailable { get; }

        public IEnumerable<IValrizoAppVersion> ValrizoAppVersions { get; set; }
        public IEnumerable<IValrizoAppVersion> AvailableValrizoAppVersions { get; set; }
        /// <summary>
        /// While this is null, AppsToInstallProvider skips the app, whatever modification is
        /// requested.
        /// </summary>
        public IValrizoAppVersion RequestedVersion { get; set; }
        /// <summary>
        /// The interface gives no setter; the three Set methods below are its only way to change
        /// the request.
        /// </summary>
        public ValrizoAppModification RequestedModification { get; }

        public void SetToInstall(IValrizoAppVersion version = null);
        public void SetToUninstall();
        public void SetToKeepUnchanged();
    }
}
