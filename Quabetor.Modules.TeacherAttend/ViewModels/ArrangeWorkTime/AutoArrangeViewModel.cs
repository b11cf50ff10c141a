/*
 * View model for a dialog that auto-arranges work time for chosen attendance groups over a date
 * range. The window's loaded command captures the window and its progress bar, then loads the
 * school's groups on a background task and preselects every group that has members. OK checks that
 * at least one group is selected and that the dates are in order. A BackgroundWorker then sends an
 * arrange request and, if that succeeds, an update request for each group in turn, and reports the
 * group's index so the UI thread can clear that group's flags. Every other command uses the
 * captured window, so the loaded command must run first.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.ArrangeWorkTime
{
    public class AutoArrangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by AutoArrangeWindowLoadedCommand; OK, cancel and the list loader all
        /// dereference it.
        /// </summary>
        private AutoArrangeWindow autoArrangeWindow;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Created lazily so bindings get a live collection before the server list arrives.
        /// </summary>
        private ObservableCollection<AttendGrouplistModel> attendGroupList;
        /// <summary>
        /// 考勤组列表
        /// </summary>
        public ObservableCollection<AttendGrouplistModel> AttendGroupList
        {
            get
            {
                if (attendGroupList == null)
                {
                    attendGroupList = new ObservableCollection<AttendGrouplistModel>();
                }
                return attendGroupList;
            }
        }
        /// <summary>
        /// Starts true to match the load, which preselects every group that has members.
        /// </summary>
        private bool allSelected = true;
        private DateTime startDate;
        /// <summary>
        /// 安排日期
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        private DateTime endDate;
        /// <summary>
        /// 截止日期
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// 是否全选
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
        /// 页面加载命令
        /// </summary>
        public ICommand AutoArrangeWindowLoadedCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand; x must be the
                // AutoArrangeWindow, or the cast throws.
                return new RelayCommand<object>(x =>
                    {
                        autoArrangeWindow = (AutoArrangeWindow)x;
                        // The element is looked up by name in the window; Init's continuation
                        // hides it once loading ends.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)autoArrangeWindow.FindName("ixrovoProgressBar");
                        Init();
                    });
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                   {
                       // Setting DialogResult on a modal window closes it, and ShowDialog returns
                       // false to the caller.
                       autoArrangeWindow.DialogResult = false;
                   });
            }
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Snapshot of the selected groups; the worker and the progress handler
                        // index into this list, not into AttendGroupList.
                        List<AttendGrouplistModel> attendGroupList = AttendGroupList.Where(p => p.IsSelected).ToList();
                        if (attendGroupList == null || attendGroupList.Count == 0)
                        {
                            IxroVoMessageBox.Show(autoArrangeWindow, "请选择考勤组");
                            return;
                        }
                        // Equal start and end dates pass; only an end date before the start date
                        // is rejected.
                        if (EndDate < StartDate)
                        {
                            IxroVoMessageBox.Show(autoArrangeWindow, "请选择合适的起止日期");
                            return;
                        }
                        // Blocks a second run while the worker is busy; it is re-enabled only when
                        // the run completes without error.
                        autoArrangeWindow.btnOK.IsEnabled = false;
                        foreach (AttendGrouplistModel attendGroup in attendGroupList)
                        {
                            attendGroup.IsDoing = true;
                        }
                        BackgroundWorker bgWorker = new BackgroundWorker();
                        bgWorker.WorkerReportsProgress = true;

                        bgWorker.DoWork += (sender, e) =>
                        {
                            // Runs on a worker thread and handles groups one after another, so
                            // each HTTP call blocks only this loop.
                            for (Int32 i = 0; i < attendGroupList.Count; i++)
                            {
                                AttendGrouplistModel model = attendGroupList[i];
                                AutoArrangeWorkTimeModel arrangeModel = new AutoArrangeWorkTimeModel()
                                {
                                    AttendGroupId = model.Id,
                                    EndDate = this.EndDate,
                                    StartDate = this.StartDate
                                };
                                AutoArrangeWorkTimeHandler handler = new AutoArrangeWorkTimeHandler();
                                HttpResponseModel result = handler.PostWithJWT(arrangeModel);
                                // The update request is sent only when the arrange call returns
                                // status 1 and Data converts to true; a group that fails either
                                // call reports nothing and keeps IsDoing and IsSelected set.
                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                {
                                    UpdateTeacherAttendHandler updateHandler = new UpdateTeacherAttendHandler();
                                    HttpResponseModel updateResult = updateHandler.PostWithJWT(arrangeModel);
                                    if (updateResult != null && updateResult.ResponseStatus == 1 && Convert.ToBoolean(updateResult.Data))
                                    {
                                        // The loop index is passed as ProgressPercentage rather
                                        // than a percentage: for the third selected group, 2 is
                                        // reported.
                                        bgWorker.ReportProgress(i);
                                    }
                                }
                            }
                        };
                        bgWorker.ProgressChanged += (sender, e) =>
                        {
                            // Runs on the UI thread that started the worker; e.g. progress 2 maps
                            // back to attendGroupList[2].
                            AttendGrouplistModel model = attendGroupList[e.ProgressPercentage];
                            model.IsDoing = false;
                            model.IsSelected = false;
                        };
                        bgWorker.RunWorkerCompleted += (sender, e) =>
                        {
                            // An exception thrown in DoWork arrives here as e.Error, and the
                            // dialog then stays open with OK disabled; groups that failed a
                            // request do not count as an error, so the dialog still closes with
                            // true.
                            if (!e.Cancelled && e.Error == null)
                            {
                                autoArrangeWindow.btnOK.IsEnabled = true;
                                autoArrangeWindow.DialogResult = true;
                            }
                        };
                        //开始
                        bgWorker.RunWorkerAsync();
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
                        foreach (var item in AttendGroupList)
                        {
                            // Groups with no members are never changed by select-all, which
                            // matches how the load preselects.
                            if (item.MemberCount > 0)
                            {
                                item.IsSelected = AllSelected;
                            }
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
                        // True only when every group with members is selected; if no group has
                        // members, All returns true.
                        AllSelected = AttendGroupList.Where(p => p.MemberCount > 0).All(p => p.IsSelected);
                    });
            }

        }

        /// <summary>
        /// 加载考勤组列表
        /// </summary>
        private void Init()
        {
            // The load runs off the UI thread; the continuation runs even if the load throws, so
            // the progress bar is always hidden, marshalled back through the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(LoadAttendGroupList)
                .ContinueWith(t =>
                {
                    autoArrangeWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
        }

        private void LoadAttendGroupList()
        {
            GetAttendGroupListHandler handler = new GetAttendGroupListHandler(ConfigBase.SchoolId);
            // Synchronous call, safe here because Init runs this method on a background task.
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Data carries the JSON text of the list; the collection is filled through the
                // dispatcher because it is bound to the UI.
                List<AttendGrouplistModel> list = JsonHelper.ToObject<List<AttendGrouplistModel>>(result.Data.ToString());
                autoArrangeWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        // Runs only on a status-1 response, so a failed request leaves the current
                        // list as it was.
                        AttendGroupList.Clear();
                        if (list != null && list.Count > 0)
                        {
                            foreach (AttendGrouplistModel item in list)
                            {
                                // Preselects only groups with at least one member.
                                item.IsSelected = item.MemberCount > 0;
                                AttendGroupList.Add(item);
                            }
                        }
                    }));
            }
        }
    }
}
