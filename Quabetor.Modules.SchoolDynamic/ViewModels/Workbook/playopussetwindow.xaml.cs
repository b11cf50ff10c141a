/*
 * Drives a window that plays a set of works as a book. The load command captures the window and
 * its shade border, then Mode picks one of two fetch routes: by workbook, keyed by
 * WorkbookInfo.BookId, or by student, keyed by YearId and StudentId. Each route shows the shade
 * and requests a file list asynchronously, then passes it to LoadPages on the dispatcher, which
 * turns each file into an OSPageModel. ShowPages then adds one page control per model to the
 * window's bookViewer and jumps to the sheet for CurrentPage. Mode, the ids and CurrentPage must
 * be set before the load command runs.
 */
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Workbook;
using Quabetor.Modules.SchoolDynamic.Models;
using Quabetor.Modules.SchoolDynamic.Workbook;
using Quabetor.Modules.SchoolDynamic.Views.Workbook;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Workbook
{
    /// <summary>
    /// 播放作品集vm
    /// </summary>
    public class PlayOpusSetWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// 属性变量
        /// </summary>
        private PlayOpusSetWindow playOpusSetWindow = default(PlayOpusSetWindow);//播放窗体

        /// <summary>
        /// Overlay shown while a request is in flight; only ShowPages hides it, which happens only
        /// after a successful response reaches LoadPages.
        /// </summary>
        private Border shadeBorder = default(Border);

        /// <summary>
        /// 属性
        /// </summary>
        public OSPageModel CurrentPage//当前页面的点击页面
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                this.RaisePropertyChanged("CurrentPage");
            }
        }
        /// <summary>
        /// Set from outside before loading; ShowPages reads its PageIndex to choose the opening
        /// sheet.
        /// </summary>
        private OSPageModel currentPage = default(OSPageModel);

        public ObservableCollection<OSPageModel> PageList//页面列表
        {
            get { return pageList; }
            set { pageList = value; }
        }
        /// <summary>
        /// Refilled by ShowPages in the same order the page controls are added, so each model's
        /// PageIndex equals its position here.
        /// </summary>
        private ObservableCollection<OSPageModel> pageList = new ObservableCollection<OSPageModel>();

        /// <summary>
        /// 作品集信息
        /// </summary>
        public WorkbookInfoModel WorkbookInfo
        {
            get { return workbookInfo; }
            set
            {
                workbookInfo = value;
                this.RaisePropertyChanged("WorkbookInfo");
            }
        }
        /// <summary>
        /// Starts as an empty instance rather than null; LoadWorkbookInfo reads its BookId.
        /// </summary>
        private WorkbookInfoModel workbookInfo = new WorkbookInfoModel();

        public BrowserMode Mode//播放模式
        {
            get;
            set;
        }

        public string YearId//学年id
        {
            get;
            set;
        }

        public string StudentId//学生ID
        {
            get;
            set;
        }

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand PlayOpusSetWindowLoadCommand
        {
            get
            {
                // The parameter must be the PlayOpusSetWindow itself. The two 按作品集 modes go to
                // LoadWorkbookInfo, and every other mode goes to LoadStudentWorkbookInfo.
                return new RelayCommand<object>((x) =>
                {
                    playOpusSetWindow = (PlayOpusSetWindow)x;
                    shadeBorder = (Border)playOpusSetWindow.FindName("shadeBorder");

                    if (Mode == BrowserMode.按作品集查看优秀 || Mode == BrowserMode.按作品集查看所有)
                    {
                        LoadWorkbookInfo();
                    }
                    else
                    {
                        LoadStudentWorkbookInfo();
                    }
                });
            }
        }

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Closes the window captured by the load command, so it depends on that
                    // command having run.
                    playOpusSetWindow.Close();
                });
            }
        }

        /// <summary>
        /// 作品集优秀作品只能加载作品集路线
        /// 加载作品集信息
        /// </summary>
        private void LoadWorkbookInfo()
        {
            //遮罩显示
            shadeBorder.Visibility = Visibility.Visible;

            #region httprequest
            // Each of the two modes routed here picks its own handler, both keyed by the
            // workbook's BookId.
            HttpRequestHandler httpRequestHandler = null;
            switch (Mode)
            {
                case BrowserMode.按作品集查看所有:
                    httpRequestHandler = new GetWorkbookInfoHandler(workbookInfo.BookId);
                    break;
                case BrowserMode.按作品集查看优秀:
                    httpRequestHandler = new GetExcellentWorkbookInfoHandler(workbookInfo.BookId);
                    break;
            }

            httpRequestHandler.GetWithJWTAsync((HttpResponseModel result) =>
            {
                playOpusSetWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == 1)
                    {
                        // The response is a whole workbook object; only its FileList is passed on,
                        // and WorkbookInfo itself is not updated.
                        WorkbookInfoModel workbookInfoModel = JsonHelper.ToObject<WorkbookInfoModel>(result.Data.ToString());

                        LoadPages(workbookInfoModel.FileList);
                    }

                }));
            });
            #endregion
        }

        /// <summary>
        /// 加载学生作品集作品
        /// </summary>
        private void LoadStudentWorkbookInfo()
        {
            //遮罩显示
            shadeBorder.Visibility = Visibility.Visible;

            #region httprequest
            // Only the two 按学生 modes select a handler here, both keyed by YearId and StudentId.
            HttpRequestHandler httpRequestHandler = null;
            switch (Mode)
            {
                case BrowserMode.按学生查看所有:
                    httpRequestHandler = new GetStudentFileListHandler(YearId, StudentId);
                    break;

                case BrowserMode.按学生查看优秀:
                    httpRequestHandler = new GetStudentExcellentFileListHandler(YearId, StudentId);
                    break;
            }

            httpRequestHandler.GetWithJWTAsync((HttpResponseModel result) =>
            {
                playOpusSetWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Here Data is a bare file list, unlike the workbook route, where the list
                    // sits inside a workbook object.
                    if (result != null && result.ResponseStatus == 1)
                    {
                        //作品集信息
                        List<WorkbookFileModel> fileList = JsonHelper.ToObject<List<WorkbookFileModel>>(result.Data.ToString());

                        //加载现有页面
                        LoadPages(fileList);
                    }
                }));
            });
            #endregion
        }

        /// <summary>
        /// 加载页面信息
        /// </summary>
        /// <param name="list"></param>
        private void LoadPages(List<WorkbookFileModel> list)
        {
            // A null list still reaches ShowPages as an empty list, which clears PageList and
            // hides the shade.
            List<OSPageModel> pageListInfo = new List<OSPageModel>();

            if (list != null)
            {
                int pageIndex = 0;

                foreach (var item in list)
                {
                    OSPageModel page = new OSPageModel();
                    page.AddDate = item.AddDate;//添加时间
                    if (item.CommentInfo != null)
                    {
                        page.CommentContent = item.CommentInfo.Content;
                        page.CommentId = item.CommentInfo.Id;
                        page.CommentVoicePath = item.CommentInfo.VoicePath;
                        page.VoiceSecond = item.CommentInfo.VoiceSecond;
                        page.CommentTeacherName = item.CommentInfo.TeacherName;
                    }

                    // In workbook modes each page is labelled with the student who made the file;
                    // in student modes it is labelled with the book it belongs to. PageId
                    // therefore holds a student id in one case and a book id in the other.
                    if (Mode == BrowserMode.按作品集查看优秀 || Mode == BrowserMode.按作品集查看所有)
                    {
                        page.CoverImg = item.StudentHeader;//学生头像
                        page.PageId = item.StudentId;
                        page.PageName = item.StudentName;
                    }
                    else
                    {
                        //学生作品集使用作品集图片
                        page.CoverImg = item.BookCoverImg;
                        page.PageId = item.BookId;
                        page.PageName = item.BookName;
                    }

                    // Pages alternate sides by position: file 0 goes Left, file 1 Right, file 2
                    // Left, and so on.
                    page.Location = pageIndex % 2 == 0 ? Locations.Left : Locations.Right;//页面位置
                    page.FileId = item.FileId;//作品Id
                    page.FileIntro = item.FileIntro;//作品简介
                    page.FilePath = item.FilePath;//作品路径
                    page.FileType = item.FileType;//作品类型
                    page.Thumbnail = item.Thumbnail;//作品缩略图路径

                    pageListInfo.Add(page);

                    pageIndex++;
                }
            }

            ShowPages(pageListInfo);//显示页面
        }

        /// <summary>
        /// 将页面信息放到viewer中
        /// </summary>
        /// <param name="list"></param>
        private void ShowPages(List<OSPageModel> list)
        {
            // The opening sheet is (PageIndex - 1) / 2 + 1 with integer division truncating toward
            // zero, so PageIndex 0, 1 and 2 give sheet 1, and 3 and 4 give sheet 2. A null
            // CurrentPage gives sheet 0. Any exception while building pages is logged, and the
            // shade is still hidden afterwards because that step sits outside the try.
            try
            {
                //页面ucpage设置
                int pageIndex = 0;
                PageList.Clear();
                foreach (var item in list)
                {
                    // PageIndex is zero-based and follows the order produced by LoadPages.
                    item.PageIndex = pageIndex;//页码设置

                    //init ucpage
                    UCPage ucPage = new UCPage(item);
                    // Each page control is bound to its own model, and the same model goes into
                    // PageList.
                    ucPage.DataContext = item;
                    playOpusSetWindow.bookViewer.Items.Add(ucPage);

                    //界面信息放到list中
                    PageList.Add(item);

                    pageIndex++;
                }

                //任意位置补一个空白页
                if (PageList.Count % 2 == 1)
                {
                    // An odd page count gets one blank page so the viewer's item count is even: 5
                    // pages become 6 items. The blank page is not added to PageList.
                    UCEmptyPage ucEmptyPage = new UCEmptyPage();
                    playOpusSetWindow.bookViewer.Items.Add(ucEmptyPage);
                    pageIndex++;
                }

                //当前页码跳转
                playOpusSetWindow.bookViewer.CurrentSheetIndex = CurrentPage == null ? 0 : (CurrentPage.PageIndex - 1) / 2 + 1;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            //遮罩不显示
            shadeBorder.Visibility = Visibility.Collapsed;
        }
    }
}
