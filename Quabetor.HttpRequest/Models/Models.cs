/*
 * Holds the data classes for requests and responses, plus two classes that move file bytes
 * themselves. FileModel uploads a local file in pieces on a background task, and the server's
 * reply to each piece gives the offset of the next one. FileModel and ResourceFileModel both
 * download a URL into a local file with an asynchronous HttpWebRequest. They report status and a
 * one-decimal percentage through change notifications for bound views. Upload parses the Data of
 * each HttpResponseModel from the upload handler as a FileResponseModel. Where Json.NET opt-in
 * serialization is set, only attributed members are written, so the selection flags stay local.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace Quabetor.HttpRequest.Models
{
    #region 图片上传
    /// <summary>
    /// Holds one file's server record and drives its transfers: Upload sends localPath to FilePath
    /// piece by piece, StopUpload cancels that, and StartDownload fetches FilePath into a local
    /// file. Only FileName and the status and progress properties raise PropertyChanged, so a bound
    /// view does not see changes to the others.
    /// </summary>
    public class FileModel : ObservableObject
    {
        public string Id { get; set; }
        public string DynamicId { get; set; }
        private string fileName;
        public string FileName
        {
            get { return this.fileName; }
            set
            {
                this.fileName = value;
                this.RaisePropertyChanged("FileName");
            }
        }

        public string Thumbnail { get; set; }
        public string FilePath { get; set; }

        public int FileType { get; set; }
        public int FileSize { get; set; }

        public int FileSecond { get; set; }    
        public int FileWidth { get; set; }
        public int FileHeight { get; set; }

        public int OrderNum { get; set; }

        public int IsNew { get; set; }

        /// <summary>
        /// Shared by Upload and StopUpload. It is created once per instance and never replaced, so
        /// once StopUpload has run, every later Upload on the same object starts already cancelled.
        /// </summary>
        System.Threading.CancellationTokenSource cancellationToken = new System.Threading.CancellationTokenSource();

        /// <summary>
        /// The file that Upload reads. Only the two-argument constructor sets it, so an instance
        /// built with the parameterless constructor has an empty local path.
        /// </summary>
        private string localPath = string.Empty;

        public FileModel() { }

        /// <summary>
        /// localFile is the file on disk to read, and saveFile is the server path sent with every
        /// piece.
        /// </summary>
        public FileModel(string localFile, string saveFile) :this()
        {
            localPath = localFile;
            FilePath = saveFile;
        }

        private int uploadStatus = 0; //0 未上传  1 正在上传 2 已上传
        /// <summary>
        /// Raised on whichever thread sets it: Upload sets 1 on its worker task and 2 through the
        /// Dispatcher.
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

        private double uploadProgress = 0;  //进度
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
        /// Returns at once while the work runs on a background task. ue only supplies the
        /// Dispatcher used for progress and the final status, so it must belong to the thread that
        /// owns the bound view.
        /// </summary>
        public void Upload(System.Windows.UIElement ue)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                UploadStatus = 1;

                IxroVo.CoreLibrary.PublicLib.FileSplit fs = new IxroVo.CoreLibrary.PublicLib.FileSplit(localPath);

                // uploadedSize is the offset of the next piece to send, and only the server's
                // reply moves it forward.
                long fileSize = fs.FileSize;
                int uploadedSize = 0;

                while (true)
                {
                    try
                    {
                        // Checked once per piece before sending, so StopUpload lets a piece
                        // already in flight finish and stops before the next one. The exception
                        // ends the task as cancelled, which the continuation does not count as
                        // finished.
                        cancellationToken.Token.ThrowIfCancellationRequested();
                        if (uploadedSize < fileSize)
                        {
                            // The third argument flags the last piece. With a PieceSize of 512000
                            // and a 1,000,000-byte file, offset 0 gives 512000 < 1,000,000 and
                            // flag 0, and offset 512000 gives 1,024,000 >= 1,000,000 and flag 1.
                            var h = new Handlers.UploadCarveFileHandler(FilePath, uploadedSize, uploadedSize + fs.PieceSize >= fileSize ? 1 : 0, 0);
                            byte[] pieceBuffer = fs.GetPieceByOffset(uploadedSize);
                            // A null response fails the task, so it does not count as
                            // completed.
                            var response = h.PostFile(pieceBuffer, FileName);

                            if (response != null)
                            {
                                // Data is turned back into text and parsed as FileResponseModel,
                                // and its StartOffset becomes the next offset. The server alone
                                // decides how far the upload has advanced, so a reply that repeats
                                // the current offset sends the same piece again.
                                var model = IxroVo.CoreLibrary.PublicLib.JsonHelper.ToObject<Upload.FileResponseModel>(response.Data.ToString());
                                uploadedSize = model.StartOffset;

                                ue.Dispatcher.Invoke(new System.Action(() =>
                                {
                                    // Runs on the UI thread. For example, 250000 of 1000000 bytes
                                    // gives Math.Round(25.0, 1) = 25.
                                    UploadProgress = Math.Round(uploadedSize * 100.0d / fileSize, 1);
                                }));
                            }
                            else
                            {
                                throw new InvalidOperationException("No response for file piece.");
                            }
                        }
                        else { break; }
                    }
                    catch (OperationCanceledException) { throw; }
                }
            }, cancellationToken.Token).ContinueWith((t) =>
            {
                // Runs after success, failure or cancellation. Only a run to completion sets
                // UploadStatus to 2; a cancelled or failed upload leaves it unchanged.
                ue.Dispatcher.Invoke(new System.Action(() =>
                {
                    if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    {
                        UploadStatus = 2;
                    }
                }));
            });
        }

        /// <summary>
        /// Signals the shared token. It takes effect at the next per-piece check in Upload and has
        /// no effect on a download.
        /// </summary>
        public void StopUpload()
        {
            cancellationToken.Cancel();
        }

        private int downloadStatus = 0; //0 未下载  1 正在下载 2 已下载
        public int DownloadStatus
        {
            get { return downloadStatus; }
            set
            {
                downloadStatus = value;
                RaisePropertyChanged("DownloadStatus");
            }
        }

        /// <summary>
        /// A percentage with one decimal, updated only while the server has reported a positive
        /// length.
        /// </summary>
        private double downloadProgress = 0;
        public double DownloadProgress
        {
            get { return downloadProgress; }
            set
            {
                downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        /// <summary>
        /// Returns as soon as the request has started, and the response is read on the thread that
        /// completes it. callback runs on that same thread, not through a Dispatcher, and only when
        /// DownloadStatus reaches 2.
        /// </summary>
        public void StartDownload(string savePath, Action callback)
        {
            System.Net.HttpWebRequest request = null;
            System.IO.FileStream writer = null;
            System.IO.Stream stream = null;
            try
            {
                DownloadStatus = 1;
                // Only request creation and BeginGetResponse are covered by this try; the response
                // callback has its own.
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(FilePath);
                request.BeginGetResponse((ar) =>
                {
                    try
                    {
                    var response = request.EndGetResponse(ar);
                    // ContentLength is -1 when the server sends none; the progress then stays at 0
                    // until the stream ends.
                    FileSize = (int)response.ContentLength;
                    // FileMode.Create replaces any existing file at savePath.
                    using (writer = new System.IO.FileStream(savePath, System.IO.FileMode.Create))
                    {
                        using (stream = response.GetResponseStream())
                        {
                            var readLength = 0.0d;
                            // The status is re-read on every pass, so setting DownloadStatus to
                            // another value from outside ends the loop after the current read, and
                            // no callback follows.
                            while (DownloadStatus == 1)
                            {
                                // Reads up to 102400 bytes at a time. Read may return fewer, so
                                // only size bytes are written and counted.
                                byte[] bytes = new byte[102400];
                                int size = stream.Read(bytes, 0, bytes.Length);
                                if (size > 0)
                                {
                                    writer.Write(bytes, 0, size);
                                    readLength += size;
                                    // For example, with FileSize 204800, the first full read gives
                                    // 102400*100/204800 = 50 and the second gives 100.
                                    if (FileSize > 0) DownloadProgress = Math.Round(readLength * 100.0d / FileSize, 1);
                                }
                                // Finished when the stream reports its end (size 0) or the known
                                // length has been read. With no length, only the end of the stream
                                // finishes it.
                                if (size <= 0 || (FileSize > 0 && readLength >= FileSize)) DownloadStatus = 2;
                            }
                            stream.Close();
                            stream.Dispose();
                        }
                        writer.Close();
                        writer.Dispose();
                    }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or writing sets the status back to 0 and is
                        // logged. The bytes already written stay in the file at savePath.
                        DownloadStatus = 0;
                        IxroVo.CoreLibrary.PublicLib.LogHelper.Error(ex);
                    }
                    if (DownloadStatus == 2) callback.Invoke();
                }, null);
            }
            catch (Exception ex)
            {
                // Reached only if creating or starting the request throws.
                if (request != null) request.Abort();
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                IxroVo.CoreLibrary.PublicLib.LogHelper.Error(ex);
            }
        }
    }
    #endregion

    #region 分页
    /// <summary>
    /// Paging values: total items, current page index and items per page. Nothing here computes
    /// from them.
    /// </summary>
    public class PageDataModel
    {
        public int TotalCount { get; set; }
        public int CurrentPageIndex { get; set; }
        public int OnePageNum { get; set; }
    }
    #endregion

    #region 用于对话框选择
    /// <summary>
    /// Opt-in serialization reads and writes only Id, DicName and Tag. IsSelected is local
    /// selection state for the dialog list.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class DicModel : GalaSoft.MvvmLight.ViewModelBase
    {
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string Id { get; set; }
        private string dicName;
        [Newtonsoft.Json.JsonPropertyAttribute]
        public string DicName
        {
            get { return dicName; }
            set
            {
                dicName = value;
                this.RaisePropertyChanged("DicName");
            }
        }


        [Newtonsoft.Json.JsonPropertyAttribute]
        public string Tag { get; set; }
        private bool isSelected;


        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }
    }
    #endregion
}

namespace Quabetor.HttpRequest.Models
{
    #region 图画书
    #region 添加
    /// <summary>
    /// Request body for adding a drawbook. ImageList carries its pages as DrawbookImageModel items,
    /// each with its own OrderNum.
    /// </summary>
    public class AddDrawbookModel
    {
        public string Id { get; set; }
        public string BookName { get; set; }
        public string Intro { get; set; }
        public string GradeId { get; set; }
        public string CoverImg { get; set; }
        public string UploaderId { get; set; }
        public string SchoolId { get; set; }
        public List<DrawbookImageModel> ImageList { get; set; }
    }
    #endregion
    #region 图片模型
    public class DrawbookImageModel
    {
        public string Id { get; set; }
        public string ImagePath { get; set; }
        public string Thumbnail { get; set; }
        public int OrderNum { get; set; }
    }
    #endregion
    #region 绘本列表模型
    public class DrawbookListModel
    {
        public string BookId { get; set; }
        public string BookName { get; set; }
        public string Intro { get; set; }
        public string CoverImg { get; set; }
        public string Publisher { get; set; }
        public string Author { get; set; }
        public int FavoriteNum { get; set; }
        public int ViewNum { get; set; }
        public double Score { get; set; }
        public int ScorePeopleNum { get; set; }
        public DateTime AddDate { get; set; }
        public int IsMpp { get; set; }
        public int MppCount { get; set; }
        public string GradeName { get; set; }
    }
    #endregion
    #region 绘本详情模型
    /// <summary>
    /// Detail form of one drawbook. It shares DrawbookImageModel with AddDrawbookModel, and its key
    /// is named Id where DrawbookListModel uses BookId.
    /// </summary>
    public class DrawbookModel
    {
        public string Id { get; set; }
        public string BookName { get; set; }
        public string Intro { get; set; }
        public string GradeId { get; set; }
        public string GradeName { get; set; }
        public string CoverImg { get; set; }
        public List<DrawbookImageModel> ImageList { get; set; }
    }
    #endregion
    #endregion
}

namespace Quabetor.HttpRequest.Models
{
    /// <summary>
    /// 服务器HTTP响应的模型
    /// </summary>
    public class HttpResponseModel
    {
        public int ResponseStatus { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Untyped payload. FileModel.Upload calls ToString on it and parses the result as JSON, so
        /// there it must render as the JSON text of FileResponseModel.
        /// </summary>
        public object Data { get; set; }
    }

    /// <summary>
    /// 服务器响应状态码（HttpResponseModel.ResponseStatus）
    /// </summary>
    public enum ResponseStatusCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 令牌过期，需重新获取令牌
        /// </summary>
        TOKENTOOLD = 4
    }
}

namespace Quabetor.HttpRequest.Models
{
    #region 发布接口图片模型
    /// <summary>
    /// Every serialized member has an explicit JSON name, so renaming a property keeps its name in
    /// the JSON. IsSelected has no attribute and is never serialized.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class PubFileModel : GalaSoft.MvvmLight.ObservableObject
    {
        [Newtonsoft.Json.JsonPropertyAttribute("Id")]        
        public string Id { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("FileName")]
        public string FileName { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("CoverImg")]
        public string CoverImg { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("FilePath")]
        public string FilePath { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("Tag")]
        public string Tag { get; set; }
        [Newtonsoft.Json.JsonPropertyAttribute("FileSize")]
        public double FileSize { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("IsNew")]
        public int IsNew { get; set; }

        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; this.RaisePropertyChanged("IsSelected"); }
        }
    }
    #endregion
}

namespace Quabetor.HttpRequest.Models
{
    /// <summary>
    /// Names the item to delete by Id, together with the creator's account and Tag.
    /// </summary>
    public class PubDelModel
    {
        public string Id { get; set; }
        /// <summary>
        /// 创建者账号ID
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 标记
        /// </summary>
        public string Tag { get; set; }
    }
}

namespace Quabetor.HttpRequest.Models
{
    /// <summary>
    /// A downloadable resource with the same download steps as FileModel. Here FileSize is a double
    /// set from ContentLength without a cast, and each assignment also refreshes FileSizeFormat.
    /// </summary>
    public class ResourceFileModel : ObservableObject
    {
        public string ResId { get; set; }
        public string FileName { get; set; }
        public string CoverImg { get; set; }
        public int ResType { get; set; }
        public string FilePath { get; set; }

        private double fileSize;
        public double FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                RaisePropertyChanged("FileSize");
                // Keeps the display text in step with the size. The cast to long drops any
                // fraction, so 1536.7 is formatted as 1536 bytes.
                FileSizeFormat = IxroVo.CoreLibrary.PublicLib.FileHelper.GetFileSize((long)fileSize);
            }
        }

        private string fileSizeFormat;
        public string FileSizeFormat
        {
            get { return fileSizeFormat; }
            set { fileSizeFormat = value; RaisePropertyChanged("FileSizeFormat"); }
        }

        private int downloadStatus = 0; //0 未下载  1 正在下载 2 已下载
        public int DownloadStatus
        {
            get { return downloadStatus; }
            set
            {
                downloadStatus = value;
                RaisePropertyChanged("DownloadStatus");
            }
        }

        private double downloadProgress = 0;
        public double DownloadProgress
        {
            get { return downloadProgress; }
            set
            {
                downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        public void StartDownload(string savePath, Action callback)
        {
            System.Net.HttpWebRequest request = null;
            System.IO.FileStream writer = null;
            System.IO.Stream stream = null;
            try
            {
                DownloadStatus = 1;
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(FilePath);
                request.BeginGetResponse((ar) =>
                {
                    try
                    {
                    var response = request.EndGetResponse(ar);
                    // Goes through the setter, so FileSizeFormat is also rebuilt from the response
                    // length, which is -1 when the server sends none.
                    FileSize = response.ContentLength;
                    using (writer = new System.IO.FileStream(savePath, System.IO.FileMode.Create))
                    {
                        using (stream = response.GetResponseStream())
                        {
                            var readLength = 0.0d;
                            while (DownloadStatus == 1)
                            {
                                byte[] bytes = new byte[102400];
                                int size = stream.Read(bytes, 0, bytes.Length);
                                if (size > 0)
                                {
                                    writer.Write(bytes, 0, size);
                                    readLength += size;
                                    if (FileSize > 0) DownloadProgress = Math.Round(readLength * 100.0d / FileSize, 1);
                                }
                                if (size <= 0 || (FileSize > 0 && readLength >= FileSize)) DownloadStatus = 2;
                            }
                            stream.Close();
                            stream.Dispose();
                        }
                        writer.Close();
                        writer.Dispose();
                    }
                    }
                    catch (Exception ex)
                    {
                        DownloadStatus = 0;
                        IxroVo.CoreLibrary.PublicLib.LogHelper.Error(ex);
                    }
                    if (DownloadStatus == 2) callback.Invoke();
                }, null);
            }
            catch (Exception ex)
            {
                if (request != null) request.Abort();
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                IxroVo.CoreLibrary.PublicLib.LogHelper.Error(ex);
            }
        }
    }
}

namespace Quabetor.HttpRequest.Models
{
    public class PubLinkModel
    {
        public string Id { get; set; }
        public string LinkTitle { get; set; }
        public string LinkLogo { get; set; }
        public string LinkUrl { get; set; }
        public string Tag { get; set; }
    }

    /// <summary>
    /// Only OrderNum notifies a bound view, so reordering photos updates the display while changes
    /// to the other properties do not.
    /// </summary>
    public class PubPhotoModel : GalaSoft.MvvmLight.ObservableObject
    {
        public string PhotoId { get; set; }
        public string PhotoName { get; set; }
        public string Thumbnail { get; set; }
        public string PhotoPath { get; set; }
        public string Tag { get; set; }

        private int orderNum;
        public int OrderNum
        {
            get { return this.orderNum; }
            set
            {
                this.orderNum = value;
                this.RaisePropertyChanged("OrderNum");
            }
        }
    }

    public class PubVideoModel
    {
        public string VideoId { get; set; }
        public string VideoName { get; set; }
        public string CoverImg { get; set; }
        public string Mp4Path { get; set; }
    }
}
