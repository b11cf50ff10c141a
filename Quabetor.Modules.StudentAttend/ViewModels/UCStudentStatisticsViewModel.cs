/*
 * Shows per-student attendance statistics for one school year and class over a date range. The
 * user can tick students to export a daily report or open one student's details. The Loaded
 * command captures the view, hooks the year and class combo boxes, copies the view's dates and
 * runs LoadData, which loads the year list, the class list and the statistics in turn on worker
 * tasks. Each step needs the selection made by the step before: LoadClassList reads the selected
 * year, and LoadAttendList reads both the year and the class. Changing the dates, the class or
 * searching reloads only the statistics, while a changed year first reloads the classes.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using IxroVo.ShareLibrary.Views.ReportView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentAttend;
using Quabetor.Modules.StudentAttend.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.StudentAttend.ViewModels
{
    public class UCStudentStatisticsViewModel : ViewModelBase
    {
        #region 定义变量

        /// <summary>
        /// Captured by the Loaded command. The loaders and the window-opening commands rely on its
        /// Dispatcher, its YearId and ClassId, and its hosting window.
        /// </summary>
        private UCStudentStatistics ucStudentStatistics;
        private IxroVoSprocketProgressBar ixrovoProgressBar;// 当前进度条
        private bool isLoaded = false;//是否已经加载

        private DateTime startDate = DateTime.Today;
        private DateTime endDate = DateTime.Today;

        private ObservableCollection<StudentAttendStatisticsModel> attendList;// 考勤情况
        private ObservableCollection<DicModel> yearList;//学年列表
        private DicModel selectedYear;//当前选中的学年
        private ObservableCollection<DicModel> classList;//班级列表
        private DicModel selectedClass;// 当前选中的班级
        /// <summary>
        /// Bound to the select-all box. SelectCommand keeps it in step with the rows, and
        /// AllSelectedCommand pushes it onto them.
        /// </summary>
        private bool allSelected = false; //是否全选

        //保存选中的值，判断是否改变
        private DicModel oldClass;
        /// <summary>
        /// Holds the year selection seen when the year drop-down opened. oldClass does the same for
        /// the class drop-down.
        /// </summary>
        private DicModel year;

        #endregion

        #region 绑定属性

        public ObservableCollection<StudentAttendStatisticsModel> AttendList
        {
            get
            {
                if (this.attendList == null)
                {
                    this.attendList = new ObservableCollection<StudentAttendStatisticsModel>();
                }
                return this.attendList;
            }
        }

        public ObservableCollection<DicModel> YearList
        {
            get
            {
                if (this.yearList == null)
                {
                    this.yearList = new ObservableCollection<DicModel>();
                }
                return this.yearList;
            }
        }

        /// <summary>
        /// Read on worker threads by LoadClassList and LoadAttendList, which both use its Id, so a
        /// load needs a year to be selected.
        /// </summary>
        public DicModel SelectedYear
        {
            get
            {
                return this.selectedYear;
            }
            set
            {
                this.selectedYear = value;
                this.RaisePropertyChanged("SelectedYear");
            }
        }


        public ObservableCollection<DicModel> ClassList
        {
            get
            {
                if (this.classList == null)
                {
                    this.classList = new ObservableCollection<DicModel>();
                }
                return this.classList;
            }
        }

        /// <summary>
        /// LoadAttendList reads its Id. LoadClassList replaces it whenever the server returns
        /// classes.
        /// </summary>
        public DicModel SelectedClass
        {
            get
            {
                return this.selectedClass;
            }
            set
            {
                this.selectedClass = value;
                this.RaisePropertyChanged("SelectedClass");
            }
        }

        public bool AllSelected
        {
            get
            {
                return this.allSelected;
            }
            set
            {
                this.allSelected = value;
                this.RaisePropertyChanged("AllSelected");
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
                this.RaisePropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }

        #endregion

        #region 绑定命令
        /// <summary>
        /// 加载控件
        /// </summary>
        public ICommand UCStudentStatisticsLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        //防止重复加载
                        if (!isLoaded)
                        {
                            // Four handlers are attached here, so this block must run only once.
                            // isLoaded becomes true only when LoadData's chain ends.
                            ucStudentStatistics = x as UCStudentStatistics;
                            ixrovoProgressBar = ucStudentStatistics.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;
                            //绑定事件
                            ucStudentStatistics.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                            ucStudentStatistics.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                            ucStudentStatistics.cBoxClass.DropDownOpened += cBoxClass_DropDownOpened;
                            ucStudentStatistics.cBoxClass.DropDownClosed += cBoxClass_DropDownClosed;
                            //将当前日期赋值
                            StartDate = ucStudentStatistics.StartDate;
                            // Together with StartDate above, the view's dates are in place before
                            // LoadData. The first query therefore uses them rather than the
                            // fields' default of today.
                            EndDate = ucStudentStatistics.EndDate;
                            //加载数据
                            LoadData();
                        }
                    });
            }
        }

        public ICommand AllSelectedCommand
        {
            get
            {
                // Copies whatever value AllSelected holds when the command runs to every row.
                return new RelayCommand(() =>
                    {
                        foreach (StudentAttendStatisticsModel attendRate in AttendList)
                        {
                            attendRate.IsSelected = AllSelected;
                        }
                    });
            }
        }

        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // All returns true for an empty sequence, so with no rows AllSelected
                        // becomes true. With three rows of which one is unticked, it becomes
                        // false.
                        AllSelected = AttendList.All(p => p.IsSelected);
                    });
            }
        }


        /// <summary>
        /// 选中今天
        /// </summary>
        public ICommand TodayCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        StartDate = DateTime.Today;
                        EndDate = DateTime.Today;
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        /// <summary>
        /// 选中最近一周
        /// </summary>
        public ICommand NearWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Seven days back, so when today is the 10th the range runs from the 3rd
                        // to the 10th.
                        StartDate = DateTime.Today.AddDays(-7);
                        EndDate = DateTime.Today;
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        /// <summary>
        /// 选中最近一个月
        /// </summary>
        public ICommand NearMonthCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // AddMonths clamps to the earlier month's length, so the 31st becomes the
                        // 30th when that month has 30 days.
                        StartDate = DateTime.Today.AddMonths(-1);
                        EndDate = DateTime.Today;
                        //加载数据
                        LoadAttendListAsync();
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
                        //加载数据
                        LoadAttendListAsync();
                    });
            }
        }

        /// <summary>
        /// 导出考勤详情
        /// </summary>
        public ICommand ExportAttendDetailCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        // Only ticked rows go to the report. With none ticked, the user is asked
                        // to select students first.
                        List<StudentAttendStatisticsModel> students = AttendList.Where(p => p.IsSelected).ToList();
                        if (students != null && students.Count > 0)
                        {
                            // The report window is owned by the window hosting this control and
                            // shown modelessly, so the statistics view stays usable. It receives
                            // the date fields, which match StartDate and EndDate.
                            ReportWinow report = new ReportWinow()
                            {
                                Owner = Window.GetWindow(ucStudentStatistics)
                            };
                            report.Show();
                            report.ShowStudentEverydayAttendReport(students, startDate, endDate);
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucStudentStatistics), "请先选择学生");
                        }
                    });
            }
        }

        /// <summary>
        /// 显示详情
        /// </summary>
        public ICommand ShowDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                    {
                        // The parameter is expected to be a row's model. The detail view gets the
                        // view's year and class ids, a new list holding the current rows made by
                        // ToList, and that row.
                        StudentAttendStatisticsModel student = x as StudentAttendStatisticsModel;
                        UCStudentAttendDetail ucStudentAttendDetail = new UCStudentAttendDetail(ucStudentStatistics.YearId, ucStudentStatistics.ClassId, AttendList.ToList(), student);
                        TemplateWindow window = new TemplateWindow()
                        {
                            Title = "学生考勤详情",
                            Owner = Window.GetWindow(ucStudentStatistics)
                        };
                        window.AddChild(ucStudentAttendDetail);
                        // ShowDialog blocks this handler until the detail window is closed.
                        window.ShowDialog();
                    });
            }
        }


        #endregion

        #region 绑定事件

        void cBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            this.oldClass = this.selectedClass;
        }

        void cBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // Reloads statistics only when the class differs from the one stored when the
            // drop-down opened.
            if (this.selectedClass != this.oldClass)
            {
                LoadAttendListAsync();
            }
        }

        //按年级筛选，打开时记录上一次的选中值
        void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            this.year = this.selectedYear;
        }

        //按年级筛选，关闭是，如果选中的值改变，重新加载
        void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A new year changes the available classes, so the class list is reloaded first.
            // LoadClassList sets SelectedClass through the synchronous Dispatcher.Invoke before
            // the next continuation runs LoadAttendList.
            if (this.selectedYear != this.year)
            {
                //加载数据
                this.ixrovoProgressBar.Visibility = Visibility.Visible;
                // Unlike LoadAttendListAsync, this path does not clear AttendList first, so the
                // old rows stay until a successful load replaces them.
                Task.Factory.StartNew(() =>
                    {
                        LoadClassList();
                    }).ContinueWith(t =>
                        {
                            LoadAttendList();
                        }).ContinueWith(t =>
                            {
                                ucStudentStatistics.Dispatcher.Invoke(new Action(() =>
                                    {
                                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                    }));
                            });
            }
        }

        #endregion


        #region 加载数据

        private void LoadData()
        {
            // Each ContinueWith runs after the previous task whether it succeeded or threw. A
            // failed step therefore lets the later steps run with whatever selections exist, and
            // the last step still hides the bar and sets isLoaded.
            Task.Factory.StartNew(() =>
                {
                    LoadYearList();
                }).ContinueWith(t =>
                {
                    LoadClassList();
                }).ContinueWith(t =>
                {
                    LoadAttendList();
                }).ContinueWith(t =>
                    {
                        ucStudentStatistics.Dispatcher.Invoke(new Action(() =>
                            {
                                isLoaded = true;
                                this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                    });
        }

        //异步加载数据
        private void LoadAttendListAsync()
        {
            // Called on the UI thread from commands and drop-down handlers, so the bar and the
            // list are changed directly.
            this.ixrovoProgressBar.Visibility = Visibility.Visible;
            // Rows of the previous query are cleared first, so a failed load shows none.
            this.AttendList.Clear();

            Task.Factory.StartNew(() =>
            {
                LoadAttendList();
            }).ContinueWith(t =>
            {
                ucStudentStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private void LoadYearList()
        {
            //读取年级列表
            GetYearListForFilterHandler yearHandler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            // The request runs on the worker thread. The parsing and the list changes below run on
            // the UI thread.
            HttpResponseModel yearResult = yearHandler.GetWithJWT();

            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                ucStudentStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        // Unlike the other loaders, this one parses inside the dispatcher call.
                        // YearList is appended to without clearing, and LoadYearList is called
                        // only from LoadData.
                        List<DicModel> yearList = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());

                        foreach (DicModel year in yearList)
                        {
                            this.YearList.Add(year);
                        }

                        //进行筛选
                        if (yearList != null && yearList.Count > 0)
                        {
                            // The year the view was opened with is preferred. If the view's YearId
                            // is 5 and the list holds ids 3 and 5, year 5 is chosen. If YearId is
                            // 7, year 3, the first, is chosen.
                            if (yearList.Any(p => p.Id == ucStudentStatistics.YearId))
                            {
                                SelectedYear = yearList.FirstOrDefault(p => p.Id == ucStudentStatistics.YearId);
                            }
                            else
                            {
                                SelectedYear = yearList.FirstOrDefault();
                            }
                        }

                    }));
            }
        }

        /// <summary>
        /// Runs on a worker thread after LoadYearList or after a year change. It reads
        /// selectedYear.Id, so a year must already be selected.
        /// </summary>
        private void LoadClassList()
        {
            //读取班级列表
            GetClassListForFilterHandler classHandler = new GetClassListForFilterHandler(selectedYear.Id, string.Empty, true);
            HttpResponseModel result = classHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucStudentStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        List<DicModel> classList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                        // Cleared before filling so that classes of the previous year do not
                        // remain.
                        ClassList.Clear();
                        foreach (DicModel dic in classList)
                        {
                            ClassList.Add(dic);
                        }
                        // When the server returns no classes, SelectedClass is left as it was.
                        if (ClassList != null && ClassList.Count > 0)
                        {
                            // The class the view was opened with is preferred. Otherwise the first
                            // class is used.
                            SelectedClass = ClassList.FirstOrDefault(p => p.Id == ucStudentStatistics.ClassId) ?? ClassList.FirstOrDefault();
                        }

                    }));
            }
        }

        private void LoadAttendList()
        {
            // Both selections are read on the worker thread. The dates come from the fields, which
            // the date commands set or the Loaded command copies from the view.
            GetClassStudentAttendStatisticsHandler handler = new GetClassStudentAttendStatisticsHandler(selectedYear.Id, selectedClass.Id, startDate, endDate);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Parsed on the worker thread. Only the collection changes are sent to the
                // dispatcher.
                List<StudentAttendStatisticsModel> statisticsList = JsonHelper.ToObject<List<StudentAttendStatisticsModel>>(result.Data.ToString());
                //更新界面
                ucStudentStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        // Clearing inside the dispatcher call makes each successful load replace
                        // the rows, since the LoadData and year-change paths clear nothing
                        // beforehand.
                        this.AttendList.Clear();
                        //循环添加数据
                        foreach (StudentAttendStatisticsModel student in statisticsList)
                        {
                            AttendList.Add(student);
                        }
                    }));

            }
        }

        #endregion
    }
}
