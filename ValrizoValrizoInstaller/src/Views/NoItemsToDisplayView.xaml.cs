using System.Windows.Controls;

namespace Valrizo.ValrizoInstaller.Views
{
    /// <summary>
    /// Interaction logic for NoItemsToDisplayView.xaml
    /// </summary>
    public partial class NoItemsToDisplayView : UserControl
    {
        public NoItemsToDisplayView()
        {
            InitializeComponent();
        }
    }
}
