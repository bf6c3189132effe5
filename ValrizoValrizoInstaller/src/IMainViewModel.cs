/*
 * View-model contract that raises property changes, loads storage data asynchronously and handles
 * closing.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller
{
    internal interface IMainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Settable flag meant to block closing.
        /// </summary>
        public bool PreventFromClosing { get; set; }

        public Task LoadDataFromValrizoStorage();

        public void Close(string s);
    }
}
