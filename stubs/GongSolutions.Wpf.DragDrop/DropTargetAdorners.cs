// Stand-in for gong-wpf-dragdrop (drag-and-drop library, old API), not served here: a small working replacement.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The adorner types a drop handler can set as DropInfo.DropTargetAdorner.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight
        {
            get { return typeof(DropTargetHighlightAdorner); }
        }

        public static Type Insert
        {
            get { return typeof(DropTargetInsertionAdorner); }
        }
    }

    /// <summary>
    /// Drawn over the drop target; its bounds are the target item's, or the whole target when no item is under the mouse.
    /// </summary>
    public abstract class DropTargetAdorner : Adorner
    {
        protected static readonly Pen Pen = new Pen(Brushes.Gray, 2);

        protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
        }

        public DropInfo DropInfo { get; set; }

        protected Rect TargetBounds()
        {
            UIElement item = DropInfo.VisualTargetItem;
            if (item == null || !AdornedElement.IsAncestorOf(item))
            {
                return new Rect(AdornedElement.RenderSize);
            }
            return item.TransformToAncestor(AdornedElement).TransformBounds(new Rect(item.RenderSize));
        }
    }

    public class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, Pen, TargetBounds());
        }
    }

    public class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement, dropInfo)
        {
        }

        /// <summary>
        /// A line on the edge of the target item where the dragged item would go.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect r = TargetBounds();
            if (DropInfo.Horizontal)
            {
                double x = DropInfo.AfterItem ? r.Right : r.Left;
                drawingContext.DrawLine(Pen, new Point(x, r.Top), new Point(x, r.Bottom));
            }
            else
            {
                double y = DropInfo.AfterItem ? r.Bottom : r.Top;
                drawingContext.DrawLine(Pen, new Point(r.Left, y), new Point(r.Right, y));
            }
        }
    }
}
