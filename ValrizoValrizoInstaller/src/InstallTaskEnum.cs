namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// Flags: UnInstall | Install combine to 3; KeepUnchanged sets no bit.
    /// </summary>
    [System.Flags]
    public enum InstallTaskEnum
    {
        KeepUnchanged = 0,
        UnInstall = 1,
        Install = 2,
    }
}
