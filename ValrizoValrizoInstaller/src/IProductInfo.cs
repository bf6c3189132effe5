/*
 * Describes one product as returned by IValrizoStorageAdapter.GetValrizoProducts: names, language,
 * platform, links and lifecycle state.
 */
namespace Valrizo.ValrizoInstaller
{
    public interface IProductInfo
    {
        public string ProductName { get; set; }
        public string Language { get; set; }
        public string DisplayName { get; set; }
        public string LongName { get; set; }
        public string Description { get; set; }
        public string SoftwarePlatform { get; set; }
        /// <summary>
        /// The UpgradeCode property name recurs on IVersionInfo and IValrizoAppVersion.
        /// </summary>
        public string UpgradeCode { get; set; }
        public string EulaHtmlUrl { get; set; }
        /// <summary>
        /// Separate EULA links for HTML and RTF, both held as plain strings.
        /// </summary>
        public string EulaRtfUrl { get; set; }
        public string ImageUrl { get; set; }
        public string ProductPageUrl { get; set; }
        /// <summary>
        /// Integer identifier, while the storage adapter takes product identifiers as strings.
        /// </summary>
        public int ValrizoAppId { get; set; }
        public LifecycleState LifecycleState { get; set; }
    }
}
