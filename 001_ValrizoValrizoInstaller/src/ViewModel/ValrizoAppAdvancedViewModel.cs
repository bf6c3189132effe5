/*
 * Adds per-app selection state to ValrizoAppViewModel: a nullable Requested flag, a combo box of
 * tasks, and a status text with its colour. User setters push the choice into the model through
 * SetToInstall, SetToUninstall or SetToKeepUnchanged, while model changes to RequestedModification
 * come back through ValrizoApp_PropertyChanged. Requested and SelectedInstallTask set each other,
 * and their equality checks stop the recursion. Most display properties are recomputed on each
 * read and re-raised whenever either selection changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Valrizo.ValrizoInstaller.Properties;

namespace Valrizo.ValrizoInstaller.ViewModel
{
  public class ValrizoAppAdvancedViewModel : ValrizoAppViewModel
  {

    public ValrizoAppAdvancedViewModel(IValrizoApp valrizoApp) : this(valrizoApp, null)
    {
    }

    /// <summary>
    /// Starts at false; null is accepted by the setter and stored, but calls no model method.
    /// </summary>
    private bool? requested = false;
    private string selectedInstallTask;
    /// <summary>
    /// TbTaskName keeps its last value, so when no branch in TextBlockItem matches, the previous
    /// text (empty at first) is shown.
    /// </summary>
    private string TbTaskName = string.Empty;
    private Brush TaskForeground = null;
    public Brush Standard = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#63A0C9"));
    public Brush AlreadyInstalled = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A4B3C7"));
    public Brush Uninstall = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF0000"));
    private Visibility comboBoxVisibility = Visibility.Collapsed;

    public ValrizoAppAdvancedViewModel(IValrizoApp valrizoApp, IValrizoAppLooker valrizoAppLooker) : base(valrizoApp, valrizoAppLooker)
    {
      valrizoApp.PropertyChanged += ValrizoApp_PropertyChanged;
    }

    /// <summary>
    /// true runs SetToModification and false runs SetToKeepUnchanged before the field is stored.
    /// Because requested is still the old value during that call, the nested Requested assignment
    /// made by SelectedInstallTask can enter this setter once more before the outer call finishes.
    /// </summary>
    public bool? Requested
    {
      get => requested;
      set
      {
        if (Equals(value, requested))
          return;

        if (value.HasValue)
        {
          if (value.Value)
            SetToModification();
          else
            SetToKeepUnchanged();
        }

        requested = value;
        OnPropertyChanged(nameof(Requested));
        OnPropertyChanged(nameof(TextBlockItem));
        OnPropertyChanged(nameof(TextBlockVisibility));
        OnPropertyChanged(nameof(ComboBoxVisibility));
        OnPropertyChanged(nameof(TextBlockForeground));
      }
    }

    public string InstalledVersion => ValrizoApp.InstalledVersion;

    public IEnumerable<IValrizoAppVersion> ValrizoAppVersions => ValrizoApp.ValrizoAppVersions;

    /// <summary>
    /// Modify is offered only when the app has at least one version; Uninstall is always present.
    /// So FirstOrDefault yields Modify when versions exist and Uninstall otherwise, never null.
    /// </summary>
    public string[] InstallTaskComboItems
    {
      get
      {
        List<string> items = new List<string>();

        if (ValrizoAppVersions?.Any() == true)
          items.Add(CBTaskNames.Modify);

        items.Add(CBTaskNames.Uninstall);

        return items.ToArray();
      }
    }

    /// <summary>
    /// Checks run in order: installed without upgrade gives AlreadyInstalled, installed with
    /// upgrade gives UpdateAvailable, not installed but requested gives Install.
    /// </summary>
    public string TextBlockItem
    {
      get
      {
        if (ValrizoApp.Installed && !ValrizoApp.UpgradeAvailable)
          TbTaskName = TBTaskNames.AlreadyInstalled;
        else if (ValrizoApp.Installed && ValrizoApp.UpgradeAvailable)
          TbTaskName = TBTaskNames.UpdateAvailable;
        else if (!ValrizoApp.Installed && Requested == true)
          TbTaskName = TBTaskNames.Install;
        return TbTaskName;
      }
    }

    public Brush TextBlockForeground
    {
      get
      {
        // The first matching rule wins. The Uninstall check compares against the localized
        // resource string, so it depends on the selection coming from InstallTaskComboItems.
        if (this.ValrizoApp.Installed && !ValrizoApp.UpgradeAvailable && Requested == false)
          TaskForeground = AlreadyInstalled;
        else if (selectedInstallTask == CBTaskNames.Uninstall)
          TaskForeground = Uninstall;
        else
          TaskForeground = this.Standard;
        return TaskForeground;
      }
    }

    public string SelectedInstallTask
    {
      get => selectedInstallTask;
      // Selecting Modify calls SetToInstall and Uninstall calls SetToUninstall; afterwards
      // Requested becomes true for any non-empty value, or false for null or empty, which in turn
      // calls SetToKeepUnchanged.
      set
      {
        if (Equals(value, selectedInstallTask))
          return;

        selectedInstallTask = value;
        if (value == CBTaskNames.Modify)
          ValrizoApp.SetToInstall();
        else if (value == CBTaskNames.Uninstall)
          ValrizoApp.SetToUninstall();
        Requested = !string.IsNullOrEmpty(value);

        OnPropertyChanged(nameof(SelectedInstallTask));
        OnPropertyChanged(nameof(TextBlockForeground));
      }
    }

    /// <summary>
    /// The warning properties read RequestedVersion, so they are re-raised after the base setter
    /// stores the new version.
    /// </summary>
    public override IValrizoAppVersion RequestedVersion
    {
      get => base.RequestedVersion;
      set
      {
        base.RequestedVersion = value;
        OnPropertyChanged(nameof(WarningMessage));
        OnPropertyChanged(nameof(WarningMessageVisibility));
      }
    }

    public Visibility ComboBoxVisibility
    {
      get
      {
        // The value is computed from the model and Requested, not from comboBoxVisibility: visible
        // only for an installed app the user has requested.
        return this.ValrizoApp.Installed && Requested == true
            ? Visibility.Visible
            : Visibility.Collapsed;
      }
      set
      {
        if (value == comboBoxVisibility) return;
        comboBoxVisibility = value;
        OnPropertyChanged(nameof(ComboBoxVisibility));
      }
    }

    public Visibility TextBlockVisibility
    {
      get
      {
        // Shown for an installed app not requested (status text) or an uninstalled app requested
        // (Install text). An installed, requested app shows the combo box instead; a null
        // Requested shows neither.
        return this.ValrizoApp.Installed && Requested == false ||
               !this.ValrizoApp.Installed && Requested == true
            ? Visibility.Visible
            : Visibility.Collapsed;
      }
    }

    public Visibility WarningMessageVisibility
    {
      get
      {
        // A warning appears only when a version is chosen whose HasEffect is false.
        if (RequestedVersion == null)
          return Visibility.Collapsed;

        return RequestedVersion.HasEffect ? Visibility.Collapsed : Visibility.Visible;
      }
    }

    public string WarningMessage => RequestedVersion?.WarningMessage ?? "";

    /// <summary>
    /// Writes the backing fields directly so the model is not called back, then raises their
    /// changes.
    /// </summary>
    private void ValrizoApp_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // For example, a switch to Uninstall sets requested true and comboBoxVisibility Visible;
      // KeepUnchanged sets false and Hidden. When no task is selected yet, the first combo item is
      // stored without calling the model.
      if (e.PropertyName == nameof(IValrizoApp.RequestedModification))
      {
        if (sender is IValrizoApp app)
        {
          requested = app.RequestedModification != ValrizoAppModification.KeepUnchanged;
          comboBoxVisibility = requested.GetValueOrDefault() ? Visibility.Visible : Visibility.Hidden;
          if (selectedInstallTask == null)
            selectedInstallTask = InstallTaskComboItems.FirstOrDefault();
          OnPropertyChanged(nameof(Requested));
          OnPropertyChanged(nameof(SelectedInstallTask));
          OnPropertyChanged(nameof(TextBlockItem));
          OnPropertyChanged(nameof(TextBlockVisibility));
          OnPropertyChanged(nameof(ComboBoxVisibility));
          OnPropertyChanged(nameof(TextBlockForeground));
        }
      }
    }

    private void SetToKeepUnchanged()
    {
      ValrizoApp.SetToKeepUnchanged();
    }

    /// <summary>
    /// When no task is chosen, assigning the first combo item runs the SelectedInstallTask setter,
    /// which already calls the model; the checks below then call the same model method a second
    /// time.
    /// </summary>
    private void SetToModification()
    {
      if (string.IsNullOrEmpty(SelectedInstallTask))
        SelectedInstallTask = InstallTaskComboItems.FirstOrDefault();

      if (SelectedInstallTask == CBTaskNames.Modify)
        ValrizoApp.SetToInstall();

      if (SelectedInstallTask == CBTaskNames.Uninstall)
        ValrizoApp.SetToUninstall();
    }

    /// <summary>
    /// Combo box and text block labels come from localized resources, so every comparison in this
    /// class is against the current culture's strings.
    /// </summary>
    private static class CBTaskNames
    {
      public static string Modify => Resources.CBTaskNames_Modify;

      public static string Uninstall => Resources.CBTaskNames_Uninstall;
    }

    private static class TBTaskNames
    {
      public static string Install => Resources.TaskNames_Install;

      public static string AlreadyInstalled => Resources.TaskNames_AlreadyInstalled;

      public static string UpdateAvailable => Resources.TaskNames_UpdateAvailable;
    }
  }
}
