/*
 * Drives the detail view of one weekly teaching activity. The Loaded command captures the view and
 * starts Init, which fetches the activity on a background task, then a page of related records,
 * then hides the progress bar through the view's dispatcher. The fetched Activity decides which
 * buttons and panels the view shows. The commands act on it: editing the name and summary,
 * cancelling the arrangement, adding or deleting a review score, and opening courseware, photo,
 * video, observation and comment windows. Every command reaches the view through the stored
 * ucActivityPlanInfo, so the Loaded command must run before any other. Write requests count as
 * success only when ResponseStatus is 1 and Data converts to true.
 */
namespace Quabetor.Modules.TeachManage.ViewModels.ActivityPlan
{
    using DevExpress.Xpf.Charts;
    using IxroVo.ControlLibrary;
    using IxroVo.CoreLibrary.CoreBase;
    using IxroVo.CoreLibrary.PublicLib;
    using IxroVo.ShareLibrary.Models.TeachManage;
    using IxroVo.ShareLibrary.Views;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Quabetor.HttpRequest.Handlers;
    using Quabetor.HttpRequest.Models;
    using Quabetor.HttpRequest.Models.Courseware;
    using Quabetor.HttpRequest.Models.TeachPlan;
    using Quabetor.Modules.CoursewareLib.Views.Courseware;
    using Quabetor.Modules.TeachManage.Models;
    using Quabetor.Modules.TeachManage.Views.ActivityPlan;
    using Quabetor.Modules.TeachManage.Views.TeachPlan;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class UCActivityPlanInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// The view passed in by the Loaded command; its dispatcher, named controls and
        /// WeekActivityId are used by the loads and commands.
        /// </summary>
        private UCActivityPlanInfo ucActivityPlanInfo;
        /// <summary>
        /// Holds the host window most recently opened by the courseware, observation or comment
        /// commands; the courseware deletion handler closes the window through this field.
        /// </summary>
        private TemplateWindow templateWindow;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        private WeekActivityInfoModel activity;

        /// <summary>
        /// LoadRecordList sends startNum and startNum + onePageNum as the page bounds, e.g. 1 and
        /// 21 for the first page.
        /// </summary>
        private int startNum = 1;  //分页开始数
        private int onePageNum = 20;    // 一页加载数量

        /// <summary>
        /// 获取教学活动信息
        /// </summary>
        public WeekActivityInfoModel Activity
        {
            get
            {
                return activity;
            }
            set
            {
                activity = value;
                RaisePropertyChanged("Activity");
            }
        }

        private ObservableCollection<RecordlistModel> recordList;

        /// <summary>
        /// 获取相关记录列表
        /// </summary>
        public ObservableCollection<RecordlistModel> RecordList
        {
            get
            {
                // Created on first read and not replaced afterwards, so the bound view keeps the
                // same instance; LoadRecordList clears and refills it.
                if (recordList == null)
                {
                    this.recordList = new ObservableCollection<RecordlistModel>();
                }
                return this.recordList;
            }
        }

        private string scoreContent;
        /// <summary>
        /// 获取或设置点评内容
        /// </summary>
        public string ScoreContent
        {
            get
            {
                return scoreContent;
            }
            set
            {
                scoreContent = value;
                RaisePropertyChanged("ScoreContent");
            }
        }

        #region 字段绑定
        /// <summary>
        /// 请求页面初始化完成时调用
        /// </summary>
        public ICommand UCActivityPlanInfoLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on each read of the property; the parameter must be
                // the UCActivityPlanInfo view itself, otherwise the cast throws.
                return new RelayCommand<object>(x =>
                {
                    this.ucActivityPlanInfo = (UCActivityPlanInfo)x;
                    // The progress bar is looked up by name in the view's namescope; Init shows it
                    // at once, so this lookup must come before Init.
                    this.ixrovoProgressBar = (IxroVoSprocketProgressBar)this.ucActivityPlanInfo.FindName("ixrovoProgressBar");

                    Init();
                });
            }
        }

        /// <summary>
        ///  按钮【查看课件】
        /// </summary>
        public ICommand ShowCoursewareCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var ucCourseDetail = new UCCoursewareDetail(this.Activity.CoursewareId);
                    // If the detail control reports status 1 through DelCourewared, the courseware
                    // is treated as deleted: the show-courseware button is hidden and the host
                    // window closed.
                    ucCourseDetail.DelCourewared += (sender, status) =>
                    {
                        if (status == 1)
                        {
                            this.ucActivityPlanInfo.btnShowCourseware.Visibility = Visibility.Collapsed;
                            this.templateWindow.Close();
                        }
                    };

                    // Shown modeless with Show, and owned by the window hosting this view so it
                    // stays above that window.
                    this.templateWindow = new TemplateWindow();
                    this.templateWindow.Title = "课程详情";
                    this.templateWindow.Owner = Window.GetWindow(this.ucActivityPlanInfo);
                    this.templateWindow.AddChild(ucCourseDetail);
                    this.templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 更新活动
        /// </summary>
        public ICommand UpdateActivityCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The dialog is prefilled with the current grade id, name and summary; only
                    // the name and summary come back into the update request.
                    EditActivityWindow win = new EditActivityWindow(this.Activity.GradeId, this.Activity.ActivityName, this.Activity.Intro);
                    win.Owner = Window.GetWindow(this.ucActivityPlanInfo);

                    // ShowDialog returns a nullable bool whose Value is read directly; only true
                    // goes on to the request.
                    if (win.ShowDialog().Value)
                    {
                        // Stays false unless the server answers with status 1 and Data converts to
                        // true; an exception is logged and also ends as failure.
                        bool isSuccess = false;
                        var model = new UpdateActivityModel()
                        {
                            ActivityName = win.ActivityName,
                            Id = this.Activity.WeekActivityId,
                            Intro = win.Summary,
                            LastModifier = ConfigBase.UserId,
                        };

                        try
                        {
                            var result = new UpdateActivityHandler().PostWithJWT(model);

                            if (result != null && result.ResponseStatus == 1)
                            {
                                isSuccess = Convert.ToBoolean(result.Data);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                        }

                        if (isSuccess)
                        {
                            // On success the local Activity is patched instead of reloaded, and
                            // OnChanged hands the new name to the view.
                            this.Activity.ActivityName = win.ActivityName;
                            this.Activity.Intro = win.Summary;
                            this.ucActivityPlanInfo.OnChanged(win.ActivityName);

                            IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "修改计划成功！");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "修改计划失败！");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 取消安排
        /// </summary>
        public ICommand CancelArrangeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Nothing happens unless the user confirms with OK.
                    if (IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "您确定要取消该活动安排吗？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        // Sent synchronously on the UI thread with the view's WeekActivityId; a
                        // missing response, a status other than 1 and Data false all lead to the
                        // same failure message.
                        var result = new DelWeekPlanHandler().PostWithJWT(this.ucActivityPlanInfo.WeekActivityId);

                        if (result != null && result.ResponseStatus == 1)
                        {
                            if (Convert.ToBoolean(result.Data))
                            {
                                // On success only the view is notified through
                                // OnDeleteActivityComplated; no state in this view model changes.
                                this.ucActivityPlanInfo.OnDeleteActivityComplated();
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "取消失败");
                            }

                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "取消失败");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 查看照片详情
        /// </summary>
        public ICommand ShowImageDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be a PubPhotoModel taken from a record's ShowPhotoList.
                    var model = (PubPhotoModel)x;
                    // LoadRecordList sets OrderNum to the thumbnail index 0 to 5, so 5 marks the
                    // last thumbnail shown, which opens the full photo set.
                    if (model.OrderNum == 5)
                    {
                        // Finds the record whose PhotoList holds this photo id and passes that
                        // record's complete PhotoList, not just the shown thumbnails, to the
                        // multi-photo player.
                        var photoPlayerWindow1 = new MorePhotoPlayerWindow(this.RecordList.FirstOrDefault(p => p.PhotoList.Any(t => t.PhotoId == model.PhotoId)).PhotoList);
                        photoPlayerWindow1.Owner = Window.GetWindow(this.ucActivityPlanInfo);
                        photoPlayerWindow1.ShowDialog();

                        return;
                    }
                    // Any other thumbnail opens a single-photo viewer on its PhotoPath; both
                    // viewers are modal.
                    var photoPlayerWindow = new PhotoPlayerWindow();
                    photoPlayerWindow.ShowImage(model.PhotoPath);
                    photoPlayerWindow.Owner = Window.GetWindow(this.ucActivityPlanInfo);
                    photoPlayerWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// 查看视频详情
        /// </summary>
        public ICommand ShowVideoDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (PubVideoModel)x;
                    var videoPlayerWindow = new VideoPlayerWindow();
                    // PlayVideo is deferred to Loaded, so playback starts only after ShowDialog
                    // has loaded the window.
                    videoPlayerWindow.Loaded += (sender, e) =>
                    {
                        videoPlayerWindow.PlayVideo(model.Mp4Path);
                    };
                    videoPlayerWindow.Owner = Window.GetWindow(this.ucActivityPlanInfo);
                    videoPlayerWindow.ShowDialog();
                });
            }
        }


        /// <summary>
        /// 【点评】
        /// </summary>
        public ICommand ScoreCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Blank or whitespace-only text stops here with a prompt, and no request is
                    // sent.
                    if (string.IsNullOrWhiteSpace(this.ScoreContent))
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "请输入点评内容");
                        return;
                    }

                    // The bar stays visible until the asynchronous callback hides it, whatever the
                    // result.
                    this.ixrovoProgressBar.Visibility = Visibility.Visible;

                    // A fresh Guid identifies the new score, which is attached to the activity's
                    // NoteId with the value taken from the view's ucScore control.
                    var addModel = new AddScoreModel()
                    {
                        Id = Guid.NewGuid().ToString(),
                        ObjectId = this.Activity.NoteId,
                        CommentContent = this.ScoreContent,
                        AdderId = ConfigBase.UserId,
                        CommentImage = string.Empty,
                        Score = this.ucActivityPlanInfo.ucScore.Score,
                    };

                    // The callback's work is queued onto the view's Dispatcher with BeginInvoke,
                    // so the control and model updates run on the UI thread.
                    new AddTeachNoteScoreHandler().PostWithJWTAsync(addModel, result =>
                    {
                        this.ucActivityPlanInfo.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            if (result != null && result.ResponseStatus == 1)
                            {
                                if (Convert.ToBoolean(result.Data))
                                {
                                    // The local Activity takes the submitted score and text, with
                                    // the current user as verifier, and is marked verified. The
                                    // score panel is then hidden, matching LoadActivityDetail,
                                    // which shows it only for unverified notes.
                                    this.Activity.NoteScore = addModel.Score;
                                    this.Activity.VerifyContent = addModel.CommentContent;
                                    this.Activity.VerifierName = ConfigBase.UserName;
                                    this.Activity.IsVerify = true;
                                    this.ucActivityPlanInfo.bdScore.Visibility = Visibility.Collapsed;
                                }
                            }
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 删除点评
        /// </summary>
        public ICommand DeleteScoreCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // After OK, the request runs synchronously with the activity's NoteId.
                    if (IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "您确定要删除吗？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        var result = new DelTeachNoteScoreHandler().PostWithJWT(this.Activity.NoteId);
                        if (result != null && result.ResponseStatus == 1)
                        {
                            if (Convert.ToBoolean(result.Data))
                            {
                                // Reverses what ScoreCommand set: score 0, empty text and
                                // verifier, unverified, and the score panel shown again so a new
                                // review can be entered.
                                this.Activity.NoteScore = 0;
                                this.Activity.VerifyContent = string.Empty;
                                this.Activity.VerifierName = string.Empty;
                                this.Activity.IsVerify = false;
                                this.ucActivityPlanInfo.bdScore.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "删除失败");
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(this.ucActivityPlanInfo), "删除失败");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 打开儿童观察详情
        /// </summary>
        public ICommand OpenAppraiseDetailCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter is the clicked record; its Id and ClassId select which
                    // children's observations the list loads.
                    var model = (RecordlistModel)x;
                    var window = new UCStudentAppraiseList(model.Id, model.ClassId);
                    this.templateWindow = new TemplateWindow();
                    this.templateWindow.Title = "儿童观察";
                    this.templateWindow.AddChild(window);
                    this.templateWindow.Owner = Window.GetWindow(this.ucActivityPlanInfo);
                    this.templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 打开评论列表
        /// </summary>
        public ICommand OpenCommentListCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (RecordlistModel)x;
                    // The comment list gets the sender id and record id, and receives its host
                    // window through Tag.
                    var window = new UCCommentList(model.SenderId, model.Id);
                    this.templateWindow = new TemplateWindow();
                    this.templateWindow.Title = "评论";
                    window.Tag = this.templateWindow;
                    this.templateWindow.AddChild(window);
                    this.templateWindow.Owner = Window.GetWindow(this.ucActivityPlanInfo);
                    this.templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 滚动条改变事件【滚动条滚动到底部，加载数据】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;

            bool isBottom = false;//是否滚动到底部，若是则继续滚动，反之则加载数据
            double i = scrollViewer.VerticalOffset;      //垂直偏移位置
            double j = scrollViewer.ViewportHeight;      //视口高度
            double m = scrollViewer.ExtentHeight;  //内容总高度

            if (i != 0)
            {
                if (i + j == m)
                {
                    isBottom = true;
                }
                else
                {
                    isBottom = false;
                }
            }
            else
            {
                isBottom = false;
            }

            //滚动到底部，加载数据
            if (isBottom && e.ExtentHeightChange == 0)
            {
                startNum += onePageNum;
                LoadRecordList();
            }
        }
        #endregion 字段绑定

        #region 方法
        /// <summary>
        /// 页面初始化
        /// </summary>
        public void Init()
        {
            #region 初始化数据
            // Shown on the UI thread before any background work starts.
            ixrovoProgressBar.Visibility = Visibility.Visible;

            // LoadActivityDetail runs on a pool thread and LoadRecordList follows in a
            // continuation. A final continuation hides the bar through the dispatcher. Plain
            // ContinueWith runs even when an earlier step faults, so the records still load and
            // the bar still hides after a failure.
            Task.Factory.StartNew(LoadActivityDetail).ContinueWith(t =>
            {
                LoadRecordList();
            }).ContinueWith(t =>
            {
                this.ucActivityPlanInfo.Dispatcher.Invoke(new Action(() =>
                {
                    this.ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
            #endregion
        }

        /// <summary>
        /// 加载教学活动详情
        /// </summary>
        private void LoadActivityDetail()
        {
            // Queries one activity by the view's WeekActivityId for the current school and user; a
            // missing response or a status other than 1 changes nothing.
            var result = new GetWeekActivityInfoHandler(this.ucActivityPlanInfo.WeekActivityId, ConfigBase.SchoolId, ConfigBase.UserId).GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                this.Activity = JsonHelper.ToObject<WeekActivityInfoModel>(result.Data.ToString());

                // The visibility rules touch controls, so they run on the UI thread through
                // Dispatcher.Invoke, which waits for them to finish.
                this.ucActivityPlanInfo.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (this.Activity != null)
                        {
                            // The courseware button shows when HasCourseware is 1. In grade mode
                            // the cancel button always shows, and the edit button only when
                            // HasCourseware is 0. In class mode the grid shows, plus the score
                            // panel only when a teach note exists and is not yet verified.
                            if (this.Activity.HasCourseware == 1)
                            {
                                this.ucActivityPlanInfo.btnShowCourseware.Visibility = Visibility.Visible;
                            }

                            if (this.ucActivityPlanInfo.IsGrade)
                            {
                                this.ucActivityPlanInfo.btnCancelArrange.Visibility = Visibility.Visible;
                                if (this.Activity.HasCourseware == 0)
                                {
                                    this.ucActivityPlanInfo.btnEdit.Visibility = Visibility.Visible;
                                }
                            }

                            if (this.ucActivityPlanInfo.IsClass)
                            {
                                this.ucActivityPlanInfo.grid.Visibility = Visibility.Visible;
                                if (this.Activity.HasTeachNote && !this.Activity.IsVerify)
                                {
                                    this.ucActivityPlanInfo.bdScore.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }));
            }
        }

        /// <summary>
        /// 加载记录列表
        /// </summary>
        private void LoadRecordList()
        {
            // Copies the page bounds before the request; with startNum 1 and onePageNum 20 the
            // handler receives 1 and 21.
            var startNum = this.startNum;
            var endNum = this.startNum + onePageNum;

            var result = new GetActivityRecordListHandler(this.ucActivityPlanInfo.WeekActivityId, ConfigBase.UserId, startNum, endNum).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<RecordlistModel>>(result.Data.ToString());

                this.ucActivityPlanInfo.Dispatcher.Invoke(new Action(() =>
                {
                    // Cleared on every call, so each loaded page replaces the earlier records
                    // instead of adding to them.
                    this.RecordList.Clear();
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            if (item.PhotoList != null && item.PhotoList.Count > 0)
                            {
                                // Only indices 0 to 5 are copied to ShowPhotoList, so at most six
                                // thumbnails are shown, each stamped with its index in OrderNum
                                // for ShowImageDetailCommand.
                                for (var i = 0; i < item.PhotoList.Count; i++)
                                {
                                    if (i <= 5)
                                    {
                                        var temp = item.PhotoList[i];
                                        temp.OrderNum = i;
                                        item.ShowPhotoList.Add(temp);
                                    }
                                }

                                // For example, with 9 photos six are shown, the overflow flag is
                                // set, and RemainPhotoCount is 9 - 6 = 3; with six or fewer photos
                                // the flag is false.
                                if (item.PhotoList.Count > item.ShowPhotoList.Count)
                                {
                                    item.IsShowRemainPhotoCount = true;
                                    item.RemainPhotoCount = item.PhotoList.Count - item.ShowPhotoList.Count;
                                }
                                else
                                {
                                    item.IsShowRemainPhotoCount = false;
                                }
                            }

                            this.RecordList.Add(item);
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
