/*
 * Dialog that collects a relation's name and an optional mobile number. OK validates the two text
 * boxes, and only when both pass does it copy them into RelationName and PhoneNumber and set
 * DialogResult to true. Close sets it to false, so callers read the two properties only after a
 * true result.
 */
using System.Windows;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// AddRelationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddRelationWindow : Window
    {

        #region Properties
        /// <summary>
        /// 关系人姓名
        /// </summary>
        public string RelationName { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber { get; set; }

        #endregion

        #region Functions
        #region Constructed Function
        public AddRelationWindow()
        {
            InitializeComponent();

            // Handlers are attached after InitializeComponent, because btnClose and btnOK exist
            // only once the XAML has loaded.
            InitEvents();
        }
        #endregion

        #region Event Functions


        #endregion

        #region Common Functions
        /// <summary>
        /// 绑定事件触发
        /// </summary>
        private void InitEvents()
        {
            this.btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
        }
        #endregion

        #region Button Click Event

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtRelationName.Text))
            {
                IxroVoMessageBox.Show(this, "请输入称呼");
                return;
            }

            // An empty phone is accepted, and only a non-blank entry must pass the mobile-number
            // check. A blank field therefore ends up as an empty string after the Trim below.
            if (!string.IsNullOrWhiteSpace(txtPhone.Text) && !ValidateHelper.IsMobilePhoneNumber(txtPhone.Text))
            {
                IxroVoMessageBox.Show(this, "手机号码格式错误");
                return;
            }


            // The name is stored as typed, including any surrounding spaces, while the phone
            // number is trimmed.
            RelationName = txtRelationName.Text;
            PhoneNumber = txtPhone.Text.Trim();

            DialogResult = true;
        }
        #endregion

        #region Selection Changed

        #endregion

        #region private Functions
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion
        #endregion
    }
}
