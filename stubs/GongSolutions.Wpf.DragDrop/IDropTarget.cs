// Stand-in for gong-wpf-dragdrop (drag-and-drop library, old API), not served here: a small working replacement.
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The handler that DragDrop.DropHandler names: it decides the effect while dragging and does the drop.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(DropInfo dropInfo);

        void Drop(DropInfo dropInfo);
    }
}
