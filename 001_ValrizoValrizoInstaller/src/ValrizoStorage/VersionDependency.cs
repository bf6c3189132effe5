/*
 * Pairs an app with one of its versions. Both properties can be set freely.
 */
namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    internal class VersionDependency
    {
        public IValrizoApp ValrizoApp { get; set; }

        public IValrizoAppVersion ValrizoAppVersion { get; set; }
    }
}
