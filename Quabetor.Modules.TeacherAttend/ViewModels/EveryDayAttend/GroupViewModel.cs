/*
 * Backs a dialog for choosing an attendance group. GroupWindowLoadedCommand stores the window and
 * loads the groups on a background task, then refills AttendGroupList on the dispatcher with a
 * leading entry that has an empty Id, followed by the server's groups. OKCommand passes the first
 * selected entry to the window and closes it with a true result, or shows a message when nothing
 * is selected.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeacherAttend.Views.EveryDayAttend;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.EveryDayAttend
{
    /// <summary>
    /// 切换考勤组
    /// </summary>
    public class GroupViewModel : ViewModelBase
    {
        #region 成员
        /// <summary>
        /// Null until the loaded command runs; CloseCommand and OKCommand need it to be set.
        /// </summary>
        private GroupWindow groupWindow;

        private ObservableCollection<DicModel> attendGroupList;
        #endregion

        #region 属性
        /// <summary>
        /// 考勤组列表
        /// </summary>
        public ObservableCollection<DicModel> AttendGroupList
        {
            get
            {
                if (attendGroupList == null)
                {
                    attendGroupList = new ObservableCollection<DicModel>();
                }
                return attendGroupList;
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 考勤组窗口已加载
        /// </summary>
        public ICommand GroupWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The command parameter must be the GroupWindow itself; any other object makes
                    // the cast throw.
                    groupWindow = (GroupWindow)x;

                    // The HTTP load runs on a thread-pool task so the window stays responsive; the
                    // task is not awaited.
                    Task.Factory.StartNew(LoadAttendGroupList);
                });
            }
        }

        /// <summary>
        /// 关闭事件
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() => {

                    groupWindow.DialogResult = false;
                });
            }
        }

        /// <summary>
        /// 确定事件
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() => {

                    // If more than one entry is marked, the first in list order is used.
                    var selectedAttendGroup = AttendGroupList.FirstOrDefault((p) => { return p.IsSelected; });

                    if (selectedAttendGroup != null)
                    {
                        // Assigned before DialogResult, so the choice is on the window by the time
                        // the dialog closes.
                        groupWindow.SelectedAttendGroup = selectedAttendGroup;

                        groupWindow.DialogResult = true;
                    }
                    else
                    {
                        IxroVoMessageBox.Show(groupWindow, "请选择考勤组");
                    }
                    
                });
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 加载考勤组
        /// </summary>
        private void LoadAttendGroupList()
        {
            GetAttendGroupListForFilterHandler getAttendGroupListForFilterHandler =
                new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, false);

            // A null response or a status other than 1 leaves the list empty, so OKCommand can
            // only show its message.
            HttpResponseModel httpResponseModel = getAttendGroupListForFilterHandler.GetWithJWT();

            if (httpResponseModel != null
                && httpResponseModel.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<DicModel>>(httpResponseModel.Data.ToString());
                
                // AttendGroupList is bound to the view, so it is refilled on the dispatcher.
                groupWindow.Dispatcher.Invoke(new Action(() => {

                    AttendGroupList.Clear();

                    // The entry with an empty Id always comes first, even when the server returns
                    // no groups, so after a successful load the list always has at least one
                    // choice.
                    AttendGroupList.Add(new HttpRequest.Models.DicModel { Id = string.Empty, DicName = "不分组" });

                    if (result != null && result.Count > 0)
                    {
                        foreach (var item in result)
                        {
                            AttendGroupList.Add(item);
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
