namespace Valrizo.ValrizoInstaller.Model
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;

    /// <summary>
    /// Compilation of file to be installed locally and metadata specifying versions available for download
    /// 
    /// PropertyChangedEvents added to give related Object change notifications to the UI, allowing automatic refresh.
    /// </summary>
    public class ValrizoApp : IValrizoApp, INotifyPropertyChanged
    {
        /// <summary>
        /// This constructor is needed because the Valrizo Endpoint does not specify VersionGroups.
        /// </summary>
        /// <param name="productName">Autodesk product code for this managed release</param>
        /// <param name="upgradeCode">This is Autodesk's upgrade code which indicates all managed products that can be upgraded from a previous version</param>
        public ValrizoApp(string productName,
                         string displayName,
                         string description,
                         ImageSource appImage,
                         bool installed,
                         string installedVersion,
                         string productPageUrl,
                         string eulaUrl,
                         int valrizoAppId,
                         string upgradeCode,
                         string softwarePlatform)
        {
            this.ProductName = productName;
            this.ProductDisplayName = displayName;
            this.Description = description;
            this.AppImage = appImage;
            this.Installed = installed;
            this.InstalledVersion = installedVersion;
            // No version is chosen at construction. RequestedModification treats an install on an
            // installed release without a version as KeepUnchanged.
            this.RequestedVersion = null;
            this.ProductPageUrl = productPageUrl;
            this.EulaUrl = eulaUrl;
            this.ValrizoAppId = valrizoAppId;
            this.UpgradeCode = upgradeCode;
            this.SoftwarePlatform = softwarePlatform;
        }

        #region Properties

        // Properties which reflect the current status of the download task.
        private bool Install
        {
            // Install and Uninstall test flag bits, while KeepUnchanged needs an exact match. A
            // task with any flag set is therefore never KeepUnchanged.
            get
            {
                return this.installTask.HasFlag(InstallTaskEnum.Install);
            }
        }

        private bool Uninstall
        {
            get
            {
                return this.installTask.HasFlag(InstallTaskEnum.UnInstall);
            }
        }

        private bool KeepUnchanged
        {
            get
            {
                return this.installTask == InstallTaskEnum.KeepUnchanged;
            }
        }

        public IValrizoAppVersion RequestedVersion
        {
            get => this.requestedVersion;

            set
            {
                // Interfaces cannot overload ==, so this compares references. A different object
                // describing the same version still counts as a change and notifies.
                if (value == this.requestedVersion) return;
                this.requestedVersion = value;
                this.OnPropertyChanged();
                // RequestedModification depends on the requested version, so it must be raised
                // here as well for the UI to refresh.
                this.OnPropertyChanged(nameof(RequestedModification));
            }
        }

        private IValrizoAppVersion requestedVersion;

        /// <summary>
        /// Sets the installation task to be carried out.  Use this because it will update activity/inactivity of dependent tasks and provide notification.
        /// </summary>
        public void SetToInstall(IValrizoAppVersion version = null)
        {
            // The task is set before the version, so the RequestedVersion notification already
            // sees Install.
            this.installTask = InstallTaskEnum.Install;
            // A null version keeps the version requested earlier rather than clearing it.
            if (version != null)
            {
                this.RequestedVersion = version;
            }
            OnInstallTaskChanged();
        }

        /// <summary>
        /// Sets the installation task to indicate the assocaited release is to be uninstalled.  Use this because it will update activity/inactivity of dependent tasks and provide notification.
        /// </summary>
        public void SetToUninstall()
        {
            this.installTask = InstallTaskEnum.UnInstall;
            OnInstallTaskChanged();
        }

        /// <summary>
        /// Sets the installation task to leave valrizo's view of the associated release to it's current status.  Use this because it will update activity/inactivity of dependent tasks and provide notification.
        /// </summary>
        public void SetToKeepUnchanged()
        {
            this.installTask = InstallTaskEnum.KeepUnchanged;
            OnInstallTaskChanged();
        }




        /// <summary>
        /// Indicates if the related release has any effect on application behaviour from an installation perspective.  This is set in the valrizo data endpoint
        /// </summary>
        public bool HasEffect { get; set; }

        /// <summary>
        /// Indicates if there is an available upgrade, based on logged in user's permissions
        /// </summary>
        public bool UpgradeAvailable
        {
            get
            {
                // A release that is not installed never reports an upgrade, whatever versions
                // exist. Only the entitled versions are compared, not
                // AvailableValrizoAppVersions, and one version newer than InstalledVersion is
                // enough.
                if (!this.Installed) return false;

                foreach (var v in this.ValrizoAppVersions)
                {
                    if (Helpers.CompareVersions(v.Version, this.installedVersion) > 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Base machine value used by UI binding
        /// </summary>
        public ValrizoAppModification RequestedModification {
            get 
            {

                // An explicit keep wins first. After that Install is tested before Uninstall, so
                // if both flags are set the install path is taken.
                if (this.KeepUnchanged)
                {
                    return ValrizoAppModification.KeepUnchanged;
                }
                if (this.Installed)
                {
                    if (this.Install)
                    {
                        // An install on an installed release with no version chosen has nothing to
                        // change.
                        if (this.RequestedVersion == null)
                        {
                            return ValrizoAppModification.KeepUnchanged;
                        }
                        // A positive result means the requested version is treated as newer and
                        // gives Upgrade. A negative result gives Downgrade, and equal versions
                        // keep the release unchanged.
                        int result = Helpers.CompareVersions(this.RequestedVersion.Version, this.InstalledVersion);
                        if (result > 0)
                        {
                            return ValrizoAppModification.Upgrade;
                        }
                        if (result < 0)
                        {
                            return ValrizoAppModification.Downgrade;
                        }
                        return ValrizoAppModification.KeepUnchanged;
                    }

                    else if (this.Uninstall)
                    {
                        return ValrizoAppModification.Uninstall;
                    }

                }

                else 
                {
                    if (this.Install)
                    {
                        return ValrizoAppModification.Install;
                    }
                    // Uninstalling a release that is not installed has no effect, so it is
                    // reported as KeepUnchanged.
                    if (this.Uninstall)
                    {
                        return ValrizoAppModification.KeepUnchanged;
                    }

                }

                // Any other combination, such as an installed release with neither flag set, falls
                // back to KeepUnchanged.
                return ValrizoAppModification.KeepUnchanged;

            }

        }

        public string VersionGroupDisplayName { get; set; }

        public string DisplayName
        {
            get
            {
                // Joined with one space, so "A" and "B" give "A B". A null group name leaves a
                // trailing space, giving "A ".
                return this.ProductDisplayName + " " + this.VersionGroupDisplayName;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.SetField(ref this.description, value);
            }
        }

        public string ProductDisplayName { get; set; }

        public ImageSource AppImage { get; }

        public bool Installed
        {
            get { return installed; }
            set
            {
                // RequestedModification depends on the installed state, so it is raised as well.
                if (this.SetField(ref installed, value))
                    this.OnPropertyChanged(nameof(RequestedModification));
            }
        }

        public string InstalledVersion
        {
            get
            {
                return this.installedVersion;
            }
            set
            {
                if (this.SetField(ref this.installedVersion, value))
                    this.OnPropertyChanged(nameof(RequestedModification));
            }
        }

        public string ProductPageUrl { get; }

        public string EulaUrl { get; }

        public int ValrizoAppId { get; }

        /// <summary>
        /// Autodesk upgrade code, which indicates all applications that can be upgraded from one to another
        /// </summary>
        public string UpgradeCode { get; }

        /// <summary>
        /// This is the Valrizo run platform,
        /// currently can be FlameFamily or Maya
        /// </summary>
        public string SoftwarePlatform { get; }

        /// <summary>
        /// Collection of versions (variants?) of a managed product.  This is set to the variants(versions?) that this user is entitled to install at their subscription level
        /// </summary>
        public IEnumerable<IValrizoAppVersion> ValrizoAppVersions { get; set; }

        /// <summary>
        /// Collection of all versions of this managed product as per Valrizo data endpoint.  This is the max entitlements level for this managed product
        /// </summary>
        public IEnumerable<IValrizoAppVersion> AvailableValrizoAppVersions
        {
            get
            {
                return availableValrizoAppVersions;
            }
            set
            {
                this.SetField(ref this.availableValrizoAppVersions, value);
            }
        }

       

        /// <summary>
        /// Autodesk product code for this managed release
        /// </summary>
        public string ProductName { get;}

        public string UninstallString { get; set; }

        /// <summary>
        /// The ProductName, e.g.  FM2023 is called LongName and ProductDisplayName is called Display Name
        /// </summary>
        public string LongName { get; set; }

        #endregion


        private IEnumerable<IValrizoAppVersion> availableValrizoAppVersions;
        private string description;
        private string displayName;
        private bool installed;
        private string installedVersion;
        /// <summary>
        /// Holds the enum default until a SetTo method runs. Change it only through those methods
        /// so that the notifications are raised.
        /// </summary>
        private InstallTaskEnum installTask;




        /// <summary>
        /// Various property changed operations due to change in installation task
        /// </summary>
        private void OnInstallTaskChanged()
        {
            // RequestedModification is computed rather than stored, so changing the task must
            // raise it explicitly.
            this.OnPropertyChanged(nameof(RequestedModification));
            this.OnPropertyChanged(nameof(Install));
            this.OnPropertyChanged(nameof(Uninstall));
            this.OnPropertyChanged(nameof(KeepUnchanged));
        }

        #region INotifyPropertyChanged - notified property changes are reflected in UI

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
        #endregion


    }
}
