/*
 * Manages students' cards for one class. It loads the class list and the class's student card
 * records through JWT-authenticated HTTP handlers and fills bound observable collections. It also
 * runs the card workflows: issue, bind, unbind, read and reset, taking card numbers from a card
 * reader or an identity-card dialog. The UCCardListLoaded command must run first, because it
 * captures the view, its progress bar and the class combo box events that every later step uses.
 * Remote calls run on Task.Factory tasks chained with ContinueWith, and each UI change goes back
 * through ucCardList.Dispatcher.Invoke. Student rows are then added one per background dispatcher
 * pass using the shared studentCards and index fields.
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
using Quabetor.Modules.StudentAttend.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.StudentAttend.ViewModels
{
    /// <summary>
    /// Every command and loader below reads ucCardList and ixrovoProgressBar, so they require
    /// UCCardListLoaded to have run first; until then both fields are null.
    /// </summary>
    public class UCCardListViewModel : ViewModelBase
    {
        #region 成员

        /// <summary>
        /// Set once by UCCardListLoaded. It supplies the Dispatcher used to marshal results to the
        /// UI thread, the owner window for every dialog and message box, and the named controls
        /// cBoxClass and dgStudent.
        /// </summary>
        private UCCardList ucCardList;
        /// <summary>
        /// 是否已经加载
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Made visible before background work starts and collapsed in the last continuation of
        /// each task chain. It is touched only on the UI thread, either directly from a command or
        /// through Dispatcher.Invoke.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        #endregion

        #region 属性
        /// <summary>
        /// 班级列表
        /// </summary>
        private ObservableCollection<DicModel> classList;
        /// <summary>
        /// Created lazily and exposed without a setter, so bindings always see the same instance;
        /// LoadClassList clears and refills it on the UI thread instead of replacing it.
        /// </summary>
        public ObservableCollection<DicModel> ClassList
        {
            get
            {
                if (classList == null)
                {
                    classList = new ObservableCollection<DicModel>();
                }
                return classList;
            }
        }

        private DicModel selectedClass;

        /// <summary>
        /// 选中的班级
        /// </summary>
        public DicModel SelectedClass
        {
            get { return selectedClass; }
            // Setting a class only raises the change notification and does not reload students;
            // the reload is driven by the combo box closing, see CBoxClass_DropDownClosed, or by
            // Init after LoadClassList picks the first class.
            set
            {
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }

        /// <summary>
        /// 学生列表
        /// </summary>
        private ObservableCollection<StudentCardModel> studentList;
        /// <summary>
        /// Like ClassList this instance is never replaced. LoadStudentList clears it and AddStudent
        /// appends records one at a time, so its count can trail studentCards while a load is still
        /// being rendered.
        /// </summary>
        public ObservableCollection<StudentCardModel> StudentList
        {
            get
            {
                if (studentList == null)
                {
                    studentList = new ObservableCollection<StudentCardModel>();
                }
                return studentList;
            }
        }

        /// <summary>
        /// Starts as an empty string because LoadStudentList calls searchKey.Trim() and would throw
        /// on null.
        /// </summary>
        private string searchKey = string.Empty;
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
                // Clearing the box reloads at once, for example going from "abc" to "" shows the
                // whole class again, while non-empty text waits for SearchCommand.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    LoadStudentListAsync();
                }
            }
        }

        /// <summary>
        /// 总人数
        /// </summary>
        private int totalStudentNum;
        /// <summary>
        /// Set by LoadStudentList to the number of records returned; together with TotalCardNum it
        /// describes the last completed query, not the rows added so far.
        /// </summary>
        public int TotalStudentNum
        {
            get { return totalStudentNum; }
            set
            {
                totalStudentNum = value;
                RaisePropertyChanged("TotalStudentNum");
            }
        }

        /// <summary>
        /// 总卡数
        /// </summary>
        private int totalCardNum;
        /// <summary>
        /// Sum of CardTotalNum over the returned records, for example three students with 1, 0 and
        /// 2 cards give TotalStudentNum 3 and TotalCardNum 3.
        /// </summary>
        public int TotalCardNum
        {
            get { return totalCardNum; }
            set
            {
                totalCardNum = value;
                RaisePropertyChanged("TotalCardNum");
            }
        }
        #endregion

        #region Constructor
        public UCCardListViewModel()
        {
        }
        #endregion

        #region 命令
        /// <summary>
        /// Each get builds a new RelayCommand; the command takes the view as its parameter and
        /// performs one-time wiring before Init starts loading.
        /// </summary>
        public ICommand UCCardListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    if (!isLoaded)
                    {
                        // The parameter must be the UCCardList itself. The view model depends on
                        // its named parts: ixrovoProgressBar, cBoxClass and dgStudent.
                        ucCardList = (UCCardList)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucCardList.FindName("ixrovoProgressBar");
                        // Opened and closed are paired: the class at open is remembered so that
                        // closing reloads only when the selection really changed.
                        ucCardList.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                        ucCardList.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;
                        // Init runs the class and student loads in the background and marks the
                        // view model loaded only when both have finished.
                        Init();
                    }
                });
            }
        }

        /// <summary>
        /// Reloads students with the current class and whatever is in searchKey, also showing and
        /// hiding the progress bar through LoadStudentListAsync.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LoadStudentListAsync();
                });
            }
        }

        /// <summary>
        /// Issues a new card to a student. The parameter must be a StudentCardModel, cast in the
        /// third stage. After a card number is read, the chain checks the card's status, may unbind
        /// it, asks for the holder's details and adds the card, then reports and reloads.
        /// </summary>
        public ICommand IssueCardCommand {
            get {
                return new RelayCommand<object>((x) => {
                    bool isEncrypted = false;
                    bool isIDCard = false;
                    string cardNo = string.Empty;

                    // With identity cards configured, the number comes from the shared
                    // ReadCardWindow and isIDCard becomes true; cancelling that dialog leaves the
                    // command with no message and no progress bar.
                    if (ConfigBase.UseIdentityCard)
                    {
                        IxroVo.ShareLibrary.Views.ReadCardWindow window = new IxroVo.ShareLibrary.Views.ReadCardWindow();
                        window.Owner = Window.GetWindow(ucCardList);
                        if (window.ShowDialog().Value)
                        {
                            cardNo = window.CardNo;
                            isIDCard = true;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        // FindCardNo fills isEncrypted and isIDCard, which later decide whether
                        // EncryptCard is called after the user confirms.
                        cardNo = CardHelper.FindCardNo(ref isEncrypted,out isIDCard);
                    }
                    
                    // An empty or whitespace number means the read failed, so only the
                    // ReadCardDataError warning is shown and no task is started.
                    if (!string.IsNullOrWhiteSpace(cardNo))
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // Stages: status lookup off the UI thread; a bool saying whether to
                        // proceed; an E_Relation_Status from the new-user dialog; the result
                        // message; and finally hiding the progress bar.
                        Task.Factory.StartNew<int>(()=>
                        {
                            return IsExsitCardNo(cardNo);
                        }).ContinueWith<bool>(t =>
                        {
                            // Status 2 means the card is already bound (see IsExsitCardNo).
                            // Dispatcher.Invoke blocks this worker until the question box closes,
                            // so isNext is set before it is read below.
                            if (t.Result == 2)
                            {
                                bool isNext = false;
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    isNext = IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["CardNoExsited"].ToString() + "？", string.Empty,
                                        IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes;
                                }));
                                // Declining, or an unbind that fails, falls through to return
                                // false, which the next stage turns into the 出错 failure message.
                                if (isNext)
                                {
                                    if (UnBindCard(cardNo))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        ucCardList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["UnBindCardError"].ToString());
                                        }));
                                    }
                                }
                                return false;
                            }
                            else if (t.Result == 0)
                            {
                                // A new card (0) proceeds directly; -1 or any other value stops
                                // the issue with false.
                                return true;
                            }
                            return false;
                        }).ContinueWith<E_Relation_Status>(t=>{
                            if (t.Result)
                            {
                                // If NewUserWindow is cancelled, isNext keeps the enum's default
                                // value, which reaches the switch below, where only the four
                                // listed members show a message.
                                E_Relation_Status isNext = default(E_Relation_Status);
                                StudentCardModel model = (StudentCardModel)x;
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    NewUserWindow window = new NewUserWindow(model.StudentName, cardNo);
                                    window.Owner = Window.GetWindow(ucCardList);
                                    if (window.ShowDialog().Value)
                                    {
                                        //加密
                                        if (!isEncrypted && !isIDCard)
                                        {
                                            CardHelper.EncryptCard();
                                        }

                                        // AddCard runs inside this Dispatcher.Invoke, so its HTTP
                                        // call is made on the UI thread while the dialog result is
                                        // in hand.
                                        isNext = AddCard(window.PhoneNumber, model.StudentId, window.RelationName, cardNo);
                                    }
                                }));
                                return isNext;
                            }
                            // A false from the previous stage, whether from a lookup error, a
                            // refusal or a failed unbind, is reported as 新增卡失败.
                            return E_Relation_Status.出错;
                        }).ContinueWith(t=>
                        {
                            ucCardList.Dispatcher.Invoke(new Action(() =>
                            {
                                switch (t.Result)
                                {
                                    case E_Relation_Status.重复关系名:
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "称呼已存在");
                                        break;
                                    case E_Relation_Status.重复手机号:
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "手机号码已存在");
                                        break;
                                    case E_Relation_Status.成功:
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "新增卡成功");
                                        // Reloads with the current class and search key so the new
                                        // card's count shows up.
                                        LoadStudentList();
                                        break;
                                    case E_Relation_Status.出错:
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "新增卡失败");
                                        break;
                                }
                            }));
                        }).ContinueWith(t=>
                        {
                            // A plain ContinueWith runs however the previous stage ended, so the
                            // progress bar is collapsed even after an earlier stage throws.
                            ucCardList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ReadCardDataError"].ToString(),
                            string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                    }
                });
            }
        }

        /// <summary>
        /// Takes a CardInfoModel. A card in state 未发卡 goes through the read, check, confirm and
        /// bind flow; a card in any other state is unbound by its CardId after confirmation.
        /// </summary>
        public ICommand BindCardCommand {
            get {
                return new RelayCommand<object>((x) => {
                    CardInfoModel model = (CardInfoModel)x;
                    if (model.CurrentStatus == E_Card_Status.未发卡)
                    {//绑卡
                        bool isEncrypted = false;
                        bool isIDCard = false;
                        string cardNo = string.Empty;
                        // Card source works as in IssueCardCommand: a cancelled identity-card
                        // dialog exits silently, while the reader path fills isEncrypted and
                        // isIDCard.
                        if (ConfigBase.UseIdentityCard)
                        {
                            IxroVo.ShareLibrary.Views.ReadCardWindow window = new IxroVo.ShareLibrary.Views.ReadCardWindow();
                            window.Owner = Window.GetWindow(ucCardList);
                            if (window.ShowDialog().Value)
                            {
                                cardNo = window.CardNo;
                                isIDCard = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            cardNo = CardHelper.FindCardNo(ref isEncrypted,out isIDCard);
                        }
                        
                        if (!string.IsNullOrWhiteSpace(cardNo))
                        {
                            Task.Factory.StartNew<int>(()=>
                            {
                                return IsExsitCardNo(cardNo);
                            }).ContinueWith<bool>(t =>
                            {
                                // Same status check as issuing: 2 asks to unbind the existing
                                // binding first, 0 proceeds, anything else, or a refusal or failed
                                // unbind, yields false.
                                if (t.Result == 2)
                                {
                                    bool isNext = false;
                                    ucCardList.Dispatcher.Invoke(new Action(() =>
                                    {
                                        isNext = IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["CardNoExsited"].ToString() + "？", 
                                            string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes;
                                    }));
                                    if (isNext)
                                    {
                                        if (UnBindCard(cardNo))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            ucCardList.Dispatcher.Invoke(new Action(() =>
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["UnBindCardError"].ToString());
                                            }));
                                        }
                                    }
                                }
                                else if (t.Result == 0)
                                {    
                                    return true;
                                }
                                return false;
                            }).ContinueWith<bool>(t =>
                            {
                                if (t.Result)
                                {
                                    bool isNext = false;
                                    ucCardList.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // The IsBindCard resource is formatted with the card
                                        // number, student name and relation name as arguments 0, 1
                                        // and 2.
                                        isNext = IxroVoMessageBox.Show(Window.GetWindow(ucCardList), 
                                            string.Format(Application.Current.Resources["IsBindCard"].ToString(),cardNo,model.StudentName,model.RelationName) + "？", string.Empty,
                                              IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes;
                                    }));
                                    if (isNext)
                                    {
                                        //加密
                                        if (!isEncrypted && !isIDCard)
                                        {
                                            // Encryption happens before the bind request and only
                                            // for unencrypted reader cards, so a failed bind can
                                            // still leave the card encrypted.
                                            CardHelper.EncryptCard();
                                        }

                                        //绑定
                                        if(BindCard(model,cardNo))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            ucCardList.Dispatcher.Invoke(new Action(() =>
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "绑定卡失败");
                                            }));
                                        }
                                    }
                                }
                                return false;
                            }).ContinueWith(t => {
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList),"绑定卡成功");
                                    }
                                }));
                                // Here LoadStudentList runs on the continuation's worker thread
                                // and marshals its own UI updates, unlike the issue flow, which
                                // reloads from within Dispatcher.Invoke.
                                if (t.Result)
                                {
                                    LoadStudentList();
                                }
                            }).ContinueWith(t=>
                            {
                                // Runs after the previous stage however it ended, collapsing the
                                // progress bar on the UI thread.
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                }));
                            });
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ReadCardDataError"].ToString(),
                                string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                        }
                    }
                    else
                    {//注销
                        // Unbinding asks first; answering No leaves the progress bar hidden and
                        // starts no task.
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucCardList), 
                            Application.Current.Resources["IsUnBindCard"].ToString() + "？", string.Empty,
                            IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            Task.Factory.StartNew<bool>(()=> {
                                // Posts the card id; success needs a non-null response, status 1
                                // and Data converting to true, otherwise UnBindCardError is shown.
                                HttpResponseModel responseModel = new UnBindCardHandler().PostWithJWT(model.CardId) as HttpResponseModel;
                                return responseModel != null && responseModel.ResponseStatus == 1 && Convert.ToBoolean(responseModel.Data);
                            }).ContinueWith(t=>
                            {
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "注销卡成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["UnBindCardError"].ToString());
                                    }
                                }));
                                // The list is reloaded only after a successful unbind so the
                                // card's state refreshes.
                                if (t.Result)
                                {
                                    LoadStudentList();
                                }
                            }).ContinueWith(t=>
                            {
                                ucCardList.Dispatcher.Invoke(new Action(() =>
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
        /// Opens the batch window modally with a copy of StudentList; ToList copies only the rows
        /// added so far, so a load still being rendered by AddStudent passes a partial list.
        /// </summary>
        public ICommand BatchCardCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    BatchCardWindow window = new BatchCardWindow(StudentList.ToList());
                    window.Owner = Window.GetWindow(ucCardList);
                    window.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Reads a card and shows who it is bound to. The try block covers reading the card and
        /// starting the task; exceptions thrown inside the task's continuation are not caught by
        /// it.
        /// </summary>
        public ICommand ReadCardCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        bool isEncrypted = false;
                        bool isIDCard = false;
                        string cardNo = string.Empty;

                        if (ConfigBase.UseIdentityCard)
                        {
                            IxroVo.ShareLibrary.Views.ReadCardWindow window = new IxroVo.ShareLibrary.Views.ReadCardWindow();
                            window.Owner = Window.GetWindow(ucCardList);
                            if (window.ShowDialog().Value)
                            {
                                cardNo = window.CardNo;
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
                            // Only the status lookup runs off the UI thread; the whole result
                            // branch is marshalled back with one Invoke.
                            Task.Factory.StartNew<int>(()=>
                            {
                                return IsExsitCardNo(cardNo);
                            }).ContinueWith(t=>
                            {
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (t.Result == 2)
                                    {
                                        // This is the module's own ReadCardWindow, given the card
                                        // number, not the shared dialog used for identity cards.
                                        Views.ReadCardWindow window = new Views.ReadCardWindow(cardNo);
                                        window.Owner = Window.GetWindow(ucCardList);
                                        window.ShowDialog();
                                    }
                                    else
                                    {
                                        // 0 means the card exists but no parent is bound; -1 or
                                        // any other value is reported as an invalid card.
                                        if (t.Result == 0)
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "该卡暂未绑定任何家长",
                                           string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "该卡无效",
                                           string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                        }
                                    }

                                }));
                            });
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ReadCardDataError"].ToString(),
                                  string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ReadCardDataError"].ToString(),
                            string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                        // The failure is logged after the user sees the same warning used for an
                        // empty read.
                        LogHelper.Error(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Unbinds a physical card by its number. It always uses the card reader, whatever
        /// ConfigBase.UseIdentityCard says, and only acts when the card's status is 2.
        /// </summary>
        public ICommand ResetCardCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    bool isEncrypted = false;
                    bool isIDCard = false;
                    string cardNo = CardHelper.FindCardNo(ref isEncrypted, out isIDCard);
                    if (!string.IsNullOrWhiteSpace(cardNo))
                    {
                        Task.Factory.StartNew<int>(()=>
                        {
                            return IsExsitCardNo(cardNo);

                        }).ContinueWith(t=>
                        {
                            // Status 2 asks for confirmation using the CardNoBinded resource and
                            // then unbinds; 0 and other values only show warnings.
                            if (t.Result == 2)
                            {
                                bool isNext = false;
                                ucCardList.Dispatcher.Invoke(new Action(() =>
                                {
                                    isNext = IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["CardNoBinded"].ToString() + "？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes;
                                }));
                                if (isNext)
                                {
                                    // UnBindCard blocks this worker thread on the HTTP call, and
                                    // each outcome message is marshalled separately to the UI
                                    // thread.
                                    if (UnBindCard(cardNo))
                                    {
                                        ucCardList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ResetCardSucess"].ToString());
                                        }));
                                    }
                                    else
                                    {
                                        ucCardList.Dispatcher.Invoke(new Action(() =>
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ResetCardError"].ToString());
                                        }));
                                    }
                                }
                            }
                            else
                            {

                                if (t.Result == 0)
                                {
                                    ucCardList.Dispatcher.Invoke(new Action(() =>
                                    {

                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "该卡暂未绑定任何家长",
                                           string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                    }));
                                }
                                else
                                {
                                    ucCardList.Dispatcher.Invoke(new Action(() =>
                                    {

                                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), "该卡无效",
                                           string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                                    }));
                                }
                            }
                        });
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucCardList), Application.Current.Resources["ReadCardDataError"].ToString(),
                            string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Warning);
                    } 
                });
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// Reloads only when a class was remembered at open and the selection differs from it:
        /// opening with A and closing with B reloads, while closing on A again or with nothing
        /// selected does not.
        /// </summary>
        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedClass != null && classInfo != null && !selectedClass.Equals(classInfo))
            {
                // LoadStudentListAsync also makes the bar visible, so this call only shows it
                // slightly earlier.
                ixrovoProgressBar.Visibility = Visibility.Visible;
                LoadStudentListAsync();
            }
        }

        /// <summary>
        /// Snapshot of selectedClass taken when the drop-down opens; it is only compared, never
        /// shown.
        /// </summary>
        private DicModel classInfo;
        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            classInfo = selectedClass;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Classes load first because LoadClassList selects the first class, whose Id the
            // following LoadStudentList sends. The last continuation has no token, so it still
            // sets isLoaded and hides the bar when the shared token cancels the earlier stages.
            Task.Factory.StartNew(LoadClassList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t => { LoadStudentList(); }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t => {
                    ucCardList.Dispatcher.Invoke(new Action(() => {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });           
        }

        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            // The handler takes the current year id plus two fixed arguments; the call blocks the
            // worker thread until the response arrives.
            HttpResponseModel responseModel = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty,true).GetWithJWT() as HttpResponseModel;
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                // The list is deserialized on the worker thread, and only the collection changes
                // and the selection are marshalled, since bound collections must change on the UI
                // thread.
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                ucCardList.Dispatcher.Invoke(new Action(() => {
                    ClassList.Clear();
                    foreach (DicModel item in list)
                    {
                        ClassList.Add(item);
                    }
                    // With no classes, SelectedClass keeps its previous value, which is null on
                    // first load, and the student query then sends an empty class id.
                    if (ClassList.Count > 0)
                    {
                        SelectedClass = ClassList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 获取学生数据
        /// </summary>
        private void LoadStudentListAsync()
        {
            // The shared token source is reset before the new task reads
            // ConfigBase.CancellationToken, so the task below starts with the reset source's
            // token.
            ConfigBase.ResetCancellationTokenSource();

            // Touches the progress bar directly, so this method must be called on the UI thread,
            // as the SearchKey setter, SearchCommand and DropDownClosed do.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadStudentList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    ucCardList.Dispatcher.Invoke(new Action(() => {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));

                });
        }
        /// <summary>
        /// Holds the last deserialized result; LoadStudentList replaces it and AddStudent reads
        /// from it by index across dispatcher passes.
        /// </summary>
        List<StudentCardModel> studentCards;
        /// <summary>
        /// 获取卡信息
        /// </summary>
        private void LoadStudentList()
        {
            // Runs on a worker thread. Missing class selection sends an empty id, and the search
            // key is trimmed, so "  abc " queries "abc".
            HttpResponseModel responseModel = new GetStudentCardListHandler(ConfigBase.SchoolId, selectedClass != null ? selectedClass.Id : string.Empty, searchKey.Trim()).GetWithJWT() as HttpResponseModel;
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                studentCards = JsonHelper.ToObject<List<StudentCardModel>>(responseModel.Data.ToString());
                ucCardList.Dispatcher.Invoke(new Action(() => {
                    // A null result leaves the totals and the previous rows unchanged.
                    if (studentCards != null)
                    {
                        TotalStudentNum = studentCards.Count;
                        TotalCardNum = studentCards.Sum(p=>p.CardTotalNum);
                        StudentList.Clear();
                        // index must be reset before the first AddStudent is queued, otherwise
                        // rendering would resume from the previous list's position.
                        index = 0;
                        // Rows are added one per Background-priority dispatcher pass so input and
                        // rendering can run between additions instead of filling the grid in one
                        // blocking burst.
                        ucCardList.dgStudent.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,new Action(AddStudent));
                    }
                }));
            }
        }

        int index = 0;
        /// <summary>
        /// Adds studentCards[index], advances index and queues itself again; with three records,
        /// calls add items 0, 1 and 2, and the fourth finds index 3 equal to Count and stops the
        /// chain.
        /// </summary>
        private void AddStudent()
        {
            if (studentCards != null && index < studentCards.Count)
            {
                StudentList.Add(studentCards[index++]);
                ucCardList.dgStudent.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(AddStudent));
            }
        }

        /// <summary>
        /// 判断某卡号是否存在
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns>-1：异常，0：新卡，2：已绑定</returns>
        private int IsExsitCardNo(string cardNo)
        {
            // Returns the server's Data as an int, documented as 0 for a new card and 2 for a
            // bound one; a null response or a status other than 1 yields -1.
            var responseModel = new GetCardStatusHandler(cardNo,ConfigBase.SchoolId).GetWithJWT() as HttpResponseModel;
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                return Convert.ToInt32(responseModel.Data);
            }
            return -1;
        }

        /// <summary>
        /// 绑定卡
        /// </summary>
        /// <param name="iCardInfo">卡信息模型</param>
        /// <param name="iCardNo">卡数据</param>
        private bool BindCard(CardInfoModel iCardInfo, string iCardNo)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();            
            // The server binds by relation id, so the CardInfoModel must carry the relation being
            // bound, not only the student.
            dic.Add("relationId", iCardInfo.RelationId);
            dic.Add("cardNo", iCardNo);
            HttpResponseModel response = new BindCardHandler().
                PostWithJWT(dic) as HttpResponseModel;
            // Success needs status 1 and Data that deserializes to a non-null CardInfoModel; the
            // returned model itself is discarded.
            return response != null && response.ResponseStatus == 1 && 
                JsonHelper.ToObject<CardInfoModel>(response.Data.ToString()) != null;
        }

        /// <summary>
        /// 解绑卡
        /// </summary>
        /// <param name="cardNo">卡号</param>
        private bool UnBindCard(string cardNo)
        {
            HttpResponseModel response = new UnBindCardByCardNoHandler().PostWithJWT(cardNo) as HttpResponseModel;
            // Unbinds by card number rather than card id; true only for status 1 with Data
            // converting to true.
            return response != null && response.ResponseStatus == 1 && Convert.ToBoolean(response.Data);
        }

        /// <summary>
        /// 新增卡
        /// </summary>
        private E_Relation_Status AddCard(string phone, string studentId, string relationName, string cardNo)
        {
            // The four keys are the request body for the add-user handler, with the phone and
            // relation name taken from NewUserWindow.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("phone", phone);
            dic.Add("studentId", studentId);
            dic.Add("relationName", relationName);
            dic.Add("cardNo", cardNo);
            var responseModel = new AddUserHandler().PostWithJWT(dic) as HttpResponseModel;
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                // The server's Data is parsed as an E_Relation_Status such as 成功, 重复关系名 or 重复手机号;
                // a failed request maps to 出错.
                return JsonHelper.ToObject<E_Relation_Status>(responseModel.Data.ToString());
            }
            return E_Relation_Status.出错;
        }
        #endregion
    }
}
