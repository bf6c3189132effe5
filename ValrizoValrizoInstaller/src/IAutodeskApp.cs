/*
 * Bindable view of one detected Autodesk application, with its name, version, icon, a short code
 * such as RVT, and an install-request flag.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller
{
    public interface IAutodeskApp : INotifyPropertyChanged
    {
        bool InstallRequested { get; set; }
        string DisplayName { get; }
        string Version { get; }
        string Description { get; set; }
        ImageSource AppImage { get; }
        string Code { get; }
    }
}
