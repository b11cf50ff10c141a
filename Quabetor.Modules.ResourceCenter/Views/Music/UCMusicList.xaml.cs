/*
 * User control for the music list; its code-behind only loads the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;

namespace Quabetor.Modules.ResourceCenter.Views.Music
{
    /// <summary>
    /// UCMusicList.xaml 的交互逻辑
    /// </summary>
    public partial class UCMusicList : UserControl
    {
        public UCMusicList()
        {
            InitializeComponent();
        }
    }
}
