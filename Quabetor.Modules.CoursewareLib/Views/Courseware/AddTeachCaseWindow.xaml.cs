/*
 * Lets the user pick a local video, transcodes it to H.264 MP4 with the bundled ffmpeg, takes one
 * JPEG frame as a cover, and uploads both to the teach-case paths held in a PubFileModel. The
 * caller reads that model through VideoModel after OK returns a true dialog result. Picking a file
 * builds the model and starts a BackgroundWorker. Its DoWork runs the transcode, the thumbnail,
 * the chunked video upload and the cover upload in that order, then deletes the temp files. Worker
 * progress uses the percentage argument as a stage code (0 transcode, 1 video upload, 2 cover
 * upload) and the user state as the percent shown.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views.Upload;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Upload;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Quabetor.Modules.CoursewareLib.Views.Courseware
{
    /// <summary>
    /// AddTeachCaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddTeachCaseWindow : Window
    {
        //转码进度的计算是使用video总的长度，当前进度的长度 / video总的长度 * 100 为当前进度百分比
        private BackgroundWorker bgWorker;//多线程池
        /// <summary>
        /// Total length in seconds, parsed from ffmpeg's Duration line. Each time= position is
        /// divided by it to get the transcode percent. FormatVideoMp4 zeroes it before each run.
        /// </summary>
        private double timeCount; //视频总长度
        /// <summary>
        /// Starts as the user's chosen file and is replaced by the transcoded temp MP4 inside
        /// DoWork until that temp file is deleted.
        /// </summary>
        private string localPath;//要上传的本地视频路径
        /// <summary>
        /// 上传状态
        /// </summary>
        public E_Upload_Status UploadStatus
        {
            // Write-only. It stores the stage that the OK and close buttons test and updates the
            // status label, so it must be set on the UI thread. OnProgress and OnWorkCompleted run
            // there because the worker is created on that thread.
            set
            {
                uploadStatus = value;
                switch (uploadStatus)
                {
                    case E_Upload_Status.未开始:
                        this.runStatus.Text = "准备中";
                        break;
                    case E_Upload_Status.Transcoding:
                        this.runStatus.Text = "转码中";
                        break;
                    case E_Upload_Status.上传中:
                        this.runStatus.Text = "上传中";
                        break;
                    case E_Upload_Status.上传完成:
                        this.runStatus.Text = "已完成";
                        break;
                    default:
                        break;
                }
            }
        }
        private E_Upload_Status uploadStatus;
        /// <summary>
        /// Rebuilt on every file pick. FilePath and CoverImg are the remote targets. FileName
        /// starts as the source name without extension and may be replaced from the name box on OK.
        /// </summary>
        private PubFileModel videoModel;
        public PubFileModel VideoModel { get { return videoModel; } }

        public AddTeachCaseWindow()
        {
            this.InitializeComponent();

            this.btnSelect.Click += BtnSelect_Click;
            this.btnOK.Click += BtnOK_Click;
            this.btnClose.Click += BtnCancel_Click;
            this.btnPlay.Click += BtnPlay_Click;
            // Disposes every tracked ffmpeg runner. The loop ends only if each Dispose removes its
            // entry from RunCommandUtils.AllUtils. It then asks the worker to stop and releases
            // the VLC player.
            this.Unloaded += (object sender, RoutedEventArgs e) =>
            {
                while (RunCommandUtils.AllUtils.Count > 0)
                {
                    RunCommandUtils.AllUtils[0].Dispose();
                }
                if (bgWorker.IsBusy)
                    bgWorker.CancelAsync();
                this.media.Dispose();
            };

            this.Loaded += (object sender, RoutedEventArgs e) =>
            {
                this.InitVlcControl();
            };

            // Built on the UI thread, so ProgressChanged and RunWorkerCompleted are raised back on
            // it. Cancellation support lets Unloaded stop the chunk loop and skip the cover
            // upload.
            bgWorker = new BackgroundWorker();
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.DoWork += new DoWorkEventHandler(this.DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWorkCompleted);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(this.OnProgress);
        }

        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            // The player is created asynchronously in InitVlcControl and may still be null on an
            // early click. Once DoWork finishes, localPath is the original file again.
            if (this.media.SourceProvider.MediaPlayer != null)
            {
                this.media.SourceProvider.MediaPlayer.Play(this.localPath);
            }
        }

        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Only one pipeline runs at a time. A pick while the worker is busy is ignored,
            // because RunWorkerAsync throws on a busy worker.
            if (bgWorker.IsBusy)
                return;
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = false;
            ofd.Filter = "视频文件(*.avi;*.mpg;*.3gp;*.mov;*.flv;*.mp4;*.wmv)|*.avi;*.mpg;*.3gp;*.mov;*.flv;*.mp4;*.wmv";
            if (ofd.ShowDialog() != true)
                return;

            this.bdUpload.Visibility = Visibility.Visible;
            this.btnPlay.Visibility = Visibility.Hidden;
            this.UploadStatus = E_Upload_Status.未开始;
            this.runProgress.Text = "0";

            localPath = ofd.FileName;
            // One GUID names both remote files, e.g. abc.mp4 under PathTeachCase and abc.jpg under
            // its img/ folder. The text after the last '/' becomes the uploaded file name.
            string guid = Guid.NewGuid().ToString();
            string videoFileName = guid + ".mp4";
            string coverFileName = guid + ".jpg";
            this.videoModel = new PubFileModel()
            {
                Id = guid,
                FileName = System.IO.Path.GetFileNameWithoutExtension(localPath),
                CoverImg = ConfigBase.SoftConfigInfo.PathTeachCase + "img/" + coverFileName,
                FilePath = ConfigBase.SoftConfigInfo.PathTeachCase + videoFileName,
                IsSelected = false,
                IsNew = 1
            };
            bgWorker.RunWorkerAsync();
            this.btnSelect.Content = "重新选择";
            this.gridVideo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs on the worker thread. Each step needs the previous one's output: the thumbnail is
        /// cut from the transcoded file, and the upload sends it. Any exception is rethrown and
        /// reaches OnWorkCompleted as e.Error.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //转成标准MP4
                string tempVideoPath = System.IO.Path.GetDirectoryName(localPath) + "\\temp-" + System.IO.Path.GetFileNameWithoutExtension(localPath) + ".mp4";
                // For D:\v\a.avi the temp target is D:\v\temp-a.mp4, beside the source. The call
                // blocks until ffmpeg exits.
                FormatVideoMp4(localPath, tempVideoPath);
                string sourcePath = localPath;
                // Until the cleanup below localPath points at the temp MP4, which is what
                // UploadVideo sends and what gets deleted at the end.
                localPath = tempVideoPath;

                //生成缩略图
                string tempVideoImagePath = System.IO.Path.GetDirectoryName(localPath) + "\\temp-" + System.IO.Path.GetFileNameWithoutExtension(localPath) + ".jpg";
                // localPath now names the temp MP4, so in the example above the cover becomes
                // D:\v\temp-temp-a.jpg.
                CreateThumbnail(localPath, tempVideoImagePath);

                //上传video
                UploadVideo();

                //上传缩略图
                UploadThumbnail(tempVideoImagePath);

                //删除临时文件
                if (System.IO.File.Exists(localPath))
                    System.IO.File.Delete(localPath);
                if (System.IO.File.Exists(tempVideoImagePath))
                    System.IO.File.Delete(tempVideoImagePath);
                // Restored so the preview button plays the user's original file.
                localPath = sourcePath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnProgress(object sender, ProgressChangedEventArgs e)
        {
            // Every ReportProgress call here passes a double as user state. It is rounded to one
            // decimal, e.g. 37.46 shows as 37.5.
            if (e.UserState != null)
            {
                double value = Math.Round((double)e.UserState, 1);

                // The percentage argument is a stage code, not a percent.
                switch (e.ProgressPercentage)
                {
                    case 0:
                        this.UploadStatus = E_Upload_Status.Transcoding;
                        break;
                    case 1:
                        this.UploadStatus = E_Upload_Status.上传中;
                        break;
                    case 2:
                        this.UploadStatus = E_Upload_Status.上传中;
                        break;
                }

                this.runProgress.Text = value.ToString();
            }
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the label stays on its last stage and uploadStatus never reaches complete,
            // so OK keeps refusing. The error is only logged.
            if (e.Error != null)
            {
                LogHelper.Error(e.Error);
                return;
            }

            if (!e.Cancelled)
            {
                this.UploadStatus = E_Upload_Status.上传完成;
                this.bdUpload.Visibility = Visibility.Hidden;
                this.btnPlay.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ffmpeg writes its banner and progress to stderr. With Duration 00:01:30.00, timeCount is
        /// 90, and a later time=00:00:45.00 line gives 45 / 90 * 100 = 50, reported as stage 0.
        /// Parse errors are logged and not thrown into the process reader.
        /// </summary>
        private void ffmpeg_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            try
            {
                var tempData = e.Data;
                if (tempData == null)
                {
                    return;
                }
                if (tempData.Contains("Duration"))
                {
                    var indexTemp = tempData.IndexOf("Duration");
                    var indexIndex1 = tempData.IndexOf(":", indexTemp);
                    var indexIndex2 = tempData.IndexOf(",", indexIndex1);
                    // Takes the text between the first ':' after Duration and the next ',', e.g. "
                    // 00:01:30.00" from "Duration: 00:01:30.00, start: ...".
                    string strduration = tempData.Substring(indexIndex1 + 1, indexIndex2 - indexIndex1 - 1);
                    if (strduration.Trim() != "N/A")
                    {
                        this.timeCount = ConvertStringtoSecond(strduration);
                    }
                }
                if (tempData.Contains("time="))
                {
                    var indexTemp = tempData.IndexOf("time=");
                    var indexIndex1 = tempData.IndexOf("=", indexTemp);
                    var indexIndex2 = tempData.IndexOf("bitrate", indexIndex1);
                    // Takes the text between "time=" and "bitrate", e.g. "00:00:45.00 ".
                    string time = tempData.Substring(indexIndex1 + 1, indexIndex2 - indexIndex1 - 1);
                    var tempint = ConvertStringtoSecond(time) / timeCount * 100;
                    bgWorker.ReportProgress(0, tempint);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is in flight before a file is picked or after completion, so the dialog
            // closes without asking. Otherwise the user must confirm.
            if (uploadStatus == E_Upload_Status.上传完成 || uploadStatus == E_Upload_Status.未开始)
            {
                this.DialogResult = false;
                return;
            }

            if (IxroVoMessageBox.Show(this, "确定取消上传吗？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                this.DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK is accepted only after the upload completes. A non-empty name box replaces the
            // default name, trimmed.
            if (this.uploadStatus == E_Upload_Status.上传完成)
            {
                if (!string.IsNullOrEmpty(this.txtVideoName.Text))
                {
                    this.videoModel.FileName = this.txtVideoName.Text.Trim();
                }

                this.DialogResult = true;
            }
            else
            {
                IxroVoMessageBox.Show(this, "请等待视频上传完成");
            }
        }

        /// <summary>
        /// 初始化vlc控件
        /// </summary>
        private void InitVlcControl()
        {
            // The player is created on a pool thread. The continuation wires Playing and Stopped,
            // whose events arrive off the UI thread, so button visibility is changed through the
            // Dispatcher.
            Task.Factory.StartNew(() =>
            {
                //不能在UI线程中加载控件所以无法绑定VLC控件 初始化的时候在ContinueWith执行下面的函数
                media.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory);
            }).ContinueWith(t =>
            {
                media.SourceProvider.MediaPlayer.Playing += (sender, e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.btnPlay.Visibility = Visibility.Hidden;
                    }));
                };

                media.SourceProvider.MediaPlayer.Stopped += (sender, e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.btnPlay.Visibility = Visibility.Visible;
                    }));
                };
            });
        }

        /// <summary>
        /// Sends the temp MP4 in FileSplit pieces. The next offset is the received byte count the
        /// server reports, not the local piece length, so the server decides where each request
        /// resumes.
        /// </summary>
        private void UploadVideo()
        {
            //文件已经传上去的字节数量
            double lOffset = 0;
            //文件大小
            double lFileSize = 0;
            //失败次数
            int failTimes = 0;

            //分片文件
            FileSplit fSplit = new FileSplit(this.localPath);

            lFileSize = fSplit.FileSize;

            string sFileName = this.videoModel.FilePath.Substring(this.videoModel.FilePath.LastIndexOf(@"/") + 1);
            while (lOffset < lFileSize)
            {
                if (bgWorker.CancellationPending)
                {
                    break;
                }

                //1.分配key(文件名和参数)
                string path = this.videoModel.FilePath;
                int start = (int)lOffset; //起始偏移
                // With a 10 MB file and 4 MB pieces, offsets 0 and 4 send 0. At 8, 8 + 4 >= 10, so
                // 1 is sent.
                int finish = lOffset + fSplit.PieceSize >= lFileSize ? 1 : 0; //本段发送的字节是文件的结尾，那么传1，表示文件后面没其他数据了
                int continued = 0;

                UploadCarveFileHandler httpRequest = new UploadCarveFileHandler(path, start, finish, continued);

                //提交数据
                byte[] res = fSplit.GetPieceByOffset((int)lOffset);

                HttpResponseModel response = httpRequest.PostFile(res, sFileName);

                if (response != null && response.ResponseStatus == 1)
                {
                    FileResponseModel fileResult = JsonHelper.ToObject<FileResponseModel>(response.Data.ToString());
                    //把此次上传后，文件已经被上传的字节总数保存到lOffset
                    lOffset = fileResult.StartOffset;
                    // E.g. 8 MB confirmed of 10 MB reports 80 as stage 1.
                    bgWorker.ReportProgress(1, lOffset * 100 / lFileSize);
                }
                else
                {
                    //上传失败，服务器没有返回文件接收情况，则重试3次
                    if (failTimes == 3)
                        throw new Exception("上传失败！");
                    // A failure resends the same offset at once. failTimes is never reset, so the
                    // fourth failed request overall, not in a row, throws.
                    failTimes++;
                }
            }
        }

        private void UploadThumbnail(string thumbnailPath)
        {
            // A cancelled run skips the cover upload.
            if (bgWorker.CancellationPending)
            {
                return;
            }

            //读取缩略图
            System.IO.FileInfo file = new System.IO.FileInfo(thumbnailPath);
            // The whole cover is read into memory and posted in one request at offset 0. Success
            // reports stage 2 at 100, and failure throws into e.Error.
            byte[] buffer = new byte[file.Length];

            using (System.IO.FileStream fileStream = file.OpenRead())
            {
                fileStream.Seek(0, System.IO.SeekOrigin.Current);
                fileStream.Read(buffer, 0, buffer.Length);
            }

            //1.分配key(文件名和参数)
            string path = this.videoModel.CoverImg;
            int start = 0; //起始偏移
            UploadFileHandler httpRequest = new UploadFileHandler(path, start);

            //提交数据
            string sFileName = this.videoModel.CoverImg.Substring(this.videoModel.CoverImg.LastIndexOf(@"/") + 1);
            HttpResponseModel response = httpRequest.PostFile(buffer, sFileName);
            if (response != null && response.ResponseStatus == 1)
            {
                bgWorker.ReportProgress(2, 100d);
            }
            else
            {
                throw new Exception("上传缩略图失败！");
            }
        }

        private void FormatVideoMp4(string iSourceFileFullPath, string iTargetFullName)
        {
            if (System.IO.File.Exists(iTargetFullName))
                System.IO.File.Delete(iTargetFullName);

            // Output settings: H.264 at CRF 24, AAC 96k at 44.1 kHz, 29.97 fps, and yuv420p.
            // faststart moves the index to the file's front.
            string cmdargus = string.Format("-i \"{0}\" -threads 2 -vcodec libx264 -preset slow -crf 24 -acodec aac -ab 96k -ar 44100 -r 29.97 -movflags +faststart -y -pix_fmt yuv420p \"{1}\"", iSourceFileFullPath, iTargetFullName);
            // Cleared so a duration from a previous file is not used for this one's percentages.
            this.timeCount = 0;
            RunCommandUtils ffmpeg = new RunCommandUtils(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"FFmpeg", @"ffmpeg.exe"), cmdargus, string.Empty, false)
            {
                Object1 = System.IO.Path.GetFileName(iSourceFileFullPath)
            };
            ffmpeg.ErrorDataReceived += this.ffmpeg_ErrorDataReceived;
            // Blocks the worker thread until ffmpeg exits, while its stderr lines drive progress.
            ffmpeg.WaitExit();
        }

        /// <summary>
        /// Splits on ':' and '.' and needs four parts. " 00:01:30.00" gives 0 + 60 + 30 = 90, since
        /// int.Parse accepts the leading space. Any parse failure is logged and 0 is returned.
        /// </summary>
        private double ConvertStringtoSecond(string input)
        {
            double seconds = 0.0;
            try
            {
                char[] separators = new char[] { ':', '.' };
                string[] parts = input.Split(separators);
                double hourSeconds = int.Parse(parts[0]) * 3600;
                double minuteSeconds = int.Parse(parts[1]) * 60;
                double wholeSeconds = int.Parse(parts[2]);
                double fractionSeconds = int.Parse(parts[3]) / 1000;
                seconds = ((hourSeconds + minuteSeconds) + wholeSeconds) + fractionSeconds;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            return seconds;
        }

        /// <summary>
        /// 调用ffmpeg生成视频截图
        /// </summary>
        /// <param name="iSourceFileFullPath">文件路径</param>
        private void CreateThumbnail(string iSourceFileFullPath, string iTargetFullName)
        {
            if (System.IO.File.Exists(iTargetFullName))
                System.IO.File.Delete(iTargetFullName);

            // Seeks to one second before decoding and writes a single frame as a JPEG image.
            string cmdargus = string.Format("-ss 00:00:01 -i \"{0}\" -y -f  image2 -vframes 1 \"{1}\"", iSourceFileFullPath, iTargetFullName);
            new RunCommandUtils(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"FFmpeg", @"ffmpeg.exe"), cmdargus, string.Empty, false).WaitExit();
        }
    }
}
