/*
 * Record for a named group of product versions, keyed by GroupNumber.
 */
namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class VersionGroupInfo : IVersionGroupInfo
    {
        public string GroupNumber { get; set; }
        public string DisplayName { get; set; }
    }
}
