/*
 * Installation progress states; Unknown is zero, the default value.
 */
namespace Valrizo.ValrizoInstaller
{
    public enum InstallationProgress
    {
        Unknown,
        Pending,
        Downloading,
        Downloaded,
        InProgress,
        Successful,
        Failed
    }
}
