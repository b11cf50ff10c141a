/*
 * Shows a paged list of course series for the current school, with commands to add, edit, disable
 * and restore a series. The loaded command receives the UCSeriesList control, finds its page
 * control and progress bar by name, subscribes to page changes and calls Init. Init fetches the
 * total count and then the current page on worker threads, then sets isLoaded and hides the
 * progress bar. After that, page changes reload only the requested page. Adding a series reloads
 * through Init, while edit, disable and restore change the affected SerieslistModel in place. A
 * command counts a reply as success only when ResponseStatus is 1 and Data converts to true, and
 * every change to bound UI state goes through the control's Dispatcher.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using Quabetor.Modules.CoursewareLib.Views.Series;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.CoursewareLib.ViewModels.Series
{
    public class UCSeriesListViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the loaded command. It is the source of the owner window for dialogs and message
        /// boxes and of the Dispatcher used by every background step.
        /// </summary>
        UCSeriesList ucSeriesList;
        /// <summary>
        /// Found with FindName, so the control must declare elements with exactly these names;
        /// otherwise the as cast leaves null.
        /// </summary>
        IxroVoPageControl ixrovoPageControl;
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 系列列表是否已加载
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// 当前页码
        /// </summary>
        private int currentPageIndex = 1;

        /// <summary>
        /// 课件系列每页显示数量
        /// </summary>
        private int pageSize = 20;

        /// <summary>
        /// 所有系列数量
        /// </summary>
        private int totalCount = 100;

        /// <summary>
        /// The collection is created once on first read and never replaced, so the bound view keeps
        /// one instance and loads only clear and refill it; no property change is raised because
        /// there is no setter.
        /// </summary>
        private ObservableCollection<SerieslistModel> seriesList;

        public ObservableCollection<SerieslistModel> SeriesList
        {
            get
            {
                if (seriesList == null)
                {
                    seriesList = new ObservableCollection<SerieslistModel>();
                }
                return seriesList;
            }
        }

        /// <summary>
        /// Changing PageSize raises the change notice but does not reload; the new size takes
        /// effect on the next LoadSeriesList.
        /// </summary>
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }


        /// <summary>
        /// The initial value of 100 stays in place until LoadSeriesCount replaces it, or for good
        /// if the count request fails. LoadSeriesCount sets it from a worker thread.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// UC系列列表窗体加载命令
        /// </summary>
        public ICommand UCSeriesListLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be the UCSeriesList control; the as cast gives null for
                    // anything else, and the next line dereferences it.
                    ucSeriesList = x as UCSeriesList;
                    ixrovoPageControl = ucSeriesList.FindName("ixrovoPageControl") as IxroVoPageControl;
                    // Each run of this command adds another PageChanged handler and starts another
                    // Init, so a second run makes each page change load twice.
                    ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;
                    ixrovoProgressBar = ucSeriesList.FindName("ixrovoProgressBar") as IxroVoSprocketProgressBar;

                    Init();
                });
            }
        }

        /// <summary>
        /// 添加系列命令
        /// </summary>
        public ICommand AddSeriesCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The parameterless constructor opens an empty editor; UpdateCommand passes
                    // the current name and description instead.
                    EditSeriesWindow editSeriesWindow = new EditSeriesWindow();
                    editSeriesWindow.Owner = Window.GetWindow(ucSeriesList);
                    // Only a true dialog result continues; the name and description typed by the
                    // user are then read back from the window's properties.
                    if (editSeriesWindow.ShowDialog().Value)
                    {
                        // The client creates the new series id as a GUID string and sends it with
                        // the school and current teacher.
                        AddSeriesModel addSeriesModel = new AddSeriesModel()
                        {
                            SchoolId = ConfigBase.SchoolId,
                            SeriesDec = editSeriesWindow.SeriesDes,
                            SeriesId = Guid.NewGuid().ToString(),
                            SeriesName = editSeriesWindow.SeriesName,
                            TeacherId = ConfigBase.UserId
                        };
                        HttpResponseModel result = new AddSeriesHandler().PostWithJWT(addSeriesModel);
                        if (result != null && result.ResponseStatus == 1)
                        {
                            // Data is converted to bool: a true value means the series was added,
                            // and false shows the failure message.
                            if (Convert.ToBoolean(result.Data))
                            {
                                // 加载系列列表
                                Init();

                                // Init returns at once and reloads in the background, so this
                                // message can appear before the list shows the new series.
                                IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "新增系列成功！");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "新增系列失败！");
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "新增系列失败！");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The parameter must be the row's SerieslistModel; its Id is reused so the
                    // request refers to the existing series.
                    SerieslistModel model = x as SerieslistModel;
                    EditSeriesWindow editSeriesWindow = new EditSeriesWindow(model.SeriesName, model.SeriesDec);
                    editSeriesWindow.Owner = Window.GetWindow(ucSeriesList);
                    if (editSeriesWindow.ShowDialog().Value)
                    {
                        AddSeriesModel addSeriesModel = new AddSeriesModel()
                        {
                            SchoolId = ConfigBase.SchoolId,
                            SeriesDec = editSeriesWindow.SeriesDes,
                            SeriesId = model.Id,
                            SeriesName = editSeriesWindow.SeriesName,
                            TeacherId = ConfigBase.UserId
                        };
                        // The update sends the same AddSeriesModel shape as the add command, but
                        // with the row's Id as SeriesId instead of a new GUID.
                        HttpResponseModel result = new UpdateSeriesHandler().PostWithJWT(addSeriesModel);
                        if (result != null && result.ResponseStatus == 1)
                        {
                            if (Convert.ToBoolean(result.Data))
                            {
                                // On success the model is updated in place instead of reloading
                                // the page; the displayed row changes only if SerieslistModel
                                // raises change notifications.
                                model.SeriesDec = editSeriesWindow.SeriesDes;
                                model.SeriesName = editSeriesWindow.SeriesName;

                                IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "修改系列成功！");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "修改系列失败！");
                            }
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "修改系列失败！");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 作废命令
        /// </summary>
        public ICommand DisableCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    IxroVoMessageBoxResult confirm = IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "确定要将该系列作废吗？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning);
                    if (confirm == IxroVoMessageBoxResult.OK)
                    {
                        // The cast happens only after confirmation, so a wrong parameter type goes
                        // unnoticed until the user clicks OK.
                        SerieslistModel model = x as SerieslistModel;
                        PubDelModel pubDelModel = new PubDelModel()
                        {
                            Id = model.Id,
                            UserId = ConfigBase.UserId
                        };
                        // The request runs asynchronously and its callback returns to the UI
                        // through the Dispatcher; a null or non-1 status shows no message at all.
                        new DelSeriesHandler().PostWithJWTAsync(pubDelModel, (result) =>
                        {
                            ucSeriesList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // IsActive 0 marks the series disabled; EnableCommand sets
                                        // it back to 1.
                                        model.IsActive = 0;
                                        // The row is changed in place and the page is not
                                        // reloaded, so the series stays on the current page with
                                        // its new state.
                                        IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "系列已作废！");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "操作失败！");
                                    }
                                }
                            }));
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 恢复命令
        /// </summary>
        public ICommand EnableCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    IxroVoMessageBoxResult confirm = IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "确定要将该系列恢复吗？", "提示", IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Warning);
                    if (confirm == IxroVoMessageBoxResult.OK)
                    {
                        SerieslistModel model = x as SerieslistModel;
                        // Restore sends only the series id, while disable also sends the current
                        // user id.
                        new ResumeSeriesHandler().PostWithJWTAsync(model.Id, (result) =>
                        {
                            // As with disable, a null reply or a non-1 status shows no message,
                            // and the row keeps its IsActive value.
                            ucSeriesList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // Setting IsActive back to 1 reverses DisableCommand's 0
                                        // on the same model instance.
                                        model.IsActive = 1;
                                        IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "恢复成功！");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucSeriesList), "恢复失败！");
                                    }
                                }
                            }));
                        });
                    }
                });
            }
        }

        void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // PageChanged may fire while the control is set up; before Init has finished, page
            // changes are ignored so they do not race the first load.
            if (isLoaded)
            {
                // currentPageIndex is stored before the task starts, so LoadSeriesList on the
                // worker computes startCount for the new page.
                currentPageIndex = args.NewPage;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                // The progress bar is hidden on every outcome, since ContinueWith runs whether
                // LoadSeriesList succeeds or throws.
                Task.Factory.StartNew(() => LoadSeriesList()).ContinueWith(t =>
                {
                    ucSeriesList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        #region Private method

        private void Init()
        {
            // The count is loaded before the list so the page control's total is known when the
            // first page arrives; both steps stop if the shared cancellation token fires.
            Task.Factory
                .StartNew(() => LoadSeriesCount(), ConfigBase.CancellationToken.Token)
                .ContinueWith(t =>
                {
                    // This continuation carries only the token and no continuation options, so the
                    // list loads whether LoadSeriesCount succeeded or threw, unless the token has
                    // been cancelled.
                    LoadSeriesList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith(t => ucSeriesList.Dispatcher.Invoke(new Action(() =>
                {
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Hidden;

                })));
        }

        /// <summary>
        /// 课件系列数量
        /// </summary>
        private void LoadSeriesCount()
        {
            // The count is requested for the configured school only, like the page request.
            HttpResponseModel result = new GetSeriesCountHandler(ConfigBase.SchoolId).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is converted straight to an int; the page control sees the new total
                // through TotalCount's change notice.
                TotalCount = Convert.ToInt32(result.Data);
            }
        }

        /// <summary>
        /// 课件系列列表
        /// </summary>
        private void LoadSeriesList()
        {
            // Server paging starts at 1, not at an offset: page 3 with pageSize 20 gives
            // startCount 41.
            int startCount = (currentPageIndex - 1) * pageSize + 1;
            // PageSize is read through the property here while startCount uses the field; both
            // hold the same value.
            HttpResponseModel result = new GetSeriesListHandler(ConfigBase.SchoolId, startCount, PageSize).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // A failed response leaves the current page unchanged instead of clearing it.
                List<SerieslistModel> list = JsonHelper.ToObject<List<SerieslistModel>>(result.Data.ToString());
                ucSeriesList.Dispatcher.Invoke(new Action(() =>
                {
                    // Clearing and refilling happen inside one Dispatcher call because the
                    // ObservableCollection is bound to the UI and must change on its thread.
                    SeriesList.Clear();
                    // A null or empty list leaves the page empty after Clear, for example when the
                    // requested page is past the last series.
                    if (list != null && list.Count > 0)
                    {
                        foreach (SerieslistModel item in list)
                        {
                            SeriesList.Add(item);
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
