/*
 * Runs a screen for arranging teacher work times. It loads department, class and attendance-group
 * filter lists, splits the current school year into week or month date ranges, and fetches the
 * teacher arrangement list for the chosen filters and range. Work runs on background tasks, and
 * results are passed to the UI thread through the view's Dispatcher before any bound collection or
 * property changes. The Loaded command must run first, because it captures the view and progress
 * bar that nearly every other member uses. Auto, manual, clear and copy actions open dialogs or
 * post requests, then reload the list for the current range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Models;
using Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime;

namespace Quabetor.Modules.TeacherAttend.ViewModels.ArrangeWorkTime
{
    /// <summary>
    /// Most members dereference ucArrangeWorkTime or ixrovoProgressBar, so they can only work after
    /// UCArrangeWorkTimeLoadedCommand has stored the view.
    /// </summary>
    public class UCArrangeWorkTimeViewModel : ViewModelBase
    {
        /// <summary>
        /// 按周/按月
        /// </summary>
        private string switchMode = "按周";

        /// <summary>
        /// Indexed by (int)DayOfWeek, where Sunday is 0, so element 0 is the Sunday name and
        /// element 6 the Saturday name.
        /// </summary>
        private readonly string[] chineseWeeks = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
        /// <summary>
        /// Both are set once by the Loaded command and used afterwards for dialog owners,
        /// dispatcher calls and showing or hiding the busy indicator.
        /// </summary>
        private UCArrangeWorkTime ucArrangeWorkTime;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Becomes true only at the end of Init's task chain, on the UI thread. Until then, a
        /// repeated Loaded command would capture the view and run Init again.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Rebuilt by LoadDateRangeList for the current mode. Each entry's Index is its 1-based
        /// position, which BatchCopyCommand uses to find later ranges.
        /// </summary>
        private List<DateRangeModel> dateRangeList;
        private ObservableCollection<ArrangeTeacherlistModel> arrangeTeacherList;
        private ObservableCollection<DicModel> departmentList;
        private DicModel selectedDepartment;
        private ObservableCollection<DicModel> classList;
        private DicModel selectedClass;
        private ObservableCollection<DicModel> attendGroupList;
        private DicModel selectedAttendGroup;
        private DateRangeModel selectedDateRange;
        /// <summary>
        /// Both start true and are recalculated each time SelectedDateRange is assigned.
        /// </summary>
        private bool canPreviousDateRange = true;
        private bool canNextDateRange = true;
        private string searchKey;
        private bool allSelected;

        /// <summary>
        /// These collections are created on first access and never replaced. Loaders only Clear and
        /// Add, so bindings keep watching the same instance.
        /// </summary>
        public ObservableCollection<ArrangeTeacherlistModel> ArrangeTeacherList
        {
            get
            {
                if (arrangeTeacherList == null)
                {
                    arrangeTeacherList = new ObservableCollection<ArrangeTeacherlistModel>();
                }
                return arrangeTeacherList;
            }
        }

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
        public DateRangeModel SelectedDateRange
        {
            get { return selectedDateRange; }
            set
            {
                selectedDateRange = value;
                RaisePropertyChanged("SelectedDateRange");
                // Sets the navigation flags from the range's position. For example, with 20
                // ranges, index 0 gives previous false and next true, index 19 gives next false
                // and previous true, and any index in between enables both. A list of one range
                // disables both.
                if (dateRangeList.Count > 1)
                {
                    int index = dateRangeList.IndexOf(selectedDateRange);
                    if (index == 0)
                    {
                        CanPreviousDateRange = false;
                        CanNextDateRange = true;
                    }
                    else if (index == dateRangeList.Count - 1)
                    {
                        CanNextDateRange = false;
                        CanPreviousDateRange = true;
                    }
                    else
                    {
                        CanPreviousDateRange = true;
                        CanNextDateRange = true;
                    }
                }
                else
                {
                    CanPreviousDateRange = false;
                    CanNextDateRange = false;
                }
            }
        }

        public bool CanPreviousDateRange
        {
            get { return canPreviousDateRange; }
            set
            {
                canPreviousDateRange = value;
                RaisePropertyChanged("CanPreviousDateRange");
            }
        }

        public bool CanNextDateRange
        {
            get { return canNextDateRange; }
            set
            {
                canNextDateRange = value;
                RaisePropertyChanged("CanNextDateRange");
            }
        }

        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        public bool AllSelected
        {
            get { return allSelected; }
            set
            {
                allSelected = value;
                RaisePropertyChanged("AllSelected");
            }
        }

        /// <summary>
        /// 窗体加载
        /// </summary>
        public ICommand UCArrangeWorkTimeLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    if (!isLoaded)
                    {
                        // The command parameter must be the UCArrangeWorkTime view itself. The
                        // cast throws for anything else.
                        ucArrangeWorkTime = (UCArrangeWorkTime)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucArrangeWorkTime.FindName("ixrovoProgressBar");

                        // Each dropdown gets an Opened handler that saves the current selection
                        // and a Closed handler that reloads only if the selection changed.
                        ucArrangeWorkTime.cBoxDepartment.DropDownClosed += cBoxDepartment_DropDownClosed;
                        ucArrangeWorkTime.cBoxDepartment.DropDownOpened += cBoxDepartment_DropDownOpened;
                        ucArrangeWorkTime.cBoxClass.DropDownOpened += cBoxClass_DropDownOpened;
                        ucArrangeWorkTime.cBoxClass.DropDownClosed += cBoxClass_DropDownClosed;
                        ucArrangeWorkTime.cBoxGroup.DropDownOpened += CBoxGroup_DropDownOpened;
                        ucArrangeWorkTime.cBoxGroup.DropDownClosed += CBoxGroup_DropDownClosed;
                        Init();
                    }
                });
            }
        }

        /// <summary>
        /// 上一个日期范围
        /// </summary>
        public ICommand PreviousDateRangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Assumes the current range is not the first one. In that case
                    // CanPreviousDateRange is false.
                    int index = dateRangeList.IndexOf(selectedDateRange);
                    SelectedDateRange = dateRangeList[index - 1];
                    LoadWorkTimeListAsync();
                });
            }
        }

        /// <summary>
        /// 下一个日期范围
        /// </summary>
        public ICommand NextDateRangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Mirrors the previous command and assumes the current range is not the last
                    // one, which is when CanNextDateRange is false.
                    int index = dateRangeList.IndexOf(selectedDateRange);
                    SelectedDateRange = dateRangeList[index + 1];
                    LoadWorkTimeListAsync();
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Copies the AllSelected value to every row. The same value is written whether
                    // the box was just ticked or cleared.
                    foreach (var arrangeTeacher in ArrangeTeacherList)
                    {
                        arrangeTeacher.IsSelected = AllSelected;
                    }
                });
            }
        }

        /// <summary>
        /// 选择单个
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Recomputes the header checkbox from the rows. All() returns true for an
                    // empty list, so no rows means AllSelected becomes true.
                    AllSelected = ArrangeTeacherList.All(p => p.IsSelected);
                });
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LoadWorkTimeListAsync();
                });
            }
        }

        /// <summary>
        /// 自动排班
        /// </summary>
        public ICommand AutoArrangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The dialog receives the current range's start and end dates. The list is
                    // reloaded and success is reported only when the dialog returns true.
                    AutoArrangeWindow window = new AutoArrangeWindow(SelectedDateRange.StartDate, SelectedDateRange.EndDate);
                    window.Owner = Window.GetWindow(ucArrangeWorkTime);
                    // ShowDialog returns a nullable bool. The cast treats it as a plain bool, so
                    // only a true result proceeds.
                    if ((bool)window.ShowDialog())
                    {
                        LoadWorkTimeListAsync();
                        IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "排班成功");
                    }
                });
            }
        }

        /// <summary>
        /// 手动排班
        /// </summary>
        public ICommand ManualArrangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The selected rows are serialized to JSON for the dialog together with the
                    // current date range object. With no rows selected, the user is told to pick a
                    // teacher.
                    List<ArrangeTeacherlistModel> selectedTeacheList = ArrangeTeacherList.Where(p => p.IsSelected).ToList();
                    if (selectedTeacheList != null && selectedTeacheList.Count > 0)
                    {
                        ManualArrangeWindow window = new ManualArrangeWindow(SelectedDateRange, JsonHelper.ToJson(selectedTeacheList));
                        window.Owner = Window.GetWindow(ucArrangeWorkTime);
                        if ((bool)window.ShowDialog())
                        {
                            LoadWorkTimeListAsync();
                            IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "排班成功");
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "请选择教师");
                    }
                });
            }
        }

        /// <summary>
        /// 批量清除
        /// </summary>
        public ICommand BatchClearCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    List<ArrangeTeacherlistModel> selectedTeacheList = ArrangeTeacherList.Where(p => p.IsSelected).ToList();
                    if (selectedTeacheList != null && selectedTeacheList.Count > 0)
                    {
                        // A confirmation dialog must be answered Yes before any request is sent.
                        // Any other answer ends the command silently.
                        IxroVoMessageBoxResult dialogResult = IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "确定要清除所选教师的排班吗?", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Warning);
                        if (dialogResult == IxroVoMessageBoxResult.Yes)
                        {
                            ClearArrangeWorkTimeModel model = new ClearArrangeWorkTimeModel
                            {
                                EndDate = SelectedDateRange.EndDate,
                                StartDate = SelectedDateRange.StartDate,
                                TeacherIds = selectedTeacheList.Select(p => p.TeacherId).ToList(),
                            };
                            // The progress bar is hidden when the response arrives. The reload after a
                            // successful clear shows it again and hides it.
                            ixrovoProgressBar.Visibility = Visibility.Visible;
                            // The clear request covers only the selected teachers' ids and the
                            // current range's start and end dates. The callback is routed through
                            // the view's Dispatcher before it touches the progress bar or shows a
                            // message.
                            DelArrangeWorkTimeHandler requestBase = new DelArrangeWorkTimeHandler();
                            requestBase.PostWithJWTAsync(model, delegate (HttpResponseModel result)
                            {
                                this.ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        // The response Data is converted with Convert.ToBoolean.
                                        // True means the clear succeeded and triggers a reload,
                                        // and false shows the failure message, the same one used
                                        // for a bad response status.
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            LoadWorkTimeListAsync();
                                            IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "清除成功");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "清除失败");
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "清除失败");
                                    }
                                }));
                            });
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "请选择教师");
                    }
                });
            }
        }

        /// <summary>
        /// 批量复制排班
        /// </summary>
        public ICommand BatchCopyCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    List<ArrangeTeacherlistModel> selectedTeacheList = ArrangeTeacherList.Where(p => p.IsSelected).ToList();
                    if (selectedTeacheList != null && selectedTeacheList.Count > 0)
                    {
                        // IsSelected is reset on every date range before some of them are passed
                        // to the copy window.
                        dateRangeList.ForEach(p => p.IsSelected = false);
                        // Only ranges with an Index greater than the current one are offered as
                        // targets. For example, if week 5 of 20 is shown, weeks 6 to 20 are
                        // passed. The current filter ids, with empty strings for null selections,
                        // the search text and the mode are also passed.
                        CopyArrangeWindow window = new CopyArrangeWindow(JsonHelper.ToJson(selectedTeacheList), dateRangeList.Where(p => p.Index > SelectedDateRange.Index).ToList(),
                                                  SelectedDepartment == null ? string.Empty : SelectedDepartment.Id,
                                                  SelectedClass == null ? string.Empty : SelectedClass.Id,
                                                  SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id,
                                                  SearchKey,switchMode);
                        window.Owner = Window.GetWindow(ucArrangeWorkTime);
                        if ((bool)window.ShowDialog())
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "复制成功");
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucArrangeWorkTime), "请选择教师");
                    }
                });
            }
        }

        /// <summary>
        /// 切换视图
        /// </summary>
        public ICommand SwitchModeCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AllSelected = false;
                    // The parameter's string form becomes the mode. Only "按月" is checked
                    // explicitly, and any other value is treated as week mode by both the copy
                    // button and LoadDateRangeList.
                    switchMode = x.ToString();
                    if (switchMode == "按月")
                    {
                        // The copy button is hidden in month mode and shown otherwise.
                        ucArrangeWorkTime.btnCopy.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ucArrangeWorkTime.btnCopy.Visibility = Visibility.Visible;
                    }
                    // Rebuilding the ranges also resets the selected range and reloads the list.
                    // The select-all flag was cleared first, so the header checkbox starts
                    // unticked.
                    LoadDateRangeListAsync();
                });
            }
        }
        #region Event Method
        /// <summary>
        /// 展开部门时记录当前
        /// </summary>
        private DicModel department;
        private void cBoxDepartment_DropDownOpened(object sender, EventArgs e)
        {
            department = selectedDepartment;
        }

        /// <summary>
        /// 选择部门之后触发
        /// </summary>
        private void cBoxDepartment_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads only when the selection actually changed while the dropdown was open. The
            // value saved on DropDownOpened is the reference compared here. Either value may be
            // null if no department was ever selected.
            if (!object.Equals(selectedDepartment, department))
            {
                LoadWorkTimeListAsync();
            }
        }

        /// <summary>
        /// 选择班级改变
        /// </summary>
        private void cBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // Same rule as the department dropdown: oldClass holds the selection saved when the
            // list opened, and the list reloads only if it differs now.
            if (!object.Equals(selectedClass, oldClass))
            {
                LoadWorkTimeListAsync();
            }
        }

        /// <summary>
        /// 班级展开
        /// </summary>
        private DicModel oldClass;
        private void cBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }

        /// <summary>
        /// 组别选择后触发
        /// </summary>
        private void CBoxGroup_DropDownClosed(object sender, EventArgs e)
        {
            // Compares against the group saved on DropDownOpened and reloads only on a real
            // change.
            if (!object.Equals(selectedAttendGroup, group))
            {
                LoadWorkTimeListAsync();
            }
        }
        private DicModel group;
        /// <summary>
        /// 组别展开时记录
        /// </summary>
        private void CBoxGroup_DropDownOpened(object sender, EventArgs e)
        {
            group = selectedAttendGroup;
        }
        #endregion
        #region　Private Method
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The loads run one after another in a chain. Departments, classes, groups and date
            // ranges are each selected on the UI thread before the arrangement list is requested,
            // so the first request uses the first entry of each filter and the range containing
            // today. The continuations use default options, so each step runs even if an earlier
            // step threw.
            Task.Factory.StartNew(LoadDepartmentList, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadClassList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadAttendGroupList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadDateRangeList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadWorkTimeList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                // This last continuation has no cancellation token. It still runs after the shared
                // token is cancelled, which lets isLoaded be set and the progress bar be hidden.
                ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                {
                    this.isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载部门
        /// </summary>
        private void LoadDepartmentList()
        {
            // The request is a synchronous GET on the background task. Only a ResponseStatus of 1
            // updates the list. Any other result leaves DepartmentList and SelectedDepartment as
            // they were.
            GetDepartmentListForFilterHandler requestBase = new GetDepartmentListForFilterHandler(ConfigBase.SchoolId, true);
            HttpResponseModel result = requestBase.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is turned into a string and parsed as JSON. The UI-thread block then clears
                // the collection, refills it, and selects the first item when there is at least
                // one.
                var list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                {
                    DepartmentList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            DepartmentList.Add(item);
                        }
                        SelectedDepartment = DepartmentList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载班级
        /// </summary>
        private void LoadClassList()
        {
            // Classes are filtered by the current year id with an empty second argument. The
            // result is handled the same way as departments, with the first class selected.
            GetClassListForFilterHandler requestBase = new GetClassListForFilterHandler(ConfigBase.CurrentYearId, string.Empty, true);
            HttpResponseModel result = requestBase.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                {
                    ClassList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            ClassList.Add(item);
                        }
                        SelectedClass = ClassList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载组别
        /// </summary>
        private void LoadAttendGroupList()
        {
            // Groups are requested with both the school id and the current user id. On success the
            // first group becomes the selection.
            GetAttendGroupListForFilterHandler requestBase = new GetAttendGroupListForFilterHandler(ConfigBase.SchoolId, ConfigBase.UserId, true);
            HttpResponseModel result = requestBase.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                {
                    AttendGroupList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            AttendGroupList.Add(item);
                        }
                        SelectedAttendGroup = AttendGroupList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// The progress bar is shown on the calling thread. The range list is rebuilt, then the
        /// arrangement list is loaded, and a final continuation hides the bar on the UI thread.
        /// </summary>
        private void LoadDateRangeListAsync()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadDateRangeList).ContinueWith(t =>
            {
                LoadWorkTimeList();
            }).ContinueWith(t =>
            {
                ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载日期范围
        /// </summary>
        private void LoadDateRangeList()
        {
            try
            {
                // Both modes span ConfigBase.CurrentYearStartDate to
                // ConfigBase.CurrentYearEndDate. Month mode yields one range per calendar month,
                // and week mode one per Monday-to-Sunday week.
                if (switchMode == "按月")
                {
                    dateRangeList = GetMonthList(ConfigBase.CurrentYearStartDate, ConfigBase.CurrentYearEndDate);
                }
                else
                {
                    dateRangeList = GetWeekList(ConfigBase.CurrentYearStartDate, ConfigBase.CurrentYearEndDate);
                }
                // The rows are cleared before a new range is selected, so rows from the old range
                // never show under the new one. With an empty range list, nothing here changes.
                ucArrangeWorkTime.dg.Dispatcher.Invoke(new Action(() =>
                {
                    if (dateRangeList != null && dateRangeList.Count > 0)
                    {
                        ArrangeTeacherList.Clear();
                        DateTime now = DateTime.Now.Date;
                        // The range containing today's date is preferred, with both ends
                        // inclusive. If today falls outside the year, the first range is used.
                        var mydate = dateRangeList.FirstOrDefault(s => now <= s.EndDate && now >= s.StartDate);
                        SelectedDateRange = mydate == null ? dateRangeList[0] : mydate;
                    }
                }));
            }
            catch (Exception ex)
            {
                // Any exception in this method is logged and swallowed, so the task chain
                // continues to the next step.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Shows the progress bar and reloads the list on a background task, then hides the bar
        /// through the Dispatcher when that task ends.
        /// </summary>
        private void LoadWorkTimeListAsync()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadWorkTimeList).ContinueWith(t =>
            {
                ucArrangeWorkTime.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载排班列表
        /// </summary>
        private void LoadWorkTimeList()
        {
            // Null filter selections are sent as empty strings. SelectedDateRange must already be
            // set, because its dates are read without a null check.
            GetArrangeWorkTimeListHandler requestBase = new GetArrangeWorkTimeListHandler(ConfigBase.SchoolId,
                                                                                          SelectedDepartment == null ? string.Empty : SelectedDepartment.Id,
                                                                                          SelectedClass == null ? string.Empty : SelectedClass.Id,
                                                                                          SelectedAttendGroup == null ? string.Empty : SelectedAttendGroup.Id,
                                                                                          ConfigBase.UserId, SearchKey, SelectedDateRange.StartDate, SelectedDateRange.EndDate);
            HttpResponseModel result = requestBase.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<ArrangeTeacherlistModel>>(result.Data.ToString());
                ucArrangeWorkTime.dg.Dispatcher.Invoke(new Action(() =>
                {
                    ArrangeTeacherList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        // addedCount is checked before each Add, so ConfigBase.DoEvents runs just
                        // before items 25, 50, 75 and so on are added.
                        var addedCount = 1;
                        foreach (var item in list)
                        {
                            if (addedCount % 25 == 0)
                            {
                                ConfigBase.DoEvents();
                            }
                            ArrangeTeacherList.Add(item);
                            addedCount++;
                        }
                        // Runs only when rows came back. An empty result leaves AllSelected at its
                        // previous value.
                        AllSelected = ArrangeTeacherList.All(p => p.IsSelected);
                    }
                }));
            }
        }

        /// <summary>
        /// Weeks start at the Monday on or before startDate, and a new week is added while its
        /// Monday is on or before endDate. The last week can therefore extend up to six days past
        /// endDate.
        /// </summary>
        private List<DateRangeModel> GetWeekList(DateTime startDate, DateTime endDate)
        {
            List<DateRangeModel> result = new List<DateRangeModel>();
            DateTime beginDate = GetBeginDate(startDate);
            int i = 1;
            while (beginDate <= endDate)
            {
                // Each range is labelled with the year and month of its Monday and the number of
                // that Monday within the month, from GetWeekNumInMonth. Index counts from 1.
                var range = new DateRangeModel
                {
                    EndDate = beginDate.AddDays(6),
                    StartDate = beginDate,
                    RangeName = string.Format("{0}年{1}月第{2}周", beginDate.Year, beginDate.Month, GetWeekNumInMonth(beginDate)),
                    Index = i
                };
                result.Add(range);
                DateTime sDateTime = range.StartDate;
                int j = 0;
                // Fills Dates slots 0 to 6 with consecutive days. Each slot gets its date, is made
                // visible, and gets a header with the weekday name and a yyyy-MM-dd date.
                while (sDateTime <= range.EndDate)
                {
                    range.Dates[j].Date = sDateTime;
                    range.Dates[j].Visible = Visibility.Visible;
                    range.Dates[j].Header = string.Format("{0} \r\n{1}", chineseWeeks[(int)sDateTime.DayOfWeek], sDateTime.ToString("yyyy-MM-dd"));
                    range.Dates[j].WeekName = chineseWeeks[(int)sDateTime.DayOfWeek];
                    sDateTime = sDateTime.AddDays(1);
                    j++;
                }
                beginDate = beginDate.AddDays(7);
                i++;
            }
            return result;
        }

        /// <summary>
        /// Produces one range per calendar month, from the month containing startDate through the
        /// month containing endDate.
        /// </summary>
        private List<DateRangeModel> GetMonthList(DateTime startDate, DateTime endDate)
        {
            List<DateRangeModel> result = new List<DateRangeModel>();
            // Moves back to the first of the month. For example, day 17 becomes AddDays(-16),
            // which gives day 1.
            DateTime beginDate = startDate.AddDays(-startDate.Day + 1);

            int i = 1;
            while (beginDate <= endDate)
            {
                // The end date is one month after the first day, minus one day, which is the last
                // day of the month. The day loop below therefore fills 28 to 31 Dates slots.
                var range = new DateRangeModel
                {
                    EndDate = beginDate.AddMonths(1).AddDays(-1),
                    StartDate = beginDate,
                    RangeName = string.Format("{0}年{1}月", beginDate.Year, beginDate.Month),
                    Index = i
                };
                result.Add(range);
                DateTime sDateTime = range.StartDate;
                int j = 0;
                while (sDateTime <= range.EndDate)
                {
                    range.Dates[j].Date = sDateTime;
                    range.Dates[j].Visible = Visibility.Visible;
                    range.Dates[j].Header = string.Format("{0} \r\n{1}", chineseWeeks[(int)sDateTime.DayOfWeek], sDateTime.ToString("yyyy-MM-dd"));
                    range.Dates[j].WeekName = chineseWeeks[(int)sDateTime.DayOfWeek];
                    sDateTime = sDateTime.AddDays(1);
                    j++;
                }
                // Each step adds one month to a first-of-month date, so the next start is always
                // day 1 of the next month.
                beginDate = beginDate.AddMonths(1);
                i++;
            }
            return result;
        }

        /// <summary>
        /// For the Monday dates GetWeekList passes in, returns which Monday of its month the date
        /// is. For example, if the month starts on a Wednesday, its Mondays fall on days 6, 13, 20
        /// and 27. Day 20 gives firstWeekDays = 5 and diffday = 15, so the result is 2 + 0 + 1 = 3.
        /// </summary>
        private int GetWeekNumInMonth(DateTime daytime)
        {
            int d = daytime.Day;
            //本月第一天
            DateTime firstWeekday = daytime.AddDays(1 - daytime.Day);
            //本月第一天是周几
            int firstWeekEndDay = firstWeekday.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)firstWeekday.DayOfWeek;
            //本月第一周有几天
            int firstWeekDays = 7 - (firstWeekEndDay - 1);
            //当前日期和第一周之差
            int diffday = d - firstWeekDays;
            // Days inside the first partial week give a zero or negative difference, which is
            // raised to 1. When the month starts on Monday, day 1 then gives 0 + 1 + 0 = 1.
            diffday = diffday > 0 ? diffday : 1;
            // Whole weeks after the first one come from diffday / 7. One is added when the month
            // starts on Monday, because that first week is full, and one more when the date lies
            // past the first week. For example, with a Monday start, day 8 gives diffday = 1, so 0
            // + 1 + 1 = 2.
            return ((diffday % 7) == 0 ? diffday / 7 - 1 : diffday / 7) + (firstWeekEndDay == 1 ? 1 : 0) + (d > firstWeekDays ? 1 : 0);
        }

        /// <summary>
        /// Moves a date back to the Monday of its Monday-to-Sunday week. For example, a Thursday
        /// goes back 3 days and a Sunday goes back 6, while a Monday is returned unchanged.
        /// </summary>
        private DateTime GetBeginDate(DateTime iBegin)
        {
            DateTime _iBegin = DateTime.Now;
            switch (iBegin.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    _iBegin = iBegin;
                    break;
                case DayOfWeek.Tuesday:
                    _iBegin = iBegin.AddDays(-1);
                    break;
                case DayOfWeek.Wednesday:
                    _iBegin = iBegin.AddDays(-2);
                    break;
                case DayOfWeek.Thursday:
                    _iBegin = iBegin.AddDays(-3);
                    break;
                case DayOfWeek.Friday:
                    _iBegin = iBegin.AddDays(-4);
                    break;
                case DayOfWeek.Saturday:
                    _iBegin = iBegin.AddDays(-5);
                    break;
                case DayOfWeek.Sunday:
                    _iBegin = iBegin.AddDays(-6);
                    break;
                default:
                    _iBegin = iBegin;
                    break;
            }
            return _iBegin;
        }
        #endregion
    }
}
