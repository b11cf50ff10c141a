/*
 * Drives a teacher attendance statistics screen: it loads department, class and attendance-group
 * filter lists through HTTP handlers, queries per-teacher statistics for the chosen filters and
 * date range, and exposes commands that open detail and record sub-windows or export reports. The
 * view hands itself in through the Loaded command, which stores it, hooks the three filter combo
 * boxes and starts Init. Requests run on worker tasks, and their results reach the bound
 * collections through Invoke on the view's Dispatcher. The five counters are derived from the
 * statistics rows each time those rows load.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using IxroVo.ShareLibrary.Views.ReportView;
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
    public class UCTeacherAttendanceStatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// View passed in by the Loaded command; it is null until then, so every command and loader
        /// that uses it assumes the view has already loaded.
        /// </summary>
        UCTeacherAttendanceStatistics ucTeacherAttendanceStatistics;

        /// <summary>
        /// Set only in the final continuation of Init, after the four loads have run; until then
        /// the Loaded command repeats its setup each time it is invoked.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Progress indicator found by name in the view; it is hidden when Init finishes and shown
        /// around each later statistics reload.
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Rows of the current statistics query. The collection is created lazily and never
        /// replaced, so bindings keep the same instance while the loaders Clear and refill it.
        /// </summary>
        ObservableCollection<AttendStatisticsModel> attendStatisticsList;
        public ObservableCollection<AttendStatisticsModel> AttendStatisticsList
        {
            get
            {
                if (attendStatisticsList == null)
                {
                    attendStatisticsList = new ObservableCollection<AttendStatisticsModel>();
                }

                return attendStatisticsList;
            }
        }

        /// <summary>
        /// Department filter options; like the class and group lists, it is filled from the server
        /// and its first entry becomes the selection.
        /// </summary>
        ObservableCollection<DicModel> departmentList;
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

        DicModel selectedDepartment;
        /// <summary>
        /// Setting this does not reload anything; a reload happens only when the department
        /// drop-down closes on a different value.
        /// </summary>
        public DicModel SelectedDepartment
        {
            get { return selectedDepartment; }
            set
            {
                selectedDepartment = value;
                RaisePropertyChanged("SelectedDepartment");
            }
        }

        ObservableCollection<DicModel> classList;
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

        DicModel selectedClass;
        public DicModel SelectedClass
        {
            get { return selectedClass; }
            set
            {
                selectedClass = value;
                RaisePropertyChanged("SelectedClass");
            }
        }

        ObservableCollection<DicModel> attendGroupList;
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

        DicModel selectedAttendGroup;
        public DicModel SelectedAttendGroup
        {
            get { return selectedAttendGroup; }
            set
            {
                selectedAttendGroup = value;
                RaisePropertyChanged("SelectedAttendGroup");
            }
        }

        /// <summary>
        /// The default range covers the month up to the moment the view model is created; both ends
        /// go into every statistics query and are reused for detail windows and the export title.
        /// </summary>
        DateTime startDate = DateTime.Now.AddMonths(-1);
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        DateTime endDate = DateTime.Now;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// Number of teachers whose row has LaterNum above zero, not the number of late events;
        /// recomputed by LoadAttendStatisticsList.
        /// </summary>
        int beLateCount;
        public int BeLateCount
        {
            get { return beLateCount; }
            set
            {
                beLateCount = value;
                RaisePropertyChanged("BeLateCount");
            }
        }

        int earlyCount;
        public int EarlyCount
        {
            get { return earlyCount; }
            set
            {
                earlyCount = value;
                RaisePropertyChanged("EarlyCount");
            }
        }

        int leaveCount;
        public int LeaveCount
        {
            get { return leaveCount; }
            set
            {
                leaveCount = value;
                RaisePropertyChanged("LeaveCount");
            }
        }

        int overtimeCount;
        public int OvertimeCount
        {
            get { return overtimeCount; }
            set
            {
                overtimeCount = value;
                RaisePropertyChanged("OvertimeCount");
            }
        }

        int travelCount;
        public int TravelCount
        {
            get { return travelCount; }
            set
            {
                travelCount = value;
                RaisePropertyChanged("TravelCount");
            }
        }

        bool allSelected;
        /// <summary>
        /// Written by SelectCommand from the rows' state and read by AllSelectedCommand to push one
        /// state onto every row.
        /// </summary>
        public bool AllSelected
        {
            get { return allSelected; }
            set
            {
                allSelected = value;
                RaisePropertyChanged("AllSelected");
            }
        }

        string searchKey;
        /// <summary>
        /// Free-text filter sent unchanged with the statistics query; editing it does not start a
        /// search.
        /// </summary>
        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// The command parameter must be the UCTeacherAttendanceStatistics view itself, since it is
        /// cast directly. Every read of this property builds a new RelayCommand.
        /// </summary>
        public ICommand UCTeacherAttendanceStatisticsLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    if (isLoaded == false)
                    {
                        ucTeacherAttendanceStatistics = (UCTeacherAttendanceStatistics)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucTeacherAttendanceStatistics.FindName("ixrovoProgressBar");

                        // Each combo box records its selection when opened, so its Closed handler
                        // can tell whether the user actually changed it.
                        ucTeacherAttendanceStatistics.cBoxDepartment.DropDownClosed += cBoxDepartment_DropDownClosed;
                        ucTeacherAttendanceStatistics.cBoxDepartment.DropDownOpened += cBoxDepartment_DropDownOpened;
                        ucTeacherAttendanceStatistics.cBoxClass.DropDownOpened += cBoxClass_DropDownOpened;
                        ucTeacherAttendanceStatistics.cBoxClass.DropDownClosed += cBoxClass_DropDownClosed;
                        ucTeacherAttendanceStatistics.cBoxGroup.DropDownOpened += CBoxGroup_DropDownOpened;
                        ucTeacherAttendanceStatistics.cBoxGroup.DropDownClosed += CBoxGroup_DropDownClosed;

                        // Init starts the loads on a worker task and returns at once.
                        Init();
                    }
                });
            }
        }

        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Copies the header state onto every current row; rows added by a later load
                    // keep whatever IsSelected they arrive with.
                    foreach (var attend in AttendStatisticsList)
                    {
                        attend.IsSelected = AllSelected;
                    }
                });
            }
        }


        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // All returns true for an empty list, so with no rows this sets AllSelected to
                    // true.
                    AllSelected = AttendStatisticsList.All(p => p.IsSelected);
                });
            }
        }

        //搜索
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Uses the filters, search key and dates as they are when the worker task
                    // reads them.
                    LoadAttendStatisticsListAsync();
                });
            }
        }

        //打开出勤详情
        public ICommand OpenAttendDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is the clicked row; its TeacherId and the current date range
                    // are passed to the detail view.
                    var ucTeacherAttendDetail = new UCTeacherAttendDetail(((AttendStatisticsModel)x).TeacherId, StartDate, EndDate);
                    ucTeacherAttendanceStatistics.OnOpenSubWindow(ucTeacherAttendDetail, "个人考勤");
                });
            }
        }

        //导出出勤统计
        public ICommand ExportAttendStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The report window is shown before the report data is handed over. The title
                    // places both dates in yyyy-MM-dd form, and the subtitle repeats the five
                    // counters as they stand when the command runs.
                    var reportWindow = new ReportWinow();
                    reportWindow.Owner = Window.GetWindow(ucTeacherAttendanceStatistics);
                    reportWindow.Show();
                    var printTeacherAttendance = new PrintTeacherAttendanceModel
                    {
                        AttendStatisticsList = AttendStatisticsList.ToList(),
                        Title = $"{StartDate.ToString("yyyy-MM-dd")}至{EndDate.ToString("yyyy-MM-dd")} 考勤统计",
                        SubTitle = $"迟到: {BeLateCount}人  早退: {EarlyCount}人  请假: {LeaveCount}人  加班: {OvertimeCount}人  出差: {TravelCount}人",
                    };
                    reportWindow.ShowTeacherAttendanceReport(printTeacherAttendance);
                });
            }
        }

        //导出出勤详情
        public ICommand ExportAttendDetailCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only ticked rows are exported; with none ticked, a message box is shown
                    // instead of a report window.
                    var selectedTeacherList = AttendStatisticsList.Where(p => p.IsSelected).ToList();
                    if (selectedTeacherList != null && selectedTeacherList.Count > 0)
                    {
                        var reportWindow = new ReportWinow { Owner = Window.GetWindow(ucTeacherAttendanceStatistics) };
                        reportWindow.Show();
                        // The report receives the selected teachers' ids rather than the rows,
                        // together with the school id and the date range.
                        reportWindow.ShowTeacherAttendDetailReport(ConfigBase.SchoolId, selectedTeacherList.Select(p => p.TeacherId).ToList(), StartDate, EndDate);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucTeacherAttendanceStatistics), "请选择教师");
                    }
                });
            }
        }

        //补签
        public ICommand ManualRecordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Each missing selection becomes an empty string instead of failing on .Id;
                    // the three ids follow the same department, class, group order used by the
                    // statistics query.
                    var ucManualRecord = new UCManualRecord(selectedDepartment != null ? selectedDepartment.Id : string.Empty, SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id);
                    ucTeacherAttendanceStatistics.OnOpenSubWindow(ucManualRecord, "补签记录");
                });
            }
        }

        //请假
        public ICommand LeaveRecordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Takes the same three filter ids as the manual record view, from the current
                    // selections.
                    var ucLeaveRecord = new UCLeaveRecord(selectedDepartment != null ? selectedDepartment.Id : string.Empty, SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id);
                    ucTeacherAttendanceStatistics.OnOpenSubWindow(ucLeaveRecord, "请假记录");
                });
            }
        }

        //出差
        public ICommand TravelRecordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Travel and overtime records share UCOvertimeRecord; only the final argument,
                    // 1 here and 0 in OvertimeRecordCommand, and the window title differ.
                    var ucOvertimeRecord = new UCOvertimeRecord(selectedDepartment != null ? selectedDepartment.Id : string.Empty, SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id, 1);
                    ucTeacherAttendanceStatistics.OnOpenSubWindow(ucOvertimeRecord, "出差记录");
                });
            }
        }

        //加班
        public ICommand OvertimeRecordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var ucOvertimeRecord = new UCOvertimeRecord(selectedDepartment != null ? selectedDepartment.Id : string.Empty, SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id, 0);
                    ucTeacherAttendanceStatistics.OnOpenSubWindow(ucOvertimeRecord, "加班记录");
                });
            }
        }



        /// <summary>
        /// Department selection captured when the drop-down opens, used only for the comparison on
        /// close.
        /// </summary>
        DicModel department;
        private void cBoxDepartment_DropDownOpened(object sender, EventArgs e)
        {
            department = selectedDepartment;
        }
        /// <summary>
        /// Reloads only if the selection is non-null and not Equal to the snapshot: open on A, pick
        /// B, close, and a reload runs; pick A again and close, and nothing runs.
        /// </summary>
        private void cBoxDepartment_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedDepartment != null && selectedDepartment.Equals(department) == false)
            {
                LoadAttendStatisticsListAsync();
            }
        }


        //班级
        DicModel oldClass;
        /// <summary>
        /// Same open-and-close comparison as for departments, with oldClass as the snapshot.
        /// </summary>
        private void cBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedClass != null && selectedClass.Equals(oldClass) == false)
            {
                LoadAttendStatisticsListAsync();
            }
        }

        private void cBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }

        DicModel group;
        /// <summary>
        /// Same comparison again, with group holding the attendance-group selection from when the
        /// drop-down opened.
        /// </summary>
        private void CBoxGroup_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedAttendGroup != null && selectedAttendGroup.Equals(group) == false)
            {
                LoadAttendStatisticsListAsync();
            }
        }

        private void CBoxGroup_DropDownOpened(object sender, EventArgs e)
        {
            group = selectedAttendGroup;
        }

        /// <summary>
        /// Loads run strictly in sequence: each continuation starts after the previous task ends,
        /// and because the loaders use the synchronous Dispatcher.Invoke, each default selection is
        /// already set when the next step reads it. LoadAttendStatisticsList therefore queries with
        /// the first department, class and group. ContinueWith without continuation options also
        /// runs after a faulted step, so a failed request does not stop the chain.
        /// </summary>
        private void Init()
        {
            Task.Factory.StartNew(LoadDepartmentList, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadClassList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadAttendGroupList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadAttendStatisticsList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                ucTeacherAttendanceStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        //加载院部列表
        private void LoadDepartmentList()
        {
            // Runs on a worker thread; only the collection update is marshalled to the UI thread.
            // A null response or a status other than 1 leaves the current list and selection as
            // they were.
            var response = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucTeacherAttendanceStatistics.Dispatcher.Invoke(new System.Action(() =>
                {
                    DepartmentList.Clear();
                    if (result != null && result.Count > 0)
                    {
                        foreach (var d in result)
                        {
                            DepartmentList.Add(d);
                        }

                        // The first entry becomes the default filter; an empty result clears the
                        // list but leaves SelectedDepartment at its previous value.
                        SelectedDepartment = DepartmentList[0];
                    }
                }));
            }
        }

        //加载班级列表
        private void LoadClassList()
        {
            // The request is built from ConfigBase.CurrentYearId, not from the department selected
            // in the previous step.
            var response = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucTeacherAttendanceStatistics.Dispatcher.Invoke(new System.Action(() =>
                {
                    ClassList.Clear();
                    if (result != null && result.Count > 0)
                    {
                        foreach (var d in result)
                        {
                            ClassList.Add(d);
                        }

                        // Same default rule as for departments: the first class is selected only
                        // when the result has entries.
                        SelectedClass = ClassList[0];
                    }
                }));
            }
        }

        //加载考勤分组
        private void LoadAttendGroupList()
        {
            // The group request is scoped by ConfigBase.SchoolId and ConfigBase.UserId.
            var response = new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, true).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                ucTeacherAttendanceStatistics.Dispatcher.Invoke(new System.Action(() =>
                {
                    AttendGroupList.Clear();
                    if (result != null && result.Count > 0)
                    {
                        foreach (var d in result)
                        {
                            AttendGroupList.Add(d);
                        }

                        SelectedAttendGroup = AttendGroupList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// Called on the UI thread by the search command and the drop-down handlers; it resets the
        /// display first, then queries on a worker task.
        /// </summary>
        private void LoadAttendStatisticsListAsync()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // Rows and totals of the previous query are cleared first, so a failed load shows none.
            AttendStatisticsList.Clear();
            BeLateCount = EarlyCount = LeaveCount = OvertimeCount = TravelCount = 0;
            // Unlike the Init chain, this task takes no cancellation token; the continuation hides
            // the progress bar whether the load succeeded, failed or threw.
            Task.Factory.StartNew(LoadAttendStatisticsList).ContinueWith(t =>
            {
                ucTeacherAttendanceStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        //加载考勤统计
        private void LoadAttendStatisticsList()
        {
            // The request is built on the worker thread from the current selections; each missing
            // selection is sent as an empty string, while SearchKey goes as it is and may be null.
            var req = new GetAttendStatisticsHandler(ConfigBase.SchoolId, selectedDepartment != null ? selectedDepartment.Id : string.Empty, SelectedClass == null ? string.Empty : SelectedClass.Id, SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id, ConfigBase.UserId, SearchKey, StartDate, EndDate);
            var response = req.GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<AttendStatisticsModel>>(response.Data.ToString());
                // Counters and list are reset and refilled in one dispatcher call so the grid and
                // the five totals always describe the same result. If the request fails or the
                // status isn't 1, nothing runs.
                ucTeacherAttendanceStatistics.Dispatcher.Invoke(new System.Action(() =>
                {
                    AttendStatisticsList.Clear();
                    BeLateCount = 0;
                    EarlyCount = 0;
                    LeaveCount = 0;
                    OvertimeCount = 0;
                    TravelCount = 0;

                    if (result != null && result.Count > 0)
                    {
                        foreach (var d in result)
                        {
                            AttendStatisticsList.Add(d);

                            // Counts teachers, not events: rows with LaterNum 2, 0 and 1 give
                            // BeLateCount 2. The other four counters follow the same rule for
                            // their own fields.
                            if (d.LaterNum > 0) BeLateCount++;
                            if (d.EarlyNum > 0) EarlyCount++;
                            if (d.PrivateLeaveNum > 0) LeaveCount++;
                            if (d.OvertimeNum > 0) OvertimeCount++;
                            if (d.TravelNum > 0) TravelCount++;
                        }
                    }
                }));
            }
        }
    }
}
