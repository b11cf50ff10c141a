/*
 * Drives a comment panel for one activity: it loads the comment count and list from the server,
 * posts new comments and replies, and deletes comments. The Loaded command must run first, because
 * it captures the UCCommentList control, its Tag window and the progress bar that every other
 * member uses. Each write command shows the bar and posts asynchronously. Its callback, run on the
 * control's dispatcher, hides the bar and, on success, reloads through LoadData and reports a
 * change code to the control.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Comment;
using Quabetor.Modules.TeachManage.Views.ActivityPlan;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.ViewModels.ActivityPlan
{
    /// <summary>
    /// ucCommentList模型
    /// </summary>
    public class UCCommentListViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the Loaded command; every command and loader dereferences it, so none of them
        /// work before the control has loaded.
        /// </summary>
        private UCCommentList ucCommentList;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        private TemplateWindow templateWindow;

        /// <summary>
        /// Becomes true only at the end of the LoadData chain, so a Loaded event that arrives
        /// before that finishes captures the controls and loads again.
        /// </summary>
        private bool isLoaded;

        #region 属性

        private int commentNum;

        /// <summary>
        /// 评论数量
        /// </summary>
        public int CommentNum
        {
            get { return commentNum; }
            set
            {
                commentNum = value;
                this.RaisePropertyChanged("CommentNum");
            }
        }

        private ObservableCollection<CommentModel> commentList;

        /// <summary>
        /// 评论列表
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            // Created lazily and never replaced, so views bound to this instance see the changes
            // made by Clear and Add.
            get
            {
                if (commentList == null)
                {
                    commentList = new ObservableCollection<CommentModel>();
                }
                return commentList;
            }
        }

        private string commentContent;

        /// <summary>
        /// 评论内容
        /// </summary>
        public string CommentContent
        {
            get { return commentContent; }
            set
            {
                commentContent = value;
                this.RaisePropertyChanged("CommentContent");
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 控件加载命令
        /// </summary>
        public ICommand UCCommentListLoaded
        {
            get
            {
                // Each get returns a new command object. The parameter must be the UCCommentList,
                // or the cast throws.
                return new RelayCommand<Object>((x) =>
                {
                    if (!isLoaded)
                    {
                        //获得容器、子控件
                        ucCommentList = (UCCommentList) x;
                        // The as cast yields null when Tag is not a TemplateWindow, and the reply
                        // dialog's Owner is then null.
                        templateWindow = ucCommentList.Tag as TemplateWindow;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar) ucCommentList.FindName("ixrovoProgressBar");
                        //加载数据
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 发表评论命令
        /// </summary>
        public ICommand PublishCommentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Blank or whitespace-only text is rejected before any request, with a message
                    // box owned by the control's window.
                    if (string.IsNullOrWhiteSpace(CommentContent))
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucCommentList), "请输入评论内容");
                        return;
                    }
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // Top-level comment: the empty ParentId and empty reply fields mark it as not
                    // a reply, and a fresh GUID becomes its Id.
                    var postModel = new AddCommentModel()
                    {
                        CommentId = Guid.NewGuid().ToString(),
                        ObjectId = ucCommentList.ActivityId,
                        Content = CommentContent,
                        ObjectSenderId = ucCommentList.TeacherId,
                        ParentId = string.Empty,
                        UserId = ConfigBase.UserId,
                        ReplyId = string.Empty,
                        ReplyUserName = string.Empty
                    };
                    AddCommentHandler handler = new AddCommentHandler();
                    handler.PostWithJWTAsync(postModel, (result) =>
                    {
                        // The callback is marshalled onto the control's dispatcher before it
                        // touches the progress bar or reloads.
                        ucCommentList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            // Success needs a non-null result, status 1 and Data that converts to
                            // true. On failure only the bar is hidden and the list stays as it
                            // was.
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                LoadData();
                                // Code 1 reports a new top-level comment; replies send 3, and
                                // deletions send 2 or 4.
                                ucCommentList.OnChangedComment(1);
                            }
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 回复评论命令
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    var model = (CommentModel)x;
                    var wdAddComment = new AddCommentWindow();
                    wdAddComment.Owner = templateWindow;
                    // The reply is posted only when the dialog returns true.
                    if (wdAddComment.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // Replies are kept one level deep. Replying to a top-level comment uses
                        // its CommentId as ParentId, and replying to a reply reuses that reply's
                        // ParentId. ReplyId and ReplyUserName name the sender being answered.
                        var postModel = new AddCommentModel()
                        {
                            CommentId = Guid.NewGuid().ToString(),
                            ObjectId = ucCommentList.ActivityId,
                            Content = wdAddComment.InputContent,
                            ObjectSenderId = ucCommentList.TeacherId,
                            ParentId = string.IsNullOrEmpty(model.ParentId) ? model.CommentId : model.ParentId,
                            UserId = ConfigBase.UserId,
                            ReplyId = model.SenderId,
                            ReplyUserName = model.SenderName
                        };
                        AddCommentHandler handler = new AddCommentHandler();
                        handler.PostWithJWTAsync(postModel, (result) =>
                        {
                            ucCommentList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                {
                                    LoadData();
                                    ucCommentList.OnChangedComment(3);
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 删除评论命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    var model = (CommentModel)x;
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    var postModel = new PubDelModel()
                    {
                        Id = model.CommentId,
                        UserId = ConfigBase.UserId
                    };
                    DelCommentHandler handler = new DelCommentHandler();
                    handler.PostWithJWTAsync(postModel, (result) =>
                    {
                        ucCommentList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                LoadData();
                                // An empty ParentId means a top-level comment was deleted (code
                                // 2); otherwise a reply was deleted (code 4).
                                ucCommentList.OnChangedComment(string.IsNullOrEmpty(model.ParentId) ? 2 : 4);
                            }
                        }));
                    });
                });
            }
        }

        #endregion

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // Three steps run in order: count, then list, then marking the panel loaded and hiding
            // the bar. ContinueWith runs each step even if the previous one threw, so the bar is
            // hidden either way.
            Task.Factory.StartNew(() => LoadCommentNum())
                .ContinueWith(t =>
                {
                    LoadCommentList();
                })
                .ContinueWith(t =>
                {
                    ucCommentList.Dispatcher.Invoke(new Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Collapsed;
                    }));
                });
        }

        /// <summary>
        /// 加载评论数量
        /// </summary>
        private void LoadCommentNum()
        {
            // Runs synchronously on the background task; a failed response leaves CommentNum at
            // its previous value.
            var handler = new GetCommentNumHandler(ucCommentList.ActivityId);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
               ucCommentList.Dispatcher.Invoke(new Action(() =>
               {
                   // Set on the UI thread because CommentNum raises change notifications for bound
                   // views.
                   CommentNum = Convert.ToInt32(result.Data);
               })); 
            }
        }

        /// <summary>
        /// 加载评论列表
        /// </summary>
        private void LoadCommentList()
        {
            var handler = new GetCommentListHandler(ucCommentList.ActivityId, ConfigBase.UserId);
            var result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    // The collection is refilled in place, in the order the server returned. A
                    // failed request skips this block, so the old comments stay shown.
                    var list = result.Data.ToString().ToObject<List<CommentModel>>();
                    CommentList.Clear();
                    foreach (var item in list)
                    {
                        CommentList.Add(item);
                    }
                }));
            }
        }
    }
}
