/*
 * Keeps the school's attendance groups in one observable collection, filled by a background load
 * whose results are copied onto the UI thread. Add and edit both open the group edit dialog, build
 * the same request model from its values, and reload the whole list when the server answers with
 * status 1 and a true Data. Delete removes the row locally instead of reloading. The member
 * command opens a member view for one group and keeps that row's member count in step through the
 * view's change event. The commands and the load method all depend on the view and progress bar
 * stored by the loaded command.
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
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    /// <summary>
    /// View model for the attendance group tab; the list is loaded when the tab is selected, not
    /// when the view loads.
    /// </summary>
    public class UCAttendGroupViewModel : ViewModelBase
    {
        #region 变量

        /// <summary>
        /// Set only by the loaded command; dialog owners, dispatcher calls and the sub-window
        /// request all go through it.
        /// </summary>
        private UCAttendGroup ucAttendGroup;
        /// <summary>
        /// Found by name when the view loads; made visible before each list load and collapsed when
        /// the load task ends.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Created on first read and afterwards only cleared and refilled, never replaced, so
        /// bindings keep pointing at the same collection.
        /// </summary>
        private ObservableCollection<AttendGrouplistModel> attendGroupList = null;
        #endregion

        #region 属性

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
        #endregion

        #region 命令

        /// <summary>
        /// 页面加载命令
        /// </summary>
        public ICommand UCAttendGroupLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the property.
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // The cast throws if the command parameter is anything other than a
                        // UCAttendGroup.
                        ucAttendGroup = (UCAttendGroup)x;
                        // Only stores the view and progress bar; loading is left to the tab
                        // selection handler in UCAttendSettingViewModel.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucAttendGroup.FindName("ixrovoProgressBar");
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
                        // Created without an id, unlike edit, which passes the chosen group's id.
                        EditAttendGroupWindow window = new EditAttendGroupWindow();
                        // The owner makes the dialog modal over the window that hosts this view.
                        window.Owner = Window.GetWindow(ucAttendGroup);
                        // ShowDialog returns a nullable bool; Value is true only when the dialog
                        // was confirmed, and false on cancel or close.
                        if (window.ShowDialog().Value)
                        {
                            // The new group's id is generated here as a GUID and sent with the
                            // request; the other fields come straight from the dialog.
                            AddAttendGroupModel param = new AddAttendGroupModel()
                            {
                                AttendGroupName = window.AttendGroupName,
                                GroupLeader = window.SelectedGroupLeaders,
                                Id = Guid.NewGuid().ToString(),
                                IsWorkInHoliday = window.IsWorkInHoliday,
                                LoopRule = window.LoopRule,
                                SchoolId = IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId,
                                WorkTimeLoop = window.SelectedWorkTimes
                            };
                            new AddAttendGroupHandler().PostWithJWTAsync(param, result =>
                            {
                                // Invoke blocks the request thread until the UI work is done; the
                                // reload it starts runs in the background itself.
                                ucAttendGroup.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Success needs both status 1 and a Data that converts to
                                    // true; a null result, any other status or a false Data all
                                    // show the failure message and leave the list unchanged.
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        // Convert.ToBoolean turns a null Data into false, so that
                                        // case takes the failure branch.
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            // The whole list is reloaded after a successful add,
                                            // so server-side fields of the new group show up.
                                            this.LoadAttendGroupListAsync();
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "新增失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "新增失败");
                                    }
                                }));
                            });
                        }
                    });
            }
        }

        /// <summary>
        /// 编辑命令
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        var model = (AttendGrouplistModel)x;
                        // The row's id goes to the dialog, and the same id is sent back in the
                        // request, so the server updates this group rather than adding one.
                        EditAttendGroupWindow window = new EditAttendGroupWindow(model.Id);
                        window.Owner = Window.GetWindow(ucAttendGroup);
                        if (window.ShowDialog().Value)
                        {
                            // Same model as add; only Id differs, taken from the row instead of a
                            // new GUID, and the update handler is used.
                            AddAttendGroupModel param = new AddAttendGroupModel()
                            {
                                AttendGroupName = window.AttendGroupName,
                                GroupLeader = window.SelectedGroupLeaders,
                                Id = model.Id,
                                IsWorkInHoliday = window.IsWorkInHoliday,
                                LoopRule = window.LoopRule,
                                SchoolId = IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId,
                                WorkTimeLoop = window.SelectedWorkTimes
                            };
                            new UpdateAttendGroupHandler().PostWithJWTAsync(param, result =>
                            {
                                ucAttendGroup.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            // The reload replaces every row object with freshly
                                            // parsed ones, so the edited row shows the values the
                                            // server now holds.
                                            this.LoadAttendGroupListAsync();
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "修改失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "修改失败");
                                    }
                                }));
                            });
                        }
                    });
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DelCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // The row instance is captured so the same object can be removed when the
                        // response arrives.
                        var model = (AttendGrouplistModel)x;
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "确定要删除所选考勤组吗?", string.Empty,
                 IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.Yes)
                        {

                            // Only the id is sent; the row is removed locally on success and
                            // nothing is reloaded.
                            new DelAttendGroupHandler().PostWithJWTAsync(model.Id, result =>
                            {
                                // BeginInvoke queues the UI work and lets the callback return at
                                // once, unlike the Invoke used by add and edit.
                                ucAttendGroup.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            // If the item is no longer in the list, for example
                                            // after a reload in between, Remove changes nothing,
                                            // yet the success message still shows.
                                            this.AttendGroupList.Remove(model);
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "删除成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "删除失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucAttendGroup), "删除失败");
                                    }
                                }));
                            });

                        }
                    });
            }
        }

        /// <summary>
        /// 成员命令
        /// </summary>
        public ICommand GroupMemberCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // The parameter is the clicked row; the cast throws for any other type.
                        var attendGroupModel = (AttendGrouplistModel)x;
                        // A fresh member view is created on each click, carrying this group's id.
                        UCAttendGroupMember ucAttendGroupMember = new UCAttendGroupMember(attendGroupModel.Id);
                        // Each member change adds its signed delta to this row's count, so the
                        // grid updates without a reload.
                        ucAttendGroupMember.GroupMemberChanged += (sender, e) =>
                        {
                            // e is a signed delta: removing three members gives -3, taking a count
                            // of 10 to 7; adding two gives +2.
                            attendGroupModel.MemberCount += e;
                        };
                        // The view raises its own event to open the member view, titled with the
                        // group name.
                        ucAttendGroup.OnOpenSubWindow(ucAttendGroupMember, attendGroupModel.AttendGroupName);
                    });
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 加载考勤组列表
        /// </summary>
        public void LoadAttendGroupListAsync()
        {
            // Called from tab selection and after add or edit; a call before the loaded command
            // has run would throw on the null progress bar.
            this.ixrovoProgressBar.Visibility = Visibility.Visible;
            // The shared token only prevents the task from starting; once LoadAttendGroupList runs
            // it completes. The continuation runs whether the load succeeds, throws or is
            // cancelled, so the bar is always hidden.
            Task.Factory.StartNew(this.LoadAttendGroupList, IxroVo.CoreLibrary.CoreBase.ConfigBase.CancellationToken.Token).ContinueWith(
                t =>
                {
                    // The continuation runs on a pool thread, so the progress bar change is
                    // marshalled back to the UI thread.
                    this.ucAttendGroup.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// 加载考勤组列表
        /// </summary>
        private void LoadAttendGroupList()
        {
            // Groups are fetched for the configured school only.
            var result = new GetAttendGroupListHandler(IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId).GetWithJWT();
            // On a null result or another status the current list is kept rather than cleared, and
            // no message is shown.
            if (result != null && result.ResponseStatus == 1)
            {
                // Parsing happens on the background thread, so only the collection changes run on
                // the UI thread.
                var list = JsonHelper.ToObject<List<AttendGrouplistModel>>(result.Data.ToString());
                this.ucAttendGroup.Dispatcher.Invoke(new Action(() =>
                {
                    // Cleared even when the parsed list is null or empty, so a successful empty
                    // response empties the grid; the clear and every add run in the same UI call,
                    // so the view never sees a half-built list.
                    this.AttendGroupList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            // Each Add raises its own collection change notification.
                            this.AttendGroupList.Add(item);
                        }
                    }

                }));
            }
        }
        #endregion
    }
}
