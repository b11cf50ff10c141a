/*
 * Shows one teacher's card details. The constructor starts a background lookup by card number.
 * When the response has status 1, its data is parsed from JSON, and the photo, name and phone are
 * written to the controls on the UI thread. The close button ends the dialog with a false result.
 */
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.TeacherAttend;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.Windows;
using System.Threading.Tasks;

namespace Quabetor.Modules.TeacherAttend.Views
{
    /// <summary>
    /// TeacherCardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TeacherCardWindow : Window
    {
        public TeacherCardWindow(string cardNo)
        {
            InitializeComponent();
            this.btnClose.Click += BtnClose_Click;
            this.GetTeacherCardByCardNo(cardNo);
        }

        /// <summary>
        /// 通过卡号查询教师信息
        /// </summary>
        /// <param name="cardNo"></param>
        private void GetTeacherCardByCardNo(string cardNo)
        {
            // The request runs on a thread-pool task, so the constructor returns and the window
            // can show while the lookup is pending.
            Task.Factory.StartNew(() =>
            {
                GetTeacherCardByCardNoHandler handler = new GetTeacherCardByCardNoHandler(cardNo);

                var responseModel = handler.GetWithJWT();

                // A null response or any status other than 1 leaves the fields as the markup set
                // them, and no message is shown.
                if (responseModel != null && responseModel.ResponseStatus == 1)
                {
                    TeacherCardModel model = JsonHelper.ToObject<TeacherCardModel>(responseModel.Data.ToString());

                    // Controls belong to the UI thread, so the task hands the updates to the
                    // Dispatcher; Invoke blocks the task until they are applied.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.imgHead.EJImageUrl = model.HeadPhoto;
                        this.txtTeacherName.Text = model.TeacherName;
                        this.txtPhoneNumber.Text = model.Phone;
                    }));
                }
            });
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
