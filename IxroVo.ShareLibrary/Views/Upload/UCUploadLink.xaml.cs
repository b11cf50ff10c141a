/*
 * Lets the user attach one image to a link entry, with the title and link typed into text boxes.
 * Picking a file shows it in the preview and starts a background chunked upload. Each chunk goes
 * to the server at the offset the server last reported, and progress is pushed back to the UI
 * thread. SavePath gets the server path only after every chunk is accepted, and the owner reads
 * the entry through HaveContent, GetTitle and GetLink.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Upload;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// UCUploadLink.xaml 的交互逻辑
    /// </summary>
    public partial class UCUploadLink : UserControl
    {
        /// <summary>
        /// Keeps its previous value when an upload fails; Delete resets it to empty.
        /// </summary>
        private string savePath;
        /// <summary>
        /// 上传后照片在服务器上的路径
        /// </summary>
        public string SavePath
        {
            get { return savePath; }
            set { savePath = value; }
        }

        private E_Upload_Status uploadStatus;
        public E_Upload_Status UploadStatus
        {
            get { return uploadStatus; }
            set { uploadStatus = value; }
        }

        public UCUploadLink()
        {
            InitializeComponent();
            this.btnDelete.Click += BtnDelete_Click;
            this.btnUpload.Click += BtnUpload_Click;
        }

        private void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = ConfigBase.ImageFilter;
            // ShowDialog returns a nullable bool whose Value is true only when a file was
            // confirmed, so cancelling does nothing.
            if (dialog.ShowDialog().Value)
            {
                this.img.EJImageUrl = dialog.FileName;
                Upload(dialog.FileName);
            }
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Title and link text are kept, so HaveContent can still return true after this.
            this.img.EJImageUrl = null;
            this.SavePath = string.Empty;
        }

        private void Upload(string localFilePath)
        {
            cpBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                UploadStatus = E_Upload_Status.上传中;
                // The server name is a new GUID plus the extension after the last dot, so
                // photo.v2.jpg becomes <guid>.jpg and two picks of the same file get different
                // names.
                string fileName = Guid.NewGuid().ToString() + localFilePath.Substring(localFilePath.LastIndexOf("."));
                string savePath = ConfigBase.SoftConfigInfo.PathNotice + fileName;
                //文件分割器
                FileSplit split = new FileSplit(localFilePath);
                //获取文件大小
                long allSize = split.FileSize;
                //已经上传的大小
                int uploadedSize = 0;
                bool flag = true;
                try
                {
                    //直到上传完成退出
                    while (uploadedSize < allSize)
                    {
                        // The third argument marks the last piece: with 250 bytes and 100-byte
                        // pieces, offsets 0 and 100 send 0, and offset 200 sends 1 because 200 +
                        // 100 >= 250.
                        UploadCarveFileHandler upload = new UploadCarveFileHandler(savePath, uploadedSize, (uploadedSize + split.PieceSize) >= allSize ? 1 : 0, 1);
                        //从已经偏移的长度开始获取文件块
                        byte[] byteArray = split.GetPieceByOffset(uploadedSize);
                        var responseModel = upload.PostFile(byteArray, Path.GetFileName(localFilePath));
                        if (responseModel != null && responseModel.ResponseStatus == 1)
                        {
                            FileResponseModel fileResponse = JsonHelper.ToObject<FileResponseModel>(responseModel.Data.ToString());
                            // The next offset is taken from the server's reply rather than from
                            // adding the piece length, and the loop ends once it reaches the file
                            // size.
                            uploadedSize = fileResponse.StartOffset;
                            // Progress must be set on the UI thread; at 100 of 250 bytes the bar
                            // shows 40.
                            this.Dispatcher.Invoke(new Action(() => { cpBar.SetPercent(uploadedSize * 100.0 / allSize); }));
                        }
                        else
                        {
                            // A null reply or a status other than 1 leaves SavePath unset.
                            flag = false;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    flag = false;
                }
                if (flag)
                {
                    SavePath = savePath;
                }
            }).ContinueWith((t) =>
            {
                // Runs after the task in every case, hiding the bar on the UI thread and setting
                // the status to 上传完成.
                Dispatcher.Invoke(new Action(() =>
                {
                    UploadStatus = E_Upload_Status.上传完成;
                    cpBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        public void LoadData(FileModel model)
        {
            txtTitle.Text = model.FileName;
            txtLink.Text = model.FilePath;
            this.img.EJImageUrl = model.Thumbnail;
            this.UploadStatus = E_Upload_Status.上传完成;
        }

        public bool HaveContent()
        {
            // IsNullOrEmpty makes whitespace-only title or link count as content, while GetTitle
            // and GetLink return trimmed text.
            return !string.IsNullOrWhiteSpace(SavePath) || !string.IsNullOrEmpty(txtTitle.Text) || !string.IsNullOrEmpty(txtLink.Text);
        }

        public string GetTitle()
        {
            return txtTitle.Text.Trim();
        }

        public string GetLink()
        {
            return txtLink.Text.Trim();
        }
    }
}
