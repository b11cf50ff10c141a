// Stand-in for gong-wpf-dragdrop (drag-and-drop library, old API), not served here: a small working replacement.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
[assembly: XmlnsPrefix("urn:gong-wpf-dragdrop", "dd")]

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Attached properties that make an element (usually an ItemsControl) a drag source and/or a drop target.
    /// A drag starts when the mouse moves, button held, from an item of a drag source; over a drop target the
    /// DropHandler's DragOver sets the effect and adorner, and its Drop does the move.
    /// </summary>
    public static class DragDrop
    {
        internal const string DataFormat = "GongSolutions.Wpf.DragDrop";

        private static DragInfo dragInfo;
        private static bool dragInProgress;
        private static DropTargetAdorner adorner;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
                element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            // The stub hooks the bubbling DragEnter, DragOver, DragLeave and Drop events, whereas
            // gong-wpf-dragdrop hooks their Preview (tunnelling) counterparts.
            element.DragEnter -= DropTarget_DragOver;
            element.DragOver -= DropTarget_DragOver;
            element.DragLeave -= DropTarget_DragLeave;
            element.Drop -= DropTarget_Drop;
            if ((bool)e.NewValue)
            {
                element.DragEnter += DropTarget_DragOver;
                element.DragOver += DropTarget_DragOver;
                element.DragLeave += DropTarget_DragLeave;
                element.Drop += DropTarget_Drop;
            }
        }

        #region 拖动源

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview events tunnel from the outer element inwards, so a nested drag source replaces the outer one's info.
            var info = new DragInfo((UIElement)sender, e.OriginalSource as DependencyObject, e.GetPosition((IInputElement)sender));
            dragInfo = info.Data != null ? info : null;
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragInfo == null || dragInProgress || e.LeftButton != MouseButtonState.Pressed || sender != dragInfo.VisualSource)
            {
                return;
            }
            Vector moved = e.GetPosition((IInputElement)sender) - dragInfo.DragStartPosition;
            if (Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                dragInProgress = true;
                try
                {
                    System.Windows.DragDrop.DoDragDrop(dragInfo.VisualSource, new DataObject(DataFormat, dragInfo.Data), DragDropEffects.Copy | DragDropEffects.Move);
                }
                finally
                {
                    dragInProgress = false;
                    dragInfo = null;
                    RemoveAdorner();
                }
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragInfo = null;
        }

        #endregion

        #region 放置目标

        private static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            // With no DropHandler set, this stub leaves the event unhandled and shows no effect or
            // adorner, while gong-wpf-dragdrop falls back to its default drop handler.
            IDropTarget handler = GetDropHandler((UIElement)sender);
            if (handler == null)
            {
                return;
            }
            var dropInfo = new DropInfo(sender, e, dragInfo);
            handler.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            if (dropInfo.Effects == DragDropEffects.None || dropInfo.DropTargetAdorner == null)
            {
                RemoveAdorner();
            }
            else if (adorner != null && adorner.AdornedElement == sender && adorner.GetType() == dropInfo.DropTargetAdorner)
            {
                adorner.DropInfo = dropInfo;
                adorner.InvalidateVisual();
            }
            else
            {
                RemoveAdorner();
                AdornerLayer layer = AdornerLayer.GetAdornerLayer((UIElement)sender);
                if (layer != null)
                {
                    adorner = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, sender, dropInfo);
                    layer.Add(adorner);
                }
            }
        }

        private static void DropTarget_DragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
        }

        private static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            // A drop on a target without a DropHandler does nothing in this stub;
            // gong-wpf-dragdrop would pass it to its default drop handler instead.
            IDropTarget handler = GetDropHandler((UIElement)sender);
            if (handler == null)
            {
                return;
            }
            handler.Drop(new DropInfo(sender, e, dragInfo));
            e.Handled = true;
        }

        private static void RemoveAdorner()
        {
            if (adorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(adorner.AdornedElement);
                if (layer != null)
                {
                    layer.Remove(adorner);
                }
                adorner = null;
            }
        }

        #endregion
    }
}
