/*
 * Base class that raises PropertyChanged with the calling member's name, so a derived view model's
 * setter can simply call OnPropertyChanged().
 */
namespace Valrizo.ValrizoInstaller.MVVM
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
