/*
 * Drives a WPF window for editing picture-book pages: stepping through a list of page photos,
 * rotating them by quarter turns, and cropping them with a box that can be dragged and resized but
 * must stay on the displayed image. The window's loaded command finds the template parts (the
 * image, the overlay grids and five thumbs) and wires their drag events, so most other members
 * need it to have run first. A change of photo, a rotation, a restore or a crop first refits the
 * displayed image into the overlay grid with ReCalculateImageSize, then UpadteCutScale resets the
 * crop box, and UpdateClipLayout clips the background around it. OK saves each photo flagged as
 * brightened, cut or rotated; cancel asks before discarding those edits and deletes their edited
 * files.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.Modules.ResourceCenter.Models;
using Quabetor.Modules.ResourceCenter.Views.Drawbook;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
namespace Quabetor.Modules.ResourceCenter.ViewModels.Drawbook
{
    /// <summary>
    /// 图片编辑页面的图片编辑的ViewModel
    /// </summary>
    public class EditPictureWindowViewModel : ViewModelBase
    {
        #region 私有字段
        //绘本图片页面对象
        private EditPictureWindow editPictureWindow;
        private Grid gridSpotlight; //定义放置拖动框的Grid
        private Grid gridBg; //背景图的Grid
        private Grid resizeChrome; //调整图片大小的Grid
        private Thumb thumbDrag; //拖动框中间的拖拽Thumb控件
        private Thumb thumbTopLeft;         //左上角的拖拽Thumb控件 
        private Thumb thumbTopRight;        //右上角的拖拽Thumb控件
        private Thumb thumbBottomLeft;      //左下角的拖拽Thumb控件
        private Thumb thumbBottomRight;    //右下角的拖拽Thumb控件
        private Image ixrovoImage; //绘本大图
        //取消操作
        private bool isCancel = false;
        private ObservableCollection<BookPhotoModel> imageList = new ObservableCollection<BookPhotoModel>();  //绘本图片的集合
        private BookPhotoModel selectedBookPhoto; //选中的图片
        private bool isTailor; //切图选中状态
        private bool isBrightness;  //亮度调整选中状态
        private bool isRoate; //旋转选中状态
        /// <summary>
        /// Starts true, so the first crop box shown is square.
        /// </summary>
        private bool is11 = true; //比例：1:1
        private bool is34 = false; //比例   3:4
        private bool isCustom = false; //比例 自定义
        /// <summary>
        /// Index into imageList used by the left, right and delete commands, which clamp it to the
        /// list bounds and then select the photo at it; -1 means the list is empty.
        /// </summary>
        private int currentIndex; //绘本图片的当前下标
        #endregion
        #region 公开字段
        /// <summary>
        /// 图片列表
        /// </summary>
        public ObservableCollection<BookPhotoModel> ImageList
        {
            get { return imageList; }
            set { imageList = value; }
        }
        /// <summary>
        /// 选中的绘本图片
        /// </summary>
        public BookPhotoModel SelectedBookPhoto
        {
            get { return selectedBookPhoto; }
            // Clearing IsTailor hides the crop overlay, so this setter needs gridSpotlight and
            // therefore needs the loaded command to have run. UpdateLayout forces a layout pass so
            // ActualWidth and ActualHeight are current before the image is refitted to the new
            // photo's pixel size. A null photo, or one with no source, keeps the previous image
            // size.
            set { 
                selectedBookPhoto = value;
                RaisePropertyChanged(() => SelectedBookPhoto); 
                IsTailor = false; //当切换的时候，要把切图的UI关闭                
                if (selectedBookPhoto != null && selectedBookPhoto.BindingImageSource != null)
                {
                    this.gridSpotlight.UpdateLayout();
                    this.ReCalculateImageSize(new Size(selectedBookPhoto.BindingImageSource.PixelWidth, selectedBookPhoto.BindingImageSource.PixelHeight), new Size(gridSpotlight.ActualWidth, gridSpotlight.ActualHeight));  //计算图片的位置和大小
                }
            }
        }
        /// <summary>
        /// 切图选中状态
        /// </summary>
        public bool IsTailor
        {
            get { return isTailor; }
            set
            {
                isTailor = value;
                RaisePropertyChanged(() => IsTailor);
                // Turning cropping on switches the other two modes off. Their setters only cascade
                // when set to true, so setting them false here does not call back into this
                // setter. The overlay appears only if the image already has a source; otherwise
                // the flag is set but nothing is shown.
                if (isTailor)
                {
                    //切图选中，那就必须关闭其他功能，否则无效
                    IsBrightness = false;
                    IsRoate = false;
                    if (this.ixrovoImage != null && this.ixrovoImage.Source!=null)
                    {                        
                        this.gridSpotlight.Visibility = Visibility.Visible;//显示切图UI
                        UpadteCutScale();//更新绘本切图显示的UI
                    }                    
                    
                }
                else
                {
                    //切图未选中
                    this.gridSpotlight.Visibility = Visibility.Hidden;//隐藏切图UI
                }

            }
        }
        /// <summary>
        /// 亮度调整选中状态
        /// </summary>
        public bool IsBrightness
        {
            get { return isBrightness; }
            set
            {
                isBrightness = value;
                RaisePropertyChanged(() => IsBrightness);
                //亮度调整选中，则切图和旋转关闭
                if (isBrightness==true)
                {
                    IsTailor = false;
                    IsRoate = false;
                }
            }
        }
        /// <summary>
        /// 旋转选中状态
        /// </summary>
        public bool IsRoate
        {
            get { return isRoate; }
            set {
                isRoate = value;
                RaisePropertyChanged(() => IsRoate);
                //旋转选中，则切图和亮度调整关闭
                if (isRoate == true)
                {
                    IsTailor = false;
                    IsBrightness= false;
                }        
            }
        }

        /// <summary>
        /// 比例：1:1
        /// </summary>
        public bool Is11
        {
            // UpadteCutScale checks Is11, then Is34, then IsCustom. The corner drag handler checks
            // IsCustom first. Neither setter clears the other ratio flags.
            get { return is11; }
            set { is11 = value;
                RaisePropertyChanged(() => Is11);
            }
        }
        /// <summary>
        /// 比例：3:4
        /// </summary>
        public bool Is34
        {
            get { return is34; }
            set { is34 = value; RaisePropertyChanged(() => Is34); }
        }
        /// <summary>
        /// 自定义比例
        /// </summary>
        public bool IsCustom
        {
            get { return isCustom; }
            set { isCustom = value; RaisePropertyChanged(() => IsCustom); }
        }
        /// <summary>
        /// 绘本图片的下标
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            // Setting this only moves the index. The selected photo changes on the next navigation
            // or delete command.
            set { currentIndex = value; }
        }
        #endregion
        #region 命令
        /// <summary>
        /// 编辑图片页面加载完命令
        /// </summary>
        public ICommand EditPictureWindowLoadedCommand
        {
            get
            {
                // args must be the EditPictureWindow itself. The parts are looked up by name
                // inside the template of its "contentControl", so a missing name makes a cast or a
                // later event subscription throw. The Closing subscription is what lets the cancel
                // path veto the close.
                return new RelayCommand<object>(
                    args =>
                    {
                        this.editPictureWindow = (EditPictureWindow)args;                        
                        this.editPictureWindow.Closing += editPictureWindow_Closing; //绑定页面关闭触发的事件
                        ContentControl contentControl = (ContentControl)editPictureWindow.FindName("contentControl");
                        ixrovoImage = (Image)contentControl.Template.FindName("ixrovoImage", contentControl);
                        gridSpotlight = (Grid)contentControl.Template.FindName("gridSpotlight", contentControl);
                        gridBg = (Grid)contentControl.Template.FindName("gridBg", contentControl);
                        resizeChrome = (Grid)contentControl.Template.FindName("resizeChrome", contentControl);
                        thumbDrag = (Thumb)contentControl.Template.FindName("thumbDrag", contentControl); 
                        // A double-click on the middle thumb applies the crop, and dragging that
                        // thumb moves the box.
                        thumbDrag.MouseDoubleClick += thumbDrag_MouseDoubleClick;
                        thumbDrag.DragDelta += this.SpotlightDragThumb_DragDelta;
                        thumbTopLeft = (Thumb)contentControl.Template.FindName("thumbTopLeft", contentControl);
                        // All four corners share one handler, which tells them apart by each
                        // thumb's HorizontalAlignment and VerticalAlignment.
                        thumbTopLeft.DragDelta += this.SpotlightThumb_DragDelta;
                        thumbTopRight = (Thumb)contentControl.Template.FindName("thumbTopRight", contentControl);
                        thumbTopRight.DragDelta += this.SpotlightThumb_DragDelta;
                        thumbBottomLeft = (Thumb)contentControl.Template.FindName("thumbBottomLeft", contentControl);
                        thumbBottomLeft.DragDelta += this.SpotlightThumb_DragDelta;
                        thumbBottomRight = (Thumb)contentControl.Template.FindName("thumbBottomRight", contentControl);
                        thumbBottomRight.DragDelta += this.SpotlightThumb_DragDelta;
                    });
            }
        }
        /// <summary>
        /// 切换切图的比例命令
        /// </summary>
        public ICommand SwitchCutScaleCommand
        {
            get
            {
                return new RelayCommand(
                    ()=> {
                        // Only lays the crop box out again from the current ratio flags; it does
                        // not change the flags.
                        UpadteCutScale();
                    });
            }
        }
        /// <summary>
        /// 切图还原命令,一键还原成最初状态
        /// </summary>
        public ICommand RestoreCutCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // The refit reads the restored source's pixel size, so RestoreSource must
                        // run first. Afterwards the crop box is reset to the new image size.
                        this.selectedBookPhoto.RestoreSource();//还原成最初状态
                        this.ReCalculateImageSize(new Size(selectedBookPhoto.BindingImageSource.PixelWidth, selectedBookPhoto.BindingImageSource.PixelHeight), new Size(gridSpotlight.ActualWidth, gridSpotlight.ActualHeight));  //计算图片的位置和大小
                        UpadteCutScale();
                    });
            }
        }
        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if (this.editPictureWindow != null)
                        {
                            // Marks this close as a cancel, so the Closing handler checks for
                            // unsaved edits and may veto the close.
                            isCancel = true;
                            this.editPictureWindow.Close();
                        }
                    });
            }
        }
        /// <summary>
        /// OK命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if (this.editPictureWindow != null)
                        {
                            // Clearing isCancel lets the Closing handler allow the close without a
                            // prompt. Only photos flagged as brightened, cut or rotated are saved.
                            isCancel = false;
                            IEnumerable<BookPhotoModel> bps = imageList.Where(p => p.IsBrightnessed || p.IsCuted || p.IsRotated);
                            foreach (var item in bps)
                            { 
                               item.SaveImage();//修改完成保存图片
                            }
                
                            this.editPictureWindow.Close();
                        }
                    });
            }
        }
        /// <summary>
        /// 逆时针图片旋转命令
        /// </summary>
        public ICommand CounterclockwiseCommand
        {
            get {
                return new RelayCommand(
                    () =>
                    {
                        try
                        {
                            // The refit reads BindingImageSource after the angle change, so it
                            // uses whatever size the model now reports. The crop box is then reset
                            // to fit. Any exception is logged and shown in a message box instead
                            // of propagating.
                            selectedBookPhoto.RotateAngle -= 90; //选中的图片逆时针旋转90度
                                                                 //图片旋转之后需要重新渲染页面,确保布局渲染之后图片集是最新的
                            this.ReCalculateImageSize(new Size(selectedBookPhoto.BindingImageSource.PixelWidth, selectedBookPhoto.BindingImageSource.PixelHeight), new Size(gridSpotlight.ActualWidth, gridSpotlight.ActualHeight));  //计算图片的位置和大小
                            UpadteCutScale();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                            IxroVoMessageBox.Show(Window.GetWindow(editPictureWindow), "旋转时出现错误");
                          
                        }
                    });
            }
        }
        /// <summary>
        /// 顺时针图片旋转命令
        /// </summary>
        public ICommand ClockwiseCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        try
                        {
                             // Mirrors the counterclockwise command with +90. The message box here
                             // is owned by the window directly rather than through
                             // Window.GetWindow.
                             selectedBookPhoto.RotateAngle += 90; //选中的图片顺时针旋转90度
                                                                 //图片旋转之后需要重新渲染页面,确保布局渲染之后图片集是最新的                                                                 
                             this.ReCalculateImageSize(new Size(selectedBookPhoto.BindingImageSource.PixelWidth, selectedBookPhoto.BindingImageSource.PixelHeight), new Size(gridSpotlight.ActualWidth, gridSpotlight.ActualHeight));  //计算图片的位置和大小
                            UpadteCutScale();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex);
                            IxroVoMessageBox.Show(editPictureWindow, "旋转时出现错误");
                          
                        }
                    });
            }
        }
        /// <summary>
        /// 绘本图片左移命令
        /// </summary>
        public ICommand LineLeftCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Decrements the index and clamps it at 0. With an empty list the index
                        // stays 0 and the selection becomes null.
                        currentIndex--;
                        if (currentIndex<0)
                        {
                            currentIndex = 0;
                        }
                        SelectedBookPhoto = imageList.Count > 0 ? imageList[currentIndex] : null;
                    });
            }
        }
        /// <summary>
        /// 绘本图片右移命令
        /// </summary>
        public ICommand LineRightCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Setting SelectedBookPhoto through the property also closes the crop UI
                        // and refits the image to the new photo.
                        NextImage();
                    });
            }
        }
        /// <summary>
        /// 绘本图片删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(
                    args =>
                    {
                        // args is the photo to delete, which need not be the selected one.
                        // currentIndex is only clamped to the new end of the list. For example,
                        // with 3 photos and index 2, deleting any photo leaves index 1. An empty
                        // list gives -1 and a null selection.
                        BookPhotoModel currBookPhoto= (BookPhotoModel)args;
                        if (IxroVoMessageBox.Show(editPictureWindow, "确定要删除绘本页?", "提示",IxroVoMessageBoxButton.OKCancel,IxroVoMessageBoxImage.Question)== IxroVoMessageBoxResult.OK)
                        {
                            ImageList.Remove(currBookPhoto);  //绘本图片集合中删除
                            if (currentIndex > imageList.Count - 1)
                            {
                                currentIndex = imageList.Count - 1;
                            }
                            SelectedBookPhoto = currentIndex >= 0 ? imageList[currentIndex] : null; //删除完成之后选中集合中下一个对象
                            // OrderNum values are renumbered 0..n-1 so they match the positions
                            // left after the removal.
                            SortOrderNum();
                        }
                    });
            }
         }
        #endregion
        #region 私有方法
        /// <summary>
        /// 绘本编辑页面关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editPictureWindow_Closing(object sender, CancelEventArgs e)
        {
            // Only a close started by CancelCommand is checked. Other closes, including OK, are
            // allowed without a prompt.
            if (this.isCancel)
            {
                // This is a deferred query, evaluated once by Count() and again by the foreach.
                // The flags are cleared inside the loop only after each item has already passed
                // the filter.
                var bookImageList = imageList.Where(p => p.IsBrightnessed || p.IsCuted || p.IsRotated);
                if (bookImageList.Count() > 0)
                {
                    // Confirming discards the edits: each edited photo's flags are cleared and its
                    // edited file on disk is deleted. Declining sets e.Cancel, so the window stays
                    // open and isCancel stays true.
                    if (IxroVoMessageBox.Show(this.editPictureWindow, "退出后，您所做的修改将无法保存，您确定要退出吗?", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        foreach (var item in bookImageList)
                        {
                             
                            item.IsBrightnessed = false; //设置绘本图片为未修改状态
                            item.IsCuted = false; //设置绘本图片为未修改状态
                            item.IsRotated = false; //设置绘本图片为未修改状态
                            //若已编辑的照片存在删除掉
                            if (!string.IsNullOrEmpty(item.LocalImagePath) && File.Exists(item.LocalImagePath))
                            {
                               
                                    // The path is cleared only after the delete succeeds. A
                                    // failing delete throws out of the Closing handler.
                                    File.Delete(item.LocalImagePath);
                               
                                item.LocalImagePath = string.Empty; //设置绘本图片不存在
                            }
                        }
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            else
            {
                e.Cancel = false;
            }

        }
        /// <summary>
        /// 拖动框中间的框选切图控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpotlightDragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The image is centred in gridSpotlight, so its on-screen rectangle is the leftover
            // space split evenly on each side. For example, an 800x450 image in an 800x600 grid
            // sits at (0,75).
            Rect rectReal = new Rect((gridSpotlight.ActualWidth - ixrovoImage.Width) / 2, (gridSpotlight.ActualHeight - ixrovoImage.Height) / 2, ixrovoImage.Width, ixrovoImage.Height);
            double deltaHorizontal = Canvas.GetLeft(this.resizeChrome) + e.HorizontalChange;
            double deltaVertical = Canvas.GetTop(this.resizeChrome) + e.VerticalChange;

            // Clamps the new position so the whole box stays on the image. In the 800x450 example
            // with a 200-high box, a top of 500 becomes 75+450-200 = 325, and a top of 10 becomes
            // 75.
            if (deltaVertical < rectReal.Y)
            {
                deltaVertical = rectReal.Y;
            }
            if ((deltaVertical + resizeChrome.Height) > (rectReal.Y + rectReal.Height))
            {
                deltaVertical = (rectReal.Y + rectReal.Height) - resizeChrome.Height;
            }

            if (deltaHorizontal < rectReal.X)
            {
                deltaHorizontal = rectReal.X;
            }
            if ((deltaHorizontal + resizeChrome.Width) > (rectReal.X + rectReal.Width))
            {
                deltaHorizontal = (rectReal.X + rectReal.Width) - resizeChrome.Width;
            }

            Canvas.SetLeft(this.resizeChrome, deltaHorizontal);
            Canvas.SetTop(this.resizeChrome, deltaVertical);

            this.UpdateClipLayout();

            // Marks the drag as handled so it is not processed further up the tree.
            e.Handled = true;
        }
        /// <summary>
        /// 拖动框四角调整切图框大小
        /// </summary>
        private void SpotlightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // xChange and yChange are how much the box shrinks on each axis; negative values grow
            // it. Only Left/Right and Top/Bottom thumbs set them, and other alignments leave 0.
            Thumb senderBall = sender as Thumb;

            double deltaHorizontal = Canvas.GetLeft(resizeChrome);
            double deltaVertical = Canvas.GetTop(resizeChrome);
            double oldWidth = this.resizeChrome.Width;
            double oldHeight = this.resizeChrome.Height;

            Rect rectReal = new Rect((gridSpotlight.ActualWidth - ixrovoImage.Width) / 2, (gridSpotlight.ActualHeight - ixrovoImage.Height) / 2, ixrovoImage.Width, ixrovoImage.Height);

            double minChange = 0;
            double xChange = 0;
            double yChange = 0;
            switch (senderBall.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // For a left thumb, dragging right shrinks the box. Min keeps the width at or
                    // above MinWidth, and max stops the left edge from passing the image's left
                    // edge. For example, with the box's left at 100 and the image's left at 0, it
                    // can grow by at most 100.
                    xChange = Math.Max(Math.Min(e.HorizontalChange, oldWidth - resizeChrome.MinWidth), rectReal.Left - deltaHorizontal);
                   
                    break;
                case HorizontalAlignment.Right:
                    // For a right thumb the sign is flipped. The lower bound keeps the right edge
                    // within the image. For example, with left 100, width 200 and image right at
                    // 500, the most it can grow is 200-(500-100) = -200, giving a width of 400.
                    xChange = Math.Max(Math.Min(-e.HorizontalChange, oldWidth - resizeChrome.MinWidth), oldWidth - (rectReal.Left + rectReal.Width - deltaHorizontal));
                    break;
            }
           
            switch (senderBall.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    yChange = Math.Max(Math.Min(e.VerticalChange, oldHeight - resizeChrome.MinHeight), rectReal.Top - deltaVertical);
                    break;
                case VerticalAlignment.Bottom:
                    yChange = Math.Max(Math.Min(-e.VerticalChange, oldHeight - resizeChrome.MinHeight), oldHeight - (rectReal.Top + rectReal.Height - deltaVertical));
                    break;
            }
            //自定义比例
            if (IsCustom)
            {
                // In custom mode the two axes change independently. Only left and top thumbs move
                // the origin, so the opposite edge stays fixed.
                resizeChrome.Width -= xChange;
                resizeChrome.Height -= yChange;
                if (senderBall.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    Canvas.SetLeft(resizeChrome, deltaHorizontal + xChange);
                }
                if (senderBall.VerticalAlignment == VerticalAlignment.Top)
                {
                    Canvas.SetTop(resizeChrome, deltaVertical + yChange);
                }
            }
            else
            {
                // For a fixed ratio, the larger change (less growth or more shrink) is used so
                // that both axes stay within their bounds. For 3:4, yChange is first scaled into
                // width units. Example (1:1, bottom-right): a drag of (+20,+10) gives xChange -20
                // and yChange -10, so minChange is -10 and both sides grow by 10. If Is11 is true,
                // the 1:1 formula is used even when Is34 is also true.
                minChange = (!this.Is11 && this.Is34) ? Math.Max(xChange, yChange * 3.0 / 4.0) : Math.Max(xChange, yChange);
                resizeChrome.Width -= minChange;
                if (senderBall.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    Canvas.SetLeft(resizeChrome, deltaHorizontal + minChange);
                }
                if (this.Is11)
                {
                    resizeChrome.Height -= minChange;
                    if (senderBall.VerticalAlignment == VerticalAlignment.Top)
                    {
                        Canvas.SetTop(resizeChrome, deltaVertical + minChange);
                    }
                }
                else if (this.Is34)
                {
                    // Height changes by 4/3 of the width change to keep 3:4. For example, a width
                    // shrink of 30 shrinks the height by 40.
                    resizeChrome.Height -= (minChange * 4.0 / 3.0);
                    if (senderBall.VerticalAlignment == VerticalAlignment.Top)
                    {
                        Canvas.SetTop(resizeChrome, deltaVertical + (minChange * 4.0 / 3.0));
                    }
                }
            }
            this.UpdateClipLayout(); //更新绘本切图显示的UI
        }
        /// <summary>
        /// 绘本切图选中的那一部分双击确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void thumbDrag_MouseDoubleClick(object sender,MouseButtonEventArgs e)
        {
            try
            {
                // The crop box position is taken relative to the displayed image, then scaled by
                // source pixels per displayed pixel. For example, a 1600x1200 source shown at
                // 800x600 has a scale of 2, so a 300x300 box at offset (100,50) crops
                // (200,100,600,600).
                Rect rectReal = new Rect((gridSpotlight.ActualWidth - ixrovoImage.Width) / 2, (gridSpotlight.ActualHeight - ixrovoImage.Height) / 2, ixrovoImage.Width, ixrovoImage.Height); //编辑图片的预览框
                double x = Canvas.GetLeft(this.resizeChrome) - rectReal.X;//切图选中那一部分的框的左边
                double y = Canvas.GetTop(this.resizeChrome) - rectReal.Y;//切图选中那一部分的框的上边
                double width = this.resizeChrome.Width; //切图选中那一部分的框的宽度
                double height = this.resizeChrome.Height; //切图选中那一部分的框的高度
                double xScale = this.SelectedBookPhoto.BindingImageSource.PixelWidth / ixrovoImage.Width; //原图的宽/绘本切图的宽
                double yScale = this.SelectedBookPhoto.BindingImageSource.PixelHeight / ixrovoImage.Height;//原图的高/绘本切图的高
                // 计算图片的位置和大小
                this.ReCalculateImageSize(new Size(width * xScale, height * yScale), new Size(gridSpotlight.ActualWidth, gridSpotlight.ActualHeight));
                UpadteCutScale(); //更新绘本切图显示的UI
                this.SelectedBookPhoto.CutImage(x * xScale, y * yScale, width * xScale, height * yScale); //剪切图片
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                IxroVoMessageBox.Show(editPictureWindow, "裁剪时出现错误");
             }
        }
        /// <summary>
        /// 更新绘本切图显示的UI
        /// </summary>
        private void UpadteCutScale()
        {
            // Places the largest box of the chosen ratio centred on the displayed image; in custom
            // mode the box covers the whole image. If no ratio flag is true, the box becomes 0x0
            // at (0,0).
            Rect rectReal = new Rect((gridSpotlight.ActualWidth - ixrovoImage.Width) / 2, (gridSpotlight.ActualHeight - ixrovoImage.Height) / 2, ixrovoImage.Width, ixrovoImage.Height);

            double x = 0;
            double y = 0;
            double width = 0;
            double height = 0;

            if (Is11)
            {
                // For 1:1 the shorter side sets the size. For example, an 800x450 image at (0,75)
                // gets a 450x450 box at x=175, y=75.
                if (rectReal.Width > rectReal.Height)
                {
                    width = rectReal.Height;
                    height = rectReal.Height;
                    x = rectReal.X + (rectReal.Width - width) / 2;
                    y = rectReal.Y;
                }
                else
                {
                    width = rectReal.Width;
                    height = rectReal.Width;
                    x = rectReal.X;
                    y = rectReal.Y + (rectReal.Height - height) / 2;
                }
            }
            else if (Is34)
            {
                // For 3:4, a shape wider than 3:4 is limited by its height. For example, an
                // 800x600 image at (0,0) gets a 450x600 box at x=175. A narrower shape is limited
                // by its width.
                if ((rectReal.Width / rectReal.Height) > (3.0 / 4.0))
                {
                    width = rectReal.Height * 3.0 / 4.0;
                    height = rectReal.Height;
                    x = rectReal.X + (rectReal.Width - width) / 2;
                    y = rectReal.Y;
                }
                else
                {
                    width = rectReal.Width;
                    height = rectReal.Width * 4.0 / 3.0;
                    x = rectReal.X;
                    y = rectReal.Y + (rectReal.Height - height) / 2;
                }
            }
            else if (IsCustom)
            {
                x = rectReal.X;
                y = rectReal.Y;
                width = rectReal.Width;
                height = rectReal.Height;
            }
            Canvas.SetLeft(resizeChrome, x);
            Canvas.SetTop(resizeChrome, y);
            resizeChrome.Width = width;
            resizeChrome.Height = height;

            UpdateClipLayout();
        }
        /// <summary>
        /// 更新绘本切图显示的UI
        /// </summary>
        private void UpdateClipLayout()
        {
           
            // The offsets turn the box position from gridSpotlight coordinates into coordinates
            // measured from the image's top-left corner.
            double offsetX = Canvas.GetLeft(resizeChrome) - (gridSpotlight.ActualWidth - ixrovoImage.Width) / 2;
            double offsetY = Canvas.GetTop(resizeChrome) - (gridSpotlight.ActualHeight - ixrovoImage.Height) / 2;
            RectangleGeometry rect = new RectangleGeometry(new Rect(0, 0, ixrovoImage.Width, ixrovoImage.Height));
            RectangleGeometry chromeRect = new RectangleGeometry(new System.Windows.Rect(offsetX, offsetY, resizeChrome.Width, resizeChrome.Height));
           
            
            // The clip keeps gridBg only on the image area outside the crop box, so the region
            // inside the box shows through it. It must be recomputed after every move or resize of
            // the box.
            gridBg.Clip = Geometry.Combine(rect, chromeRect, GeometryCombineMode.Exclude, null);
        }
        /// <summary>
        /// 计算图片的位置和大小
        /// </summary>
        /// <param name="size"></param>
        /// <param name="containerSize"></param>
        private void ReCalculateImageSize(Size size, Size containerSize)
        {
            double widthContainer = containerSize.Width;
            double heightContainer = containerSize.Height;
            double widthImage = size.Width;
            double heightImage = size.Height;
            // The image is only ever shrunk, never enlarged. A portrait container fits by width
            // and a landscape or square container fits by height first, then the other side is
            // shrunk as well if it still overflows. For example, a 1200x900 image in
            // an 800x600 container becomes 800x600.
            if (widthContainer < heightContainer)
            {
                if (size.Width > widthContainer)
                {
                    widthImage = widthContainer;
                    heightImage = size.Height * (widthContainer / size.Width);
                }
            }
            else
            {
                if (size.Height > heightContainer)
                {
                    heightImage = heightContainer;
                    widthImage = size.Width * (heightContainer / size.Height);
                }
            }          
            // A second pass catches overflow the first pass misses. For example, a 300x1000 image
            // in a 400x800 container is left alone by the width check, then becomes 240x800 here.
            if (widthImage > widthContainer)
            {
                heightImage = heightImage * (widthContainer / widthImage);
                widthImage = widthContainer;
            }
            if (heightImage > heightContainer)
            {
                widthImage = widthImage * (heightContainer / heightImage);
                heightImage = heightContainer;
            }
            // Only the displayed size changes. The crop box is not adjusted here, so callers
            // follow this with UpadteCutScale.
            ixrovoImage.Width = widthImage;
            ixrovoImage.Height = heightImage; 
        }
        /// <summary>
        /// 绘本图片的下一张
        /// </summary>
        private void NextImage()
        {
            // Increments the index and clamps it at the last item. An empty list gives -1 and a
            // null selection.
            currentIndex++;
            if (currentIndex > imageList.Count-1)
            {
                currentIndex = imageList.Count-1;
            }
            SelectedBookPhoto = currentIndex >= 0 ? imageList[currentIndex] : null;
        }
        /// <summary>
        /// 重新排序绘本图片的下标
        /// </summary>
        private void SortOrderNum()
        {
            for (int i = 0; i < ImageList.Count; i++)
            {
                // OrderNum is set to the position in the list, so the first photo is 0.
                ImageList[i].OrderNum = i;
            }
        }
        #endregion
    }
}
