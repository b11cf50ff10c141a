/*
 * A Popup that, whenever keyboard focus is about to move to a text box inside it, activates the
 * native window hosting that text box through the Win32 SetActiveWindow call.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace IxroVo.ControlLibrary
{
    public class IxroVoPopup : Popup
    {
        [DllImport("user32.dll")]
        private static extern System.IntPtr SetActiveWindow(System.IntPtr hWnd);

        static IxroVoPopup()
        {
            // The final true registers the handler for events already marked handled as well.
            EventManager.RegisterClassHandler(typeof(IxroVoPopup), UIElement.PreviewGotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnPreviewGotKeyboardFocus), true);
        }

        private static void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus as TextBoxBase != null)
            {
                var source = PresentationSource.FromVisual(e.NewFocus as TextBoxBase) as HwndSource;
                // Elements not hosted in an HwndSource are skipped.
                if (source != null)
                {
                    SetActiveWindow(source.Handle);
                }
            }         
        }

    }
}
