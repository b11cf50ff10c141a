/*
 * Backs a student detail control with bindable student fields, a relation list and a class list,
 * all driven by MVVM Light commands. The Loaded command stores the control and its progress bar,
 * then LoadData fetches the student on a background task and copies the result onto the properties
 * through the control's dispatcher. Every edit command opens a modal dialog owned by the control's
 * window and continues only if the dialog is accepted. It then shows the progress bar and posts to
 * a handler asynchronously. The callback goes back to the UI thread to hide the bar, update local
 * state or reload, and usually show a message. The Loaded command must run first, since all other
 * commands use the two stored fields.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentInfo;
using Quabetor.Modules.BaseInfoManage.Views.ClassInfo;
using Quabetor.Modules.BaseInfoManage.Views.StudentInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.StudentInfo
{
    /// <summary>
    /// 学员详情
    /// </summary>
    public class UCStudentDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the Loaded command and used as dialog owner and dispatcher source; until
        /// then it is null, so any other command would throw a NullReferenceException.
        /// </summary>
        UCStudentDetail ucStudentDetail;
        /// <summary>
        /// Found by the name "ixrovoProgressBar" inside the control; made visible while a request
        /// is in flight and hidden when its callback or the load continuation runs.
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 学员ID
        /// </summary>
        public string StudentId { get; set; }

        /// <summary>
        /// Each backing field below pairs with a setter that raises PropertyChanged using a string
        /// literal, so renaming a property means editing that literal too or bindings stop
        /// updating.
        /// </summary>
        private string headPhoto;
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPhoto
        {
            get { return headPhoto; }
            set { headPhoto = value; RaisePropertyChanged("HeadPhoto"); }
        }

        private string growingNo;
        /// <summary>
        /// 成长记录编号
        /// </summary>
        public string GrowingNo
        {
            get { return growingNo; }
            set { growingNo = value; RaisePropertyChanged("GrowingNo"); }
        }

        private string studentName;
        /// <summary>
        /// 学员名称
        /// </summary>
        public string StudentName
        {
            get { return studentName; }
            set { studentName = value; RaisePropertyChanged("StudentName"); }
        }

        private string sex;
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex
        {
            get { return sex; }
            set { sex = value; RaisePropertyChanged("Sex"); }
        }

        /// <summary>
        /// Holds DateTime.MinValue until the first load assigns the server value.
        /// </summary>
        private DateTime birthday;
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime Birthday
        {
            get { return birthday; }
            set { birthday = value; RaisePropertyChanged("Birthday"); }
        }

        private ObservableCollection<RelationUserListModel> relationList;
        /// <summary>
        /// 关系列表
        /// </summary>
        public ObservableCollection<RelationUserListModel> RelationList
        {
            get
            {
                // Created lazily and exposed without a setter, so bindings always see one
                // instance; LoadStudentDetail clears and refills it instead of replacing it, and
                // the view follows through collection change notifications.
                if (relationList == null) { relationList = new ObservableCollection<RelationUserListModel>(); }
                return relationList;
            }
        }

        private ObservableCollection<StudentClassModel> studentClassList;
        /// <summary>
        /// 班级列表
        /// </summary>
        public ObservableCollection<StudentClassModel> StudentClassList
        {
            get
            {
                // Same lazy single-instance rule as RelationList; only LoadStudentDetail fills it.
                if (studentClassList == null) { studentClassList = new ObservableCollection<StudentClassModel>(); }
                return studentClassList;
            }
        }

        /// <summary>
        /// 窗体Loaded及界面初始化
        /// </summary>
        public ICommand UCStudentDetailLoadedCommand
        {
            get
            {
                // The command parameter must be the UCStudentDetail itself; any other type makes
                // the cast throw. A new RelayCommand is built on each getter access.
                return new RelayCommand<object>((x) =>
                    {
                        ucStudentDetail = (UCStudentDetail)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucStudentDetail.FindName("ixrovoProgressBar");
                        // LoadData does not show the progress bar itself; its continuation only
                        // hides it, which also clears a bar left visible by a command that
                        // triggered a reload.
                        LoadData();
                    });
            }
        }

        /// <summary>
        /// 修改学员
        /// </summary>
        public ICommand UpdateStudentCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // The dialog starts with the current name, sex and birthday so the user
                        // edits existing values.
                        EditStudentWindow win = new EditStudentWindow(StudentName, Sex, Birthday);
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        // ShowDialog returns a nullable bool; only an explicit true continues, and
                        // cancelling does nothing.
                        if (win.ShowDialog().Value == true)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            // The request takes its values from the dialog, not from the
                            // properties; the properties change only after the server confirms, so
                            // a failed save leaves the display unchanged.
                            UpdateStudentModel model = new UpdateStudentModel() 
                            {
                                Birthday = win.Birthday,
                                Sex = win.Sex,
                                StudentId = this.StudentId,
                                StudentName = win.StudentName
                            };
                            new UpdateStudentInfoHandler().PostWithJWTAsync(model, (result) =>
                                {
                                    // The handler's callback may run off the UI thread, so all UI
                                    // and property work is queued onto the control's dispatcher.
                                    ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                                            // Success needs both ResponseStatus 1 and Data that
                                            // converts to true; Convert.ToBoolean gives false for
                                            // null, and a string other than "True" or "False"
                                            // throws FormatException.
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    StudentName = win.StudentName;
                                                    Sex = win.Sex;
                                                    Birthday = win.Birthday;
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改失败");
                                            }
                                        }));
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// 添加关系
        /// </summary>
        public ICommand AddRelationCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        AddRelationWindow win = new AddRelationWindow();
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        if (win.ShowDialog().Value == true)
                        {
                            // The duplicate check is an exact, case-sensitive comparison against
                            // names already in the list, and it runs before any request or
                            // progress bar.
                            if (RelationList.Any(p => p.RelationName == win.RelationName))
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "该称呼已存在，请更换其他称呼");
                                return;
                            }
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            AddRelationModel model = new AddRelationModel()
                            {
                                Phone = win.PhoneNumber,
                                RelationName = win.RelationName,
                                StudentId = this.StudentId,
                                IsMain = 0
                            };
                            // The new relation becomes the main contact only when no current entry
                            // has IsMain 1; for example, with an empty list IsMain goes out as 1,
                            // while with one main entry it stays 0.
                            if (!RelationList.Any(p => p.IsMain == 1))
                            {
                                model.IsMain = 1;
                            }
                            new AddRelationHandler().PostWithJWTAsync(model, (result) =>
                                {
                                    ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    // On success the whole detail is reloaded instead of
                                                    // adding an item locally, so the new entry comes
                                                    // from the server's data; LoadData's continuation
                                                    // also hides the progress bar again.
                                                    LoadData();
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "新增成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "新增失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "新增失败");
                                            }
                                        }));
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// 解除关系
        /// </summary>
        public ICommand RelieveRelationCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                    {
                        // In design mode the command does nothing, so designer previews never open
                        // dialogs or call the server.
                        if (IsInDesignMode) return;
                        // The password dialog only gates the action; nothing it holds is passed
                        // on, and only an accepted dialog proceeds.
                        Window win = new PasswordWindow();
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        if (win.ShowDialog().Value == true)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            RelationUserListModel model = (RelationUserListModel)x;
                            // An item with IsDel 1 goes to ReRelationHandler and is marked IsDel 0
                            // in place on success; any other value goes to RelieveRelationHandler
                            // and triggers a full reload on success.
                            if (model.IsDel == 1)
                            {
                                new ReRelationHandler().PostWithJWTAsync(model.RelationId, (result) =>
                                    {
                                        ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                // Unlike the other commands, failure here shows no
                                                // message; the progress bar is just hidden.
                                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                                {
                                                    model.IsDel = 0;
                                                }
                                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                            }));
                                    });
                            }
                            else
                            {
                                new RelieveRelationHandler().PostWithJWTAsync(model.RelationId, (result) =>
                                    {
                                        ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                                {
                                                    LoadData();
                                                }
                                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                            }));
                                    });
                            }
                        }
                    }, (x) =>
                        {
                            // CanExecute turns the command off for a null parameter, for the main
                            // contact (IsMain 1), and for any relation whose CardNo is not blank;
                            // a non-null parameter of another type makes the cast throw.
                            RelationUserListModel model = (RelationUserListModel)x;
                            if (model == null || model.IsMain == 1 || !string.IsNullOrWhiteSpace(model.CardNo))
                            {
                                return false;
                            }
                            return true;
                        });
            }
        }

        /// <summary>
        /// 修改手机号码
        /// </summary>
        public ICommand UpdatePhoneCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                    {
                        RelationUserListModel model = (RelationUserListModel)x;
                        // The dialog is opened with the label text and the current phone; the
                        // submitted value is read back from InputContent.
                        UpdateNameWindow win = new UpdateNameWindow("手机号码", model.Phone, false);
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        if (win.ShowDialog().Value == true)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            // The keys "userId" and "phone" are what UpdatePhoneHandler receives,
                            // so they must match what that handler and the server expect.
                            Dictionary<string, string> dicParameter = new Dictionary<string, string>();
                            dicParameter.Add("userId", model.UserId);
                            dicParameter.Add("phone", win.InputContent);
                            new UpdatePhoneHandler().PostWithJWTAsync(dicParameter, (result) =>
                                {
                                    ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    // The list item is updated in place on success,
                                                    // without a reload, so the rest of the detail keeps
                                                    // its current state.
                                                    model.Phone = win.InputContent;
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改失败");
                                            }

                                            // The bar is hidden on every path, after whichever
                                            // message was shown.
                                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                                        }));
                                });
                        }

                    });
            }
        }

        /// <summary>
        /// 修改称呼名称
        /// </summary>
        public ICommand UpdateRelateionNameCommand
        {
            get
            {
                return new RelayCommand<object>((x) => 
                    {
                        RelationUserListModel model = (RelationUserListModel)x;
                        // Same dialog as the phone edit, prefilled with the current relation name.
                        UpdateNameWindow win = new UpdateNameWindow("称呼", model.RelationName, false);
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        if (win.ShowDialog().Value == true)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            Dictionary<string, string> dicParameter = new Dictionary<string, string>();
                            // The relation is identified by RelationId, not by name, so renaming
                            // keeps the same record.
                            dicParameter.Add("relationId", model.RelationId);
                            dicParameter.Add("relationName", win.InputContent);
                            new UpdateRelationNameHandler().PostWithJWTAsync(dicParameter, (result) =>
                                {
                                    ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    // Only the local item's name changes on success; the
                                                    // list is not reloaded.
                                                    model.RelationName = win.InputContent;
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "修改失败");
                                            }

                                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                                        }));
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        public ICommand ResetPasswordCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                    {
                        // A password confirmation guards the reset; the user enters no new
                        // password here.
                        Window win = new PasswordWindow();
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        if (win.ShowDialog().Value == true)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            RelationUserListModel model = (RelationUserListModel)x;

                            // Only the relation's UserId is sent; what the password becomes is
                            // decided by the handler and server.
                            new UpdateUserPwdHandler().PostWithJWTAsync(model.UserId, (result) =>
                                {
                                    ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "重置成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "重置失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "重置失败");
                                            }
                                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                                        }));
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// 设置主要联系人
        /// </summary>
        public ICommand SetMainRelationCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                    {
                        Window win = new PasswordWindow();
                        win.Owner = Window.GetWindow(ucStudentDetail);
                        if (win.ShowDialog().Value == true)
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            RelationUserListModel model = (RelationUserListModel)x;
                            // The request carries only the chosen RelationId; demoting the
                            // previous main contact happens locally after success.
                            new SetMainRelationHandler().PostWithJWTAsync(model.RelationId, (result) =>
                                {
                                    ucStudentDetail.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    // Clearing the old main before setting the new one
                                                    // keeps at most one IsMain 1 entry in the list
                                                    // without reloading; if none exists, only the chosen
                                                    // item is set.
                                                    RelationUserListModel oldMain = RelationList.FirstOrDefault(p => p.IsMain == 1);
                                                    if (oldMain != null) oldMain.IsMain = 0;
                                                    model.IsMain = 1;
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "设置成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "设置失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucStudentDetail), "设置失败");
                                            }
                                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                                        }));
                                });
                        }
                    }, (x) =>
                        {
                            RelationUserListModel model = (RelationUserListModel)x;
                            // Disabled for a null parameter and for the entry that is already
                            // main, so a relation cannot be promoted twice.
                            if (model == null || model.IsMain == 1) return false;
                            return true;
                        });
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // The network call in LoadStudentDetail is synchronous, so it runs on a background
            // task to keep the UI responsive.
            Task.Factory.StartNew(() =>
                {
                    LoadStudentDetail();
                }).ContinueWith((t) =>
                    {
                        // ContinueWith without options runs whether the load succeeded, returned
                        // early or threw, so the bar is always hidden; Invoke blocks the worker
                        // until the UI thread has done this.
                        ucStudentDetail.Dispatcher.Invoke(new Action(() => {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
        }

        /// <summary>
        /// 加载班级学员详情
        /// </summary>
        private void LoadStudentDetail()
        {
            // StudentId must already be set, since the handler is built from it at call time.
            GetStudentInfoHandler handler = new GetStudentInfoHandler(StudentId);
            HttpResponseModel result = handler.GetWithJWT();
            // A null result or a status other than 1 leaves every property and list unchanged,
            // with no message.
            if (result != null && result.ResponseStatus == 1)
            {
                // Deserializing and assigning happen on the UI thread because WPF expects changes
                // to bound ObservableCollections on that thread.
                ucStudentDetail.Dispatcher.Invoke(new Action(() =>
                    {
                        // Data is turned into text and parsed as JSON into StudentInfoModel; a
                        // null model leaves the current values in place.
                        StudentInfoModel model = JsonHelper.ToObject<StudentInfoModel>(result.Data.ToString());
                        if (model != null)
                        {
                            HeadPhoto = model.HeadPhoto;
                            StudentName = model.StudentName;
                            GrowingNo = model.GrowingNo;
                            Sex = model.Sex;
                            Birthday = model.Birthday;
                            // The relation list is replaced only when the response holds at least
                            // one entry; a null or empty list keeps the current items. For
                            // example, with two shown and three returned, the list becomes the
                            // three returned.
                            if (model.RelationList != null && model.RelationList.Count > 0)
                            {
                                RelationList.Clear();
                                foreach (var item in model.RelationList)
                                {
                                    RelationList.Add(item);
                                }
                            }
                            // The class list follows the same rule: cleared and refilled only when
                            // the response has at least one class.
                            if (model.ClassList != null && model.ClassList.Count > 0)
                            {
                                StudentClassList.Clear();
                                foreach (var item in model.ClassList)
                                {
                                    StudentClassList.Add(item);
                                }
                            }
                        }
                    }));
            }
        }
    }
}
