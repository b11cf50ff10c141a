/*
 * Backs a WPF control that lists per-student workbook statistics, filtered by school year, grade,
 * class and a search key. On the first Loaded command it captures the control, hooks the three
 * filter combo boxes and runs a background chain: years, then grades, then classes, then
 * statistics. Each step calls a handler's GetWithJWT and, on a success status, fills a collection
 * on the UI thread. Each step reads the selection the previous step just set, so the order
 * matters. Closing a combo box with a changed selection reloads only the lists below it, and row
 * commands open play windows or queue downloads through a cache and the messenger.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using Quabetor.Modules.SchoolDynamic.Views.Workbook;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Workbook;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Quabetor.Modules.SchoolDynamic.Workbook;
using System.Windows;
using System.IO;
using Quabetor.HttpRequest.Handlers;
using GalaSoft.MvvmLight.Messaging;
using IxroVo.ShareLibrary.Models;
using IxroVo.CoreLibrary.CacheLib;
using System.Windows.Forms;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Workbook
{
    public class UCStudentStatisticsListViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned only by the Loaded command; every Dispatcher call, window-owner lookup and
        /// progress-bar update in this class goes through it.
        /// </summary>
        private UCStudentStatisticsList ucStudentStatisticsList;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Set true only on the UI thread after the whole LoadData chain has finished, so any
        /// Loaded event after that neither re-hooks the combo box handlers nor reloads the lists.
        /// </summary>
        private bool isLoaded = false;

        private ObservableCollection<WorkbookStudentStatisticsModel> studentStatisticsList;
        public ObservableCollection<WorkbookStudentStatisticsModel> StudentStatisticsList
        {
            get
            {
                if (studentStatisticsList == null)
                {
                    studentStatisticsList = new ObservableCollection<WorkbookStudentStatisticsModel>();
                }
                return studentStatisticsList;
            }
        }

        /// <summary>
        /// Starts as an empty string so the first statistics request can call Trim on it.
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
                searchKey = value;
                RaisePropertyChanged("SearchKey");

                // Emptying the search box reloads the unfiltered list at once, while non-blank
                // text only takes effect when SearchCommand runs.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The load runs on the thread pool. ContinueWith fires whether the load
                    // succeeded or faulted, so the progress bar is hidden again either way.
                    Task.Factory.StartNew(LoadStudentStatisticsList).ContinueWith(t => ucStudentStatisticsList.Dispatcher.Invoke(() => ixrovoProgressBar.Visibility = Visibility.Hidden));
                }
            }
        }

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
        /// Its Id is read by the grade, class and statistics requests and by the play and download
        /// commands.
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

        /// <summary>
        /// Snapshot of the class selection taken when the drop-down opens, compared with the
        /// selection when it closes.
        /// </summary>
        private DicModel oldClass;

        /// <summary>
        /// The command parameter must be the UCStudentStatisticsList control itself, because the
        /// cast and the FindName lookup of the progress bar depend on it. The getter builds a new
        /// RelayCommand on each read.
        /// </summary>
        public ICommand UCStudentStatisticsListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    if (!isLoaded)
                    {
                        ucStudentStatisticsList = (UCStudentStatisticsList)x;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucStudentStatisticsList.FindName("ixrovoProgressBar");

                        ucStudentStatisticsList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucStudentStatisticsList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;

                        ucStudentStatisticsList.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        ucStudentStatisticsList.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;

                        ucStudentStatisticsList.cBoxClass.DropDownOpened += CBoxClass_DropDownOpened;
                        ucStudentStatisticsList.cBoxClass.DropDownClosed += CBoxClass_DropDownClosed;

                        LoadData();
                    }
                });
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Searches with whatever searchKey holds now; the request trims it.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(LoadStudentStatisticsList).ContinueWith(t => ucStudentStatisticsList.Dispatcher.Invoke(() => ixrovoProgressBar.Visibility = Visibility.Hidden));
                });
            }
        }

        public ICommand PlayWorkbookCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    WorkbookStudentStatisticsModel model = (WorkbookStudentStatisticsModel)x;

                    // A FileNum of 0 means the student has uploaded nothing, so a message is shown
                    // and no window opens.
                    if (model.FileNum == 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentStatisticsList), "该小朋友还没有上传过作品");
                        return;
                    }

                    // The window is owned by the window hosting this control and shown modeless;
                    // false is passed where PlayExcellentWorkbookCommand passes true.
                    var playOpusSetWindow = new PlayOpusSetWindow(selectedYear.Id, model.StudentId, false) { Owner = Window.GetWindow(ucStudentStatisticsList) };
                    playOpusSetWindow.Show();
                });
            }
        }

        public ICommand PlayExcellentWorkbookCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    WorkbookStudentStatisticsModel model = (WorkbookStudentStatisticsModel)x;

                    // Unlike PlayWorkbookCommand, this one opens the window without checking
                    // FileNum.
                    var playOpusSetWindow = new PlayOpusSetWindow(selectedYear.Id, model.StudentId, true) { Owner = Window.GetWindow(ucStudentStatisticsList) };
                    playOpusSetWindow.Show();
                });
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    WorkbookStudentStatisticsModel model = (WorkbookStudentStatisticsModel)x;

                    if (model.FileNum == 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucStudentStatisticsList), "此学生中未上传任何作品！");
                        return;
                    }

                    // A WinForms folder picker is used here; cancelling it ends the command with
                    // no request sent.
                    FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                    folderBrowserDialog.ShowNewFolderButton = true;
                    folderBrowserDialog.Description = "请选择文件夹";
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                    {
                        string rootDir = folderBrowserDialog.SelectedPath;
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        GetStudentFileListHandler getStudentFileListHandler = new GetStudentFileListHandler(selectedYear.Id, model.StudentId);
                        // The file list is fetched asynchronously, and the callback switches to
                        // the UI thread with BeginInvoke before it touches the progress bar or
                        // shows messages.
                        getStudentFileListHandler.GetWithJWTAsync((result) =>
                        {
                            ucStudentStatisticsList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                // On a null result or a non-success status the progress bar is
                                // only hidden, with no message.
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // Files go into a subfolder named from the sanitized student
                                    // name plus the suffix 的作品; for a chosen root D:\Out this
                                    // gives D:\Out\<sanitized name>的作品.
                                    string dir = Path.Combine(rootDir, UCWorkbookListViewModel.ToFileName(model.StudentName) + "的作品");
                                    // If the combined folder resolves outside the chosen root, the
                                    // whole download is dropped without a message.
                                    if (!IsInsideDirectory(dir, rootDir))
                                    {
                                        return;
                                    }
                                    if (!Directory.Exists(dir))
                                    {
                                        Directory.CreateDirectory(dir);
                                    }

                                    List<WorkbookFileModel> workbookFileList = JsonHelper.ToObject<List<WorkbookFileModel>>(result.Data.ToString());
                                    foreach (WorkbookFileModel workbookFile in workbookFileList)
                                    {
                                        Uri uri = new Uri(workbookFile.FilePath);
                                        string saveFilePath = Path.Combine(dir, UCWorkbookListViewModel.ToFileName(workbookFile.BookName) + Path.GetExtension(uri.AbsolutePath));
                                        // A file whose sanitized book name would resolve outside
                                        // the student folder is skipped, and the rest still
                                        // proceed.
                                        if (!IsInsideDirectory(saveFilePath, dir))
                                        {
                                            continue;
                                        }
                                        FileDownload fileDownload = new FileDownload()
                                        {
                                            FileId = workbookFile.FileId,
                                            FileName = workbookFile.BookName,
                                            SaveFilePath = saveFilePath,
                                            ServerFilePath = workbookFile.FilePath,
                                        };

                                        string jsonData = JsonHelper.ToJson(fileDownload);
                                        // The serialized entry is cached under its FileId in the
                                        // download data directory before it is broadcast.
                                        DataCache.SaveCacheData(ConfigBase.DownloadDataDirectory, workbookFile.FileId, jsonData, false);

                                        // This view model does not download anything itself; it
                                        // hands each FileDownload to whatever recipients
                                        // registered for that type with the default Messenger.
                                        Messenger.Default.Send(fileDownload);
                                    }
                                    // Shown once the loop ends, even when the list was empty or
                                    // every file was skipped.
                                    IxroVoMessageBox.Show(Window.GetWindow(ucStudentStatisticsList), "已开始下载，请到下载列表中查看进度", string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Information);
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Normalizes both paths and forces exactly one trailing separator on the base, so C:\Out
        /// matches C:\Out\a.txt but not C:\OutOther\a.txt. The comparison ignores case. A path
        /// equal to the base itself returns false, because it lacks the trailing separator.
        /// </summary>
        private static bool IsInsideDirectory(string path, string baseDir)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        #region 控件事件
        private void CBoxClass_DropDownOpened(object sender, EventArgs e)
        {
            // Remembers the selection so that closing without a change triggers no request.
            oldClass = selectedClass;
        }

        private void CBoxClass_DropDownClosed(object sender, EventArgs e)
        {
            // A class change affects only the statistics list, so that list alone is reloaded.
            if (selectedClass != oldClass)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadStudentStatisticsList).ContinueWith(t => ucStudentStatisticsList.Dispatcher.Invoke(() => ixrovoProgressBar.Visibility = Visibility.Hidden));
            }
        }

        private DicModel grade;
        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            grade = selectedGrade;
        }

        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // A grade change reloads classes first, which resets SelectedClass to the first class,
            // and then loads the statistics for that class.
            if (selectedGrade != grade)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadClassList)
                            .ContinueWith(t => LoadStudentStatisticsList())
                            .ContinueWith(t => ucStudentStatisticsList.Dispatcher.Invoke(() => ixrovoProgressBar.Visibility = Visibility.Hidden));
            }
        }

        private DicModel year;
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            year = selectedYear;
        }

        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A year change cascades through grades, classes and statistics, each step resetting
            // its selection to the first entry before the next request reads it.
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadGradeList)
                            .ContinueWith(t => LoadClassList())
                            .ContinueWith(t => LoadStudentStatisticsList())
                            .ContinueWith(t => ucStudentStatisticsList.Dispatcher.Invoke(() => ixrovoProgressBar.Visibility = Visibility.Hidden));
            }
        }
        #endregion

        #region 加载数据
        /// <summary>
        /// Each step calls Dispatcher.Invoke, which blocks until the UI thread has applied the new
        /// selection, so the next step's request sees it. The continuations run whether or not an
        /// earlier step faulted.
        /// </summary>
        private void LoadData()
        {
            Task.Factory.StartNew(LoadYearList)
                        .ContinueWith(t => LoadGradeList())
                        .ContinueWith(t => LoadClassList())
                        .ContinueWith(t => LoadStudentStatisticsList())
                        .ContinueWith(t => ucStudentStatisticsList.Dispatcher.Invoke(() =>
                        {
                            isLoaded = true;
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
        }

        // 加载学年列表
        private void LoadYearList()
        {
            // Years are requested for the configured school.
            GetYearListForFilterHandler getYearListHandler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            var yearResult = getYearListHandler.GetWithJWT();
            if (yearResult != null && yearResult.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ucStudentStatisticsList.Dispatcher.Invoke(() =>
                {
                    // Only LoadData calls this method, so items are appended without clearing the
                    // collection first.
                    List<DicModel> yearList = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());
                    foreach (DicModel item in yearList)
                    {
                        YearList.Add(item);
                    }
                    if (yearList != null && yearList.Count > 0)
                    {
                        // When no year matches the current year id, the first year becomes the
                        // default, since the later grade and class requests read its Id.
                        SelectedYear = yearList.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId) ?? yearList[0];
                    }
                });
            }
        }

        // 加载年级列表
        private void LoadGradeList()
        {
            // Reads selectedYear on a worker thread, so it depends on LoadYearList or the year
            // drop-down having set it.
            GetGradeListForFilterHandler getGradeListHandler = new GetGradeListForFilterHandler(selectedYear.Id, true);
            var gradeResult = getGradeListHandler.GetWithJWT();
            if (gradeResult != null && gradeResult.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ucStudentStatisticsList.Dispatcher.Invoke(() =>
                {
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(gradeResult.Data.ToString());
                    // The collection is replaced wholesale on success. On failure the old grades
                    // and the old SelectedGrade stay in place.
                    GradeList.Clear();
                    foreach (DicModel item in list)
                    {
                        GradeList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // The first grade is selected regardless of the previous choice, because
                        // LoadClassList and the statistics request read it next.
                        SelectedGrade = list[0];
                    }
                });
            }
        }

        // 加载班级列表
        private void LoadClassList()
        {
            // Needs both a selected year and a selected grade, which the earlier steps of every
            // calling chain provide.
            GetClassListForFilterHandler getClassListHandler = new GetClassListForFilterHandler(selectedYear.Id, selectedGrade.Id, true);
            var classResult = getClassListHandler.GetWithJWT();
            if (classResult != null && classResult.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ucStudentStatisticsList.Dispatcher.Invoke(() =>
                {
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(classResult.Data.ToString());
                    ClassList.Clear();
                    foreach (DicModel item in list)
                    {
                        ClassList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // The first class becomes the selection, so the statistics request that
                        // follows always targets a concrete class.
                        SelectedClass = list[0];
                    }
                });
            }
        }

        // 加载学生作品统计列表
        private void LoadStudentStatisticsList()
        {
            // Filtering by year, grade, class and the trimmed search key happens in the request;
            // nothing is filtered locally.
            GetWorkbookStudentStatisticsListHandler handler = new GetWorkbookStudentStatisticsListHandler(selectedYear.Id, selectedGrade.Id, selectedClass.Id, searchKey.Trim());
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ucStudentStatisticsList.Dispatcher.Invoke(() =>
                {
                    List<WorkbookStudentStatisticsModel> list = JsonHelper.ToObject<List<WorkbookStudentStatisticsModel>>(result.Data.ToString());
                    // Rows are replaced only on a success status, so a failed request leaves the
                    // previous rows visible.
                    StudentStatisticsList.Clear();
                    foreach (WorkbookStudentStatisticsModel item in list)
                    {
                        StudentStatisticsList.Add(item);
                    }
                });
            }
        }
        #endregion
    }
}
