using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valrizo.ValrizoInstaller.ViewModel
{
    /// <summary>
    /// Checks the dependencies of the versions that the user is about to install.
    /// </summary>
    internal static class DependencyValidator
    {
        /// <summary>
        /// Each app that will be installed, upgraded or downgraded needs every dependency of its
        /// requested version met by a displayed app that is, or will be, installed at a version
        /// inside the dependency's range. Returns false with one line per missing dependency.
        /// </summary>
        public static bool Validate(IEnumerable<ValrizoAppViewModel> displayedValrizoApps, out object message)
        {
            var apps = displayedValrizoApps.Select(x => x.ValrizoApp).ToArray();
            var builder = new StringBuilder();
            foreach (var app in apps)
            {
                if (!WillBeInstalled(app))
                    continue;

                foreach (var dependency in app.RequestedVersion.Dependencies)
                {
                    bool met = apps.Any(x => x.ProductName == dependency.ProductName
                                             && IsInRange(VersionAfterInstallation(x), dependency));
                    if (!met)
                        builder.AppendLine($"{app.DisplayName}: {DependencyName(apps, dependency)} {Range(dependency)}");
                }
            }

            message = builder.ToString();
            return builder.Length == 0;
        }

        private static bool WillBeInstalled(IValrizoApp app)
        {
            return app.RequestedVersion != null
                   && (app.RequestedModification == ValrizoAppModification.Install
                       || app.RequestedModification == ValrizoAppModification.Upgrade
                       || app.RequestedModification == ValrizoAppModification.Downgrade);
        }

        /// <summary>
        /// The version the app will have once the selection is carried out; null when it will not
        /// be installed.
        /// </summary>
        private static string VersionAfterInstallation(IValrizoApp app)
        {
            if (WillBeInstalled(app))
                return app.RequestedVersion.Version;
            if (app.Installed && app.RequestedModification != ValrizoAppModification.Uninstall)
                return app.InstalledVersion;
            return null;
        }

        /// <summary>
        /// An empty bound leaves that side of the range open.
        /// </summary>
        private static bool IsInRange(string version, IDependencyInfo dependency)
        {
            return !string.IsNullOrEmpty(version)
                   && (string.IsNullOrEmpty(dependency.VersionMin) || Helpers.CompareVersions(version, dependency.VersionMin) >= 0)
                   && (string.IsNullOrEmpty(dependency.VersionMax) || Helpers.CompareVersions(version, dependency.VersionMax) <= 0);
        }

        private static string DependencyName(IEnumerable<IValrizoApp> apps, IDependencyInfo dependency)
        {
            return apps.FirstOrDefault(x => x.ProductName == dependency.ProductName)?.ProductDisplayName
                   ?? dependency.ProductName;
        }

        private static string Range(IDependencyInfo dependency)
        {
            return dependency.VersionMin == dependency.VersionMax
                ? dependency.VersionMin
                : $"{dependency.VersionMin} - {dependency.VersionMax}";
        }
    }
}
