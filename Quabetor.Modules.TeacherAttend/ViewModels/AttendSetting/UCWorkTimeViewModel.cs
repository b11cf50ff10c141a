/*
 * View model for the work-shift list control: it loads the school's shifts, tracks their
 * selection, and handles add, edit, enable and disable (single and batch) and delete against the
 * server. The loaded command captures the control and its progress bar and starts a background
 * load. All other commands use the captured control to find the owner window for their dialogs and
 * message boxes, and to reach its dispatcher. Add and edit open a modal edit window and post
 * synchronously on the UI thread once it returns true. Status changes and delete post with
 * PostWithJWTAsync and show their result through Dispatcher.BeginInvoke. Apart from the list load,
 * a response counts as success only when it is not null, ResponseStatus is 1 and Data converts to
 * true.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    public class UCWorkTimeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by UCWorkTimeLoadedCommand; every other command calls Window.GetWindow or
        /// Dispatcher on it, so that command must run first.
        /// </summary>
        private UCWorkTime ucWorkTime;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Created lazily so the bound list exists before any data loads.
        /// </summary>
        private ObservableCollection<WorkTimeModel> workTimeList;
        /// <summary>
        /// 班次列表
        /// </summary>
        public ObservableCollection<WorkTimeModel> WorkTimeList
        {
            get
            {
                if (workTimeList == null)
                {
                    workTimeList = new ObservableCollection<WorkTimeModel>();
                }
                return workTimeList;
            }
        }

        /// <summary>
        /// Defaults to false; SelectCommand recomputes it after a single checkbox changes, and
        /// AllSelectedCommand pushes it onto every item.
        /// </summary>
        private bool allSelected;
        /// <summary>
        /// 是否全部选中
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return allSelected;
            }
            set
            {
                allSelected = value;
                RaisePropertyChanged("AllSelected");
            }
        }

        /// <summary>
        /// 页面加载完成命令
        /// </summary>
        public ICommand UCWorkTimeLoadedCommand
        {
            get
            {
                // x must be the UCWorkTime control from the view's loaded event, or the cast
                // throws.
                return new RelayCommand<object>(x =>
                    {
                        ucWorkTime = (UCWorkTime)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucWorkTime.FindName("ixrovoProgressBar");
                        // The load is started only after both fields are set, because it shows the
                        // progress bar and uses the control's dispatcher.
                        LoadWorkTimeListAsync();
                    });
            }
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        foreach (var item in WorkTimeList)
                        {
                            // Applies to every shift, whatever its IsValid value.
                            item.IsSelected = AllSelected;
                        }
                    });
            }
        }

        /// <summary>
        /// 选中命令
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // True when every shift is selected, and also when the list is empty,
                        // since All over no items returns true.
                        AllSelected = WorkTimeList.All(p => p.IsSelected);
                    });
            }

        }

        /// <summary>
        /// 新建班次命令
        /// </summary>
        public ICommand AddWorkTimeCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        EditWorkTimeWindow window = new EditWorkTimeWindow();
                        // The title comes from the application resource "AddWorkTime";
                        // window.WorkTime holds the shift entered in the dialog.
                        window.Title = Application.Current.Resources["AddWorkTime"].ToString();
                        window.Owner = Window.GetWindow(ucWorkTime);
                        // ShowDialog returns a nullable bool; the post happens only when the
                        // dialog sets DialogResult to true.
                        if (window.ShowDialog().Value)
                        {
                            AddWorkTimeHandler handler = new AddWorkTimeHandler();
                            // Posts on the UI thread, so the control does not respond until the
                            // server answers.
                            HttpResponseModel result = handler.PostWithJWT(window.WorkTime);
                            if (result != null && result.ResponseStatus == 1)
                            {
                                if (Convert.ToBoolean(result.Data))
                                {
                                    // On success the new shift goes to the top of the local list
                                    // without reloading from the server.
                                    WorkTimeList.Insert(0, window.WorkTime);
                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "新增班次成功");
                                }
                                else
                                {
                                    // The server answered status 1 but reported false in Data.
                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "新增班次失败");
                                }
                            }
                            else
                            {
                                // A null response or a status other than 1 takes this branch.
                                IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "新增班次失败");
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// 修改班次命令
        /// </summary>
        public ICommand UpdateWorkTimeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // The edit window is given the clicked shift; x must be a WorkTimeModel.
                        EditWorkTimeWindow window = new EditWorkTimeWindow((WorkTimeModel)x);
                        window.Title = "修改班次";
                        window.Owner = Window.GetWindow(ucWorkTime);
                        if (window.ShowDialog().Value)
                        {
                            UpdateWorkTimeHandler handler = new UpdateWorkTimeHandler();
                            // Same synchronous post as add; this command does not touch
                            // WorkTimeList after the call.
                            HttpResponseModel result = handler.PostWithJWT(window.WorkTime);
                            if (result != null && result.ResponseStatus == 1)
                            {
                                if (Convert.ToBoolean(result.Data))
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "修改班次成功");
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "修改班次失败");
                                }
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "修改班次失败");
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// 设置为正常命令
        /// </summary>
        public ICommand EnableWorkTimeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        WorkTimeModel attendWorkTime = (WorkTimeModel)x;
                        // Nothing is sent unless the user confirms with OK.
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "确定要将所选班次设为正常吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning) == IxroVoMessageBoxResult.OK)
                        {
                            // IsValid 1 marks the shift normal; it is set on the local model
                            // before the request and is not reset if the request fails.
                            attendWorkTime.IsValid = 1;
                            List<WorkTimeModel> worktimeList = new List<WorkTimeModel>();
                            // The status endpoint takes a list, so the single shift is wrapped in
                            // a one-item list.
                            worktimeList.Add(attendWorkTime);
                            UpdateWorkTimeStatusHandler handler = new UpdateWorkTimeStatusHandler();
                            // The callback's thread is not fixed here, so its message box is
                            // posted to the UI thread with BeginInvoke, which does not wait.
                            handler.PostWithJWTAsync(worktimeList, (result) =>
                                {
                                    ucWorkTime.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                            }
                                        }));
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// 设置为失效命令
        /// </summary>
        public ICommand DisEnableWorkTimeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // x must be a WorkTimeModel; this follows the same flow as enable but with
                        // IsValid 0.
                        WorkTimeModel attendWorkTime = (WorkTimeModel)x;
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "确定要将所选班次设为失效吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning) == IxroVoMessageBoxResult.OK)
                        {
                            // IsValid 0 marks the shift as invalid, and the change stays on the
                            // local model even if the request fails.
                            attendWorkTime.IsValid = 0;
                            List<WorkTimeModel> worktimeList = new List<WorkTimeModel>();
                            worktimeList.Add(attendWorkTime);
                            UpdateWorkTimeStatusHandler handler = new UpdateWorkTimeStatusHandler();
                            // The result is shown on the UI thread through BeginInvoke, as with
                            // enable.
                            handler.PostWithJWTAsync(worktimeList, (result) =>
                                {
                                    ucWorkTime.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                            }
                                        }));
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// 批量设置为正常命令
        /// </summary>
        public ICommand BatchEnableWorkTimeCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Only checked shifts are sent; with none checked, the user is prompted
                        // and no request is made.
                        List<WorkTimeModel> worktimeList = WorkTimeList.Where(p => p.IsSelected).ToList();
                        if (worktimeList.Count > 0)
                        {
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "确定要将所选班次设为正常吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning) == IxroVoMessageBoxResult.OK)
                            {
                                // Every selected shift gets IsValid 1 locally, and all of them go
                                // in one request, so a single result covers the whole batch.
                                worktimeList.ForEach(p =>
                                    {
                                        p.IsValid = 1;
                                    });
                                UpdateWorkTimeStatusHandler handler = new UpdateWorkTimeStatusHandler();
                                // The response is shown in one message for the whole batch.
                                handler.PostWithJWTAsync(worktimeList, (result) =>
                                    {
                                        ucWorkTime.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                if (result != null && result.ResponseStatus == 1)
                                                {
                                                    if (Convert.ToBoolean(result.Data))
                                                    {
                                                        IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置成功");
                                                    }
                                                    else
                                                    {
                                                        IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                                    }
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                                }
                                            }));
                                    });
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "请选择班次");
                        }
                    });
            }
        }

        /// <summary>
        /// 批量设置为失效命令
        /// </summary>
        public ICommand BatchDisEnableWorkTimeCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Same as batch enable, but the selected shifts are set to IsValid 0.
                        List<WorkTimeModel> worktimeList = WorkTimeList.Where(p => p.IsSelected).ToList();
                        if (worktimeList.Count > 0)
                        {
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "确定要将所选班次设为失效吗?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning) == IxroVoMessageBoxResult.OK)
                            {
                                // Set locally before sending; a failed request leaves these values
                                // changed.
                                worktimeList.ForEach(p =>
                                    {
                                        p.IsValid = 0;
                                    });
                                UpdateWorkTimeStatusHandler handler = new UpdateWorkTimeStatusHandler();
                                // One request carries the whole batch.
                                handler.PostWithJWTAsync(worktimeList, (result) =>
                                {
                                    ucWorkTime.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (result != null && result.ResponseStatus == 1)
                                        {
                                            if (Convert.ToBoolean(result.Data))
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置成功");
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                            }
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "设置失败");
                                        }
                                    }));
                                });
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), "请选择班次");
                        }
                    });
            }
        }

        /// <summary>
        /// 删除班次命令
        /// </summary>
        public ICommand DelWorkTimeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // x must be the WorkTimeModel of the row being deleted.
                        WorkTimeModel model = (WorkTimeModel)x;
                        try
                        {
                            // The prompt text is the "IsDeleteWorkTime" resource followed by a
                            // question mark.
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), Application.Current.Resources["IsDeleteWorkTime"].ToString() + "?", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning) == IxroVoMessageBoxResult.OK)
                            {
                                DelWorkTimeHandler handler = new DelWorkTimeHandler();
                                // Only the shift's Id is sent.
                                handler.PostWithJWTAsync(model.Id, (result) =>
                                    {
                                        ucWorkTime.Dispatcher.BeginInvoke(new Action(() =>
                                           {
                                               if (result != null && result.ResponseStatus == 1)
                                               {
                                                   if (Convert.ToBoolean(result.Data))
                                                   {
                                                       // The row is removed from the list only after the
                                                       // server confirms the delete.
                                                       WorkTimeList.Remove(model);
                                                   }
                                                   else
                                                   {
                                                       // The failure text comes from the
                                                       // "DeleteWorkTimeFail" resource.
                                                       IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), Application.Current.Resources["DeleteWorkTimeFail"].ToString());
                                                   }
                                               }
                                               else
                                               {
                                                   IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), Application.Current.Resources["DeleteWorkTimeFail"].ToString());
                                               }
                                           }));
                                    });
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches only exceptions thrown while the command runs (resource
                            // lookup, the prompt, starting the request); an exception inside the
                            // BeginInvoke callback runs later on the dispatcher and is not caught
                            // here.
                            IxroVoMessageBox.Show(Window.GetWindow(ucWorkTime), Application.Current.Resources["DeleteWorkTimeFail"].ToString());
                            LogHelper.Error(ex);
                        }
                    });
            }
        }

        #region 组件逻辑
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadWorkTimeListAsync()
        {
            // Shown on the UI thread before the task starts; the continuation hides it again.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // If ConfigBase's token is already cancelled, LoadWorkTimeList does not run, but the
            // continuation still runs and hides the progress bar.
            System.Threading.Tasks.Task.Factory.StartNew(LoadWorkTimeList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    // The continuation runs on a pool thread, so it uses Invoke to reach the UI,
                    // and this waits until the bar is collapsed.
                    ucWorkTime.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// 加载班次列表
        /// </summary>
        private void LoadWorkTimeList()
        {
            GetWorkTimeListHandler handler = new GetWorkTimeListHandler(ConfigBase.SchoolId);
            // Synchronous call, made from the background task started in LoadWorkTimeListAsync.
            HttpResponseModel result = handler.GetWithJWT();
            // Unlike the commands, only the status is checked here; a failed response leaves the
            // current list unchanged.
            if (result != null && result.ResponseStatus == 1)
            {
                // Data carries the shift list as JSON text.
                List<WorkTimeModel> list = JsonHelper.ToObject<List<WorkTimeModel>>(result.Data.ToString());
                ucWorkTime.Dispatcher.Invoke(new Action(() =>
                    {
                        // The list is cleared and refilled on the UI thread because WorkTimeList
                        // is bound to the view.
                        WorkTimeList.Clear();
                        foreach (WorkTimeModel item in list)
                        {
                            WorkTimeList.Add(item);
                        }
                    }));
            }
        }
        #endregion
    }
}
