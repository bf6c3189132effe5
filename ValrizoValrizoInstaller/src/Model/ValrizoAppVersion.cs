/*
 * Holds one downloadable version of an app: its version string, download URL, supported API range,
 * upgrade code, and the dependencies the providers attach to it.
 */
using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller.Model
{
    public class ValrizoAppVersion: IValrizoAppVersion
    {
        public ValrizoAppVersion(string version, string displayName, string downloadUrl, int apiVersionMin, int apiVersionMax)
        {
            Version = version;
            DisplayName = displayName;
            DownloadUrl = downloadUrl;
            ApiVersionMin = apiVersionMin;
            ApiVersionMax = apiVersionMax;
            // Starts as an empty list, so callers can add dependencies without creating the list
            // first.
            Dependencies = new List<IDependencyInfo>();
        }

        public bool HasEffect { get; set; }
        public string DownloadUrl { get; }
        public string Version { get; }
        /// <summary>
        /// The providers pass 0 and 99 for these bounds when the source strings do not parse as
        /// integers.
        /// </summary>
        public int ApiVersionMin { get; }
        public int ApiVersionMax { get; }
        public string DisplayName { get; set; }
        public string UpgradeCode { get; set; }
        public List<IDependencyInfo> Dependencies { get; set; }
        public string WarningMessage { get; set; }
    }
}
