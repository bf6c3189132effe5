namespace Valrizo.ValrizoInstaller.Model
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;

    /// <summary>
    /// Valrizo variant of Autodesk product release
    /// </summary>
    public class AutodeskApp : IAutodeskApp, INotifyPropertyChanged
    {
        public string Description { get; set; } = "Description if any";

        /// <summary>
        /// Creates an AutodeskApp with specified values
        /// </summary>
        public AutodeskApp(string displayName, string version, ImageSource appImage, string code)
        {
            this.DisplayName = displayName;
            this.Version = version;
            this.AppImage = appImage;
            this.Code = code;
        }

        public string DisplayName { get; }

        /// <summary>
        /// Version of associated release
        /// </summary>
        public string Version { get; }


        /// <summary>
        /// Starts true, so a new release counts as requested for install until the user clears it.
        /// </summary>
        private bool installRequested = true;

        /// <summary>
        /// Initially controls if user has indicated they wish to install.  In the interface they can change the installRequested flag
        /// </summary>
        public bool InstallRequested
        {
            get
            {
                return this.installRequested;
            }

            set
            {
                this.SetField(ref this.installRequested, value);
            }
        }

        public ImageSource AppImage { get; }

        /// <summary>
        /// Code that is specific to the release and associated with latest version
        /// </summary>
        public string Code { get; }

        #region INotifyPropertyChanged - Notified property changes are reflected in UI

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false without notifying when the value is unchanged, so repeated writes from the
        /// UI raise nothing.
        /// </summary>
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
