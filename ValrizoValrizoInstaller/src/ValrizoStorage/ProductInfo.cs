/*
 * Plain record for one catalog product that ValrizoStorageAdapter deserializes from JSON. It holds
 * display texts, language, platform, upgrade code, EULA, image and product page URLs, an app id
 * and a lifecycle state; no property is renamed, so JSON field names must match.
 */
namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class ProductInfo : IProductInfo
    {
        public string ProductName { get; set; }
        public string Language { get; set; }
        public string DisplayName { get; set; }
        public string LongName { get; set; }
        public string Description { get; set; }
        public string SoftwarePlatform { get; set; }
        public string UpgradeCode { get; set; }
        public string EulaHtmlUrl { get; set; }
        public string EulaRtfUrl { get; set; }
        public string ImageUrl { get; set; }
        public string ProductPageUrl { get; set; }
        public int ValrizoAppId { get; set; }
        public LifecycleState LifecycleState { get; set; }
    }
}
