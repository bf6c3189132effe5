/*
 * Dependency record deserialized from the storage service's JSON.
 */
using Newtonsoft.Json;

namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class DependencyInfo : IDependencyInfo
    {
        /// <summary>
        /// The JSON field VersionNumber fills VersionId.
        /// </summary>
        [JsonProperty("VersionNumber")] public string VersionId { get; set; }
        public string ProductName { get; set; }
        public string VersionMax { get; set; }
        public string VersionMin { get; set; }
    }
}
