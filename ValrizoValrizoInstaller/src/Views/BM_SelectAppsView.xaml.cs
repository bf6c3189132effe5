/*
 * Selects a list item when keyboard focus enters it, and reads the selected app when the list is
 * double-clicked.
 */
using Valrizo.ValrizoInstaller.Assets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrizo.ValrizoInstaller.Views
{
    /// <summary>
    /// Interaction logic for BM_SelectAppsView.xaml
    /// </summary>
    public partial class BM_SelectAppsView : UserControl
    {
        public BM_SelectAppsView()
        {
            InitializeComponent();
        }
        private void OnContainerFocused(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
        }
        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = sender as ListBox;

            // Returns when the double-click came from something other than a ListBox.
            if (listBox == null)
            {
                return;
            }

            IValrizoApp app = listBox.SelectedItem as IValrizoApp;
        }
    }
}
