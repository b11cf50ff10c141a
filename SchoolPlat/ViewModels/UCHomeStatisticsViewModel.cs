/*
 * Fills the home statistics view. On load, it looks up two charts and two filter controls by name.
 * Unless IsLoaded is set, it then runs one background chain that fetches totals and filter
 * options, student attendance, class statistics and three rankings, one after another. Each loader
 * makes a blocking JWT request on the worker thread and then applies the result on the view's
 * dispatcher. Changing a filter reruns only the matching chart loader on a new task, passing the
 * selected id as either a grade id or a class id. The ranking collections are created lazily and
 * afterwards only cleared and refilled, so bound lists keep the same instance.
 */
using DevExpress.Xpf.Charts;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.HomePage;
using SchoolPlat.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SchoolPlat.ViewModels
{
    public class UCHomeStatisticsViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// These fields are filled from the view by name in the loaded command; every loader reads
        /// them, so none may run before that command.
        /// </summary>
        private UCHomeStatistics ucHomeStatistics = null;        //主页统计界面
        private ChartControl chartStudentAttend = null;          //学生考勤图表
        private ChartControl chartClassStatistics = null;        //班级考勤统计图表
        private UCSearchOption ucSearchOption1 = null;           //学生考勤筛选
        private UCSearchOption ucSearchOption2 = null;           //班级考勤统计刷选
        private CountModel totalNum = null;
        public CountModel TotalNum
        {
            get { return totalNum; }
            set
            {
                totalNum = value;
                RaisePropertyChanged("TotalNum");
            }
        }
        /// <summary>
        /// Largest daily value in the last attendance response, or 0 when the response holds no
        /// days.
        /// </summary>
        private int maxStudentCount;
        public int MaxStudentCount
        {
            get { return this.maxStudentCount; }
            set
            {
                this.maxStudentCount = value;
                RaisePropertyChanged("MaxStudentCount");
            }
        }
        /// <summary>
        /// Created on first read and never replaced; the loaders clear and refill it on the UI
        /// thread, so the binding receives collection change notifications.
        /// </summary>
        private ObservableCollection<RankingModel> teacherRanking = null;
        public ObservableCollection<RankingModel> TeacherRanking
        {
            get
            {
                if (teacherRanking == null)
                {
                    teacherRanking = new ObservableCollection<RankingModel>();
                }
                return teacherRanking;
            }
        }
        private ObservableCollection<RankingModel> classRanking = null;
        public ObservableCollection<RankingModel> ClassRanking
        {
            get
            {
                if (classRanking == null)
                {
                    classRanking = new ObservableCollection<RankingModel>();
                }
                return classRanking;
            }
        }
        private ObservableCollection<RankingModel> parentRanking = null;
        public ObservableCollection<RankingModel> ParentRanking
        {
            get
            {
                if (parentRanking == null)
                {
                    parentRanking = new ObservableCollection<RankingModel>();
                }
                return parentRanking;
            }
        }
        /// <summary>
        /// Plain flag with no change notification; when true, the loaded command still wires the
        /// controls but skips the initial fetch.
        /// </summary>
        private bool isLoaded = false;
        public bool IsLoaded
        {
            get { return this.isLoaded; }
            set { this.isLoaded = value; }
        }
        #endregion

        #region 命令
        /// <summary>
        /// The parameter must be the UCHomeStatistics view, and it must contain elements named
        /// chartStudentAttend, chartClassStatistics, ucSearchOption1 and ucSearchOption2; the casts
        /// and handler subscriptions depend on them.
        /// </summary>
        public ICommand UCHomeStatisticsLoadedCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    ucHomeStatistics = (UCHomeStatistics)x;
                    chartStudentAttend = (ChartControl)ucHomeStatistics.FindName("chartStudentAttend");
                    chartClassStatistics = (ChartControl)ucHomeStatistics.FindName("chartClassStatistics");
                    ucSearchOption1 = (UCSearchOption)ucHomeStatistics.FindName("ucSearchOption1");
                    ucSearchOption1.SelectChanged += UcSearchOption1_SelectChanged;
                    ucSearchOption2 = (UCSearchOption)ucHomeStatistics.FindName("ucSearchOption2");
                    ucSearchOption2.SelectChanged += UcSearchOption2_SelectChanged;
                    if (!isLoaded)
                    {
                        LoadData();
                    }
                });
            }
        }

        private void UcSearchOption1_SelectChanged(object sender, SearchOptionModel seachOption)
        {
            // Runs on a task because the loader blocks on its HTTP call. OptionType 0 passes the
            // id as the grade id; any other type passes it as the class id, leaving the other id
            // empty.
            Task.Factory.StartNew(() =>
            {
                if (seachOption.OptionType == 0)
                {
                    LoadStudentAttendStatistics(seachOption.Id, string.Empty);
                }
                else
                {
                    LoadStudentAttendStatistics(string.Empty, seachOption.Id);
                }
            });
        }

        private void UcSearchOption2_SelectChanged(object sender, SearchOptionModel seachOption)
        {
            // Same grade or class split as the first filter, but it refreshes the class statistics
            // chart.
            Task.Factory.StartNew(() =>
            {
                if (seachOption.OptionType == 0)
                {
                    GetClassStatistics(seachOption.Id, string.Empty);
                }
                else
                {
                    GetClassStatistics(string.Empty, seachOption.Id);
                }
            });
        }
        #endregion

        #region 方法
        private void LoadData()
        {
            // Shown here on the calling thread and hidden only by the last step of the chain.
            ucHomeStatistics.ixrovoProgressBar.Visibility = Visibility.Visible;
            // Each ContinueWith starts when the previous step has finished, so the requests run
            // strictly one at a time; with default options, a step still runs when the one before
            // it threw. The final step passes no token, so it is scheduled even after the others
            // were cancelled, and the progress bar is hidden.
            Task.Factory.StartNew(LoadTotalNum, ConfigBase.CancellationToken.Token).
            ContinueWith(t => LoadStudentAttendStatistics(), ConfigBase.CancellationToken.Token).
            ContinueWith(t => GetClassStatistics(), ConfigBase.CancellationToken.Token).
            ContinueWith(t => LoadClassRanking(), ConfigBase.CancellationToken.Token).
            ContinueWith(t => LoadTeacherRanking(), ConfigBase.CancellationToken.Token).
            ContinueWith(t => LoadParentRanking(), ConfigBase.CancellationToken.Token).
            ContinueWith(t => 
            ucHomeStatistics.Dispatcher.Invoke(new Action(()=>
            {
                ucHomeStatistics.ixrovoProgressBar.Visibility = Visibility.Collapsed;
            })));
        }

        /// <summary>
        /// Both requests complete before switching to the UI thread, so the dispatcher block only
        /// parses the results and assigns them.
        /// </summary>
        public void LoadTotalNum()
        {
            //获取总数
            var getCountModelHandler = new GetCountModelHandler(ConfigBase.CurrentYearId);
            var result = getCountModelHandler.GetWithJWT();
            //获取筛选项
            var getSearchOptionsHandler = new GetSearchOptionsHandler(ConfigBase.CurrentYearId);
            var getSearchOptionsResult = getSearchOptionsHandler.GetWithJWT();
            ucHomeStatistics.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null)
                {
                    if (result.ResponseStatus == 1)
                    {
                        TotalNum = JsonHelper.ToObject<CountModel>(result.Data.ToString());
                    }
                }
                if (getSearchOptionsResult != null)
                {
                    if (getSearchOptionsResult.ResponseStatus == 1)
                    {
                        // Options arrive as a map from a string key to a list of
                        // SearchOptionModel, and both filter controls receive the same map.
                        var dic = JsonHelper.ToObject<Dictionary<string, List<SearchOptionModel>>>(getSearchOptionsResult.Data.ToString());
                        if (dic != null)
                        {
                            ucSearchOption1.ShowData(dic);
                            ucSearchOption2.ShowData(dic);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// The initial load passes null ids; the filter handlers pass string.Empty for whichever id
        /// is not selected.
        /// </summary>
        public void LoadStudentAttendStatistics(string gradeId = null, string classId = null)
        {
            var schoolId = ConfigBase.SchoolId;
            var gradeIdDefine = gradeId;
            var classIdDefine = classId;
            // The range runs from one month before now to one day after now, both written with the
            // default DateTime text of the current culture.
            var getStudentAttendStatisticsHandler = new GetStudentAttendStatisticsHandler(schoolId, gradeIdDefine, classIdDefine, DateTime.Now.AddMonths(-1).ToString(), DateTime.Now.AddDays(1).ToString());
            var result = getStudentAttendStatisticsHandler.GetWithJWT();
            ucHomeStatistics.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null)
                {
                    if (result.ResponseStatus == 1)
                    {
                        var dic = JsonHelper.ToObject<Dictionary<DateTime,int>>(result.Data.ToString());
                        if (dic != null)
                        {
                            // The empty check is needed because Max throws on an empty sequence;
                            // for daily values 12, 30 and 7, the result is 30.
                            MaxStudentCount = dic.Count > 0 ? dic.Values.Max() : 0;
                            // Series 0 is cleared and rebuilt with one point per entry, using the
                            // date as the argument and the count as the value.
                            var s = chartStudentAttend.Diagram.Series[0].Points;
                            s.Clear();
                            foreach (var item in dic)
                            {
                                SeriesPoint point = new SeriesPoint(item.Key, item.Value);
                                chartStudentAttend.Diagram.Series[0].Points.Add(point);
                            }
                            chartStudentAttend.Animate();
                        }
                    }
                }
            }));
        }

        public void GetClassStatistics(string gradeId = null, string classId = null)
        {
            var schoolId = ConfigBase.SchoolId;
            var gradeIdDefine = gradeId;
            var classIdDefine = classId;
            var getClassStatisticsHandler = new GetClassStatisticsHandler(schoolId, gradeIdDefine, classIdDefine, DateTime.Now.AddMonths(-1).ToString(), DateTime.Now.AddDays(1).ToString());
            var result = getClassStatisticsHandler.GetWithJWT();
            // Built on the worker thread; when the request fails or the list is null, it stays
            // empty, and the dispatcher block then just clears all five series.
            Dictionary<string, IEnumerable<ClassStatisticsModel>> dic = new Dictionary<string, IEnumerable<ClassStatisticsModel>>();
            if (result != null)
            {
                if (result.ResponseStatus == 1)
                {
                    var list = JsonHelper.ToObject<List<ClassStatisticsModel>>(result.Data.ToString());
                    if (list != null)
                    {
                        // Distinct item names, each of which becomes one series with its entries
                        // sorted by ItemDate. For entries A on day 2, B on day 1 and A on day 1,
                        // the map is A to [day 1, day 2] and B to [day 1].
                        var items = list.GroupBy(p => p.ItemName).Select(p => p.Key);
                        foreach (var item in items)
                        {
                            // The query is deferred and is only enumerated later, inside the
                            // dispatcher block, when points are added.
                            IOrderedEnumerable<ClassStatisticsModel> arr = list.Where(t => t.ItemName == item).OrderBy(p => p.ItemDate);
                            dic.Add(item, arr);
                        }
                    }
                }
            }

            ucHomeStatistics.Dispatcher.Invoke(new Action(() =>
            {
                // All five series are cleared first, so series without a matching item name stay
                // empty but keep their previous DisplayName.
                var s1 = chartClassStatistics.Diagram.Series[0].Points;
                s1.Clear();
                var s2 = chartClassStatistics.Diagram.Series[1].Points;
                s2.Clear();
                var s3 = chartClassStatistics.Diagram.Series[2].Points;
                s3.Clear();
                var s4 = chartClassStatistics.Diagram.Series[3].Points;
                s4.Clear();
                var s5 = chartClassStatistics.Diagram.Series[4].Points;
                s5.Clear();
                int i = 0;
                // The n-th item name goes to Series[n], so the diagram must have at least as many
                // series as there are distinct item names.
                foreach (KeyValuePair<string, IEnumerable<ClassStatisticsModel>> item in dic)
                {

                    chartClassStatistics.Diagram.Series[i].DisplayName = item.Key;
                    foreach (var item1 in item.Value)
                    {
                        SeriesPoint point = new SeriesPoint(item1.ItemDate, item1.ItemNum);
                        chartClassStatistics.Diagram.Series[i].Points.Add(point);
                    }
                    i++;
                }
                chartClassStatistics.Animate();
            }));
        }
        /// <summary>
        /// Replaces the class ranking only when a non-null list arrives; after a failed request,
        /// the previous entries remain.
        /// </summary>
        public void LoadClassRanking()
        {
            var getClassRankingHandler = new GetClassRankingHandler(ConfigBase.CurrentYearId);
            var result = getClassRankingHandler.GetWithJWT();
            ucHomeStatistics.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null)
                {
                    if (result.ResponseStatus == 1)
                    {
                        var list = JsonHelper.ToObject<List<RankingModel>>(result.Data.ToString());
                        if (list != null)
                        {
                            ClassRanking.Clear();
                            foreach (var item in list)
                            {
                                ClassRanking.Add(item);
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Same flow as LoadClassRanking, filling TeacherRanking instead.
        /// </summary>
        public void LoadTeacherRanking()
        {
            var getTeacherRankingHandler = new GetTeacherRankingHandler(ConfigBase.CurrentYearId);
            var result = getTeacherRankingHandler.GetWithJWT();
            ucHomeStatistics.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null)
                {
                    if (result.ResponseStatus == 1)
                    {
                        var list = JsonHelper.ToObject<List<RankingModel>>(result.Data.ToString());
                        if (list != null)
                        {
                            TeacherRanking.Clear();
                            foreach (var item in list)
                            {
                                TeacherRanking.Add(item);
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Same flow again for ParentRanking; it is the last fetch in the LoadData chain, right
        /// before the progress bar is hidden.
        /// </summary>
        public void LoadParentRanking()
        {
            var getParentRankingHandler = new GetParentRankingHandler(ConfigBase.CurrentYearId);
            var result = getParentRankingHandler.GetWithJWT();
            ucHomeStatistics.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null)
                {
                    if (result.ResponseStatus == 1)
                    {
                        var list = JsonHelper.ToObject<List<RankingModel>>(result.Data.ToString());
                        if (list != null)
                        {
                            ParentRanking.Clear();
                            foreach (var item in list)
                            {
                                ParentRanking.Add(item);
                            }
                        }
                    }
                }
            }));
        }
        #endregion
    }
}
