/*
 * Shows the details of one teaching theme and opens or downloads its attached files. When the
 * control raises its loaded command, the view model stores the control and its progress bar. It
 * then fetches the theme over HTTP on a pool thread and marshals the result back to the UI thread.
 * There it deserialises ThemeInfo, marks each file as present locally or not, and renders the
 * theme's HTML in the embedded browser. OpenResourceCommand later reads that per-file status to
 * decide whether to open the file directly or to start a download first.
 */
using CefSharp;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.TeachTheme;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachTheme
{
    /// <summary>
    /// 教学主题详情ViewModel
    /// </summary>
    public class UCThemeDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by UCThemeDetailLoadedCommand from its parameter. LoadThemeDetail reads the theme
        /// id, dispatcher and browser from it, so that command must run before any load.
        /// </summary>
        private UCThemeDetail ucThemeDetail = null;
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;

        private ThemeInfoModel themeInfo;
        /// <summary>
        /// 主题信息对象
        /// </summary>
        public ThemeInfoModel ThemeInfo
        {
            get
            {
                return themeInfo;
            }
            set
            {
                themeInfo = value;
                RaisePropertyChanged("ThemeInfo");
            }
        }

        #region Command
        /// <summary>
        /// 教学主题详情加载Command
        /// </summary>
        public System.Windows.Input.ICommand UCThemeDetailLoadedCommand
        {
            get
            {
                // Every read of the property builds a new RelayCommand. The parameter must be the
                // UCThemeDetail itself, because it is cast directly.
                return new RelayCommand<object>(x =>
                {
                    ucThemeDetail = (UCThemeDetail)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucThemeDetail.FindName("ixrovoProgressBar");
                    // The HTTP fetch runs on a pool thread. ContinueWith runs whether or not the
                    // load threw, so the progress bar is hidden in every case, through the
                    // control's dispatcher.
                    Task.Factory.StartNew(() =>
                    {
                        LoadThemeDetail();
                    })
                    .ContinueWith(t =>
                    {
                        ucThemeDetail.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 打开文件资源Command
        /// </summary>
        public System.Windows.Input.ICommand OpenResourceCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (FileModel)x;
                    string saveDir = ConfigBase.DownloadDataDirectory;
                    if (!Directory.Exists(saveDir))
                    {
                        Directory.CreateDirectory(saveDir);
                    }
                    // The name and the source extension are appended straight to the directory
                    // string, so the configured directory needs its own trailing separator. For
                    // example, C:\Data without one gives C:\Dataa.pdf, which the next check
                    // rejects.
                    string savePath = saveDir + model.FileName + Path.GetExtension(model.FilePath);
                    // Any path that resolves outside the download directory is refused, for
                    // example a FileName that contains ..\ segments.
                    if (!IsInsideDirectory(savePath, saveDir))
                    {
                        return;
                    }
                    // LoadThemeDetail sets status 2 when the file already exists locally, so the
                    // file is opened without downloading. Status 0 starts a download whose
                    // callback opens the file the same way. Any other value does nothing.
                    if (model.DownloadStatus == 2)
                    {
                        // Archives are not launched; Explorer is opened on the download folder
                        // instead. ToUpper makes the match case-insensitive, so .zip and .Rar both
                        // count.
                        if (Path.GetExtension(model.FilePath).ToUpper() == ".ZIP" || Path.GetExtension(model.FilePath).ToUpper() == ".RAR")
                        {
                            Process proc = new Process();
                            proc.StartInfo.FileName = "Explorer.exe";
                            proc.StartInfo.Arguments = string.Format("{0}", saveDir);
                            proc.Start();
                        }
                        else
                        {
                            Process.Start(savePath);
                        }
                    }
                    else if (model.DownloadStatus == 0)
                    {
                        // The callback repeats the same open logic for the saved path. When it
                        // runs, and on which thread, is decided by StartDownload.
                        model.StartDownload(savePath, () =>
                        {
                            if (Path.GetExtension(model.FilePath).ToUpper() == ".ZIP" || Path.GetExtension(model.FilePath).ToUpper() == ".RAR")
                            {
                                Process proc = new Process();
                                proc.StartInfo.FileName = "Explorer.exe";
                                proc.StartInfo.Arguments = string.Format("{0}", saveDir);
                                proc.Start();
                            }
                            else
                            {
                                Process.Start(savePath);
                            }
                        });
                    }
                });
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// 判断文件路径是否位于指定目录内
        /// </summary>
        private static bool IsInsideDirectory(string path, string baseDir)
        {
            // Both paths go through GetFullPath, so relative forms and .. segments are resolved
            // before the comparison. The base gets a trailing separator so that C:\Data does not
            // match C:\DataOld\x, and the length check rejects the base itself. For example, base
            // C:\Data with path C:\Data\..\x.pdf resolves to C:\x.pdf and returns false. An empty
            // base falls back to the current directory, and any exception from path resolution
            // returns false.
            try
            {
                string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? Directory.GetCurrentDirectory() : baseDir);
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    fullBase += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) && fullPath.Length > fullBase.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 加载教学主题详情
        /// </summary>
        private void LoadThemeDetail()
        {
            // Called on a pool thread, so only the HTTP request runs here. Everything that touches
            // bound properties or the browser goes through Dispatcher.Invoke, which blocks until
            // it finishes.
            GetTeachThemeInfoHandler handler = new GetTeachThemeInfoHandler(ConfigBase.SchoolId, ConfigBase.UserId, ucThemeDetail.ThemeId);
            HttpResponseModel result = handler.GetWithJWT();
            // A null response or any status other than 1 leaves ThemeInfo unchanged, with nothing
            // logged.
            if (result != null && result.ResponseStatus == 1)
            {
                ucThemeDetail.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        // A deserialisation error, a null Data or a null ThemeInfo all end in the
                        // catch below and are only logged.
                        ThemeInfo = JsonHelper.ToObject<ThemeInfoModel>(result.Data.ToString());
                        if (ThemeInfo.FileList != null && ThemeInfo.FileList.Count > 0)
                        {
                            // Each file's DownloadStatus is set here so OpenResourceCommand knows
                            // whether to open or download it. A path that fails the directory
                            // check counts as not downloaded.
                            foreach (var item in ThemeInfo.FileList)
                            {
                                //查找本地是否有该资源(如果有,标记下载状态，不再重复下载)
                                string savePath = ConfigBase.DownloadDataDirectory;
                                if (!Directory.Exists(savePath))
                                {
                                    Directory.CreateDirectory(savePath);
                                }
                                string filePath = savePath + item.FileName + Path.GetExtension(item.FilePath);
                                if (IsInsideDirectory(filePath, savePath) && File.Exists(filePath))
                                {
                                    item.DownloadStatus = 2;
                                }
                                else
                                {
                                    item.DownloadStatus = 0;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(ThemeInfo.ThemeContent))
                        {
                            // The HTML text is rendered directly in the CefSharp browser, with the
                            // second argument as its base address. Empty content leaves the
                            // browser untouched.
                            ucThemeDetail.cefBrowser.WebBrowser.LoadHtml(ThemeInfo.ThemeContent, "http://www.sample-site.example");//装载网络字符  

                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }
        #endregion
    }
}
