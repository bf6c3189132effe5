/*
 * Checks whether a product identified by an MSI upgrade code is installed, and if so reads its
 * version and uninstall command. Through msi.dll, the upgrade code is resolved to the first
 * related product code. That product code names a key under the Windows Uninstall registry path,
 * which is searched in the 64-bit registry view before the 32-bit one. Loading a full app list is
 * not supported by this loader.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Valrizo.ValrizoInstaller.ApplicationLoaders
{
    public class ValrizoAppLoader : IValrizoAppLoader
    {
        /// <summary>
        /// Win32 result codes that MsiEnumRelatedProducts can return; only success lets the lookup
        /// continue.
        /// </summary>
        private enum MsiEnumRelatedProductsResultEnum : int
        {
            ERROR_SUCCESS = 0,
            ERROR_NOT_ENOUGH_MEMORY = 8,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_NO_MORE_ITEMS = 259,
            ERROR_BAD_CONFIGURATION = 1610
        }

        [DllImport("msi.dll", EntryPoint = "MsiEnumRelatedProducts")]
        private static extern UInt32 MsiEnumRelatedProducts(
            string lpUpgradeCode,
            UInt32 dwReserved,
            UInt32 lProductIndex,
            StringBuilder lpProductBuf);

        public IEnumerable<IValrizoApp> LoadApps()
        {
            throw new NotSupportedException();
        }

        public bool IsInstalled(IValrizoApp valrizoApp, out string version, out string uninstallString)
        {
            return IsInstalled(valrizoApp.UpgradeCode, out version, out uninstallString);
        }

        public bool IsInstalled(string upgradeCode, out string version, out string uninstallString)
        {
            version = string.Empty;
            uninstallString = string.Empty;

            // Capacity 39 holds a product code GUID in its 38-character braced form plus the
            // terminating null; index 0 asks only for the first related product.
            StringBuilder stringBuilder = new StringBuilder(39);
            var resultValue = MsiEnumRelatedProducts(upgradeCode, 0, 0, stringBuilder);

            switch ((MsiEnumRelatedProductsResultEnum)resultValue)
            {
                case MsiEnumRelatedProductsResultEnum.ERROR_SUCCESS:
                    break;
                case MsiEnumRelatedProductsResultEnum.ERROR_NO_MORE_ITEMS:
                    return false;
                case MsiEnumRelatedProductsResultEnum.ERROR_INVALID_PARAMETER:
                case MsiEnumRelatedProductsResultEnum.ERROR_NOT_ENOUGH_MEMORY:
                case MsiEnumRelatedProductsResultEnum.ERROR_BAD_CONFIGURATION:
                // Every failure, including having no related product, reports not installed and
                // leaves both out values empty.
                default:
                    return false;
            }

            string keyGuid = stringBuilder.ToString();

            string registryUninstallPath = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{keyGuid}";

            using RegistryKey registryKeyLocalMachine =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using RegistryKey registryKeyLocalMachine64 =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            // The 32-bit view is tried only when the 64-bit view has no key for this product code.
            RegistryKey productKeySubKey = registryKeyLocalMachine64.OpenSubKey(registryUninstallPath);

            if (productKeySubKey == null)
            {
                productKeySubKey = registryKeyLocalMachine.OpenSubKey(registryUninstallPath);
                if (productKeySubKey == null) return false;
            }

            // Version is whatever DisplayVersion holds, for example 1.2.0, and uninstallString is
            // the stored UninstallString command line.
            version = productKeySubKey.GetValue("DisplayVersion").ToString();
            uninstallString = productKeySubKey.GetValue("UninstallString").ToString();
            productKeySubKey.Dispose();
            return true;
        }
    }
}
