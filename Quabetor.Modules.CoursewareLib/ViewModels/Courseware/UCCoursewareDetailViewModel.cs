/*
 * A view model behind a courseware detail control. The Loaded command stores the control and its
 * progress bar, then starts `Init`, which runs `LoadCourseDetail` on a background task and copies
 * the server's course info into bindable properties on the UI thread. The other commands act on
 * the loaded course: play videos, launch the authoring tool, copy, schedule, delete or remove,
 * jump to the original, edit in a popup, and download, save or reveal resource files. Every
 * command dereferences the stored control, so the Loaded command must run before any of them.
 * Network calls run off the UI thread, and their results are marshalled back through the control's
 * Dispatcher.
 */
using CefSharp;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.Modules.CoursewareLib.Views.Courseware;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using IxroVo.CoreLibrary.CoreBase;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using System.Windows.Threading;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using IxroVo.ShareLibrary.Views;

namespace Quabetor.Modules.CoursewareLib.ViewModels.Courseware
{
    /// <summary>
    /// 课程详细控件
    /// </summary>
    public class UCCoursewareDetailViewModel : ViewModelBase
    {
        #region 字段

        /// <summary>
        /// The detail control, stored by `UCCoursewareDetailLoadedCommand`. It stays null until
        /// that command runs. Its `CoursewareId` is the id `LoadCourseDetail` fetches, which can
        /// differ from this class's own `CoursewareId`.
        /// </summary>
        private UCCoursewareDetail ucCoursewareDetail;
        private string coverImg;
        private string coursewareName;
        /// <summary>
        /// Text fields start as empty strings rather than null, so bindings show blank text before
        /// the first load completes.
        /// </summary>
        private string authorName = string.Empty;
        private DateTime addDate;
        private string gradeName = string.Empty;
        private string subjectName = string.Empty;
        private bool isSeries;
        private string seriesName;
        private int goodNum;
        private int commentNum;
        private int useNum;
        private int collectionNum;
        private string intro = string.Empty;
        private string teachPlan = string.Empty;
        private bool isManage;
        private bool isPublish;
        private bool hasCourseware;
        private bool isOriginal;
        private bool isCopy;
        private E_LimitType limitType;
        private ObservableCollection<PubFileModel> videoList;
        private bool isEditTeachCase;
        /// <summary>
        /// Starts true; nothing in this class changes it.
        /// </summary>
        private bool isReadOnly = true;
        private ObservableCollection<FileModel> resList;
        /// <summary>
        /// Found by name inside the control on load. It is shown during copy and during the reload
        /// after editing, and collapsed when loading finishes.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Holds the edit popup so the edit control's Closed handler can close it. Each run of
        /// `EditCoursewareCommand` replaces it.
        /// </summary>
        private TemplateWindow templateWindow;

        #endregion

        #region 属性

        /// <summary>
        /// 课程封面图片
        /// </summary>
        public string CoverImg
        {
            get
            {
                return coverImg;
            }
            set
            {
                coverImg = value;
                RaisePropertyChanged("CoverImg");
            }
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        public string CoursewareName
        {
            get
            {
                return coursewareName;
            }
            set
            {
                coursewareName = value;
                RaisePropertyChanged("CoursewareName");
            }
        }

        /// <summary>
        /// 作者ID
        /// </summary>
        public string AuthorId
        {
            // Plain auto-property: setting it raises no change notification, so a binding to it
            // does not refresh when `LoadCourseDetail` assigns it.
            get;
            set;
        }

        /// <summary>
        /// 作者名称
        /// </summary>
        public string AuthorName
        {
            get
            {
                return authorName;
            }
            set
            {
                authorName = value;
                RaisePropertyChanged("AuthorName");
            }
        }

        /// <summary>
        /// 作者类型 0：校内作者，1：校外作者
        /// </summary>
        public int AuthorType
        {
            get;
            set;
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime AddDate
        {
            get
            {
                return addDate;
            }
            set
            {
                addDate = value;
                RaisePropertyChanged("AddDate");
            }
        }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId
        {
            get;
            set;
        }

        /// <summary>
        /// 科目ID
        /// </summary>
        public string SubjectId
        {
            get;
            set;
        }

        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName
        {
            get
            {
                return gradeName;
            }
            set
            {
                gradeName = value;
                RaisePropertyChanged("GradeName");
            }
        }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string SubjectName
        {
            get
            {
                return subjectName;
            }
            set
            {
                subjectName = value;
                RaisePropertyChanged("SubjectName");
            }
        }

        /// <summary>
        /// 是否主题系列
        /// </summary>
        public bool IsSeries
        {
            get
            {
                return isSeries;
            }
            set
            {
                isSeries = value;
                RaisePropertyChanged("IsSeries");
            }
        }

        /// <summary>
        /// 系列ID
        /// </summary>
        public string SeriesId
        {
            get;
            set;
        }

        /// <summary>
        /// 系列名称
        /// </summary>
        public string SeriesName
        {
            get
            {
                return seriesName;
            }
            set
            {
                seriesName = value;
                RaisePropertyChanged("SeriesName");
            }
        }

        /// <summary>
        /// 点赞数
        /// </summary>
        public int GoodNum
        {
            get
            {
                return goodNum;
            }
            set
            {
                goodNum = value;
                RaisePropertyChanged("GoodNum");
            }
        }

        /// <summary>
        /// 评论数
        /// </summary>
        public int CommentNum
        {
            get
            {
                return commentNum;
            }
            set
            {
                commentNum = value;
                RaisePropertyChanged("CommentNum");
            }
        }

        /// <summary>
        /// 使用数
        /// </summary>
        public int UseNum
        {
            get
            {
                return useNum;
            }
            set
            {
                useNum = value;
                RaisePropertyChanged("UseNum");
            }
        }

        /// <summary>
        /// 收藏数
        /// </summary>
        public int CollectionNum
        {
            get
            {
                return collectionNum;
            }
            set
            {
                collectionNum = value;
                RaisePropertyChanged("CollectionNum");
            }
        }

        /// <summary>
        /// 课程简介
        /// </summary>
        public string Intro
        {
            get
            {
                return intro;
            }
            set
            {
                intro = value;
                RaisePropertyChanged("Intro");
            }
        }

        /// <summary>
        /// 课程教案
        /// </summary>
        public string TeachPlan
        {
            get
            {
                return teachPlan;
            }
            set
            {
                teachPlan = value;
                RaisePropertyChanged("TeachPlan");
            }
        }

        /// <summary>
        /// 是否管理
        /// </summary>
        public bool IsManage
        {
            get
            {
                return isManage;
            }
            set
            {
                isManage = value;
                RaisePropertyChanged("IsManage");
            }
        }

        /// <summary>
        /// 课程是否发布
        /// </summary>
        public bool IsPublish
        {
            get
            {
                return isPublish;
            }
            set
            {
                isPublish = value;
                RaisePropertyChanged("IsPublish");
            }
        }

        /// <summary>
        /// 是否有课件
        /// </summary>
        public bool HasCourseware
        {
            get
            {
                return hasCourseware;
            }
            set
            {
                hasCourseware = value;
                RaisePropertyChanged("HasCourseware");
            }
        }

        /// <summary>
        /// 是否原创
        /// </summary>
        public bool IsOriginal
        {
            get
            {
                return isOriginal;
            }
            set
            {
                isOriginal = value;
                RaisePropertyChanged("IsOriginal");
            }
        }

        /// <summary>
        /// 原创ID
        /// </summary>
        public string OriginalId
        {
            get;
            set;
        }

        /// <summary>
        /// 是否引用
        /// </summary>
        public bool IsCopy
        {
            get
            {
                return isCopy;
            }
            set
            {
                isCopy = value;
                RaisePropertyChanged("IsCopy");
            }
        }

        /// <summary>
        /// 限制类型
        /// </summary>
        public E_LimitType LimitType
        {
            get { return limitType; }
            set
            {
                limitType = value;
                RaisePropertyChanged("LimitType");
            }
        }

        /// <summary>
        /// 视频列表
        /// </summary>
        public ObservableCollection<PubFileModel> VideoList
        {
            get
            {
                // Created on first read and never replaced, so a binding to this collection stays
                // attached while `LoadCourseDetail` clears and refills it.
                if (videoList == null)
                {
                    videoList = new ObservableCollection<PubFileModel>();
                }
                return videoList;
            }
        }

        /// <summary>
        /// 是否编辑教案
        /// </summary>
        public bool IsEditTeachCase
        {
            get
            {
                return isEditTeachCase;
            }
            set
            {
                isEditTeachCase = value;
                RaisePropertyChanged("IsEditTeachCase");
            }
        }

        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        public string CoursewareId { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public ObservableCollection<FileModel> ResList
        {
            get
            {
                // Created lazily and never replaced. `LoadCourseDetail` fills it with `FileModel`
                // items whose `DownloadStatus` is already set to 2 or 0, and the resource commands
                // branch on that status.
                if (resList == null)
                {
                    resList = new ObservableCollection<FileModel>();
                }
                return resList;
            }
        }

        /// <summary>
        /// Copied from the server model. When it is 1, `Init` relabels the delete button and
        /// `DeleteCoursewareCommand` takes the remove branch instead of the delete branch.
        /// </summary>
        public int SourceType { get; set; }

        #endregion

        #region 命令

        /// <summary>
        /// 控件初始化命令
        /// </summary>
        public ICommand UCCoursewareDetailLoadedCommand
        {
            get
            {
                // Each read of this getter builds a new `RelayCommand`; the same applies to every
                // command property below.
                return new RelayCommand<object>(x =>
                {
                    // The command parameter must be the detail control itself; any other object
                    // makes the cast throw `InvalidCastException`.
                    ucCoursewareDetail = (UCCoursewareDetail)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucCoursewareDetail.FindName("ixrovoProgressBar");
                    // Must come after the two assignments above, because `Init` and
                    // `LoadCourseDetail` use both fields.
                    Init();
                });
            }
        }

        /// <summary>
        /// 视频播放命令
        /// </summary>
        public ICommand PlayVideoCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    PubFileModel model = (PubFileModel)x;
                    IxroVo.ShareLibrary.Views.VideoPlayerWindow videoPlayerWindow = new IxroVo.ShareLibrary.Views.VideoPlayerWindow();
                    // Playback is deferred to the window's Loaded event, so it begins once the
                    // window is shown. `ShowDialog` below blocks until the player closes.
                    videoPlayerWindow.Loaded += (sender, e) => { videoPlayerWindow.PlayVideo(model.FilePath); };
                    videoPlayerWindow.Owner = Window.GetWindow(ucCoursewareDetail);
                    videoPlayerWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 启动课件命令
        /// </summary>
        public ICommand StartCourseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same call as `NewCoursewareCommand` except for the first argument. It uses
                    // the control's id, not the id returned by the last load.
                    ConfigBase.StartAuthorware(1, ucCoursewareDetail.CoursewareId, Window.GetWindow(ucCoursewareDetail));
                });
            }
        }

        /// <summary>
        /// 复制课程命令
        /// </summary>
        public ICommand CopyCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The progress bar is shown and the copy button disabled before the request
                    // starts, so the user cannot start a second copy while one is pending.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    ucCoursewareDetail.btnCopy.IsEnabled = false;
                    // The HTTP post is synchronous, so it runs on a thread-pool task to keep the
                    // UI responsive.
                    Task.Factory.StartNew(() =>
                    {
                        //子线程
                        CopyModel model = new CopyModel()
                        {
                            CourseId = ucCoursewareDetail.CoursewareId,
                            AdderId = ConfigBase.UserId,
                            SchoolId = ConfigBase.SchoolId
                        };
                        CopyCoursewareHandler handler = new CopyCoursewareHandler();
                        HttpResponseModel result = handler.PostWithJWT(model);
                        bool isSuccess = false;
                        // Success requires a non-null response, status 1, and `Data` converting to
                        // true; every other case leaves `isSuccess` false.
                        if (result != null && result.ResponseStatus == 1)
                        {
                            isSuccess = Convert.ToBoolean(result.Data);
                        }
                        // Controls belong to the UI thread, so the progress bar, the button and
                        // `IsCopy` are updated through `BeginInvoke`.
                        ucCoursewareDetail.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                            ucCoursewareDetail.btnCopy.IsEnabled = true;
                            if (isSuccess)
                            {
                                // Set only on success. On failure the button is re-enabled without
                                // any message.
                                IsCopy = true;
                            }
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 安排课程命令
        /// </summary>
        public ICommand ArrangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // 选班级、日期和上下午后排进课程表
                    List<DicModel> classList = new List<DicModel>();
                    // The class list is fetched synchronously on the UI thread. If the request
                    // fails, an empty list is passed to the window.
                    HttpResponseModel classResult = new GetClassListForSelectHandler(ConfigBase.SchoolId).GetWithJWT();
                    if (classResult != null && classResult.ResponseStatus == 1)
                    {
                        classList = JsonHelper.ToObject<List<DicModel>>(classResult.Data.ToString());
                    }
                    ArrangeCourseWindow window = new ArrangeCourseWindow(classList);
                    window.Owner = Window.GetWindow(ucCoursewareDetail);
                    // `ShowDialog` returns `bool?`; cancelling yields false and nothing is posted.
                    if (window.ShowDialog().Value)
                    {
                        // Each arrangement gets a fresh GUID as its table id. It uses this class's
                        // `CoursewareId` and `CoursewareName`, which come from the last successful
                        // load.
                        AddCourseTableModel model = new AddCourseTableModel()
                        {
                            CourseTableId = Guid.NewGuid().ToString(),
                            CoursewareId = this.CoursewareId,
                            CourseName = this.CoursewareName,
                            TeacherId = ConfigBase.UserId,
                            ClassId = window.ClassId,
                            CourseDate = window.CourseDate,
                            Nood = window.Nood
                        };
                        HttpResponseModel result = new AddCourseTableHandler().PostWithJWT(model);
                        // Only status 1 with `Data` converting to true counts as success; a null
                        // result shows the failure message.
                        if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), "安排课程成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), "安排课程失败！");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 删除课程命令
        /// </summary>
        public ICommand DeleteCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // `SourceType` 1 removes the course through `RemoveCoursewareHandler`'s async
                    // post; any other value deletes it through `DelCoursewareHandler` on a task.
                    if (SourceType == 1)
                    {
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), "确定要移除该课程吗？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                        {
                            RemoveCoursewareHandler delHandler = new RemoveCoursewareHandler();
                            // The callback's UI work is wrapped in `BeginInvoke` so it runs on the
                            // control's thread, whichever thread the callback arrives on.
                            delHandler.PostWithJWTAsync(ucCoursewareDetail.CoursewareId, result =>
                            {
                                ucCoursewareDetail.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // A null response or a status other than 1 shows nothing; only
                                    // a successful response with a false result shows the failure
                                    // message.
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        bool success = Convert.ToBoolean(result.Data);
                                        if (success)
                                        {
                                            // Tells the control the course is gone, using the same
                                            // argument as the delete branch.
                                            ucCoursewareDetail.OnDelCourewared(1);
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), "移除课程失败！");
                                        }
                                    }
                                }));
                            });
                        }
                    }
                    else
                    {
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), "确定要删除该课程吗？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                        {
                            // The synchronous delete post runs on a task. The outcome is reduced
                            // to a single flag before returning to the UI thread.
                            Task.Factory.StartNew(() =>
                            {
                                DelCoursewareHandler delHandler = new DelCoursewareHandler();
                                HttpResponseModel result = delHandler.PostWithJWT(ucCoursewareDetail.CoursewareId);
                                bool success = false;
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    success = Convert.ToBoolean(result.Data);
                                }
                                ucCoursewareDetail.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (success)
                                    {
                                        ucCoursewareDetail.OnDelCourewared(1);
                                    }
                                    else
                                    {
                                        // The failure text comes from the application resource
                                        // keyed "DeleteCourseFail", unlike the literal strings
                                        // used elsewhere.
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), Application.Current.Resources["DeleteCourseFail"].ToString());
                                    }
                                }));
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 查看原创课程命令
        /// </summary>
        public ICommand SeeOrginalCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A null or empty `OriginalId` does nothing.
                    if (!string.IsNullOrEmpty(this.OriginalId))
                    {
                        // Points the control at the original course and reloads. After
                        // `LoadCourseDetail` runs, this view model shows the original, and
                        // `CoursewareId` takes its id.
                        ucCoursewareDetail.CoursewareId = this.OriginalId;
                        Init();
                    }
                });
            }
        }

        /// <summary>
        /// 编辑课程命令
        /// </summary>
        public ICommand EditCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The edit control is built from this class's `CoursewareId`, that is, the id
                    // of the last loaded course.
                    UCEditCourseware ucEdit = new UCEditCourseware(this.CoursewareId);
                    // When the edit control closes itself, the host window is closed through the
                    // stored field. That close still passes through the Closing handler below.
                    ucEdit.Closed += (sender) =>
                    {
                        templateWindow.Close();
                    };
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "修改课程";
                    templateWindow.AddChild(ucEdit);
                    templateWindow.Owner = Window.GetWindow(ucCoursewareDetail);
                    // `Show` is non-modal and returns immediately. The Closing and Closed handlers
                    // attached next are in place before the user can interact, because this code
                    // is still running on the UI thread.
                    templateWindow.Show();
                    //修改关闭前问询
                    templateWindow.Closing += (sender, e) =>
                    {
                        // If the edit control reports it may close, the window closes without
                        // asking.
                        if (ucEdit.IsCloseWindow)
                        {
                            e.Cancel = false;
                        }
                        else
                        {
                            // Otherwise the user confirms discarding unsaved changes; OK lets the
                            // close proceed.
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucCoursewareDetail), "您的修改尚未保存，确定退出？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                            {
                                e.Cancel = false;
                                // When the editor was adding a new course, confirming the discard
                                // deletes that course in the background. The result of the delete
                                // is ignored.
                                if (ucEdit.IsAdd)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        DelCoursewareHandler delHandler = new DelCoursewareHandler();
                                        delHandler.PostWithJWT(this.CoursewareId);
                                    });
                                }
                            }
                            else
                            {
                                // Cancelling keeps the edit window open.
                                e.Cancel = true;
                            }
                        }
                    };
                    // After any close, the details are reloaded with the progress bar visible. The
                    // continuation collapses the bar whether or not the load succeeded.
                    templateWindow.Closed += (sender, e) =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        Task.Factory.StartNew(LoadCourseDetail)
                        .ContinueWith(t =>
                        {
                            ucCoursewareDetail.Dispatcher.Invoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
                    };
                });
            }
        }

        /// <summary>
        /// 资源下载命令
        /// </summary>
        public ICommand DownloadResCommand {
            get {
                return new RelayCommand<object>(x =>
                {
                    FileModel model = (FileModel)x;
                    // The download directory is created if missing before a path inside it is
                    // built.
                    string saveDir = ConfigBase.DownloadDataDirectory;
                    if (!Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }
                    string savePath = GetResSavePath(saveDir, model);
                    // `DownloadStatus` 2 means the file was found in the download folder during
                    // loading, and 0 means it was not. Any other value makes this command do
                    // nothing.
                    if (model.DownloadStatus == 2)
                    {
                        // ZIP and RAR archives (case-insensitive) open the folder in Explorer; any
                        // other file is opened by the shell with its associated program.
                        if (Path.GetExtension(model.FilePath).ToUpper() == ".ZIP" || Path.GetExtension(model.FilePath).ToUpper() == ".RAR")
                        {
                            Process.Start("Explorer.exe", string.Format("{0}", saveDir));
                        }
                        else
                        {
                            Process.Start(savePath);
                        }
                        
                        
                    }
                    else if (model.DownloadStatus == 0)
                    {
                        // The file is downloaded to the cached path first, and the callback then
                        // opens it the same way as above.
                        model.StartDownload(savePath, () => {
                            if (Path.GetExtension(model.FilePath).ToUpper() == ".ZIP" || Path.GetExtension(model.FilePath).ToUpper() == ".RAR")
                            {
                                Process.Start("Explorer.exe", string.Format("{0}", saveDir));
                            }
                            else
                            {
                                Process.Start(savePath);
                            }
                        });
                       
                    }
                });
            }
        }

        /// <summary>
        /// 资源另存为命令
        /// </summary>
        public ICommand SaveAsCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    FileModel model = (FileModel)x;
                    string saveDir = ConfigBase.DownloadDataDirectory;
                    if (!Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }
                    string savePath = GetResSavePath(saveDir, model);
                    // A WinForms save dialog. For a `FilePath` ending in ".pdf`, the filter
                    // becomes "*.pdf|*.pdf", and the default name is the resource's `FileName`.
                    System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
                    saveDlg.DefaultExt = Path.GetExtension(model.FilePath);
                    saveDlg.FileName = model.FileName;
                    saveDlg.Filter = string.Format("*{0}|*{0}", Path.GetExtension(model.FilePath));
                    if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (model.DownloadStatus == 2)
                        {
                            // The copy is skipped when the chosen target is the cached file
                            // itself. Otherwise an existing file at the target is overwritten.
                            if (savePath != saveDlg.FileName)
                            {
                                File.Copy(savePath, saveDlg.FileName, true);
                            }
                        }
                        else if (model.DownloadStatus == 0)
                        {
                            // Not yet cached: the file is downloaded to the download folder first,
                            // then copied to the chosen location when done.
                            model.StartDownload(savePath, () =>
                            {
                                if (savePath != saveDlg.FileName)
                                {
                                    File.Copy(savePath, saveDlg.FileName, true);
                                }
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 资源在文件夹中显示命令
        /// </summary>
        public ICommand ShowInDirCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    FileModel model = (FileModel)x;
                    string saveDir = ConfigBase.DownloadDataDirectory;
                    // Already cached: the download folder is opened directly, and the directory is
                    // not created here.
                    if (model.DownloadStatus == 2)
                    {
                        Process.Start("Explorer.exe", string.Format("{0}", saveDir));
                    }
                    else if (model.DownloadStatus == 0)
                    {
                        // The directory is created only on the download branch, before the file is
                        // fetched into it.
                        if (!Directory.Exists(saveDir))
                        {
                            Directory.CreateDirectory(saveDir);
                        }
                        string savePath = GetResSavePath(saveDir, model);
                        // Explorer opens only after the download finishes.
                        model.StartDownload(savePath, () => {
                            Process.Start("Explorer.exe", string.Format("{0}", saveDir));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 新建课件命令
        /// </summary>
        public ICommand NewCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ConfigBase.StartAuthorware(0, ucCoursewareDetail.CoursewareId, Window.GetWindow(ucCoursewareDetail));
                });
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 获取资源在下载目录中的保存路径（仅取文件名部分）
        /// </summary>
        private static string GetResSavePath(string saveDir, FileModel model)
        {
            // Appends the extension of `FilePath` to `FileName`, then keeps only the final path
            // segment. For example, `FileName` "lesson" with `FilePath` ".../b.pptx" gives
            // "lesson.pptx", and "x/y" gives "y.pptx".
            string fileName = Path.GetFileName(model.FileName + Path.GetExtension(model.FilePath));
            // Plain concatenation with no separator, so `saveDir` must already end with a
            // directory separator. For example, "C:\\Downloads\\" plus "lesson.pptx".
            return saveDir + fileName;
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void Init()
        {
            // Resets the shared cancellation source, then builds a factory bound to its token. If
            // that token is cancelled before the task starts, `LoadCourseDetail` is skipped, but
            // the continuation below still runs.
            ConfigBase.ResetCancellationTokenSource();
            TaskFactory taskFactory = new TaskFactory(ConfigBase.CancellationToken.Token);
            taskFactory.StartNew(LoadCourseDetail).ContinueWith(t => 
            {
                // `Invoke` blocks the pool thread until these UI adjustments finish. They run
                // after `LoadCourseDetail` has applied its values.
                ucCoursewareDetail.Dispatcher.Invoke(new Action(() => 
                {
                    // A blank or whitespace intro is replaced with a placeholder text.
                    if (string.IsNullOrWhiteSpace(this.Intro))
                    {
                        this.Intro = "暂无简介";
                    }
                    // The create button is shown only for a manager of a course without
                    // courseware; it is never hidden again here.
                    if (IsManage && !HasCourseware)
                    {
                        ucCoursewareDetail.btnCreateCourse.Visibility = Visibility.Visible;
                    }
                    // Relabels the delete button to match the remove branch of
                    // `DeleteCoursewareCommand`.
                    if (SourceType == 1)
                    {
                        ucCoursewareDetail.btnDel.Content = "移除";
                    }
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载课程详情
        /// </summary>
        private void LoadCourseDetail()
        {
            // The id comes from the control rather than from `this.CoursewareId`, which lets
            // `SeeOrginalCommand` redirect the load by changing the control's id.
            GetCourseInfoHandler handler = new GetCourseInfoHandler(ucCoursewareDetail.CoursewareId, ConfigBase.SchoolId, ConfigBase.UserId);
            // A synchronous HTTP get. Callers run this method on a background task.
            HttpResponseModel result = handler.GetWithJWT();
            CourseInfoModel model = null;
            if (result != null && result.ResponseStatus == 1)
            {
                // `Data` is deserialized from JSON only for a status-1 response; otherwise `model`
                // stays null.
                model = JsonHelper.ToObject<CourseInfoModel>(result.Data.ToString());
            }
            // Applies the values on the UI thread at Background priority. `Invoke` blocks the
            // calling task until they are applied, so continuations see the updated properties.
            ucCoursewareDetail.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                // A failed load leaves every property and both lists as they were.
                if (model != null)
                {
                    CoursewareId = model.Id;
                    CoverImg = model.CoverImg;
                    CoursewareName = model.CoursewareName;
                    // `Author` is dereferenced without a check, so the payload must include it.
                    AuthorId = model.Author.AuthorId;
                    AuthorName = model.Author.AuthorName;
                    AuthorType = model.Author.AuthorType;
                    AddDate = model.AddDate;
                    GradeId = model.GradeId;
                    GradeName = model.GradeName;
                    SubjectId = model.SubjectId;
                    SubjectName = model.SubjectName;
                    // The server sends integer flags; only the value 1 maps to true, so 0 or any
                    // other value gives false.
                    IsSeries = model.IsSeries == 1;
                    SeriesName = model.SeriesName;
                    SeriesId = model.SeriesId;
                    GoodNum = model.GoodNum;
                    HasCourseware = model.HasCourseware == 1;
                    CollectionNum = model.CollectionNum;
                    UseNum = model.UseNum;
                    CommentNum = model.CommentNum;
                    Intro = model.Intro;
                    TeachPlan = model.TeachPlan;
                    IsManage = model.IsManage == 1;
                    IsOriginal = model.IsOriginal == 1;
                    IsPublish = model.IsPublish == 1;
                    OriginalId = model.OriginalId;
                    IsCopy = model.IsCopy == 1;
                    LimitType = model.LimitType;
                    SourceType = model.SourceType;
                    // The teaching plan is HTML rendered into the embedded CefSharp browser with a
                    // fixed base URL. An empty plan leaves the browser's previous content in
                    // place.
                    if (!string.IsNullOrEmpty(model.TeachPlan))
                    {
                        ucCoursewareDetail.cefBrowser.WebBrowser.LoadHtml(model.TeachPlan, "http://www.courseware.example");
                    }
                    // The list is cleared even when the new model has no resources, so old entries
                    // never linger after a successful load.
                    this.ResList.Clear();
                    if (model.ResFileList != null && model.ResFileList.Count > 0)
                    {
                        foreach (var res in model.ResFileList)
                        {
                            // The download folder is created if needed, so the existence check
                            // below runs against a real directory.
                            string saveDir = ConfigBase.DownloadDataDirectory;
                            if (!Directory.Exists(saveDir))
                            {
                                Directory.CreateDirectory(saveDir);
                            }
                            // Marks each resource 2 when its file is already in the download
                            // folder and 0 otherwise; the resource commands depend on these two
                            // values.
                            if (File.Exists(GetResSavePath(saveDir, res)))
                            {
                                res.DownloadStatus = 2;
                            }
                            else
                            {
                                res.DownloadStatus = 0;
                            }                            
                            this.ResList.Add(res);
                        }
                    }
                    // The videos are refreshed the same way: cleared, then refilled from the model
                    // when any are present.
                    this.VideoList.Clear();
                    if (model.VideoList != null && model.VideoList.Count > 0)
                    {
                        foreach (var video in model.VideoList)
                        {
                            this.VideoList.Add(video);
                        }
                    }
                }
            }));
        }

        #endregion
    }
}
