/*
 * Record for one downloadable product version, with its language, package URL, supported API
 * range, lifecycle state, the version group it belongs to by GroupNumber, and its upgrade code.
 */
namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class VersionInfo : IVersionInfo
    {
        public string VersionId { get; set; }
        public string Language { get; set; }
        public string DownloadUrl { get; set; }
        public string DisplayName { get; set; }
        public string ApiVersionMin { get; set; }
        public string ApiVersionMax { get; set; }
        public LifecycleState LifecycleState { get; set; }
        public string GroupNumber { get; set; }
        public string UpgradeCode { get; set; }
    }
}
