/*
 * Names a version group; GroupNumber matches IVersionInfo.GroupNumber.
 */
namespace Valrizo.ValrizoInstaller
{
    public interface IVersionGroupInfo
    {
        public string GroupNumber { get; set; }
        public string DisplayName { get; set; }
    }
}
