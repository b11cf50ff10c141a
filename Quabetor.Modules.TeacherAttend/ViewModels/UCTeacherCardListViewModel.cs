/*
 * Provides the view model behind a teacher card list: it fetches teachers and their card state
 * from the server and lets the user bind, unbind, reset and look up cards. The view's Loaded
 * command must run first, because it captures the control and its progress bar, and every later
 * step uses them to find the owner window, show messages and call the dispatcher. Card numbers
 * come from a read-card dialog or from CardHelper, depending on ConfigBase.UseIdentityCard. The
 * blocking HTTP helpers at the bottom run inside task chains, and any UI work in those chains goes
 * through the control's dispatcher. After a bind or unbind succeeds, the list is reloaded.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels
{
    /// <summary>
    /// Holds the teacher list, the search text and the count of cards in status 正常. The view is not
    /// passed in through the constructor; it is taken from the Loaded command's parameter.
    /// </summary>
    public class UCTeacherCardListViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by UCTeacherCardListLoaded, so any command used before the view has loaded
        /// finds this null.
        /// </summary>
        private UCTeacherCardList ucTeacherCardList = null;
        /// <summary>
        /// Makes the Loaded handler do its work once, even if the control's Loaded event fires
        /// again.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Found by name inside the view, so the XAML element must be named "ixrovoProgressBar".
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;
        /// <summary>
        /// Starts empty rather than null, because both list loaders call Trim on it.
        /// </summary>
        private string searchKey = string.Empty;
        private ObservableCollection<TeacherCardModel> teacherList = null;
        /// <summary>
        /// Created lazily and then kept, and the loaders clear and refill it in place, so the view
        /// stays bound to the same collection.
        /// </summary>
        public ObservableCollection<TeacherCardModel> TeacherList
        {
            get
            {
                if (teacherList == null)
                {
                    teacherList = new ObservableCollection<TeacherCardModel>();
                }
                return teacherList;
            }
        }
        public string SearchKey
        {
            get
            {
                return searchKey;
            }
            set
            {
                searchKey = value;
                RaisePropertyChanged(() => SearchKey);
                // Clearing the search box reloads the full list at once, while non-blank text
                // waits for SearchCommand.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    LoadTeacherListAsync();
                }
            }
        }

        private int cardedTotalNum = 0;
        /// <summary>
        /// The number of listed teachers whose CardStatus is 正常; the setter raises PropertyChanged
        /// so the view's count updates.
        /// </summary>
        public int CardedTotalNum
        {
            get
            {
                return cardedTotalNum;
            }

            set
            {
                cardedTotalNum = value;
                RaisePropertyChanged(() => CardedTotalNum);
            }
        }

        /// <summary>
        /// The parameter must be the UCTeacherCardList itself; a cast of anything else throws.
        /// </summary>
        public ICommand UCTeacherCardListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    if (!isLoaded)
                    {
                        ucTeacherCardList = (UCTeacherCardList)x;
                        // This has to happen before LoadTeacherListAsync, which shows this
                        // progress bar right away.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucTeacherCardList.FindName("ixrovoProgressBar");
                        LoadTeacherListAsync();
                        isLoaded = true;
                    }
                });
            }
        }

        /// <summary>
        /// Toggles by the row's card state: a teacher in status 未发卡 is offered a bind, and any
        /// other status is offered an unbind of the row's current CardNo.
        /// </summary>
        public ICommand BindCardCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    TeacherCardModel model = (TeacherCardModel)x;
                    if (model.CardStatus == E_Card_Status.未发卡)
                    {
                        //读卡信息
                        bool isEncrypted = false;
                        bool isIDCard = false;
                        //读取卡信息
                        string cardNo = string.Empty;
                        // With identity cards enabled, the number comes from a modal dialog;
                        // otherwise CardHelper reads the card and reports whether it is already
                        // encrypted or is an ID card.
                        if(ConfigBase.UseIdentityCard)
                        {
                            var readCardWin = new ReadCardWindow();
                            readCardWin.Owner = Window.GetWindow(ucTeacherCardList);
                            // Cancelling the dialog ends the command without any message.
                            if (readCardWin.ShowDialog().Value)
                            {
                                cardNo = readCardWin.CardNo;
                                isIDCard = true;
                            }
                            else
                            {
                                return;
                            }
                        } else
                        {
                            // isEncrypted is passed by ref and isIDCard comes back out; the bind
                            // step later uses both to decide whether to encrypt the card.
                            cardNo = CardHelper.FindCardNo(ref isEncrypted,out isIDCard);
                        }
                        // A blank number means the read failed, so a warning is shown and no
                        // request is sent.
                        if (!string.IsNullOrWhiteSpace(cardNo))
                        {
                            //获取卡状态
                            Task.Factory.StartNew(() =>
                            {
                                // The status lookup is a blocking HTTP call, so it runs as the
                                // first task. Each following continuation gets the previous
                                // result, and each step passes on a bool that means "go on".
                                return IsExsitCardNo(cardNo);
                            }).ContinueWith(t =>
                            {
                                // For a card bound to someone else, the user must confirm; the old
                                // binding is then removed before the new bind is offered. For a
                                // card in status 不存在 the chain goes straight on. Any other status,
                                // including the -1 that IsExsitCardNo returns on a failed request,
                                // stops the chain.
                                if (t.Result == (int)E_Card_ExistStatus.已绑定)
                                {
                                    //解绑原有卡
                                    bool isNext = false;
                                    // Dispatcher.Invoke is synchronous, so isNext has the user's
                                    // answer before the next line reads it.
                                    ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                    {
                                        isNext = IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "该卡已绑定其他教师,确定重置并绑定？", "", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK;
                                    }));
                                    if (isNext)
                                    {
                                        if (UnBindCard(cardNo))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["UnBindCardError"].ToString());
                                            }));
                                        }
                                    }
                                    // Reached when the user declines or the unbind fails, so no
                                    // bind prompt follows.
                                    return false;
                                }
                                else if (t.Result == (int)E_Card_ExistStatus.不存在)
                                {
                                    return true;
                                }
                                return false;
                            }).ContinueWith(t =>
                            {
                                // Asks for a second confirmation that shows the card number and
                                // teacher name before binding.
                                if (t.Result)
                                {
                                    bool isNext = false;
                                    ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                    {
                                        isNext = IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), string.Format(Application.Current.Resources["IsBindCardToTeacher"].ToString(), cardNo, model.TeacherName) + "？", "", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK;
                                    }));
                                    if (isNext)
                                    {
                                        // Only a card that was read raw, not already encrypted and
                                        // not an ID card, is encrypted before binding. A card from
                                        // the identity dialog always has isIDCard true, so it is
                                        // never encrypted.
                                        if(!isEncrypted && !isIDCard)
                                        {
                                            //加密写
                                            CardHelper.EncryptCard();
                                        }
                                        // A false here covers both a failed request and a server
                                        // reply whose Data converts to false.
                                        if (BindCard(model, cardNo))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "绑定卡失败");
                                            }));
                                        }
                                    }
                                }
                                return false;
                            }).ContinueWith(t =>
                            {
                                // The success message is shown before the reload, and the reload
                                // uses the blocking LoadTeacherList, since this continuation
                                // already runs in the task chain.
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "绑定卡成功");
                                    }
                                }));
                                if (t.Result)
                                {
                                    LoadTeacherList();
                                }
                            }).ContinueWith(t =>
                            {
                                // This continuation runs whether the earlier steps finished or
                                // faulted, so the progress bar is collapsed in both cases.
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                }));
                            });
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["ReadCardDataError"].ToString(), "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        // The unbind is confirmed on the UI thread before any task starts, so a
                        // cancel sends no request.
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["IsUnBindCard"].ToString() + "？", "", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                        {
                            // Shown here and collapsed by the last continuation, whether or not
                            // the unbind worked.
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            //注销卡
                            Task.Factory.StartNew(() =>
                            {
                                // Uses the card number stored on the row, not one read from a
                                // card.
                                return UnBindCard(model.CardNo);
                            }).ContinueWith(t =>
                            {
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "注销卡成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["UnBindCardError"].ToString());
                                    }
                                }));
                                // The list is reloaded only on success, so a failed unbind leaves
                                // the rows as they were.
                                if (t.Result)
                                {
                                    LoadTeacherList();
                                }
                            }).ContinueWith(t =>
                            {
                                // Like the bind chain, this continuation runs however the previous
                                // one ended.
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                }));
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Frees a card from whoever holds it, given only the physical card. Unlike bind and read,
        /// it always reads through CardHelper and never opens the identity-card dialog.
        /// </summary>
        public ICommand ResetCardCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //读取卡信息
                    bool isEncrypted = false;
                    bool isIDCard = false;
                    // The encryption flags are read but not used further in this command.
                    string cardNo = CardHelper.FindCardNo(ref isEncrypted, out isIDCard);
                    if (!string.IsNullOrWhiteSpace(cardNo))
                    {
                        Task.Factory.StartNew(() =>
                        {
                            return IsExsitCardNo(cardNo);
                        }).ContinueWith(t =>
                        {
                            // There are three outcomes. A bound card is unbound after
                            // confirmation. A card in status 不存在 gets a warning. Any other code,
                            // including -1 from a failed lookup, is reported as an invalid card.
                            if (t.Result == (int)E_Card_ExistStatus.已绑定)
                            {
                                //解绑原有卡
                                bool isNext = false;
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    isNext = IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["CardNoBinded"].ToString()+"？", "", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK;
                                }));
                                if (isNext)
                                {
                                    if (UnBindCard(cardNo))
                                    {
                                        ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["ResetCardSucess"].ToString());
                                        }));
                                    }
                                    else
                                    {
                                        ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["ResetCardError"].ToString());
                                        }));
                                    }
                                }
                            }
                            else if (t.Result == (int)E_Card_ExistStatus.不存在)
                            {
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "该卡暂未绑定任何教师", "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                }));
                            }
                            else
                            {
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "该卡无效", "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                }));
                            }
                        });

                    } else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["ReadCardDataError"].ToString(), "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                    }
                });
            }
        }

        /// <summary>
        /// Reloads with the current SearchKey; the handler trims it before it is sent.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LoadTeacherListAsync();
                });
            }
        }

        /// <summary>
        /// Looks up the teacher that holds a card. It uses the same read path as BindCardCommand,
        /// and on a bound card it opens TeacherCardWindow with the card number.
        /// </summary>
        public ICommand ReadCardCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //读取卡信息
                    try
                    {
                        bool isEncrypted = false;
                        bool isIDCard = false;
                        string cardNo = string.Empty;
                        // The identity-card dialog and the CardHelper read are the two card
                        // sources, and ConfigBase.UseIdentityCard picks between them, just as in
                        // BindCardCommand.
                        if (ConfigBase.UseIdentityCard)
                        {
                            var readCardWin = new ReadCardWindow();
                            readCardWin.Owner = Window.GetWindow(ucTeacherCardList);
                            if (readCardWin.ShowDialog().Value)
                            {
                                cardNo = readCardWin.CardNo;
                                isIDCard = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            cardNo = CardHelper.FindCardNo(ref isEncrypted, out isIDCard);
                        }
                        if (!string.IsNullOrWhiteSpace(cardNo))
                        {
                            Task.Factory.StartNew(() =>
                            {
                                return IsExsitCardNo(cardNo);
                            }).ContinueWith(t =>
                            {
                                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The whole branch runs inside the dispatcher call, because
                                    // each outcome opens a window or a message box.
                                    if (t.Result == (int)E_Card_ExistStatus.已绑定)
                                    {
                                        TeacherCardWindow teacherCardWin = new TeacherCardWindow(cardNo);
                                        teacherCardWin.Owner = Window.GetWindow(ucTeacherCardList);
                                        teacherCardWin.ShowDialog();
                                    }
                                    else if (t.Result == (int)E_Card_ExistStatus.不存在)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "该卡暂未绑定任何教师", "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), "该卡无效", "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                    }
                                }));
                            });

                        }
                        else
                        {
                            // Hidden rather than Collapsed, so the bar keeps its layout space,
                            // unlike in the other paths.
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                            IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["ReadCardDataError"].ToString(), "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The try covers only the synchronous part. An exception thrown later
                        // inside the task continuation is not caught here.
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["ReadCardDataError"].ToString(), "", IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                        LogHelper.Error(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Non-blocking load used on first display and for searches. It shows the bar, sends the
        /// request with a callback, and then fills the list on the UI thread. The bar is collapsed
        /// on success and on failure.
        /// </summary>
        private void LoadTeacherListAsync()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // The search key is trimmed, so "  Li " and "Li" send the same query. An all-space key
            // was already routed here by the SearchKey setter and is sent as empty.
            new GetTeacherCardListHandler(ConfigBase.SchoolId, searchKey.Trim()).GetWithJWTAsync((result) => { 
                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        //请求成功
                        var list = JsonHelper.ToObject<List<TeacherCardModel>>(result.Data.ToString());
                        TeacherList.Clear();
                        foreach (var item in list)
                        {
                            TeacherList.Add(item);
                        }
                        // For example, 5 returned teachers of which 3 have CardStatus 正常 set
                        // CardedTotalNum to 3. Teachers in any other status are not counted.
                        CardedTotalNum = teacherList.Count(e => e.CardStatus == E_Card_Status.正常);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherCardList), Application.Current.Resources["LoadTeacherListFail"].ToString());
                    }
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// Blocking load for use inside task chains. The request and JSON parsing run on the
        /// calling thread, and only the collection update goes to the dispatcher. On failure it
        /// shows nothing and leaves the list unchanged.
        /// </summary>
        private void LoadTeacherList()
        {
            var result = new GetTeacherCardListHandler(ConfigBase.SchoolId, searchKey.Trim()).GetWithJWT();
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                //请求成功
                var list = JsonHelper.ToObject<List<TeacherCardModel>>(result.Data.ToString());
                // Invoke waits for the UI update, so the chain's next continuation runs only after
                // the list has been refilled.
                ucTeacherCardList.Dispatcher.Invoke(new Action(() =>
                {
                    TeacherList.Clear();
                    foreach (var item in list)
                    {
                        TeacherList.Add(item);
                    }
                    CardedTotalNum = teacherList.Count(e => e.CardStatus == E_Card_Status.正常);
                }));
            }
        }

        /// <summary>
        /// Returns the server's status code for a card, to be compared with E_Card_ExistStatus. A
        /// missing or unsuccessful reply gives -1, which callers treat as neither 已绑定 nor 不存在.
        /// </summary>
        private int IsExsitCardNo(string cardNo)
        {
            var result = new GetCardStatusHandler(cardNo, ConfigBase.SchoolId).GetWithJWT();
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                //请求成功
                return Convert.ToInt32(result.Data);
            }
            return -1;
        }

        /// <summary>
        /// Posts teacherId, cardNo and the current user as adderId. It returns the server's Data as
        /// a bool, and false when the request fails.
        /// </summary>
        private bool BindCard(TeacherCardModel iTeacherInfo, string iCardNo)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("teacherId",iTeacherInfo.TeacherId);
            param.Add("cardNo", iCardNo);
            param.Add("adderId", ConfigBase.UserId);
            // Blocking POST, so callers run it inside a task rather than on the UI thread.
            var result = new BindTeacherCardHandler().PostWithJWT(param);
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                //请求成功
                return Convert.ToBoolean(result.Data);
            }
            return false;
        }

        /// <summary>
        /// Unbinds by card number alone; no teacher id is sent. It returns the server's Data as a
        /// bool, or false when the request fails.
        /// </summary>
        private bool UnBindCard(string cardNo)
        {
            // Blocking POST, so each caller runs it from a task continuation.
            var result = new UnBindTeacherCardHandler().PostWithJWT(cardNo);
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                //请求成功
                return Convert.ToBoolean(result.Data);
            }
            return false;
        }
    }
}
