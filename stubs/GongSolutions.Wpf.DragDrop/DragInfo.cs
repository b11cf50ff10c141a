// Stand-in for gong-wpf-dragdrop (drag-and-drop library, old API), not served here: a small working replacement.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What a drag started from: the source control, the item container under the mouse, its item and collection.
    /// </summary>
    public class DragInfo
    {
        public DragInfo(UIElement visualSource, DependencyObject originalSource, Point dragStartPosition)
        {
            VisualSource = visualSource;
            DragStartPosition = dragStartPosition;
            var itemsControl = visualSource as ItemsControl;
            if (itemsControl != null)
            {
                SourceCollection = itemsControl.ItemsSource ?? itemsControl.Items;
                VisualSourceItem = ItemsControl.ContainerFromElement(itemsControl, originalSource) as UIElement;
                if (VisualSourceItem != null)
                {
                    Data = itemsControl.ItemContainerGenerator.ItemFromContainer(VisualSourceItem);
                }
            }
            else
            {
                var element = visualSource as FrameworkElement;
                Data = element != null ? element.DataContext : null;
            }
        }

        public object Data { get; private set; }

        public Point DragStartPosition { get; private set; }

        public IEnumerable SourceCollection { get; private set; }

        public UIElement VisualSource { get; private set; }

        public UIElement VisualSourceItem { get; private set; }
    }
}
