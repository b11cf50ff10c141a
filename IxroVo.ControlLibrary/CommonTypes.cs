/*
 * Shared enums for book page side, display mode, button style, corner origin, page location and
 * page status, plus Read<T>, a delegate that takes no arguments and returns a T.
 */
namespace IxroVo.ControlLibrary
{
     public enum BookCurrentPage
     {
         LeftSheet,
         RightSheet
     }

     public enum BookDisplayMode
     {
         Normal,
         ZoomOnPage
     }

     public enum ButtonStyle
     {
         NormalButtonStyle,
         NotNormalButtonStyle
     }

     public enum CornerOrigin
     {
         TopLeft,
         TopRight,
         BottomLeft,
         BottomRight
     }

     public enum PageLocations
     {
         Left,
         Right,
         None
     }

     public enum PageStatus
     {
         None,
         Dragging,
         DraggingWithoutCapture,
         DropAnimation,
         TurnAnimation
     }

     /// <summary>
     /// Each call to a Read&lt;T&gt; instance produces a value of T; the delegate itself holds no
     /// state.
     /// </summary>
     public delegate T Read<T>();
}
