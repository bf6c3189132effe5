using System.Windows.Controls;

namespace Valrizo.ValrizoInstaller.Assets
{
    /// <summary>
    /// Interaction logic for AM_ValrizoAppInfoCard.xaml
    /// </summary>
    public partial class AM_ValrizoAppInfoCard : UserControl
    {
        public AM_ValrizoAppInfoCard()
        {
            InitializeComponent();
        }
    }
}
