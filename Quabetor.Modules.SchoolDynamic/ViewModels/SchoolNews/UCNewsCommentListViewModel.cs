/*
 * Shows a paged list of comments on one news item, identified by ObjectId, with AdderId as the
 * publisher id sent with replies. The first Loaded command captures the view, its progress bar and
 * pager, and the TemplateWindow held in the view's Tag. LoadData then fetches the comment count
 * and then the current page on background tasks. Reply and delete post asynchronously and, on
 * success, rerun LoadData without changing the page; page changes reload only the page. ObjectId
 * and AdderId must be set before the view loads, because every request reads them.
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
using Quabetor.Modules.SchoolDynamic.Views.SchoolNews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.SchoolNews
{
    /// <summary>
    /// 校园新闻评论列表ViewModel
    /// </summary>
    public class UCNewsCommentListViewModel : ViewModelBase
    {
        UCNewsCommentList ucNewsCommentList;
        IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Taken from the view's Tag and used as owner of the reply dialog; if Tag holds anything
        /// else it is null and the dialog has no owner.
        /// </summary>
        TemplateWindow templateWindow;
        /// <summary>
        /// True only after the first LoadData finishes; page changes before that are stored but not
        /// fetched.
        /// </summary>
        bool isLoaded = false;
        int currentPageIndex = 1;
        IxroVoPageControl ixrovoPageControl;
        int pageSize = 20;
        int totalCount = 100;
        ObservableCollection<Quabetor.HttpRequest.Models.Comment.CommentModel> commentList;

        #region 属性

        /// <summary>
        /// 新闻评论集合
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            // Created on first access, so bindings get the same instance that LoadCommentList
            // later clears and refills.
            get
            {
                if (commentList == null)
                {
                    commentList = new ObservableCollection<CommentModel>();
                }
                return commentList;
            }
        }

        /// <summary>
        /// 发布者Id
        /// </summary>
        public string AdderId { get; set; }

        /// <summary>
        /// 对象Id
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 单页显示的记录数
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
        /// 新闻评论记录总数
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
        #endregion

        #region 事件

        /// <summary>
        /// 评论列表窗体加载完成事件
        /// </summary>
        public ICommand UCNewsCommentListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Once the first load has finished, a repeated Loaded event does nothing, so
                    // no second PageChanged subscription is added.
                    if (!isLoaded)
                    {
                        ucNewsCommentList = (UCNewsCommentList)x;
                        templateWindow = ucNewsCommentList.Tag as TemplateWindow;
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucNewsCommentList.FindName("ixrovoProgressBar");
                        ixrovoPageControl = (IxroVoPageControl)ucNewsCommentList.FindName("ixrovoPageControl");
                        ixrovoPageControl.PageChanged += new IxroVoPageControl.PageChangedEventHandler(ixrovoPageControl_PageChanged);
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 回复命令
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    CommentModel commentModel = (CommentModel)x;
                    AddCommentWindow addCommentWindow = new AddCommentWindow();
                    addCommentWindow.Owner = templateWindow;
                    if (addCommentWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // Replies stay one level deep. Replying to a top-level comment (empty
                        // ParentId) uses its CommentId as the parent, and replying to a reply
                        // reuses that reply's ParentId. ReplyId and ReplyUserName still name the
                        // person answered, and the new CommentId is a GUID made on the client.
                        AddCommentModel addCommentModel = new AddCommentModel()
                        {
                            CommentId = Guid.NewGuid().ToString(),
                            ObjectId = this.ObjectId,
                            Content = addCommentWindow.InputContent,
                            ObjectSenderId = AdderId,
                            ParentId = string.IsNullOrEmpty(commentModel.ParentId) ? commentModel.CommentId : commentModel.ParentId,
                            UserId = ConfigBase.UserId,
                            ReplyId = commentModel.SenderId,
                            ReplyUserName = commentModel.SenderName
                        };
                        AddNewsCommentHandler commentHandler = new AddNewsCommentHandler();
                        // The callback may run off the UI thread, so it goes through BeginInvoke;
                        // success needs status 1 and Data that converts to true.
                        commentHandler.PostWithJWTAsync(addCommentModel, result =>
                        {
                            ucNewsCommentList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                {
                                    // Reloads the count and the current page; currentPageIndex is
                                    // kept as it is.
                                    LoadData();
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    CommentModel commentModel = (CommentModel)x;
                    // No confirmation is asked; the post starts as soon as the command runs.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    DelNewsCommentHandler commentHandler = new DelNewsCommentHandler();
                    commentHandler.PostWithJWTAsync(commentModel.CommentId, result =>
                    {
                        ucNewsCommentList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                LoadData();
                            }
                        }));
                    });
                });
            }
        }
        #endregion

        void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            currentPageIndex = args.NewPage;
            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                Task.Factory.StartNew(LoadCommentList).ContinueWith(t => ucNewsCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                })));
            }
        }

        void LoadData()
        {
            // The continuations are unconditional, so the list loads even if the count fails, and
            // isLoaded becomes true however the chain ends.
            Task.Factory.StartNew(LoadCommentNum).ContinueWith(t => LoadCommentList()).ContinueWith(t => ucNewsCommentList.Dispatcher.Invoke(new Action(() =>
            {
                isLoaded = true;
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            })));
        }

        /// <summary>
        /// 加载评论记录数
        /// </summary>
        void LoadCommentNum()
        {
            GetNewsCommentNumHandler handler = new GetNewsCommentNumHandler(ObjectId);
            var result = handler.GetWithJWT();
            // On failure TotalCount keeps its old value, which starts as the placeholder 100.
            if (result != null && result.ResponseStatus == 1)
            {
                ucNewsCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }

        /// <summary>
        /// 加载评论列表
        /// </summary>
        void LoadCommentList()
        {
            // 1-based inclusive range: page 2 with pageSize 20 gives start 21 and end 40.
            int start = (currentPageIndex - 1) * pageSize + 1;
            int end = currentPageIndex * pageSize;
            var getCommentListHandler = new GetNewsCommentListHandler(ObjectId, start, end);
            var result = getCommentListHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Deserialization runs inside the Dispatcher call, so a parse error surfaces on
                // the UI thread; on a failed response the list is left unchanged and no message is
                // shown.
                ucNewsCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    var commentList = JsonHelper.ToObject<List<CommentModel>>(result.Data.ToString());
                    CommentList.Clear();
                    foreach (var item in commentList)
                    {
                        CommentList.Add(item);
                    }
                }));
            }
        }
    }
}
