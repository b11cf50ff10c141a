/*
 * Static entry points for two kinds of message window. The two-argument Show opens a non-modal
 * notification that dismisses itself and returns at once. The other Show sets the text, title,
 * visible buttons and image path on an IxroVoMessageBoxWindow, blocks in ShowDialog, and returns
 * the Result the window holds once it closes. A null owner leaves either window unowned.
 */
using System.Windows;

namespace IxroVo.ControlLibrary
{
    public class IxroVoMessageBox
    {
        /// <summary>
        /// Returns nothing; the notification window runs its own animations and timer and closes
        /// itself.
        /// </summary>
        public static void Show(Window owner, string cmessageBoxText)
        {
            IxroVoNotifyMessageWindow win = new IxroVoNotifyMessageWindow();
            if (owner != null)
            {
                win.Owner = owner;
            }
            win.MessageBoxText = cmessageBoxText;
            // Show rather than ShowDialog, so the caller continues while the notification is on
            // screen.
            win.Show();
        }

        public static IxroVoMessageBoxResult Show(Window owner ,string cmessageBoxText, string caption, IxroVoMessageBoxButton IxroVoMessageBoxButton, IxroVoMessageBoxImage IxroVoMessageBoxImage = IxroVoMessageBoxImage.None)
        {
            IxroVoMessageBoxWindow win = null;
            win = new IxroVoMessageBoxWindow();
         
                if (owner != null)
                {
                    win.Owner = owner;
                }
            win.MessageBoxText = cmessageBoxText;
            win.MessageBoxTitle = caption;
            // Every dialog gets an image height of 80, whatever image is chosen below.
            win.ImageHeight = 80;
            // Only the buttons named in a case are made visible here, and the others keep whatever
            // visibility the window starts with. For example, OKCancel sets OK and Cancel but
            // leaves Yes and No untouched.
            switch (IxroVoMessageBoxButton)
            {
                case IxroVoMessageBoxButton.OK:
                    win.OKButtonVisibility = Visibility.Visible;
                    break;

                case IxroVoMessageBoxButton.OKCancel:
                    win.OKButtonVisibility = Visibility.Visible;
                    win.CancelButtonVisibility = Visibility.Visible;
                    break;

                case IxroVoMessageBoxButton.YesNO:
                    win.YesButtonVisibility = Visibility.Visible;
                    win.NoButtonVisibility = Visibility.Visible;
                    break;

                case IxroVoMessageBoxButton.YesNoCancel:
                    win.YesButtonVisibility = Visibility.Visible;
                    win.NoButtonVisibility = Visibility.Visible;
                    win.CancelButtonVisibility = Visibility.Visible;
                    break;

                // A value cast from outside the four members falls back to the single OK button
                // layout.
                default:
                    win.OKButtonVisibility = Visibility.Visible;
                    break;
            }

            // There is no default case, so a value outside the five members leaves ImagePath
            // unset. None and Warning map to the same path.
            switch (IxroVoMessageBoxImage)
            { 
                case IxroVoMessageBoxImage.None:
                    win.ImagePath = "/IxroVo.ThemeLibrary;component/Images/2-37.png";
                    break;
                case IxroVoMessageBoxImage.Error:
                    win.ImagePath = "/IxroVo.ThemeLibrary;component/Images/2-38.png";
                    break;
                 case IxroVoMessageBoxImage.Question:
                    win.ImagePath = "/IxroVo.ThemeLibrary;component/Images/2-36.png";
                    break;
                 case IxroVoMessageBoxImage.Warning:
                    win.ImagePath = "/IxroVo.ThemeLibrary;component/Images/2-37.png";
                    break;
                 case IxroVoMessageBoxImage.Information:
                    win.ImagePath = "/IxroVo.ThemeLibrary;component/Images/2-39.png";
                    break;
               
            }
           
            // Blocks until the dialog closes, so Result is read only after the window has set it.
            win.ShowDialog();

            return win.Result;
        }
    }
}
