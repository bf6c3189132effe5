namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// Finds the displayed apps of a product, e.g. to name the apps that a dependency refers to.
    /// </summary>
    public interface IValrizoAppLooker
    {
        public IValrizoApp GetValrizoApp(string productName);

        public IValrizoApp[] GetValrizoApps(string productName);
    }
}
