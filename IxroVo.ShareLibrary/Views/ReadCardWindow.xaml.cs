/*
 * A modal dialog for entering a card number. The text box gets focus each time the window is
 * activated. OK and Close end the dialog with true or false, and CardNo reads the trimmed box
 * contents live.
 */
using IxroVo.CoreLibrary.CoreBase;
using System;
using System.Windows;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for ReadCardWindow.xaml
    /// </summary>
    public partial class ReadCardWindow : Window
    {
        #region Properties 
        /// <summary>
        /// There is no stored field. Each read returns the current trimmed text, so read it after
        /// ShowDialog returns true.
        /// </summary>
        public string CardNo
        {
            get
            {
                return this.txtCardNo.Text.Trim();
            }
        }
        #endregion
        #region Constructor

        public ReadCardWindow() : base()
        {
            InitializeComponent();
            this.btnClose.Click += new RoutedEventHandler(BtnClose_Click);
            // Activated fires on every activation, not just the first. Focus therefore returns to
            // the card box whenever the user switches back to this window.
            this.Activated += ReadCardWindow_Activated;
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK does not check the entry, so an empty CardNo can come back with a true result.
            DialogResult = true;
        }

        private void ReadCardWindow_Activated(object sender, EventArgs e)
        {
            this.txtCardNo.Focus();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

       
    }
}
