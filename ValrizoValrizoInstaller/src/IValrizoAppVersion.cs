/*
 * One installable app version, with its download link, API range, dependencies and warning text.
 */
using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller
{
    public interface IValrizoAppVersion
    {
        public bool HasEffect { get; set; }
        public string DownloadUrl { get; }
        public string Version { get; }
        /// <summary>
        /// API bounds are integers here but strings on IVersionInfo, so mapping between them must
        /// parse.
        /// </summary>
        public int ApiVersionMin { get; }
        public int ApiVersionMax { get; }
        public string DisplayName { get; }
        public string UpgradeCode { get; set; }
        public List<IDependencyInfo> Dependencies { get; set; }

        public string WarningMessage { get; set; }
    }
}
