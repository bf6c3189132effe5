/*
 * Finds installed Inventor releases by probing a fixed Program Files path for each year from 2020
 * through 2029. Each executable that exists is wrapped in an IAutodeskApp from the shared
 * InstallerFactory, with its icon and the code INV. The version string is the year minus 1996, so
 * Inventor 2024 gets version 28.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Valrizo.ValrizoInstaller.ApplicationLoaders
{
    class InventorLoader : IAutodeskAppLoader
    {
        public static IEnumerable<IAutodeskApp> LoadAdskApps()
        {
            InstallerFactory instance = InstallerFactory.Instance;
            List<IAutodeskApp> allFounded = new List<IAutodeskApp>();
            string fullLocationFormat = @"C:\Program Files\Autodesk\Inventor {0}\Bin\Inventor.exe";
            for (int baseVersion = 2020; baseVersion < 2030; baseVersion++)
            {
                string appLocation = string.Format(fullLocationFormat, baseVersion);
                if (!File.Exists(appLocation)) continue;
                Icon icon = Icon.ExtractAssociatedIcon(appLocation);
                IAutodeskApp app = instance.AutodeskApp(
                    $"Inventor {baseVersion}", (baseVersion - 1996).ToString(), icon.ToImageSource(), "INV");
                allFounded.Add(app);
            }

            return allFounded;
        }

        public IEnumerable<IAutodeskApp> LoadApps()
        {
            return LoadAdskApps();
        }
    }
}
