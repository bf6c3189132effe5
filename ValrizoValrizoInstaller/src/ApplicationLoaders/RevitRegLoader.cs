/*
 * Finds installed Revit releases through the registry. Every subkey of the Revit key under
 * HKEY_LOCAL_MACHINE whose name starts with 20 is taken as a year, and a fixed product subkey
 * beneath it is read for the install folder. A release is kept only when Revit.exe exists there,
 * and its name and version string come from the subkey name, so subkey 2024 yields Revit 2024 with
 * version 2024.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Valrizo.ValrizoInstaller.ApplicationLoaders
{
    class RevitRegLoader : IAutodeskAppLoader
    {
        public IEnumerable<IAutodeskApp> LoadApps()
        {
            return LoadAdskApps();
        }

        public static IEnumerable<IAutodeskApp> LoadAdskApps()
        {
            InstallerFactory instance = InstallerFactory.Instance;
            List<IAutodeskApp> allFounded = new List<IAutodeskApp>();
            using RegistryKey findLocation = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Revit", false);
            if (findLocation == null) return allFounded;
            string[] versionsFounded = findLocation.GetSubKeyNames();
            if (versionsFounded != null)
            {
                foreach (string baseVersionText in versionsFounded)
                {
                    // Only names beginning with 20 are treated as years; the later int.Parse
                    // expects the whole name to be a number such as 2024.
                    if (!baseVersionText.StartsWith("20")) continue;

                    using RegistryKey productCode = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Autodesk\Revit\{baseVersionText}\REVIT-05:0405", false);
                    if (productCode==null) continue;

                    string appLocation = GetAppLocation(productCode);
                    if (appLocation is null) continue;

                    if (!File.Exists(appLocation)) continue;
                    int appVersion = int.Parse(baseVersionText);
                    IAutodeskApp app = GetAutodeskApp(instance, appLocation, appVersion);
                    if (app != null) allFounded.Add(app);
                }
            }

            return allFounded;
        }

        private static string GetAppLocation(RegistryKey registryKey)
        {
            object singleValue = registryKey.GetValue("InstallationLocation");
            if (singleValue == null) return null;
            // InstallationLocation is joined to Revit.exe without a separator, so it must end with
            // a backslash.
            return $"{singleValue}Revit.exe";
        }

        private static IAutodeskApp GetAutodeskApp(InstallerFactory installerFactory, string appLocation, int appVersion)
        {
            Icon icon = Icon.ExtractAssociatedIcon(appLocation);
            IAutodeskApp app = installerFactory.AutodeskApp($"Revit {appVersion}", appVersion.ToString(), icon.ToImageSource(), "RVT");
            return app;

        }
    }
}
