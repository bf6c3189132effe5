namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Shown instead of the basic selection page when no add-in fits the installed products.
    /// </summary>
    internal class NoItemsToDisplayViewModel
    {
        public NoItemsToDisplayViewModel(INavigator navigator)
        {
            Navigate = new NavigatorCommand<string>(navigator.Navigate);
        }

        public NavigatorCommand<string> Navigate { get; }

        public string NavigateBack => NavigateTo.Welcome;
    }
}
