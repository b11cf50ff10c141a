/*
 * Drives a paged list of teaching themes, filtered by grade and search text. When the control's
 * loaded command fires, it looks up the progress bar and page control and subscribes to page
 * changes. It then loads the grade list, followed by the first page of themes, on background
 * tasks. Picking a grade, clearing the search text, changing page or closing an edit control each
 * set currentPageIndex and rerun LoadThemeList. That method fetches over HTTP off the UI thread
 * and rebuilds the bound collection through the dispatcher. Detail, create and edit open a
 * TemplateWindow owned by the list's window; delete asks for confirmation and removes the row only
 * after the server agrees.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.TeachTheme;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachTheme
{
    /// <summary>
    /// 教学主题列表UCThemeListViewModel
    /// </summary>
    public class UCThemeListViewModel : ViewModelBase
    {
        #region 构造函数
        public UCThemeListViewModel()
        {

        }
        #endregion

        #region 成员变量
        /// <summary>
        /// 1-based page number, which LoadThemeList combines with pageSize to form an inclusive row
        /// range.
        /// </summary>
        private int currentPageIndex = 1;
        private int pageSize = 20;
        /// <summary>
        /// Holds 100 until the first successful page load replaces it with the server's TotalCount.
        /// </summary>
        private int totalCount = 100;
        private string searchKey = string.Empty;
        private UCThemeList ucThemeList = null;
        /// <summary>
        /// Holds only the most recently opened window. ucEditTheme_Closed closes whichever window
        /// this field refers to at that moment.
        /// </summary>
        private TemplateWindow templateWindow = null;
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;
        private IxroVoPageControl ixrovoPageControl = null;
        /// <summary>
        /// Stays false until Init has loaded the grades and the first page, so PageChanged events
        /// before then are ignored.
        /// </summary>
        private bool isLoaded = false;
        #endregion

        #region 属性
        private ObservableCollection<ThemeListModel> themeList;
        public ObservableCollection<ThemeListModel> ThemeList
        {
            get
            {
                // Created on first read and never replaced, so bindings keep the same instance
                // while loads clear and refill it.
                if (themeList == null)
                {
                    themeList = new ObservableCollection<ThemeListModel>();
                }
                return themeList;
            }
        }

        private ObservableCollection<DicModel> gradeList;
        /// <summary>
        /// 年级集合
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

        private DicModel selectedGrade;
        /// <summary>
        /// 选中的年级对象
        /// </summary>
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

        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                // A new value only affects later loads; no reload is triggered here.
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// 总条目数
        /// </summary>
        public int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// 搜索文本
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
                // Only a blank or whitespace value triggers a reload from page 1, and that value
                // is passed as the search text. A non-blank value is just stored and used by the
                // next load from another trigger. ixrovoProgressBar is assigned by
                // UCThemeListLoadedCommand, so this path needs the control loaded first.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                    Task.Factory.StartNew(() =>
                    {
                        LoadThemeList();
                    })
                    .ContinueWith(t =>
                    {
                        ucThemeList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        }));
                    });
                }
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// 教学主题列表控件加载完成Command
        /// </summary>
        public System.Windows.Input.ICommand UCThemeListLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be the UCThemeList itself. The progress bar and page
                    // control are found by name inside it, and Init then starts the first load.
                    ucThemeList = (UCThemeList)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucThemeList.FindName("ixrovoProgressBar");
                    ixrovoPageControl = (IxroVoPageControl)ucThemeList.FindName("ixrovoPageControl");
                    ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                    Init();
                });
            }
        }

        /// <summary>
        /// 选中Dic对象Command
        /// </summary>
        public System.Windows.Input.ICommand SelectedDicItemCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // SelectedGrade is set before the task starts because LoadThemeList reads it
                    // on the pool thread to build the grade filter. The page resets to 1 because
                    // the new filter may return fewer pages.
                    var grade = (DicModel)x;
                    SelectedGrade = grade;
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                    Task.Factory.StartNew(() =>
                    {
                        LoadThemeList();
                    })
                    .ContinueWith(t =>
                    {
                        ucThemeList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 显示教学主题详情Command
        /// </summary>
        public System.Windows.Input.ICommand ShowDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var themeId = ((ThemeListModel)x).Id;
                    // The detail control receives only the theme id and loads its own data. The
                    // window opens modeless through Show and is owned by the list's window.
                    var themeDetail = new UCThemeDetail(themeId);
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "主题详情";
                    templateWindow.Owner = Window.GetWindow(ucThemeList);
                    templateWindow.AddChild(themeDetail);
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 新建主题Command
        /// </summary>
        public System.Windows.Input.ICommand AddThemeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // With no grade selected, an empty string is passed. The create path passes a
                    // grade id with true, while UpdateCommand passes a theme id with false.
                    var ucEditTheme = new UCEditTheme(selectedGrade != null ? selectedGrade.Id : string.Empty, true);
                    ucEditTheme.Closed += ucEditTheme_Closed;
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "新建主题";
                    templateWindow.Owner = Window.GetWindow(ucThemeList);
                    templateWindow.AddChild(ucEditTheme);
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 修改Command
        /// </summary>
        public System.Windows.Input.ICommand UpdateCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var themeId = ((ThemeListModel)x).Id;
                    var ucEditTheme = new UCEditTheme(themeId, false);
                    // Create and edit share ucEditTheme_Closed, which reloads the current page and
                    // closes the window.
                    ucEditTheme.Closed += ucEditTheme_Closed;
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "编辑主题";
                    templateWindow.Owner = Window.GetWindow(ucThemeList);
                    templateWindow.AddChild(ucEditTheme);
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 删除Command
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (ThemeListModel)x;
                    // Nothing happens unless the user answers Yes. The delete request then runs
                    // synchronously on the calling thread.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucThemeList), "您确定要删除该主题吗？", String.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                    {
                        PubDelModel delModel = new PubDelModel()
                        {
                            Id = model.Id,
                            UserId = ConfigBase.UserId
                        };
                        DelTeachThemeHandler handler = new DelTeachThemeHandler();
                        HttpResponseModel result = handler.PostWithJWT(delModel);
                        bool responseResult = false;
                        // The row is removed only when the status is 1 and Data converts to true.
                        // A null response, any other status or a false Data all show the failure
                        // message.
                        if (result != null && result.ResponseStatus == 1)
                        {
                            responseResult = Convert.ToBoolean(result.Data);
                        }
                        if (responseResult)
                        {
                            ThemeList.Remove(model);
                            IxroVoMessageBox.Show(Window.GetWindow(ucThemeList), "删除主题成功");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucThemeList), "删除主题失败");
                        }
                    }
                });
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 编辑教学主题控价关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="model"></param>
        void ucEditTheme_Closed(object sender, AddThemeModel model)
        {
            // Reloads the current page so the new or edited theme appears. On the UI thread it
            // then hides the progress bar, closes the window held in templateWindow and reports
            // success. The model argument is not read.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                LoadThemeList();
            })
            .ContinueWith(t =>
            {
                ucThemeList.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    templateWindow.Close();
                    IxroVoMessageBox.Show(Window.GetWindow(ucThemeList), "保存主题成功");
                }));
            });
        }

        #endregion

        #region Method
        /// <summary>
        /// 分页控件分页事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ixrovoPageControl_PageChanged(object sender, IxroVo.ControlLibrary.PageChangedEventArgs args)
        {
            if (isLoaded)//加载成功之后才能进行分页加载数据
            {
                // The new page number is stored before the background load reads it.
                currentPageIndex = args.NewPage;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                {
                    LoadThemeList();
                })
                .ContinueWith(t =>
                {
                    ucThemeList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }));
                });
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The chained continuations run the grades first and the themes second. SelectedGrade,
            // which is set to the first grade inside LoadGradeList's dispatcher call, is therefore
            // in place before the theme query builds its filter. ContinueWith runs even if the
            // previous step threw, so the theme load and the final UI step still happen. isLoaded
            // is set on the UI thread only after both loads.
            Task.Factory.StartNew(LoadGradeList)
                        .ContinueWith(t =>
                        {
                            LoadThemeList();
                        })
                        .ContinueWith(t =>
                        {
                            ucThemeList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                                isLoaded = true;//分页控件加载成功之后设置加载完成状态为True
                            }));
                        });
        }

        /// <summary>
        /// 加载年级
        /// </summary>
        private void LoadGradeList()
        {
            // Runs on a pool thread. The dispatcher call blocks until GradeList is rebuilt, which
            // is what lets Init's next continuation see SelectedGrade.
            GetThemeGradeListHandler handler = new GetThemeGradeListHandler(ConfigBase.SchoolId, ConfigBase.UserId);
            HttpResponseModel result = handler.GetWithJWT();
            // On a null or failed response, GradeList keeps its old contents and SelectedGrade is
            // unchanged.
            if (result != null && result.ResponseStatus == 1)
            {
                ucThemeList.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var data = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                        GradeList.Clear();
                        foreach (var item in data)
                        {
                            GradeList.Add(item);
                        }
                        // The first grade becomes the default filter; an empty list leaves
                        // SelectedGrade as it was.
                        if (GradeList.Count > 0)
                        {
                            SelectedGrade = GradeList[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }

        /// <summary>
        /// 加载教学主题列表
        /// </summary>
        private void LoadThemeList()
        {
            // Turns the 1-based page into a 1-based inclusive row range. Page 3 with pageSize 20
            // gives rows 41 to 60, and page 1 gives rows 1 to 20.
            var startIndex = ((currentPageIndex - 1) * pageSize) + 1;
            var endIndex = currentPageIndex * pageSize;
            // The grade filter uses the selected grade's Tag, not its Id. It falls back to an
            // empty string when no grade is selected or the Tag is empty. searchKey is sent as it
            // stands.
            GetTeachThemeListHandler handler = new GetTeachThemeListHandler(ConfigBase.SchoolId,
                                                                            ConfigBase.UserId,
                                                                            (SelectedGrade != null && !string.IsNullOrEmpty(SelectedGrade.Tag)) ? SelectedGrade.Tag : string.Empty,
                                                                            searchKey,
                                                                            startIndex,
                                                                            endIndex);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucThemeList.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var data = JsonHelper.ToObject<PageThemeListModel>(result.Data.ToString());
                        // A deserialisation error or a null Data throws before Clear, so the old
                        // rows stay. A null payload clears the list but leaves TotalCount
                        // unchanged.
                        ThemeList.Clear();
                        if (data != null)
                        {
                            // TotalCount is updated even when the returned page holds no rows.
                            TotalCount = data.TotalCount;
                            if (data.ThemeList != null && data.ThemeList.Count > 0)
                            {
                                foreach (var item in data.ThemeList)
                                {
                                    ThemeList.Add(item);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }
        #endregion
    }
}
