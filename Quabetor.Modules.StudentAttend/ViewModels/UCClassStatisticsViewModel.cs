/*
 * Drives a class attendance statistics screen: it lists per-class attendance rows for a chosen
 * school year, grade and date range. It also opens report windows or a per-student view for chosen
 * classes. The view arrives through the loaded command, which hooks the year and grade drop-downs
 * and starts a chain of background tasks. That chain loads years, then grades, then attendance
 * rows, and each step reads the selection the step before it set. HTTP calls run on worker
 * threads, while changes to the bound collections and the progress bar go back through the view's
 * Dispatcher. Date buttons, search and a grade change reload only the rows; a year change reloads
 * grades first.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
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
    public class UCClassStatisticsViewModel : ViewModelBase
    {
        #region Private Field
        /// <summary>
        /// Assigned only by the loaded command. Every command and loader uses it for its
        /// Dispatcher, owner windows and named controls, so none of them can work before that
        /// command has run.
        /// </summary>
        UCClassStatistics ucClassStatistics;
        IxroVoSprocketProgressBar ixrovoProgressBar;
        ReportWinow reportWindow;
        /// <summary>
        /// Set to true in the last step of LoadData, on the UI thread; until then the loaded
        /// command repeats its setup.
        /// </summary>
        bool isLoaded = false;
        #endregion

        #region Property 
        ObservableCollection<ClassAttendStatisticsModel> attendList;
        //班级考勤数列表
        public ObservableCollection<ClassAttendStatisticsModel> AttendList
        {
            // The collection is created on first read and never replaced; loaders only Clear and
            // Add, so bindings keep the same instance.
            get
            {
                if (attendList == null)
                {
                    attendList = new ObservableCollection<ClassAttendStatisticsModel>();
                }
                return attendList;
            }
        }

        ObservableCollection<DicModel> yearList;
        //学年列表
        public ObservableCollection<DicModel> YearList
        {
            get
            {
                if (yearList == null)
                {
                    yearList = new ObservableCollection<DicModel>();
                }
                return yearList;
            }
        }

        DicModel selectedYear;
        //选中的学年
        public DicModel SelectedYear
        {
            get
            {
                return selectedYear;
            }
            set
            {
                selectedYear = value;
                RaisePropertyChanged("SelectedYear");
            }
        }

        ObservableCollection<DicModel> gradeList;
        //年级列表
        public ObservableCollection<DicModel> GradeList
        {
            get
            {
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<DicModel>();
                }
                return gradeList;
            }
        }

        DicModel selectedGrade;
        //选中的年级
        public DicModel SelectedGrade
        {
            get
            {
                return selectedGrade;
            }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        //是否全选
        bool allSelected;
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
        /// Defaults to today, like EndDate, so the first load queries only today's attendance.
        /// </summary>
        DateTime startDate = DateTime.Today;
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

        DateTime endDate = DateTime.Today;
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

        #endregion

        #region Command 
        public ICommand UCClassStatisticsLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of this property, so the isLoaded
                // flag, not the command instance, prevents repeated setup.
                return new RelayCommand<object>((x) =>
                {
                    if (!isLoaded)
                    {
                        // The parameter must be the UCClassStatistics control itself; any other
                        // object makes this cast throw.
                        ucClassStatistics = (UCClassStatistics)x;

                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucClassStatistics.FindName("ixrovoProgressBar");

                        // Each drop-down stores the selection when it opens and compares it when
                        // it closes, so a reload happens once per changed choice rather than once
                        // per item the user passes over.
                        ucClassStatistics.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucClassStatistics.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        ucClassStatistics.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        ucClassStatistics.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;

                        LoadData();
                    }
                });
            }
        }

        //全选
        public ICommand AllSelectedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Pushes the current AllSelected value onto every row, so the property must
                    // already hold the new check state when the command runs.
                    foreach (ClassAttendStatisticsModel item in AttendList)
                    {
                        item.IsSelected = AllSelected;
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
                    // All returns true for an empty sequence, so with no rows this sets
                    // AllSelected to true.
                    AllSelected = AttendList.All(p => p.IsSelected);
                });
            }
        }

        //查询
        public ICommand TodayCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StartDate = DateTime.Today;
                    EndDate = DateTime.Today;

                    LoadAttendListAsync();
                });
            }
        }

        public ICommand NearWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Both ends are whole days: if today is the 15th, the range runs from the 8th
                    // through the 15th.
                    StartDate = DateTime.Today.AddDays(-7);
                    EndDate = DateTime.Today;

                    LoadAttendListAsync();
                });
            }
        }

        public ICommand NearMonthCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // AddMonths clamps to the last valid day, so on the 31st of a month that
                    // follows a 30-day month, the start is the 30th of that previous month.
                    StartDate = DateTime.Today.AddMonths(-1);
                    EndDate = DateTime.Today;

                    LoadAttendListAsync();
                });
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    LoadAttendListAsync();
                });
            }
        }

        //导出一个年级的班级统计
        public ICommand ExportAttendStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    reportWindow = new ReportWinow();
                    reportWindow.Owner = Window.GetWindow(ucClassStatistics);
                    reportWindow.Show();
                    // Only the year id and the date range reach the report; the selected grade and
                    // the row check boxes are not passed.
                    reportWindow.ShowAttendStatisticsReport(selectedYear.Id, startDate, endDate);
                });
            }
        }

        //导出班级每日考勤
        public ICommand ExportClassStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only checked rows are exported; with none checked, a message is shown
                    // instead of a report.
                    List<ClassAttendStatisticsModel> list = AttendList.Where(p => p.IsSelected == true).ToList();
                    if (list != null && list.Count > 0)
                    {
                        reportWindow = new ReportWinow();
                        reportWindow.Owner = Window.GetWindow(ucClassStatistics);
                        reportWindow.Show();
                        reportWindow.ShowClassEverydayAttendReport(list, startDate, endDate);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucClassStatistics), "请先选择班级");
                    }
                });
            }
        }

        //导出班级个人详情
        public ICommand ExportClassDetailCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    List<ClassAttendStatisticsModel> list = AttendList.Where(p => p.IsSelected == true).ToList();
                    if (list != null && list.Count > 0)
                    {
                        SetMoneyWindow sw = new SetMoneyWindow();
                        sw.Owner = Window.GetWindow(ucClassStatistics);
                        // The report opens only when the dialog returns true; the dialog's IsMoney
                        // and Mondy values are then passed to the report.
                        if (sw.ShowDialog().Value)
                        {
                            reportWindow = new ReportWinow();
                            reportWindow.Owner = Window.GetWindow(ucClassStatistics);
                            reportWindow.Show();
                            reportWindow.ShowClassEverybodyAttendReport(selectedYear.Id, list, startDate, endDate, sw.IsMoney, sw.Mondy);
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucClassStatistics), "请先选择班级");
                    }
                });
            }
        }

        //学生考勤统计
        public ICommand ShowDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ClassAttendStatisticsModel model = (ClassAttendStatisticsModel)x;

                    // num tells the student view which range button was active: 0 today, 1 week, 2
                    // month, 3 custom. It stays 0 if no button is checked.
                    int num = 0;
                    if (ucClassStatistics.rbtnToday.IsChecked == true)
                    {
                        num = 0;
                        // Preset ranges are recomputed from today here, so the student view gets
                        // the button's range even if the rows on screen were loaded earlier. The
                        // custom range keeps the current StartDate and EndDate.
                        StartDate = DateTime.Today;
                        EndDate = DateTime.Today;
                    }
                    else if (ucClassStatistics.rbtnWeek.IsChecked == true)
                    {
                        num = 1;
                        StartDate = DateTime.Today.AddDays(-7);
                        EndDate = DateTime.Today;
                    }
                    else if (ucClassStatistics.rbtnMonth.IsChecked == true)
                    {
                        num = 2;
                        StartDate = DateTime.Today.AddMonths(-1);
                        EndDate = DateTime.Today;
                    }
                    else if (ucClassStatistics.rbtnCustom.IsChecked == true)
                    {
                        num = 3;
                    }

                    // The year comes from the current selection and the class from the clicked
                    // row, so the student view is scoped to one class in one year.
                    UCStudentStatistics s = new UCStudentStatistics(selectedYear.Id, model.ClassId, num, StartDate, EndDate);
                    ucClassStatistics.OnOpenSubWindow(s, "班级考勤");
                });
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Snapshot of the grade selection, taken when the grade drop-down opens.
        /// </summary>
        DicModel grade;
        void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            grade = selectedGrade;
        }

        void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // This is a reference comparison: choosing the same DicModel instance again does not
            // trigger a reload.
            if (selectedGrade != grade)
            {
                LoadAttendListAsync();
            }
        }

        DicModel year;
        void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = selectedYear;
        }

        void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A year change needs a new grade list first, because LoadGradeList resets
            // SelectedGrade to the first grade and the attendance query then uses that grade.
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // ContinueWith with default options runs each step after the previous one ends,
                // whether it succeeded or threw, so the progress bar is hidden in either case.
                Task.Factory.StartNew(() =>
                {
                    //加载年级列表
                    LoadGradeList();
                }).ContinueWith(t =>
                {
                    LoadAttendList();
                }).ContinueWith(t =>
                {
                    ucClassStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        void LoadData()
        {
            // The first three steps share ConfigBase's cancellation token, so cancelling it skips
            // the steps that have not started. The last step has no token, so it still runs, hides
            // the bar and sets isLoaded.
            Task.Factory.StartNew(() =>
            {
                //加载学年列表
                LoadYearList();
            }, ConfigBase.CancellationToken.Token).ContinueWith((t) =>
            {
                //加载年级列表
                LoadGradeList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadAttendList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                ucClassStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 加载学年列表
        /// </summary>
        void LoadYearList()
        {
            // The year list is requested for the school id held in ConfigBase.
            GetYearListForFilterHandler handler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            HttpResponseModel yearResult = handler.GetWithJWT();
            // Only a response with ResponseStatus 1 is used; otherwise the year list and selection
            // stay unchanged.
            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                ucClassStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    // Deserialization and the collection updates both run on the UI thread inside
                    // the Invoke.
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());

                    foreach (DicModel model in list)
                    {
                        YearList.Add(model);
                    }

                    if (list != null && list.Count > 0)
                    {
                        // The default year is ConfigBase.CurrentYearId if the returned list
                        // contains it, otherwise the first entry. For example, if ids A, B and C
                        // come back and CurrentYearId is B, then B is selected.
                        if (list.Any(p => p.Id == ConfigBase.CurrentYearId))
                        {
                            SelectedYear = list.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);
                        }
                        else
                        {
                            SelectedYear = list.FirstOrDefault();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        void LoadGradeList()
        {
            // With no selected year, an empty id is sent.
            GetGradeListForFilterHandler gradeHanlder = new GetGradeListForFilterHandler(selectedYear != null ? selectedYear.Id : string.Empty, true);
            HttpResponseModel result = gradeHanlder.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucClassStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    // The list is cleared first, so switching years replaces the grades instead of
                    // appending to them.
                    GradeList.Clear();
                    foreach (DicModel model in list)
                    {
                        GradeList.Add(model);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // The first grade is always selected after a successful load, so any
                        // previous grade choice is dropped.
                        SelectedGrade = list[0];
                    }
                }));
            }
        }

        void LoadAttendListAsync()
        {
            // Runs on the UI thread, called from the date and search commands and from the grade
            // drop-down close.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // Rows of the previous query are cleared first, so a failed load shows none.
            AttendList.Clear();
            Task.Factory.StartNew(() =>
            {
                LoadAttendList();
            }).ContinueWith(t =>
            {
                ucClassStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// Runs on a worker thread. It reads the backing fields directly, so it uses whatever year,
        /// grade and dates were set before it started. On a failed or non-1 response, the list
        /// stays empty.
        /// </summary>
        void LoadAttendList()
        {
            // A missing year or grade is sent as an empty id. The dates are whatever the backing
            // fields held when the task started.
            GetClassAttendStatisticsHandler statiticsHandler = new GetClassAttendStatisticsHandler(selectedYear != null ? selectedYear.Id : string.Empty
                , selectedGrade != null ? selectedGrade.Id : string.Empty, startDate, endDate);
            HttpResponseModel result = statiticsHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // The response is parsed on the worker thread; only the collection changes go
                // through the Dispatcher.
                List<ClassAttendStatisticsModel> list = JsonHelper.ToObject<List<ClassAttendStatisticsModel>>(result.Data.ToString());
                ucClassStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    // Clearing here as well lets the LoadData and year-change paths, which do not
                    // clear beforehand, replace the rows instead of adding to them.
                    AttendList.Clear();
                    if (list != null)
                    {
                        foreach (ClassAttendStatisticsModel model in list)
                        {
                            AttendList.Add(model);
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
