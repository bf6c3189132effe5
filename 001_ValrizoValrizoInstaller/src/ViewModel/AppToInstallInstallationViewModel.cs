/*
 * Wraps an IAppToInstall for display while installing, passing through its descriptive properties
 * and deriving a progress percentage, three visibility flags, a foreground brush and a task label
 * from its progress and requested modification. The constructor subscribes to the model's
 * PropertyChanged, and the handler re-raises changes under this view model's names so bound views
 * refresh. A progress change fans out to every property computed from progress. Apart from the
 * brushes, no state is held here; every value is read from the model on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Valrizo.ValrizoInstaller.Properties;


using IAppToInstall = Valrizo.ValrizoInstaller.IAppToInstall;

namespace Valrizo.ValrizoInstaller.ViewModel
{
  internal class AppToInstallInstallationViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// appToInstall must be non-null, since it is dereferenced at once to attach the handler.
    /// </summary>
    public AppToInstallInstallationViewModel(IAppToInstall appToInstall)
    {
      AppToInstall = appToInstall;
      AppToInstall.PropertyChanged += AppToInstall_PropertyChanged;
    }

    private void AppToInstall_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Matching is by name string: nameof yields this class's property names, so the model must
      // raise "InstallationProgress" and "InstallationFailedMessage" with those exact names; any
      // other name is ignored.
      switch (e.PropertyName)
      {
        // The percentage and the three visibility properties are computed from progress, so each
        // must be re-raised here or bound views keep stale values.
        case nameof(AppToInstallInstallationViewModel.InstallationProgress):
          this.OnPropertyChanged(nameof(AppToInstallInstallationViewModel.InstallationProgress));
          this.OnPropertyChanged(nameof(AppToInstallInstallationViewModel.InstallationProgressPercentage));
          this.OnPropertyChanged(nameof(AppToInstallInstallationViewModel.ErrorMessageVisibility));
          this.OnPropertyChanged(nameof(AppToInstallInstallationViewModel.ErrorIconVisibility));
          this.OnPropertyChanged(nameof(AppToInstallInstallationViewModel.PercentageVisibility));
          break;

        case nameof(AppToInstallInstallationViewModel.InstallationFailedMessage):
          this.OnPropertyChanged(nameof(AppToInstallInstallationViewModel.InstallationFailedMessage));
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
    /// Each stage maps to a fixed bar value, e.g. Downloading gives 10, Downloaded 50, InProgress
    /// 75, Successful 100. Failed returns 0, and its percentage text is hidden through
    /// PercentageVisibility. A value outside the enum throws ArgumentOutOfRangeException.
    /// </summary>
    public int InstallationProgressPercentage
    {
      get
      {
        switch (this.InstallationProgress)
        {
          case InstallationProgress.Unknown:
            return 0;
          case InstallationProgress.Pending:
            return 0;
          case InstallationProgress.Downloading:
            return 10;
          case InstallationProgress.Downloaded:
            return 50;
          case InstallationProgress.InProgress:
            return 75;
          case InstallationProgress.Successful:
            return 100;
          case InstallationProgress.Failed:
            return 0;
          default:
            throw new ArgumentOutOfRangeException();
        }

      }
    }

    /// <summary>
    /// The error message and icon are visible only when progress is Failed; PercentageVisibility
    /// below is the exact inverse, so one of the two is always shown.
    /// </summary>
    public Visibility ErrorMessageVisibility => this.InstallationProgress == InstallationProgress.Failed
      ? Visibility.Visible
      : Visibility.Collapsed;

    public Visibility ErrorIconVisibility => this.InstallationProgress == InstallationProgress.Failed
      ? Visibility.Visible
      : Visibility.Collapsed;

    public Visibility PercentageVisibility => this.InstallationProgress == InstallationProgress.Failed
      ? Visibility.Collapsed
      : Visibility.Visible;
    /// <summary>
    /// Standard and Uninstall are public fields holding brushes built from hex colour strings,
    /// created once per instance.
    /// </summary>
    private Brush TaskForeground = null;
    public Brush Standard = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#63A0C9"));
    public Brush Uninstall = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0000"));
    /// <summary>
    /// TaskForeground is overwritten on every read: an Uninstall request gets the Uninstall brush,
    /// every other modification gets Standard.
    /// </summary>
    public Brush TextBlockForeground
    {
      get
      {
        if (RequestedModification == ValrizoAppModification.Uninstall)
          TaskForeground = Uninstall;
        else
          TaskForeground = this.Standard;
        return TaskForeground;
      }
    }

    /// <summary>
    /// Install, Uninstall and Upgrade use localized resource strings, while KeepUnchanged and
    /// Downgrade return fixed text; any other value falls through to "Unknown" instead of throwing.
    /// </summary>
    public string RequestedModificationDisplayName
    {
      get
      {
        switch (RequestedModification)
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
        }

        return "Unknown";
      }
    }


    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the value equals the field under the default comparer;
    /// otherwise it assigns first and then raises, so handlers read the new value.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value)) return false;
      field = value;
      OnPropertyChanged(propertyName);
      return true;
    }
  }
}
