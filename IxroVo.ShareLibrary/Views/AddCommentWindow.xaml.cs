/*
 * A modal dialog that collects one trimmed line of comment text. OK copies the text box into
 * InputContent and closes with a true result, and Close closes with a false result. The caller
 * should read InputContent only after ShowDialog returns true.
 */
using System.Windows;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for AddCommentWindow.xaml
    /// </summary>
    public partial class AddCommentWindow : System.Windows.Window
    {
         #region Properties 

        /// <summary>
        /// This field backs InputContent. It stays null until OK is clicked.
        /// </summary>
        private string content;

        /// <summary>
        /// 传入的内容
        /// </summary>
        public string InputContent
        {
            set { content = value; }
            get { return content; }
        }
       
        #endregion

        #region Constructor

        public AddCommentWindow()
            : base()
        {
            this.InitializeComponent();

            // The buttons are wired in code rather than in XAML, so these two handlers are the
            // dialog's only exits apart from the window chrome.
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            this.btnClose.Click += new RoutedEventHandler(BtnClose_Click);
        }      

        #endregion

        #region Private Methods 
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The trim runs before DialogResult closes the window, so the caller sees the text
            // without leading or trailing spaces.
            InputContent = txtContent.Text.Trim();
            DialogResult = true;
        } 
        #endregion
    }
}
