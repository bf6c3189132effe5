/*
 * Contract for a source that lists detected Autodesk applications.
 */
using System.Collections.Generic;

namespace Valrizo.ValrizoInstaller
{
    public interface IAutodeskAppLoader
    {
        IEnumerable<IAutodeskApp> LoadApps();
    }
}
