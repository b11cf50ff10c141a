/*
 * Drives a paged list of school notices in a WPF view. The Loaded command captures the view, its
 * pager and its progress bar. LoadData then fetches the total count and then the current page on
 * background tasks, and each UI update goes back through the view's Dispatcher. Refresh, clearing
 * the search text, closing the editor and paging rerun these fetches from shared state:
 * currentPageIndex, pageSize and SearchContent. Other commands open editor, comment, image and
 * video windows, open links, start attachment downloads, and delete a notice after a password and
 * a confirmation. All commands except the Loaded one assume the view has already been captured.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CacheLib;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Notice;
using Quabetor.Modules.SchoolDynamic.Views;
using Quabetor.Modules.SchoolDynamic.Views.Notice;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Notice
{
    /// <summary>
    /// 公告列表ViewModel
    /// </summary>
    public class UCNoticeListViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by UCNoticeListLoaded; every Dispatcher call and every window Owner lookup goes
        /// through it.
        /// </summary>
        UCNoticeList ucNoticeList;  // 窗体对象
        TemplateWindow templateWindow;
        IxroVoPageControl ixrovoPageControl;
        IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// 1-based page number that LoadNoticeList turns into a row range; refresh and clearing the
        /// search reset it to 1.
        /// </summary>
        int currentPageIndex = 1;
        /// <summary>
        /// Becomes true only when the first LoadData chain finishes; until then page changes are
        /// stored but not fetched.
        /// </summary>
        bool isLoaded = false;
        ObservableCollection<NoticeListModel> noticeList = new ObservableCollection<NoticeListModel>();


        #region 属性

        /// <summary>
        /// 公告列表
        /// </summary>
        public ObservableCollection<NoticeListModel> NoticeList
        {
            get { return noticeList; }
            set { noticeList = value; }
        }

        /// <summary>
        /// Rows per page; LoadNoticeList reads this field directly, so a new value takes effect on
        /// the next fetch.
        /// </summary>
        int pageSize = 10;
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
        /// Placeholder of 100 until LoadNoticeCount replaces it; it keeps its value if the count
        /// request fails.
        /// </summary>
        int totalCount = 100;
        /// <summary>
        /// 公告记录总数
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

        string searchContent = string.Empty;
        /// <summary>
        /// 搜索的字符
        /// </summary>
        public string SearchContent
        {
            get { return searchContent; }
            set
            {
                searchContent = value;
                RaisePropertyChanged("SearchContent");
                // Only clearing the text triggers a reload, back to page 1; non-blank text is just
                // stored and used by the next refresh or page change. It needs ixrovoProgressBar,
                // which is captured in UCNoticeListLoaded.
                if (string.IsNullOrWhiteSpace(searchContent))
                {
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                    // The continuations are unconditional, so LoadNoticeList runs even if
                    // LoadNoticeCount throws, and the bar is hidden even if the list load throws.
                    Task.Factory.StartNew(LoadNoticeCount).ContinueWith(t => LoadNoticeList()).ContinueWith(t => ucNoticeList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    })));
                }
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// 通知列表窗体加载完成事件
        /// </summary>
        public ICommand UCNoticeListLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Once the first load has finished, a repeated Loaded event does nothing, so
                    // no second PageChanged subscription or refetch is added.
                    if (!isLoaded)
                    {
                        ucNoticeList = (UCNoticeList)x;
                        ixrovoPageControl = (IxroVoPageControl)ucNoticeList.FindName("ixrovoPageControl");
                        ixrovoPageControl.PageChanged += new IxroVoPageControl.PageChangedEventHandler(ixrovoPageControl_PageChanged);
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucNoticeList.FindName("ixrovoProgressBar");
                        // LoadData does not show the progress bar itself; it only collapses it
                        // when the chain ends.
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Starts again from the first row under the current search text, then
                    // refetches the count and the page.
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                    Task.Factory.StartNew(LoadNoticeCount).ContinueWith(t => LoadNoticeList()).ContinueWith(t => ucNoticeList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    })));
                });
            }
        }

        /// <summary>
        /// 添加通知命令
        /// </summary>
        public ICommand AddNoticeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The parameterless constructor is used for adding; EditNoticeCommand passes
                    // the NoticeId instead.
                    UCEditNotice ucEditNotice = new UCEditNotice();
                    // The Closed handler reloads the current page and closes templateWindow, so it
                    // is wired before the window is shown.
                    ucEditNotice.Closed += new UCEditNotice.ClosedHandler(ucEditNotice_Closed);

                    templateWindow = new TemplateWindow();
                    templateWindow.Title = Application.Current.Resources["AddNotice"].ToString();
                    templateWindow.Owner = Window.GetWindow(ucNoticeList);
                    templateWindow.AddChild(ucEditNotice);
                    // Shown modelessly, so the list stays usable while editing; ShowCommentCommand
                    // uses ShowDialog instead.
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 修改通知命令
        /// </summary>
        public ICommand EditNoticeCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    NoticeListModel model = (NoticeListModel)x;
                    UCEditNotice ucEditNotice = new UCEditNotice(model.NoticeId);
                    ucEditNotice.Closed += new UCEditNotice.ClosedHandler(ucEditNotice_Closed);

                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "修改通知";
                    templateWindow.Owner = Window.GetWindow(ucNoticeList);
                    templateWindow.AddChild(ucEditNotice);
                    templateWindow.Show();
                });
            }
        }

        /// <summary>
        /// 删除公告的命令
        /// </summary>
        public ICommand DeleteNoticeCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The password is asked first; the confirmation and the deletion run only when
                    // this dialog returns true, and any other result does nothing.
                    Window passwordWindow = new PasswordWindow();
                    passwordWindow.Owner = Window.GetWindow(ucNoticeList);
                    if (passwordWindow.ShowDialog().Value)
                    {
                        // This catch covers only the synchronous part up to starting the task; an
                        // exception inside DelNotice reaches the continuation when t.Result is
                        // read.
                        try
                        {
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), Application.Current.Resources["IsDeleteNotice"].ToString() + "?", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                            {
                                NoticeListModel model = (NoticeListModel)x;
                                // The request carries the notice id and the signed-in user's id
                                // from ConfigBase.
                                PubDelModel delModel = new PubDelModel()
                                {
                                    Id = model.NoticeId,
                                    UserId = ConfigBase.UserId
                                };
                                // DelNotice blocks on the HTTP post, so it runs on a worker thread
                                // and its result is handled back on the UI thread.
                                Task.Factory.StartNew(() => DelNotice(delModel))
                                    .ContinueWith(t => ucNoticeList.Dispatcher.Invoke(new Action(() =>
                                    {
                                        if (t.Result)
                                        {
                                            //已经查看过的不能从列表中移除，只能修改IsDel字段值进行更新UI
                                            if ((model.LimitUser == 1 && model.ViewStudentNum > 0) || (model.LimitUser == 2 && model.ViewTeacherNum > 0))
                                            {
                                                model.IsDel = true;
                                            }
                                            else
                                            {
                                                NoticeList.Remove(model);
                                            }
                                            IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), Application.Current.Resources["DeleteNoticeSuccess"].ToString());
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), Application.Current.Resources["DeleteNoticeFail"].ToString());
                                        }
                                    })));
                            }
                        }
                        catch (Exception ex)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), Application.Current.Resources["DeleteNoticeFail"].ToString());
                            LogHelper.Error(ex);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 查看公告里图片详情的命令
        /// </summary>
        public ICommand ShowImageDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    PubPhotoModel photo = (PubPhotoModel)x;
                    PhotoPlayerWindow playerWindow = new PhotoPlayerWindow();
                    playerWindow.ShowImage(photo.PhotoPath);
                    playerWindow.Owner = Window.GetWindow(ucNoticeList);
                    playerWindow.Show();
                });
            }
        }

        /// <summary>
        /// 查看公告里视频详情的命令
        /// </summary>
        public ICommand ShowVideoDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    PubVideoModel pubVideo = (PubVideoModel)x;
                    VideoPlayerWindow videoPlayerWindow = new VideoPlayerWindow()
                    {
                        Owner = Window.GetWindow(ucNoticeList)
                    };
                    videoPlayerWindow.PlayVideo(pubVideo.Mp4Path);
                    videoPlayerWindow.Show();
                });
            }
        }

        /// <summary>
        /// 查看公告里链接详情的命令
        /// </summary>
        public ICommand ShowLinkDetailCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    Uri linkUri;
                    // Only http or https addresses reach Process.Start, which hands them to the
                    // system's default handler; anything else is ignored without a message.
                    if (TryGetWebUri(((PubLinkModel)x).LinkUrl, out linkUri))
                    {
                        Process.Start(linkUri.AbsoluteUri);
                    }
                });
            }
        }

        /// <summary>
        /// 下载公告里附件的命令
        /// </summary>
        public ICommand DownloadAttachmentCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    PubFileModel pubFile = (PubFileModel)x;
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    // The filter is built as description|pattern from the server path's extension:
                    // a path ending in .pdf gives "*.pdf|*.pdf", and a path with no extension
                    // gives "*|*".
                    saveFileDialog.Filter = "*" + Path.GetExtension(pubFile.FilePath) + "|*" + Path.GetExtension(pubFile.FilePath);
                    saveFileDialog.FileName = pubFile.FileName;
                    if (saveFileDialog.ShowDialog().Value)
                    {
                        // The same Id is used below as the cache key for this download's record.
                        var fileDownload = new FileDownload()
                        {
                            FileId = pubFile.Id,
                            FileName = pubFile.FileName,
                            SaveFilePath = saveFileDialog.FileName,
                            ServerFilePath = pubFile.FilePath
                        };
                        string fileDownloadStr = JsonHelper.ToJson(fileDownload);
                        //下载数据需要保存到本地缓存，否则重启客户端下载进度无法恢复
                        DataCache.SaveCacheData(ConfigBase.DownloadDataDirectory, pubFile.Id, fileDownloadStr, false);
                        // The Messenger broadcast hands the download to whatever receiver is
                        // registered for FileDownload; this view model does no transfer itself.
                        Messenger.Default.Send<FileDownload>(fileDownload);
                        IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), "已开始下载，请到下载列表中查看进度", string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Information);
                    }
                });
            }
        }

        /// <summary>
        /// 显示评论详情的命令
        /// </summary>
        public ICommand ShowCommentCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    NoticeListModel noticeModel = (NoticeListModel)x;
                    UCCommentList ucCommentList = new UCCommentList(noticeModel.NoticeId, noticeModel.AdderId);

                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "评论详情";
                    templateWindow.Owner = Window.GetWindow(ucNoticeList);
                    templateWindow.AddChild(ucCommentList);
                    // Modal, unlike the editor windows, and no reload follows when it closes.
                    templateWindow.ShowDialog();
                });
            }
        }
        #endregion

        /// <summary>
        /// 将链接地址解析为http(s)地址，没有协议头的按http处理
        /// </summary>
        private static bool TryGetWebUri(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }
            // Trimmed first so surrounding spaces neither break parsing nor hide the scheme.
            url = url.Trim();
            // An absolute http or https address is accepted as it is.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return true;
            }
            uri = null;
            if (url.Contains("://"))
            {
                return false;
            }
            return Uri.TryCreate(Uri.UriSchemeHttp + "://" + url, UriKind.Absolute, out uri) && uri.Scheme == Uri.UriSchemeHttp;
        }

        void ucEditNotice_Closed(object sender)
        {
            // Only the current page is reloaded; TotalCount is not refetched, so the pager keeps
            // its old total after an add.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(LoadNoticeList).ContinueWith(t => ucNoticeList.Dispatcher.Invoke(new Action(() =>
            {
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                // Closes the window opened by AddNoticeCommand or EditNoticeCommand. templateWindow is
                // shared with ShowCommentCommand, so this closes whichever was assigned last.
                templateWindow.Close();
                IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), Application.Current.Resources["SaveNoticeSuccess"].ToString());
            })));
        }

        void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The page is stored even before the first load completes; isLoaded only decides
            // whether to fetch now.
            currentPageIndex = args.NewPage;
            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
                Task.Factory.StartNew(LoadNoticeList).ContinueWith(t => ucNoticeList.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                })));
            }
        }

        void LoadData()
        {
            // Both fetches observe ConfigBase.CancellationToken, but the last continuation does
            // not, so isLoaded is set and the bar hidden even when earlier steps are cancelled or
            // fail.
            Task.Factory.StartNew(LoadNoticeCount, ConfigBase.CancellationToken.Token).ContinueWith(t => LoadNoticeList(), ConfigBase.CancellationToken.Token).ContinueWith(t => ucNoticeList.Dispatcher.Invoke(new Action(() =>
            {
                isLoaded = true;
                ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            })));
        }

        /// <summary>
        /// 加载公告记录数
        /// </summary>
        void LoadNoticeCount()
        {
            GetNoticeNumHandler noticeHandler = new GetNoticeNumHandler(ConfigBase.SchoolId, SearchContent.Trim());
            var result = noticeHandler.GetWithJWT();
            // Status 1 is the success code checked throughout; on any other result TotalCount
            // keeps its previous value.
            if (result != null && result.ResponseStatus == 1)
            {
                // Invoke is synchronous, so TotalCount is set before this method returns and
                // before the chained LoadNoticeList starts.
                ucNoticeList.Dispatcher.Invoke(new Action(() =>
                {
                    TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }
        
        /// <summary>
        /// 加载公告列表
        /// </summary>
        void LoadNoticeList()
        {
            // 1-based inclusive row range: page 3 with pageSize 10 gives start 21 and end 30.
            int start = (currentPageIndex - 1) * pageSize + 1;
            int end = currentPageIndex * pageSize;
            GetNoticeListHandler listHandler = new GetNoticeListHandler(ConfigBase.SchoolId, SearchContent.Trim(), start, end);
            HttpResponseModel result = listHandler.GetWithJWT();
            List<NoticeListModel> lsNotice = null;
            //获取数据成功
            if (result != null && result.ResponseStatus == 1)
            {
                lsNotice = JsonHelper.ToObject<List<NoticeListModel>>(result.Data.ToString());
            }

            ucNoticeList.Dispatcher.Invoke(new Action(() =>
            {
                // lsNotice stays null when the response is missing or its status is not 1; then
                // the old items are kept and an error box is shown.
                if (lsNotice != null)
                {
                    //清空列表
                    NoticeList.Clear();
                    //将数据添加到集合
                    foreach (var item in lsNotice)
                    {
                        // Maps LimitUser to a display label: 0 gives All, 2 gives Teacher, and any
                        // other value gives Parent.
                        item.LimitUserStr = item.LimitUser == 0 ? Application.Current.Resources["All"].ToString() : item.LimitUser == 2 ? Application.Current.Resources["Teacher"].ToString() : Application.Current.Resources["Parent"].ToString();
                        NoticeList.Add(item);
                    }
                    // The ScrollViewer is found by name inside lstNotice's control template, so
                    // each new page starts at the top; the template must contain an element named
                    // scrollViewer.
                    var scroll = ucNoticeList.lstNotice.Template.FindName("scrollViewer", ucNoticeList.lstNotice) as ScrollViewer;
                    scroll.ScrollToTop();
                }
                else
                {
             
                    IxroVoMessageBox.Show(Window.GetWindow(ucNoticeList), Application.Current.Resources["LoadNoticeListFail"].ToString());
                }
            }));
        }

        /// <summary>
        /// Blocks on PostWithJWT and returns true only when the status is 1 and Data converts to
        /// true; a null or failed response gives false.
        /// </summary>
        bool DelNotice(PubDelModel model)
        {
            DelNoticeHandler handler = new DelNoticeHandler();
            var result = handler.PostWithJWT(model);
            var bResult = false;
            if (result != null && result.ResponseStatus == 1)
            {
                bResult = Convert.ToBoolean(result.Data);
            }
            return bResult;
        }
    }
}
