/*
 * Drives a WPF page that creates or edits a picture book. The view's Loaded command captures the
 * named controls. Background tasks then fetch the age/grade list and, when BookId is set, the
 * existing book, and apply the results on the UI thread. Pages live in ImageList, and their
 * OrderNum values are rewritten to match list position after deletes and drag-and-drop reorders.
 * Saving uploads pages that are new or were cut, brightened or rotated, polls a timer until those
 * uploads report completion, then posts the book to an add or update endpoint and closes the view
 * on success. The Loaded command must run before the other commands, since they all use the view
 * it captures.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using IxroVo.ShareLibrary.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.ResourceCenter.Models;
using Quabetor.Modules.ResourceCenter.Views.Drawbook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.ResourceCenter.ViewModels.Drawbook
{
    /// <summary>
    /// 编辑绘本页面 ViewModel
    /// </summary>
    public class UCEditDrawbookViewModel : ViewModelBase, IDropTarget
    {
        #region "属性"

        /// <summary>
        /// The view passed to the Loaded command. It supplies the dispatcher for background results
        /// and the owner window for message boxes and the page editor, so it stays null until that
        /// command has executed.
        /// </summary>
        UCEditDrawbook ucEditDrawbook;

        /// <summary>
        /// 进度条控件
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 绘本图片列表控件
        /// </summary>
        private IxroVoListBox lBoxDrawPage;

        /// <summary>
        /// 绘本页编辑窗口
        /// </summary>
        private EditPictureWindow editPictureWindow;

        /// <summary>
        /// 亮度
        /// </summary>
        private Slider sliderBrightness;

        /// <summary>
        /// 是否正在保存
        /// </summary>
        private bool isSaving;

        /// <summary>
        /// 绘本Id
        /// </summary>
        private string bookId;

        /// <summary>
        /// 绘本Id
        /// </summary>
        public string BookId
        {
            // A null, empty or whitespace value makes the Loaded command treat the page as a new
            // book, and a null or empty value makes Save use the add endpoint instead of update.
            get { return bookId; }
            set
            {
                // No change notification is raised here, so bindings to BookId do not refresh when
                // LoadDrawbook overwrites it.
                bookId = value;
            }
        }

        /// <summary>
        /// 班级Id
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 绘本名称
        /// </summary>
        private string bookName;
        /// <summary>
        /// 绘本名称
        /// </summary>
        public string BookName
        {
            get
            {
                return bookName;
            }
            set
            {
                bookName = value;
                RaisePropertyChanged("BookName");
            }
        }

        /// <summary>
        /// 简介
        /// </summary>
        private string intro;
        /// <summary>
        /// 简介
        /// </summary>
        public string Intro
        {
            get { return intro; }
            set
            {
                intro = value;
                RaisePropertyChanged("Intro");
            }
        }

        /// <summary>
        /// 绘本图片列表
        /// </summary>
        private ObservableCollection<BookPhotoModel> imageList;
        /// <summary>
        /// 绘本图片列表
        /// </summary>
        public ObservableCollection<BookPhotoModel> ImageList
        {
            get
            {
                // Created on first read. The property has no setter, so bindings keep one
                // collection instance, which is cleared and refilled rather than replaced.
                if (imageList == null)
                {
                    imageList = new ObservableCollection<BookPhotoModel>();
                }
                return imageList;
            }
        }

        /// <summary>
        /// 选中的图片
        /// </summary>
        private BookPhotoModel selectedBookPhoto;
        /// <summary>
        /// 选中的图片
        /// </summary>
        public BookPhotoModel SelectedBookPhoto
        {
            get
            {
                return selectedBookPhoto;
            }
            set
            {
                selectedBookPhoto = value;
                RaisePropertyChanged("SelectedBookPhoto");
            }
        }

        /// <summary>
        /// 年龄层列表
        /// </summary>
        private ObservableCollection<DicModel> ageList;
        /// <summary>
        /// 年龄层列表
        /// </summary>
        public ObservableCollection<DicModel> AgeList
        {
            get
            {
                // Lazily created like ImageList; LoadAgeList clears and refills this same
                // instance.
                if (ageList == null)
                {
                    ageList = new ObservableCollection<DicModel>();
                }
                return ageList;
            }
        }

        /// <summary>
        /// 选中的字典项
        /// </summary>
        private DicModel selectedAge;
        /// <summary>
        /// 选中的字典项
        /// </summary>
        public DicModel SelectedAge
        {
            get
            {
                return selectedAge;
            }
            set
            {
                selectedAge = value;
                RaisePropertyChanged("SelectedAge");
            }
        }

        /// <summary>
        /// 加载完成命令
        /// </summary>
        public ICommand UCEditDrawbookLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the getter. The parameter must be
                // the UCEditDrawbook view itself, or the cast throws.
                return new RelayCommand<object>
                   (new Action<object>((x) =>
                   {
                       ucEditDrawbook = (UCEditDrawbook)x;
                       // Controls are found by their XAML names; if an element is renamed,
                       // FindName returns null and the next member access throws.
                       ixrovoProgressBar = (IxroVoSprocketProgressBar)ucEditDrawbook.FindName("ixrovoProgressBar");
                       sliderBrightness = (Slider)ucEditDrawbook.FindName("sliderBrightness");
                       sliderBrightness.ValueChanged += sliderBrightness_ValueChanged;
                       lBoxDrawPage = ((IxroVoListBox)ucEditDrawbook.FindName("lBoxDrawPage"));
                       lBoxDrawPage.MouseDoubleClick += lBoxDrawPage_MouseDoubleClick;

                       // With a BookId the existing book is loaded after the age list; without one
                       // only the age list is fetched.
                       if (!string.IsNullOrWhiteSpace(BookId))
                       {
                           //编辑界面
                           Init();
                       }
                       else
                       {
                           //新增绘本
                           System.Threading.Tasks.Task.Factory.StartNew(LoadAgeList).ContinueWith((t) =>
                           {
                               //防止进度条出不来
                               ucEditDrawbook.Dispatcher.Invoke(new Action(() =>
                               {
                                   // Runs once the load task ends, whether it succeeded or threw,
                                   // because ContinueWith without options runs for any outcome.
                                   ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                               }));
                           });
                       }
                   }));
            }
        }

        /// <summary>
        /// 添加绘本页命令
        /// </summary>
        public ICommand AddDrawPageCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Microsoft.Win32.OpenFileDialog ofg = new Microsoft.Win32.OpenFileDialog();
                    ofg.Multiselect = true;
                    ofg.Filter = ConfigBase.ImageFilter;
                    // ShowDialog returns a nullable bool, and Value is true only when the user
                    // confirmed a selection.
                    if (ofg.ShowDialog().Value)
                    {
                        for (int i = 0; i < ofg.FileNames.Length; i++)
                        {
                            string filePath = ofg.FileNames[i];
                            // Each picked file becomes a page with a fresh GUID id. The page is
                            // flagged IsNew so Save uploads it, and its thumbnail starts as the
                            // local file itself.
                            string id = Guid.NewGuid().ToString();
                            BookPhotoModel model = new BookPhotoModel()
                            {
                                Id = id,
                                ImagePath = filePath,
                                IsNew = true,
                                ThumbnailPath = filePath,
                                OrderNum = ImageList.Count
                            };
                            // OrderNum is read before the Add, so appending two files to three
                            // existing pages numbers them 3 and 4, continuing the 0-based
                            // sequence.
                            ImageList.Add(model);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 保存绘本命令
        /// </summary>     
        public ICommand SaveDrawbookCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Validation happens before isSaving is set, so a rejected save leaves both
                    // Save and Cancel enabled.
                    if (string.IsNullOrWhiteSpace(BookName))
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditDrawbook), "请输入绘本名称！");
                        return;
                    }

                    if (ImageList.Count <= 0)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditDrawbook), "请添加绘本页！");
                        return;
                    }

                    // Set before any upload starts. While it is true, the CanExecute of this
                    // command and CancelCommand return false. Only Save's response callback or its
                    // catch block clears it.
                    isSaving = true;

                    List<DrawbookImageModel> list = new List<DrawbookImageModel>();
                    List<BookPhotoModel> uploadList = new List<BookPhotoModel>();
                    foreach (BookPhotoModel photo in ImageList)
                    {
                        DrawbookImageModel model = new DrawbookImageModel();
                        model.Id = photo.Id;
                        // Pages loaded from the server and left unedited keep their stored path
                        // and are not uploaded again.
                        if (photo.IsCuted || photo.IsBrightnessed || photo.IsRotated || photo.IsNew)
                        {
                            uploadList.Add(photo);
                            // The path returned by Upload goes into the payload. Completion is
                            // tracked separately through UploadComplated, which the timer below
                            // polls.
                            model.ImagePath = photo.Upload(ucEditDrawbook);
                        }
                        else
                        {
                            model.ImagePath = photo.ImagePath;
                        }
                        model.OrderNum = photo.OrderNum;
                        list.Add(model);
                    }

                    if (uploadList.Count > 0)
                    {
                        // A System.Timers.Timer fires every 100 ms by default on a thread-pool
                        // thread. Each tick checks every uploading page, and the tick that finds
                        // them all complete stops the timer and calls Save off the UI thread. This
                        // is why Save applies its result through the dispatcher.
                        Timer time = new Timer();
                        time.Elapsed += new ElapsedEventHandler((sender, e) =>
                        {
                            if (uploadList.All(p => p.UploadComplated))
                            {
                                time.Stop();
                                Save(list);
                            }
                        });
                        time.Start();
                    }
                    else
                    {
                        // When nothing needs uploading, the book is saved straight away on the UI
                        // thread.
                        Save(list);
                    }

                }, () => !isSaving);
            }
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Closes the view with false, so its owner sees a cancelled edit.
                    ucEditDrawbook.OnClosed(false);
                }, () => !isSaving);
            }
        }

        /// <summary>
        /// 绘本页双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lBoxDrawPage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selected page does nothing.
            if (lBoxDrawPage.SelectedItem != null)
            {
                var selectedPhoto = (BookPhotoModel)lBoxDrawPage.SelectedItem;

                editPictureWindow = new EditPictureWindow();
                editPictureWindow.Closed += editPictureWindow_Closed;
                editPictureWindow.Owner = Window.GetWindow(ucEditDrawbook);
                // Show is non-modal, so the editor window appears before its view model is filled
                // below.
                editPictureWindow.Show();

                EditPictureWindowViewModel vm = editPictureWindow.DataContext as EditPictureWindowViewModel;
                // The editor's list receives the pages in the same order, so the index computed
                // below refers to the same page in both lists.
                foreach (BookPhotoModel photo in ImageList)
                {
                    vm.ImageList.Add(photo);
                }
                vm.SelectedBookPhoto = SelectedBookPhoto;
                // IndexOf gives -1 when no page is selected or the selection is not in the list.
                vm.CurrentIndex = vm.ImageList.IndexOf(selectedBookPhoto);
            }
        }

        /// <summary>
        /// 绘本页编辑窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void editPictureWindow_Closed(object sender, EventArgs e)
        {
            // Drops the reference once the editor closes, so a later double-click opens a new
            // window.
            editPictureWindow = null;
        }

        /// <summary>
        /// 图片列表滑块值修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            foreach (BookPhotoModel model in ImageList)
            {
                // The slider value is rounded to the nearest integer, with ties to even (37.6
                // gives 38, 2.5 gives 2). It is then applied to the thumbnail of every page.
                model.SetThumbBrightness(Convert.ToInt32(e.NewValue));
            }
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        private void Init()
        {
            // LoadAgeList fills AgeList through a blocking Dispatcher.Invoke before LoadDrawbook
            // starts. This ensures the book's GradeId is matched against a populated list.
            System.Threading.Tasks.Task.Factory.StartNew(LoadAgeList).ContinueWith((t) =>
            {
                LoadDrawbook();
            }).ContinueWith((t) =>
            {
                //防止进度条出不来
                ucEditDrawbook.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 加载绘本班级层
        /// </summary>
        private void LoadAgeList()
        {
            // Runs on a pool thread. A null result or a status other than 1 leaves AgeList and
            // SelectedAge unchanged.
            HttpResponseModel result = new GetDrawbookGradesHandler().GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                // The response data is turned back into a string and deserialized into dictionary
                // entries.
                List<DicModel> list = result.Data.ToString().ToObject<List<DicModel>>();

                //在UI线程直接操作
                ucEditDrawbook.Dispatcher.Invoke(new Action(() =>
                {
                    AgeList.Clear();
                    foreach (var model in list)
                    {
                        AgeList.Add(model);
                    }

                    if (AgeList.Count > 0)
                    {
                        // Defaults to the first entry so Save has a grade even if the user never
                        // picks one.
                        SelectedAge = AgeList[0];
                    }
                }));
            }
        }

        /// <summary>
        /// 加载绘本
        /// </summary>
        void LoadDrawbook()
        {
            HttpResponseModel result = new GetSingleDrawbookHandler(BookId).GetWithJWT();

            if (result != null && result.ResponseStatus == 1)
            {
                DrawbookModel model = result.Data.ToString().ToObject<DrawbookModel>();
                // BeginInvoke returns immediately; the book's fields are applied later on the UI
                // thread.
                ucEditDrawbook.Dispatcher.BeginInvoke(new Action(() =>
                {
                    BookId = model.Id;
                    BookName = model.BookName;
                    Intro = model.Intro;
                    GradeId = model.GradeId;
                    // If GradeId matches no entry, the selection made by LoadAgeList is kept (the
                    // first entry, or null if the list is empty).
                    SelectedAge = AgeList.FirstOrDefault(p => p.Id == GradeId) ?? SelectedAge;
                    if (model.ImageList != null)
                    {
                        // Pages are replaced only when the response carries a page list. Loaded
                        // pages are marked not new, so Save resends their paths without uploading
                        // unless they are edited.
                        ImageList.Clear();
                        foreach (DrawbookImageModel image in model.ImageList)
                        {
                            BookPhotoModel photo = new BookPhotoModel();
                            photo.Id = image.Id;
                            photo.ImagePath = image.ImagePath;
                            photo.IsNew = false;
                            photo.OrderNum = image.OrderNum;
                            photo.ThumbnailPath = image.ImagePath;
                            ImageList.Add(photo);
                        }
                    }
                }));
            }
        }


        /// <summary>
        /// 清空绘本页命令
        /// </summary>
        public ICommand ClearFileCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucEditDrawbook), "确定要清空绘本页?",
                        "提示", IxroVoMessageBoxButton.YesNO) == IxroVoMessageBoxResult.Yes)
                    {
                        // No renumbering is needed on an empty list, and pages added afterwards
                        // start again at OrderNum 0.
                        ImageList.Clear();
                    }
                });
            }
        }

        /// <summary>
        /// 删除绘本页命令
        /// </summary>
        public ICommand DeleteFileCommand
        {
            get
            {
                return new RelayCommand<object>
                    (new Action<object>((x) =>
                    {
                        try
                        {
                            // A parameter that is not a BookPhotoModel makes this cast throw. The
                            // catch below handles it by showing a failure message and logging the
                            // exception.
                            BookPhotoModel model = (BookPhotoModel)x;
                            if (IxroVoMessageBox.Show(Window.GetWindow(ucEditDrawbook), "确定要删除绘本页?", "提示", IxroVoMessageBoxButton.YesNO) == IxroVoMessageBoxResult.Yes)
                            {
                                ImageList.Remove(model);
                                // Closes the gap left by the removed page: deleting the middle of
                                // orders 0, 1, 2 leaves 0, 1.
                                SortOrderNum();
                            }
                        }
                        catch (Exception ex)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucEditDrawbook), "删除绘本页失败");
                            LogHelper.Error(ex);
                        }
                    }));
            }
        }

        /// <summary>
        /// 拖动悬浮事件
        /// </summary>
        /// <param name="dropInfo"></param>
        void IDropTarget.DragOver(DropInfo dropInfo)
        {
            // Sets the copy effect and the insertion marker only for acceptable data; otherwise
            // nothing is set here.
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        /// <summary>
        /// 拖动释放事件
        /// </summary>
        /// <param name="dropInfo"></param>      
        void IDropTarget.Drop(DropInfo dropInfo)
        {
            int insertIndex = dropInfo.InsertIndex;
            var destinationList = GetList(dropInfo.TargetCollection);
            var data = ExtractData(dropInfo.Data);

            // Within the same control the dragged items are first removed from their source, so
            // the drop moves them instead of duplicating them.
            if (dropInfo.DragInfo.VisualSource == dropInfo.VisualTarget)
            {
                var sourceList = GetList(dropInfo.DragInfo.SourceCollection);
                foreach (var o in data)
                {
                    var index = sourceList.IndexOf(o);
                    if (index != -1)
                    {
                        sourceList.RemoveAt(index);
                        // Adjust insertIndex if source list is the same as target list and
                        // we are moving an item down the list.
                        if (sourceList == destinationList && index < insertIndex)
                        {
                            // Example: in [A,B,C,D], dragging A (index 0) to insertIndex 3 first
                            // removes A, giving [B,C,D]. Because 0 < 3, insertIndex becomes 2, and
                            // the insert below yields [B,C,A,D].
                            --insertIndex;
                        }
                    }
                }
            }

            foreach (var o in data)
            {
                // Several dragged items are inserted one after another, keeping their drag order.
                destinationList.Insert(insertIndex++, o);
            }

            // OrderNum is rewritten from list position after every drop.
            SortOrderNum();
        }

        /// <summary>
        /// 重新排列绘本页索引
        /// </summary>
        private void SortOrderNum()
        {
            for (int i = 0; i < ImageList.Count; i++)
            {
                ImageList[i].OrderNum = i;
            }
        }

        /// <summary>
        /// 能否接受拖动数据
        /// </summary>
        /// <param name="dropInfo"></param>
        /// <returns></returns>
        protected static bool CanAcceptData(DropInfo dropInfo)
        {
            // A drag within the same collection is accepted whenever that collection resolves to
            // an IList.
            if (dropInfo.DragInfo.SourceCollection == dropInfo.TargetCollection)
            {
                return GetList(dropInfo.TargetCollection) != null;
            }
            else
            {
                // Data dragged from another control whose source is a plain ItemCollection is
                // rejected.
                if (dropInfo.DragInfo.SourceCollection is ItemCollection)
                {
                    return false;
                }
                else
                {
                    // Otherwise the dragged items must fit the target's element type, and the
                    // target must not sit inside the dragged item.
                    return TestCompatibleTypes(dropInfo.TargetCollection, dropInfo.Data) && !IsChildOf(dropInfo.VisualTargetItem, dropInfo.DragInfo.VisualSourceItem);
                }
            }
        }

        /// <summary>
        /// 解析拖动数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected static IEnumerable ExtractData(object data)
        {
            // Strings are excluded because a string is an IEnumerable of characters and would be
            // split into separate items.
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }
            else
            {
                // A single dragged object is wrapped as a one-item sequence so callers can always
                // loop over the result.
                return Enumerable.Repeat(data, 1);
            }
        }

        /// <summary>
        /// 解析列表
        /// </summary>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        protected static IList GetList(IEnumerable enumerable)
        {
            // Collection views are unwrapped to their source collection. The result is null when
            // the collection is not an IList.
            if (enumerable is System.ComponentModel.ICollectionView)
            {
                return ((System.ComponentModel.ICollectionView)enumerable).SourceCollection as IList;
            }
            else
            {
                return enumerable as IList;
            }
        }

        /// <summary>
        /// 是否为子集
        /// </summary>
        /// <param name="targetItem"></param>
        /// <param name="sourceItem"></param>
        /// <returns></returns>
        protected static bool IsChildOf(UIElement targetItem, UIElement sourceItem)
        {
            // Walks upward through the ItemsControls containing the target item and returns true
            // if the source item is one of them.
            for (ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(targetItem); itemsControl != null; itemsControl = ItemsControl.ItemsControlFromItemContainer(itemsControl))
            {
                if (itemsControl == sourceItem)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 能否兼容
        /// </summary>
        /// <param name="target"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        protected static bool TestCompatibleTypes(IEnumerable target, object data)
        {
            // Collects T for each IEnumerable<T> the target implements; for example, an
            // ObservableCollection<BookPhotoModel> yields BookPhotoModel.
            var ienumerableTypes =
                from i in target.GetType().FindInterfaces(
                    (t, _) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>),
                    null)
                select i.GetGenericArguments().Single();

            if (ienumerableTypes.Count() > 0)
            {
                // Target is an ICollection<T> or derived type, check if 
                // an instance of T can be inserted into it.
                var dataType = TypeUtilities.GetCommonBaseClass(ExtractData(data));
                // Accepts the drop when any collected T is assignable from the common base class
                // of the dragged items.
                return ienumerableTypes.Any(t => t.IsAssignableFrom(dataType));
            }
            else
            {
                // If the target is a non-generic IEnumerable, allow the insert
                // and hope for the best.
                return (target is IList);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="list"></param>
        private void Save(List<DrawbookImageModel> list)
        {
            try
            {
                // This GUID is used only when bookId is null, giving a new book its id on the
                // client.
                string id = Guid.NewGuid().ToString();

                AddDrawbookModel model = new AddDrawbookModel();
                model.BookName = BookName;
                model.GradeId = selectedAge.Id;
                model.Id = bookId == null ? id : bookId;
                model.Intro = Intro;
                model.UploaderId = ConfigBase.UserId;
                model.SchoolId = ConfigBase.SchoolId;
                model.ImageList = list;
                if (list.Count > 0)
                {
                    // The first page's path becomes the cover; the save command's page check means
                    // the list is never empty here.
                    model.CoverImg = list[0].ImagePath;
                }

                HttpRequestHandler handler = null;
                // An empty or null bookId posts to the add endpoint; any other value posts to the
                // update endpoint.
                if (string.IsNullOrEmpty(bookId))
                {
                    handler = new AddDrawbookHandler();
                }
                else
                {
                    handler = new UpdateDrawbookHandler();
                }


                handler.PostWithJWTAsync(model, (HttpResponseModel result) =>
                {
                    // The response callback applies its result through the dispatcher so it can
                    // touch the view and the command state.
                    ucEditDrawbook.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Cleared for every response, re-enabling Save and Cancel whether or
                            // not the save succeeded.
                            isSaving = false;
                            if (result != null && result.ResponseStatus == 1)
                            {
                                // The view closes with true only when the response data converts
                                // to true. A false value shows a failure message, and a null
                                // result or a status other than 1 shows nothing.
                                if (Convert.ToBoolean(result.Data))
                                {
                                    ucEditDrawbook.OnClosed(true);
                                }
                                else
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEditDrawbook), "绘本保存失败！");
                            }
                        }));
                });
            }
            catch (Exception ex)
            {
                // If building or posting the request throws, the flag is cleared and the error is
                // logged, and the view stays open.
                isSaving = false;
                LogHelper.Error(ex);
            }
        }

        #endregion
    }
}
