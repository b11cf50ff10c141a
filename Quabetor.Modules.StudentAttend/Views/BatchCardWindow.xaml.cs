/*
 * Shows, one at a time, each card of the given students whose status is not 正常, and binds a card
 * number to the card on screen. LoadStudentList builds studentList in the background, and
 * ShowStudentInfo shows the entry at currentIndex. The previous and next buttons and the arrow
 * keys move currentIndex. BtnOK_Click reads the number from the reader, or from txtReadCardNo in
 * identity-card mode. It then runs a chain of background tasks that checks the number on the
 * server, can unbind it, and binds it. The final step updates the local model on the UI thread.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentAttend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Quabetor.Modules.StudentAttend.Views
{
    /// <summary>
    /// Interaction logic for BatchCardWindow.xaml
    /// </summary>
    public partial class BatchCardWindow : Window
    {
        /// <summary>
        /// Holds one entry per unbound card, each with exactly one card in CardList; stays null
        /// until the load task in LoadStudentList assigns it.
        /// </summary>
        private List<StudentCardModel> studentList;
        /// <summary>
        /// Position in studentList; ShowStudentInfo clamps it into range after each change.
        /// </summary>
        private int currentIndex;

        public BatchCardWindow(List<StudentCardModel> list)
        {
            InitializeComponent();
            this.btnClose.Click += new RoutedEventHandler(BtnClose_Click);
            this.btnPre.Click += new RoutedEventHandler(BtnPre_Click);
            this.btnNext.Click += new RoutedEventHandler(BtnNext_Click);
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            this.KeyDown += new KeyEventHandler(BatchCardWindow_KeyDown);
            this.Activated += new EventHandler(BatchCardWindow_Activated);
            // In identity-card mode, the manual number box is swapped for txtReadCardNo, which is
            // the box BtnOK_Click reads in that mode.
            if (ConfigBase.UseIdentityCard)
            {
                this.txtCardNo.Visibility = System.Windows.Visibility.Collapsed;
                this.txtReadCardNo.Visibility = System.Windows.Visibility.Visible;
            }
            LoadStudentList(list);
        }

        private void BatchCardWindow_Activated(object sender, EventArgs e)
        {
            // Moves focus back to txtReadCardNo whenever the window is activated, so input goes to
            // the box BtnOK_Click reads.
            if (ConfigBase.UseIdentityCard)
            {
                this.txtReadCardNo.Focus();
            }
        }

        private void BatchCardWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys act only when the matching button is enabled, so they follow the same
            // bounds and are blocked while a bind has the buttons disabled.
            if (e.Key == Key.Left)
            {
                if (this.btnPre.IsEnabled)
                {
                    this.BtnPre_Click(null, null);
                }
            }
            else if (e.Key == Key.Right)
            {
                if (this.btnNext.IsEnabled)
                {
                    this.BtnNext_Click(null, null);
                }
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Navigation is locked during the bind because the continuations read
            // studentList[currentIndex] later and expect it to still be the same entry.
            this.btnOK.IsEnabled = false;
            this.btnPre.IsEnabled = false;
            this.btnNext.IsEnabled = false;
            this.ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;

            bool isEncrypted = false;
            bool isIDCard = false;
            string cardNo = string.Empty;
            if (ConfigBase.UseIdentityCard)
            {
                cardNo = this.txtReadCardNo.Text.Trim();
                isIDCard = true;
            }
            else
            {
                // FindCardNo fills isEncrypted and isIDCard, and the later lambdas capture them to
                // decide whether EncryptCard runs.
                cardNo = CardHelper.FindCardNo(ref isEncrypted, out isIDCard);
            }
            if (!string.IsNullOrWhiteSpace(cardNo))
            {
                // Each ContinueWith runs even if the step before it faulted; reading t.Result on a
                // faulted task rethrows, so a fault travels down to the last step as t.Exception.
                Task.Factory.StartNew<int>(() =>
                {
                    return IsExsitCardNo(cardNo);
                }).ContinueWith<bool>((t) =>
                {
                    // A result of 2 (marked by the comment below) asks the user and tries to
                    // unbind; 0 proceeds; any other value, including the -1 that IsExsitCardNo
                    // returns on a failed request, ends the chain with false.
                    if (t.Result == 2)
                    {
                        //卡号已存在
                        bool isNext = false;
                        // Dispatcher.Invoke is synchronous, so isNext is set before the background
                        // thread reads it.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            isNext = IxroVoMessageBox.Show(this, Application.Current.Resources["CardNoExsited"].ToString() + "？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK;
                        }));
                        if (isNext)
                        {
                            if (this.UnBindCard(cardNo))
                            {
                                return true;
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    IxroVoMessageBox.Show(this, Application.Current.Resources["UnBindCardError"].ToString());
                                }));
                            }
                        }
                        // Reached when the user cancels or the unbind fails; the later steps then
                        // re-enable OK without another message.
                        return false;
                    }
                    else if (t.Result == 0)
                    {
                        //卡号不存在
                        return true;
                    }
                    return false;
                }).ContinueWith<CardInfoModel>((t) =>
                {
                    if (t.Result)
                    {
                        CardInfoModel cardInfo = this.studentList[currentIndex].CardList.First();
                        // EncryptCard runs only for a physical card that FindCardNo did not report
                        // as already encrypted, and before the server bind.
                        if (!isEncrypted && !isIDCard)
                        {
                            CardHelper.EncryptCard();
                        }
                        // BindCard returns null on failure; this step shows its own message, so
                        // the last step only reports exceptions.
                        CardInfoModel presult = BindCard(cardInfo, cardNo);
                        if (presult == null)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                IxroVoMessageBox.Show(this, "绑定卡失败");
                            }));
                        }
                        else
                        {
                            return presult;
                        }
                    }
                    return null;
                }).ContinueWith((t) =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                            {
                                // The t.Exception check must come first because t.Result throws on
                                // a faulted task. Only CardId is taken from the server reply; the
                                // status and number are set locally.
                                if (t.Exception == null && t.Result != null)
                                {
                                    CardInfoModel cardInfo = this.studentList[currentIndex].CardList.First();
                                    cardInfo.CurrentStatus = E_Card_Status.正常;
                                    cardInfo.CardNo = cardNo;
                                    cardInfo.CardId = t.Result.CardId;
                                    // Moving next re-runs ShowStudentInfo. On the last entry it
                                    // clamps back to the same entry, which now shows 正常, so OK
                                    // stays disabled.
                                    this.BtnNext_Click(null, null);
                                }
                                else
                                {
                                    if (t.Exception != null)
                                    {
                                        IxroVoMessageBox.Show(this, "绑定卡失败");
                                    }
                                    // OK is re-enabled only on failure, so the user can retry the
                                    // same entry.
                                    this.btnOK.IsEnabled = true;
                                }
                                // These run after BtnNext_Click has set the navigation buttons, so
                                // both end up enabled whatever ShowStudentInfo decided.
                                this.btnPre.IsEnabled = true;
                                this.btnNext.IsEnabled = true;
                                this.ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            }));
                       
                    });
            }
            else
            {
                // An empty or blank card number never reaches the server; the controls are
                // unlocked here, on the UI thread, right away.
                IxroVoMessageBox.Show(this, Application.Current.Resources["ReadCardDataError"].ToString(), string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                this.btnOK.IsEnabled = true;
                this.btnPre.IsEnabled = true;
                this.btnNext.IsEnabled = true;
                this.ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            ++this.currentIndex;
            this.ShowStudentInfo();
        }

        private void BtnPre_Click(object sender, RoutedEventArgs e)
        {
            --this.currentIndex;
            this.ShowStudentInfo();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Expands each student into one entry per card whose status is not 正常. For example, a
        /// student with three cards, two of them unbound, gives two entries that share the student
        /// fields, each holding one card. Students with a null or empty card list, or with every
        /// card at 正常, give no entries.
        /// </summary>
        private void LoadStudentList(List<StudentCardModel> list)
        {
            Task.Factory.StartNew(() =>
            {
                this.studentList = new List<StudentCardModel>();
                foreach (StudentCardModel studentItem in list)
                {
                    List<CardInfoModel> cardlist = null;
                    if (studentItem.CardList != null && studentItem.CardList.Count > 0)
                    {
                        cardlist = studentItem.CardList.Where(p => p.CurrentStatus != E_Card_Status.正常).ToList();
                    }
                    if (cardlist != null && cardlist.Count > 0)
                    {
                        foreach (CardInfoModel cardItem in cardlist)
                        {
                            StudentCardModel scModel = new StudentCardModel()
                            {
                                Birthday = studentItem.Birthday, 
                                CardTotalNum = studentItem.CardTotalNum, 
                                ClassName = studentItem.ClassName, 
                                GrowingNo = studentItem.GrowingNo, 
                                Header = studentItem.Header, 
                                RelationNum = studentItem.RelationNum, 
                                SchoolName = studentItem.SchoolName, 
                                Sex = studentItem.Sex, 
                                StudentId = studentItem.StudentId, 
                                StudentName = studentItem.StudentName
                            };
                            scModel.CardList = new List<CardInfoModel>() { cardItem };
                            this.studentList.Add(scModel);
                        }
                    }
                }
            }).ContinueWith((t) =>
            {
                    // Back on the UI thread, the first entry is shown only if something loaded.
                    // Next is enabled only for two or more entries. The progress bar is hidden
                    // either way.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (studentList != null && studentList.Count > 0)
                        {
                            if (this.studentList.Count > 1)
                            {
                                this.btnNext.IsEnabled = true;
                            }
                            this.ShowStudentInfo();
                        }
                        this.ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    }));
            });
        }

        /// <summary>
        /// Clamps currentIndex to 0..Count-1 and enables Pre/Next from the result. For example,
        /// with three entries, pressing Next at index 2 gives 3, which is clamped back to 2 with
        /// Next disabled. With one entry, both buttons are disabled.
        /// </summary>
        private void ShowStudentInfo()
        {
            if (this.currentIndex <= 0)
            {
                this.currentIndex = 0;
                this.btnPre.IsEnabled = false;
            }
            else
            {
                this.btnPre.IsEnabled = true;
            }

            if (currentIndex >= this.studentList.Count - 1)
            {
                this.currentIndex = this.studentList.Count - 1;
                this.btnNext.IsEnabled = false;
            }
            else
            {
                this.btnNext.IsEnabled = true;
            }
            StudentCardModel student = this.studentList[currentIndex];
            this.imgHeadPhoto.EJImageUrl = student.Header;
            this.txtStudentName.Text = student.StudentName;
            this.txtBirthday.Text = student.Birthday;
            this.txtClassName.Text = student.ClassName;
            this.txtSex.Text = student.Sex;
            CardInfoModel card = student.CardList.First();
            this.txtRelationName.Text = card.RelationName;
            this.txtPhoneNumber.Text = card.Phone;
            // An entry already at 正常 (bound in this session) shows its number and locks OK;
            // otherwise the number boxes are cleared for a new read.
            if (card.CurrentStatus == E_Card_Status.正常)
            {
                this.txtCardNo.Text = card.CardNo;
                this.txtReadCardNo.Text = card.CardNo;
                this.btnOK.Content = "已绑定";
                this.btnOK.IsEnabled = false;
            }
            else
            {
                this.txtCardNo.Text = string.Empty;
                this.txtReadCardNo.Text = string.Empty;
                this.btnOK.Content = "绑定";
                this.btnOK.IsEnabled = true;
            }
        }

        /// <summary>
        /// 卡号是否存在
        /// </summary>
        private int IsExsitCardNo(string cardNo)
        {
            GetCardStatusHandler handler = new GetCardStatusHandler(cardNo,ConfigBase.SchoolId);
            HttpResponseModel response = handler.GetWithJWT();
            // Returns the server's Data as an int when ResponseStatus is 1, and -1 when there is
            // no response or another status; BtnOK_Click treats -1 like any other unexpected code.
            if (response != null && response.ResponseStatus == 1)
            {
                return Convert.ToInt32(response.Data);
            }
            return -1;
        }

        private CardInfoModel BindCard(CardInfoModel iCardInfo, string iCardNo)
        {
            // The server links the number to the card's RelationId. The reply's Data is parsed as
            // JSON into a CardInfoModel, or null is returned on failure.
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("relationId", iCardInfo.RelationId);
            data.Add("cardNo", iCardNo);
            BindCardHandler handler = new BindCardHandler();
            HttpResponseModel response = handler.PostWithJWT(data);
            if (response != null && response.ResponseStatus == 1)
            {
                return JsonHelper.ToObject<CardInfoModel>(response.Data.ToString());
            }
            return null;
        }
        private bool UnBindCard(string cardNo)
        {
            UnBindCardByCardNoHandler handler = new UnBindCardByCardNoHandler();
            HttpResponseModel response = handler.PostWithJWT(cardNo);
            // Succeeds only when the response exists, its status is 1, and Data converts to true.
            return response != null && response.ResponseStatus == 1 && Convert.ToBoolean(response.Data);
        }
    }
}
