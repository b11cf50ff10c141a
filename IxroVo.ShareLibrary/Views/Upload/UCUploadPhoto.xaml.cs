/*
 * Shows one photo tile in an upload list: either a local file that it uploads in chunks, or an
 * already stored FileModel shown as finished. The path constructor and AddPhoto build a new
 * FileModel with a generated server path and start the upload. The model constructor and LoadPhoto
 * skip the upload and show the delete button. The background upload reports progress on the UI
 * thread and, on success, raises UploadComplated; delete only raises RemoveItem.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Upload;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// UCUploadPhoto.xaml 的交互逻辑
    /// </summary>
    public partial class UCUploadPhoto : UserControl
    {
        /// <summary>
        /// Read by Upload; only the path constructor and AddPhoto set it, before they start the
        /// upload.
        /// </summary>
        public string LocalFilePath { get; set; }

        public int OrderNum { get; set; }

        public FileModel PhotoModel { get; set; }

        /// <summary>
        /// True for tiles made from a local file, false for tiles loaded from an existing
        /// FileModel.
        /// </summary>
        public bool IsNew { get; set; }

        private E_Upload_Status uploadStatus;
        public E_Upload_Status UploadStatus
        {
            get { return uploadStatus; }
            set { uploadStatus = value; }
        }

        public UCUploadPhoto()
        {
            InitializeComponent();
            this.btnDelete.Click += BtnDelete_Click;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the controls exist and the delete handler is
        /// attached first.
        /// </summary>
        public UCUploadPhoto(string localPath) : this()
        {
            this.LocalFilePath = localPath;
            IsNew = true;

            // Delete stays hidden until Upload's continuation shows it, so this tile cannot raise
            // RemoveItem mid-upload.
            this.btnDelete.Visibility = Visibility.Collapsed;
            this.cpBar.Visibility = Visibility.Visible;

            // One GUID forms the server file name and a second, separate one becomes the model Id.
            string fileNewName = System.Guid.NewGuid().ToString() + localPath.Substring(localPath.LastIndexOf("."));
            // Convert.ToInt32 throws OverflowException for files longer than Int32.MaxValue bytes;
            // FilePath is where every chunk is posted.
            this.PhotoModel = new FileModel()
            {
                Id = Guid.NewGuid().ToString(),
                FileName = Path.GetFileName(localPath),
                FilePath = ConfigBase.SoftConfigInfo.PathNotice + fileNewName,
                Thumbnail = string.Empty,
                FileSize = Convert.ToInt32(new FileInfo(localPath).Length),
                FileType = 0,
                OrderNum = 1,
                UploadProgress = 0,
                UploadStatus = (int)E_Upload_Status.未开始
            };
            this.img.EJImageUrl = localPath;
            // Must come last because Upload reads LocalFilePath and PhotoModel set above.
            Upload();
        }

        public UCUploadPhoto(FileModel model) : this()
        {
            this.PhotoModel = model;
            IsNew = false;

            this.cpBar.Visibility = Visibility.Collapsed;
            this.btnDelete.Visibility = Visibility.Visible;

            this.img.EJImageUrl = model.Thumbnail;

            this.UploadStatus = E_Upload_Status.上传完成;
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            OnRemoveItem(PhotoModel);
        }

        #region 外部对象

        /// <summary>
        /// Repeats the path constructor's steps for a tile created with the parameterless
        /// constructor.
        /// </summary>
        public void AddPhoto(string localPath)
        {
            this.LocalFilePath = localPath;
            IsNew = true;

            this.btnDelete.Visibility = Visibility.Collapsed;
            this.cpBar.Visibility = Visibility.Visible;

            string fileNewName = System.Guid.NewGuid().ToString() + localPath.Substring(localPath.LastIndexOf("."));
            this.PhotoModel = new FileModel()
            {
                Id = Guid.NewGuid().ToString(),
                FileName = Path.GetFileName(localPath),
                FilePath = ConfigBase.SoftConfigInfo.PathNotice + fileNewName,
                Thumbnail = string.Empty,
                FileSize = Convert.ToInt32(new FileInfo(localPath).Length),
                FileType = 0,
                OrderNum = 1,
                UploadProgress = 0,
                UploadStatus = (int)E_Upload_Status.未开始
            };
            this.img.EJImageUrl = localPath;
            Upload();
        }

        /// <summary>
        /// Repeats the FileModel constructor's steps; LocalFilePath keeps whatever value it had.
        /// </summary>
        public void LoadPhoto(FileModel model)
        {
            this.PhotoModel = model;
            IsNew = false;

            this.cpBar.Visibility = Visibility.Collapsed;
            this.btnDelete.Visibility = Visibility.Visible;

            this.img.EJImageUrl = model.Thumbnail;

            this.UploadStatus = E_Upload_Status.上传完成;
        }

        #endregion

        private void Upload()
        {
            Task.Factory.StartNew(() =>
            {
                UploadStatus = E_Upload_Status.上传中;
                FileSplit split = new FileSplit(LocalFilePath);
                long allSize = split.FileSize;
                int uploadedSize = 0;
                // The server's StartOffset picks each next piece; with 250 bytes and 100-byte
                // pieces, the piece at offset 200 carries the last-piece flag 1.
                while (uploadedSize < allSize)
                {
                    UploadCarveFileHandler upload = new UploadCarveFileHandler(this.PhotoModel.FilePath, uploadedSize, (uploadedSize + split.PieceSize) >= allSize ? 1 : 0, 1);
                    byte[] byteArray = split.GetPieceByOffset(uploadedSize);
                    var responseModel = upload.PostFile(byteArray, this.PhotoModel.FileName);
                    if (responseModel != null && responseModel.ResponseStatus == 1)
                    {
                        FileResponseModel fileResponse = JsonHelper.ToObject<FileResponseModel>(responseModel.Data.ToString());
                        uploadedSize = fileResponse.StartOffset;
                        // At 200 of 250 bytes the bar shows 80.
                        this.Dispatcher.Invoke(new Action(() => { cpBar.SetPercent(uploadedSize * 100.0 / allSize); }));
                    }
                    else
                        break;
                }
                // True only when the server's offset reached the file size.
                return uploadedSize >= allSize;
            }).ContinueWith((t) =>
            {
                // Completion is reported only when every chunk was accepted. On a bad reply or an
                // exception the delete button shows but the status is not set to completed.
                // Handlers get PhotoModel but no success flag, and its UploadProgress and
                // UploadStatus fields are never updated.
                bool succeeded = t.Exception == null && t.Result;
                Dispatcher.Invoke(new Action(() =>
                {
                    this.cpBar.Visibility = Visibility.Collapsed;
                    this.btnDelete.Visibility = Visibility.Visible;
                    if (!succeeded)
                        return;
                    UploadStatus = E_Upload_Status.上传完成;
                    OnUploadComplated(PhotoModel);
                }));
            });
        }

        /// <summary>
        /// Signature for RemoveItem; the sender is this tile.
        /// </summary>
        public delegate void RemoveItemHandler(object sender, FileModel removedItem);

        public event RemoveItemHandler RemoveItem;

        /// <summary>
        /// 触发移除事件方法
        /// </summary>
        /// <param name="removedItem"></param>
        public void OnRemoveItem(FileModel removedItem)
        {
            //如果RemoveItem事件不为空，就激发该事件
            if (RemoveItem != null)
            {
                // Nothing here detaches the tile from its parent; the handler decides what to do
                // with the tile and the model.
                RemoveItem(this, removedItem);
            }
        }

        /// <summary>
        /// Raised on the UI thread once per successful Upload call.
        /// </summary>
        public delegate void UploadComplatedHandler(object sender, FileModel model);

        /// <summary>
        /// Handlers receive PhotoModel, whose FilePath is the server path the chunks were posted
        /// to.
        /// </summary>
        public event UploadComplatedHandler UploadComplated;

        /// <summary>
        /// 触发上传完成事件方法
        /// </summary>
        /// <param name="model"></param>
        public void OnUploadComplated(FileModel model)
        {
            //如果UploadComplated事件不为空，就激发该事件
            if (UploadComplated != null)
            {
                UploadComplated(this, model);
            }
        }
    }
}
