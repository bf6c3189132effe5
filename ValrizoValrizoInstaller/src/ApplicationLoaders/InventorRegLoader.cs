/*
 * Finds installed Inventor releases through the registry instead of fixed paths. Each subkey of
 * the Inventor key under HKEY_LOCAL_MACHINE whose name starts with RegistryVersion is read for an
 * install folder and a product version. A release is kept only when the executable exists and the
 * major version is nonzero. LoadApps delegates to the static LoadAdskApps, which calls the helpers
 * in order: location, then version, then the factory.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Valrizo.ValrizoInstaller.ApplicationLoaders
{
    class InventorRegLoader : IAutodeskAppLoader
    {
        public IEnumerable<IAutodeskApp> LoadApps()
        {
            return LoadAdskApps();
        }
        public static IEnumerable<IAutodeskApp> LoadAdskApps()
        {
            InstallerFactory instance = InstallerFactory.Instance;
            List<IAutodeskApp> allFounded = new List<IAutodeskApp>();
            using RegistryKey findLocation = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Inventor", false);
            // A machine without the Inventor key yields an empty list rather than an error.
            if (findLocation == null) return allFounded;
            string[] subKeyNames = findLocation.GetSubKeyNames();
            if (subKeyNames != null)
            {
                foreach (string subKeyName in subKeyNames)
                {
                    if (subKeyName.StartsWith("RegistryVersion"))
                    {
                        string appLocation = GetAppLocation(findLocation, subKeyName);
                        if (appLocation is null)
                        {
                            continue;
                        }
                        if (!File.Exists(appLocation))
                        {
                            continue;
                        }
                        int appVersion = GetAppVersion(findLocation, subKeyName);
                        if (appVersion == 0)
                        {
                            continue; //Version not Founded
                        }
                        IAutodeskApp app = GetAutodeskApp(instance, appLocation, appVersion);
                        if (app != null) allFounded.Add(app);
                    }
                }
            }
            return allFounded;
        }

        /// <summary>
        /// Reads ProductVersion and keeps the part before the first dot, so 28.1.0 gives 28; a
        /// missing value gives 0, which the caller treats as not found.
        /// </summary>
        private static int GetAppVersion(RegistryKey registryKey, string text)
        {
            using RegistryKey key = registryKey.OpenSubKey(text);
            if (registryKey == null) return 0;
            object singleValue = key.GetValue("ProductVersion");
            if (singleValue == null) return 0;
            return int.Parse(singleValue.ToString().Split('.')[0]);
        }

        private static string GetAppLocation(RegistryKey registryKey, string text)
        {
            using RegistryKey key = registryKey.OpenSubKey(text);
            if (registryKey == null) return null;
            object singleValue = key.GetValue("InventorLocation");
            if (singleValue == null) return null;
            // The stored folder is concatenated with no separator, so it has to end with a
            // backslash to form a valid path.
            return $"{singleValue}Inventor.exe";
        }

        private static IAutodeskApp GetAutodeskApp(InstallerFactory installerFactory, string appLocation, int appVersion)
        {
            Icon icon = Icon.ExtractAssociatedIcon(appLocation);
            // Turns the major version back into a year for the display name, so 28 becomes
            // Inventor 2024, while the version string stays 28.
            IAutodeskApp app = installerFactory.AutodeskApp($"Inventor {appVersion + 1996}", appVersion.ToString(), icon.ToImageSource(), "INV");
            return app;
        }
    }
}
