/*
 * Keeps the list of file downloads shown by the download control. Each download arrives as a
 * FileDownload message through the MVVM Light messenger, and on the control's first load the saved
 * records in the current user's download data folder are resumed. Download subscribes to
 * completion, adds the item, starts its task and broadcasts this view model so listeners can read
 * IsDownloading. Completion and cancel update that flag and rebroadcast it. The open commands use
 * the control stored by the load command as the owner window for their message boxes.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IxroVo.ShareLibrary.Models;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using System.Windows;

namespace IxroVo.ShareLibrary.ViewModels
{
    /// <summary>
    /// 文件下载视图模型
    /// </summary>
    public class UCFileDownloadViewModel
    {
        /// <summary>
        /// Makes the load command capture the control and read records only once, even if it fires
        /// again.
        /// </summary>
        private bool isFirstLoad = true;
        private ObservableCollection<FileDownload> downloadFileList = new ObservableCollection<FileDownload>();
        public ObservableCollection<FileDownload> DownloadFileList
        {
            get { return downloadFileList; }
            set { downloadFileList = value; }
        }

        private UCFileDownload ucFileDownload;
        private bool isDownloading = false;
        /// <summary>
        /// The setter raises no change notification, so consumers learn of changes from the
        /// UCFileDownloadViewModel message sent after each update.
        /// </summary>
        public bool IsDownloading
        {
            get { return isDownloading; }
            set { isDownloading = value; }
        }
        public UCFileDownloadViewModel()
        {
            // Registers with this instance as recipient, so every FileDownload sent through
            // Messenger.Default starts a download here.
            Messenger.Default.Register<FileDownload>(this, (m) =>
            {
                Download(m);
            });
        }

        #region 下载命令
        public ICommand UCFileDownloadLoadCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    if (isFirstLoad)
                    {
                        // The command parameter must be the UCFileDownload itself, or this cast
                        // throws.
                        ucFileDownload = (UCFileDownload)x;
                        isFirstLoad = false;
                        ReadDownloadRecord();
                    }
                });
            }
        }

        public ICommand ReDownloadCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FileDownload fileDownload = (FileDownload)x;
                    // Flags are reset before restarting so the row shows an active state again;
                    // this path does not go through Download, so no extra completion handler is
                    // attached.
                    fileDownload.IsError = false;
                    fileDownload.IsDownloading = true;
                    fileDownload.IsCompleted = false;
                    fileDownload.ReStartDownload();
                });
            }
        }

        public ICommand CancelDownloadCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FileDownload model = (FileDownload)x;
                    model.StopDownload();
                    // Builds the record path, e.g. FileId 42 gives the account folder plus
                    // "\42.data". This is the folder ReadDownloadRecord scans, so deleting the
                    // file keeps a cancelled download from resuming on the next load.
                    string historyFileName = ConfigBase.DownloadDataDirectory + ConfigBase.UserAccount + "\\" + model.FileId + ".data";
                    if (File.Exists(historyFileName))
                    {
                        File.Delete(historyFileName);
                    }
                    downloadFileList.Remove(model);
                    // Clears the flag when the list empties or every remaining item is completed.
                    // Unlike the completion handler, failed items here keep the flag set.
                    if (downloadFileList.Count == 0 || (downloadFileList.Count > 0 && downloadFileList.All(t => t.IsCompleted)))
                    {
                        this.IsDownloading = false;
                        Messenger.Default.Send<UCFileDownloadViewModel>(this);
                    }
                });
            }
        }

        public ICommand OpenFileCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FileDownload model = ((FileDownload)x);
                    if (System.IO.File.Exists(model.SaveFilePath))
                    {
                        // Starting a file path opens it with its associated program.
                        Process.Start(model.SaveFilePath);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucFileDownload), Application.Current.Resources["FileNoExsit"].ToString());
                    }
                });
            }
        }

        public ICommand OpenFolderCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    FileDownload model = ((FileDownload)x);
                    // Opens the folder containing the saved file, not the file itself.
                    string filePath = Path.GetDirectoryName(model.SaveFilePath);
                    if (Directory.Exists(filePath))
                    {
                        Process.Start("Explorer.exe", filePath);
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucFileDownload), Application.Current.Resources["FolderNoExsit"].ToString());
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// 停止下载
        /// </summary>
        public void StopDownload()
        {
            // Stops each download but leaves the items in the list and does not change
            // IsDownloading.
            foreach (FileDownload fileDownload in downloadFileList)
            {
                fileDownload.StopDownload();
            }
        }
        /// <summary>
        /// 读取下载记录
        /// </summary>
        private void ReadDownloadRecord()
        {
            try
            {
                if (!Directory.Exists(ConfigBase.DownloadDataDirectory + ConfigBase.UserAccount))
                {
                    Directory.CreateDirectory(ConfigBase.DownloadDataDirectory + ConfigBase.UserAccount);
                }
                // Every file in the folder is parsed as a FileDownload record, and null results
                // are skipped. An exception ends the loop, so later records are not loaded, and it
                // is only logged.
                string[] fileList = Directory.GetFiles(ConfigBase.DownloadDataDirectory + ConfigBase.UserAccount);
                foreach (string filePath in fileList)
                {
                    FileDownload fileDownload = JsonHelper.ToObject<FileDownload>(File.ReadAllText(filePath));
                    if (fileDownload != null)
                    {
                        Download(fileDownload);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="fileDownload"></param>
        private void Download(FileDownload fileDownload)
        {
            // The handler is attached on each call, so the same item passed here twice gets it
            // twice.
            fileDownload.DownloadComplated += fileDownload_DownloadComplated;
            downloadFileList.Add(fileDownload);
            this.IsDownloading = true;
            fileDownload.StartDownloadTask();
            Messenger.Default.Send<UCFileDownloadViewModel>(this);
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileDownload_DownloadComplated(object sender, EventArgs e)
        {
            // For example, with two completed items and one failed item, the flag clears and the
            // message is sent.
            if (downloadFileList.All(t => t.IsCompleted || t.IsError))
            {
                this.IsDownloading = false;
                Messenger.Default.Send<UCFileDownloadViewModel>(this);
            }
        }
    }
}
