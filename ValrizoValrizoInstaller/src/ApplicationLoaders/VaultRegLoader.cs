/*
 * Finds installed Vault Professional clients through the registry. Each subkey of the Vault
 * Professional key is reduced to its major number, and a product subkey built from that number is
 * read for the install folder. A client is kept only when the Explorer executable exists there.
 * The major number is turned into a year by adding 1995, and that year serves as both the display
 * name and the version string.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Valrizo.ValrizoInstaller.ApplicationLoaders
{
    class VaultRegLoader : IAutodeskAppLoader
    {
        public IEnumerable<IAutodeskApp> LoadApps()
        {
            return LoadAdskApps();
        }
        public static IEnumerable<IAutodeskApp> LoadAdskApps()
        {
            InstallerFactory instance = InstallerFactory.Instance;
            List<IAutodeskApp> allFounded = new List<IAutodeskApp>();
            using RegistryKey findLocation = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Vault Professional", false);
            if (findLocation == null) return allFounded;
            string[] versionsFounded = findLocation.GetSubKeyNames();
            if (versionsFounded != null)
            {
                foreach (string baseVersionText0 in versionsFounded)
                {
                    // Keeps the part before the first dot, so subkey 29.0 gives 29, which is then
                    // used both to rebuild the 29.0 key path and to form the product subkey name.
                    string baseVersionText = baseVersionText0.Split('.')[0];
                    using RegistryKey productCode = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Autodesk\Vault Professional\{baseVersionText}.0\VPRO-{baseVersionText}40:409", false);
                    if (productCode == null) continue;

                    string appLocation = GetAppLocation(productCode);
                    if (appLocation is null) continue;

                    if (!File.Exists(appLocation)) continue;
                    int appVersion = GetAppVersion(baseVersionText);
                    IAutodeskApp app = GetAutodeskApp(instance, appLocation, appVersion);
                    if (app != null) allFounded.Add(app);
                }
            }

            return allFounded;
        }

        private static int GetAppVersion(string text)
        {
            int appVersion = int.Parse(text.Split('.')[0]);
            // Maps the major number to a year, for example 29 plus 1995 gives 2024.
            appVersion = 1995 + appVersion;
            return appVersion;
        }

        private static string GetAppLocation(RegistryKey registryKey)
        {
            object singleValue = registryKey.GetValue("InstallLocation");
            if (singleValue == null) return null;
            // Unlike the Inventor and Revit registry readers, a backslash is inserted here, so
            // InstallLocation need not end with one.
            return $@"{singleValue}\Explorer\Connectivity.VaultPro.exe";
        }

        private static IAutodeskApp GetAutodeskApp(InstallerFactory installerFactory, string appLocation, int appVersion)
        {
            Icon icon = Icon.ExtractAssociatedIcon(appLocation);
            IAutodeskApp app = installerFactory.AutodeskApp($"Vault {appVersion}", appVersion.ToString(), icon.ToImageSource(), "VLT");
            return app;
        }
    }
}
