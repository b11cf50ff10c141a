/*
 * Backs the page that creates or edits a teaching-research theme. The view's Loaded command hands
 * over the UCEditTheme control, and Init then fetches the grade list on a worker thread, plus the
 * saved theme in edit mode, marshalling every change to bound data onto the UI thread through the
 * control's Dispatcher. Attachments are picked one at a time, with at most five and 100 MB each,
 * and each starts uploading as soon as it joins ResourceList. The theme body lives in a
 * CefSharp-hosted editor and is read and written only through the page scripts getEditor and
 * setEditor. Saving validates the input, posts one AddThemeModel to the add or update handler and,
 * on success, passes that model to the control's OnClosed.
 */
using CefSharp;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quabetor.Modules.TeachManage.Views.TeachTheme;
using IxroVo.ControlLibrary;
using System.IO;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachTheme
{
    /// <summary>
    /// 编辑教研主题页面ViewModel
    /// </summary>
    public class UCEditThemeViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// 编辑教研主题页面
        /// </summary>
        private UCEditTheme ucEditTheme;

        /// <summary>
        /// 等待控件
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 主题名称
        /// </summary>
        private string themeName;

        /// <summary>
        /// 主题名称
        /// </summary>
        public string ThemeName
        {
            get { return themeName; }
            set
            {
                themeName = value;
                // The literal name must match the property name for WPF bindings to refresh, so
                // renaming the property also means changing this string.
                RaisePropertyChanged("ThemeName");
            }
        }

        /// <summary>
        /// 年级集合
        /// </summary>
        private ObservableCollection<DicModel> gradeList;

        /// <summary>
        /// 年级集合
        /// </summary>
        public ObservableCollection<DicModel> GradeList
        {
            // Created on first read, so the property never returns null and callers can Clear or
            // Add on it without assigning it first; with no setter, the same instance stays bound
            // for the page's lifetime.
            get
            {
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<DicModel>();
                }
                return gradeList;
            }
        }

        /// <summary>
        /// 选中的年级
        /// </summary>
        private DicModel selectedGrade;

        /// <summary>
        /// 选中的年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// 资源文件集合
        /// </summary>
        private ObservableCollection<FileModel> resourceList;

        /// <summary>
        /// 资源文件集合
        /// </summary>
        public ObservableCollection<FileModel> ResourceList
        {
            // Lazily created like GradeList; the select, delete and save commands and
            // LoadThemeDetail all act on this one instance.
            get
            {
                if (resourceList == null)
                {
                    resourceList = new ObservableCollection<FileModel>();
                }
                return resourceList;
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 通用编辑页面加载事件命令
        /// </summary>
        public ICommand UCEditThemeLoadedCommand
        {
            get
            {
                // Each read of the property builds a fresh RelayCommand. Its parameter is expected
                // to be the UCEditTheme itself, and every other member uses the ucEditTheme and
                // ixrovoProgressBar fields set here, so this must run before any other command.
                return new RelayCommand<object>(x =>
                {
                    // With any other parameter the as-cast yields null and the next line throws a
                    // NullReferenceException.
                    ucEditTheme = x as UCEditTheme;
                    ixrovoProgressBar = ucEditTheme.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;
                    // Init starts background loading and returns at once; the progress bar stays
                    // visible until its last continuation hides it.
                    Init();
                });
            }
        }

        /// <summary>
        /// 选择文件命令
        /// </summary>
        public ICommand SelectFileCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The limit is checked before the dialog opens, so with five resources already
                    // listed the dialog never appears.
                    if (ResourceList.Count < 5)
                    {
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Multiselect = false;
                        openFileDialog.Filter = "选择资源|*.ppt;*.pptx;*.doc;*.docx;*.xls;*.xlsx;*.zip;*.rar;*.pdf;*.txt;";

                        // ShowDialog returns a nullable bool; when the user cancels, .Value is
                        // false and nothing is added.
                        if (openFileDialog.ShowDialog().Value)
                        {
                            FileInfo fileinfo = new FileInfo(openFileDialog.FileName);
                            // 104857600 bytes is 100 × 1024 × 1024, i.e. 100 MB; this cap also
                            // keeps the later (int) cast of the length within range.
                            if (fileinfo.Length > 104857600)
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "附件大小不能大于100M");
                                return;
                            }
                            // The same GUID serves as the resource Id and as the stored file name,
                            // so the server path is the configured teach-theme folder plus the
                            // GUID plus the original extension, e.g. ...{guid}.pptx; the local
                            // name survives only in FileName.
                            string id = Guid.NewGuid().ToString();
                            string ext = Path.GetExtension(fileinfo.FullName);
                            string serverPath = ConfigBase.SoftConfigInfo.PathTeachTheme + id + ext;
                            // OrderNum continues after the highest existing value rather than the
                            // count: existing orders 1 and 3 give 4, and an empty list gives 1.
                            // DynamicId links the file to the control's ThemeId.
                            FileModel fileModel = new FileModel(fileinfo.FullName, serverPath) { DynamicId = ucEditTheme.ThemeId, FileName = Path.GetFileNameWithoutExtension(fileinfo.FullName), FileSize = (int)fileinfo.Length, FileType = 4, Id = id, OrderNum = ResourceList.Count > 0 ? ResourceList.Max(p => p.OrderNum) + 1 : 1, UploadProgress = 0, UploadStatus = 0, IsNew = 1 };
                            // The extension is compared upper-cased, so .PPTX and .pptx match
                            // alike. Word, PowerPoint and Excel files get their own icons, while
                            // .txt, .pdf, .zip and .rar all share other.jpg, and any other
                            // extension leaves Thumbnail unset.
                            if (ext.ToUpper() == ".DOC" || ext.ToUpper() == ".DOCX")
                            {
                                fileModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/word.png";
                            }
                            else if (ext.ToUpper() == ".PPT" || ext.ToUpper() == ".PPTX")
                            {
                                fileModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/ppt.png";
                            }
                            else if (ext.ToUpper() == ".XLS" || ext.ToUpper() == ".XLSX")
                            {
                                fileModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/excel.png";
                            }
                            else if (ext.ToUpper() == ".TXT")
                            {
                                fileModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/other.jpg";
                            }
                            else if (ext.ToUpper() == ".PDF")
                            {
                                fileModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/other.jpg";
                            }
                            else if (ext.ToUpper() == ".ZIP" || ext.ToUpper() == ".RAR")
                            {
                                fileModel.Thumbnail = ConfigBase.SoftConfigInfo.BaseUrl + "/ChildPlat/default/other.jpg";
                            }
                            // The model is listed before Upload is called, so the entry shows up,
                            // and counts toward the five-item cap, while its upload is running.
                            ResourceList.Add(fileModel);
                            fileModel.Upload(ucEditTheme);
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "最多添加5个资源");
                    }

                });
            }
        }

        /// <summary>
        /// 删除资源命令
        /// </summary>
        public ICommand DeleteResourceCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Nothing happens unless the user answers Yes.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "您确定要删除此资源吗？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                    {
                        // The parameter must be a FileModel; any other object makes this cast
                        // throw.
                        FileModel file = (FileModel)x;
                        file.StopUpload();
                        // Collection.Remove leaves the list unchanged if the item is not in it.
                        ResourceList.Remove(file);
                    }
                });
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The checks run in this order and stop at the first failure: a blank or
                    // whitespace-only name, then no grade, then any resource with UploadStatus 1.
                    // Each failure shows one message and sends nothing.
                    if (string.IsNullOrWhiteSpace(ThemeName))
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "请输入主题名称");
                        return;
                    }

                    if (SelectedGrade == null)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "请选择年级");
                        return;
                    }

                    // A resource still uploading, or whose upload failed, keeps status 1.
                    if (ResourceList.Any(p => p.UploadStatus == 1))
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "请等待资源上传完成");
                        return;
                    }

                    // Any exception while building or posting the model is only logged; the user
                    // sees no message and the page stays open.
                    try
                    {
                        // All current resources are sent; the grade goes as a one-item list, or
                        // null when its Tag is empty.
                        AddThemeModel model = new AddThemeModel()
                        {
                            AdderId = ConfigBase.UserId,
                            FileList = ResourceList.ToList(),
                            IsPublish = 1,
                            SchoolId = ConfigBase.SchoolId,
                            ThemeContent = GetHtmlContent(),
                            ThemeId = ucEditTheme.ThemeId,
                            ThemeName = ThemeName,
                            UseToGradeLevels = string.IsNullOrEmpty(SelectedGrade.Tag) ? null : new List<string>() { SelectedGrade.Tag }
                        };

                        HttpRequestHandler handler;
                        // IsAdd on the control picks the endpoint. The same AddThemeModel,
                        // carrying the control's ThemeId, goes to the add handler for a new theme
                        // and to the update handler otherwise.
                        if (ucEditTheme.IsAdd)
                        {
                            handler = new AddTeachThemeHandler();
                        }
                        else
                        {
                            handler = new UpdateTeachThemeHandler();
                        }
                        HttpResponseModel result = handler.PostWithJWT(model);
                        bool isSuccess = false;
                        // Success needs a non-null response with ResponseStatus 1 and Data that
                        // converts to true. A null Data converts to false, so every other
                        // combination shows the failure message.
                        if (result != null && result.ResponseStatus == 1)
                        {
                            isSuccess = Convert.ToBoolean(result.Data);
                        }
                        if (isSuccess)
                        {
                            // The model just posted is handed back through the control's OnClosed,
                            // so the caller receives the saved values.
                            ucEditTheme.OnClosed(model);
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucEditTheme), "保存主题失败");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }

                });
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The steps run strictly in sequence on pool threads: grades first, then the theme
            // detail, then hiding the progress bar. LoadThemeDetail relies on GradeList already
            // being filled, which holds because LoadGradeList waits on the synchronous
            // Dispatcher.Invoke. ContinueWith with default options runs even when an earlier step
            // threw, so the bar is hidden either way.
            Task.Factory.StartNew(() => { LoadGradeList(); }).
            ContinueWith(t =>
            {
                // Only an existing theme has details to fetch; a new one keeps a blank name, the
                // default grade and an empty resource list.
                if (!ucEditTheme.IsAdd)
                {
                    LoadThemeDetail();
                }
            }).
            ContinueWith(t =>
            {
                // This continuation runs on a pool thread, so the control's visibility must be
                // changed through the Dispatcher.
                ucEditTheme.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 加载年级
        /// </summary>
        private void LoadGradeList()
        {
            // The HTTP call runs on the calling worker thread. Only the collection and selection
            // updates are marshalled to the UI thread, because bound ObservableCollections must
            // change there.
            GetThemeGradeListHandler handler = new GetThemeGradeListHandler(ConfigBase.SchoolId, ConfigBase.UserId);
            HttpResponseModel result = handler.GetWithJWT();
            // When the request fails or returns another status, GradeList and SelectedGrade are
            // left as they were and no error is shown.
            if (result != null && result.ResponseStatus == 1)
            {
                ucEditTheme.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        //1.年级集合 
                        List<DicModel> grades = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                        // Clearing first makes a reload replace the grades rather than append to
                        // them.
                        GradeList.Clear();

                        foreach (DicModel grade in grades)
                        {
                            GradeList.Add(grade);
                        }

                        //2.如果是编辑，默认选中之前保存的年级
                        if (GradeList.Count > 0)
                        {
                            // The grade whose Id equals the control's GradeId is preselected;
                            // otherwise, including in add mode, the first grade is used. In edit
                            // mode LoadThemeDetail may override this afterwards by matching on
                            // Tag.
                            DicModel defaultSelectItem = GradeList.FirstOrDefault(p => p.Id == ucEditTheme.GradeId);
                            if (defaultSelectItem != null)
                            {
                                SelectedGrade = defaultSelectItem;
                            }
                            else
                            {
                                SelectedGrade = GradeList[0];
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }

        /// <summary>
        /// 加载主题详情
        /// </summary>
        private void LoadThemeDetail()
        {
            // As in LoadGradeList, the request runs on the worker thread, and a failed or non-1
            // response leaves the page unchanged.
            GetThemeDetailForUpdateHandler handler = new GetThemeDetailForUpdateHandler(ucEditTheme.ThemeId);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucEditTheme.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        AddThemeModel model = JsonHelper.ToObject<AddThemeModel>(result.Data.ToString());
                        //1 基本信息
                        ThemeName = model.ThemeName;

                        //年级
                        if (model.UseToGradeLevels != null && model.UseToGradeLevels.Count > 0)
                        {
                            // Saved grades are matched by Tag, the same value SaveCommand sends as
                            // a one-item list. The first grade in GradeList order whose Tag
                            // appears is chosen; with no match or no saved levels, the first grade
                            // is used. If GradeList is empty, indexing throws and the catch logs
                            // it, so the editor content and attachments are not applied.
                            DicModel defaultSelect = GradeList.FirstOrDefault(p => model.UseToGradeLevels.Contains(p.Tag));
                            if (defaultSelect != null)
                            {
                                SelectedGrade = defaultSelect;
                            }
                            else
                            {
                                SelectedGrade = GradeList[0];
                            }
                        }
                        else
                        {
                            SelectedGrade = GradeList[0];
                        }

                        //2 编辑器内容
                        SetHtmlContent(model.ThemeContent);

                        //3 附件列表
                        ResourceList.Clear();
                        // Server attachments replace whatever the list held and are added as
                        // deserialized; Upload is not called for them.
                        if (model.FileList != null && model.FileList.Count > 0)
                        {
                            foreach (FileModel file in model.FileList)
                            {
                                ResourceList.Add(file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }));
            }
        }


        /// <summary>
        /// 获取编辑器内容
        /// </summary>
        private string GetHtmlContent()
        {
            try
            {
                // EvaluateScriptAsync is waited on through .Result, so the calling thread blocks
                // until the page's getEditor() returns.
                CefSharp.JavascriptResponse response = ucEditTheme.cefBrowser.WebBrowser.EvaluateScriptAsync("getEditor()").Result;
                // A failed script or a null result falls through to the empty string, so
                // SaveCommand then posts an empty ThemeContent rather than stopping.
                if (response.Success && response.Result != null)
                {
                    string html = response.Result.ToString();
                    return html;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return string.Empty;
        }


        /// <summary>
        /// 设置编辑器内容
        /// </summary>
        /// <param name="html">HTML</param>
        private void SetHtmlContent(string html)
        {
            try
            {
                // A null or empty body leaves the editor as the page loaded it.
                if (string.IsNullOrEmpty(html))
                {
                    return;
                }
                // The browser reference is taken here on the calling thread, which is the UI
                // thread when LoadThemeDetail calls this, before the work moves to the pool.
                CefSharp.Wpf.IWpfWebBrowser webBrowser = ucEditTheme.cefBrowser.WebBrowser;
                Task.Factory.StartNew(() =>
                {
                    // Polls once per second until the control reports its page as loaded, because
                    // setEditor can only run after that; the wait has no upper bound.
                    while (!ucEditTheme.IsWebBrowserLoaded)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }).
                ContinueWith(t =>
                {
                    if (ucEditTheme.IsWebBrowserLoaded)
                    {
                        // JsonConvert.SerializeObject turns the HTML into a quoted, escaped
                        // JavaScript string literal, so <p>"a"</p> becomes
                        // setEditor("<p>\"a\"</p>"). The returned task is not awaited, so script
                        // errors are not seen here.
                        webBrowser.EvaluateScriptAsync(string.Format("setEditor({0})", JsonConvert.SerializeObject(html)));
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch only covers setup on the calling thread; exceptions inside the
                // polling task or its continuation do not reach it.
                LogHelper.Error(ex);
            }
        }
        #endregion
    }
}
