/*
 * Makes a list item selected when keyboard focus enters it, so keyboard navigation and selection
 * stay together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrizo.ValrizoInstaller.Views
{
    /// <summary>
    /// Interaction logic for EulaView.xaml
    /// </summary>
    public partial class EulaView : UserControl
    {
        public EulaView()
        {
            InitializeComponent();
        }
        private void OnContainerFocused(object sender, KeyboardFocusChangedEventArgs e)
        {
            var container = sender as ListBoxItem;

            // Ignores senders that are not ListBoxItems; items already selected need no
            // assignment.
            if (container == null)
            {
                return;
            }

            if (container.IsSelected)
            {
                return;
            }

            container.IsSelected = true;
        }
    }
}
