/*
 * Fills an activity statistics view: school years, per-grade activity counts by field drawn as bar
 * and pie charts, the guide target list, and statistics across all years. The loaded command
 * stores the view and starts a chain of background steps that run one after another. Each step
 * fetches data by school or year and pushes results to the view through its Dispatcher.
 * SelectedYear, chosen by the first step, is the year the second step requests counts for, and the
 * last step hides the progress bar.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Charts;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Views.TeachPlan;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.Modules.TeachManage.Models;

#endregion using

namespace Quabetor.Modules.TeachManage.ViewModels.TeachPlan
{
    public class UCActivityStatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the loaded command; every step reads its charts, Dispatcher or progress bar.
        /// </summary>
        private UCActivityStatistics ucActivityStatistics;
        private ObservableCollection<DicModel> yearList;
        private DicModel selectedYear;
        private List<GuideModel> allGuideTargets;
        private List<GradeYearStatisticsModel> yearStatisticsList;

        #region 属性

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

        /// <summary>
        /// Replaced as a whole from LoadAllFieldList on the UI thread; only assigning a new list
        /// raises the change notification, since List&lt;T&gt; itself reports no changes.
        /// </summary>
        public List<GuideModel> AllGuideTargets
        {
            get { return allGuideTargets; }
            set
            {
                allGuideTargets = value;
                RaisePropertyChanged(() => AllGuideTargets);
            }
        }

        public List<GradeYearStatisticsModel> YearStatisticsList
        {
            get { return yearStatisticsList; }
            set
            {
                yearStatisticsList = value;
                RaisePropertyChanged(() => YearStatisticsList);
            }
        }
        #endregion 属性

        #region 命令

        public ICommand UCActivityStatisticsLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ucActivityStatistics = (UCActivityStatistics)x;
                    Init();
                });
            }
        }

        #endregion 命令

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            // Each ContinueWith waits for the previous step, so the count request sees the
            // SelectedYear set by LoadYearList, whose Dispatcher.Invoke blocks until done.
            // Continuations run even when a step fails, so the progress bar is still hidden at the
            // end.
            Task.Factory.StartNew(LoadYearList).ContinueWith(t =>
            {
                LoadFieldActivityCount();
            }).ContinueWith(t => { LoadAllFieldList(); })
                .ContinueWith(t => { LoadAllYearActivityCount(); })
                .ContinueWith(t =>
                {
                    ucActivityStatistics.Dispatcher.Invoke(new Action(() =>
                    {
                        ucActivityStatistics.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// 加载学年列表
        /// </summary>
        private void LoadYearList()
        {
            var response = new GetYearListForFilterHandler(ConfigBase.SchoolId).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                ucActivityStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    // Deserialization and adding happen inside the dispatcher call, so YearList
                    // changes on the UI thread.
                    List<DicModel> rows = response.Data.ToString().ToObject<List<DicModel>>();
                    foreach (DicModel model in rows)
                    {
                        YearList.Add(model);
                    }
                   
                    if (rows != null && rows.Count > 0)
                    {
                        // Picks the year whose Id equals ConfigBase.CurrentYearId; if none
                        // matches, SelectedYear becomes null and the next step requests with an
                        // empty year id.
                        SelectedYear = rows.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);
                    }
                }));
            }
        }

        /// <summary>
        /// 加载各个领域的活动次数
        /// </summary>
        private void LoadFieldActivityCount()
        {
            var response = new GetActivityStatisticsByYearHandler(SelectedYear == null ? string.Empty : SelectedYear.Id).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                List<ActivityStatisticsModel> rows = response.Data.ToString().ToObject<List<ActivityStatisticsModel>>();
                ucActivityStatistics.Dispatcher.Invoke(new Action(() =>
                {
                    // Old bar series are removed before the per-grade series are added.
                    ucActivityStatistics.chartFieldBar.Diagram.Series.Clear();
                    if (rows != null && rows.Count > 0)
                    {
                        foreach (ActivityStatisticsModel model in rows)
                        {
                            // A grade whose counts are all zero, or which has no counts, still
                            // gets a bar series but no pie: {A: 0, B: 0} draws two zero bars and
                            // no pie, while {A: 2, B: 3} also draws a pie with slices 2 and 3.
                            var isAllZero = model.FieldStatistics.All(p => p.Value == 0);
                            //柱状图
                            var barSeries = new BarSideBySideSeries2D()
                            {
                                DisplayName = model.GradeName
                            };
                            //饼图
                            PieSeries2D pieSeries = null;
                            if (!isAllZero)
                            {
                                pieSeries = new PieSeries2D();
                                pieSeries.Titles.Add(new Title()
                                {
                                    Content = model.GradeName
                                });
                                // The pattern prints each slice's argument, the field name, and
                                // its value, placed inside the slice.
                                SeriesLabel seriesLabel = new SeriesLabel()
                                {
                                    FontSize = 14,
                                    TextPattern = "{A}: {V}"
                                };
                                seriesLabel.SetValue(PieSeries.LabelPositionProperty, PieLabelPosition.Inside);
                                pieSeries.Label = seriesLabel;
                            }
                            foreach (KeyValuePair<string, int> pair in model.FieldStatistics)
                            {
                                // Each dictionary entry becomes one point, with the key as the
                                // argument and the count as the value.
                                SeriesPoint seriesPoint = new SeriesPoint(pair.Key, pair.Value);
                                barSeries.Points.Add(seriesPoint);
                                if (!isAllZero)
                                {
                                    pieSeries.Points.Add(seriesPoint);
                                }
                            }
                            ucActivityStatistics.chartFieldBar.Diagram.Series.Add(barSeries);
                            if (!isAllZero)
                            {
                                ucActivityStatistics.chartFieldPie.Diagram.Series.Add(pieSeries);
                            }
                        }
                    }
                    // Both charts animate even when no rows came back.
                    ucActivityStatistics.chartFieldBar.Animate();
                    ucActivityStatistics.chartFieldPie.Animate();
                }));
            }
        }

        /// <summary>
        /// 获取所有的领域列表
        /// </summary>
        private void LoadAllFieldList()
        {
            // The guide target list is requested without a school id.
            var response = new GetGuideTargetListForSelectHandler().GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var rows = response.Data.ToString().ToObject<List<GuideModel>>();
                // Assigning through the property on the UI thread raises the change notification
                // there.
                ucActivityStatistics.Dispatcher.Invoke(new Action(() => { AllGuideTargets = rows; }));
            }
        }

        /// <summary>
        /// 加载所有年次活动数量
        /// </summary>
        private void LoadAllYearActivityCount()
        {
            // Statistics across all years are requested by school only, independent of
            // SelectedYear.
            var response = new GetAllActivityStatisticsHandler(ConfigBase.SchoolId).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var rows = response.Data.ToString().ToObject<List<GradeYearStatisticsModel>>();
                ucActivityStatistics.Dispatcher.Invoke(new Action(() => { YearStatisticsList = rows; }));
            }
        }
    }
}
