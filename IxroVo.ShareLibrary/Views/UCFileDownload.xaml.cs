using IxroVo.CoreLibrary.PublicLib;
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
        /// The constructor only loads the XAML.
        /// </summary>
        public UCFileDownload()
        {
            InitializeComponent();
        }
    }
}
