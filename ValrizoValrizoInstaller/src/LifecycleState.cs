/*
 * Lifecycle of products and versions; Unknown is zero, the default.
 */
namespace Valrizo.ValrizoInstaller
{
    public enum LifecycleState
    {
        Unknown,
        Obsolete,
        Active,
        Future
    }
}
