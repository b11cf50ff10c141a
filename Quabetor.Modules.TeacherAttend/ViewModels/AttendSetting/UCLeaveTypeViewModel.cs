/*
 * Backs a leave-type settings view. It keeps a bound list of leave-type records, fills it from the
 * server on a background task, and adds, enables, disables and deletes entries through HTTP
 * handlers, showing each outcome in a message box. The Loaded command must run first: it captures
 * the view and its progress bar, which the other commands need to find the owner window and to get
 * back onto the UI thread. Adding posts synchronously, while status changes, deletion and loading
 * run asynchronously and apply their results through the view's Dispatcher.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    public class UCLeaveTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// The view captured by the Loaded command. It is null until then, and is used both as the
        /// message-box owner and as the source of the Dispatcher.
        /// </summary>
        UCLeaveType ucLeaveType;
        IxroVoSprocketProgressBar ixrovoProgressBar;
        ObservableCollection<LeaveTypeModel> leaveTypeList;
        /// <summary>
        /// Created on first read, so bindings never see null. The instance is never replaced, only
        /// cleared and refilled, so the view stays bound to the same collection.
        /// </summary>
        public ObservableCollection<LeaveTypeModel> LeaveTypeList
        {
            get
            {
                if (leaveTypeList == null)
                {
                    leaveTypeList = new ObservableCollection<LeaveTypeModel>();
                }
                return leaveTypeList;
            }
        }
        public ICommand UCLeaveTypeLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of this property. The command
                // parameter must be the UCLeaveType itself, or the cast throws.
                return new RelayCommand<object>(x=>
                {
                    ucLeaveType = (UCLeaveType)x;
                    // Looks the element up by name in the view's name scope. If no element has
                    // that name, this stays null and LoadLeaveTypeListAsync cannot show the bar.
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucLeaveType.FindName("ixrovoProgressBar");
                });
            }
        }
        /// <summary>
        /// 新增请假类型
        /// </summary>
        public ICommand AddLeaveTypeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AddLeaveTypeWindow addLeaveTypeWindow = new AddLeaveTypeWindow();
                    addLeaveTypeWindow.Owner = System.Windows.Window.GetWindow(ucLeaveType);
                    var dialog = addLeaveTypeWindow.ShowDialog();
                    // Only a true dialog result builds and sends a record; cancelling the dialog
                    // does nothing further.
                    if (dialog.Value)
                    {
                        // The client generates the Id and AddDate and marks the record active (1).
                        // IsPublic and the name are read from the dialog's properties after it has
                        // closed.
                        LeaveTypeModel model = new LeaveTypeModel()
                        {
                            Id = Guid.NewGuid().ToString(),
                            AddDate = DateTime.Now,
                            Adder = new DicModel()
                            {
                                Id = ConfigBase.UserId,
                                DicName = ConfigBase.UserName
                            },
                            IsActived = 1,
                            IsPublic = addLeaveTypeWindow.IsPublic,
                            LeaveTypeName = addLeaveTypeWindow.LeaveType,
                            SchoolId = ConfigBase.SchoolId,
                        };
                        // This post is synchronous and runs on the UI thread, so the window does
                        // not respond until the server replies.
                        HttpResponseModel result = new AddLeaveTypeHandler().PostWithJWT(model);
                        if (result != null && result.ResponseStatus == 1)
                        {
                            // Success needs both ResponseStatus 1 and Data converting to true. For
                            // example, status 1 with Data false still shows the failure message
                            // and leaves the list unchanged.
                            bool isOK = Convert.ToBoolean(result.Data);
                            if (isOK)
                            {
                                // Inserted at index 0 so the new entry appears at the top without
                                // a reload.
                                LeaveTypeList.Insert(0, model);
                                IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "新增请假类型成功");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "新增请假类型失败");
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "新增请假类型失败");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 启用请假类型
        /// </summary>
        public ICommand EnableCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    LeaveTypeModel model = (LeaveTypeModel)x;
                    if (IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "确定要将所选请假类型设为正常吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        // IsActived is set on the bound model before the request is sent, and it
                        // is left as set whatever the server replies.
                        model.IsActived = 1;
                        new UpdateLeaveTypeStatusHandler().PostWithJWTAsync(model, (HttpResponseModel result) =>
                        {
                            // The reply is handled through BeginInvoke on the view's Dispatcher,
                            // which queues the message box onto the UI thread without blocking the
                            // callback.
                            ucLeaveType.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    bool isOK = Convert.ToBoolean(result.Data);
                                    if (isOK)
                                    {
                                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "设置成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "设置失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "设置失败");
                                }
                            }));
                        });
                    }
                });
            }
        }
        /// <summary>
        /// 失效请假类型
        /// </summary>
        public ICommand DisEnableCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    LeaveTypeModel model = (LeaveTypeModel)x;
                    if (IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "确定要将所选请假类型设为失效吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        // Same flow as EnableCommand, but writes 0. The model keeps the new value
                        // even when the server reports failure.
                        model.IsActived = 0;
                        new UpdateLeaveTypeStatusHandler().PostWithJWTAsync(model, (HttpResponseModel result) =>
                        {
                            ucLeaveType.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    bool isOK = Convert.ToBoolean(result.Data);
                                    if (isOK)
                                    {
                                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "设置成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "设置失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "设置失败");
                                }
                            }));
                        });
                    }
                });
            }
        }
        /// <summary>
        /// 删除请假类型
        /// </summary>
        public ICommand DelCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    LeaveTypeModel model = (LeaveTypeModel)x;
                    if (IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "确定要删除所选请假类型吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        // Only the record's Id string is posted, not the whole model.
                        new DelLeaveTypeHandler().PostWithJWTAsync(model.Id, (HttpResponseModel result) =>
                        {
                            ucLeaveType.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    bool isOK = Convert.ToBoolean(result.Data);
                                    if (isOK)
                                    {
                                        // Removes the parameter object from the list. If it is not
                                        // found, Remove returns false and nothing changes.
                                        LeaveTypeList.Remove(model);
                                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "删除成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "删除失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucLeaveType), "删除失败");
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 异步加载请假类型集合
        /// </summary>
        public void LoadLeaveTypeListAsync()
        {
            // Needs the Loaded command to have run first, since ixrovoProgressBar and ucLeaveType
            // are only assigned there and are null before it.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            // LoadLeaveTypeList runs on a thread-pool task tied to the shared cancellation token.
            // The continuation runs whether the load finishes, throws or is cancelled, so the bar
            // is hidden in every case.
            Task.Factory.StartNew(LoadLeaveTypeList, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                // Dispatcher.Invoke blocks the continuation thread until the UI thread has hidden
                // the bar.
                ucLeaveType.Dispatcher.Invoke((Action)(() =>
                {
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                }));
            });
        }
        /// <summary>
        /// 加载请假类型集合
        /// </summary>
        void LoadLeaveTypeList()
        {
            GetLeaveTypeListHandler handler = new GetLeaveTypeListHandler(ConfigBase.SchoolId);
            // A blocking GET, which runs here on the background task rather than the UI thread.
            HttpResponseModel result = handler.GetWithJWT();
            // On a null or failed response, the existing list is left as it was.
            if (result != null && result.ResponseStatus == 1)
            {
                // Deserializes on the background thread. Only the collection update is moved to
                // the UI thread, because a collection bound to the view must be changed on its
                // Dispatcher thread.
                List<LeaveTypeModel> leaveTypes = JsonHelper.ToObject<List<LeaveTypeModel>>(result.Data.ToString());
                ucLeaveType.Dispatcher.Invoke((Action)(() =>
                {
                    // Clearing and then adding replaces the contents wholesale. For example, a
                    // server list of three items leaves exactly three rows in server order, and
                    // any entries inserted locally since the last load are dropped.
                    LeaveTypeList.Clear();
                    foreach (var leaveType in leaveTypes)
                    {
                        LeaveTypeList.Add(leaveType);
                    }
                }));
            }
        }
    }
}
