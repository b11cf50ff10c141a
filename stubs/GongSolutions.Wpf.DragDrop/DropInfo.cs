// Stand-in for gong-wpf-dragdrop (drag-and-drop library, old API), not served here: a small working replacement.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Where a drag is over: the drop target control, the item container under the mouse, and the index an
    /// insert there would take (after the item when the mouse is on its lower or right half).
    /// </summary>
    public class DropInfo
    {
        public DropInfo(object sender, DragEventArgs e, DragInfo dragInfo)
        {
            // DragInfo only for a drag started from a drag source here; a drag from elsewhere (files) has none.
            DragInfo = e.Data.GetDataPresent(DragDrop.DataFormat) ? dragInfo : null;
            VisualTarget = sender as UIElement;
            Data = DragInfo != null ? DragInfo.Data : e.Data;
            var itemsControl = sender as ItemsControl;
            if (itemsControl != null)
            {
                TargetCollection = itemsControl.ItemsSource ?? itemsControl.Items;
                InsertIndex = itemsControl.Items.Count;
                AfterItem = true;
                VisualTargetItem = ItemsControl.ContainerFromElement(itemsControl, e.OriginalSource as DependencyObject) as UIElement;
                if (VisualTargetItem != null)
                {
                    TargetItem = itemsControl.ItemContainerGenerator.ItemFromContainer(VisualTargetItem);
                    InsertIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(VisualTargetItem);
                    Point p = e.GetPosition(VisualTargetItem);
                    Size size = VisualTargetItem.RenderSize;
                    Horizontal = IsHorizontal(VisualTreeHelper.GetParent(VisualTargetItem));
                    AfterItem = Horizontal ? p.X > size.Width / 2 : p.Y > size.Height / 2;
                    if (AfterItem)
                    {
                        InsertIndex++;
                    }
                }
            }
        }

        public object Data { get; private set; }

        public DragInfo DragInfo { get; private set; }

        public IEnumerable TargetCollection { get; private set; }

        public object TargetItem { get; private set; }

        public UIElement VisualTarget { get; private set; }

        public UIElement VisualTargetItem { get; private set; }

        public int InsertIndex { get; private set; }

        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// One of the DropTargetAdorners types, drawn over the target while the drop is allowed.
        /// </summary>
        public Type DropTargetAdorner { get; set; }

        /// <summary>
        /// Whether the insert goes after the item under the mouse, and whether its panel lays items out in a row;
        /// the insertion adorner draws its line from these.
        /// </summary>
        internal bool AfterItem { get; private set; }

        internal bool Horizontal { get; private set; }

        private static bool IsHorizontal(DependencyObject panel)
        {
            if (panel is StackPanel)
            {
                return ((StackPanel)panel).Orientation == Orientation.Horizontal;
            }
            if (panel is VirtualizingStackPanel)
            {
                return ((VirtualizingStackPanel)panel).Orientation == Orientation.Horizontal;
            }
            if (panel is WrapPanel)
            {
                return ((WrapPanel)panel).Orientation == Orientation.Horizontal;
            }
            return false;
        }
    }
}
