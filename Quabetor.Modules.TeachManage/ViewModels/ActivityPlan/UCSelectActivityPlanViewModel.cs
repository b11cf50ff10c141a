/*
 * Backs a courseware picker. The Loaded command captures the view, subscribes to its scroll viewer
 * and loads the first page of the school's courseware. Scrolling to the bottom advances startNum
 * by one page and appends the next page, while the search command resets startNum to 1 so the list
 * is replaced. LoadCoursewareList chooses between replacing and appending from the startNum it
 * read. isLoading lets only one scroll-triggered page load run at a time. Choosing an item fills
 * the view's AddModel and hands a new WeekActivityListModel back through OnClosed.
 */
namespace Quabetor.Modules.TeachManage.ViewModels.ActivityPlan
{
    using IxroVo.ControlLibrary;
    using IxroVo.CoreLibrary.CoreBase;
    using IxroVo.CoreLibrary.PublicLib;
    using IxroVo.ShareLibrary.Models.TeachManage;
    using IxroVo.ShareLibrary.Views;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Quabetor.HttpRequest.Handlers;
    using Quabetor.HttpRequest.Models.Courseware;
    using Quabetor.Modules.CoursewareLib.Views.Courseware;
    using Quabetor.Modules.TeachManage.Views.ActivityPlan;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class UCSelectActivityPlanViewModel : ViewModelBase
    {
        private UCSelectActivityPlan ucSelectActivityPlan;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        private TemplateWindow templateWindow;
        private int startNum = 1;
        private int onePageNum = 20;
        /// <summary>
        /// Set when a scroll-triggered page load starts and cleared on the UI thread after it ends,
        /// so further bottom hits are ignored in between.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Read by LoadCoursewareList on each request; changing it alone does not reload the list,
        /// SearchCommand does.
        /// </summary>
        private string searchKey = string.Empty;

        private ObservableCollection<CoursewareListModel> coursewareList = new ObservableCollection<CoursewareListModel>();

        /// <summary>
        /// 课件列表
        /// </summary>
        public ObservableCollection<CoursewareListModel> CoursewareList
        {
            get
            {
                return this.coursewareList;
            }
            set
            {
                this.coursewareList = value;
                this.RaisePropertyChanged("CoursewareList");
            }
        }

        /// <summary>
        /// 获取或设置搜索关键字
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
        /// 请求页面初始化完成时调用
        /// </summary>
        public ICommand UCSelectActivityPlanLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    this.ucSelectActivityPlan = (UCSelectActivityPlan)x;
                    this.ixrovoProgressBar = (IxroVoSprocketProgressBar)this.ucSelectActivityPlan.FindName("ixrovoProgressBar");

                    // Infinite scrolling starts with this subscription, made once the view has
                    // loaded.
                    this.ucSelectActivityPlan.scrollViewer.ScrollChanged += new ScrollChangedEventHandler(this.ScrollViewer_ScrollChanged);

                    LoadCoursewareListAsync();
                });
            }
        }
        /// <summary>
        /// 【使用】
        /// </summary>
        public ICommand UseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (CoursewareListModel)x;
                    // Writes the chosen courseware's Id into the view's AddModel before the result
                    // is built from the rest of AddModel.
                    this.ucSelectActivityPlan.AddModel.CoursewareId = model.Id;

                    var model1 = new WeekActivityListModel()
                    {
                        ActivityName = model.CoursewareName,
                        WeekActivityId = this.ucSelectActivityPlan.AddModel.Id,
                        IsWholeWeek = this.ucSelectActivityPlan.AddModel.IsWholeWeek,
                        TypeId = this.ucSelectActivityPlan.AddModel.ActivityTypeId,
                        WeekId = this.ucSelectActivityPlan.AddModel.WeekId,
                    };

                    // Whole-week activities carry no ActivityDate; only a single-day activity
                    // copies it from AddModel.
                    if (!model1.IsWholeWeek)
                    {
                        model1.ActivityDate = this.ucSelectActivityPlan.AddModel.ActivityDate;
                    }

                    this.ucSelectActivityPlan.OnClosed(model1);
                });
            }
        }

        /// <summary>
        /// 打开课件详情
        /// </summary>
        public ICommand OpenPlanDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (CoursewareListModel)x;
                    var ucCourseDetail = new UCCoursewareDetail(model.Id);
                    // When the detail view reports deletion with status 1, the item is removed
                    // from the picker list and the host window is closed.
                    ucCourseDetail.DelCourewared += (sender, status) =>
                       {
                           if (status == 1)
                           {
                               this.CoursewareList.Remove(model);
                               this.templateWindow.Close();
                           }
                       };

                    this.templateWindow = new TemplateWindow();
                    this.templateWindow.Title = "课程详情";
                    this.templateWindow.Owner = Window.GetWindow(this.ucSelectActivityPlan);
                    this.templateWindow.AddChild(ucCourseDetail);
                    this.templateWindow.Show();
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
                    // 搜索从第一条开始，不沿用滚动后的startNum
                    startNum = 1;
                    LoadCoursewareListAsync();
                });
            }
        }

        #region 方法
        /// <summary>
        /// 滚动条改变事件【滚动条滚动到底部，加载数据】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;

            bool isBottom = false;//是否滚动到底部，若是则继续滚动，反之则加载数据
            double i = scrollViewer.VerticalOffset;      //垂直偏移位置
            double j = scrollViewer.ViewportHeight;      //视口高度
            double m = scrollViewer.ExtentHeight;  //内容总高度

            // An offset of 0 never counts as the bottom, so content that fits the viewport, where
            // offset plus viewport already equals extent, does not trigger paging.
            if (i != 0)
            {
                // Requires an exact match of offset plus viewport with total height, e.g. 600 +
                // 400 = 1000.
                if (i + j == m)
                {
                    isBottom = true;
                }
                else
                {
                    isBottom = false;
                }
            }
            else
            {
                isBottom = false;
            }

            //滚动到底部，加载数据
            if (isBottom && e.ExtentHeightChange == 0 && !isLoading)
            {
                // The small sprocket replaces the full progress bar during paging and is hidden
                // again once the page has loaded.
                ucSelectActivityPlan.spSprocket.Visibility = Visibility.Visible;
                // Reached only when ExtentHeightChange is 0, so content growing from newly added
                // items is not taken as scrolling, and only when no page is loading; the no-data
                // text is hidden while the page loads.
                ucSelectActivityPlan.txtNoData.Visibility = Visibility.Hidden;
                // Moves one page on, e.g. from 1 to 21, before LoadCoursewareList reads it.
                startNum += onePageNum;
                isLoading = true;
                // The continuation hides the spinner and clears isLoading whether or not the load
                // succeeded.
                Task.Factory.StartNew(LoadCoursewareList).ContinueWith(t =>
                {
                    this.ucSelectActivityPlan.Dispatcher.Invoke(new Action(() =>
                    {
                        ucSelectActivityPlan.spSprocket.Visibility = Visibility.Collapsed;
                        isLoading = false;
                    }));
                });
            }
        }

        /// <summary>
        /// 加载课件列表【异步】
        /// </summary>
        private void LoadCoursewareListAsync()
        {
            // The full progress bar covers first loads and searches; a continuation hides it
            // through the dispatcher.
            ixrovoProgressBar.Visibility = Visibility.Visible;

            Task.Factory.StartNew(LoadCoursewareList).ContinueWith(t =>
            {
                this.ucSelectActivityPlan.Dispatcher.Invoke(new Action(() =>
                {
                    this.ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 加载课件列表
        /// </summary>
        private void LoadCoursewareList()
        {
            // Copied so the UI lambda below tests the start this request used; with startNum 21
            // the handler receives 21 and 40.
            var startNum = this.startNum;
            var endNum = this.startNum + onePageNum - 1;
            var result = new GetSchoolCoursewareHandler(ConfigBase.SchoolId, ConfigBase.SchoolId, string.Empty, string.Empty, string.Empty, this.SearchKey, startNum, endNum).GetWithJWT();

            // A missing response or a status other than 1 leaves the list untouched.
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<CoursewareListModel>>(result.Data.ToString());

                this.ucSelectActivityPlan.Dispatcher.Invoke(new Action(() =>
                {
                    // The first page replaces the list; later pages are appended to it.
                    if (startNum == 1)
                    {
                        this.CoursewareList.Clear();
                    }
                    foreach (var item in list)
                    {
                        this.CoursewareList.Add(item);
                    }
                }));
            }
        }
        #endregion 方法
    }
}
