/*
 * Backs a WPF view that lists overtime or business-trip records, chosen by the view's DataType (0
 * for overtime, any other value for trips), filtered by department, class, attendance group and a
 * search key, with paging. The loaded command captures the view and its named controls, hooks the
 * combo-box and pager events, then Init runs on a background task and fetches the three filter
 * lists, the record count and the first page, one after another. HTTP calls run off the UI thread,
 * and changes to bound collections and properties go back through the view's Dispatcher. Filter
 * changes, searches and additions reload from page one, while page changes refetch only the
 * current page once loading has finished.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Views.AttendStatistics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeacherAttend.ViewModels.AttendStatistics
{
    /// <summary>
    ///UCOvertimeRecordViewModel
    /// </summary>
    public class UCOvertimeRecordViewModel : ViewModelBase
    {
        #region 全局变量

        /// <summary>
        /// 页面
        /// </summary>
        UCOvertimeRecord ucOvertimeRecord;

        /// <summary>
        /// 进度条
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Pager found by name when the view loads; its PageChanged event updates currentPageIndex
        /// and, once loading has finished, refetches that page.
        /// </summary>
        IxroVoPageControl ixrovoPageControl;

        /// <summary>
        /// 是否加载完成
        /// </summary>
        bool isLoaded = false;

        #region 集合

        /// <summary>
        /// 出勤记录列表
        /// </summary>
        ObservableCollection<AttendRecordModel> recordList;

        /// <summary>
        /// 部门列表
        /// </summary>
        ObservableCollection<DicModel> departmentList;

        /// <summary>
        /// 选中的部门
        /// </summary>
        DicModel selectedDepartment;

        /// <summary>
        /// 班级列表
        /// </summary>
        ObservableCollection<DicModel> classList;

        /// <summary>
        /// 选中的班级
        /// </summary>
        DicModel selectedClass;

        /// <summary>
        /// 考勤组列表
        /// </summary>
        ObservableCollection<DicModel> attendGroupList;

        /// <summary>
        /// 选中的考勤组
        /// </summary>
        DicModel selectedAttendGroup;

        #endregion

        #region 分页
        /// <summary>
        /// Rows of the current page, created on first access and then only cleared and refilled by
        /// LoadRecordList or pruned by the delete command, so bindings keep the same instance.
        /// </summary>
        public ObservableCollection<AttendRecordModel> RecordList
        {
            get
            {
                if (recordList == null)
                {
                    recordList = new ObservableCollection<AttendRecordModel>();
                }

                return recordList;
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        int currentPageIndex = 1;
        /// <summary>
        /// 每页显示记录数
        /// </summary>
        int pageSize = 50;

        /// <summary>
        /// Multiplied with currentPageIndex to get the start and end row numbers sent to the list
        /// request; setting it only raises the notification and does not reload anything.
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// 总记录数
        /// </summary>
        int totalCount = 100;

        /// <summary>
        /// Total of matching records from the count request; it starts at 100 until the first count
        /// arrives and keeps its last value when a count request fails.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        #endregion

        #region 检索数据

        /// <summary>
        /// Created on first access and filled by LoadDepartmentList on the UI thread; the same
        /// instance is cleared and refilled, never replaced.
        /// </summary>
        public ObservableCollection<DicModel> DepartmentList
        {
            get
            {
                if (departmentList == null)
                {
                    departmentList = new ObservableCollection<DicModel>();
                }

                return departmentList;
            }
        }

        /// <summary>
        /// Its Id goes into every count and list request, with an empty string when nothing is
        /// selected; the setter only notifies, and the reload happens when the drop-down closes.
        /// </summary>
        public DicModel SelectedDepartment
        {
            get
            {
                return selectedDepartment;
            }
            set
            {
                selectedDepartment = value;
                RaisePropertyChanged("SelectedDepartment");
            }
        }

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

        /// <summary>
        /// Same role as SelectedDepartment for the class filter; it is compared with the oldClass
        /// snapshot when the class box closes.
        /// </summary>
        public DicModel SelectedClass
        {
            get
            {
                return selectedClass;

            }
            set
            {
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }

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

        /// <summary>
        /// Same role as SelectedDepartment for the attendance-group filter; it is compared with the
        /// group snapshot when its box closes.
        /// </summary>
        public DicModel SelectedAttendGroup
        {
            get
            {
                return selectedAttendGroup;

            }
            set
            {
                selectedAttendGroup = value;
                RaisePropertyChanged("SelectedAttendGroup");
            }
        }

        /// <summary>
        /// 检索关键字
        /// </summary>
        string searchKey;

        /// <summary>
        /// Passed unchanged, null included, to the count and list requests; typing alone loads
        /// nothing, the new key is applied by SearchCommand or the next reload.
        /// </summary>
        public string SearchKey
        {
            get
            {
                return searchKey;

            }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// 部门
        /// </summary>
        DicModel department;

        /// <summary>
        /// 班级
        /// </summary>
        DicModel oldClass;

        /// <summary>
        /// 考勤分组
        /// </summary>
        DicModel group;

        #endregion

        #endregion

        #region 命令

        /// <summary>
        /// UC加载
        /// </summary>
        public ICommand UCOvertimeRecordLoadedCommand
        {
            get
            {
                // The command parameter must be the UCOvertimeRecord view; Init, the other
                // commands and all handlers read ucOvertimeRecord, the pager and the progress bar
                // captured here, so this has to run before any of them.
                return new RelayCommand<object>((x) =>
                {
                    ucOvertimeRecord = (UCOvertimeRecord)x;

                    ixrovoPageControl = (IxroVoPageControl)ucOvertimeRecord.FindName("ixrovoPageControl");

                    ixrovoPageControl.PageChanged += IxrovoPageControl_PageChanged;

                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucOvertimeRecord.FindName("ixrovoProgressBar");
                    // Each combo box gets an opened and closed pair: opening snapshots the current
                    // selection, and closing reloads only when the selection has changed.
                    ucOvertimeRecord.cBoxDepartment.DropDownClosed += CBoxDepartment_DropDownClosed;
                    ucOvertimeRecord.cBoxDepartment.DropDownOpened += cBoxDepartment_DropDownOpened;

                    ucOvertimeRecord.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                    ucOvertimeRecord.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;

                    ucOvertimeRecord.cBoxGroup.DropDownOpened += CBoxGroup_DropDownOpened;
                    ucOvertimeRecord.cBoxGroup.DropDownClosed += CBoxGroup_DropDownClosed;

                    // Starts the background load chain; records are fetched only after all three
                    // filter selections are set.
                    Init();
                });
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public ICommand SearchCommand
        {
            // Every read of this property builds a new RelayCommand.
            get
            {
                return new RelayCommand(() =>
                {

                    // Reruns the count and page requests with the current filters and SearchKey,
                    // starting again from page one.
                    LoadRecordListAsync();

                });
            }
        }

        /// <summary>
        /// 删除考勤记录
        /// </summary>
        public ICommand DelCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {

                    // Nothing is sent unless the user answers Yes in the confirmation box.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucOvertimeRecord), "确定要删除此记录吗?", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) != IxroVoMessageBoxResult.Yes)
                    {
                        return;
                    }

                    // The parameter is the row's AttendRecordModel; this same instance is later
                    // removed from RecordList.
                    AttendRecordModel model = (AttendRecordModel)x;

                    HttpRequestHandler handler = null;
                    // DataType 0 selects the overtime delete request, and any other value selects
                    // the travel one; both are used through the common HttpRequestHandler type.
                    if (ucOvertimeRecord.DataType == 0)
                    {
                        handler = new DelOverTimeRecordHandler();
                    }
                    else
                    {
                        handler = new DelTravelRecordHandler();
                    }

                    // The result is handled through BeginInvoke on the view's Dispatcher, which
                    // queues the work on the UI thread without waiting for it.
                    handler.PostWithJWTAsync(model.RecordId, (result) =>
                    {
                        ucOvertimeRecord.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Success needs ResponseStatus 1 and Data that converts to true; the
                            // row is then only removed locally, without refetching the page or
                            // changing TotalCount.
                            if (result != null && result.ResponseStatus == 1)
                            {
                                if (Convert.ToBoolean(result.Data))
                                {
                                    this.RecordList.Remove(model);

                                    IxroVoMessageBox.Show(Window.GetWindow(ucOvertimeRecord), "取消成功");
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucOvertimeRecord), "取消失败");
                                }
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucOvertimeRecord), "取消失败");
                            }
                        }));
                    });


                });
            }
        }

        /// <summary>
        /// 新增加班出差记录
        /// </summary>
        public ICommand AddAttendRecordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // ShowDialog blocks until the window closes and returns a nullable bool; only
                    // true triggers the reload from page one and the message that matches
                    // DataType.
                    if (new Views.EveryDayAttend.AddAttendRecordWindow(ucOvertimeRecord.DataType, string.Empty) { Owner = Window.GetWindow(ucOvertimeRecord) }.ShowDialog().Value)
                    {
                        LoadRecordListAsync();

                        if (ucOvertimeRecord.DataType == 0)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucOvertimeRecord), "新增加班记录成功");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucOvertimeRecord), "新增出差记录成功");
                        }
                    }
                });
            }
        }

        #endregion

        #region 方法

        #region 页码改变
        private void IxrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The page is stored even before loading completes, so the LoadRecordList step in Init
            // then fetches that page.
            this.currentPageIndex = args.NewPage;

            // Until Init sets isLoaded, page changes do not start a fetch of their own.
            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;

                // Unlike LoadRecordListAsync, this neither requests the count again nor resets the
                // page index; the progress bar is hidden whether or not the fetch succeeded.
                Task.Factory.StartNew(LoadRecordList).ContinueWith(t =>
                {
                    ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }
        #endregion

        #region 部门
        private void cBoxDepartment_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot of the selection as the list opens, compared with the new selection in
            // CBoxDepartment_DropDownClosed.
            department = this.selectedDepartment;
        }
        #endregion

        #region 班级
        private void CBoxDepartment_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads only when a department is selected and it differs, by Equals, from the
            // snapshot taken on opening; for example, opening on item A and closing on A again
            // sends no request.
            if (selectedDepartment != null && !selectedDepartment.Equals(department))
            {
                LoadRecordListAsync();
            }
        }

        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // Same rule as the department box, using the oldClass snapshot.
            if (selectedClass != null && !selectedClass.Equals(oldClass))
            {
                LoadRecordListAsync();
            }
        }

        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot compared in CBoxClass_DropDownClosed.
            oldClass = this.selectedClass;
        }

        #endregion

        #region 考勤分组
        private void CBoxGroup_DropDownClosed(object sender, EventArgs e)
        {
            // Same rule as the department box, using the group snapshot.
            if (selectedAttendGroup != null && !selectedAttendGroup.Equals(group))
            {
                LoadRecordListAsync();
            }
        }

        private void CBoxGroup_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot compared in CBoxGroup_DropDownClosed.
            group = this.selectedAttendGroup;
        }
        #endregion

        #region 数据加载
        /// <summary>
        /// 数据初始化
        /// </summary>
        void Init()
        {
            // Each step is a ContinueWith on the step before it, so the filter lists load in order
            // and the count and first page are requested after all three selections are set; a
            // continuation runs even when the step before it failed, so a failed list request only
            // leaves that filter empty.
            Task.Factory.StartNew(LoadDepartmentList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
               {
                   LoadClassList();

               }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    LoadAttendGroupList();

                }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
                 {
                     LoadRecordCount();
                 }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {

                    LoadRecordList();

                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {

                    // This last step has no cancellation token, so it runs even if the shared
                    // token cancelled the earlier steps; only here does isLoaded become true and
                    // the progress bar get hidden.
                    ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));

                });
        }


        /// <summary>
        /// 加载组织列表
        /// </summary>
        void LoadDepartmentList()
        {

            // Runs on a background thread with a blocking request; Dispatcher.Invoke waits until
            // the UI thread has applied the update, so the next step in Init already sees the new
            // selection.
            var response = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true).GetWithJWT();

            if (response != null && response.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                {
                    // An empty result still clears the list but leaves SelectedDepartment as it
                    // was.
                    DepartmentList.Clear();

                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            DepartmentList.Add(item);
                        }

                        // A DepartmentId preset on the view selects the item with that Id, or null
                        // when none matches; otherwise the first item is selected.
                        if (!string.IsNullOrEmpty(ucOvertimeRecord.DepartmentId))
                        {
                            this.SelectedDepartment = DepartmentList.FirstOrDefault(p => p.Id == ucOvertimeRecord.DepartmentId);
                        }
                        else
                        {
                            this.SelectedDepartment = DepartmentList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载班级列表
        /// </summary>
        void LoadClassList()
        {
            // Asks for the classes of ConfigBase.CurrentYearId, and selects one by the same
            // preset-or-first rule using the view's ClassId.
            var response = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true).GetWithJWT();

            if (response != null && response.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                {
                    ClassList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            ClassList.Add(item);
                        }

                        if (!string.IsNullOrEmpty(ucOvertimeRecord.ClassId))
                        {
                            this.SelectedClass = ClassList.FirstOrDefault(p => p.Id == ucOvertimeRecord.ClassId);
                        }
                        else
                        {
                            this.SelectedClass = ClassList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        ///加载考勤分组
        /// </summary>
        void LoadAttendGroupList()
        {
            // Asks for the groups of the school and the current user, and selects one by the same
            // preset-or-first rule using the view's AttendGroupId.
            var response = new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, true).GetWithJWT();

            if (response != null && response.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                {
                    AttendGroupList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            AttendGroupList.Add(item);
                        }
                        if (!string.IsNullOrEmpty(ucOvertimeRecord.AttendGroupId))
                        {
                            this.SelectedAttendGroup = AttendGroupList.FirstOrDefault(p => p.Id == ucOvertimeRecord.AttendGroupId);
                        }
                        else
                        {
                            this.SelectedAttendGroup = AttendGroupList[0];
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// 加载记录
        /// </summary>
        void LoadRecordListAsync()
        {
            // A new query always starts at page one; with pageSize 50 it requests rows 1 to 50.
            this.currentPageIndex = 1;

            ixrovoProgressBar.Visibility = Visibility.Visible;

            // Count first, then the page; the page request runs even if the count failed, and the
            // progress bar is hidden in every case.
            Task.Factory.StartNew(LoadRecordCount).ContinueWith(t =>
             {
                 LoadRecordList();

             }).ContinueWith(t =>
             {
                 ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                 {
                     ixrovoProgressBar.Visibility = Visibility.Hidden;
                 }));
             });
        }

        /// <summary>
        /// 加载记录数
        /// </summary>
        void LoadRecordCount()
        {
            HttpRequestHandler handler = null;
            // Each of the three filters becomes its Id, or an empty string when it is null; the
            // same arguments are built in LoadRecordList, so count and page match.
            if (ucOvertimeRecord.DataType == 0)
            {
                handler = new GetOverTimeRecordCountHandler(ConfigBase.SchoolId, this.selectedDepartment == null ? string.Empty : this.selectedDepartment.Id, this.SelectedClass == null ? string.Empty : this.SelectedClass.Id, this.SelectedAttendGroup == null ? string.Empty : this.SelectedAttendGroup.Id, ConfigBase.UserId, this.SearchKey);
            }
            else
            {
                handler = new GetTravelRecordCountHandler(ConfigBase.SchoolId, this.selectedDepartment == null ? string.Empty : this.selectedDepartment.Id, this.SelectedClass == null ? string.Empty : this.SelectedClass.Id, this.SelectedAttendGroup == null ? string.Empty : this.SelectedAttendGroup.Id, ConfigBase.UserId, this.SearchKey);
            }

            var result = handler.GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
                {
                    // Data is converted with Convert.ToInt32; a failed response leaves TotalCount
                    // unchanged.
                    this.TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }

        /// <summary>
        /// 加载加班或出差记录
        /// </summary>
        void LoadRecordList()
        {
            // Rows are numbered from 1 and the range is inclusive: page 3 with pageSize 50 gives
            // start 101 and end 150.
            int start = (currentPageIndex - 1) * pageSize + 1;
            int end = currentPageIndex * pageSize;
            HttpRequestHandler handler = null;
            if (ucOvertimeRecord.DataType == 0)
            {
                handler = new GetOverTimeRecordListHandler(ConfigBase.SchoolId, this.selectedDepartment == null ? string.Empty : this.selectedDepartment.Id, this.SelectedClass == null ? string.Empty : this.SelectedClass.Id, this.SelectedAttendGroup == null ? string.Empty : this.SelectedAttendGroup.Id, ConfigBase.UserId, this.SearchKey, start, end);
            }
            else
            {
                handler = new GetTravelRecordListHandler(ConfigBase.SchoolId, this.selectedDepartment == null ? string.Empty : this.selectedDepartment.Id, this.SelectedClass == null ? string.Empty : this.SelectedClass.Id, this.SelectedAttendGroup == null ? string.Empty : this.SelectedAttendGroup.Id, ConfigBase.UserId, this.SearchKey, start, end);
            }

            var result = handler.GetWithJWT();

            // Stays null on a failed response, which empties the page below.
            List<AttendRecordModel> list = null;

            if (result != null && result.ResponseStatus == 1)
            {
                list = JsonHelper.ToObject<List<AttendRecordModel>>(result.Data.ToString());
            }

            // The page is cleared even when the request fails or returns nothing, so a failed
            // fetch shows an empty list instead of the previous rows.
            ucOvertimeRecord.Dispatcher.Invoke(new Action(() =>
            {

                RecordList.Clear();

                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        RecordList.Add(item);
                    }
                }

            }));

        }

        #endregion

        #endregion
    }
}
