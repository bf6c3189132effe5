using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Shows each app's progress while the packages are downloaded and installed.
    /// </summary>
    internal class InstallationViewModel
    {
        private readonly ObservableCollection<IAppToInstall> appsToInstall;

        public InstallationViewModel(INavigator navigator, ObservableCollection<IAppToInstall> appsToInstall, IMainViewModel mainViewModel)
        {
            this.appsToInstall = appsToInstall;
            // Any add, remove or reset of the source collection rebuilds the rows.
            appsToInstall.CollectionChanged += AppsToInstall_CollectionChanged;
            AppsInstallation = new ObservableCollection<AppToInstallInstallationViewModel>();
            // Filled once here so the page has rows before any change arrives.
            FillAppsInstallation();
            // Close is ignored while the main view model prevents closing.
            Close = new NavigatorCommand<string>(mainViewModel.Close);
        }

        public ObservableCollection<AppToInstallInstallationViewModel> AppsInstallation { get; }

        public NavigatorCommand<string> Close { get; }

        private void AppsToInstall_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FillAppsInstallation();
        }

        private void FillAppsInstallation()
        {
            // Each change replaces every row with a new view model, so a row's state lasts only
            // until the next change.
            AppsInstallation.Clear();
            foreach (var appToInstall in appsToInstall)
                AppsInstallation.Add(new AppToInstallInstallationViewModel(appToInstall));
        }
    }
}
