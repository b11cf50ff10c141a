/*
 * Drives a statistics view that filters appraise results by school year, grade, class and a date
 * range. The Loaded command keeps the control, finds its progress bar, hooks the year and grade
 * combo boxes, and starts a chain of background loads. That chain loads years, then grades for the
 * chosen year, then classes for that year and grade, then the statistics. Each load calls an HTTP
 * handler off the UI thread and fills the bound collections through the control's dispatcher,
 * setting a selection that the next step reads. Changing year or grade reloads the dependent
 * lists, while statistics reload only at start-up and on search.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.SchoolYear;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.TeachAppraise;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachAppraise
{
    /// <summary>
    /// UCAppraiseStatistics界面ViewModel类
    /// </summary>
    public class UCAppraiseStatisticsViewModel : ViewModelBase
    {
        #region 成员

        /// <summary>
        /// Set by the Loaded command. Every load and handler uses its Dispatcher, so none of them
        /// may run before that command.
        /// </summary>
        private UCAppraiseStatistics ucAppraiseStatistics { get; set; }

        /// <summary>
        /// 进度条
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar { get; set; }

        #endregion
        #region 绑定（属性）
        /// <summary>
        /// 学年列表
        /// </summary>
        public ObservableCollection<SchoolYearListModel> YearList
        {
            get
            {
                if (yearList == null)
                {
                    yearList = new ObservableCollection<SchoolYearListModel>();
                }

                return yearList;
            }
        }
        private ObservableCollection<SchoolYearListModel> yearList;

        /// <summary>
        /// 选中的学年
        /// </summary>
        public SchoolYearListModel SelectedYear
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
        private SchoolYearListModel selectedYear;

        /// <summary>
        /// 班级年级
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
        private ObservableCollection<DicModel> gradeList;

        /// <summary>
        /// 选中的班级年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get
            {
                return this.selectedGrade;
            }
            set
            {
                this.selectedGrade = value;
                this.RaisePropertyChanged("SelectedGrade");
            }
        }
        private DicModel selectedGrade;

        /// <summary>
        /// 班级列表
        /// </summary>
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
        private ObservableCollection<DicModel> classList;

        /// <summary>
        /// 选中的班级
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
        private DicModel selectedClass;

        /// <summary>
        /// 开始日期
        /// </summary>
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
        private DateTime startDate;

        /// <summary>
        /// 结束日期
        /// </summary>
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
        private DateTime endDate;

        /// <summary>
        /// 评分统计数据
        /// </summary>
        public ObservableCollection<AppraiseStatisticsModel> AppraiseStatisticList
        {
            get
            {
                if (appraiseStatisticList == null)
                {
                    appraiseStatisticList = new ObservableCollection<AppraiseStatisticsModel>();
                }

                return appraiseStatisticList;
            }
        }
        private ObservableCollection<AppraiseStatisticsModel> appraiseStatisticList;
        #endregion

        #region 绑定（命令）

        /// <summary>
        /// UCAppraiseStatistics界面Loaded命令
        /// </summary>
        public ICommand UCAppraiseStatisticsLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ucAppraiseStatistics = (UCAppraiseStatistics)x;
                    // The progress bar is found by name, so the control in the view must be named
                    // ixrovoProgressBar.
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucAppraiseStatistics.FindName("ixrovoProgressBar");
                    // Each opened handler snapshots the current selection and its closed handler
                    // compares against that snapshot, so both handlers of a pair must stay
                    // attached.
                    ucAppraiseStatistics.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                    ucAppraiseStatistics.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                    ucAppraiseStatistics.cBoxGrade.DropDownOpened += cBoxGrade_DropDownOpened;
                    ucAppraiseStatistics.cBoxGrade.DropDownClosed += cBoxGrade_DropDownClosed;
                    Init();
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
                    // The bar is shown on the UI thread before the task starts. A continuation
                    // hides it however the load ends, and LoadAppraiseStatistics catches its own
                    // errors.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(LoadAppraiseStatistics).ContinueWith(t =>
                    {
                        ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 打开评价项统计详情
        /// </summary>
        public ICommand OpenItemDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (ItemStatisticsModel)x;
                    // The clicked row's model becomes the content of a fresh UserControl rendered
                    // with the control's ItemDetailTemplate resource, and its ItemName is passed
                    // as the sub-window title.
                    var detail = new UserControl() { Content = model, ContentTemplate = (DataTemplate)ucAppraiseStatistics.Resources["ItemDetailTemplate"] };
                    ucAppraiseStatistics.OnOpenSubWindow(detail, model.ItemName);
                });
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// Year selection captured when the year drop-down opens and compared with the selection
        /// when it closes.
        /// </summary>
        private SchoolYearListModel year { get; set; }

        /// <summary>
        /// Grade selection captured when the grade drop-down opens.
        /// </summary>
        private DicModel grade { get; set; }

        /// <summary>
        /// 打开学年下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            this.year = this.selectedYear;
        }

        /// <summary>
        /// 关闭学年下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // Only a different selection triggers a reload, so choosing the same year again does
            // nothing. LoadGradeList sets SelectedGrade to the first grade before LoadClassList
            // runs, so the classes follow the new year. Statistics are not refreshed here; that
            // waits for a search.
            if (this.selectedYear != this.year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadGradeList).ContinueWith(t =>
                {
                    LoadClassList();
                    ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
            }
        }

        /// <summary>
        /// 关闭班级年级下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // A changed grade reloads only the classes, and does so without showing the progress
            // bar.
            if (this.selectedGrade != this.grade)
            {
                Task.Factory.StartNew(LoadClassList);
            }
        }

        /// <summary>
        /// 打开班级年级下拉列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            this.grade = this.selectedGrade;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // AddMonths keeps the time of day and clamps the day to the earlier month's length, so
            // the default range spans about one month ending now.
            this.StartDate = DateTime.Now.AddMonths(-1);
            this.EndDate = DateTime.Now;
            // Each continuation starts after the previous step finishes, even if that step threw.
            // Each step reads the selection that the step before it set through a blocking Invoke.
            // Init only hides the progress bar at the end and never shows it.
            Task.Factory.StartNew(LoadYearList).ContinueWith(t =>
            {
                LoadGradeList();
            }).ContinueWith(t =>
            {
                LoadClassList();
            }).ContinueWith(t =>
            {
                LoadAppraiseStatistics();
            }).ContinueWith(t =>
            {
                ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载学年列表
        /// </summary>
        private void LoadYearList()
        {
            // Requests the years for the configured school. Only ResponseStatus 1 updates the
            // list.
            var response = new GetSchoolYearListHandler(ConfigBase.SchoolId).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var yearList = JsonHelper.ToObject<List<SchoolYearListModel>>(response.Data.ToString());
                ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    YearList.Clear();
                    foreach (var item in yearList)
                    {
                        this.YearList.Add(item);
                    }

                    if (yearList.Count > 0)
                    {
                        // Selects the year whose YearId equals ConfigBase.CurrentYearId. With no
                        // match SelectedYear becomes null, and the later requests then send an
                        // empty year id.
                        this.SelectedYear = yearList.FirstOrDefault(p => p.YearId == ConfigBase.CurrentYearId);
                    }
                }));
            }
        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // A null year sends an empty string as the year filter.
            var gradeRequest = new GetGradeListForFilterHandler(selectedYear == null ? string.Empty : selectedYear.YearId, false);
            var result = gradeRequest.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    // Parsed inside the dispatched action. A null result leaves both the list and
                    // the selection as they were.
                    var gradeList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    if (gradeList != null)
                    {
                        GradeList.Clear();
                        foreach (var item in gradeList)
                        {
                            GradeList.Add(item);
                        }

                        // An empty list clears GradeList but keeps the previous SelectedGrade.
                        if (GradeList.Count > 0)
                        {
                            SelectedGrade = GradeList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            // Filters by year id and grade Id, each replaced by an empty string when nothing is
            // selected.
            var classRequest = new GetClassListForFilterHandler(selectedYear == null ? string.Empty : selectedYear.YearId, selectedGrade == null ? string.Empty : selectedGrade.Id, true);
            var result = classRequest.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    var classList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    if (classList != null)
                    {
                        ClassList.Clear();
                        foreach (var item in classList)
                        {
                            ClassList.Add(item);
                        }

                        if (ClassList.Count > 0)
                        {
                            SelectedClass = ClassList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载评分统计
        /// </summary>
        private void LoadAppraiseStatistics()
        {
            try
            {
                // The grade is sent as its Tag converted to int, not its Id, and no grade sends 0.
                // A Tag that cannot be converted makes Convert.ToInt32 throw, which the catch
                // below reports.
                var result = new GetAppraiseStatisticsListHandler(selectedYear == null ? string.Empty : selectedYear.YearId, ConfigBase.SchoolId, selectedGrade == null ? 0 : Convert.ToInt32(selectedGrade.Tag), selectedClass == null ? string.Empty : selectedClass.Id, this.StartDate, this.EndDate).GetWithJWT();
                if (result != null && result.ResponseStatus == 1)
                {
                    var modelList = JsonHelper.ToObject<List<AppraiseStatisticsModel>>(result.Data.ToString());
                    ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        // The table is cleared before the null check, so an empty result empties
                        // it. A response with a status other than 1 never reaches here and leaves
                        // the old rows.
                        AppraiseStatisticList.Clear();
                        if (modelList != null && modelList.Count > 0)
                        {
                            foreach (var item in modelList)
                            {
                                if (item.ItemList != null && item.ItemList.Count > 0)
                                {
                                    foreach (var ita in item.ItemList)
                                    {
                                        if (ita.LevelList != null && ita.LevelList.Count > 0)
                                        {
                                            // Items with levels get two display modes with ids "0"
                                            // and "1". Items without levels get neither this list
                                            // nor LevelGroupList, but they are still added to the
                                            // table.
                                            ita.ShowModeList = new List<DicModel>() { 
                                                new DicModel(){ Id = "0",DicName = "折线图" },
                                                new DicModel(){ Id = "1",DicName = "饼状图" }
                                            };

                                            // Held as a double so the division below yields
                                            // fractions even when the counts are whole numbers.
                                            double totalCount = ita.LevelList.Sum(p => p.AppraiseCount);

                                            // Levels are grouped by item, level id and level name.
                                            // Each group's share of the item's total count is
                                            // rounded to three decimals, and a zero total gives
                                            // every group 0 instead of dividing by zero. For
                                            // example, counts 3, 5 and 2 give 0.3, 0.5 and 0.2,
                                            // and a count of 1 out of 3 gives 0.333.
                                            ita.LevelGroupList = ita.LevelList.GroupBy(p => new { p.ItemId, p.LevelId, p.LevelName }).Select(p => new LevelPieModel()
                                            {
                                                LevelName = p.Key.LevelName,
                                                AppraiseCount = Math.Round((totalCount != 0 ? p.Sum(t => t.AppraiseCount) / totalCount : 0), 3)
                                            }).ToList();
                                        }
                                    }
                                }

                                AppraiseStatisticList.Add(item);
                            }
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                // Any exception from the request or parsing is logged and then reported in a
                // message box owned by the control's window.
                LogHelper.Error(e);
                ucAppraiseStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucAppraiseStatistics), "加载失败");
                }));
            }
        }
        #endregion
    }
}
