/*
 * Drives a paged, filtered list of workbooks and the actions on each row. On first load, one
 * background task chain fetches school years, then grades for the chosen year, then classes for
 * the chosen year and grade, then the total count, then one page of rows. Each step writes its
 * results through the view's Dispatcher, and the next step reads the selections the previous one
 * set, so the order of the chain matters. Changing a filter drop-down, clearing the search text,
 * running a search or turning a page reruns only the part of that chain that depends on what
 * changed, and the last continuation of each chain hides the progress bar. Row commands check the
 * row's counts, then open a playback window or queue per-file downloads that are cached and
 * broadcast through the MVVM Light messenger.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CacheLib;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Workbook;
using Quabetor.Modules.SchoolDynamic.Views.Workbook;
using Quabetor.Modules.SchoolDynamic.Workbook;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using TreeView = System.Windows.Controls.TreeView;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Workbook
{
    /// <summary>
    /// 作品列表视图数据模型。
    /// </summary>
    public class UCWorkbookListViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// 作品列表视图。
        /// </summary>
        private UCWorkbookList ucWorkbookList;

        /// <summary>
        /// 分页控件。
        /// </summary>
        private IxroVoPageControl ixrovoPageControl;

        /// <summary>
        /// 进度条控件。
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 保存当前页码，初始值为1。
        /// </summary>
        private int currentPageIndex = 1;

        /// <summary>
        /// 每页大小，初始值为50。
        /// </summary>
        private int pageSize = 50;

        /// <summary>
        /// 作品列表是否已加载。
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// 查询关键字。
        /// </summary>
        private string searchKey = string.Empty;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// 作品列表。
        /// </summary>
        private ObservableCollection<WorkbookListModel> workbookList;

        /// <summary>
        /// Created on first read and never replaced, so bindings and the loaders use the same
        /// instance; LoadWorkbookList clears and refills it in place.
        /// </summary>
        public ObservableCollection<WorkbookListModel> WorkbookList
        {
            get
            {
                if (workbookList == null)
                {
                    workbookList = new ObservableCollection<WorkbookListModel>();
                }

                return workbookList;
            }
        }

        /// <summary>
        /// 每页大小。
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }

            set
            {
                // Only stores and notifies; no reload starts here, so a new size takes effect on
                // the next LoadWorkbookList call, which reads pageSize for its start and end rows.
                pageSize = value;

                RaisePropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// 数据总数。
        /// </summary>
        private int totalCount;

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
        /// 查询关键字。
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
                // Only an empty or whitespace key reloads at once, so clearing the box brings back
                // the unfiltered list; a non-empty key is applied only when SearchCommand runs.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    // The filter changed, so paging restarts at 1; staying on, say, page 5 would
                    // ask for rows 201 to 250 of a result that may have fewer rows.
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // Count first, then the page. The continuations run in order on pool threads,
                    // and each loader blocks on Dispatcher.Invoke, so TotalCount is set before
                    // rows are fetched. The last step hides the bar even if an earlier one threw,
                    // because ContinueWith runs whatever the previous task's outcome.
                    Task.Factory.StartNew(LoadWorkbookNum).ContinueWith(t => LoadWorkbookList())
                        .ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
                }
            }
        }

        /// <summary>
        /// 学年列表。
        /// </summary>
        private ObservableCollection<DicModel> yearList;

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
        /// 选中的学年。
        /// </summary>
        private DicModel selectedYear;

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
        /// 年级列表。
        /// </summary>
        private ObservableCollection<DicModel> gradeList;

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

        /// <summary>
        /// 选中的年级。
        /// </summary>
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
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// 班级列表。
        /// </summary>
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

        /// <summary>
        /// 选中的班级。
        /// </summary>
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
                RaisePropertyChanged("SelectedClass");
            }
        }

        #endregion Public Properties

        #region Commands

        /// <summary>
        /// 界面载入命令。
        /// </summary>
        public ICommand UCWorkbookListLoaded
        {
            get
            {
                // Each read of the getter builds a new RelayCommand; all of them act on this view
                // model's fields.
                return new RelayCommand<object>(x =>
                {
                    // isLoaded becomes true only at the end of the LoadData chain, so this guard
                    // keeps the wiring and loading from running again once the first load has
                    // finished.
                    if (!isLoaded)
                    {
                        // The parameter must be the UCWorkbookList view, or the cast throws. Every
                        // other command and loader relies on these view and control fields being
                        // set here first.
                        ucWorkbookList = (UCWorkbookList)x;
                        ixrovoPageControl = (IxroVoPageControl)ucWorkbookList.FindName("ixrovoPageControl");
                        ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucWorkbookList.FindName("ixrovoProgressBar");

                        // Each drop-down takes a snapshot of its selection when it opens and
                        // compares on close. A reload then happens once per closed drop-down whose
                        // value changed, not on every selection change while browsing.
                        ucWorkbookList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucWorkbookList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;

                        ucWorkbookList.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        ucWorkbookList.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;

                        ucWorkbookList.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                        ucWorkbookList.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;

                        // Runs the full chain: years, grades, classes, count, then the first page.
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 搜索。
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A search restarts at page 1 and reloads both the count and the page with the
                    // current searchKey, which both loaders trim.
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(LoadWorkbookNum).ContinueWith(t => LoadWorkbookList())
                        .ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
                });
            }
        }

        /// <summary>
        /// 班级统计。
        /// </summary>
        public ICommand ClassStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Each statistics command opens a new sub view through the list view under the
                    // given title. The views are built without arguments, so nothing from the
                    // current filters is passed to them.
                    UCClassStatisticsList subView = new UCClassStatisticsList();
                    ucWorkbookList.OnOpenSubWindow(subView, "班级统计");
                });
            }
        }

        /// <summary>
        /// 学生统计。
        /// </summary>
        public ICommand StudentStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    UCStudentStatisticsList subView = new UCStudentStatisticsList();
                    ucWorkbookList.OnOpenSubWindow(subView, "幼儿统计");
                });
            }
        }

        /// <summary>
        /// 优秀作品统计。
        /// </summary>
        public ICommand ExcellentStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    UCExcellentStatisticsList subView = new UCExcellentStatisticsList();
                    ucWorkbookList.OnOpenSubWindow(subView, "优秀作品统计");
                });
            }
        }

        /// <summary>
        /// 播放作品。
        /// </summary>
        public ICommand PlayWorkbookCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is the row's WorkbookListModel. An AttendNum of zero means no
                    // uploads, so a message is shown instead of an empty player.
                    WorkbookListModel model = (WorkbookListModel)x;

                    if (model.AttendNum == 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucWorkbookList), "还没有小朋友上传过作品");
                        return;
                    }

                    // Opened modeless with false for all works; the excellent-works command passes
                    // true.
                    PlayOpusSetWindow playOpusSetWindow = new PlayOpusSetWindow(model.BookId, false);
                    // When the player closes, its owner window is activated again so focus returns
                    // to the list. The handler reads Owner, which is set below before Show.
                    playOpusSetWindow.Closed += (sender, e) =>
                    {
                        playOpusSetWindow.Owner.Activate();
                    };
                    playOpusSetWindow.Owner = Window.GetWindow(ucWorkbookList);
                    playOpusSetWindow.Show();
                });
            }
        }

        /// <summary>
        /// 播放优秀作品。
        /// </summary>
        public ICommand PlayExcellentWorkbookCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    WorkbookListModel model = (WorkbookListModel)x;

                    // Same pattern as PlayWorkbookCommand but gated on ExcellentNum, and without
                    // the Closed handler that reactivates the owner.
                    if (model.ExcellentNum == 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucWorkbookList), "该作品集内还没有优秀作品");
                        return;
                    }

                    PlayOpusSetWindow playOpusSetWindow = new PlayOpusSetWindow(model.BookId, true);
                    playOpusSetWindow.Owner = Window.GetWindow(ucWorkbookList);
                    playOpusSetWindow.Show();
                });
            }
        }

        /// <summary>
        /// 下载。
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    WorkbookListModel model = (WorkbookListModel)x;

                    // Nothing can be fetched when no one has uploaded, so the folder dialog is
                    // skipped.
                    if (model.AttendNum == 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucWorkbookList), "此作品集中未上传作品！");
                        return;
                    }

                    FolderBrowserDialog dialog = new FolderBrowserDialog();
                    dialog.ShowNewFolderButton = true;
                    dialog.Description = "请选择文件夹";
                    // If the folder picker is cancelled, nothing else happens and the bar stays as
                    // it was.
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string rootDir = dialog.SelectedPath;

                        // The bar shows while the workbook details are fetched asynchronously; the
                        // callback hides it whatever the result.
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        GetWorkbookInfoHandler handler = new GetWorkbookInfoHandler(model.BookId);

                        handler.GetWithJWTAsync(result =>
                        {
                            // BeginInvoke queues the work on the view's thread, where the bar, the
                            // collections and the message box can be touched. It does not wait for
                            // the work to finish.
                            ucWorkbookList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;

                                // On a missing result or a status other than 1, only the bar is
                                // hidden and no message is shown.
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    // Files go into a subfolder named after the workbook and made
                                    // usable as a path by ToFileName. The folder is created only
                                    // when it is absent.
                                    string saveFilePath = System.IO.Path.Combine(rootDir, ToFileName(model.BookName));

                                    if (!Directory.Exists(saveFilePath))
                                    {
                                        Directory.CreateDirectory(saveFilePath);
                                    }

                                    WorkbookInfoModel workbookInfoModel = JsonHelper.ToObject<WorkbookInfoModel>(result.Data.ToString());

                                    // Each file is recorded and announced separately; the transfer
                                    // itself is left to whoever receives the FileDownload message.
                                    foreach (var fileModel in workbookInfoModel.FileList)
                                    {
                                        // The extension comes from the URL path. For example, a
                                        // FilePath whose path ends in /works/abc.mp4, for a
                                        // student named Lily, is saved as Lily.mp4 in the workbook
                                        // folder.
                                        Uri uri = new Uri(fileModel.FilePath);

                                        FileDownload download = new FileDownload()
                                        {
                                            FileId = fileModel.FileId,
                                            FileName = fileModel.StudentName + "的作品",
                                            SaveFilePath = System.IO.Path.Combine(saveFilePath, ToFileName(fileModel.StudentName) + System.IO.Path.GetExtension(uri.AbsolutePath)),
                                            ServerFilePath = fileModel.FilePath,
                                        };

                                        // The record is saved as JSON under its FileId in the
                                        // download cache directory before it is sent, so the
                                        // cached entry and the message describe the same download.
                                        string s = JsonHelper.ToJson(download);
                                        DataCache.SaveCacheData(ConfigBase.DownloadDataDirectory, fileModel.FileId, s, false);

                                        // Broadcast to every Messenger.Default recipient
                                        // registered for FileDownload.
                                        Messenger.Default.Send<FileDownload>(download);
                                    }

                                    // Shown once after all files are queued, not once per file.
                                    IxroVoMessageBox.Show(Window.GetWindow(ucWorkbookList), "已开始下载，请到下载列表中查看进度", string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Information);
                                }
                            }));
                        });
                    }
                });
            }
        }

        #endregion Commands

        #region Private Methods

        /// <summary>
        /// 将名称转换为可用的文件名。
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>文件名</returns>
        internal static string ToFileName(string name)
        {
            // Splitting on each invalid filename character and joining with underscores replaces
            // each such character with one underscore, so a/b:c becomes a_b_c. Null is treated as
            // empty.
            string fileName = string.Join("_", (name ?? string.Empty).Split(System.IO.Path.GetInvalidFileNameChars()));
            // A name that is empty, blank, or only leading and trailing spaces and dots cannot be
            // used, so it becomes a single underscore. For example, " . " trims to "." and then to
            // "", giving _. This check is the only place that trims; any other name is returned
            // untrimmed.
            if (fileName.Trim().Trim('.').Length == 0)
            {
                fileName = "_";
            }

            return fileName;
        }

        /// <summary>
        /// 分页控件页码改变时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">EventArgs</param>
        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The new page is always recorded, but rows are fetched only after the first load has
            // finished; until then the LoadData chain reads currentPageIndex itself.
            currentPageIndex = args.NewPage;

            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // A page turn reloads just the rows. TotalCount stays as it is because the filters
                // have not changed.
                Task.Factory.StartNew(LoadWorkbookList).ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
            }
        }

        /// <summary>
        /// 选中的班级
        /// </summary>
        private DicModel oldClass;

        /// <summary>
        /// 班级下拉框打开时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            oldClass = selectedClass;
        }

        /// <summary>
        /// 班级下拉框关闭时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // Only a different selection triggers a reload; reopening the drop-down and leaving
            // the same class does nothing.
            if (selectedClass != oldClass)
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // A class change affects only the count and the rows, so grades and classes are
                // not fetched again.
                Task.Factory.StartNew(LoadWorkbookNum).ContinueWith(t => LoadWorkbookList())
                    .ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
            }
        }

        /// <summary>
        /// 选中的年级
        /// </summary>
        private DicModel grade;

        /// <summary>
        /// 年级下拉框打开时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            grade = selectedGrade;
        }

        /// <summary>
        /// 年级下拉框关闭时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedGrade != grade)
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // A new grade changes which classes exist, so the chain starts with LoadClassList.
                // That step selects the first class before the count and rows are fetched.
                Task.Factory.StartNew(LoadClassList).ContinueWith(t => LoadWorkbookNum())
                    .ContinueWith(t => LoadWorkbookList())
                    .ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
            }
        }

        /// <summary>
        /// 选中的学年
        /// </summary>
        private DicModel year;

        /// <summary>
        /// 学年下拉框打开时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = selectedYear;
        }

        /// <summary>
        /// 学年下拉框关闭时
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedYear != year)
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // A new year makes the grades and classes stale, so the chain fetches both again,
                // each selecting its first entry, then the count and rows.
                Task.Factory.StartNew(LoadGradeList)
                    .ContinueWith(t => LoadClassList())
                    .ContinueWith(t => LoadWorkbookNum())
                    .ContinueWith(t => LoadWorkbookList())
                    .ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
            }
        }

        //--------------------------------------------数据加载----------------------------------------------
        /// <summary>
        /// 启动数据加载。
        /// </summary>
        private void LoadData()
        {
            // Every step shares the ConfigBase cancellation token. If it is cancelled, the
            // remaining steps do not start, including the last one, so isLoaded stays false and
            // page turns keep being ignored. This chain does not show the bar itself; its last
            // step only hides it.
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadGradeList(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadClassList(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadWorkbookNum(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => LoadWorkbookList(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t => ucWorkbookList.Dispatcher.Invoke(new Action(() =>
                    {
                        // Marks the first load as done. This enables reloads on page change and
                        // stops the Loaded command from running setup again.
                        isLoaded = true;

                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    })));
        }

        /// <summary>
        /// 加载学年列表。
        /// </summary>
        private void LoadYearList()
        {
            //获取数据
            GetYearListForFilterHandler handler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            // Runs on a pool thread, and the HTTP call blocks it. Only the collection and
            // selection updates are moved to the UI thread.
            HttpResponseModel yearResult = handler.GetWithJWT();

            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                // Invoke waits for the UI thread to finish, so SelectedYear is set before
                // LoadGradeList reads selectedYear.
                ucWorkbookList.Dispatcher.Invoke(new Action(() =>
                    {
                        // Unlike the grade and class lists, YearList is not cleared first; this
                        // loader is reached only through LoadData.
                        var dataResult = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());
                        foreach (var model in dataResult)
                        {
                            this.YearList.Add(model);
                        }

                        // Prefers the configured current year. With years 3 and 5 and a current
                        // year of 5, year 5 is selected; with a current year of 9, the first
                        // entry, 3, is selected.
                        if (dataResult != null && dataResult.Count > 0)
                        {
                            //取当前学年显示
                            if (dataResult.Any(p => p.Id == ConfigBase.CurrentYearId))
                            {
                                this.SelectedYear = dataResult.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);
                            }
                            else
                            {
                                this.SelectedYear = dataResult.FirstOrDefault();
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// 加载年级列表。
        /// </summary>
        private void LoadGradeList()
        {
            // Depends on the year chosen by LoadYearList or by the year drop-down.
            GetGradeListForFilterHandler handler = new GetGradeListForFilterHandler(selectedYear.Id, true);
            HttpResponseModel result = handler.GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                ucWorkbookList.Dispatcher.Invoke(new Action(() =>
                    {
                        var dataResult = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                        // Old grades are cleared because a year change replaces them. The first
                        // grade is then selected so LoadClassList has a grade to filter by.
                        GradeList.Clear();
                        foreach (var model in dataResult)
                        {
                            GradeList.Add(model);
                        }

                        if (dataResult != null && dataResult.Count > 0)
                        {
                            SelectedGrade = dataResult[0];
                        }
                    }));
            }
        }

        /// <summary>
        /// 加载班级列表。
        /// </summary>
        private void LoadClassList()
        {
            // Filters by both year and grade. The list is replaced and its first class selected so
            // the count and row queries have a class.
            GetClassListForFilterHandler handler = new GetClassListForFilterHandler(selectedYear.Id, selectedGrade.Id, true);
            HttpResponseModel result = handler.GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                ucWorkbookList.Dispatcher.Invoke(new Action(() =>
                    {
                        var dataResult = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                        ClassList.Clear();
                        foreach (var model in dataResult)
                        {
                            ClassList.Add(model);
                        }

                        if (dataResult != null && dataResult.Count > 0)
                        {
                            SelectedClass = dataResult[0];
                        }
                    }));
            }
        }

        /// <summary>
        /// 加载作品总数。
        /// </summary>
        private void LoadWorkbookNum()
        {
            // Count and rows use the same year, grade, class and trimmed key, so the total matches
            // the rows being paged.
            GetWorkbookTotalNumHandler handler = new GetWorkbookTotalNumHandler(selectedYear.Id, selectedGrade.Id, selectedClass.Id, searchKey.Trim());

            HttpResponseModel result = handler.GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                ucWorkbookList.Dispatcher.Invoke(new Action(() =>
                {
                    // Data goes through Convert.ToInt32, so the response is expected to carry a
                    // number.
                    TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }

        /// <summary>
        /// 加载作品列表。
        /// </summary>
        private void LoadWorkbookList()
        {
            // A page maps to a 1-based inclusive row range: with a page size of 50, page 1 is rows
            // 1 to 50 and page 3 is rows 101 to 150.
            int start = (currentPageIndex - 1) * pageSize + 1;
            int end = currentPageIndex * pageSize;

            //获取数据
            GetWorkbookListHandler handler = new GetWorkbookListHandler(selectedYear.Id, selectedGrade.Id, selectedClass.Id, searchKey.Trim(), start, end);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucWorkbookList.Dispatcher.Invoke(new Action(() =>
                    {
                        var dataResult = JsonHelper.ToObject<List<WorkbookListModel>>(result.Data.ToString());
                        // The collection is cleared and refilled in place. The grid's scroll
                        // viewer, found by its template name, is then scrolled to the top so each
                        // new page starts at its first row.
                        this.WorkbookList.Clear();
                        foreach (var model in dataResult)
                        {
                            this.WorkbookList.Add(model);
                        }

                        (ucWorkbookList.dgWorkbook.Template.FindName("DG_ScrollViewer", ucWorkbookList.dgWorkbook) as ScrollViewer).ScrollToTop();
                    }));
            }
        }

        #endregion Private Methods
    }
}
