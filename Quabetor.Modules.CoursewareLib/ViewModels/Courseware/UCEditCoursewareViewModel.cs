/*
 * Backs the courseware editing control. It holds the courseware's descriptive fields, its list of
 * exercise and effect resources and its list of teaching videos, and it exposes the commands the
 * view binds to. When the control loads, add mode first shows a basic-info dialog and then creates
 * the record on a background task, while edit mode fetches the existing record and fills the
 * fields and lists. Resources, videos and the cover are added or removed locally, and removals of
 * items already on the server are queued in the two removal lists. The save command then sends
 * everything in one update request, together with the editor HTML read from the embedded browser.
 */
using CefSharp;
using CefSharp.Wpf;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.HttpRequest.Models.Upload;
using Quabetor.Modules.CoursewareLib.Views.Courseware;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Quabetor.Modules.CoursewareLib.ViewModels.Courseware
{
    /// <summary>
    /// UC_EditCourseware
    /// </summary>
    public class UCEditCoursewareViewModel : ViewModelBase
    {
        /// <summary>
        /// 课件ID
        /// </summary>
        public string CoursewareId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 封面图片
        /// </summary>
        private string coverImg;

        /// <summary>
        /// 封面图片
        /// </summary>
        public string CoverImg
        {
            get { return coverImg; }
            // Each setter raises PropertyChanged by name on every assignment, even when the value
            // is unchanged, so bindings refresh whenever ShowData or the info dialog writes the
            // field.
            set { coverImg = value; RaisePropertyChanged("CoverImg"); }
        }

        /// <summary>
        /// 课件名称
        /// </summary>
        private string coursewareName;

        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName
        {
            get { return coursewareName; }
            // Filled from the info dialog or by ShowData, and sent by the save command as the
            // courseware name.
            set { coursewareName = value; RaisePropertyChanged("CoursewareName"); }
        }

        /// <summary>
        /// 作者ID
        /// </summary>
        public string AuthorId { get; set; }

        /// <summary>
        /// 作者名称
        /// </summary>
        private string authorName = string.Empty;

        /// <summary>
        /// 作者名称
        /// </summary>
        public string AuthorName
        {
            get { return authorName; }
            set { authorName = value; RaisePropertyChanged("AuthorName"); }
        }

        /// <summary>
        /// 作者类型
        /// </summary>
        public int AuthorType { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        private DateTime addDate = DateTime.Now;

        /// <summary>
        /// 添加时间
        /// </summary>
        public DateTime AddDate
        {
            get { return addDate; }
            // Until ShowData loads a record, this stays at the moment the view model was created,
            // which is what add mode displays.
            set { addDate = value; RaisePropertyChanged("AddDate"); }
        }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 学科ID
        /// </summary>
        public string SubjectId { get; set; }

        /// <summary>
        /// 年级
        /// </summary>
        private string gradeName = string.Empty;

        /// <summary>
        /// 年级
        /// </summary>
        public string GradeName
        {
            get { return gradeName; }
            // Grade and subject names are display text only; the save command sends GradeId and
            // SubjectId instead.
            set { gradeName = value; RaisePropertyChanged("GradeName"); }
        }

        /// <summary>
        /// 学科
        /// </summary>
        private string subjectName = string.Empty;

        /// <summary>
        /// 学科
        /// </summary>
        public string SubjectName
        {
            get { return subjectName; }
            set { subjectName = value; RaisePropertyChanged("SubjectName"); }
        }

        /// <summary>
        /// 是否系列课
        /// </summary>
        private bool isSeries;

        /// <summary>
        /// 是否系列课
        /// </summary>
        public bool IsSeries
        {
            get { return isSeries; }
            set { isSeries = value; RaisePropertyChanged("IsSeries"); }
        }

        /// <summary>
        /// 系列课ID
        /// </summary>
        public string SeriesId { get; set; }

        /// <summary>
        /// 系列课
        /// </summary>
        private string seriesName;

        /// <summary>
        /// 系列课
        /// </summary>
        public string SeriesName
        {
            get { return seriesName; }
            // Display text only; the save request carries SeriesId, not this name.
            set { seriesName = value; RaisePropertyChanged("SeriesName"); }
        }

        /// <summary>
        /// 课件简介
        /// </summary>
        private string intro = string.Empty;

        /// <summary>
        /// 课件简介
        /// </summary>
        public string Intro
        {
            get { return intro; }
            // Sent by the save command as the Summary field.
            set { intro = value; RaisePropertyChanged("Intro"); }
        }

        /// <summary>
        /// 教案
        /// </summary>
        private string teachPlan = string.Empty;

        /// <summary>
        /// 教案
        /// </summary>
        public string TeachPlan
        {
            get { return teachPlan; }
            set { teachPlan = value; RaisePropertyChanged("TeachPlan"); }
        }

        /// <summary>
        /// 封面图片
        /// </summary>
        private string saveCoverImg = string.Empty;

        /// <summary>
        /// 是否有课件
        /// </summary>
        private bool hasCourseware = false;

        /// <summary>
        /// 是否有课件
        /// </summary>
        public bool HasCourseware
        {
            get { return hasCourseware; }
            // ShowData sets this from the server's integer flag and treats only 1 as true.
            set { hasCourseware = value; RaisePropertyChanged("HasCourseware"); }
        }

        /// <summary>
        /// 习题及效果文件列表
        /// </summary>
        private ObservableCollection<FileModel> resList;

        /// <summary>
        /// 习题及效果文件列表
        /// </summary>
        public ObservableCollection<FileModel> ResList
        {
            get
            {
                // The collection is created lazily on first read, so it exists before any command
                // or ShowData adds to it. The property has no setter, so one collection instance
                // stays bound for the control's whole life.
                if (resList == null)
                {
                    resList = new ObservableCollection<HttpRequest.Models.FileModel>();
                }
                return resList;
            }
        }

        /// <summary>
        /// 要删除的习题及效果视频列表
        /// </summary>
        private List<FileModel> RemoveResList = new List<FileModel>();

        /// <summary>
        /// 教学视频列表
        /// </summary>
        private ObservableCollection<PubFileModel> videoList;

        /// <summary>
        /// 教学视频列表
        /// </summary>
        public ObservableCollection<PubFileModel> VideoList
        {
            get
            {
                // Created lazily like ResList. ShowData clears and refills this same instance
                // rather than replacing it.
                if (videoList == null)
                {
                    videoList = new ObservableCollection<PubFileModel>();
                }
                return videoList;
            }
        }

        /// <summary>
        /// 要删除的教学视频列表
        /// </summary>
        private List<PubFileModel> RemoveTeachCaseList = new List<PubFileModel>();

        /// <summary>
        /// UserControl
        /// </summary>
        private UCEditCourseware ucEditCourseware;

        /// <summary>
        /// spinner旋转动画
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// UserControl加载
        /// </summary>
        public ICommand UCEditCoursewareLoadedCommand
        {
            get
            {
                // The command parameter must be the UCEditCourseware control itself; the cast
                // throws on anything else.
                return new RelayCommand<Object>(x =>
                {
                    ucEditCourseware = (UCEditCourseware)x;
                    // Setting the address starts loading the editor page. SetHtmlContent later
                    // waits on the control's IsWebBrowserLoaded flag before pushing HTML into it.
                    ucEditCourseware.cefBrowser.Address = ConfigBase.QuabetorEditorUrl;
                    // The spinner is looked up by name; ShowData hides it once loading finishes.
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucEditCourseware.FindName("ixrovoProgressBar");
                    if (ucEditCourseware.IsAdd)
                    {
                        // Add mode fetches nothing, so the spinner is hidden at once.
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                        // The control is given this view model's freshly generated GUID, so both
                        // refer to the same new courseware.
                        ucEditCourseware.CoursewareId = this.CoursewareId;
                        var window = new CoursewareInfoWindow(this);
                        window.Owner = Window.GetWindow(ucEditCourseware);
                        // A dialog closed without confirming returns false, which takes the else
                        // branch and closes the editor.
                        if (window.ShowDialog().Value)
                        {
                            // The create request runs off the UI thread and reads the dialog's
                            // CourseInfo after the dialog has already closed.
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                var model = new AddCoursewareModel()
                                {
                                    CoursewareId = this.CoursewareId,
                                    CoursewareName = window.CourseInfo.CourseName,
                                    GradeId = window.CourseInfo.GradeId,
                                    SubjectId = window.CourseInfo.SubjectId,
                                    SeriesId = window.CourseInfo.SeriesId,
                                    TeacherId = window.CourseInfo.TeacherId,
                                    SchoolId = ConfigBase.SchoolId
                                };
                                var handle = new AddCoursewareHandler();
                                var content = handle.PostWithJWT(model);
                                bool isSuccess = false;
                                // Data is converted to bool only when the reply has status 1; a
                                // null reply or any other status leaves isSuccess false.
                                if (content != null && content.ResponseStatus == 1)
                                {
                                    isSuccess = Convert.ToBoolean(content.Data);
                                }
                                // BeginInvoke queues the result handling on the control's UI
                                // thread without blocking this task.
                                ucEditCourseware.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        // The editor stays open, and the chosen names and IDs are
                                        // copied in only after the server accepted the record.
                                        ucEditCourseware.IsCloseWindow = false;
                                        this.CoursewareName = window.CourseInfo.CourseName;
                                        this.SeriesName = window.CourseInfo.SeriesName;
                                        this.GradeName = window.CourseInfo.GradeName;
                                        this.SubjectName = window.CourseInfo.SubjectName;
                                        this.SeriesId = window.CourseInfo.SeriesId;
                                        this.GradeId = window.CourseInfo.GradeId;
                                        this.SubjectId = window.CourseInfo.SubjectId;
                                    }
                                    else
                                    {
                                        // After a failed create, the fields keep their prior
                                        // values and only this message is shown.
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEditCourseware), "编辑基本信息失败");
                                    }
                                }));
                            });
                        }
                        else
                        {
                            // Cancelling the first dialog leaves no record to edit, so the editor
                            // is closed straight away.
                            ucEditCourseware.IsCloseWindow = true;
                            ucEditCourseware.OnClosed();
                        }
                    }
                    else
                    {
                        // Edit mode loads the existing record. ShowData runs its request on this
                        // same thread before updating the fields.
                        ShowData();
                    }
                });
            }
        }

        /// <summary>
        /// 编辑基本信息
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The dialog receives this view model. Confirmed changes are only copied into
                    // the properties, and nothing reaches the server until the save command posts
                    // them.
                    var window = new CoursewareInfoWindow(this);
                    window.Owner = Window.GetWindow(ucEditCourseware);
                    if (window.ShowDialog().Value)
                    {
                        this.CoursewareName = window.CourseInfo.CourseName;
                        this.SeriesName = window.CourseInfo.SeriesName;
                        this.GradeName = window.CourseInfo.GradeName;
                        this.SubjectName = window.CourseInfo.SubjectName;
                        this.SeriesId = window.CourseInfo.SeriesId;
                        this.GradeId = window.CourseInfo.GradeId;
                        this.SubjectId = window.CourseInfo.SubjectId;
                    }
                });
            }
        }

        /// <summary>
        /// 更新课件图片
        /// </summary>
        public ICommand UpdateCoverImgCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var openFileDialog = new OpenFileDialog();
                    // The image filter comes from configuration.
                    openFileDialog.Filter = ConfigBase.ImageFilter;

                    if (openFileDialog.ShowDialog().GetValueOrDefault())
                    {
                        string file = openFileDialog.FileName;//文件名
                        // The previous server path is kept so that a failed upload can restore it.
                        string previousCoverImg = saveCoverImg;
                        bool uploadFailed = false;
                        // Each pick gets a new server path in the cover folder, built from a fresh
                        // GUID and a .jpg name, whatever the picked file's own extension.
                        saveCoverImg = "/ChildPlat/Resource/Courseware/Cover/" + Guid.NewGuid().ToString() + ".jpg";
                        // This copy lets the continuation tell whether a later pick has since
                        // replaced saveCoverImg; if it has, the restore is skipped.
                        string uploadCoverImg = saveCoverImg;

                        // While this bar is visible, the save command refuses to save.
                        this.ucEditCourseware.ejBarPhoto.Visibility = Visibility.Visible;
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            // FileSplit supplies the file size, the piece size and the bytes of
                            // the piece at a given offset.
                            FileSplit fs = new FileSplit(file);
                            long filesize = fs.FileSize;
                            // Each reply supplies the next offset, so the upload advances only as
                            // far as the server reports. The loop ends once that offset reaches
                            // the file size.
                            int startOffset = 0;
                            while (startOffset < filesize)
                            {
                                // The third argument is 1 when this piece reaches or passes the
                                // end of the file, otherwise 0. For example, with a 300,000-byte
                                // file and a 131,072-byte piece size, offsets 0 and 131,072 send
                                // 0, and offset 262,144 sends 1.
                                var uploadHanlde = new UploadCarveFileHandler(saveCoverImg, startOffset, startOffset + fs.PieceSize >= filesize ? 1 : 0, 1);
                                var bytes = fs.GetPieceByOffset(startOffset);
                                var content = uploadHanlde.PostFile(bytes, saveCoverImg);
                                if (content != null && content.ResponseStatus == 1)
                                {
                                    // The reply's Data is JSON, and its StartOffset becomes the
                                    // next offset to send.
                                    var model = JsonHelper.ToObject<FileResponseModel>(content.Data.ToString());
                                    startOffset = model.StartOffset;
                                }
                                else
                                {
                                    // A failed or empty reply ends the upload; the continuation
                                    // below keeps the previous cover and reports the failure.
                                    uploadFailed = true;
                                    break;
                                }
                            }
                        }).ContinueWith(t =>
                        {
                            // ContinueWith runs whether the task finished or threw, and Invoke
                            // brings the outcome back to the UI thread synchronously.
                            ucEditCourseware.Dispatcher.Invoke(new Action(() =>
                            {
                                // t.IsFaulted covers exceptions raised inside the upload task,
                                // such as those from reading the file or parsing a reply.
                                if (uploadFailed || t.IsFaulted)
                                {
                                    if (saveCoverImg == uploadCoverImg)
                                    {
                                        // The earlier server path is restored only if no newer
                                        // pick has claimed saveCoverImg in the meantime.
                                        saveCoverImg = previousCoverImg;
                                    }
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEditCourseware), "上传封面图片失败");
                                }
                                else
                                {
                                    // On success, the bound cover shows the local file, while
                                    // saveCoverImg keeps the server path that the save command
                                    // sends.
                                    this.CoverImg = file;
                                }
                                // The bar is hidden in both outcomes, which unblocks the save
                                // command.
                                this.ucEditCourseware.ejBarPhoto.Visibility = Visibility.Collapsed;
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 新建课件
        /// </summary>
        public ICommand NewCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Passes 0, the courseware ID and the owning window. The edit command below
                    // makes exactly the same call.
                    ConfigBase.StartAuthorware(0, this.CoursewareId, Window.GetWindow(ucEditCourseware));
                });
            }
        }

        /// <summary>
        /// 编辑课件
        /// </summary>
        public ICommand EditCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ConfigBase.StartAuthorware(0, this.CoursewareId, Window.GetWindow(ucEditCourseware));
                });
            }
        }

        /// <summary>
        /// 授课
        /// </summary>
        public ICommand StartCourseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same call as the new and edit commands, but with 1 as the first argument.
                    ConfigBase.StartAuthorware(1, this.CoursewareId, Window.GetWindow(ucEditCourseware));
                });
            }
        }

        /// <summary>
        /// 保存课件
        /// </summary>
        public ICommand ComplateCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A resource still uploading, or whose upload failed, keeps status 1.
                    if (this.ResList.Any(p => p.UploadStatus == 1))
                    {
                        // Saving is refused while any resource still reports status 1.
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditCourseware), "请等待资源上传完成");
                        return;
                    }
                    // saveCoverImg already names the new cover while its upload runs.
                    if (this.ucEditCourseware.ejBarPhoto.Visibility == Visibility.Visible)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditCourseware), "请等待封面图片上传完成");
                        return;
                    }
                    // The model is built on the UI thread before the background task starts.
                    // ResList and VideoList are copied with ToList, while both removal lists are
                    // passed as the live List instances. TeacherId comes from ConfigBase.UserId
                    // rather than from AuthorId.
                    var model = new UpdateCoursewareModel
                    {
                        CoursewareId = this.CoursewareId,
                        CoursewareName = this.CoursewareName,
                        GradeId = this.GradeId,
                        SeriesId = this.SeriesId,
                        SubjectId = this.SubjectId,
                        Summary = this.Intro,
                        TeacherId = ConfigBase.UserId,
                        TeachPlanContent = GetHtmlContent(),
                        CoverImg = this.saveCoverImg,
                        ResList = this.ResList.ToList(),
                        RemoveResList = this.RemoveResList,
                        TeachCaseList = this.VideoList.ToList(),
                        RemoveTeachCaseList = this.RemoveTeachCaseList
                    };

                    // Only the update request runs in the background; the editor HTML has already
                    // been read above.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        var handle = new UpdateCoursewareHandler();
                        var content = handle.PostWithJWT(model);
                        bool isSuccess = false;
                        // Success here is judged only from Data converting to true; a null reply
                        // leaves it false.
                        if (content != null)
                        {
                            isSuccess = Convert.ToBoolean(content.Data);
                        }

                        ucEditCourseware.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (isSuccess)
                            {
                                // Only a successful save closes the editor, and IsCloseWindow is
                                // set before OnClosed is called.
                                ucEditCourseware.IsCloseWindow = true;
                                ucEditCourseware.OnClosed();
                            }
                            else
                            {
                                // The failure text is looked up in the application resources under
                                // the key "SaveError".
                                IxroVoMessageBox.Show(Window.GetWindow(ucEditCourseware), Application.Current.Resources["SaveError"].ToString());
                            }
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 添加习题及效果
        /// </summary>
        public ICommand AddResCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var openFileDialog = new OpenFileDialog();
                    openFileDialog.Multiselect = true;
                    // Only Office documents, PDFs and zip or rar archives are offered, and several
                    // can be picked at once.
                    openFileDialog.Filter = "课程资源(*.doc;*.ppt;*.xls;*.docx;*.pptx;*.xlsx;*.pdf;*.zip;*.rar)|*.doc;*.ppt;*.xls;*.docx;*.pptx;*.xlsx;*.pdf;*.zip;*.rar";

                    if (openFileDialog.ShowDialog().GetValueOrDefault())
                    {
                        foreach (var file in openFileDialog.FileNames)
                        {
                            var fileInfo = new FileInfo(file);
                            // The new GUID serves both as the resource's Id and as its file name
                            // on the server.
                            var id = Guid.NewGuid().ToString();
                            var extension = Path.GetExtension(file);
                            var pathResource = ConfigBase.SoftConfigInfo.PathCourseware;
                            // The destination is the configured courseware folder plus the GUID
                            // plus the original extension, so report.pptx becomes PathCourseware +
                            // guid + ".pptx". OrderNum is one more than the current maximum, or 1
                            // when the list is empty; for example, orders 1, 2 and 5 give 6.
                            // FileSize is the length cast to int, which wraps in an unchecked
                            // context for files of 2 GiB or more. IsNew = 1 marks a local
                            // addition.
                            var newModel = new FileModel(file, pathResource + id + extension)
                            {
                                DynamicId = this.CoursewareId,
                                FileName = Path.GetFileNameWithoutExtension(file),
                                FileSize = (int)fileInfo.Length,
                                FileType = 4,
                                Id = id,
                                OrderNum = ResList.Count > 0 ? ResList.Max(p => p.OrderNum) + 1 : 1,
                                UploadProgress = 0,
                                UploadStatus = 0,
                                IsNew = 1
                            };
                            // Extensions are compared upper-cased, so .Docx and .DOCX both match.
                            // PDFs and archives share one generic image, and any other extension
                            // leaves Thumbnail unset.
                            if (extension.ToUpper() == ".DOC" || extension.ToUpper() == ".DOCX")
                            {
                                newModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/word.png";
                            }
                            else if (extension.ToUpper() == ".PPT" || extension.ToUpper() == ".PPTX")
                            {
                                newModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/ppt.png";
                            }
                            else if (extension.ToUpper() == ".XLS" || extension.ToUpper() == ".XLSX")
                            {
                                newModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/excel.png";
                            }
                            else if (extension.ToUpper() == ".PDF")
                            {
                                newModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/other.jpg";
                            }
                            else if (extension.ToUpper() == ".ZIP" || extension.ToUpper() == ".RAR")
                            {
                                newModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/other.jpg";
                            }

                            // The model is added before its upload starts so the list shows it at
                            // once. Its UploadStatus is what the save command checks.
                            this.ResList.Add(newModel);
                            newModel.Upload(ucEditCourseware);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 删除习题及效果
        /// </summary>
        public ICommand DelResCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var model = (FileModel)x;
                    this.ResList.Remove(model);
                    // Only items that came from the server (IsNew 0) are queued for server
                    // removal; items added in this session are simply dropped from the list.
                    if (model.IsNew == 0)
                    {
                        this.RemoveResList.Add(model);
                    }
                });
            }
        }

        /// <summary>
        /// 添加课件视频
        /// </summary>
        public ICommand AddTeachCaseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var window = new AddTeachCaseWindow();
                    window.Owner = Window.GetWindow(ucEditCourseware);
                    if (window.ShowDialog().GetValueOrDefault())
                    {
                        // The dialog's cover and file paths are prefixed with the configured base
                        // URL before display.
                        window.VideoModel.CoverImg = ConfigBase.SoftConfigInfo.BaseUrl + window.VideoModel.CoverImg;
                        window.VideoModel.FilePath = ConfigBase.SoftConfigInfo.BaseUrl + window.VideoModel.FilePath;
                        // New videos go to the top of the list, so the newest appears first.
                        this.VideoList.Insert(0, window.VideoModel);
                    }
                });
            }
        }

        /// <summary>
        /// 删除课件视频
        /// </summary>
        public ICommand DelTeachCaseCommand
        {
            get
            {
                return new RelayCommand<Object>(x =>
                {
                    var model = (PubFileModel)x;
                    this.VideoList.Remove(model);
                    // Same rule as for resources: only videos that came from the server are queued
                    // for removal on save.
                    if (model.IsNew == 0)
                    {
                        this.RemoveTeachCaseList.Add(model);
                    }
                });
            }
        }

        #region 方法

        /// <summary>
        /// 显示数据
        /// </summary>
        private void ShowData()
        {
            // The record is identified by the control's CoursewareId, with the school and user
            // taken from configuration. The request runs synchronously on the calling thread.
            var handle = new GetCourseInfoHandler(ucEditCourseware.CoursewareId, ConfigBase.SchoolId, ConfigBase.UserId);
            var content = handle.GetWithJWT();
            CourseInfoModel model = null;
            // Only a status-1 reply is parsed. Otherwise model stays null, and the UI update below
            // only hides the spinner.
            if (content != null && content.ResponseStatus == 1)
            {
                model = JsonHelper.ToObject<CourseInfoModel>(content.Data.ToString());
            }

            // Invoke at Background priority runs the update after pending higher-priority
            // dispatcher work, such as layout and rendering.
            ucEditCourseware.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
            {
                if (model != null)
                {
                    // The ID is replaced with the server's Id, which the save command later sends.
                    this.CoursewareId = model.Id;
                    this.GradeId = model.GradeId;
                    this.SubjectId = model.SubjectId;
                    this.CoverImg = model.CoverImg;
                    this.CoursewareName = model.CoursewareName;
                    // model.Author is dereferenced without a check, so the reply must include it.
                    this.AuthorId = model.Author.AuthorId;
                    this.AuthorName = model.Author.AuthorName;
                    this.AuthorType = model.Author.AuthorType;
                    this.AddDate = model.AddDate;
                    this.GradeName = model.GradeName;
                    this.SubjectName = model.SubjectName;
                    // Both integer flags count as true only when they equal 1; any other value
                    // gives false.
                    this.IsSeries = model.IsSeries == 1;
                    this.SeriesName = model.SeriesName;
                    this.SeriesId = model.SeriesId;
                    this.HasCourseware = model.HasCourseware == 1;
                    this.Intro = model.Intro;
                    // Both lists are cleared before refilling, so a repeated load replaces rather
                    // than appends. Null or empty server lists leave them empty.
                    this.ResList.Clear();
                    if (model.ResFileList != null && model.ResFileList.Count > 0)
                    {
                        foreach (var resModel in model.ResFileList)
                        {
                            this.ResList.Add(resModel);
                        }
                    }
                    this.VideoList.Clear();
                    if (model.VideoList != null && model.VideoList.Count > 0)
                    {
                        foreach (var videoModel in model.VideoList)
                        {
                            this.VideoList.Add(videoModel);
                        }
                    }
                    // The teach plan goes straight into the browser editor rather than into the
                    // TeachPlan property. SetHtmlContent returns at once and pushes the HTML
                    // later.
                    SetHtmlContent(model.TeachPlan);
                }
                // The spinner is hidden whether or not a record was loaded.
                ixrovoProgressBar.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// 获取编辑内容
        /// </summary>
        /// <returns>Html脚本</returns>
        private string GetHtmlContent()
        {
            try
            {
                // .Result blocks the calling thread until the page's getEditor() returns. The save
                // command calls this on the UI thread while building its model.
                var response = ucEditCourseware.cefBrowser.WebBrowser.EvaluateScriptAsync("getEditor()").Result;
                // A failed script, a null result or a caught exception all fall through to an
                // empty string, which the save command then sends as the plan content.
                if (response.Success && response.Result != null)
                {
                    return response.Result.ToString();
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the method still returns an empty string below.
                LogHelper.Error(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// 设置编辑器Html
        /// </summary>
        /// <param name="html">Html</param>
        private void SetHtmlContent(string html)
        {
            try
            {
                // Null or empty HTML is skipped, leaving the editor as the page loaded it.
                if (string.IsNullOrEmpty(html))
                {
                    return;
                }
                // The browser reference is taken on the calling thread before the background wait
                // begins.
                var webBrower = (IWpfWebBrowser)ucEditCourseware.cefBrowser.WebBrowser;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Polls once a second until the control reports the page loaded. There is no
                    // time limit, so the task keeps waiting for as long as the flag stays false.
                    while (!ucEditCourseware.IsWebBrowserLoaded)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }).ContinueWith(t =>
                {
                    if (ucEditCourseware.IsWebBrowserLoaded)
                    {
                        // The HTML is Base64-encoded before it is placed inside a single-quoted
                        // JavaScript string, so quotes and line breaks in the plan stay out of the
                        // script text. The page's setEditor receives the encoded text.
                        webBrower.EvaluateScriptAsync(string.Format("setEditor('{0}')", Base64Helper.Base64Encode(html)));
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch sees only exceptions raised while scheduling the work. Exceptions
                // inside the task or its continuation do not reach it.
                LogHelper.Error(ex);
            }
        }

        #endregion
    }
}
