/*
 * Describes one downloadable version of an app: its version string, its download location and its
 * API minimum and maximum, all fixed at construction. Display name, upgrade code, HasEffect,
 * warning message and dependencies stay settable after that.
 */
using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller.Model
{
    public class ValrizoAppVersion : IValrizoAppVersion
    {
        public ValrizoAppVersion(string version, string displayName, string downloadUrl, int apiVersionMin, int apiVersionMax)
        {
            Version = version;
            DisplayName = displayName;
            DownloadUrl = downloadUrl;
            ApiVersionMin = apiVersionMin;
            ApiVersionMax = apiVersionMax;
            // The list starts empty rather than null, so callers can Add dependencies straight
            // away.
            Dependencies = new List<IDependencyInfo>();
        }

        public bool HasEffect { get; set; }

        public string DownloadUrl { get; }

        public string Version { get; }

        public int ApiVersionMin { get; }

        public int ApiVersionMax { get; }

        public string DisplayName { get; set; }

        public string UpgradeCode { get; set; }

        public List<IDependencyInfo> Dependencies { get; set; }

        public string WarningMessage { get; set; }
    }
}
