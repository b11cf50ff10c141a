/*
 * User control for the music type list; its code-behind only initializes the components declared
 * in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.ResourceCenter.Views.Music
{
    /// <summary>
    /// UCMusicTypeList.xaml 的交互逻辑
    /// </summary>
    public partial class UCMusicTypeList : UserControl
    {
        public UCMusicTypeList()
        {
            InitializeComponent();
        }
    }
}
