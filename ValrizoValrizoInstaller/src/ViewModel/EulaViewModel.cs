/*
 * Backs the licence page. It keeps a filtered copy of the apps to install, holding only those
 * whose licence must be accepted, and gates moving forward on every such licence being accepted.
 * When the install list changes, the copy is rebuilt, the first app needing acceptance becomes the
 * selection, and the forward command re-checks whether it can run. Back navigation uses a
 * separate, unguarded command.
 */
using Valrizo.ValrizoInstaller.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Valrizo.ValrizoInstaller.ViewModel
{
  class EulaViewModel : INotifyPropertyChanged
  {
    private readonly INavigator navigator;
    private IAppToInstall selectedApp;

    /// <summary>
    /// Both route names are settable, and CanExecute compares destinations against their current
    /// values.
    /// </summary>
    public string NavigateBack { get; set; } = "Welcome";
    public string NavigateNext { get; set; } = "Summary";

    public EulaViewModel(INavigator navigator, ObservableCollection<IAppToInstall> appsToInstall)
    {
      this.navigator = navigator;
      AppsToInstall = appsToInstall;
      AppsToInstall.CollectionChanged += AppsToInstall_CollectionChanged;
      // A snapshot taken at construction; only the CollectionChanged handler refreshes it.
      AppsToEulaConfirmation = new ObservableCollection<IAppToInstall>(appsToInstall.Where(x => x.AcceptedEulaRequired));
      // Forward navigation is guarded by CanExecute, while NavigateBackCmd always runs.
      Navigate = new NavigatorCommand<string>(this.navigator.Navigate, CanExecute);
      NavigateBackCmd = new NavigatorCommand<string>(this.navigator.Navigate);
      // Makes the view query CanExecute against the initial list.
      Navigate.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Sets the backing field directly and raises SelectedApp once the list is rebuilt, so the view
    /// finds the app in it. When no app requires a licence, the previous selection stays.
    /// </summary>
    private void AppsToInstall_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // AllConfirmed reads AppsToInstall directly, so raising this before the copy is rebuilt
      // still gives the current answer.
      Navigate.RaiseCanExecuteChanged();
      foreach (var item in AppsToInstall.Where(x => x.AcceptedEulaRequired))
      {
          selectedApp = item;
          break;
      }
      AppsToEulaConfirmation.Clear();
        foreach (var item in AppsToInstall.Where(x => x.AcceptedEulaRequired))
            AppsToEulaConfirmation.Add(item);
      OnPropertyChanged(nameof(SelectedApp));
      OnPropertyChanged(nameof(SelectedAppNotNull));
    }

    /// <summary>
    /// Sets only the app list: no navigator, no commands, no filtered copy, and no change
    /// subscription.
    /// </summary>
    public EulaViewModel(ObservableCollection<IAppToInstall> appsToInstall)
    {
      AppsToInstall = appsToInstall;
    }

    
    public NavigatorCommand<string> NavigateBackCmd { get; }
    public NavigatorCommand<string> Navigate { get; }
    public ObservableCollection<IAppToInstall> AppsToInstall { get; }
    /// <summary>
    /// Apps that need no licence count as confirmed, so an empty list gives true; for example, one
    /// required but unaccepted licence among three apps gives false.
    /// </summary>
    public bool AllConfirmed => AppsToInstall.All(x => x.AcceptedEulaRequired ? x.AcceptedEula : true);

    /// <summary>
    /// Back is always allowed, Next only when every licence is accepted, and any other destination
    /// is refused.
    /// </summary>
    private bool CanExecute(string destination)
    {
      if (destination == NavigateBack)
        return true;
      
      if(destination == NavigateNext && AllConfirmed)
        return true;
      return false;
    }

    public IAppToInstall SelectedApp
    {
      get => selectedApp;
      set
      {
        // Null is ignored, so once an app is selected the view cannot clear the selection.
        if (value == null)
          return;

        if (Equals(value, selectedApp)) return;
        selectedApp = value;
        OnPropertyChanged();
        OnPropertyChanged(nameof(SelectedAppNotNull));
      }
    }

    public bool SelectedAppNotNull => SelectedApp != null;

    public ObservableCollection<IAppToInstall> AppsToEulaConfirmation { get; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value)) return false;
      field = value;
      OnPropertyChanged(propertyName);
      return true;
    }
  }
}
