/*
 * Hosts the attendance settings tabs. When the view loads, it keeps the view models of the shift,
 * leave type and attendance group child controls, and reloads the matching child's data each time
 * its tab is selected. It also forwards the attendance group control's OpenSubWindow event to the
 * host view.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.Modules.TeacherAttend.Views.AttendSetting;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendSetting
{
    public class UCAttendSettingViewModel : ViewModelBase
    {
        #region 变量

        private UCAttendSetting ucAttendSetting;

        private UCWorkTimeViewModel ucWorkTimeVM;

        private UCLeaveTypeViewModel ucLeaveTypeVM;

        private UCAttendGroupViewModel ucAttendGroupVM;
        #endregion

        #region 命令

        /// <summary>
        /// 页面加载命令
        /// </summary>
        public ICommand UCAttendSettingLoadCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        ucAttendSetting = (UCAttendSetting)x;
                        this.ucWorkTimeVM = (UCWorkTimeViewModel)ucAttendSetting.ucWorkTime.DataContext;
                        this.ucLeaveTypeVM = (UCLeaveTypeViewModel)ucAttendSetting.ucLeaveType.DataContext;
                        this.ucAttendGroupVM = (UCAttendGroupViewModel)ucAttendSetting.ucAttendGroup.DataContext;
                        // The handler uses the three cached view models, so they are set before it
                        // is attached.
                        ucAttendSetting.tc.SelectionChanged += Tc_SelectionChanged;
                        //注册打开弹出框事件
                        ucAttendSetting.ucAttendGroup.OpenSubWindow += ucAttendSetting.OnOpenSubWindow;
                    });
            }
        }

        private void Tc_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that also bubbles up from lists and combo boxes
            // inside a tab; checking the source keeps those selections from triggering reloads.
            if (e.Source is TabControl)
            {
                if (e.AddedItems.Count > 0)
                {
                    var tab = (e.AddedItems[0] as TabItem);
                    // Tabs are matched by their exact header text, so renaming a header stops its
                    // reload, and a tab with any other header loads nothing.
                    if (tab.Header.ToString() == "班次设置")
                    {
                        ucWorkTimeVM.LoadWorkTimeListAsync();
                    }
                    else if (tab.Header.ToString() == "考勤组管理")
                    {
                        ucAttendGroupVM.LoadAttendGroupListAsync();
                    }
                    else if (tab.Header.ToString() == "请假类型管理")
                    {
                        ucLeaveTypeVM.LoadLeaveTypeListAsync();
                    }
                }

            }
        }
        #endregion
    }
}
