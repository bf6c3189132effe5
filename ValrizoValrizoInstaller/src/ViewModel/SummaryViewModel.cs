using System.Collections.ObjectModel;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Lists the apps with their task and version before the installation starts.
    /// </summary>
    internal class SummaryViewModel
    {
        public SummaryViewModel(INavigator navigator, ObservableCollection<IAppToInstall> appsToInstall)
        {
            AppsToInstall = appsToInstall;
            Navigate = new NavigatorCommand<string>(navigator.Navigate);
        }

        public ObservableCollection<IAppToInstall> AppsToInstall { get; }

        public NavigatorCommand<string> Navigate { get; }

        /// <summary>
        /// The selection page of the mode in use, set by the main window's view model.
        /// </summary>
        public string NavigateBack { get; set; } = NavigateTo.Welcome;

        public string NavigateNext => NavigateTo.Install;
    }
}
