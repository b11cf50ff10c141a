/*
 * Blank page control with no code beyond building itself from its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Workbook
{
    /// <summary>
    /// 空白页：页数为奇数时补在最后
    /// </summary>
    public partial class UCEmptyPage : UserControl
    {
        public UCEmptyPage()
        {
            InitializeComponent();
        }
    }
}
