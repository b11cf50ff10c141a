/*
 * Drives a WPF view that shows a school's courseware one page at a time, filtered by four combo
 * boxes and a search key, and opens the dialogs for adding, editing, viewing, deleting and
 * removing items. The Loaded command takes the view, looks up its page control and progress bar,
 * hooks the combo boxes and calls Init. Init fetches sources, series, grades, subjects, the total
 * count and the first page, one after another, on pool threads. Each filter, page or blank-search
 * change reruns the count and page queries with the current selections, and the progress bar stays
 * visible until that chain ends. Most handlers read the view and progress bar fields, and only the
 * Loaded command sets those fields.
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
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.Modules.CoursewareLib.Views.Courseware;
using Quabetor.Modules.CoursewareLib.Views.Series;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.Modules.CoursewareLib.ViewModels.Courseware
{
    /// <summary>
    /// Loaders run on pool threads and change bound collections and properties only inside
    /// Dispatcher.Invoke on the view's dispatcher. Invoke blocks until the UI thread has applied
    /// the change, so the next step in a chain already sees the new selections.
    /// </summary>
    public class UCSchoolCoursewareListViewModel : ViewModelBase
    {
        #region Private

        /// <summary>
        /// The view passed to the Loaded command. Its Dispatcher marshals every UI update, and
        /// Window.GetWindow on it gives the owner for dialogs and message boxes.
        /// </summary>
        private UCSchoolCoursewareList ucSchoolCoursewareList;
        /// <summary>
        /// Holds the window most recently opened by the add, update or detail command. The close
        /// lambdas read this field when they fire, not when they are created.
        /// </summary>
        private TemplateWindow templateWindow;
        /// <summary>
        /// Set only at the end of Init. Until then page changes are ignored, and the Loaded command
        /// still runs its setup if invoked.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// One-based page number. Filter changes and a blank search reset it to 1, and page changes
        /// set it from the page control.
        /// </summary>
        private int currentPageIndex = 1;
        private int pageSize = 20;
        /// <summary>
        /// Starts at 100 and is replaced when the count query succeeds.
        /// </summary>
        private int totalCount = 100;
        private string searchKey = string.Empty;
        /// <summary>
        /// Looked up by name in the view during Loaded and null before then.
        /// </summary>
        private IxroVoPageControl ixrovoPageControl;
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        #endregion

        #region Public

        private ObservableCollection<DicModel> sourceList;
        /// <summary>
        /// Created on first read and never replaced, so a binding keeps one instance.
        /// LoadSourceList clears and refills it on the UI thread.
        /// </summary>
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

        private DicModel selectedSource;
        /// <summary>
        /// The source filter. Changing it refreshes data only when the drop-down closes on a
        /// different value. LoadSeriesList and both courseware queries send its Id, or an empty
        /// string when it is null.
        /// </summary>
        public DicModel SelectedSource
        {
            get { return selectedSource; }
            set
            {
                selectedSource = value;
                RaisePropertyChanged("SelectedSource");
            }
        }

        private ObservableCollection<DicModel> seriesList;
        /// <summary>
        /// Refilled by LoadSeriesList during Init and after each source change, with its first item
        /// then becoming SelectedSeries.
        /// </summary>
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

        private DicModel selectedSeries;
        /// <summary>
        /// Sent as the series filter by the count and page queries, as an empty string when null.
        /// </summary>
        public DicModel SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                selectedSeries = value;
                RaisePropertyChanged("SelectedSeries");
            }
        }

        private ObservableCollection<DicModel> gradeList;
        /// <summary>
        /// Filled during Init by LoadGradeList and not reloaded afterwards.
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
        /// The count and page queries read this through the field, and null sends an empty grade
        /// Id.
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

        private ObservableCollection<DicModel> subjectList;
        /// <summary>
        /// Filled during Init by LoadSubjectList and not reloaded afterwards.
        /// </summary>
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

        private DicModel selectedSubject;
        /// <summary>
        /// The count and page queries read this through the field, and null sends an empty subject
        /// Id.
        /// </summary>
        public DicModel SelectedSubject
        {
            get { return selectedSubject; }
            set
            {
                selectedSubject = value;
                RaisePropertyChanged("SelectedSubject");
            }
        }

        private ObservableCollection<CoursewareListModel> coursewareList;
        /// <summary>
        /// Holds only the rows of the current page. LoadCoursewareList replaces its contents, and
        /// the delete, remove and detail handlers drop single rows from it.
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
        /// Rows per page; LoadCoursewareList uses it to work out the requested row range.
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
                RaisePropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// Total number of matching courseware reported by the count query, set on the UI thread.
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
        /// Sent to both courseware queries. A non-blank value is only stored and announced here,
        /// while a blank one resets to page 1 and reloads the count and the page.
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
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    // This setter touches the progress bar, so it must not run before the Loaded
                    // command has looked up ixrovoProgressBar. If the binding pushes a blank value
                    // earlier than that, it hits a null control.
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The count runs first, then the page. ContinueWith runs each step after the
                    // previous one ends, whether it succeeded or threw, so the bar is hidden at
                    // the end either way.
                    Task.Factory.StartNew(LoadCoursewareTotalNum)
                        .ContinueWith(t => LoadCoursewareList())
                        .ContinueWith(t =>
                        {
                            // This continuation runs on a pool thread, so hiding the bar has to go
                            // through the view's dispatcher.
                            ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
                }
            }
        }

        /// <summary>
        /// 学校课件列表加载事件
        /// </summary>
        public ICommand UCSchoolCoursewareListLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of this property, and all of them
                // share the fields of this class.
                return new RelayCommand<object>((x) =>
                {
                    // Skips the setup once isLoaded is true, which Init sets after its last load
                    // step.
                    if(!isLoaded)
                    {
                        // The command parameter is expected to be the view itself; the cast throws
                        // for anything else.
                        ucSchoolCoursewareList = (UCSchoolCoursewareList)x;

                        ixrovoPageControl = (IxroVoPageControl)ucSchoolCoursewareList.FindName("ixrovoPageControl");
                        // PageChanged drives ixrovoPageControl_PageChanged, which loads the new
                        // page without recounting.
                        ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucSchoolCoursewareList.FindName("ixrovoProgressBar");

                        // Each combo box records its selection when opened and compares it on
                        // close, so a drop-down that closes on the same item triggers no reload.
                        ucSchoolCoursewareList.cBoxSource.DropDownOpened += CBoxSource_DropDownOpened;
                        ucSchoolCoursewareList.cBoxSource.DropDownClosed += CBoxSource_DropDownClosed;

                        ucSchoolCoursewareList.cBoxSeries.DropDownOpened += CBoxSeries_DropDownOpened;
                        ucSchoolCoursewareList.cBoxSeries.DropDownClosed += CBoxSeries_DropDownClosed;

                        ucSchoolCoursewareList.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                        ucSchoolCoursewareList.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;

                        ucSchoolCoursewareList.cBoxSubject.DropDownOpened += CBoxSubject_DropDownOpened;
                        ucSchoolCoursewareList.cBoxSubject.DropDownClosed += CBoxSubject_DropDownClosed;

                        // Init starts the background chain and returns at once.
                        Init();
                    }
                });
            }
        }

        /// <summary>
        /// 新增课件
        /// </summary>
        public ICommand AddCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A parameterless editor; the Closing handler later reads its IsCloseWindow,
                    // IsAdd and CoursewareId.
                    UCEditCourseware ucEdit = new UCEditCourseware();
                    // Closing from inside the editor goes through the window's Close, so the
                    // Closing handler below still runs.
                    ucEdit.Closed += (sender) =>
                    {
                        templateWindow.Close();
                    };
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "新增课程";
                    templateWindow.AddChild(ucEdit);
                    // Owner keeps the dialog above the list's window. Show returns at once, and
                    // the handlers added after it are attached before any close can happen.
                    templateWindow.Owner = Window.GetWindow(ucSchoolCoursewareList);//传父窗体
                    templateWindow.Show();
                    // When the editor has set IsCloseWindow, the window closes without a prompt.
                    // Otherwise the user must confirm losing unsaved edits, and choosing Cancel
                    // keeps the window open.
                    templateWindow.Closing += (sender, e) =>
                    {
                        if (ucEdit.IsCloseWindow)
                        {
                            e.Cancel = false;
                        }
                        else
                        {
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), "您的修改尚未保存，确定退出？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.OK)
                            {
                                e.Cancel = false;
                                if (ucEdit.IsAdd)
                                {
                                    // When IsAdd is set, confirming also posts a delete for the
                                    // editor's CoursewareId on a pool thread. The window closes
                                    // without waiting for it, and its result is not read.
                                    Task.Factory.StartNew(() =>
                                    {
                                        new DelCoursewareHandler().PostWithJWT(ucEdit.CoursewareId);
                                    });
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                    };
                    // Every close, saved or not, reloads the count and the current page;
                    // currentPageIndex is left as it was.
                    templateWindow.Closed += (sender, e) =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        Task.Factory.StartNew(LoadCoursewareTotalNum)
                        .ContinueWith(t => LoadCoursewareList())
                        .ContinueWith(t =>
                        {
                            ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
                    };
                });
            }
        }

        /// <summary>
        /// 修改课件
        /// </summary>
        public ICommand UpdateCoursewareCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter must be a CoursewareListModel. Its Id goes to the editor and,
                    // on a confirmed close with IsAdd set, to the delete post.
                    CoursewareListModel model = (CoursewareListModel)x;
                    UCEditCourseware ucEdit = new UCEditCourseware(model.Id);
                    ucEdit.Closed += (sender) =>
                    {
                        templateWindow.Close();
                    };
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "修改课程";
                    templateWindow.AddChild(ucEdit);
                    templateWindow.Owner = Window.GetWindow(ucSchoolCoursewareList);//传父窗体
                    templateWindow.Show();
                    // Same close rules as the add command, except that the delete on confirm uses
                    // the row's Id instead of a value read from the editor.
                    templateWindow.Closing += (sender, e) =>
                    {
                        if (ucEdit.IsCloseWindow)
                        {
                            e.Cancel = false;
                        }
                        else
                        {
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), "您的修改尚未保存，确定退出？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.OK)
                            {
                                e.Cancel = false;
                                if (ucEdit.IsAdd)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        new DelCoursewareHandler().PostWithJWT(model.Id);
                                    });
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                    };
                    // Reloads the count and the current page after the dialog closes, as the add
                    // command does.
                    templateWindow.Closed += (sender, e) =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        Task.Factory.StartNew(LoadCoursewareTotalNum)
                        .ContinueWith(t => LoadCoursewareList())
                        .ContinueWith(t =>
                        {
                            ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
                    };
                });
            }
        }

        /// <summary>
        /// 删除课件
        /// </summary>
        public ICommand DeleteCoursewareCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The prompt text comes from the application resource IsDeleteCourse. The cast
                    // and the request happen only after OK.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), Application.Current.Resources["IsDeleteCourse"].ToString() + "？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.OK)
                    {
                        CoursewareListModel model = (CoursewareListModel)x;
                        // The callback's work is posted to the view's dispatcher with BeginInvoke
                        // before it touches the collection or shows a message.
                        new DelCoursewareHandler().PostWithJWTAsync(model.Id, (result) =>
                        {
                            ucSchoolCoursewareList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Success needs a non-null result, ResponseStatus 1 and Data
                                // converting to true. Data false shows the failure text, and a
                                // null result or any other status shows nothing.
                                if (result != null)
                                {
                                    if (result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            // Only the local row is removed; the count and the
                                            // page are not reloaded here.
                                            coursewareList.Remove(model);
                                            IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), Application.Current.Resources["DeleteCourseSuccess"].ToString() + "！");
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), Application.Current.Resources["DeleteCourseFail"].ToString() + "！");
                                        }
                                    }
                                }
                            }));
                        });
                    }
                }
                );
            }
        }

        /// <summary>
        /// 移除课件
        /// </summary>
        public ICommand RemoveCoursewareCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Same flow as delete, but through RemoveCoursewareHandler and with fixed
                    // prompt and result texts.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), "确定要移除该课程吗？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.OK)
                    {
                        CoursewareListModel model = (CoursewareListModel)x;
                        new RemoveCoursewareHandler().PostWithJWTAsync(model.Id, (result) =>
                      {
                          ucSchoolCoursewareList.Dispatcher.BeginInvoke(new Action(() =>
                          {
                              // A null result or a status other than 1 ends silently; Data picks
                              // between the success and failure messages.
                              if (result != null)
                              {
                                  if (result.ResponseStatus == 1)
                                  {
                                      if (Convert.ToBoolean(result.Data))
                                      {
                                          coursewareList.Remove(model);
                                          IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), "移除课程成功！");
                                      }
                                      else
                                      {
                                          IxroVoMessageBox.Show(Window.GetWindow(ucSchoolCoursewareList), "移除课程失败！");
                                      }
                                  }
                              }
                          }));
                      });
                    }
                });
            }
        }

        /// <summary>
        /// 查看课件详情
        /// </summary>
        public ICommand ShowDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be a CoursewareListModel; only its Id reaches the detail
                    // view.
                    CoursewareListModel model = (CoursewareListModel)x;
                    UCCoursewareDetail p = new UCCoursewareDetail(model.Id);
                    // The detail view raises DelCourewared with a status. Only status 1 removes
                    // this row from the list and closes the window.
                    p.DelCourewared += (sender, status) =>
                    {
                        if (status == 1)
                        {
                            CoursewareList.Remove(model);
                            templateWindow.Close();
                        }
                    };
                    // No Closing or Closed handler is attached here, so closing the detail window
                    // does not reload the list.
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "课程详情";
                    templateWindow.Owner = Window.GetWindow(ucSchoolCoursewareList);//传父窗体
                    templateWindow.AddChild(p);
                    templateWindow.Show();
                }
                );
            }
        }

        /// <summary>
        /// 查看课件系列
        /// </summary>
        public ICommand ShowSeriesCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The series manager opens through the view's OnOpenSubWindow with a title,
                    // not in a TemplateWindow.
                    var p = new UCSeriesList();
                    ucSchoolCoursewareList.OnOpenSubWindow(p, "课程系列管理");
                });
            }
        }

        #endregion

        #region Method

        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // Page changes that arrive before Init finishes are ignored.
            if (isLoaded)
            {
                // Only the page is reloaded; TotalCount keeps its value because the filters are
                // unchanged.
                currentPageIndex = args.NewPage;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadCoursewareList)
                    .ContinueWith(t =>
                    {
                        ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        /// <summary>
        /// Source selection captured when the drop-down opens and compared with the current one
        /// when it closes.
        /// </summary>
        private DicModel source;
        private void CBoxSource_DropDownOpened(object sender, EventArgs e)
        {
            source = selectedSource;
        }

        private void CBoxSource_DropDownClosed(object sender, EventArgs e)
        {
            // Equals here is the static object.Equals, so two nulls count as unchanged; otherwise
            // DicModel's Equals decides.
            if (!Equals(selectedSource, this.source))
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                currentPageIndex = 1;
                // A new source changes which series exist, so the series list is reloaded first.
                // LoadSeriesList picks its first item before the count and page queries read
                // SelectedSeries.
                Task.Factory.StartNew(LoadSeriesList)
                    .ContinueWith(t => LoadCoursewareTotalNum())
                    .ContinueWith(t => LoadCoursewareList())
                    .ContinueWith(t =>
                    {
                        ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        /// <summary>
        /// Snapshot of the series selection, taken in CBoxSeries_DropDownOpened.
        /// </summary>
        DicModel series;
        private void CBoxSeries_DropDownClosed(object sender, EventArgs e)
        {
            // A different series resets to page 1 and reruns the count and page queries; the
            // series list itself stays as it is.
            if (!Equals(selectedSeries, this.series))
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadCoursewareTotalNum)
                    .ContinueWith(t => LoadCoursewareList())
                    .ContinueWith(t =>
                    {
                        ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        private void CBoxSeries_DropDownOpened(object sender, EventArgs e)
        {
            this.series = selectedSeries;
        }

        /// <summary>
        /// Snapshot of the subject selection, taken in CBoxSubject_DropDownOpened.
        /// </summary>
        DicModel subject;
        private void CBoxSubject_DropDownClosed(object sender, EventArgs e)
        {
            // A different subject resets to page 1 and reruns the count and page queries.
            if (!Equals(selectedSubject, this.subject))
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadCoursewareTotalNum)
                    .ContinueWith(t => LoadCoursewareList())
                    .ContinueWith(t =>
                    {
                        ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        private void CBoxSubject_DropDownOpened(object sender, EventArgs e)
        {
            this.subject = selectedSubject;
        }

        /// <summary>
        /// Snapshot of the grade selection, taken in CBoxGrade_DropDownOpened.
        /// </summary>
        DicModel grade;
        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // A different grade resets to page 1 and reruns the count and page queries.
            if (!Equals(selectedGrade, this.grade))
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(LoadCoursewareTotalNum)
                    .ContinueWith(t => LoadCoursewareList())
                    .ContinueWith(t =>
                    {
                        ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        }));
                    });
            }
        }

        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            this.grade = selectedGrade;
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        private void Init()
        {
            //在线程池中加载所需信息
            Task.Factory.StartNew(LoadSourceList, ConfigBase.CancellationToken.Token)
            .ContinueWith(t => LoadSeriesList(), ConfigBase.CancellationToken.Token)
            .ContinueWith(t => LoadGradeList(), ConfigBase.CancellationToken.Token)
            .ContinueWith(t => LoadSubjectList(), ConfigBase.CancellationToken.Token)
            .ContinueWith(t => LoadCoursewareTotalNum(), ConfigBase.CancellationToken.Token)
            .ContinueWith(t => LoadCoursewareList(), ConfigBase.CancellationToken.Token)
            .ContinueWith(t =>
            {
                // Each step of the chain waits for the previous one. This lets LoadSeriesList see
                // the source chosen by LoadSourceList, and lets both courseware queries see all
                // four first-item defaults. This last step takes no cancellation token, so it runs
                // even after a cancel or an exception.
                ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                {
                    // Set on the UI thread; from here on, page changes are handled and the Loaded
                    // command no longer repeats its setup.
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private void LoadSourceList()
        {
            // Fetches the sources for ConfigBase.SchoolId. A null response or a status other than
            // 1 leaves SourceList and SelectedSource as they were.
            HttpResponseModel responseModel = new GetSourceListHandler(ConfigBase.SchoolId).GetWithJWT();
            if (responseModel != null)
            {
                if (responseModel.ResponseStatus == 1)
                {
                    // Data is turned into a string and parsed as JSON into DicModel entries.
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                    ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                    {
                        SourceList.Clear();
                        foreach (DicModel item in list)
                        {
                            SourceList.Add(item);
                        }
                        // An empty result leaves the list empty but keeps the previous
                        // SelectedSource.
                        if (list != null && list.Count > 0)
                        {
                            SelectedSource = list[0];
                        }
                    }));
                }
            }
        }

        private void LoadSeriesList()
        { 
            // Sends SelectedSource's Id, or an empty string when none is selected, so the series
            // returned match the current source.
            HttpResponseModel responseModel = new GetSchoolSeriesHandler(ConfigBase.SchoolId, SelectedSource == null ? string.Empty : SelectedSource.Id).GetWithJWT();
            if (responseModel != null)
            {
                if (responseModel.ResponseStatus == 1)
                {
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                    ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                    {
                        SeriesList.Clear();
                        foreach (DicModel item in list)
                        {
                            SeriesList.Add(item);
                        }
                        // If the new source has no series, SeriesList ends up empty while
                        // SelectedSeries keeps its old value, and the following queries still send
                        // that value.
                        if (list != null && list.Count>0)
                        {
                            SelectedSeries = list[0];
                        }
                    }));
                }
            }
        }

        private void LoadGradeList()
        {
            // Takes no filter from this view model. On success, the grades replace GradeList and
            // the first one becomes SelectedGrade.
            HttpResponseModel responseModel = new GetCoursewareGradeHandler(true).GetWithJWT();
            if (responseModel != null)
            {
                if (responseModel.ResponseStatus == 1)
                {
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                    ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                    {
                        GradeList.Clear();
                        foreach (DicModel item in list)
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
        }

        private void LoadSubjectList()
        {
            // Same pattern as the grades, for subjects: on success SubjectList is refilled and its
            // first item becomes SelectedSubject.
            HttpResponseModel responseModel = new GetCoursewareSubjectHandler(true).GetWithJWT();
            if (responseModel != null)
            {
                if (responseModel.ResponseStatus == 1)
                {
                    List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                    ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                    {
                        SubjectList.Clear();
                        foreach (DicModel item in list)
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
        }

        private void LoadCoursewareTotalNum()
        {
            // Asks for the number of courseware matching the school, source, series, grade,
            // subject and SearchKey; each null selection is sent as an empty string.
            HttpResponseModel responseModel = new GetSchoolCoursewareNumHandler(ConfigBase.SchoolId, SelectedSource == null ? string.Empty : SelectedSource.Id, SelectedSeries == null ? string.Empty : SelectedSeries.Id, selectedGrade == null ? string.Empty : selectedGrade.Id, selectedSubject == null ? string.Empty : selectedSubject.Id, SearchKey).GetWithJWT();
            if (responseModel != null)
            {
                if (responseModel.ResponseStatus == 1)
                {
                    // Data is converted with Convert.ToInt32. On failure, TotalCount keeps its
                    // last value.
                    int count = Convert.ToInt32(responseModel.Data);
                    ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                    {
                        TotalCount = count;
                    }));
                }
            }
        }

        private void LoadCoursewareList()
        {
            // The range is one-based and inclusive: page 3 with pageSize 20 gives begin 41 and end
            // 60, and page 1 gives 1 to 20.
            int begin = (currentPageIndex - 1) * pageSize + 1;
            int end = currentPageIndex * pageSize;
            // Uses the same filters as the count query, plus the row range.
            HttpResponseModel responseModel = new GetSchoolCoursewareHandler(ConfigBase.SchoolId, SelectedSource == null ? string.Empty : SelectedSource.Id, SelectedSeries == null ? string.Empty : SelectedSeries.Id, selectedGrade == null ? string.Empty : selectedGrade.Id, selectedSubject == null ? string.Empty : selectedSubject.Id, SearchKey, begin, end).GetWithJWT();
            if (responseModel != null)
            {
                if (responseModel.ResponseStatus == 1)
                {
                    List<CoursewareListModel> list = JsonHelper.ToObject<List<CoursewareListModel>>(responseModel.Data.ToString());
                    ucSchoolCoursewareList.Dispatcher.Invoke(new Action(() =>
                    {
                        // The rows are replaced only after a successful response; otherwise the
                        // previous page stays on screen.
                        CoursewareList.Clear();
                        foreach (CoursewareListModel item in list)
                        {
                            CoursewareList.Add(item);
                        }
                    }));
                }
            }
        }

        #endregion
    }
}
