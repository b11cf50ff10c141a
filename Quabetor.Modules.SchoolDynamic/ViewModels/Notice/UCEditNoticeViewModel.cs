/*
 * Lets a user create a new school notice or edit an existing one: a title, content, the grades and
 * user types that may see it, and one kind of media chosen by tab (photos, a video, a link or an
 * attachment). The loaded command receives the view, wires its close, tab and drag-and-drop
 * events, then calls Init. Init fills the user-type list, fetches grades on a background task, and
 * only after that loads the notice, passing UI work back through the view's Dispatcher. Photos
 * live in UCUploadPhotoList, whose change handler mirrors each add or remove into the ListBox and
 * keeps OrderNum a gap-free sequence starting at 1; drag reordering goes through the IDropTarget
 * members. The isChanged flag decides whether closing asks for confirmation, and SaveCommand
 * validates, copies selections and media into selectedNotice, and posts it as an add or an update
 * depending on IsNew.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using IxroVo.ShareLibrary.Views;
using IxroVo.ShareLibrary.Views.Upload;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Notice;
using Quabetor.Modules.SchoolDynamic.Views.Notice;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.SchoolDynamic.ViewModels.Notice
{
    /// <summary>
    /// Most members reach the view through ucEditNotice, which stays null until UCEditNoticeLoaded
    /// runs, so that command must execute before any other command or handler. IsNew and, for an
    /// edit, SelectedNotice.NoticeId must already be set at that point, because InitNotice reads
    /// them.
    /// </summary>
    public class UCEditNoticeViewModel : ViewModelBase, IDropTarget
    {
        #region Field

        /// <summary>
        /// Grade choices for the visible range, filled by InitGradeList. An entry with a blank Id
        /// is treated as the "select all" entry by SelectedDicItemCommand, InitNotice and
        /// SaveCommand, and its Id is never sent as a grade.
        /// </summary>
        ObservableCollection<DicModel> gradeList = new ObservableCollection<DicModel>();
        /// <summary>
        /// Fixed user-type choices built by InitUserTypeList; Id "0" is the "select all" entry, and
        /// "1" and "2" are the single types.
        /// </summary>
        ObservableCollection<DicModel> userTypeList = new ObservableCollection<DicModel>();
        /// <summary>
        /// The model that AddNotice or UpdateNotice posts; for an edit it is replaced by the
        /// fetched notice in InitNotice.
        /// </summary>
        AddNoticeModel selectedNotice = new AddNoticeModel();

        ListBox wpImageList;  //图片列表
        IxroVoSprocketProgressBar ixrovoProgressBar; //进度条

        /// <summary>
        /// The view passed in by UCEditNoticeLoaded; all UI access and all Dispatcher calls go
        /// through it.
        /// </summary>
        UCEditNotice ucEditNotice;

        /// <summary>
        /// The host window, taken from the view's Tag and used only to intercept its close.
        /// </summary>
        TemplateWindow templateWindow;
        /// <summary>
        /// Set by any property change on selectedNotice and by picking photos, a video or an
        /// attachment. Nothing in this class clears it, so once it is set,
        /// TemplateWindow_ClickClose asks before every close.
        /// </summary>
        bool isChanged = false;

        public ObservableCollection<DicModel> GradeList
        {
            get { return gradeList; }
            set { gradeList = value; }
        }

        public ObservableCollection<DicModel> UserTypeList
        {
            get { return userTypeList; }
            set { userTypeList = value; }
        }

        public AddNoticeModel SelectedNotice
        {
            get { return selectedNotice; }
            set
            {
                // Assigning an equal model does nothing, so no change event is raised and no
                // further handler is attached.
                if (!selectedNotice.Equals(value))
                {
                    selectedNotice = value;
                    RaisePropertyChanged("SelectedNotice");

                    // The new model gets its own handler, so later edits to it mark the dialog as
                    // changed. The assignment itself does not set isChanged, because the handler
                    // is attached only after the model is already in place.
                    selectedNotice.PropertyChanged += new PropertyChangedEventHandler((sender, e) =>
                    {
                        isChanged = true;
                    });
                }
            }
        }

        bool isNew;

        /// <summary>
        /// InitNotice reads this to choose between fetching a notice and preparing a fresh one, and
        /// SaveCommand reads it to choose add or update, so it must be set before the view loads.
        /// </summary>
        public bool IsNew
        {
            get { return isNew; }
            set
            {
                isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }

        ObservableCollection<UCUploadPhoto> ucUploadPhotoList;

        /// <summary>
        /// 图片信息列表
        /// </summary>
        public ObservableCollection<UCUploadPhoto> UCUploadPhotoList
        {
            get
            {
                // Created on first access, with its change handler attached once. The handler
                // writes to wpImageList and ucEditNotice, so the collection must not change before
                // UCEditNoticeLoaded has found those controls.
                if (ucUploadPhotoList == null)
                {
                    ucUploadPhotoList = new ObservableCollection<UCUploadPhoto>();

                    ucUploadPhotoList.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, e) =>
                    {
                        if (e.NewItems != null && e.NewItems.Count > 0)
                        {
                            foreach (object item in e.NewItems)
                            {
                                UCUploadPhoto data = item as UCUploadPhoto;
                                // With this subscription, a photo's own remove action reaches
                                // Uc_RemoveImageItem, which removes the photo from this collection
                                // and brings it back through the OldItems branch below.
                                data.RemoveItem += new UCUploadPhoto.RemoveItemHandler(Uc_RemoveImageItem);
                                // OrderNum is taken from the ListBox's item count before the
                                // insert, and the insert goes just before the last ListBox item,
                                // which therefore stays last. If the ListBox starts with one such
                                // item, the first photo gets OrderNum 1 at index 0 and the second
                                // gets OrderNum 2 at index 1, so OrderNum equals index plus one.
                                // This overwrites any OrderNum the control was built with, so
                                // loaded photos are numbered by their position in PhotoList.
                                data.OrderNum = wpImageList.Items.Count;  //设置OrderNum排序值
                                wpImageList.Items.Insert(wpImageList.Items.Count - 1, data);
                            }
                        }

                        if (e.OldItems != null && e.OldItems.Count > 0)
                        {
                            foreach (object item in e.OldItems)
                            {
                                UCUploadPhoto uc = item as UCUploadPhoto;
                                // The control is unhooked so it no longer calls back once removed.
                                // The renumbering below closes the gap the photo leaves: with
                                // OrderNum 1, 2 and 3, removing 2 turns 3 into 2.
                                uc.RemoveItem -= new UCUploadPhoto.RemoveItemHandler(Uc_RemoveImageItem);
                                wpImageList.Items.Remove(uc);

                                //调整剩余项的OrderNum
                               ucUploadPhotoList.Where(s => s.OrderNum > uc.OrderNum).ToList().ForEach(s => s.OrderNum--);
                            }
                        }

                        // The "no photo" border is also the drop target for files dragged in from
                        // outside; it is hidden once any photo exists and shown again when the
                        // last photo is removed.
                        if (ucUploadPhotoList.Count > 0)
                        {
                            ucEditNotice.bdNoPhoto.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            ucEditNotice.bdNoPhoto.Visibility = System.Windows.Visibility.Visible;
                        }
                    });
                }

                return ucUploadPhotoList;
            }
        }

        UCUploadVideo ucUploadVideoView;  //视频

        /// <summary>
        /// 上传视频控件
        /// </summary>
        public UCUploadVideo UCUploadVideoView
        {
            get { return ucUploadVideoView; }
            set
            {
                ucUploadVideoView = value;
                RaisePropertyChanged("UCUploadVideoView");

                // Making the control the border's child puts it on screen, and assigning null
                // clears the border and brings the "no video" placeholder back. The remove and
                // upload-finished events route back here, so the notice's VideoInfo follows the
                // control.
                ucEditNotice.bdVideo.Child = ucUploadVideoView;

                if (ucUploadVideoView != null)
                {
                    ucEditNotice.bdNoVideo.Visibility = System.Windows.Visibility.Collapsed;
                    ucUploadVideoView.RemoveItem += new UCUploadVideo.RemoveItemHandler(UcUploadVideoView_RemoveItem);
                    ucUploadVideoView.UploadComplated += new UCUploadVideo.UploadComplatedHandler(UcUploadVideoView_UploadComplated);
                }
                else
                {
                    ucEditNotice.bdNoVideo.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        UCUploadAttachment ucUploadAttachmentView;  //附件

        /// <summary>
        /// 上传附件控件
        /// </summary>
        public UCUploadAttachment UCUploadAttachmentView
        {
            get { return ucUploadAttachmentView; }
            set
            {
                ucUploadAttachmentView = value;
                RaisePropertyChanged("UCUploadAttachmentView");

                // Follows the video pattern: the attachment control fills bdAttachment, and its
                // events keep selectedNotice.FileInfo in step with it.
                ucEditNotice.bdAttachment.Child = ucUploadAttachmentView;

                if (ucUploadAttachmentView != null)
                {
                    ucEditNotice.bdAttachment.Visibility = System.Windows.Visibility.Visible;
                    ucEditNotice.bdNoAttachment.Visibility = System.Windows.Visibility.Collapsed;
                    ucUploadAttachmentView.RemoveItem += new UCUploadAttachment.RemoveItemHandler(UCUploadAttachment_RemoveItem);
                    ucUploadAttachmentView.UploadComplated += new UCUploadAttachment.UploadComplatedHandler(UCUploadAttachment_UploadComplated);
                }
                else
                {
                    ucEditNotice.bdNoAttachment.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 加载命令
        /// </summary>
        public ICommand UCEditNoticeLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                 {
                     // The command parameter must be the UCEditNotice view and its Tag must hold
                     // the hosting TemplateWindow; either cast throws if it does not.
                     ucEditNotice = (UCEditNotice)x;

                     // Hooked here because the field's initial model is never passed through the
                     // SelectedNotice setter, which is where later models get this handler.
                     selectedNotice.PropertyChanged += new PropertyChangedEventHandler((sender, e) =>
                     {
                         isChanged = true;
                     });

                     templateWindow = (TemplateWindow)ucEditNotice.Tag;
                     // ClickClose passes a CancelEventArgs, so TemplateWindow_ClickClose can keep
                     // the window open.
                     templateWindow.ClickClose += new System.ComponentModel.CancelEventHandler(TemplateWindow_ClickClose);
                     // Tab changes are watched so the user is warned on leaving a tab whose media
                     // is already filled in.
                     ucEditNotice.tc.SelectionChanged += new SelectionChangedEventHandler(Tc_SelectionChanged);

                     // Each empty-state border accepts files dropped from the file system. Its
                     // DragOver handler decides whether the cursor shows a copy effect, and its
                     // Drop handler passes the files to the matching Select method.
                     ucEditNotice.bdNoPhoto.DragOver += new System.Windows.DragEventHandler(BdNoPhoto_DragOver);
                     ucEditNotice.bdNoPhoto.Drop += new System.Windows.DragEventHandler(BdNoPhoto_Drop);

                     ucEditNotice.bdNoVideo.DragOver += new System.Windows.DragEventHandler(BdNoVideo_DragOver);
                     ucEditNotice.bdNoVideo.Drop += new System.Windows.DragEventHandler(BdNoVideo_Drop);

                     ucEditNotice.bdNoAttachment.DragOver += new System.Windows.DragEventHandler(bdNoAttachment_DragOver);
                     ucEditNotice.bdNoAttachment.Drop += new System.Windows.DragEventHandler(bdNoAttachment_Drop);

                     // These two controls are looked up by name and kept in fields for the photo
                     // collection handler and the save routines.
                     ixrovoProgressBar = ucEditNotice.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;
                     wpImageList = ucEditNotice.FindName("wpImageList") as ListBox;

                     // Init runs last, so every handler and control reference above is in place
                     // before loading starts.
                     Init();
                 });
            }
        }

        void TemplateWindow_ClickClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With no unsaved changes the close goes ahead; with unsaved changes it is cancelled
            // unless the user answers Yes.
            if (isChanged)
            {
                if (IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice),
                            "通知公告尚未保存，您确定要关闭吗?", string.Empty, IxroVoMessageBoxButton.YesNO,
                            IxroVoMessageBoxImage.Warning) != IxroVoMessageBoxResult.Yes)
                {
                    e.Cancel = true;
                }
                else
                {
                    e.Cancel = false;
                }
            }
            else
            {
                e.Cancel = false;
            }
        }

        void Tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from any selector inside the tabs, such as a list or
            // combo box, so only events whose source is a TabControl are acted on. Marking them
            // handled stops them from bubbling further.
            if (e.Source is TabControl)
            {
                if (e.AddedItems.Count > 0) //一次仅保存一种信息，只有再次进入原先有信息的Tab页才可操作
                {
                    TabItem currentTab = e.AddedItems[0] as TabItem;
                    // Tabs are matched by comparing their header text with localized strings in
                    // the application resources. The warning appears when the new tab differs from
                    // one whose media is present, for example moving to the video tab while photos
                    // exist; the tab still changes.
                    if ((currentTab.Header.ToString() != System.Windows.Application.Current.Resources["Image"].ToString() && UCUploadPhotoList.Count > 0) ||
                            (currentTab.Header.ToString() != System.Windows.Application.Current.Resources["Video"].ToString() && UCUploadVideoView != null) ||
                            (currentTab.Header.ToString() != System.Windows.Application.Current.Resources["RelationLink"].ToString() && ucEditNotice.ucUploadLink.HaveContent()))
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), System.Windows.Application.Current.Resources["OnlySaveCurrentType"].ToString(), string.Empty, IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Error);
                    }
                }

                e.Handled = true;
            }
        }

        void Uc_RemoveImageItem(object sender, FileModel removedItem)
        {
            UCUploadPhoto uCUploadPhoto = sender as UCUploadPhoto;

            // Removing the control from the collection runs its change handler, which also takes
            // it out of the ListBox and renumbers the rest; the matching FileModel is removed from
            // the notice separately.
            UCUploadPhotoList.Remove(uCUploadPhoto);
            selectedNotice.PhotoList.Remove(removedItem);
        }
        #endregion

        #region 视频操作
        void UcUploadVideoView_UploadComplated(object sender, FileModel model)
        {
            // A newly picked video is recorded on the notice only once its upload reports
            // completion.
            selectedNotice.VideoInfo = model;
        }

        void UcUploadVideoView_RemoveItem(object sender, FileModel removedItem)
        {
            // Going through the property clears the border and shows the placeholder again.
            UCUploadVideoView = null;
            selectedNotice.VideoInfo = null;
        }
        #endregion

        #region 附件操作
        void UCUploadAttachment_UploadComplated(object sender, FileModel model)
        {
            // As with the video, a new attachment reaches the notice only when its upload
            // completes.
            selectedNotice.FileInfo = model;
        }

        void UCUploadAttachment_RemoveItem(object sender, FileModel removedItem)
        {
            // Going through the property clears the border and brings back the "no attachment"
            // placeholder.
            UCUploadAttachmentView = null;
            selectedNotice.FileInfo = null;
        }
        #endregion

        #region 拖拽显示
        private void BdNoPhoto_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            else
            {
                string[] allfile = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                // Extensions are compared in upper case, so ".jpg" and ".JPG" both pass; a single
                // file of any other type refuses the whole drop.
                if (allfile.All(p => Path.GetExtension(p).ToUpper() == ".JPG" || Path.GetExtension(p).ToUpper() == ".BMP"
                                    || Path.GetExtension(p).ToUpper() == ".PNG" || Path.GetExtension(p).ToUpper() == ".JPEG"))
                {
                    e.Effects = System.Windows.DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
            }
            e.Handled = true;
        }

        private void BdNoPhoto_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                return;
            // The nine-photo limit is checked in SelectPhotos rather than here, so the cursor can
            // show a copy effect for more files than will be accepted.
            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

            SelectPhotos(files);
        }

        private void BdNoVideo_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            else
            {
                string[] allfile = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                // Accepts exactly one file, and only with one of the listed video extensions,
                // compared in upper case.
                if (allfile != null && allfile.Length == 1)
                {
                    if (Path.GetExtension(allfile[0]).ToUpper() == ".AVI" || Path.GetExtension(allfile[0]).ToUpper() == ".MPG"
                        || Path.GetExtension(allfile[0]).ToUpper() == ".3GP" || Path.GetExtension(allfile[0]).ToUpper() == ".MOV"
                        || Path.GetExtension(allfile[0]).ToUpper() == ".FLV" || Path.GetExtension(allfile[0]).ToUpper() == ".MP4"
                        || Path.GetExtension(allfile[0]).ToUpper() == ".WMV")
                    {
                        e.Effects = System.Windows.DragDropEffects.Copy;
                    }
                    else
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
            }
            e.Handled = true;
        }

        private void BdNoVideo_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                return;

            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
            // Only the first path is used; DragOver admits a single file.
            SelectVideo(files[0]);
        }

        private void bdNoAttachment_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
            else
            {
                string[] allfile = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                if (allfile != null && allfile.Length == 1)
                {
                    // Accepts a single file unless it is an executable or has one of the image or
                    // video extensions that the photo and video drops accept.
                    if (Path.GetExtension(allfile[0]).ToUpper() != ".EXE"
                        && Path.GetExtension(allfile[0]).ToUpper() != ".AVI" && Path.GetExtension(allfile[0]).ToUpper() != ".MPG"
                        && Path.GetExtension(allfile[0]).ToUpper() != ".3GP" && Path.GetExtension(allfile[0]).ToUpper() != ".MOV"
                        && Path.GetExtension(allfile[0]).ToUpper() != ".FLV" && Path.GetExtension(allfile[0]).ToUpper() != ".MP4"
                        && Path.GetExtension(allfile[0]).ToUpper() != ".WMV" && Path.GetExtension(allfile[0]).ToUpper() != ".JPG"
                        && Path.GetExtension(allfile[0]).ToUpper() != ".BMP" && Path.GetExtension(allfile[0]).ToUpper() != ".PNG"
                        && Path.GetExtension(allfile[0]).ToUpper() != ".JPEG")
                    {
                        e.Effects = System.Windows.DragDropEffects.Copy;
                    }
                    else
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
            }
            e.Handled = true;
        }

        private void bdNoAttachment_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
                return;

            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
            // As with the video drop, only the first dropped path is used.
            SelectAttachment(files[0]);
        }

        #endregion

        /// <summary>
        /// 界面加载
        /// </summary>
        private void Init()
        {
            // User types are built on the calling thread. The grade request runs as a background
            // task, and InitNotice is chained after it so that an edited notice's grade selection
            // is applied to a list that has already been filled. The continuation runs whether or
            // not the grade task faults, and it runs off the UI thread, which is why InitNotice
            // goes through the Dispatcher.
            try
            {
                InitUserTypeList(); //加载用户类型

                System.Threading.Tasks.Task.Factory.StartNew(InitGradeList).ContinueWith(t =>
                {
                    InitNotice(); //加载通知信息
                });
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 加载过滤用的年级列表
        /// </summary>
        void InitGradeList()
        {
            // This runs on the task started by Init, so the blocking GetWithJWT call does not hold
            // the UI thread. Dispatcher.Invoke is synchronous, so the grades are in the list
            // before the continuation starts InitNotice.
            GetGradeListForFilterHandler getGradeListForFilterHandler = new GetGradeListForFilterHandler(ConfigBase.CurrentYearId, true);
            HttpResponseModel result = getGradeListForFilterHandler.GetWithJWT();
            ucEditNotice.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                {
                    List<DicModel> models = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                    // If the request fails, the list is left as it was; on success it is replaced.
                    // Each grade is tagged "年级" so SelectedDicItemCommand can tell grade entries
                    // from user types, and each starts selected.
                    gradeList.Clear();
                    foreach (DicModel item in models)
                    {
                        item.Tag = "年级";
                        item.IsSelected = true;

                        gradeList.Add(item);
                    }
                }
            }));
        }

        /// <summary>
        /// 加载用户类型列表
        /// </summary>
        void InitUserTypeList()
        {
            // Clearing first stops a repeated Init from duplicating entries. All three entries
            // start selected.
            userTypeList.Clear();

            userTypeList.Add(new DicModel()
            {
                Id = "0",
                DicName = System.Windows.Application.Current.Resources["All"].ToString(),
                Tag = "用户类型",
                IsSelected = true
            });

            userTypeList.Add(new DicModel()
            {
                Id = "1",
                DicName = System.Windows.Application.Current.Resources["Parent"].ToString(),
                Tag = "用户类型",
                IsSelected = true
            });

            userTypeList.Add(new DicModel()
            {
                Id = "2",
                DicName = System.Windows.Application.Current.Resources["Teacher"].ToString(),
                Tag = "用户类型",
                IsSelected = true
            });
        }

        void InitNotice()
        {
            // For an existing notice, the full record is fetched by the NoticeId already on
            // selectedNotice while still on the background thread, then applied on the UI thread.
            if (!isNew)
            {
                GetNoticeForUpdateHandler getNoticeForUpdateHandler = new GetNoticeForUpdateHandler(selectedNotice.NoticeId);
                HttpResponseModel result = getNoticeForUpdateHandler.GetWithJWT();
                ucEditNotice.Dispatcher.Invoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        // Replacing the model through the property attaches the change handler to
                        // the loaded notice, and from here on the loaded instance is the one that
                        // gets saved.
                        SelectedNotice = JsonHelper.ToObject<AddNoticeModel>(result.Data.ToString());

                        //加载年级选择
                        if (selectedNotice.LimitGradeIdList != null && selectedNotice.LimitGradeIdList.Count > 0)
                        {
                            // When the notice has a saved grade list, only the listed grades are
                            // selected, and the blank-Id "all" entry is switched back on only if
                            // every real grade ended up selected. Example: with entries all, g1
                            // and g2, a saved list of [g1, g2] selects all three, while [g1]
                            // leaves g2 and "all" off. A missing or empty saved list selects
                            // everything.
                            foreach (DicModel item in gradeList)
                            {
                                if (selectedNotice.LimitGradeIdList.Contains(item.Id))
                                {
                                    item.IsSelected = true;
                                }
                                else
                                {
                                    item.IsSelected = false;
                                }
                            }

                            if (gradeList.Where(p => !string.IsNullOrWhiteSpace(p.Id)).All(p => p.IsSelected))
                            {
                                gradeList.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Id)).IsSelected = true;
                            }
                        }
                        else
                        {
                            foreach (DicModel item in gradeList)
                            {
                                item.IsSelected = true;
                            }
                        }

                        //加载用户范围
                        if (selectedNotice.LimitUser == 0)
                        {
                            // LimitUser 0 means every user type. Any other value selects only the
                            // entry with the matching Id; for example, 2 selects the Teacher entry
                            // and clears All and Parent.
                            foreach (DicModel item in userTypeList)
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            foreach (DicModel item in userTypeList)
                            {
                                if (item.Id == selectedNotice.LimitUser.ToString())
                                {
                                    item.IsSelected = true;
                                }
                                else
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }

                        //加载图片列表
                        if (selectedNotice.PhotoList != null && selectedNotice.PhotoList.Count > 0)
                        {
                            // Each kind of media present on the loaded notice selects its own tab
                            // and rebuilds its control. Photos added here pass through the
                            // collection handler, which numbers them in PhotoList order.
                            ucEditNotice.tiPhoto.IsSelected = true;

                            foreach (FileModel item in selectedNotice.PhotoList)
                            {
                                UCUploadPhoto uc = new UCUploadPhoto(item);
                                UCUploadPhotoList.Add(uc);
                            }
                        }

                        //加载视频
                        if (selectedNotice.VideoInfo != null)
                        {
                            ucEditNotice.tiVideo.IsSelected = true;

                            UCUploadVideoView = new UCUploadVideo(selectedNotice.VideoInfo);
                        }

                        //加载链接
                        if (selectedNotice.Link != null)
                        {
                            ucEditNotice.tiLink.IsSelected = true;
                            // The link has no separate control property; the view's link control
                            // loads the FileModel directly.
                            ucEditNotice.ucUploadLink.LoadData(selectedNotice.Link);
                        }

                        //加载附件
                        if (selectedNotice.FileInfo != null)
                        {
                            ucEditNotice.tiAttachment.IsSelected = true;

                            UCUploadAttachmentView = new UCUploadAttachment(selectedNotice.FileInfo);
                        }
                    }
                }));
            }
            else
            {
                // A new notice gets a fresh GUID and the current school; nothing is fetched from
                // the server.
                selectedNotice.NoticeId = Guid.NewGuid().ToString();
                selectedNotice.SchoolId = ConfigBase.SchoolId;
                selectedNotice.IsAllowComment = 1;//默认允许评论
            }
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="files"></param>
        void SelectPhotos(string[] files)
        {
            // The limit of nine counts the photos already present plus the new batch, and if the
            // total would exceed it, none of the batch is added. With 7 photos and 3 new files the
            // total is 10, so the message shows and the list stays at 7.
            if (UCUploadPhotoList.Count + files.Length > 9)
            {
                IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), System.Windows.Application.Current.Resources["AddImageMaxNum"].ToString());
                return;
            }

            for (int i = 0; i < files.Length; i++)
            {
                // Each file becomes an upload control, and adding it runs the collection handler,
                // which numbers it and places it in the ListBox.
                isChanged = true;
                UCUploadPhoto item = new UCUploadPhoto(files[i]);
                UCUploadPhotoList.Add(item);
            }
        }

        /// <summary>
        /// 选择视频
        /// </summary>
        /// <param name="file"></param>
        void SelectVideo(string file)
        {
            isChanged = true;
            // A new pick replaces the current video control through the property setter, which
            // swaps it into the border and hooks its events.
            UCUploadVideo ucUploadVideo = new UCUploadVideo(file);
            UCUploadVideoView = ucUploadVideo;
        }

        void SelectAttachment(string file)
        {
            isChanged = true;
            // As with the video, the new attachment control replaces any previous one.
            UCUploadAttachment attachment = new UCUploadAttachment(file);
            UCUploadAttachmentView = attachment;
        }

        void AddNotice()
        {
            // The progress bar stays visible during the asynchronous post and is hidden in the
            // callback on the UI thread, whether or not the save succeeded.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            AddNoticeHandler addNoticeHandler = new AddNoticeHandler();
            addNoticeHandler.PostWithJWTAsync(selectedNotice, (HttpResponseModel result1) =>
            {
                ucEditNotice.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool addSuccess = false;
                    // Success needs both a Success status and a Data value that converts to true.
                    // A null result, or a null Data, counts as failure and shows the failure
                    // message instead of closing.
                    if (result1 != null && result1.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        addSuccess = Convert.ToBoolean(result1.Data);
                    }
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    if (addSuccess)
                    {
                        // The view closes only after the server has confirmed the save.
                        ucEditNotice.OnClosed();
                    }
                    else
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), System.Windows.Application.Current.Resources["SaveNoticeFail"].ToString());
                    }
                }));
            });
        }

        void UpdateNotice()
        {
            // Works like AddNotice but posts through the update handler; used when IsNew is false.
            ixrovoProgressBar.Visibility = System.Windows.Visibility.Visible;
            UpdateNoticeHandler updateNoticeHandler = new UpdateNoticeHandler();
            updateNoticeHandler.PostWithJWTAsync(selectedNotice, (HttpResponseModel result1) =>
            {
                ucEditNotice.Dispatcher.BeginInvoke(new Action(() =>
                {
                    bool updateSuccess = false;
                    if (result1 != null && result1.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        updateSuccess = Convert.ToBoolean(result1.Data);
                    }
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    if (updateSuccess)
                    {
                        ucEditNotice.OnClosed();
                    }
                    else
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), System.Windows.Application.Current.Resources["SaveNoticeFail"].ToString());
                    }
                }));
            });
        }

        #region 提交命令

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // Checks run in a fixed order and stop at the first failure with a message: title,
                // content, at least one grade, at least one user type, then any upload still
                // running on the selected media tab. Selections are written onto selectedNotice as
                // each check passes, so a later failure leaves the earlier ones already copied.
                // Only after every check passes does it post, through AddNotice for a new notice
                // or UpdateNotice otherwise.
                return new RelayCommand(() =>
                {
                    if (string.IsNullOrWhiteSpace(selectedNotice.Title))
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请输入通知标题");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(selectedNotice.Content))
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请输入通知内容");
                        return;
                    }

                    //获取可见范围
                    IEnumerable<DicModel> items = gradeList.Where(p => !string.IsNullOrWhiteSpace(p.Id) && p.IsSelected);
                    // Only grades with a real Id are sent and the blank-Id "all" entry is skipped,
                    // so choosing "all" sends every individual grade Id.
                    if (items != null && items.Count() > 0)
                    {
                        selectedNotice.LimitGradeIdList = items.Select(p => p.Id).ToList();
                    }
                    else
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请至少选择一个可见范围");
                        return;
                    }

                    //获取可见用户类型
                    DicModel item1 = userTypeList.FirstOrDefault(p => p.Id != "0" && p.IsSelected);
                    if (item1 != null)
                    {
                        // When the "all" entry (Id "0") is selected, LimitUser is 0; otherwise it
                        // is the Id of the first selected single type, so Parent alone gives 1 and
                        // Teacher alone gives 2. At least one single type must be selected even
                        // when "all" is on.
                        selectedNotice.LimitUser = userTypeList.FirstOrDefault(p => p.Id == "0").IsSelected == true ? 0 : int.Parse(item1.Id);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请至少选择一个可见对象");
                        return;
                    }

                    //设置AdderId
                    selectedNotice.AdderId = ConfigBase.UserId;

                    // Photos are collected only when the photo tab is selected, and saving waits
                    // until no photo is still uploading. PhotoList is rebuilt from the controls,
                    // with each control's OrderNum copied into its FileModel so that drag
                    // reordering reaches the server.
                    if (ucEditNotice.tiPhoto.IsSelected && UCUploadPhotoList.Count > 0)
                    {
                        //判断是否有正在上传的照片
                        if (UCUploadPhotoList.Any(p => p.UploadStatus == E_Upload_Status.上传中))
                        {
                            IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请等待图片上传完成");
                            return;
                        }

                        if (selectedNotice.PhotoList == null)
                        {
                            selectedNotice.PhotoList = new List<FileModel>();
                        }
                        else
                        {
                            selectedNotice.PhotoList.Clear();
                        }

                        foreach (UCUploadPhoto item in ucUploadPhotoList)
                        {
                            item.PhotoModel.OrderNum = item.OrderNum;  //设置图片OrderNum
                            selectedNotice.PhotoList.Add(item.PhotoModel);
                        }
                    }

                    // The video is not copied here because VideoInfo was set when its upload
                    // completed; only an upload still running on the selected tab blocks saving.
                    if (ucEditNotice.tiVideo.IsSelected && UCUploadVideoView != null && UCUploadVideoView.UploadStatus == E_Upload_Status.上传中)  //判断视频是否正在上传
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请等待视频上传完成");
                        return;
                    }

                    if (ucEditNotice.tiLink.IsSelected && ucEditNotice.ucUploadLink.HaveContent())  //判断是否有内容
                    {
                        if (ucEditNotice.ucUploadLink.UploadStatus == E_Upload_Status.上传中)
                        {
                            IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请等待链接图片上传完成");
                            return;
                        }

                        // The link is stored as a FileModel with a new Id, the uploaded image path
                        // as thumbnail, the title as file name and the link as file path; OrderNum
                        // 1 and FileType 2 are fixed values.
                        FileModel file = new FileModel()
                        {
                            Id = Guid.NewGuid().ToString(),
                            Thumbnail = ucEditNotice.ucUploadLink.SavePath,
                            FileName = ucEditNotice.ucUploadLink.GetTitle(),
                            FilePath = ucEditNotice.ucUploadLink.GetLink(),
                            OrderNum = 1,
                            FileType = 2
                        };
                        selectedNotice.Link = file;
                    }


                    // As with the video, FileInfo was set when the upload completed; only an
                    // unfinished upload on the selected tab blocks saving.
                    if (ucEditNotice.tiAttachment.IsSelected && UCUploadAttachmentView != null && UCUploadAttachmentView.UploadStatus == E_Upload_Status.上传中)  //判断附件是否正在上传
                    {
                        IxroVoMessageBox.Show(System.Windows.Window.GetWindow(ucEditNotice), "请等待附件上传完成");
                        return;
                    }


                    // Media fields belonging to tabs that are not selected are left on
                    // selectedNotice unchanged.
                    if (isNew)
                    {
                        AddNotice();
                    }
                    else
                    {
                        UpdateNotice();
                    }
                });
            }
        }
        #endregion

        #region 选择过滤节点
        public ICommand SelectedDicItemCommand
        {
            get
            {
                // dic.IsSelected is read as the entry's current state, and the Tag separates grade
                // entries from user types. In each list, toggling the "all" entry (blank Id for
                // grades, "0" for user types) gives every entry the same state. Selecting a single
                // entry turns "all" on once every single entry is selected, and clearing one turns
                // "all" off. Example: with Parent selected, selecting Teacher also selects All.
                return new RelayCommand<object>((x) =>
                {
                    try
                    {
                        DicModel dic = (DicModel)x;

                        if (dic.Tag == "年级")
                        {
                            if (string.IsNullOrEmpty(dic.Id))
                            {
                                if (dic.IsSelected)
                                {
                                    foreach (DicModel item in gradeList)
                                    {
                                        item.IsSelected = true;
                                    }
                                }
                                else
                                {
                                    foreach (DicModel item in gradeList)
                                    {
                                        item.IsSelected = false;
                                    }
                                }
                            }
                            else
                            {
                                if (dic.IsSelected)
                                {
                                    if (gradeList.Where(p => !string.IsNullOrWhiteSpace(p.Id)).All(p => p.IsSelected))
                                    {
                                        gradeList.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Id)).IsSelected = true;
                                    }
                                }
                                else
                                {
                                    gradeList.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Id)).IsSelected = false;
                                }
                            }
                        }
                        else if (dic.Tag == "用户类型")
                        {
                            if (dic.Id == "0")
                            {
                                if (dic.IsSelected)
                                {
                                    foreach (DicModel item in userTypeList)
                                    {
                                        item.IsSelected = true;
                                    }
                                }
                                else
                                {
                                    foreach (DicModel item in userTypeList)
                                    {
                                        item.IsSelected = false;
                                    }
                                }
                            }
                            else
                            {
                                if (dic.IsSelected)
                                {
                                    if (userTypeList.Where(p => p.Id != "0").All(p => p.IsSelected))
                                    {
                                        userTypeList.FirstOrDefault(p => p.Id == "0").IsSelected = true;
                                    }
                                }
                                else
                                {
                                    userTypeList.FirstOrDefault(p => p.Id == "0").IsSelected = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A parameter that is not a DicModel fails the cast above and ends here,
                        // where it is only logged.
                        LogHelper.Error(ex);
                    }
                });
            }
        }
        #endregion

        #region 获取图片
        /// <summary>
        /// 获取图片
        /// </summary>
        public ICommand SelectImageCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Several images can be picked at once, filtered by ConfigBase.ImageFilter;
                    // the nine-photo limit is applied in SelectPhotos.
                    OpenFileDialog fileDialog = new OpenFileDialog();    //选择图片      
                    fileDialog.Multiselect = true;//可以多选
                    fileDialog.Filter = ConfigBase.ImageFilter;           //过滤文件格式  

                    var result = fileDialog.ShowDialog();
                    // ShowDialog returns true only when the user confirms, so cancelling leaves
                    // everything as it was.
                    if (result.Value)
                    {
                        SelectPhotos(fileDialog.FileNames);
                    }
                });
            }
        }
        #endregion

        #region 获取视频

        /// <summary>
        /// 获取视频
        /// </summary>
        public ICommand SelectVideoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only one video file can be chosen, filtered by ConfigBase.VideoFilter, and
                    // the pick replaces any current video.
                    OpenFileDialog fileDialog = new OpenFileDialog();    //选择视频      
                    fileDialog.Multiselect = false;//单选
                    fileDialog.Filter = ConfigBase.VideoFilter;           //过滤文件格式  

                    var result = fileDialog.ShowDialog();
                    if (result.Value)
                    {
                        SelectVideo(fileDialog.FileName);
                    }
                });
            }
        }

        #endregion

        #region 获取附件

        /// <summary>
        /// 获取附件
        /// </summary>
        public ICommand SelectAttachmentCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog fileDialog = new OpenFileDialog();    //选择附件      
                    fileDialog.Multiselect = false;//单选
                    fileDialog.Filter = "所有文件|*.*";           //过滤文件格式  

                    var result = fileDialog.ShowDialog();
                    if (result.Value)
                    {
                        // Any file type is offered here and an executable is ignored without a
                        // message; unlike the attachment drop, image and video extensions are not
                        // refused.
                        if (Path.GetExtension(fileDialog.FileName).ToUpper() != ".EXE")
                        {
                            SelectAttachment(fileDialog.FileName);
                        }
                    }
                });
            }
        }

        #endregion

        #region IDropTarget接口实现
        void IDropTarget.DragOver(DropInfo dropInfo)
        {
            // Only dragging a photo onto a different photo is accepted, shown as a move with an
            // insert marker; this method sets no effect for any other drag.
            if (dropInfo.Data is UCUploadPhoto && dropInfo.TargetItem is UCUploadPhoto && !dropInfo.Data.Equals(dropInfo.TargetItem))
            {
                dropInfo.Effects = System.Windows.DragDropEffects.Move;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        void IDropTarget.Drop(DropInfo dropInfo)
        {
            int insertIndex = dropInfo.InsertIndex;
            // GetList unwraps a collection view to its source, so items can be removed and
            // inserted by index.
            var destinationList = GetList(dropInfo.TargetCollection);
            var data = ExtractData(dropInfo.Data);

            // When the drag stays inside one control, the dragged items are first removed from
            // their list. Removing an item that sat before the insert point shifts later items
            // left, so the insert index drops by one. Example: photos A, B, C and D with A dragged
            // to insert index 3 (before D): A is removed at index 0, the index becomes 2, and the
            // list ends as B, C, A, D.
            if (dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget)
            {
                var sourceList = GetList(dropInfo.DragInfo.SourceCollection);
                foreach (var o in data)
                {
                    var index = sourceList.IndexOf(o);
                    if (index != -1)
                    {
                        sourceList.RemoveAt(index);

                        if (sourceList == destinationList && index < insertIndex)
                        {
                            --insertIndex;
                        }
                    }
                }
            }

            // The target is the photo whose display position the dragged photo now takes, found
            // by its OrderNum before the insert.
            UCUploadPhoto target = ucUploadPhotoList.FirstOrDefault(p => p.OrderNum == insertIndex + 1);

            // In the example above, the target found is C (OrderNum 3) and A is inserted at index
            // 2. When no photo has OrderNum insertIndex + 1, as when the drop lands past the last
            // photo, target is null and the OrderNum values stay as they were.
            foreach (var o in data)
            {
                destinationList.Insert(insertIndex++, o);
            }

            // Afterwards the OrderNum values are renumbered to match.
            if (target != null)
            {
                // The saved order comes from OrderNum, which SaveCommand copies into each
                // PhotoModel.
                SortOrderNum(dropInfo.Data as UCUploadPhoto, target);
            }
        }

        /// <summary>
        /// Gives source the target's OrderNum and shifts every photo between them by one, keeping
        /// the numbering 1 to n with no gaps or duplicates. Moving A (1) onto C (3) lowers B and C
        /// to 1 and 2 and gives A 3; moving D (4) onto B (2) raises B and C to 3 and 4 and gives D
        /// 2.
        /// </summary>
        private void SortOrderNum(UCUploadPhoto source, UCUploadPhoto target)
        {
            int targetIndex = target.OrderNum - 1;
            int sourceIndex = source.OrderNum - 1;
            // The shifted range leaves out the source and includes the target, so the target moves
            // one step toward the source's old position.
            if (targetIndex > sourceIndex)
            {
                //调整剩余项的OrderNum
                ucUploadPhotoList.Where(s => s.OrderNum <= target.OrderNum && s.OrderNum > source.OrderNum).ToList().ForEach(s => s.OrderNum--);
            }
            else
            {
                ucUploadPhotoList.Where(s => s.OrderNum >= target.OrderNum && s.OrderNum < source.OrderNum).ToList().ForEach(s => s.OrderNum++);
            }
            source.OrderNum = targetIndex + 1;  //注意OrderNum从1开始
        }

        /// <summary>
        /// A string is enumerable as characters, so it is excluded and wrapped like any other
        /// single object; any other enumerable is taken as the set of dragged items.
        /// </summary>
        protected static IEnumerable ExtractData(object data)
        {
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }

            return Enumerable.Repeat(data, 1);
        }

        /// <summary>
        /// A collection view is unwrapped to its source collection; the result is null when neither
        /// that source nor the argument itself is an IList.
        /// </summary>
        protected static IList GetList(IEnumerable enumerable)
        {
            if (enumerable is ICollectionView)
            {
                return ((ICollectionView)enumerable).SourceCollection as IList;
            }
            return enumerable as IList;
        }

        #endregion
    }
}
