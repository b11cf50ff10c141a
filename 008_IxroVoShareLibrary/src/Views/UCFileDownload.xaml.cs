using IxroVo.CoreLibrary.BaseModel;
using IxroVo.CoreLibrary.BaseModel.BaseViewModel;
using IxroVo.CoreLibrary.Common;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.CoreLibrary.View;
using IxroVo.ShareLibrary.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for UCFileDownload.xaml
    /// </summary>
    public partial class UCFileDownload : UserControl
    {
        /// <summary>
        /// The view has an empty layout; the constructor only loads the XAML.
        /// </summary>
        public UCFileDownload()
        {
            InitializeComponent();
        }
    }
}
