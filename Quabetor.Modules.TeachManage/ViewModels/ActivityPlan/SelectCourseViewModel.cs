/*
 * Drives a WPF dialog for picking a courseware item: it fills source, series, grade and subject
 * drop-downs from HTTP handlers, then fetches a record count and one page of courseware matching
 * those filters and the search key. The loaded command captures the window, finds the progress bar
 * and pager by name, hooks the drop-down and page events, and starts the first load, so it has to
 * run before any other command or handler. Every load is a chain of ContinueWith steps on
 * background tasks, each step starting after the one before it finishes, and results reach the
 * bound collections and properties through the window's dispatcher. Filter and search changes go
 * back to page 1, while pager changes keep the chosen page, and every chain ends by hiding or
 * collapsing the progress bar.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.Modules.TeachManage.Views.ActivityPlan;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;

namespace Quabetor.Modules.TeachManage.ViewModels.ActivityPlan
{
    public class SelectCourseViewModel : ViewModelBase
    {
        #region 私有字段

        /// <summary>
        /// Set only by the loaded command; the other commands and all loaders use it to close the
        /// dialog or to dispatch to the UI thread, so it is null until that command has run.
        /// </summary>
        private SelectCourseWindow selectCourseWindow;

        /// <summary>
        /// Both controls are found by name in the window when it loads; the pager's PageChanged
        /// event drives page loads and the progress bar is toggled around each load chain.
        /// </summary>
        private IxroVoPageControl ixrovoPageControl;
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Backing lists are created lazily by their properties and never replaced, so bindings
        /// keep one instance while the loaders clear and refill it.
        /// </summary>
        private ObservableCollection<CoursewareListModel> coursewareList;

        private ObservableCollection<DicModel> gradeList;
        private DicModel selectedGrade;

        private ObservableCollection<DicModel> subjectList;
        private DicModel selectedSubject;

        private ObservableCollection<DicModel> sourceList;
        private DicModel selectedSource;

        private ObservableCollection<DicModel> seriesList;
        private DicModel selectedSeries;

        /// <summary>
        /// Snapshots of each selection, taken when its drop-down opens; the matching close handler
        /// compares the current selection against them to decide whether that filter really
        /// changed.
        /// </summary>
        private DicModel source;
        private DicModel series;
        private DicModel subject;
        private DicModel grade;

        /// <summary>
        /// 当前页索引
        /// </summary>
        private int currentPageIndex = 1;

        /// <summary>
        /// 每页记录数
        /// </summary>
        private int pageSize = 20;

        /// <summary>
        /// 总记录数
        /// </summary>
        private int totalCount = 100;


        /// <summary>
        /// 查询关键字
        /// </summary>
        private string searchKey = string.Empty;

        #endregion

        #region 属性
        /// <summary>
        /// With no setter, the view always binds to the same collection, and
        /// LoadSchoolCoursewareList refills it in place for each page.
        /// </summary>
        public ObservableCollection<CoursewareListModel> CoursewareList
        {
            get
            {
                if (coursewareList == null)
                {
                    coursewareList = new ObservableCollection<CoursewareListModel>();
                }
                return coursewareList;
            }
        }

        /// <summary>
        /// Setting this only notifies; the page range in LoadSchoolCoursewareList is computed from
        /// the pageSize field.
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
        /// Written on the UI thread by LoadSchoolCoursewareTotalNum with the count returned by the
        /// server for the current filters and key.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        
        /// <summary>
        /// A non-blank key only takes effect when the search command runs, but clearing the box
        /// (null, empty or whitespace) reloads page 1 at once.
        /// </summary>
        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");

                //若输入为空执行查询操作
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    LoadCourseList();
                }
            }
        }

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
        /// Setting a selection only notifies; the reload happens in the drop-down close handler,
        /// not in the setter.
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");

            }
        }

        public ObservableCollection<DicModel> SubjectList
        {
            get
            {
                if (subjectList == null)
                {
                    subjectList = new ObservableCollection<DicModel>();
                }
                return subjectList;
            }
        }

        public DicModel SelectedSubject
        {
            get { return selectedSubject; }
            set
            {
                selectedSubject = value;
                RaisePropertyChanged("SelectedSubject");

            }
        }

        public ObservableCollection<DicModel> SourceList
        {
            get
            {
                if (sourceList == null)
                {
                    sourceList = new ObservableCollection<DicModel>();
                }
                return sourceList;
            }
        }

        public DicModel SelectedSource
        {
            get { return selectedSource; }
            set
            {
                selectedSource = value;
                RaisePropertyChanged("SelectedSource");

            }
        }

        public ObservableCollection<DicModel> SeriesList
        {
            get
            {
                if (seriesList == null)
                {
                    seriesList = new ObservableCollection<DicModel>();
                }
                return seriesList;
            }
        }

        public DicModel SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                selectedSeries = value;
                RaisePropertyChanged("SelectedSeries");

            }
        }

        #endregion

        #region 命令
        /// <summary>
        /// The command parameter must be the SelectCourseWindow itself, because the handlers and
        /// loaders use the window, the named progress bar and the pager without further checks.
        /// </summary>
        public ICommand SelectCourseWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) => {
                        selectCourseWindow = x as SelectCourseWindow;

                        ixrovoProgressBar = selectCourseWindow.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;
                        ixrovoPageControl = selectCourseWindow.FindName("ixrovoPageControl") as IxroVoPageControl;

                        ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                        selectCourseWindow.cBoxSource.DropDownOpened += CBoxSource_DropDownOpened;
                        selectCourseWindow.cBoxSource.DropDownClosed += CBoxSource_DropDownClosed;
                        selectCourseWindow.cBoxSeries.DropDownOpened += CBoxSeries_DropDownOpened;
                        selectCourseWindow.cBoxSeries.DropDownClosed += CBoxSeries_DropDownClosed;
                        selectCourseWindow.cBoxSeries.DropDownOpened += CBoxSeries_DropDownOpened;
                        selectCourseWindow.cBoxSeries.DropDownClosed += CBoxSeries_DropDownClosed;
                        selectCourseWindow.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        selectCourseWindow.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;
                        selectCourseWindow.cBoxSubject.DropDownOpened += CBoxSubject_DropDownOpened;
                        selectCourseWindow.cBoxSubject.DropDownClosed += CBoxSubject_DropDownClosed;

                        // Runs after the controls are found and the events are hooked, so the
                        // loaders can dispatch to the window and hide the progress bar.
                        InitData();
                    }
                    );
            }
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(
                    () => {
                        // Closes the dialog directly; nothing is handed back to the window here.
                        selectCourseWindow.Close();
                    }
                    );
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(
                    () => {
                        // Searches with the current key and filters, starting again from page 1.
                        LoadCourseList();
                    }
                    );
            }
        }

        public ICommand SelectedCourseCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        // A parameter that is not a CoursewareListModel becomes null and is passed
                        // to the window's OnSelectedCourseware as null.
                        var model = x as CoursewareListModel;
                        selectCourseWindow.OnSelectedCourseware(model);
                    }
                    );
            }
        }

        public ICommand PreviewCommand
        {
            get
            {
                return new RelayCommand<object>(
                    (x) =>
                    {
                        var model = x as CoursewareListModel;
                        // Unlike the selection command, this reads model.Id directly, so the
                        // parameter has to be a CoursewareListModel.
                        ConfigBase.StartAuthorware(1, model.Id, selectCourseWindow);
                    }
                    );
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 当页码改变时发生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // Keeps the requested page instead of resetting to 1, and fetches the count again
            // before the page so TotalCount stays in line with the current filters.
            currentPageIndex = args.NewPage;
            ixrovoProgressBar.Visibility = Visibility.Visible;
            //加载记录总数
            Task.Factory.StartNew(() => LoadSchoolCoursewareTotalNum()).
                //接着执行加载数据
                ContinueWith((t) => LoadSchoolCoursewareList())
                //最后执行关闭加载容器
                .ContinueWith((t) => selectCourseWindow.Dispatcher.Invoke((Action)(() => ixrovoProgressBar.Visibility = Visibility.Hidden)));
        }

        private void CBoxSource_DropDownOpened(object sender, EventArgs e)
        {
            // Remembers the source before the list opens so that closing it without choosing a
            // different value does not trigger a reload.
            source = selectedSource;
        }

        private void CBoxSource_DropDownClosed(object sender, EventArgs e)
        {
            // Only the new value has to be non-null here, so a change counts even when nothing was
            // selected at open. A new source also reloads the series list, whose first entry
            // becomes the selected series before the count and page are fetched, because
            // Dispatcher.Invoke waits for the UI update.
            if (selectedSource != null && !selectedSource.Equals(source))
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                //加记录总数
                Task.Factory.StartNew(() => LoadSeriesList()).
                    ContinueWith((t) => LoadSchoolCoursewareTotalNum())
                    //接着执行加载数据
                    .ContinueWith((t) => LoadSchoolCoursewareList())
                    //最后执行关闭加载容器
                    .ContinueWith((t) => selectCourseWindow.Dispatcher.Invoke((Action)(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
            }
        }

        private void CBoxSeries_DropDownClosed(object sender, EventArgs e)
        {
            // Both the snapshot and the current value must be non-null, so picking a series when
            // none was selected at open does not reload.
            if (selectedSeries != null && series != null && !selectedSeries.Equals(series))
            {
                LoadCourseList();
            }
        }

        private void CBoxSeries_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot for the close handler above; the subject and grade drop-downs repeat this
            // open/close pattern.
            series = selectedSeries;
        }

        private void CBoxSubject_DropDownClosed(object sender, EventArgs e)
        {
            // Same rule as series: moving from no subject to a subject leaves the list as it is
            // until another reload.
            if (selectedSubject != null && subject != null && !selectedSubject.Equals(subject))
            {
                LoadCourseList();
            }
        }

        private void CBoxSubject_DropDownOpened(object sender, EventArgs e)
        {
            subject = selectedSubject;
        }


        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // Same rule as series and subject, applied to the grade filter.
            if (selectedGrade != null && grade != null && !selectedGrade.Equals(grade))
            {
                LoadCourseList();
            }
        }

        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            grade = selectedGrade;
        }
        #endregion
        #region 方法
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // The order matters: the series request uses the source chosen by LoadSourceList, and
            // the count and page requests read all four selections, which the earlier steps set to
            // the first entry of each list. Dispatcher.Invoke blocks until the UI update finishes,
            // so each selection is in place before the next step starts.
            Task.Factory.StartNew(() => LoadSourceList()).
                ContinueWith((t) => LoadSeriesList())
                .ContinueWith((t) => LoadGradeList())
                .ContinueWith((t) => LoadSubjectList())
                .ContinueWith((t) => LoadSchoolCoursewareTotalNum())
                .ContinueWith((t) => LoadSchoolCoursewareList())
                .ContinueWith((t) => selectCourseWindow.Dispatcher.Invoke((Action)(() => ixrovoProgressBar.Visibility = Visibility.Hidden)));
        }

        /// <summary>
        /// 加载课程列表
        /// </summary>
        private void LoadCourseList()
        {
            // Any filter or search change goes back to page 1 before the count and the page are
            // loaded again.
            currentPageIndex = 1;
            ixrovoProgressBar.Visibility = Visibility.Visible;
            //加载记录总数
            Task.Factory.StartNew(() => LoadSchoolCoursewareTotalNum()).
                ContinueWith((t) => LoadSchoolCoursewareList())
                .ContinueWith((t) => selectCourseWindow.Dispatcher.Invoke((Action)(() => ixrovoProgressBar.Visibility = Visibility.Hidden)));
        }
        /// <summary>
        /// 加载来源列表
        /// </summary>
        private void LoadSourceList()
        {
            // Only a non-null response with ResponseStatus 1 is used; any other result leaves the
            // list and selection as they were.
            var response = new GetSourceListHandler(ConfigBase.SchoolId).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                // The JSON is parsed on the background thread, while the bound collection is
                // changed only inside Dispatcher.Invoke, because WPF controls bound to an
                // ObservableCollection must be updated on the UI thread.
                var list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                selectCourseWindow.Dispatcher.Invoke((Action)(() =>
                {
                    SourceList.Clear();
                    foreach (var item in list)
                    {
                        SourceList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // The first item becomes the default selection; an empty list keeps
                        // whatever selection was there before.
                        SelectedSource = list[0];
                    }
                }));
            }
        }
        /// <summary>
        /// 加载学段列表
        /// </summary>
        private void LoadSeriesList()
        {
            // Filters series by the selected source's Id, or by an empty string when no source is
            // selected.
            var response = new GetSchoolSeriesHandler(ConfigBase.SchoolId, SelectedSource == null ? string.Empty : SelectedSource.Id).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                selectCourseWindow.Dispatcher.Invoke((Action)(() =>
                {
                    SeriesList.Clear();
                    foreach (var item in list)
                    {
                        SeriesList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        SelectedSeries = list[0];
                    }
                }));
            }
        }
        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // Unlike the series list, the grade and subject requests do not depend on the selected
            // source.
            var response = new GetCoursewareGradeHandler(true).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                selectCourseWindow.Dispatcher.Invoke((Action)(() =>
                {
                    GradeList.Clear();
                    foreach (var item in list)
                    {
                        GradeList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        SelectedGrade = list[0];
                    }
                }));
            }
        }
        /// <summary>
        /// 加载学科列表
        /// </summary>
        private void LoadSubjectList()
        {
            var response = new GetCoursewareSubjectHandler(true).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(response.Data.ToString());
                selectCourseWindow.Dispatcher.Invoke((Action)(() =>
                {
                    SubjectList.Clear();
                    foreach (var item in list)
                    {
                        SubjectList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        SelectedSubject = list[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载学校课件记录总数
        /// </summary>
        private void LoadSchoolCoursewareTotalNum()
        {
            // Each null selection sends an empty string for that filter, and the search key is
            // passed as it stands, so the count matches the same filters that
            // LoadSchoolCoursewareList sends.
            var response = new GetSchoolCoursewareNumHandler(ConfigBase.SchoolId, SelectedSource == null ? string.Empty : SelectedSource.Id
                , SelectedSeries == null ? string.Empty : SelectedSeries.Id, selectedGrade == null ? string.Empty : selectedGrade.Id,
                selectedSubject == null ? string.Empty : selectedSubject.Id, SearchKey).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                // Data is converted to an int on the background thread, and only the property
                // assignment is dispatched.
                int num = Convert.ToInt32(response.Data);

                selectCourseWindow.Dispatcher.Invoke((Action)(() =>
                {
                    this.TotalCount = num;
                }));
            }
        }

        /// <summary>
        /// 加载学校课件列表
        /// </summary>
        private void LoadSchoolCoursewareList()
        {
            // The range is 1-based and inclusive at both ends: page 3 with pageSize 20 gives
            // startNum 41 and endnum 60.
            int startNum = (currentPageIndex - 1) * pageSize + 1;
            int endnum = currentPageIndex * pageSize;

            // Uses the same filter values as the count request, plus the row range computed above.
            var response = new GetSchoolCoursewareHandler(ConfigBase.SchoolId, SelectedSource == null ? string.Empty : SelectedSource.Id
                , SelectedSeries == null ? string.Empty : SelectedSeries.Id, selectedGrade == null ? string.Empty : selectedGrade.Id,
                selectedSubject == null ? string.Empty : selectedSubject.Id, SearchKey, startNum, endnum).GetWithJWT();

            if (response != null && response.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<CoursewareListModel>>(response.Data.ToString());
                selectCourseWindow.Dispatcher.Invoke((Action)(() =>
                {
                    // Clears and then refills the list so it shows only the current page; a failed
                    // request leaves the previous page on screen.
                    CoursewareList.Clear();
                    foreach (var item in list)
                    {
                        CoursewareList.Add(item);
                    }
                }));
            }
        }
        #endregion
    }
}
