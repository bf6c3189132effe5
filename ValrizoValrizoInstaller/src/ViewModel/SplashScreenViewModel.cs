namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Shown while the Autodesk products and the catalogue are loading; the main view model
    /// replaces it when the data is there.
    /// </summary>
    internal class SplashScreenViewModel
    {
        public SplashScreenViewModel(IMainViewModel mainViewModel)
        {
        }
    }
}
