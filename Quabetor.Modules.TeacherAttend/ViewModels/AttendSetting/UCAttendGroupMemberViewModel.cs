/*
 * Manages the member list of one attendance group shown in the UCAttendGroupMember view. It loads
 * the group's teachers from the server, lets the user check rows one at a time or all at once, and
 * adds or removes members through HTTP handlers. The loaded command must run first, because it
 * stores the view whose AttendGroupId, dispatcher and progress bar the loader and every other
 * command use. Loading runs on a background task and passes its results to the UI thread. Add and
 * remove post asynchronously and change the list only after the server reports success, then tell
 * the view how the member count changed through OnGroupMemberChanged.
 */
using IxroVo.ControlLibrary;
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
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    public class UCAttendGroupMemberViewModel : ViewModelBase
    {
        #region 变量

        /// <summary>
        /// Set by the loaded command and null until then, so every other command depends on that
        /// command having run first.
        /// </summary>
        private UCAttendGroupMember ucAttendGroupMember;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Created lazily by TeacherList and never replaced, so bindings keep the same collection;
        /// every change to it is made through the view's dispatcher.
        /// </summary>
        private ObservableCollection<TeacherModel> teacherList = null;
        private bool allSelected;
        #endregion

        #region 属性

        /// <summary>
        /// 老师列表
        /// </summary>
        public ObservableCollection<TeacherModel> TeacherList
        {
            get
            {
                if (teacherList == null)
                {
                    teacherList = new ObservableCollection<TeacherModel>();
                }
                return teacherList;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return allSelected;
            }

            // Raises the change notification on every set, even when the value is unchanged.
            set
            {
                allSelected = value;
                this.RaisePropertyChanged("AllSelected");
            }
        }
        #endregion

        #region 命令

        /// <summary>
        /// 页面加载命令
        /// </summary>
        public ICommand UCAttendGroupMemberLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // The command parameter must be the UCAttendGroupMember view itself; any
                        // other object makes this cast throw.
                        ucAttendGroupMember = (UCAttendGroupMember)x;

                        // Looked up by name in the view's namescope; LoadTeacherListAsync uses it
                        // straight away to show and hide the busy indicator.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucAttendGroupMember.FindName("ixrovoProgressBar");

                        //加载数据
                        this.LoadTeacherListAsync();
                    });
            }
        }

        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(()=> 
                {
                    // Copies the current AllSelected value onto every teacher; on an empty list
                    // the loop does nothing.
                    foreach (var item in TeacherList)
                    {
                        item.IsSelected = AllSelected;
                    }
                });
            }
        }

        /// <summary>
        /// 选择
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // Recomputes the select-all state after one row changes, giving true only
                        // if every teacher is checked; All returns true for an empty list, so with
                        // no teachers the flag becomes true.
                        AllSelected = TeacherList.All(p => p.IsSelected);
                    });
            }
        }

        /// <summary>
        /// 移除命令
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // The parameter is the row's TeacherModel, and the request carries only
                        // that teacher's Id.
                        var model = (TeacherModel)x;
                        // The try block covers the confirmation box and the start of the request;
                        // the result callback runs later, outside this block.
                        try
                        {

                            if (IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "确定要移除所选成员吗?", string.Empty,
                                IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.Yes)
                            {
                                JoinAttendGroupModel param = new JoinAttendGroupModel()
                                {
                                    AttendGroupId = ucAttendGroupMember.AttendGroupId,
                                    TeacherIds = new List<string>() { model.Id }
                                };
                                // The result arrives in a callback, so the list update and the
                                // messages are posted back to the view's dispatcher.
                                new DelTeacherFromAttendGroupHandler().PostWithJWTAsync(param, result =>
                                {
                                    ucAttendGroupMember.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // Success needs both ResponseStatus 1 and a Data value
                                        // that converts to true; a null result, any other status,
                                        // or false Data shows the same failure message and leaves
                                        // the list unchanged.
                                        if (result != null && result.ResponseStatus == 1)
                                        {
                                            if (Convert.ToBoolean(result.Data))
                                            {
                                                TeacherList.Remove(model);
                                                // Tells the view the member count dropped by one.
                                                ucAttendGroupMember.OnGroupMemberChanged(-1);
                                                IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember),"移除成员成功");
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员失败");
                                            }
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员失败");
                                        }
                                    }));

                                });
                            }

                        }
                        catch (Exception ex)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员失败");
                            LogHelper.Error(ex);
                        }

                    });
            }
        }

        /// <summary>
        /// 批量移除命令
        /// </summary>
        public ICommand BatchRemoveCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        try
                        {
                            // ToList takes a snapshot, so the later removal loop walks this copy
                            // rather than a live query over TeacherList, which would fail when the
                            // collection changes during enumeration.
                            var selList = TeacherList.Where(p => p.IsSelected == true).ToList();
                            // ToList never returns null, so only the count matters; with nothing
                            // checked, the user is asked to select members and no request is sent.
                            if (selList != null && selList.Count > 0)
                            {
                                if (IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "确定要移除所选成员吗?", string.Empty,
                                IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.Yes)
                                {
                                    // Every checked teacher's Id goes into one request, so the
                                    // server removes them together.
                                    JoinAttendGroupModel param = new JoinAttendGroupModel()
                                    {
                                        AttendGroupId = ucAttendGroupMember.AttendGroupId,
                                        TeacherIds = selList.Select(p => p.Id).ToList()
                                    };
                                    new DelTeacherFromAttendGroupHandler().PostWithJWTAsync(param, result =>
                                    {
                                        ucAttendGroupMember.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            if (result != null && result.ResponseStatus == 1)
                                            {
                                                if (Convert.ToBoolean(result.Data))
                                                {
                                                    foreach (var item in selList)
                                                    {
                                                        TeacherList.Remove(item);
                                                    }
                                                    // Passes a negative count; for example, three
                                                    // removed teachers give -3.
                                                    ucAttendGroupMember.OnGroupMemberChanged(-selList.Count);
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员成功");
                                                }
                                                else
                                                {
                                                    IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员失败");
                                                }
                                            }
                                            else
                                            {
                                                IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员失败");
                                            }
                                        }));

                                    });
                                }
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "请选择要移除的成员");
                            }
                        }
                        catch (Exception ex)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "移除成员失败");
                            LogHelper.Error(ex);
                        }



                    });
            }
        }

        /// <summary>
        /// 添加命令
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        AddGroupMemberWindow window = new AddGroupMemberWindow();
                        window.Owner = Window.GetWindow(ucAttendGroupMember);
                        // ShowDialog returns true only when the dialog is accepted; cancelling or
                        // closing it sends nothing.
                        if (window.ShowDialog().Value)
                        {
                            // Unlike the remove requests, adding also sends the configured school
                            // Id.
                            JoinAttendGroupModel param = new JoinAttendGroupModel()
                            {
                                AttendGroupId = ucAttendGroupMember.AttendGroupId,
                                TeacherIds = window.SelectedTeachers.Select(p => p.Id).ToList(),
                                SchoolId = IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId
                            };
                            new UpdateTeacherAttendGroupHandler().PostWithJWTAsync(param, result =>
                            {
                                ucAttendGroupMember.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            foreach (var item in window.SelectedTeachers)
                                            {
                                                // Cleared so newly added rows appear unchecked and
                                                // are not included in the next batch removal.
                                                item.IsSelected = false;
                                                TeacherList.Add(item);
                                            }
                                            // Reports the increase; for example, two chosen
                                            // teachers give +2.
                                            ucAttendGroupMember.OnGroupMemberChanged(window.SelectedTeachers.Count);
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "添加成员成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "添加成员失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroupMember), "添加成员失败");
                                    }
                                }));
                            });
                        }
                    });
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 加载老师列表
        /// </summary>
        private void LoadTeacherListAsync()
        {
            // Shown before the task starts; the continuation hides it whether the load succeeds,
            // fails or is cancelled, since a plain ContinueWith runs on every completion state.
            this.ixrovoProgressBar.Visibility = Visibility.Visible;
            // The shared cancellation token only stops the task from starting if it is already
            // cancelled; LoadTeacherList itself does not check it.
            Task.Factory.StartNew(this.LoadTeacherList, IxroVo.CoreLibrary.CoreBase.ConfigBase.CancellationToken.Token).ContinueWith(
                t =>
                {
                    // Invoke is needed because the continuation runs on a thread-pool thread, and
                    // Visibility may only be set on the UI thread.
                    this.ucAttendGroupMember.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// 加载考勤组老师列表
        /// </summary>
        private void LoadTeacherList()
        {
            // A blocking GET that runs on the background thread started by LoadTeacherListAsync,
            // so the UI stays responsive.
            var result = new GetAttendGroupMemberListHandler(ucAttendGroupMember.AttendGroupId).GetWithJWT();
            // On any non-success response the existing list is kept as it is.
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<TeacherModel>>(result.Data.ToString());
                // Dispatcher.Invoke blocks the background thread until the UI thread has replaced
                // the contents, because the bound ObservableCollection must be changed on the
                // thread that owns the view.
                this.ucAttendGroupMember.Dispatcher.Invoke(new Action(() =>
                {
                     // Cleared before refilling so a reload replaces the rows instead of
                     // appending; a null or empty list leaves the group shown as empty.
                     this.TeacherList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            this.TeacherList.Add(item);
                        }
                    }

                }));
            }
        }
        #endregion


    }
}
