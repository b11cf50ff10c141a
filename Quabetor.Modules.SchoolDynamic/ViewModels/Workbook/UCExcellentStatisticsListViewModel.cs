/*
 * Drives a paged, filterable list of excellent workbook collections, with filters for year, grade
 * and class and a search key. The view's Loaded command binds this view model to its control,
 * hooks the page control and the three filter combo boxes, and starts the first load. Each load is
 * a chain of background tasks. Every request runs on the thread pool, and its results reach the
 * bound collections and selections through the control's Dispatcher. A filter change reruns the
 * chain from the level that changed downward, a search reloads the count and the page, and a page
 * change reloads only the page. The progress bar is shown before each chain starts and collapsed
 * in its last continuation.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Workbook;
using Quabetor.Modules.SchoolDynamic.Views.Workbook;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Workbook
{
    public class UCExcellentStatisticsListViewModel : ViewModelBase
    {
        #region 定义变量

        /// <summary>
        /// Set only by the Loaded command. Every loader and command reaches the UI thread, the
        /// progress bar and the owner window through this control, so that command must run first.
        /// </summary>
        private UCExcellentStatisticsList ucExcellentStatisticsList;
        /// <summary>
        /// Its PageChanged event is the only thing that moves currentPageIndex off 1. Filter
        /// changes and searches set it back to 1.
        /// </summary>
        private IxroVoPageControl ixrovoPageControl;
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        //当前页
        private int currentPageIndex = 1;
        //每页条数
        private int pageSize = 50;
        /// <summary>
        /// The setter only raises change notification and starts no reload. The new size takes
        /// effect the next time LoadWorkbookList reads pageSize to build its row range.
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
                this.RaisePropertyChanged("PageSize");
            }
        }

        //是否已加载
        private bool isLoaded = false;

        //优秀作品集列表
        private ObservableCollection<WorkbookFileModel> workbookFileList;
        /// <summary>
        /// Holds one page of rows at a time. LoadWorkbookList clears and refills it on the UI
        /// thread after each successful request.
        /// </summary>
        public ObservableCollection<WorkbookFileModel> WorkbookFileList
        {
            get
            {
                if (workbookFileList == null)
                {
                    workbookFileList = new ObservableCollection<WorkbookFileModel>();
                }
                return workbookFileList;
            }
        }

        //优秀作品集总数
        private int totalCount;
        /// <summary>
        /// Set from the separate count request, so it reflects the whole filtered result and not
        /// just the rows on the current page.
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
                this.RaisePropertyChanged("TotalCount");
            }
        }

        //搜索关键字
        private string searchKey = string.Empty;
        public string SearchKey
        {
            get
            {
                return searchKey;
            }
            set
            {
                searchKey = value;
                this.RaisePropertyChanged("SearchKey");

                // Only a blank key reloads here, which restores the unfiltered list when the box
                // is cleared. A non-blank key waits for SearchCommand.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    this.currentPageIndex = 1;
                    this.ixrovoProgressBar.Visibility = Visibility.Visible;

                    // ContinueWith with no options runs after the earlier task ends in any state,
                    // so the page still loads and the bar still collapses if the count request
                    // throws.
                    Task.Factory.StartNew(LoadWorkbookNum)
                    .ContinueWith((t) => LoadWorkbookList())
                    .ContinueWith((t) =>
                    {
                        // Continuations run on the thread pool, so the progress bar is touched
                        // only through the control's Dispatcher.
                        this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                        {
                            this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        });
                    });
                }
            }
        }

        //年份集合
        private ObservableCollection<DicModel> yearList;
        /// <summary>
        /// LoadYearList appends to this list without clearing it, and LoadYearList is reached only
        /// from LoadData.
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
        //选中的年份
        private DicModel selectedYear;
        /// <summary>
        /// Like SelectedGrade and SelectedClass, the setter only notifies. Reloads on a user change
        /// come from the drop-down closed handlers, and the loaders set this property for their
        /// default selections.
        /// </summary>
        public DicModel SelectedYear
        {
            get
            {
                return selectedYear;
            }
            set
            {
                selectedYear = value;
                this.RaisePropertyChanged("SelectedYear");
            }
        }
        //年级集合
        private ObservableCollection<DicModel> gradeList;
        /// <summary>
        /// Cleared and refilled each time LoadGradeList runs, that is, on the first load and on
        /// every year change.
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
        //选中的年级
        private DicModel selectedGrade;
        public DicModel SelectedGrade
        {
            get
            {
                return selectedGrade;
            }
            set
            {
                selectedGrade = value;
                this.RaisePropertyChanged("SelectedGrade");
            }
        }
        //班级集合
        private ObservableCollection<DicModel> classList;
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
        //选中的班级
        private DicModel selectedClass;
        public DicModel SelectedClass
        {
            get
            {
                return selectedClass;
            }
            set
            {
                selectedClass = value;
                this.RaisePropertyChanged("SelectedClass");
            }
        }

        //选择的旧班级
        private DicModel oldClass = null;
        //选择的年级
        private DicModel grade = null;
        //选择的年份
        private DicModel year = null;

        #endregion

        #region 定义命令
        /// <summary>
        /// A new RelayCommand is built on each get. The isLoaded guard keeps events from being
        /// hooked twice, but isLoaded turns true only at the end of the LoadData chain.
        /// </summary>
        public ICommand UCExcellentStatisticsListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    if (!isLoaded)
                    {
                        // The command parameter is the view itself. The named children and the
                        // three combo boxes are looked up on it.
                        this.ucExcellentStatisticsList = x as UCExcellentStatisticsList;
                        //分页控件
                        this.ixrovoPageControl = this.ucExcellentStatisticsList.FindName("ixrovoPageControl") as IxroVoPageControl;
                        this.ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                        //加载控件
                        this.ixrovoProgressBar = this.ucExcellentStatisticsList.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;
                        //年份选择控件
                        this.ucExcellentStatisticsList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        // Each combo box gets an opened/closed pair. Opening stores the current
                        // selection, and closing reloads only if the selection now differs from
                        // that stored value.
                        this.ucExcellentStatisticsList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        //年级选择控件
                        this.ucExcellentStatisticsList.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        this.ucExcellentStatisticsList.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;
                        //班级选择控件
                        this.ucExcellentStatisticsList.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                        this.ucExcellentStatisticsList.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;

                        // Starts the full cascade. The progress bar is never shown here, only
                        // collapsed at the end, so it relies on its initial state in the view.
                        LoadData();
                    }
                });
            }
        }
        //搜索
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The bar is shown on the UI thread before the background chain starts, so it
                    // is visible for the whole reload.
                    this.ixrovoProgressBar.Visibility = Visibility.Visible;

                    // The count and the page are both reloaded, because a new keyword changes the
                    // total as well as the rows. A new search always starts again from the first
                    // page.
                    this.currentPageIndex = 1;
                    Task.Factory.StartNew(LoadWorkbookNum)
                    .ContinueWith((t) => LoadWorkbookList())
                    .ContinueWith((t) =>
                    {
                        this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                        {
                            this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        });
                    });
                });
            }
        }
        //播放优秀作品集命令
        public ICommand PlayWorkbookCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    WorkbookFileModel workbookModel = x as WorkbookFileModel;
                    if (workbookModel != null)
                    {
                        // The two play commands differ only in the second constructor argument:
                        // false here, true in PlayExcellentWorkbookCommand.
                        Quabetor.Modules.SchoolDynamic.Workbook.PlayOpusSetWindow playWindow = new SchoolDynamic.Workbook.PlayOpusSetWindow(workbookModel.BookId, false);
                        // Owner is the window that hosts this list. Show opens the window without
                        // blocking, so the list stays usable.
                        playWindow.Owner = Window.GetWindow(this.ucExcellentStatisticsList);
                        playWindow.Show();
                    }
                });
            }
        }

        //播放本类优秀作品集命令
        public ICommand PlayExcellentWorkbookCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The list holds WorkbookFileModel items; the work's BookId names its
                    // collection. Any other parameter type is ignored without error.
                    WorkbookFileModel workbookModel = x as WorkbookFileModel;
                    if (workbookModel != null)
                    {
                        // Same window and BookId as PlayWorkbookCommand, with the flag set to
                        // true.
                        Quabetor.Modules.SchoolDynamic.Workbook.PlayOpusSetWindow playWindow = new SchoolDynamic.Workbook.PlayOpusSetWindow(workbookModel.BookId, true);
                        playWindow.Owner = Window.GetWindow(this.ucExcellentStatisticsList);
                        playWindow.Show();
                    }
                });
            }
        }
        #endregion

        #region 事件
        //切换页码
        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The index is stored even before the first load finishes. No reload starts then, but
            // the initial chain's LoadWorkbookList reads the stored index when it reaches that
            // step.
            this.currentPageIndex = args.NewPage;

            if (isLoaded)
            {
                this.ixrovoProgressBar.Visibility = Visibility.Visible;

                // Only the rows are reloaded. The filters are unchanged, so TotalCount stays
                // valid.
                Task.Factory.StartNew(LoadWorkbookList).ContinueWith((t) =>
                {
                    this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                    {
                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    });
                });
            }
        }

        /// <summary>
        /// 选择班级控件打开事件
        /// </summary>
        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot compared with the selection when the drop-down closes.
            oldClass = this.selectedClass;
        }

        /// <summary>
        /// 选择班级控件关闭事件
        /// </summary>
        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            if (this.selectedClass != oldClass)
            {
                // Back to page 1 because the old page can lie beyond the new total. With 50 rows
                // per page, page 3 asks for rows 101–150, which a class with 30 works would leave
                // empty.
                this.currentPageIndex = 1;
                this.ixrovoProgressBar.Visibility = Visibility.Visible;

                // A class change leaves the year and grade lists as they are, so only the count
                // and the rows are fetched again.
                Task.Factory.StartNew(LoadWorkbookNum).ContinueWith((t) =>
                {
                    LoadWorkbookList();
                })
                .ContinueWith((t) =>
                {
                    this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                    {
                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    });
                });
            }
        }

        /// <summary>
        /// 选择年级控件打开事件
        /// </summary>
        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            grade = this.selectedGrade;
        }
        /// <summary>
        /// 选择年级控件关闭事件
        /// </summary>
        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            if (this.selectedGrade != grade)
            {
                this.currentPageIndex = 1;
                this.ixrovoProgressBar.Visibility = Visibility.Visible;

                // Classes load first because LoadClassList selects the first class of the new
                // grade, and both the count and the list requests read selectedClass.Id.
                Task.Factory.StartNew(LoadClassList).ContinueWith((t) =>
                {
                    LoadWorkbookNum();
                })
                .ContinueWith((t) =>
                {
                    LoadWorkbookList();
                })
                .ContinueWith((t) =>
                {
                    this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                    {
                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    });
                });
            }
        }

        /// <summary>
        /// 选择年份控件打开事件
        /// </summary>
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = this.selectedYear;
        }
        /// <summary>
        /// 选择年份控件关闭事件
        /// </summary>
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            if (this.selectedYear != year)
            {
                this.currentPageIndex = 1;
                this.ixrovoProgressBar.Visibility = Visibility.Visible;

                // The full downward cascade. Each loader sets its selection inside
                // Dispatcher.Invoke, which blocks until the UI thread has applied it, so the next
                // continuation reads the new year, grade or class.
                Task.Factory.StartNew(LoadGradeList).ContinueWith((t) =>
                {
                    LoadClassList();
                })
                .ContinueWith((t) =>
                {
                    LoadWorkbookNum();
                })
                .ContinueWith((t) =>
                {
                    LoadWorkbookList();
                })
                .ContinueWith((t) =>
                {
                    this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                    {
                        this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    });
                });
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 加载所有数据
        /// </summary>
        private void LoadData()
        {
            // The order matters: grades need a selected year, classes need year and grade, and the
            // count and list need all three. Each step reads the selection made by the step before
            // it.
            Task.Factory.StartNew(LoadYearList)
            .ContinueWith((t) => LoadGradeList())
            .ContinueWith((t) => LoadClassList())
            .ContinueWith((t) => LoadWorkbookNum())
            .ContinueWith((t) => LoadWorkbookList())
            .ContinueWith((t) =>
            {
                this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                {
                    // isLoaded is set on the UI thread only after the whole chain. Until then,
                    // page changes are stored but start no reload.
                    isLoaded = true;
                    this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                });
            });
        }

        /// <summary>
        /// 加载年份集合
        /// </summary>
        private void LoadYearList()
        {
            // The school comes from ConfigBase, not from any selection on this page.
            GetYearListForFilterHandler yearListForFilter = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            HttpResponseModel yearResult = yearListForFilter.GetWithJWT();
            // Only ResponseStatus 1 is handled. Any other result leaves the lists and selections
            // as they were, and the chain goes on with the previous values.
            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                {
                    // The JSON text in Data is deserialized inside the dispatcher call, together
                    // with the updates to the bound collection.
                    List<DicModel> listYear = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());
                    foreach (DicModel year in listYear)
                    {
                        this.YearList.Add(year);
                    }

                    if (listYear != null && listYear.Count > 0)
                    {
                        // The default is the configured current year, or the first year when that
                        // year is missing from the list, since later loaders read selectedYear.Id.
                        this.SelectedYear = listYear.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId) ?? listYear[0];
                    }
                });
            }
        }

        /// <summary>
        /// 加载年级集合
        /// </summary>
        private void LoadGradeList()
        {
            // The grade request is built from the year selected by the previous step.
            GetGradeListForFilterHandler gradeListForFilter = new GetGradeListForFilterHandler(this.selectedYear.Id, true);
            HttpResponseModel result = gradeListForFilter.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                {
                    List<DicModel> listGrade = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    // Cleared first, so a year change replaces the old grades instead of adding to
                    // them.
                    this.GradeList.Clear();

                    foreach (DicModel grade in listGrade)
                    {
                        this.GradeList.Add(grade);
                    }

                    if (listGrade != null && listGrade.Count > 0)
                    {
                        // The first grade becomes the selection, which gives LoadClassList a grade
                        // to query.
                        this.SelectedGrade = listGrade[0];
                    }
                });
            }
        }

        /// <summary>
        /// 加载班级集合
        /// </summary>
        private void LoadClassList()
        {
            // Classes depend on both the selected year and the selected grade.
            GetClassListForFilterHandler classListForFilter = new GetClassListForFilterHandler(this.selectedYear.Id, this.selectedGrade.Id, true);
            HttpResponseModel result = classListForFilter.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                {
                    List<DicModel> listClass = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    this.ClassList.Clear();

                    foreach (DicModel grade in listClass)
                    {
                        this.ClassList.Add(grade);
                    }

                    if (listClass != null && listClass.Count > 0)
                    {
                        // The first class becomes the selection, so the count and list requests
                        // that follow always have a class id.
                        this.SelectedClass = listClass[0];
                    }
                });
            }
        }

        /// <summary>
        /// 加载优秀作品集总数
        /// </summary>
        private void LoadWorkbookNum()
        {
            // Uses the same filters and trimmed key as LoadWorkbookList, so the total matches the
            // rows being paged.
            GetExcellentWorkbookFileNumHandler workbookNumHandler = new GetExcellentWorkbookFileNumHandler(this.selectedYear.Id, this.selectedGrade.Id, this.selectedClass.Id,
                                                                                                           this.searchKey.Trim());
            HttpResponseModel result = workbookNumHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                {
                    // Data is turned into an int with Convert.ToInt32 on the UI thread, because
                    // TotalCount raises change notification for bound controls.
                    this.TotalCount = Convert.ToInt32(result.Data);
                });
            }
        }

        /// <summary>
        /// 加载优秀作品集
        /// </summary>
        private void LoadWorkbookList()
        {
            // Row numbers are 1-based and inclusive. With pageSize 50, page 1 gives rows 1–50 and
            // page 3 gives 101–150.
            int startRowNum = (currentPageIndex - 1) * pageSize + 1;
            int endRowNum = currentPageIndex * pageSize;

            GetExcellentWorkbookFileListHandler workbookFileListHandler = new GetExcellentWorkbookFileListHandler(this.selectedYear.Id, this.selectedGrade.Id, this.selectedClass.Id,
                                                                                                                  this.searchKey.Trim(), startRowNum, endRowNum);
            HttpResponseModel result = workbookFileListHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                this.ucExcellentStatisticsList.Dispatcher.Invoke(() =>
                {
                    List<WorkbookFileModel> listModel = JsonHelper.ToObject<List<WorkbookFileModel>>(result.Data.ToString());
                    // The collection is cleared and then refilled item by item. It raises a change
                    // for each step, so the view shows only the new page.
                    this.WorkbookFileList.Clear();
                    foreach (WorkbookFileModel workbookFileModel in listModel)
                    {
                        this.WorkbookFileList.Add(workbookFileModel);
                    }
                });
            }
        }
        #endregion
    }
}
