/*
 * Code-behind for a combo box resource dictionary; it marks item bring-into-view requests handled,
 * so they travel no further.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrizo.ValrizoInstaller.ResourceDictionaries
{
    public partial class ComboBoxDictionary : ResourceDictionary
    {
        private void ComboBoxItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
