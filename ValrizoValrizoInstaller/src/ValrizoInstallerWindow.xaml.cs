using System.ComponentModel;
using System.Windows;

namespace Valrizo.ValrizoInstaller
{
    /// <summary>
    /// Interaction logic for ValrizoInstallerWindow.xaml
    /// </summary>
    public partial class ValrizoInstallerWindow : Window
    {
        private readonly IMainViewModel mainViewModel = new ValrizoInstallerWindowViewModel();

        public ValrizoInstallerWindow()
        {
            InitializeComponent();
            DataContext = mainViewModel;
        }

        /// <summary>
        /// The window stays open while packages are downloaded and installed.
        /// </summary>
        private void Window_OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = mainViewModel.PreventFromClosing;
        }
    }
}
