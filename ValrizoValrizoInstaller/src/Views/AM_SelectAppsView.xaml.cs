/*
 * Keeps list selection in step with keyboard focus and, on each selection change, scrolls the app
 * info card's scroll viewer back to the top, finding both through a visual-tree search.
 */
using Valrizo.ValrizoInstaller.Assets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Valrizo.ValrizoInstaller.Views
{
    /// <summary>
    /// Interaction logic for AM_SelectAppsView.xaml
    /// </summary>
    public partial class AM_SelectAppsView : UserControl
    {
        public AM_SelectAppsView()
        {
            InitializeComponent();
        }
        private void OnContainerFocused(object sender, KeyboardFocusChangedEventArgs e)
        {
            var container = sender as ListBoxItem;

            if (container == null)
            {
                return;
            }

            // Returns early when the item is already selected, so no assignment is made.
            if (container.IsSelected)
            {
                return;
            }

            container.IsSelected = true;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Takes the first card found in this view's tree; if there is none, or it holds no
            // ScrollViewer, the lookups yield null and the null-conditional call does nothing.
            var selectedSingleApp = GetChildOfType<AM_ValrizoAppInfoCard>(this);
            var singleAppScrollViewer = GetChildOfType<ScrollViewer>(selectedSingleApp);

            singleAppScrollViewer?.ScrollToTop();
        }

        private T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null) return null;

            // Depth-first, with each child tested before its descendants in index order, so the
            // first match in that order wins.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }

            return null;
        }
    }
}
