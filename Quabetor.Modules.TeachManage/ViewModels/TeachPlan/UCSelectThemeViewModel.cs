using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.TeachPlan;
using Quabetor.Modules.TeachManage.Views.TeachTheme;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachPlan
{
    /// <summary>
    /// 选择主题页面VM
    /// </summary>
    public class UCSelectThemeViewModel: ViewModelBase
    {
        //选择主题页面
        private UCSelectTheme ucSelectTheme = null;
        //主题详情页面
        private TemplateWindow templateWindow = null;
        //读取loading
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;
        //初始开始记录
        private int startNum = 1;
        //一页加载数
        private int onePageNum = 20;
        //是否正在加载
        private bool isLoading = false;
        //主题列表
        private ObservableCollection<ThemeListModel> themeList = null;
        /// <summary>
        /// Created on first access, so XAML can bind before any page is loaded. The first page
        /// replaces the contents and later pages are appended to them.
        /// </summary>
        public ObservableCollection<ThemeListModel> ThemeList
        {
            get
            {
                if (themeList == null)
                {
                    themeList = new ObservableCollection<ThemeListModel>();
                }
                return themeList;
            }
        }
        /// <summary>
        /// 选择主题加载
        /// </summary>
        public ICommand UCSelectThemeLoadedCommand
        {
            get
            {
                // The command argument must be the UCSelectTheme view itself. Its named parts are
                // read from here on, so this runs before any other command.
                return new RelayCommand<object>(x =>
                {
                    ucSelectTheme = (UCSelectTheme)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucSelectTheme.FindName("ixrovoProgressBar");
                    // The handler is attached on each Loaded, so loading the view again adds
                    // another subscription.
                    ucSelectTheme.scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;         
                    LoadThemeListAsync();
                });
            }
        }
        /// <summary>
        /// 使用主题命令
        /// </summary>
        public ICommand UseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    ThemeListModel theme = (ThemeListModel)x;
                    // Hands the chosen theme's Id and name back to the view, which decides what
                    // closing means.
                    ucSelectTheme.OnClosed(theme.Id, theme.ThemeName);
                });
            }
        }
        /// <summary>
        /// 打开主题详情命令
        /// </summary>
        public ICommand OpenThemeDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Each call opens a new, separately shown detail window owned by this view's
                    // window. The field keeps only the most recent one.
                    UCThemeDetail uc = new UCThemeDetail(((ThemeListModel)x).Id);
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "主题详情";
                    templateWindow.Owner = Window.GetWindow(ucSelectTheme);
                    templateWindow.AddChild(uc);
                    templateWindow.Show();
                });
            }
        }
        /// <summary>
        /// 滑动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The "bottom" test below uses exact double equality. The next page loads only when
            // offset plus viewport height exactly matches the extent height.
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            //底部标记
            bool isBottom = false;
            //上边滚动条位置
            double verticalOffset = scrollViewer.VerticalOffset;
            //可视区域高度
            double viewportHeight = scrollViewer.ViewportHeight;
            //滚动条高度 
            double totalHeight = scrollViewer.ExtentHeight;
            //说明滚动条在顶部
            if (verticalOffset == 0)
            {
                // At offset 0 the view is at the top. A short list that fits without scrolling
                // therefore never triggers paging.
                isBottom = false;
            }
            else
            {
                if (verticalOffset + viewportHeight == totalHeight)
                {
                    isBottom = true;
                }
                else
                {
                    isBottom = false;
                }
            }
            //内容高度改变时也会触发滚动事件，因此用ExtentHeightChange == 0判断是否为用户滚动
            if (isBottom && e.ExtentHeightChange == 0 && !isLoading)
            {
                //显示加载Loading
                ucSelectTheme.spSprocket.Visibility = System.Windows.Visibility.Visible;
                //隐藏无数据文本
                ucSelectTheme.txtNoData.Visibility = System.Windows.Visibility.Collapsed;
                //起始记录增加
                startNum += onePageNum;
                // Runs on a pool thread. LoadThemeList marshals its UI updates through the
                // Dispatcher. The page start was already advanced, so the next window is
                // requested, for example 21 to 40 after 1 to 20.
                isLoading = true;
                Task.Factory.StartNew(LoadThemeList).ContinueWith((t) =>
                {
                    ucSelectTheme.Dispatcher.Invoke(() =>
                    {
                        ucSelectTheme.spSprocket.Visibility = System.Windows.Visibility.Collapsed;
                        isLoading = false;
                    });
                });
            }
        }
        /// <summary>
        /// 异步加载主题列表
        /// </summary>
        private void LoadThemeListAsync()
        {
            // The progress bar is shown on the caller's (UI) thread before the background load.
            // The continuation hides it whether the load succeeded, failed or threw.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            // The first page uses the startNum at the time of the call, initially 1.
            isLoading = true;
            Task.Factory.StartNew(LoadThemeList).ContinueWith((t) =>
            {
                ucSelectTheme.Dispatcher.Invoke(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    isLoading = false;
                });
            });
        }
        /// <summary>
        /// 加载主题列表
        /// </summary>
        private void LoadThemeList()
        {
            //终止记录
            int endNum = startNum + onePageNum - 1;
            // startNum is 1-based and the range includes both ends, for example 1 and 20 for the
            // first page of 20. The keyword is always empty on this screen.
            GetTeachThemeListHandler handler = new GetTeachThemeListHandler(ConfigBase.SchoolId,
                ConfigBase.UserId, ucSelectTheme.GradeLevel,string.Empty, startNum, endNum);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // The ObservableCollection is bound to the UI, so it must be changed on the
                // Dispatcher thread.
                ucSelectTheme.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        PageThemeListModel pageThemeList = JsonHelper.ToObject<PageThemeListModel>(result.Data.ToString());
                        // The list is cleared before the first page is added; later pages are
                        // appended to what is already shown.
                        if (startNum == 1)
                        {
                            ThemeList.Clear();
                        }
                        if (pageThemeList != null)
                        {
                            if(pageThemeList.ThemeList !=null && pageThemeList.ThemeList.Count >0)
                            {
                                foreach (ThemeListModel item in pageThemeList.ThemeList)
                                {
                                    ThemeList.Add(item);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A parse failure is only logged. The list stays cleared.
                        LogHelper.Error(ex);
                    }
                });
            }
        }
    }
}
