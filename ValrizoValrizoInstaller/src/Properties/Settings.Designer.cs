using System.Configuration;

namespace Valrizo.ValrizoInstaller.Properties
{
    /// <summary>
    /// The installer's settings. The defaults below apply unless ValrizoInstaller.dll.config (from
    /// App.config) gives other values.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The Valrizo storage server that the catalogue, pictures, licence pages and packages come
        /// from.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost:5080")]
        public string ValrizoStorageBaseAddress => (string)this[nameof(ValrizoStorageBaseAddress)];
    }
}
