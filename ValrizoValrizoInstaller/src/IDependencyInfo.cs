/*
 * Describes a product dependency by its version identifier and allowed version range.
 */
namespace Valrizo.ValrizoInstaller
{
    public interface IDependencyInfo
    {
        string VersionId { get; set; }
        string ProductName { get; set; }
        string VersionMax { get; set; }
        string VersionMin { get; set; }
    }
}
