/*
 * String constants naming the destinations that INavigator.Navigate accepts as plain strings.
 */
namespace Valrizo.ValrizoInstaller
{
    public static class NavigateTo
    {
        public const string Welcome         = "Welcome";
        public const string SelectAppsBasic = "SelectAppsBasic";
        /// <summary>
        /// The value is upper-case "EULA" even though the member name is not, so compare values,
        /// not member names.
        /// </summary>
        public const string Eula            = "EULA";
        public const string SelectAppsAdvanced = "SelectAppsAdvanced";
        public const string Summary          = "Summary";
        public const string Install          = "Install";
    }
}
