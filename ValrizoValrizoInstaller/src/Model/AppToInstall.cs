/*
 * Holds one application's data for an install session and exposes it to WPF bindings. Most
 * properties are plain auto-properties that raise no change notification. Only AcceptedEula,
 * InstallationFailedMessage and InstallationProgress notify, either directly through
 * OnPropertyChanged or through SetField. RequestedModification feeds two read-only derived values,
 * a display label and a foreground brush. Both are recomputed on every get and raise nothing when
 * RequestedModification changes.
 */
namespace Valrizo.ValrizoInstaller.Model
{
    using Valrizo.ValrizoInstaller.Properties;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;

    /// <summary>
    /// Interaction between installer session and user's task change request
    /// </summary>
    internal class AppToInstall : IAppToInstall, INotifyPropertyChanged
    {
        public string DisplayName { get; set; }

        public string LongName { get; set; }

        public string Description { get; set; }
        public string DisplayVersion { get; set; }

        public bool AcceptedEula
        {
            get => this.acceptedEula;
            set
            {
                // Returning early on an equal value keeps bindings from receiving a redundant
                // PropertyChanged.
                if (value == this.acceptedEula) return;
                this.acceptedEula = value;
                this.OnPropertyChanged();
            }
        }

        public bool AcceptedEulaRequired { get; set; }
        public string EulaRtfLink { get; set; }
        public string MsiDownloadLink { get; set; }
        public string EulaHtmlLink { get; set; }
        public string MsiFullFileName { get; set; }
        public InstallTaskEnum InstallTask { get; set; }
        public string UninstallString { get; set; }

        /// <summary>
        /// Will be set to message for failed installations.
        /// </summary>
        public string InstallationFailedMessage { get => this.installationFailedMessage; set => SetField(ref this.installationFailedMessage, value); }

        /// <summary>
        /// HasFlag is true only when every bit of task is also set in InstallTask, so a task with
        /// no bits set always returns true.
        /// </summary>
        public bool HasInstallTask(InstallTaskEnum task)
        {
            return this.InstallTask.HasFlag(task);
        }

        public ImageSource AppImage { get; set; }
        public string VersionToInstall { get; set; }
        public ValrizoAppModification RequestedModification { get; set; }

        #region INotifyPropertyChanged - inotified property changes are reflected in the UI



        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when EqualityComparer&lt;T&gt;.Default finds the values
        /// equal. Otherwise it stores the value first and then raises PropertyChanged, so handlers
        /// already read the new value.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        public InstallationProgress InstallationProgress 
        {
            get => this.installationProgress;

            set
            {
                this.SetField(ref installationProgress, value);
            }
                
        }

        private InstallationProgress installationProgress;
        private string installationFailedMessage;

        public string RequestedModificationDisplayName
        {
            get
            {
                // Install, Uninstall and Upgrade labels come from resources, while Keep unchanged,
                // Downgrade and Unknown are fixed English strings. Any value outside the listed
                // cases yields Unknown.
                switch (this.RequestedModification)
                {
                    case ValrizoAppModification.KeepUnchanged:
                        return "Keep unchanged";
                    case ValrizoAppModification.Install:
                        return Resources.TaskNames_Install;
                    case ValrizoAppModification.Uninstall:
                        return Resources.CBTaskNames_Uninstall;
                    case ValrizoAppModification.Upgrade:
                        return Resources.TaskNames_Update;
                    case ValrizoAppModification.Downgrade:
                        return "Downgrade";
                    default:
                        return "Unknown";
                }
            }
        }

        /// <summary>
        /// Both brushes are public fields created for each instance, with their colour strings
        /// parsed by ColorConverter at construction.
        /// </summary>
        public Brush Standard = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#63A0C9"));
        public Brush Uninstall = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0000"));





        public  Brush TextBlockForeground
        {
            get
            {
                // Uninstall gets the red brush and every other modification gets the standard one.
                // A binding sees a change only when it re-reads this property.
                if (this.RequestedModification == ValrizoAppModification.Uninstall)
                    return Uninstall;
                else
                    return Standard;
            }
        }

        /// <summary>
        /// Backing field for AcceptedEula; it starts as false.
        /// </summary>
        private bool acceptedEula;
    }
}
