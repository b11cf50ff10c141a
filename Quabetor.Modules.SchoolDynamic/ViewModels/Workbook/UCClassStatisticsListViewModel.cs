/*
 * Drives a view listing per-class workbook statistics, filtered by year, grade and a date range.
 * When the view first loads, a command wires up the two combo boxes and runs a background chain
 * that fetches years, then grades for the chosen year, then the statistics. Each step calls an
 * HTTP handler and pushes the results into bound collections through the view's dispatcher.
 * Closing a combo box after its selection changed reruns part of that chain, the search command
 * reruns only the statistics request, and the export command opens a report window over the
 * current list.
 */
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views.ReportView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Workbook;
using Quabetor.Modules.SchoolDynamic.Views.Workbook;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Workbook
{
    /// <summary>
    /// 优秀作品集评价班级统计列表
    /// </summary>
    public class UCClassStatisticsListViewModel : ViewModelBase
    {
        UCClassStatisticsList ucClassStatisticsList;            //优秀作品集评价班级统计列表
        IxroVo.ControlLibrary.IxroVoSprocketProgressBar ixrovoProgressBar;//等待进度条
        /// <summary>
        /// Set on the UI thread only after the first load chain ends; the loaded command checks it
        /// so later Loaded events neither wire the handlers again nor fetch again.
        /// </summary>
        bool isLoaded = false;                                  //是否已经加载完毕

        ObservableCollection<WorkbookClassStatisticsModel> classStatisticsList;//班级统计对象集合
        /// <summary>
        /// 设置或获取班级统计对象集合
        /// </summary>
        public ObservableCollection<WorkbookClassStatisticsModel> ClassStatisticsList
        {
            get
            {
                // Created lazily on first read, so the binding and the loader that clears and
                // refills it work on the same instance.
                if (classStatisticsList == null)
                {
                    classStatisticsList = new ObservableCollection<WorkbookClassStatisticsModel>();
                }

                return classStatisticsList;
            }
        }

        private int totalCount;
        /// <summary>
        /// 设置或获取作品总数
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Start and end of the range sent with the statistics request; editing them triggers no
        /// request by itself, and the search command picks them up.
        /// </summary>
        private DateTime startDate;
        /// <summary>
        /// 设置或获取开始日期
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        private DateTime endDate;
        /// <summary>
        /// 设置或获取结束日期
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        private ObservableCollection<DicModel> yearList;
        /// <summary>
        /// 设置或获取年份列表
        /// </summary>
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

        /// <summary>
        /// Setting SelectedYear here loads no grades; the grade reload happens only in the year
        /// drop-down closed handler.
        /// </summary>
        private DicModel selectedYear;
        /// <summary>
        /// 设置或获取选择的年份
        /// </summary>
        public DicModel SelectedYear
        {
            get { return selectedYear; }
            set
            {
                selectedYear = value;
                RaisePropertyChanged("SelectedYear");
            }
        }

        private ObservableCollection<DicModel> gradeList;
        /// <summary>
        /// 设置或获取年级列表
        /// </summary>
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
        /// <summary>
        /// 设置或获取选择的年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// 优秀作品集评价班级统计列表加载完毕后
        /// </summary>
        public ICommand UCClassStatisticsListLoaded
        {
            get
            {
                // The command parameter must be the UCClassStatisticsList itself, or the cast
                // throws. The control is kept because every later UI update goes through its
                // Dispatcher, and the export window is owned by its window.
                return new RelayCommand<object>(x =>
                {
                    if (!isLoaded)
                    {
                        //初始化优秀作品集评价班级统计列表控件
                        ucClassStatisticsList = (UCClassStatisticsList)x;
                        ixrovoProgressBar = (IxroVo.ControlLibrary.IxroVoSprocketProgressBar)ucClassStatisticsList.FindName("ixrovoProgressBar");
                        ucClassStatisticsList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucClassStatisticsList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        ucClassStatisticsList.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        ucClassStatisticsList.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 查询命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The request runs on a pool thread so the UI stays responsive; the
                    // continuation runs once it ends and hides the bar back on the UI thread.
                    Task.Factory.StartNew(LoadClassStatisticsList).
                        ContinueWith(t =>
                        {
                            ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                            }));
                        });
                });
            }
        }

        /// <summary>
        /// 导出命令
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Export needs both a year and a grade; without either the command does
                    // nothing.
                    if (selectedYear == null || selectedGrade == null)
                    {
                        return;
                    }
                    // The title is the year name, a space, then the grade name; a grade whose Id
                    // is null or empty contributes no name, leaving only the year before the fixed
                    // text.
                    string yearAndGradeName = string.Format("{0} {1}各班级作品集统计", selectedYear.DicName,
                        string.IsNullOrEmpty(selectedGrade.Id) ? string.Empty : selectedGrade.DicName);
                    // Both dates are printed with year, month and day only, so the time of day
                    // held in EndDate does not appear.
                    string date = string.Format("{0}-{1}", startDate.ToString("yyyy年MM月dd日"), endDate.ToString("yyyy年MM月dd日"));
                    ReportWinow report = new ReportWinow()
                   {
                       Title = "导出统计信息",
                       Owner = Window.GetWindow(ucClassStatisticsList)
                   };
                    // The window is shown before the report is filled and is modeless; ToList
                    // hands the report a separate list, so later reloads of the bound collection
                    // do not alter it.
                    report.Show();
                    report.ShowWorkbookClassStatisticsReport(yearAndGradeName,
                       date, classStatisticsList.ToList());
                });
            }
        }

        /// <summary>
        /// Grade selected when the grade drop-down opened, compared on close to see whether the
        /// user picked a different grade.
        /// </summary>
        DicModel grade;
        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            grade = selectedGrade;
        }

        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // Closing without choosing a different item skips the request; a new grade reloads
            // only the statistics, since the year and the grade list stay as they are.
            if (selectedGrade != grade)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadClassStatisticsList).
                    ContinueWith(t =>
                    {
                        ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
            }
        }

        /// <summary>
        /// Year selected when the year drop-down opened, kept for the same comparison on close.
        /// </summary>
        DicModel year;
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = selectedYear;
        }

        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // A new year needs a fresh grade list first: LoadGradeList resets SelectedGrade to
                // the first grade of that year, and only then does the statistics request read
                // both selections.
                Task.Factory.StartNew(LoadGradeList).
                    ContinueWith(t =>
                    {
                        LoadClassStatisticsList();
                    }).
                    ContinueWith(t =>
                    {
                        ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        void LoadData()
        {
            // The steps run one after another on pool threads, each continuation starting when the
            // previous task ends. Because each loader applies its result with the blocking
            // Dispatcher.Invoke, SelectedYear is already set when LoadGradeList reads it, and
            // SelectedGrade is set before the statistics request.
            Task.Factory.StartNew(LoadYearList).
                ContinueWith(t =>
                {
                    LoadGradeList();
                }).
                ContinueWith(t =>
                {
                    LoadClassStatisticsList();
                }).
                ContinueWith(t =>
                {
                    ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
        }

        /// <summary>
        /// 加载年份列表
        /// </summary>
        void LoadYearList()
        {
            // Years are requested for the school held in the shared configuration.
            GetYearListForFilterHandler httpHandler = new GetYearListForFilterHandler(IxroVo.CoreLibrary.CoreBase.ConfigBase.SchoolId);
            HttpResponseModel yearResult = httpHandler.GetWithJWT();
            if (yearResult != null)
            {
                // Only a ResponseStatus of 1 updates the list; any other status or a null response
                // leaves YearList and SelectedYear unchanged.
                if (yearResult.ResponseStatus == 1)
                {
                    // Parsing and filling happen inside the dispatcher call because YearList is
                    // bound to the view and is changed on the UI thread.
                    ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                    {
                        List<DicModel> dicModels = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());

                        foreach (DicModel item in dicModels)
                        {
                            // Items are appended without clearing, which fits this method's single
                            // call from the guarded first load.
                            YearList.Add(item);
                        }

                        if (dicModels != null && dicModels.Count > 0)
                        {
                            // The selection falls back to the year whose Id equals the configured
                            // current year. If none matches, the first year is taken.
                            SelectedYear = dicModels.FirstOrDefault(p => p.Id == IxroVo.CoreLibrary.CoreBase.ConfigBase.CurrentYearId) ?? dicModels[0];
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        void LoadGradeList()
        {
            GetGradeListForFilterHandler httpHandler = new GetGradeListForFilterHandler(selectedYear.Id, true);
            HttpResponseModel result = httpHandler.GetWithJWT();
            if (result != null)
            {
                if (result.ResponseStatus == 1)
                {
                    ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                    {
                        List<DicModel> dicModels = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                        // Clearing first replaces the grades of the previous year rather than
                        // mixing them in.
                        GradeList.Clear();
                        foreach (DicModel item in dicModels)
                        {
                            GradeList.Add(item);
                        }

                        if (dicModels != null && dicModels.Count > 0)
                        {
                            // The first grade is selected after every successful reload, so a year
                            // change discards the earlier grade choice.
                            SelectedGrade = dicModels[0];
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// 加载班级统计列表
        /// </summary>
        void LoadClassStatisticsList()
        {
            // The query sends the current year Id, grade Id and both ends of the date range.
            GetWorkbookClassStatisticsListHandler httpHandler = new GetWorkbookClassStatisticsListHandler(selectedYear.Id,
                selectedGrade.Id, startDate, endDate);
            HttpResponseModel result = httpHandler.GetWithJWT();
            if (result != null)
            {
                if (result.ResponseStatus == 1)
                {
                    ucClassStatisticsList.Dispatcher.Invoke(new Action(() =>
                    {
                        List<WorkbookClassStatisticsModel> classStatisticsModels = JsonHelper.ToObject<
                            List<WorkbookClassStatisticsModel>>(result.Data.ToString());

                        // The rows are replaced, not merged, so the list shows only the latest
                        // query result.
                        ClassStatisticsList.Clear();
                        foreach (WorkbookClassStatisticsModel item in classStatisticsModels)
                        {
                            ClassStatisticsList.Add(item);
                        }

                        // TotalCount sums BookNum over the new rows; for example, classes with 12,
                        // 7 and 0 books give 19. When the status isn't 1, both the list and the
                        // total keep their previous values.
                        TotalCount = ClassStatisticsList.Sum(p => p.BookNum);
                    }));
                }
            }
        }

        public UCClassStatisticsListViewModel()
        {
            // The default range covers the last month: start is midnight one calendar month back
            // and end is the current moment. AddMonths clamps to a shorter month, so on the 31st
            // following a 30-day month the start falls on the 30th.
            startDate = DateTime.Now.AddMonths(-1).Date;
            endDate = DateTime.Now;
        }
    }
}
