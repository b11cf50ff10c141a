/*
 * Shows the student behind a read card by fetching that card's record from the server as soon as
 * the window is built. The reply arrives in a callback and is passed to the window's Dispatcher
 * before any control is touched. Fields are filled only when the reply's ResponseStatus is 1 and
 * its Data parses as JSON into a StudentCardModel. Otherwise they stay blank. The progress bar is
 * hidden whatever the outcome. Closing the window sets DialogResult to false.
 */
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.Modules.StudentAttend.ViewModels;
using System.Linq;

namespace Quabetor.Modules.StudentAttend.Views
{
    public partial class ReadCardWindow
    {
        public ReadCardWindow(string cardNo)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            LoadStudentInfo(cardNo);
        }

        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void LoadStudentInfo(string cardNo)
        {
            // Controls are updated only inside the queued delegate, so that they are changed on
            // the thread that owns them.
            new GetStudentCardByCardNoHandler(cardNo).GetWithJWTAsync((result) =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // A null result or any status other than 1 skips straight to hiding the
                    // progress bar.
                    if (result != null && result.ResponseStatus == 1)
                    {
                        StudentCardModel studentCardModel = IxroVo.CoreLibrary.PublicLib.JsonHelper.ToObject<StudentCardModel>
                            (result.Data.ToString());
                        if (studentCardModel != null)
                        {
                            txtBirthday.Text = studentCardModel.Birthday;
                            txtClassName.Text = studentCardModel.ClassName;
                            txtSex.Text = studentCardModel.Sex;
                            txtStudentName.Text = studentCardModel.StudentName;
                            imgHeadPhoto.EJImageUrl = studentCardModel.Header;
                            if (studentCardModel.CardList != null && studentCardModel.CardList.Count > 0)
                            {
                                // Only the entry whose CardNo equals the number that was read
                                // supplies relation and phone. If none matches, those two fields
                                // stay empty while the name, class, sex and photo are still
                                // filled.
                                var cardInfo = studentCardModel.CardList.FirstOrDefault(p => p.CardNo == cardNo);
                                if (cardInfo != null)
                                {
                                    // The two strings are joined with no separator: name "A" with
                                    // relation "B" shows "AB".
                                    txtRelationName.Text = studentCardModel.StudentName + cardInfo.RelationName;
                                    txtPhoneNumber.Text = cardInfo.Phone;
                                }
                            }
                        }
                    }
                    // This runs on every path, failure included.
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }
    }
}
