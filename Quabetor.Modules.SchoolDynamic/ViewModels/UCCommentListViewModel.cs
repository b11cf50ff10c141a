/*
 * Backs a paged comment list control. The loaded command captures the control, the window in its
 * Tag, a progress bar and a page control, then fetches the total count followed by the current
 * page of comments. Reply and delete post to the server; on a successful response they rerun the
 * full load so the count and the page refresh together. A page change reloads only the list. HTTP
 * calls run off the UI thread, and changes to bound properties and controls go back through the
 * control's dispatcher. ObjectId and AdderId must be set before loading, because the count, list
 * and reply requests read them.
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
using Quabetor.Modules.SchoolDynamic.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels
{
    /// <summary>
    /// 评论列表vm
    /// </summary>
    public class UCCommentListViewModel:ViewModelBase
    {
        /// <summary>
        /// 属性变量
        /// </summary>
        private UCCommentList ucCommentList = default(UCCommentList);//评论列表

        private IxroVoSprocketProgressBar ixrovoProgressBar = default(IxroVoSprocketProgressBar);//进度条

        private TemplateWindow templateWindow = default(TemplateWindow);//模板

        /// <summary>
        /// Guards the one-time setup in the loaded command and gates page-change reloads; it turns
        /// true only when the first LoadData chain reaches its final step on the UI thread.
        /// </summary>
        private bool isLoaded = false;//是否加载

        private IxroVoPageControl ixrovoPageControl = default(IxroVoPageControl);//分页控件

        /// <summary>
        /// Page number taken from the page control and multiplied by pageSize in LoadCommentList to
        /// get the skip count; starting at 0 means the first load fetches from the first record.
        /// </summary>
        private int currentPageIndex = 0;//当前页码

        /// <summary>
        /// 属性
        /// </summary>
        public ObservableCollection<CommentModel> CommentList
        {
            get
            {
                // Created on first read, so bindings and LoadCommentList share one non-null
                // collection from then on.
                if (commentList == null)
                {
                    commentList = new ObservableCollection<CommentModel>();
                }
                return commentList;
            }
        }
        private ObservableCollection<CommentModel> commentList;

        public string AdderId { get; set; }//作品添加人id

        public string ObjectId { get; set; }//留言id

        public int PageSize//每页显示信息数

        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                this.RaisePropertyChanged("PageSize");
            }
        }
        /// <summary>
        /// LoadCommentList reads this field directly, not the property, when it builds the request.
        /// </summary>
        private int pageSize = 20;//每页显示信息数
        public int TotalCount//总数
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// Holds 100 until LoadCommentNum overwrites it with the server's count.
        /// </summary>
        private int totalCount = 100;//总数
        

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand UCCommentListLoaded
        {
            get
            {
                // A new command object is returned on every read; the parameter is cast to
                // UCCommentList, so the binding must pass the control itself.
                return new RelayCommand<object>((x) =>
                {
                    if (!isLoaded)
                    {
                        ucCommentList = (UCCommentList)x;
                        // With "as", a Tag that is not a TemplateWindow leaves this null, and
                        // reply dialogs then open with no owner.
                        templateWindow = ucCommentList.Tag as TemplateWindow;

                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucCommentList.FindName("ixrovoProgressBar");
                        ixrovoPageControl = (IxroVoPageControl)ucCommentList.FindName("ixrovoPageControl");
                        // Subscribed before LoadData, so page changes are seen at once, but they
                        // trigger a reload only after isLoaded turns true.
                        ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;

                        LoadData();
                    }
                });
            }
        }
        /// <summary>
        /// 回复
        /// </summary>
        public ICommand ReplyCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the comment being replied to; its ids decide where the new
                    // reply attaches.
                    CommentModel commentModel = (CommentModel)x;

                    AddCommentWindow addCommentWindow = new AddCommentWindow();
                    addCommentWindow.Owner = templateWindow;
                    // ShowDialog returns bool?, and only a true result sends the reply.
                    if (addCommentWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        // ParentId keeps replies one level deep. Replying to a top-level comment
                        // C1 (empty ParentId) gives ParentId C1. Replying to a reply whose
                        // ParentId is C1 also gives C1, while ReplyId and ReplyUserName name that
                        // reply's sender.
                        AddCommentModel addCommentModel = new AddCommentModel()
                        {
                            CommentId = Guid.NewGuid().ToString(),
                            ObjectId = ObjectId,//留言id
                            Content = addCommentWindow.InputContent,
                            ObjectSenderId = AdderId,//作品添加人id
                            ParentId = string.IsNullOrEmpty(commentModel.ParentId) ? commentModel.CommentId : commentModel.ParentId,//存在父id用父id，不存在就用第一级评论id
                            UserId = ConfigBase.UserId,//当前评论人

                            ReplyId = commentModel.SenderId,//被评论人
                            ReplyUserName = commentModel.SenderName//被评论人名称
                        };

                        AddCommentHandler addCommentHandler = new AddCommentHandler();
                        // The result is handled through the control's dispatcher before the
                        // progress bar is touched or the list reloaded.
                        addCommentHandler.PostWithJWTAsync(addCommentModel, (HttpResponseModel result) =>
                        {
                            ucCommentList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;

                                // Success needs a non-null response, status 1 and Data converting
                                // to true; any other outcome just hides the bar and leaves the
                                // list as it is.
                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                {
                                    LoadData();//评论总数变化
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    CommentModel commentModel = (CommentModel)x;

                    // Unlike reply, no dialog is shown; the request carries only the comment id
                    // and the current user id.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    PubDelModel pubDelModel = new PubDelModel()
                    {
                        Id = commentModel.CommentId,
                        UserId = ConfigBase.UserId
                    };

                    DelCommentHandler delCommentHandler = new DelCommentHandler();
                    delCommentHandler.PostWithJWTAsync(pubDelModel, (HttpResponseModel result) =>
                    {
                        ucCommentList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;

                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                LoadData();//评论总数变化
                            }
                        }));
                    });
                });
            }
        }

        //分页事件
        private void ixrovoPageControl_PageChanged(object sender, IxroVo.ControlLibrary.PageChangedEventArgs args)
        {
            // Stored even before the first load finishes, so a LoadCommentList still pending in
            // the first LoadData chain fetches this page.
            currentPageIndex = args.NewPage;//当前页码

            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                // Reloads just the list, not the total count; the continuation hides the bar
                // whether or not the load succeeded.
                Task.Factory.StartNew(() =>
                {
                    LoadCommentList();
                }).ContinueWith((t) =>
                {
                    ucCommentList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                    }));
                });
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            //加载评论数
            Task.Factory.StartNew(() =>
            {
                // Runs count, then page, then the UI-thread finish, strictly in sequence on pool
                // threads. ContinueWith with no options runs each step even if the previous one
                // threw, so isLoaded is set and the bar hidden in every case. LoadData never shows
                // the bar itself; reply and delete make it visible before calling.
                LoadCommentNum();
            }).ContinueWith((t) =>
            {
                //加载留言列表
                LoadCommentList();
            }).ContinueWith((t) =>
            {
                // Invoke blocks the pool thread until the UI thread has run this final step.
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    //加载完毕
                    isLoaded = true;

                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));

            });
        }

        /// <summary>
        /// 加载评论数
        /// </summary>
        private void LoadCommentNum()
        {
            GetCommentNumHandler commentNumHandler = new GetCommentNumHandler(ObjectId);
            // A blocking GET, acceptable here because it runs on a pool thread started by
            // LoadData.
            HttpResponseModel result = commentNumHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    // Set on the UI thread because the setter raises PropertyChanged for bound
                    // controls.
                    TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }

        /// <summary>
        /// 加载评论列表
        /// </summary>
        private void LoadCommentList()
        {
            // Skip count is page index times page size: page index 2 with the default 20 gives 40,
            // so records 41 to 60 are requested.
            int skipCount = (currentPageIndex) * pageSize;

            GetCommentListByPageHandler commentListByPageHandler = new GetCommentListByPageHandler(ObjectId, ConfigBase.UserId, skipCount, pageSize);
            HttpResponseModel result = commentListByPageHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucCommentList.Dispatcher.Invoke(new Action(() =>
                {
                    // The parsed page replaces the contents in place by clearing and then adding
                    // item by item, so bound views keep the same collection instance.
                    List<CommentModel> list = JsonHelper.ToObject<List<CommentModel>>(result.Data.ToString());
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
