/*
 * A list item for one attachment, built either from a local path, in which case it uploads the
 * file at once in pieces, or from an existing FileModel, which it shows as already uploaded. The
 * upload runs on a worker task and posts each piece at the offset the server last reported. It
 * moves the progress bar on the UI thread and raises UploadComplated with the FileModel once every
 * piece has been accepted. The delete button is hidden during an upload and raises RemoveItem;
 * taking the item out of its parent is left to the subscriber.
 */
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using IxroVo.CoreLibrary.PublicLib;
using IxroVo.CoreLibrary.CoreBase;

namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// UCUploadAttachment.xaml 的交互逻辑
    /// </summary>
    public partial class UCUploadAttachment : UserControl
    {
        #region NestType

        public delegate void RemoveItemHandler(object sender, FileModel removedItem);

        public delegate void UploadComplatedHandler(object sender, FileModel model);

        #endregion

        #region Attribute

        /// <summary>
        /// Backing field for UploadStatus; it is written from the upload worker thread as well as
        /// from the UI thread.
        /// </summary>
        private E_Upload_Status uploadStatus;

        #endregion

        #region Properties

        public string LocalFilePath { get; set; }

        public FileModel FileModel { get; set; }

        /// <summary>
        /// 是否是新上传的
        /// </summary>
        public bool IsNew { get; set; }

        public E_Upload_Status UploadStatus
        {
            get { return uploadStatus; }
            set { uploadStatus = value; }
        }

        #endregion

        #region Constructor

        public UCUploadAttachment()
        {
            InitializeComponent();

            btnDelete.Click += new RoutedEventHandler(BtnDelete_Click);
        }

        /// <summary>
        /// Delete stays hidden while the upload runs and is shown again in the upload's
        /// continuation, whatever the outcome.
        /// </summary>
        public UCUploadAttachment(string localPath)
            : this()
        {
            this.LocalFilePath = localPath;

            this.IsNew = true;

            this.btnDelete.Visibility = System.Windows.Visibility.Hidden;

            this.pBar.Visibility = System.Windows.Visibility.Visible;

            //文件名
            var filename = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(localPath);

            // Two separate GUIDs are made: one for Id and one for the stored name. The stored name
            // keeps the local extension and gets the notice path from config as a prefix, so
            // uploading the same local file twice gives different server paths. FileName keeps the
            // original local name for display. Convert.ToInt32 throws OverflowException for files
            // longer than int.MaxValue bytes.
            this.FileModel = new FileModel()
            {
                Id = Guid.NewGuid().ToString(),
                FileName = System.IO.Path.GetFileName(localPath),
                FilePath = ConfigBase.SoftConfigInfo.PathNotice + filename,
                Thumbnail = string.Empty,
                FileSize = Convert.ToInt32(new FileInfo(localPath).Length),
                FileType = (int)E_File_Type.附件,
                OrderNum = 1,
                UploadProgress = 0,
                UploadStatus = (int)E_Upload_Status.未开始
            };

            this.runFileName.Text = this.FileModel.FileName;
            this.runFileSize.Text = this.FileModel.FileSize.ToString();

            // The upload starts from the constructor, so FileModel and the labels must already be
            // set at this point.
            this.Upload();
        }

        /// <summary>
        /// Wraps a file that is already stored: no upload is made, and the status is set straight
        /// to 上传完成.
        /// </summary>
        public UCUploadAttachment(FileModel model)
            : this()
        {
            this.FileModel = model;

            this.IsNew = false;
            this.pBar.Visibility = System.Windows.Visibility.Hidden;
            this.btnDelete.Visibility = System.Windows.Visibility.Visible;

            this.runFileName.Text = this.FileModel.FileName;
            this.runFileSize.Text = this.FileModel.FileSize.ToString();
            this.UploadStatus = E_Upload_Status.上传完成;
        }
        #endregion

        #region Click

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            this.OnRemoveItem(this.FileModel);
        }

        #endregion

        #region Event & Handle

        public event RemoveItemHandler RemoveItem;

        public void OnRemoveItem(FileModel removedItem)
        {
            if (RemoveItem != null)
            {
                RemoveItem(this, removedItem);
            }
        }

        public event UploadComplatedHandler UploadComplated;

        public void OnUploadComplated(FileModel model)
        {
            if (UploadComplated != null)
            {
                UploadComplated(this, model);
            }
        }

        #endregion

        #region Method Upload

        private void Upload()
        {
            Task.Factory.StartNew(() =>
            {
                this.UploadStatus = E_Upload_Status.上传中;
                FileSplit split = new FileSplit(this.LocalFilePath);

                long totalSize = split.FileSize;
                int uploadedSize = 0;
                while (uploadedSize < totalSize)
                {
                    // The last-piece flag is chosen before sending. With totalSize 2500 and
                    // PieceSize 1000, the pieces at offsets 0 and 1000 go out as 上传中, and the
                    // piece at 2000 goes out as 上传完成 because 2000 + 1000 >= 2500.
                    UploadCarveFileHandler handler = new UploadCarveFileHandler(this.FileModel.FilePath, uploadedSize, (int)(uploadedSize + split.PieceSize >= totalSize ? E_Carve_Status.上传完成 : E_Carve_Status.上传中), (int)E_File_ReplyType.小图);

                    //本次上传的文件
                    byte[] buff = split.GetPieceByOffset(uploadedSize);
                    //分片上传
                    var result = handler.PostFile(buff, this.FileModel.FileName);
                    if (result == null || result.ResponseStatus != (int)ResponseStatusCode.Success)
                    {
                        return false; //上传失败
                    }

                    var temp = JsonHelper.ToObject<Quabetor.HttpRequest.Models.Upload.FileResponseModel>(result.Data.ToString());

                    // The next offset comes from the server's StartOffset rather than from adding
                    // the piece length, so the server decides where the next piece starts; the
                    // loop ends once that offset reaches totalSize.
                    uploadedSize = temp.StartOffset;

                    //更新进度
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Invoke blocks the worker until the bar is updated; for example, 1000 of
                        // 2500 bytes sets it to 40.
                        this.pBar.Value = (uploadedSize * 100.0) / totalSize;
                    }));
                }
                return true;
            }).ContinueWith(t =>
            {
                // The continuation runs whether the task ends by finishing the loop, by a break or
                // by an exception. It restores the buttons, and raises UploadComplated with the
                // FileModel only when every piece was accepted.
                bool succeeded = t.Exception == null && t.Result;
                // The && in succeeded short-circuits, so t.Result is read only when the task did
                // not fault; reading Result on a faulted task would rethrow its exception.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // On failure, UploadStatus stays 上传中 and no event is raised.
                    if (!succeeded)
                    {
                        this.pBar.Visibility = System.Windows.Visibility.Hidden;
                        this.btnDelete.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }
                    this.UploadStatus = E_Upload_Status.上传完成;
                    this.pBar.Visibility = System.Windows.Visibility.Hidden;
                    this.btnDelete.Visibility = System.Windows.Visibility.Visible;
                    this.OnUploadComplated(this.FileModel);
                }));
            });

        }

        #endregion
    }
}
