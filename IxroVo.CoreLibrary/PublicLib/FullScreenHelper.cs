/*
 * Caps a WPF window's maximum width and height at the primary display's work area, so maximizing a
 * borderless window leaves the taskbar visible. The size is read once per call and is not updated
 * if the work area changes later.
 */
using System.Windows;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 无边框窗口最大化时不遮挡任务栏
    /// </summary>
    public static class FullScreenHelper
    {
        /// <summary>
        /// 把窗口最大尺寸限制为工作区大小
        /// </summary>
        public static void RepairWpfWindowFullScreenBehavior(Window window)
        {
            window.MaxWidth = SystemParameters.WorkArea.Width;
            window.MaxHeight = SystemParameters.WorkArea.Height;
        }
    }
}
