/*
 * Drives a paged, filterable picture-book list. When the view's Loaded command runs, it captures
 * the view, its page control, its progress bar and its age combo box. Init then loads the age
 * options, the total count and the current page on background tasks, in that order. Searching,
 * clearing the keyword, closing the age drop-down on a different choice, and saving from the edit
 * sub-window all rerun the count-then-page chain, while a page change reloads only the page. The
 * background loaders read the shared fields selectedAge, searchKey, currentPageIndex and pageSize.
 * They push collection and progress-bar changes back through the view's Dispatcher, so the view
 * references must be set by the Loaded command first.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.ResourceCenter.Views.Drawbook;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.ResourceCenter.ViewModels.Drawbook
{
    public class UCDrawbookListViewModel : ViewModelBase
    {
        #region 私有字段
        /// <summary>
        /// 绘本列表页面
        /// </summary>
        private UCDrawbookList ucDrawbookList;
        /// <summary>
        /// 绘本分页控件
        /// </summary>
        IxroVoPageControl ixrovoPageControl;
        /// <summary>
        /// 绘本页面页面是否已加载完成
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// 进度条
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;
        #endregion

        #region 公共属性
        /// <summary>
        /// 年龄阶段列表
        /// </summary>
        ObservableCollection<DicModel> ageList;
        /// <summary>
        /// Created on first read and never reassigned, so bindings keep one instance; LoadAgeList
        /// clears and refills it rather than replacing it.
        /// </summary>
        public ObservableCollection<DicModel> AgeList
        {
            get
            {
                if (ageList == null)
                {
                    ageList = new ObservableCollection<DicModel>();
                }
                return ageList;
            }
        }
        /// <summary>
        /// 选中的年龄段
        /// </summary>
        DicModel selectedAge;
        public DicModel SelectedAge
        {
            get { return selectedAge; }
            set
            {
                // Setting the age does not reload anything by itself; CBoxAge_DropDownClosed
                // compares it with the value captured when the drop-down opened and starts the
                // reload.
                selectedAge = value;
                RaisePropertyChanged("SelectedAge");

            }
        }
        /// <summary>
        /// 绘本列表
        /// </summary>
        ObservableCollection<DrawbookListModel> drawbookList;
        /// <summary>
        /// Holds only the current page of results; LoadDrawbookList clears and refills this same
        /// instance for each page.
        /// </summary>
        public ObservableCollection<DrawbookListModel> DrawbookList
        {
            get
            {
                if (drawbookList == null)
                {
                    drawbookList = new ObservableCollection<DrawbookListModel>();
                }

                return drawbookList;
            }
        }
        /// <summary>
        /// 分页每页显示数量
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }
        /// <summary>
        /// 绘本总数量
        /// </summary>
        public int TotalCount
        {
            // Shows the initial 100 until the first count request succeeds, and keeps its previous
            // value when a count request fails.
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// 当前页码
        /// </summary>
        private int currentPageIndex = 1;
        /// <summary>
        /// 分页每页显示数量
        /// </summary>
        private int pageSize = 20;
        /// <summary>
        /// 绘本总数量
        /// </summary>
        private int totalCount = 100;
        /// <summary>
        /// 搜索关键字
        /// </summary>
        private string searchKey = string.Empty;
        public string SearchKey
        {
            get
            {
                return searchKey;
            }
            set
            {
                // Typing alone does not search; the page index is reset on every change so a later
                // SearchCommand starts at page 1, and only a null, empty or whitespace key reloads
                // immediately.
                searchKey = value;
                RaisePropertyChanged("SearchKey");
                // 新的搜索从第一页开始
                currentPageIndex = 1;
                //如果是清空操作，自动搜索
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The count runs before the page, and the final continuation hides the bar on
                    // the UI thread; ContinueWith runs even when an earlier step throws, so the
                    // bar is hidden either way.
                    System.Threading.Tasks.Task.Factory.StartNew(LoadDrawbookTotalNum).
                        ContinueWith(t => { LoadDrawbookList(); }).
                        ContinueWith(t => { ucDrawbookList.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; })); });
                }
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 绘本列表加载完成命令
        /// </summary>
        public ICommand UCDrawbookListLoadedCommand
        {
            get
            {

                // A new command is built on each property read; the isLoaded guard keeps a
                // repeated Loaded event from subscribing the handlers twice or rerunning Init.
                return new RelayCommand<object>(x =>
                {
                    if (!isLoaded)
                    {
                        // The command parameter must be the UCDrawbookList view itself; the
                        // controls are then looked up by name or field on it.
                        ucDrawbookList = (UCDrawbookList)x;

                        ixrovoPageControl = (IxroVoPageControl)ucDrawbookList.FindName("ixrovoPageControl");
                        ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucDrawbookList.FindName("ixrovoProgressBar");
                        ucDrawbookList.cBoxAge.DropDownOpened += CBoxAge_DropDownOpened;
                        ucDrawbookList.cBoxAge.DropDownClosed += CBoxAge_DropDownClosed;
                        Init();
                        // This is set right after Init starts its background chain, not when it
                        // finishes, so page changes are accepted during the first load; Init's
                        // last continuation sets it again.
                        isLoaded = true;
                    }
                });
            }
        }
        /// <summary>
        ///编辑绘本命令 
        /// </summary>
        public ICommand EditDrawbookCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The clicked row arrives as the command parameter and supplies the BookId for
                    // the editor.
                    DrawbookListModel drawbookModel = (DrawbookListModel)x;
                    UCEditDrawbook ucEditDrawbook = new UCEditDrawbook();
                    ucEditDrawbook.Closed += (sender, e) =>
                    {
                        // A true close result means the book was saved: confirm it and rerun the
                        // count and current page with the current filters and page index; the
                        // sub-window is closed whether or not it saved.
                        if (e)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucDrawbookList), "绘本保存成功！");
                            SearchCommand.Execute(null);
                        }
                        ucDrawbookList.OnCloseSubWindow(ucEditDrawbook);
                    };

                    ((UCEditDrawbookViewModel)ucEditDrawbook.DataContext).BookId = drawbookModel.BookId;
                    // BookId is set on the editor's view model before the editor is opened, and
                    // the Closed handler is already attached.
                    ucDrawbookList.OnOpenSubWindow(ucEditDrawbook, "编辑绘本");
                });
            }
        }
        /// <summary>
        /// 阅读绘本命令
        /// </summary>
        public ICommand ReadDrawbookCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Opens a modal reader owned by the window that hosts the list, so it blocks
                    // that window until closed.
                    ReadDrawBookWindow readDrawBookWindow = new ReadDrawBookWindow(((DrawbookListModel)x).BookId);
                    readDrawBookWindow.Owner = Window.GetWindow(ucDrawbookList);
                    readDrawBookWindow.ShowDialog();
                });
            }
        }
        /// <summary>
        ///添加绘本命令 
        /// </summary>
        public ICommand AddDrawbookCommand
        {
            get
            {
                // Same flow as editing, but the editor gets no BookId.
                return new RelayCommand(() =>
                {
                    UCEditDrawbook ucEditDrawbook = new UCEditDrawbook();
                    ucEditDrawbook.Closed += (sender, e) =>
                    {
                        if (e)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucDrawbookList), "绘本保存成功！");
                            SearchCommand.Execute(null);
                        }
                        ucDrawbookList.OnCloseSubWindow(ucEditDrawbook);
                    };
                    ucDrawbookList.OnOpenSubWindow(ucEditDrawbook, "添加绘本");
                });
            }
        }
        /// <summary>
        ///搜索命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Uses the current searchKey, selectedAge and currentPageIndex; it does not
                    // reset the page index itself, because the SearchKey setter already does that
                    // when the key changes.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    System.Threading.Tasks.Task.Factory.StartNew(LoadDrawbookTotalNum).
                        ContinueWith(t => { LoadDrawbookList(); }).
                        ContinueWith(t => { ucDrawbookList.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; })); });
                });
            }
        }
        /// <summary>
        /// 删除绘本命令
        /// </summary>
        public ICommand DeleteDrawbookCommand
        {
            get
            {
                return new RelayCommand<object>(o =>
                {
                    var drawbookModel = (DrawbookListModel)o;
                    // The delete request is sent only after the user confirms with OK.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucDrawbookList), "确定要删除绘本?", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        var handler = new DelDrawbookHandler();
                        handler.PostWithJWTAsync(drawbookModel.BookId,result=> 
                        {
                            // The result callback is pushed onto the UI thread before it touches
                            // the collection or shows a message box.
                            ucDrawbookList.Dispatcher.BeginInvoke(new Action(()=> 
                            {
                                // A null result or a status other than 1 shows no message at all.
                                if (result != null&&result.ResponseStatus==1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucDrawbookList), "删除成功！");
                                        // Removes only the local row; TotalCount and the page are
                                        // not reloaded, so this page shows one fewer item until
                                        // the next load.
                                        this.DrawbookList.Remove(drawbookModel);
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucDrawbookList), "删除失败！");
                                    }
                                }
                            }));
                        
                        });
                    }
                });
            }
        }

        #endregion

        #region 事件
        /// <summary>
        /// 分页页码改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            //如果页面已加载完成 则允许分页
            if (isLoaded)
            {
                // Only the page is reloaded, not the count; with pageSize 20, NewPage 3 requests
                // items 41 to 60.
                this.currentPageIndex = args.NewPage;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                System.Threading.Tasks.Task.Factory.StartNew(LoadDrawbookList).
                    ContinueWith(t => { ucDrawbookList.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; })); });
            }
        }
        /// <summary>
        /// 用于判断年龄段选择框的值是否发生了改变
        /// </summary>
        DicModel age;
        /// <summary>
        /// 年龄段选择框关闭事件，如果选择框的值发生了改变，则重新绑定绘本列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CBoxAge_DropDownClosed(object sender, EventArgs e)
        {
            // age is captured when the drop-down opens, so a reload happens only when the choice
            // actually changed. A missing selection is compared without throwing.
            if (!object.Equals(selectedAge, age))
            {
                // A different age changes the result set, so paging restarts at page 1 before the
                // count and page are reloaded.
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                System.Threading.Tasks.Task.Factory.StartNew(LoadDrawbookTotalNum).
                    ContinueWith(t => { LoadDrawbookList(); }).
                    ContinueWith(t => { ucDrawbookList.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; })); });
            }
        }
        /// <summary>
        /// 年龄段下拉框打开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CBoxAge_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot of the selection when the drop-down opens, compared on close to decide
            // whether to reload.
            age = this.selectedAge;
        }
        #endregion


        #region 私有方法
        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            // Ages load first because the count and list requests use selectedAge.Id. The first
            // three steps carry ConfigBase.CancellationToken, so cancelling it skips the remaining
            // loads. The last step has no token and still runs to hide the bar.
            System.Threading.Tasks.Task.Factory.StartNew(LoadAgeList, ConfigBase.CancellationToken.Token).
                ContinueWith(t => { LoadDrawbookTotalNum(); }, ConfigBase.CancellationToken.Token).
                ContinueWith(t => { LoadDrawbookList(); }, ConfigBase.CancellationToken.Token).
                ContinueWith(t => { ucDrawbookList.Dispatcher.Invoke(new Action(() => { isLoaded = true; ixrovoProgressBar.Visibility = Visibility.Collapsed; })); }); ;
        }
        /// <summary>
        /// 加载年龄段列表
        /// </summary>
        void LoadAgeList()
        {
            var handler = new GetDrawbookGradesHandler();
            // Blocking request, run here on a background task; the result's Data is JSON text
            // parsed into the age list.
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var data = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                // The collection is changed on the UI thread because it is bound to the view; the
                // first age is selected so later requests have an id, and an empty reply leaves
                // SelectedAge unchanged.
                ucDrawbookList.Dispatcher.Invoke(new Action(() => 
                {
                    AgeList.Clear();
                    foreach (var item in data)
                    {
                        AgeList.Add(item);
                    }
                    if (AgeList.Count > 0)
                    {
                        SelectedAge = AgeList[0];
                    }
                }));
            }

        }
        /// <summary>
        /// 加载绘本总数量
        /// </summary>
        void LoadDrawbookTotalNum()
        {
            // The count is filtered by school, selected age id and trimmed keyword, the same
            // filters LoadDrawbookList sends.
            var handler = new GetDrawbookListNumHandler(ConfigBase.SchoolId, selectedAge.Id, searchKey.Trim());
            var result = handler.GetWithJWT();
            if (result != null&&result.ResponseStatus==1)
            {
                var count = Convert.ToInt32(result.Data);
                // TotalCount is set through the Dispatcher so its change notification is raised on
                // the UI thread.
                ucDrawbookList.Dispatcher.Invoke(new Action(() => { TotalCount = count; }));
            }
        }
        /// <summary>
        /// 加载绘本列表
        /// </summary>
        void LoadDrawbookList()
        {
            // Builds a 1-based inclusive item range: page 1 with size 20 gives 1 to 20, and page 3
            // gives 41 to 60.
            int startIndex = (this.currentPageIndex - 1) * this.pageSize + 1;
            int endIndex = this.currentPageIndex * pageSize;
            var handler = new GetDrawbookListHandler(ConfigBase.SchoolId, selectedAge.Id,searchKey.Trim(),startIndex,endIndex);
            var result = handler.GetWithJWT();
            if (result != null&&result.ResponseStatus==1)
            {
                var data = JsonHelper.ToObject<List<DrawbookListModel>>(result.Data.ToString());
                // The previous page is replaced only when the request succeeds; a failed request
                // leaves the old rows visible.
                ucDrawbookList.Dispatcher.Invoke(new Action(() => 
                {
                    DrawbookList.Clear();
                    foreach (var item in data)
                    {
                        DrawbookList.Add(item);
                    }
                }));
            }
        }
        #endregion
    }
}
