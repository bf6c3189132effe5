/*
 * Presents one app entry of the installer to a WPF view by wrapping an IAppToInstall and reading
 * every value through to it. Changes the wrapped object raises are relayed as this object's own
 * PropertyChanged notifications, so bindings refresh. Several properties are derived from
 * InstallationProgress or RequestedModification: a progress percentage, error and percentage
 * visibilities, a text brush and a display name for the requested change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    internal class AppToInstallInstallationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each instance creates its own pair of brushes, and TextBlockForeground picks between
        /// them.
        /// </summary>
        public Brush Standard =
            new SolidColorBrush(
                (Color)ColorConverter.ConvertFromString("#63A0C9"));

        public Brush Uninstall =
            new SolidColorBrush(
                (Color)ColorConverter.ConvertFromString("#FF0000"));
        public AppToInstallInstallationViewModel(IAppToInstall appToInstall)
        {
            AppToInstall = appToInstall;

            // Every property here reads through to the wrapped object, so without this
            // subscription bound controls would never see progress or error updates.
            AppToInstall.PropertyChanged += AppToInstall_PropertyChanged;
        }

        private void AppToInstall_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //forward changes from the appToInstall

            switch (e.PropertyName)
            {
                // The case labels must match the property names the wrapped object raises. Any
                // other name is ignored, so DisplayName, RequestedModification and the values
                // derived from them are not re-announced. The percentage and all three
                // visibilities derive from InstallationProgress, so they are raised together with
                // it.
                case "InstallationProgress":
                    OnPropertyChanged(nameof(InstallationProgress));
                    OnPropertyChanged(nameof(InstallationProgressPercentage));
                    OnPropertyChanged(nameof(ErrorMessageVisibility));
                    OnPropertyChanged(nameof(ErrorIconVisibility));
                    OnPropertyChanged(nameof(PercentageVisibility));
                    break;
                case "InstallationFailedMessage":
                    OnPropertyChanged(nameof(InstallationFailedMessage));
                    break;
            }
        }

        public IAppToInstall AppToInstall { get; }
        public string DisplayName => AppToInstall.DisplayName;
        public string LongName => AppToInstall.LongName;
        public string Description => AppToInstall.Description;
        public string DisplayVersion => AppToInstall.DisplayVersion;
        public InstallTaskEnum InstallTask => AppToInstall.InstallTask;
        public ImageSource AppImage => AppToInstall.AppImage;
        public string VersionToInstall => AppToInstall.VersionToInstall;
        public ValrizoAppModification RequestedModification => AppToInstall.RequestedModification;
        public InstallationProgress InstallationProgress => AppToInstall.InstallationProgress;
        public string InstallationFailedMessage => AppToInstall.InstallationFailedMessage;
        /// <summary>
        /// Stages map to fixed values: Downloaded gives 50, InProgress 75. Failed gives 0, but
        /// PercentageVisibility hides the number in that state. A value outside the listed members,
        /// such as an integer cast to the enum, throws instead of defaulting.
        /// </summary>
        public int InstallationProgressPercentage =>
            InstallationProgress switch
            {
                ValrizoInstaller.InstallationProgress.Unknown => 0,
                ValrizoInstaller.InstallationProgress.Pending => 0,
                ValrizoInstaller.InstallationProgress.Downloading => 10,
                ValrizoInstaller.InstallationProgress.Downloaded => 50,
                ValrizoInstaller.InstallationProgress.InProgress => 75,
                ValrizoInstaller.InstallationProgress.Successful => 100,
                ValrizoInstaller.InstallationProgress.Failed => 0,
                _ => throw new ArgumentOutOfRangeException()
            };
        /// <summary>
        /// This and ErrorIconVisibility use the same condition but are separate properties, so the
        /// message and the icon bind independently.
        /// </summary>
        public Visibility ErrorMessageVisibility =>
            InstallationProgress == ValrizoInstaller.InstallationProgress.Failed
                ? Visibility.Visible
                : Visibility.Collapsed;
        public Visibility ErrorIconVisibility =>
            InstallationProgress == ValrizoInstaller.InstallationProgress.Failed
                ? Visibility.Visible
                : Visibility.Collapsed;
        /// <summary>
        /// This is the inverse of the error visibilities, so the percentage and the error display
        /// are never shown at the same time.
        /// </summary>
        public Visibility PercentageVisibility =>
            InstallationProgress == ValrizoInstaller.InstallationProgress.Failed
                ? Visibility.Collapsed
                : Visibility.Visible;
        /// <summary>
        /// if ValrizoAppModification.Uninstall is set as the RequestedModification,
        /// set the text in a special color (red) for highlighting.
        /// </summary>
        public Brush TextBlockForeground
        {
            get
            {
                if (RequestedModification == ValrizoAppModification.Uninstall)
                {
                    // Only Uninstall gets the red brush. KeepUnchanged, Install, Upgrade and
                    // Downgrade all fall through to the standard blue.
                    return Uninstall;
                }
                else
                {
                    return Standard;
                }
            }
        }
        /// <summary>
        /// Create more readable and localised names for the modifications
        /// </summary>
        public string RequestedModificationDisplayName
        {
            get
            {
                // Install, Uninstall and Upgrade come from the resource file. KeepUnchanged and
                // Downgrade return fixed English text, and any undefined enum value yields
                // "Unknown".
                switch (RequestedModification)
                {
                    case ValrizoAppModification.KeepUnchanged:
                        return "Keep unchanged";
                    case ValrizoAppModification.Install:
                        return Properties.Resources.TaskNames_Install;
                    case ValrizoAppModification.Uninstall:
                        return Properties.Resources.CBTaskNames_Uninstall;
                    case ValrizoAppModification.Upgrade:
                        return Properties.Resources.TaskNames_Update;
                    case ValrizoAppModification.Downgrade:
                        return "Downgrade";
                    default:
                        return "Unknown";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When nothing has subscribed, the null-conditional call makes this a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, so assigning an equal value changes nothing and
            // raises no event. For example, setting 5 over 5 returns false and stays silent, while
            // setting 6 stores it, notifies and returns true.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
