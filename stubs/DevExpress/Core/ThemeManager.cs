// Stand-in for DevExpress.Xpf.Core's theme manager, not served here: a plain stand-in that records the theme set on an
// element; the stand-in controls draw plainly whatever the theme.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(ThemeManager));

        public static void SetTheme(DependencyObject d, Theme theme)
        {
            d.SetValue(ThemeProperty, theme);
        }
    }

    public class Theme
    {
        public static readonly Theme MetropolisLight = new Theme();
    }
}
