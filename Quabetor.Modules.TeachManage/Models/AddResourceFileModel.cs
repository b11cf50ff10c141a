/*
 * Uploads a local file to the server piece by piece and reports progress for binding. A FileSplit
 * reads the file at the offset the server last returned, and each piece is posted through
 * UploadCarveFileHandler. The loop stops when the offset reaches the file size, a response fails,
 * or StopUpload cancels the shared token. UploadStatus and UploadProgress notify views; progress
 * goes through the passed element's dispatcher, and the final status is set in a continuation.
 */
using GalaSoft.MvvmLight;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quabetor.HttpRequest.Models.Upload;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 活动资料模型
    /// </summary>
    public class AddResourceFileModel:ObservableObject
    {
        /// <summary>
        /// 资料Id
        /// </summary>
        public string ResId { get; set; }

        /// <summary>
        /// 资料名称
        /// </summary>
        public string FileName { get; set; }

        private int resType;

        /// <summary>
        /// 资料类型 
        /// 1 图片 4 视频 3 文档 2 音频 0 其他
        /// </summary>
        public int ResType
        {
            get { return resType; }
            set
            {
                resType = value;
                RaisePropertyChanged("ResType");
            }
        }

        /// <summary>
        /// 保存路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 资料大小
        /// </summary>
        public double FileSize { get; set; }

        /// <summary>
        /// One token source per instance, used both to start the task and to check inside the loop;
        /// once cancelled it stays cancelled, so a later Upload on the same instance does not run
        /// its body.
        /// </summary>
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();

        /// <summary>
        /// 本地路径
        /// </summary>
        private string localPath = string.Empty;

        public AddResourceFileModel()
        {
        }

        /// <summary>
        /// Only this constructor sets localPath; with the parameterless one it stays empty.
        /// </summary>
        public AddResourceFileModel(string filePath)
            : this()
        {
            this.localPath = filePath;
        }

        private int uploadStatus;

        /// <summary>
        /// 上传状态
        /// 1 正在上传 2 上传完成 3 上传失败
        /// </summary>
        public int UploadStatus
        {
            get { return uploadStatus; }
            set
            {
                uploadStatus = value;
                RaisePropertyChanged("UploadStatus");
            }
        }

        private double uploadProgress;

        /// <summary>
        /// 上传进度
        /// 1~100
        /// </summary>
        public double UploadProgress
        {
            get { return uploadProgress; }
            set
            {
                uploadProgress = value;
                RaisePropertyChanged("UploadProgress");
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        public  void Upload(UIElement ue)
        {
            // Runs on a background task and returns at once; callers learn the outcome only
            // through UploadStatus and UploadProgress.
            Task.Factory.StartNew(() =>
            {
                UploadStatus = 1;
                var fileSplit = new FileSplit(localPath);
                var fileSize = fileSplit.FileSize;
                var uploadedSize = 0;
                // The server path is built from the current year, the month padded to two digits
                // (3 becomes 03), and ResId plus the local file's extension, so ResId must be set
                // before calling.
                FilePath = string.Format("/ChildPlat/TeachPlan/File/{0}{1}/{2}", DateTime.Now.Year,
                    DateTime.Now.Month.ToString().PadLeft(2, '0'), ResId + Path.GetExtension(localPath));
                while (true)
                {
                    try
                    {
                        cancellationToken.Token.ThrowIfCancellationRequested();
                        if (uploadedSize < fileSize)
                        {                        
                            // The third argument marks the last piece. With a piece size of 1000
                            // and a 2500-byte file, offsets 0 and 1000 send 0, and offset 2000
                            // sends 1 because 2000+1000 is not below 2500.
                            var handler = new UploadCarveFileHandler(FilePath, uploadedSize, (uploadedSize + fileSplit.PieceSize < fileSize) ? 0 : 1, 0);
                            var data = fileSplit.GetPieceByOffset(uploadedSize);
                            var result = handler.PostFile(data, FilePath);
                            if (result != null && result.ResponseStatus == 1)
                            {
                                var tempImage = result.Data.ToString().ToObject<FileResponseModel>();
                                // The next offset comes from the server's StartOffset rather than
                                // from adding the piece length, so the server decides where the
                                // following piece begins.
                                uploadedSize = tempImage.StartOffset;
                                ue.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Percent rounded to one decimal: 1000 of 2500 gives 40, and 1
                                    // of 3 gives 33.3.
                                    UploadProgress = Math.Round(uploadedSize*100.0/fileSize, 1);
                                }));
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }        
            }, this.cancellationToken.Token).ContinueWith((t) =>
            {
                ue.Dispatcher.Invoke(new Action(() =>
                {
                    // Status 2 is set through the dispatcher, and only when the task's status is
                    // RanToCompletion.
                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        UploadStatus = 2;
                    }
                }));
            });
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        public void StopUpload()
        {
            cancellationToken.Cancel();
        }
    }
}
