/*
 * Series list control whose code-behind only loads its XAML.
 */
using System.Windows.Controls;

namespace Quabetor.Modules.CoursewareLib.Views.Series
{
    /// <summary>
    /// UCSeriesList.xaml 的交互逻辑
    /// </summary>
    public partial class UCSeriesList : UserControl
    {
        public UCSeriesList()
        {
            this.InitializeComponent();
        }
    }
}
