/*
 * Shows one video in an upload list, with playback, and for a newly picked file converts it to MP4
 * with a bundled FFmpeg, cuts a thumbnail and uploads both. The path constructor builds a
 * FileModel with GUID-based server paths and starts a BackgroundWorker. The worker's steps report
 * stage and percent through ReportProgress to the progress ring, and a successful run raises
 * UploadComplated. The model constructor marks an already stored item as complete and starts no
 * work. State is shared across steps: LocalFilePath is swapped during the worker, timeCount links
 * the conversion to its output parser, and currentUtils and the VLC control are disposed on
 * Unloaded.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Upload;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Vlc.DotNet.Core.Interops.Signatures;
using Vlc.DotNet.Wpf;

namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// UCUploadVideo.xaml 的交互逻辑
    /// </summary>
    public partial class UCUploadVideo : UserControl
    {
        /// <summary>
        /// Raised only by the delete button, with this control as sender and the current
        /// VideoModel.
        /// </summary>
        public delegate void RemoveItemHandler(object sender, FileModel removedItem);
        public event RemoveItemHandler RemoveItem;
        /// <summary>
        /// With no subscriber the call does nothing.
        /// </summary>
        public void OnRemoveItem(FileModel removedItem)
        {
            if (RemoveItem != null)
            {
                RemoveItem(this, removedItem);
            }
        }

        /// <summary>
        /// Raised from OnWorkCompleted only after a worker run that neither failed nor was
        /// cancelled.
        /// </summary>
        public delegate void UploadComplatedHandler(object sender, FileModel model);
        public event UploadComplatedHandler UploadComplated;
        public void OnUploadComplated(FileModel model)
        {
            if (UploadComplated != null)
            {
                UploadComplated(this, model);
            }
        }
        /// <summary>
        /// ProgressChanged and RunWorkerCompleted are raised on the thread that started the worker,
        /// the UI thread here, so their handlers may touch cpBar and btnDelete directly.
        /// </summary>
        BackgroundWorker bgWorker;
        /// <summary>
        /// Total media length in seconds parsed from FFmpeg output. FormatVideoMp4 resets it to 0
        /// before each run, and it is the divisor for the conversion percent.
        /// </summary>
        double timeCount = 0;
        /// <summary>
        /// While true, player time updates leave sliderPlay and runTime untouched.
        /// </summary>
        bool isMouseDown = false;
        /// <summary>
        /// VLC player hosted in borderMedia. InitVlcControl replaces it, and Unloaded disposes it.
        /// </summary>
        VlcControl control = null;
        /// <summary>
        /// The FFmpeg runner set last, either conversion or thumbnail; Unloaded disposes whichever
        /// one it holds.
        /// </summary>
        RunCommandUtils currentUtils = null;
        /// <summary>
        /// The user's file for new items. DoWork points it at the converted copy during upload and
        /// restores it after success.
        /// </summary>
        public string LocalFilePath { get; set; }
        public FileModel VideoModel { get; set; }
        /// <summary>
        /// True for items built from a local path. It decides whether playback opens LocalFilePath
        /// or the server FilePath.
        /// </summary>
        public bool IsNew { get; set; }
        private E_Upload_Status uploadStatus;
        /// <summary>
        /// 上传状态
        /// </summary>
        public E_Upload_Status UploadStatus
        {
            get
            {
                return uploadStatus;
            }
            set
            {
                uploadStatus = value;
            }
        }
        /// <summary>
        /// Both other constructors chain here, so the buttons, player and worker exist before they
        /// set visibility or start work.
        /// </summary>
        public UCUploadVideo()
        {
            InitializeComponent();
            this.btnDelete.Click += BtnDelete_Click;
            this.Unloaded += (sender, e) =>
            {
                if (currentUtils != null)
                {
                    currentUtils.Dispose();
                }
                control.Dispose();
            };
            // Returns before the native player exists; MediaPlayer stays null until the background
            // creation finishes.
            InitVlcControl();
            bgWorker = new BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += DoWork;
            bgWorker.RunWorkerCompleted += OnWorkCompleted;
            bgWorker.ProgressChanged += OnProgress;
        }

        /// <summary>
        /// One GUID names both server targets. A GUID g gives PathNotice + "g.mp4" and PathNotice +
        /// "img/g.jpg", while FileName keeps the original name. The file must exist for
        /// FileInfo.Length, and Convert.ToInt32 throws OverflowException for sizes above
        /// int.MaxValue bytes.
        /// </summary>
        public UCUploadVideo(string localPath) : this()
        {
            LocalFilePath = localPath;
            IsNew = true;
            // Delete stays hidden during the upload; OnWorkCompleted shows it again on success or
            // error.
            btnDelete.Visibility = Visibility.Hidden;
            cpBar.Visibility = Visibility.Visible;
            string fileId = Guid.NewGuid().ToString();
            string fileName = fileId + ".mp4";
            string thumbName = fileId + ".jpg";
            VideoModel = new FileModel
            {
                Id = fileId,
                FileName = System.IO.Path.GetFileName(localPath),
                FilePath = ConfigBase.SoftConfigInfo.PathNotice + fileName,
                Thumbnail = ConfigBase.SoftConfigInfo.PathNotice + "img/" + thumbName,
                FileSize = Convert.ToInt32(new FileInfo(localPath).Length),
                FileType = 1,
                OrderNum = 1,
                UploadProgress = 0,
                UploadStatus = (int)E_Upload_Status.未开始,
            };
            // The constructor returns at once while conversion and upload continue on a pool
            // thread.
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// No worker runs for a stored item, so neither UploadComplated nor progress is raised.
        /// </summary>
        public UCUploadVideo(FileModel model) : this()
        {
            VideoModel = model;
            IsNew = false;
            cpBar.Visibility = Visibility.Hidden;
            btnDelete.Visibility = Visibility.Visible;
            UploadStatus = E_Upload_Status.上传完成;
        }

        /// <summary>
        /// Runs on a pool thread and reaches the UI only through ReportProgress. The order matters:
        /// the thumbnail is cut from the converted file, and UploadThumbnail reads the image that
        /// CreateThumbnail wrote.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Set on the worker thread; nothing on screen reflects it.
                UploadStatus = E_Upload_Status.上传中;
                // The converted file is written beside the source as "temp-<name>.mp4"; any
                // earlier file of that name is deleted first by FormatVideoMp4.
                string fileNewFullName = Path.GetDirectoryName(LocalFilePath) + @"\temp-" + Path.GetFileNameWithoutExtension(LocalFilePath) + @".mp4";
                string sourceFilePath = LocalFilePath;
                FormatVideoMp4(LocalFilePath, fileNewFullName);
                // Until the upload ends LocalFilePath points at the converted copy, so the thumbnail
                // name becomes "temp-temp-<name>.jpg"; afterwards playback of a new item uses the
                // source file again.
                LocalFilePath = fileNewFullName;
                string thumbFileName = Path.GetDirectoryName(LocalFilePath) + @"\temp-" + Path.GetFileNameWithoutExtension(LocalFilePath) + @".jpg";
                // If conversion produced no file, nothing is uploaded and the worker fails.
                if (System.IO.File.Exists(LocalFilePath))
                {
                    CreateThumbnail(LocalFilePath, thumbFileName);
                    //上传视频
                    UploadVideo();
                    //上传缩略图
                    UploadThumbnail(thumbFileName);
                    // Only the converted copy is deleted; the user's original file is left in
                    // place.
                    if (System.IO.File.Exists(LocalFilePath))
                    {
                        System.IO.File.Delete(LocalFilePath);
                    }
                    LocalFilePath = sourceFilePath;
                }
                else
                {
                    throw new Exception("转码失败！");
                }
                // Reached only after a successful upload, because the else branch throws.
                if (File.Exists(thumbFileName))
                {
                    File.Delete(thumbFileName);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing routes the failure to OnWorkCompleted through e.Error, where it is
                // logged and the item stays in the uploading state.
                throw ex;
            }
        }

        /// <summary>
        /// Every ReportProgress call in this control passes an int as UserState, so the cast holds.
        /// </summary>
        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                int progrssValue = (int)e.UserState;
                // ProgressPercentage carries the stage, not a percent: 0 is conversion, 1 is video
                // upload, 2 is thumbnail upload. The percent travels in UserState.
                switch (e.ProgressPercentage)
                {
                    case 0:
                        cpBar.SetTitle("转码中");
                        break;
                    case 1:
                        cpBar.SetTitle("上传中");
                        break;
                    case 2:
                        cpBar.SetTitle("上传中");
                        break;
                    default:
                        break;
                }
                // The percent is applied whatever the stage, so the ring falls back from the end
                // of conversion to the start of the video upload.
                cpBar.SetPercent(progrssValue);
            }
        }

        /// <summary>
        /// A cancelled run leaves the ring and the buttons as they were.
        /// </summary>
        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the progress ring is hidden and the delete button shown, so the item can
            // still be removed.
            if (e.Error != null)
            {
                LogHelper.Error(e.Error);
                cpBar.Visibility = Visibility.Hidden;
                btnDelete.Visibility = Visibility.Visible;
                return;
            }
            if (!e.Cancelled)
            {
                this.UploadStatus = E_Upload_Status.上传完成;
                cpBar.Visibility = Visibility.Hidden;
                btnDelete.Visibility = Visibility.Visible;
                OnUploadComplated(VideoModel);
            }
        }

        /// <summary>
        /// Checked plays and unchecked pauses. A paused player resumes, and any other state opens
        /// media afresh: the local file for new items, or the FilePath string for stored ones.
        /// Before the player exists a click does nothing, yet the toggle stays checked.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnPlay.IsChecked.Value)
            {
                if (control.SourceProvider.MediaPlayer != null)
                {
                    if (control.SourceProvider.MediaPlayer.State == MediaStates.Paused)
                    {
                        control.SourceProvider.MediaPlayer.Play();
                    }
                    else if (IsNew)
                    {
                        control.SourceProvider.MediaPlayer.Play(new FileInfo(LocalFilePath));
                    }
                    else
                    {
                        control.SourceProvider.MediaPlayer.Play(VideoModel.FilePath);
                    }
                }
            }
            else if (control.SourceProvider.MediaPlayer != null)
            {
                control.SourceProvider.MediaPlayer.Pause();
            }
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            OnRemoveItem(VideoModel);
        }

        /// <summary>
        /// Handles each FFmpeg stderr line, looking for the Duration header and for progress lines.
        /// </summary>
        private void ffmpeg_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                string resposeInfo = e.Data;
                if (resposeInfo != null)
                {
                    if (resposeInfo.Contains("Duration"))
                    {
                        // Parses FFmpeg's stderr line "Duration: 00:01:30.50, ..." into total
                        // seconds, which later progress lines divide by.
                        int start = resposeInfo.IndexOf("Duration");
                        int startindex = resposeInfo.IndexOf(":", start);
                        int endindex = resposeInfo.IndexOf(",", startindex);
                        string strTime = resposeInfo.Substring(startindex + 1, endindex - startindex - 1);
                        if (strTime.Trim() != "N/A")
                        {
                            timeCount = ConvertStringtoSecond(strTime);
                        }
                    }
                    // With a 00:01:30.50 duration (90 s after truncation), the line
                    // "time=00:00:45.00 bitrate=..." gives "00:00:45.00 " and 45 / 90 * 100 = 50.
                    // A time= line without "bitrate" after it makes Substring throw, and the catch
                    // logs it.
                    if (resposeInfo.Contains("time="))
                    {
                        int start = resposeInfo.IndexOf("time=");
                        int startindex = resposeInfo.IndexOf("=", start);
                        int endindex = resposeInfo.IndexOf("bitrate", startindex);
                        string strTime = resposeInfo.Substring(startindex + 1, endindex - startindex - 1);
                        // Before a Duration line has been seen timeCount is 0, so the division
                        // gives infinity and Convert.ToInt32 throws; the catch below logs it and
                        // the line is skipped.
                        int progrssValue = Convert.ToInt32(ConvertStringtoSecond(strTime) / timeCount * 100);
                        object fun = ((RunCommandUtils)sender).Object1;
                        fun.ToString();
                        // Stage 0 marks conversion; ReportProgress is allowed because
                        // WorkerReportsProgress was set in the constructor.
                        bgWorker.ReportProgress(0, progrssValue);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #region 播放器设置
        /// <summary>
        ///  初始化播放器控件
        /// </summary>
        private void InitVlcControl()
        {
            if (control != null)
            {
                control.Dispose();
            }
            control = new VlcControl();
            borderMedia.Child = control;
            // The native player is created off the UI thread; the handlers are only attached once
            // it exists, so clicks before then find MediaPlayer null.
            Task.Factory.StartNew(new Action(() =>
            {
                control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            })
            ).ContinueWith(t =>
            {
                control.SourceProvider.MediaPlayer.MediaChanged += (sender, e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        runTime.Text = "00:00:00";
                        runLength.Text = "00:00:00";
                    }));
                };
                control.SourceProvider.MediaPlayer.TimeChanged += (sender, e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (control.SourceProvider.MediaPlayer != null)
                        {
                            if (!isMouseDown)
                            {
                                sliderPlay.Value = control.SourceProvider.MediaPlayer.Time;
                                runTime.Text = FormatTime(control.SourceProvider.MediaPlayer.Time);
                            }
                        }
                    }));
                };
                control.SourceProvider.MediaPlayer.Playing += (sender, e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Length is read once playback starts; the slider uses milliseconds, the
                        // same unit as Time.
                        this.sliderPlay.Maximum = control.SourceProvider.MediaPlayer.Length;
                        this.runLength.Text = FormatTime(control.SourceProvider.MediaPlayer.Length);
                    }));
                };
                control.SourceProvider.MediaPlayer.Stopped += (sender, e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // After a stop the state is not Paused, so the next check of the toggle
                        // opens the media again rather than resuming.
                        this.btnPlay.IsChecked = false;
                    }));
                };
            });
        }

        private string FormatTime(long time)
        {
            // VLC reports milliseconds; one millisecond is 10,000 ticks, so 90,500 ms becomes
            // 00:01:30.
            TimeSpan ts = TimeSpan.FromTicks((long)Math.Round(time * 10000000.0 / 1000, 0));
            // hh is the hours part of the TimeSpan, so a 25-hour length shows 01:00:00.
            return ts.ToString(@"hh\:mm\:ss");
        }
        #endregion

        #region 数据处理
        /// <summary>
        /// 上传视频
        /// </summary>
        private void UploadVideo()
        {
            int startOffset = 0;
            long fileSize = 0;
            int appendCount = 0;
            FileSplit fs = new FileSplit(LocalFilePath);
            fileSize = fs.FileSize;

            while (startOffset < fileSize)
            {
                // The third argument is 1 only for the piece that reaches the end. With 1 MB
                // pieces and a 2.5 MB file, offsets 0 and 1 MB send 0, and offset 2 MB sends 1
                // because 2 + 1 ≥ 2.5.
                UploadCarveFileHandler uploadFileHandler = new UploadCarveFileHandler(VideoModel.FilePath,
                    startOffset, startOffset + fs.PieceSize < fileSize ? 0 : 1, 0);
                byte[] b = fs.GetPieceByOffset(startOffset);
                string tempFileName = Path.GetFileName(VideoModel.FilePath);
                // Every piece is posted under the server file name, "<guid>.mp4".
                HttpResponseModel msg = uploadFileHandler.PostFile(b, tempFileName);
                if (msg != null && msg.ResponseStatus == 1)
                {
                    // The server returns the next offset, so a piece it did not fully accept is
                    // resent from where it stopped.
                    startOffset = JsonHelper.ToObject<FileResponseModel>(msg.Data.ToString()).StartOffset;
                    // Video upload fills 0 to 90 percent of the ring; the thumbnail upload jumps
                    // it to 100. Halfway through the file reports 45.
                    bgWorker.ReportProgress(1, Convert.ToInt32(startOffset * 0.9 * 100 / fileSize));
                }
                else
                {
                    // Failed posts resend the same piece; the fourth failure in total, not in a
                    // row, aborts the upload.
                    if (appendCount == 3)
                    {
                        throw new Exception("上传失败！");
                    }
                    appendCount++;
                }
            }
        }

        /// <summary>
        /// 上传缩略图
        /// </summary>
        /// <param name="thumbnailPath"></param>
        private void UploadThumbnail(string thumbnailPath)
        {
            // Reads the whole image into one buffer. A missing thumbnail makes FileInfo.Length
            // throw FileNotFoundException, which fails the worker.
            FileInfo info = new FileInfo(thumbnailPath);
            long dataLength = info.Length;
            UploadFileHandler uploadFileHandler = new UploadFileHandler(VideoModel.Thumbnail, 0);
            byte[] buffur = new byte[dataLength];
            using (FileStream fs = info.OpenRead())
            {
                fs.Seek(0, SeekOrigin.Current);
                fs.Read(buffur, 0, buffur.Length);
            }
            HttpResponseModel msg = uploadFileHandler.PostFile(buffur, Path.GetFileName(thumbnailPath));
            if (msg != null && msg.ResponseStatus == 1)
            {
                FileResponseModel model = JsonHelper.ToObject<FileResponseModel>(msg.Data.ToString());
                // Stage 2 with 100 fills the ring just before the worker finishes.
                bgWorker.ReportProgress(2, 100);
            }
            else
            {
                // Unlike video pieces, the thumbnail gets one attempt; any other response fails
                // the whole upload.
                throw new Exception("生成缩略图失败！");
            }
        }

        /// <summary>
        /// 转换视频格式FFmpeg
        /// </summary>
        /// <param name="iSourceFileFullPath"></param>
        /// <param name="iTargetFullName"></param>
        private void FormatVideoMp4(string iSourceFileFullPath, string iTargetFullName)
        {
            if (File.Exists(iTargetFullName))
            {
                File.Delete(iTargetFullName);
            }
            string arguments = string.Format("-i \"{0}\" -threads 2 -vcodec libx264 -preset slow -crf 24 -acodec aac -ab 96k -ar 44100 -r 29.97 -movflags +faststart -y -pix_fmt yuv420p \"{1}\"", iSourceFileFullPath, iTargetFullName);

            // Cleared so a duration parsed in an earlier run is not used for this file's percent.
            timeCount = 0;
            RunCommandUtils utils = new RunCommandUtils(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"FFmpeg\ffmpeg.exe"), arguments, string.Empty, false);
            currentUtils = utils;
            // The source file name travels with the runner; only the stderr handler reads Object1.
            utils.Object1 = Path.GetFileName(iSourceFileFullPath);
            utils.ErrorDataReceived += ffmpeg_ErrorDataReceived;
            utils.WaitExit();
        }

        /// <summary>
        /// 时间字符串转换为秒数
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private double ConvertStringtoSecond(string input)
        {
            double result = 0;
            try
            {
                // "00:01:30.50" splits into four parts; the fraction is divided by 1000 as an
                // integer, so it always adds 0 and the result is whole seconds.
                string[] times = input.Split(':', '.');
                var hour = int.Parse(times[0]) * 3600;
                var min = int.Parse(times[1]) * 60;
                var second = int.Parse(times[2]);
                var millseconds = int.Parse(times[3]) / 1000;
                result = hour + min + second + millseconds;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// 根据指定时间点创建视频快照
        /// </summary>
        /// <param name="iSourceFileFullPath"></param>
        /// <param name="iTargetFullName"></param>
        private void CreateThumbnail(string iSourceFileFullPath, string iTargetFullName)
        {
            if (File.Exists(iTargetFullName))
            {
                File.Delete(iTargetFullName);
            }
            // Takes one frame at the one-second mark; a clip shorter than that yields no image and
            // the thumbnail read then fails.
            string arguments = string.Format("-ss 00:00:01 -i \"{0}\" -y -f  image2 -vframes 1 \"{1}\"", iSourceFileFullPath, iTargetFullName);
            RunCommandUtils utils = new RunCommandUtils(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"FFmpeg\ffmpeg.exe"), arguments, string.Empty, false);
            // No stderr handler is attached, so the ring shows no change while the thumbnail is
            // cut; Unloaded now disposes this runner instead of the conversion one.
            currentUtils = utils;
            utils.WaitExit();
        }
        #endregion
    }
    /// <summary>
    /// Plain holder for a progress type and a progress value, both integers.
    /// </summary>
    public class UploadProgressModel
    {
        public int ProgressType { get; set; }
        public int ProgressValue { get; set; }
    }
}
