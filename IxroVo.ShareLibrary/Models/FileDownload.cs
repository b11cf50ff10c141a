/*
 * Downloads one server file to SaveFilePath over HTTP and resumes from DownloadedSize. On resume
 * it sends a Range request and seeks the local file stream to the same offset. StartDownloadTask
 * sends the request asynchronously, and the response callback copies the body in 100 KB chunks
 * while IsDownloading stays true. Each chunk raises DownloadedSize, which refreshes the size text
 * and the percentage. A DispatcherTimer created in the constructor calls InitSpeed every second to
 * turn the byte delta into a rate. StopDownload ends the loop; Complete sets the finished flags,
 * deletes the per-user FileId .data file and raises DownloadComplated.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Threading;

namespace IxroVo.ShareLibrary.Models
{
    /// <summary>
    /// Opt-in serialization persists the IDs, paths, sizes and status flags, so a saved instance
    /// can be reloaded and resumed. DownloadProgress and Speed are not saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FileDownload : ViewModelBase
    {
        /// <summary>
        /// The DownloadedSize seen at the previous timer tick. InitSpeed subtracts it from the
        /// current size to get the bytes received since then.
        /// </summary>
        private long downloadedBytes;
        DispatcherTimer timer;
        /// <summary>
        /// Static, so every FileDownload instance shares one lock for the speed calculation.
        /// </summary>
        private static object syncObject = new object();
        private string fileName;
        private long downloadedSize;
        private long fileTotalSize;
        private double downloadProgress;
        private string downloadedSizeStr;
        private string fileTotalSizeStr;
        private bool isDownloading;
        private bool isCompleted;
        private bool isError;
        private double speed;

        [JsonProperty(PropertyName = "FileId")]
        public string FileId { get; set; }

        [JsonProperty(PropertyName = "FileName")]
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        [JsonProperty(PropertyName = "SaveFilePath")]
        public string SaveFilePath { get; set; }

        [JsonProperty(PropertyName = "ServerFilePath")]
        public string ServerFilePath { get; set; }

        /// <summary>
        /// Setting this also updates DownloadedSizeStr and DownloadProgress, so FileTotalSize
        /// should already be set. For example, 512000 of 2048000 gives 25. With a total of 0,
        /// double division gives Infinity, or NaN when both are 0.
        /// </summary>
        [JsonProperty(PropertyName = "DownloadedSize")]
        public long DownloadedSize
        {
            get { return downloadedSize; }
            set
            {
                downloadedSize = value;
                DownloadedSizeStr = FileHelper.GetFileSize(downloadedSize);
                DownloadProgress = (downloadedSize * 100.0) / FileTotalSize;
                RaisePropertyChanged("DownloadedSize");
            }
        }

        [JsonProperty(PropertyName = "FileTotalSize")]
        public long FileTotalSize
        {
            get { return fileTotalSize; }
            set
            {
                fileTotalSize = value;
                // Passes the new total to FileHelper.GetFileSize to keep the display text in step.
                // DownloadProgress is not recomputed here.
                FileTotalSizeStr = FileHelper.GetFileSize(FileTotalSize);
                RaisePropertyChanged("FileTotalSize");
            }
        }

        public double DownloadProgress
        {
            get { return downloadProgress; }
            set
            {
                downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        [JsonProperty(PropertyName = "DownloadedSizeStr")]
        public string DownloadedSizeStr
        {
            get { return downloadedSizeStr; }
            set
            {
                downloadedSizeStr = value;
                RaisePropertyChanged("DownloadedSizeStr");
            }
        }

        [JsonProperty(PropertyName = "FileTotalSizeStr")]
        public string FileTotalSizeStr
        {
            get { return fileTotalSizeStr; }
            set
            {
                fileTotalSizeStr = value;
                RaisePropertyChanged("FileTotalSizeStr");
            }
        }

        [JsonProperty(PropertyName = "IsDownloading")]
        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }

        [JsonProperty(PropertyName = "IsCompleted")]
        public bool IsCompleted
        {
            get { return isCompleted; }
            set
            {
                isCompleted = value;
                RaisePropertyChanged("IsCompleted");
            }
        }

        [JsonProperty(PropertyName = "IsError")]
        public bool IsError
        {
            get { return isError; }
            set
            {
                isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        public double Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        /// <summary>
        /// 每次下载读取的字节数
        /// </summary>
        private int readBytes = 102400;

        /// <summary>
        /// Used both as the timer period and as the divisor in InitSpeed, so Speed stays in bytes
        /// per second. For example, 204800 bytes over 1000 ms gives 204800.
        /// </summary>
        private int interval = 1000;

        public FileDownload()
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that creates it, so
            // construct instances on the UI thread.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(interval);
            timer.Tick += timer_Tick;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            InitSpeed();
        }

        public void StartDownloadTask()
        {
            timer.Start();
            HttpWebRequest request= null;
            FileStream writer = null;
            Stream stream = null;
            try
            {
                IsDownloading = true;

                request = (HttpWebRequest)WebRequest.Create(ServerFilePath);
                // AddRange(offset) asks the server for bytes from that offset to the end. The Seek
                // below writes them at the same position in the local file.
                if (downloadedSize > 0)
                {
                    request.AddRange(downloadedSize);
                }
                // The response is handled on a thread-pool callback, so the catch below covers
                // only creating and sending the request; the transfer has its own catch.
                request.BeginGetResponse(ar =>
                {
                    try
                    {
                    var response = request.EndGetResponse(ar);
                    // The total is taken only while still unknown. On a ranged request
                    // ContentLength counts only the remaining bytes, so a saved full total must
                    // not be replaced by it.
                    if (FileTotalSize == 0 && response.ContentLength > 0)
                    {
                        FileTotalSize = response.ContentLength;
                    }

                    // OpenOrCreate keeps the bytes already on disk, so a resumed download
                    // continues the existing partial file instead of truncating it.
                    using (writer = new FileStream(SaveFilePath, FileMode.OpenOrCreate))
                    {
                        writer.Seek(DownloadedSize, SeekOrigin.Begin);
                        using (stream = response.GetResponseStream())
                        {
                            // Loops until StopDownload or Complete clears IsDownloading. A Read of
                            // 0 before the total is reached marks the download as failed.
                            while (IsDownloading)
                            {
                                // A fresh 102400-byte buffer is allocated on every pass; Read may
                                // fill it only partly.
                                byte[] datas = new byte[readBytes];
                                int length = stream.Read(datas, 0, datas.Length);
                                if (length > 0)
                                {
                                    writer.Write(datas, 0, length);
                                    // This setter runs on the response callback thread, so
                                    // PropertyChanged for size, text and progress is raised from
                                    // there.
                                    DownloadedSize += length;
                                }
                                else if (FileTotalSize > 0 && DownloadedSize < FileTotalSize)
                                {
                                    IsError = true;
                                    IsDownloading = false;
                                    Speed = 0;
                                    break;
                                }
                                // The end of the stream, or reaching the known total, completes
                                // the download.
                                if (length == 0 || (FileTotalSize > 0 && DownloadedSize >= FileTotalSize))
                                {
                                    // Complete clears IsDownloading, so the loop exits at its next
                                    // check.
                                    Complete();
                                }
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
                        // Covers EndGetResponse failures, file errors and read errors. The timer
                        // keeps ticking, but InitSpeed returns early because IsDownloading is now
                        // false.
                        IsError = true;
                        IsDownloading = false;
                        LogHelper.Error(ex);
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // Reached only if creating or sending the request throws. Writer and stream are
                // assigned inside the callback, so they are normally still null here.
                IsError = true;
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
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Deletes the partial file and resets DownloadedSize, so the new request starts from
        /// the beginning.
        /// </summary>
        public void ReStartDownload()
        {
            if (File.Exists(SaveFilePath))
            {
                File.Delete(SaveFilePath);
            }
            DownloadedSize = 0;
            // Resetting the speed baseline with the size keeps the first reading after a restart
            // from going negative. For example, a baseline of 500000 against a new size of 0 would
            // give -500000.
            downloadedBytes = 0;
            StartDownloadTask();
        }

        /// <summary>
        /// The loop checks IsDownloading only between reads, so the current Read finishes first and
        /// then the callback closes the stream and the file. Calling StartDownloadTask again
        /// resumes from DownloadedSize.
        /// </summary>
        public void StopDownload()
        {
            IsDownloading = false;
            Speed = 0;
            timer.Stop();
        }

        /// <summary>
        /// 每1秒计算下载速度
        /// </summary>
        public void InitSpeed()
        {
            if (IsCompleted) return;
            if (!IsDownloading) return;

            lock (syncObject)
            {
                // Example: a previous baseline of 1048576 and a current size of 1253376 gives
                // (204800 * 1000.0) / 1000 = 204800 bytes per second.
                Speed = (DownloadedSize - downloadedBytes) * 1000.0 / interval;
                downloadedBytes = DownloadedSize;
            }
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        private void Complete()
        {
            try
            {
                IsCompleted = true;
                IsDownloading = false;
                Speed = 0;
                // The path is built by plain concatenation from the configured download data
                // directory, the user account, a backslash and FileId with a .data extension.
                string dataFile = ConfigBase.DownloadDataDirectory + ConfigBase.UserAccount + "\\" + FileId + ".data";
                if (File.Exists(dataFile))
                {
                    File.Delete(dataFile);
                }
                // Raised after the flags are set, so handlers already see IsCompleted true and
                // IsDownloading false.
                OnDownloadComplated();
            }
            catch (Exception ex)
            {
                IsError = true;
                LogHelper.Error(ex);
            }
        }

        public event EventHandler DownloadComplated;

        /// <summary>
        /// Passes null as EventArgs. Handlers run on whichever thread calls Complete, which is
        /// normally the response callback thread.
        /// </summary>
        public void OnDownloadComplated()
        {
            if (DownloadComplated != null)
            {
                DownloadComplated(this, null);
            }
        }
    }
}
