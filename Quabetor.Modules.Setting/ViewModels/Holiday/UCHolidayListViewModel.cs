/*
 * Backs a holiday list screen: it loads the available years from a service, builds a fixed month
 * filter, and fetches the holidays for the chosen year and month. The loaded command captures the
 * view, hooks the year and month drop-downs and starts the first load. Each add or delete command
 * posts to a service on a worker thread, reloads the list on success and then reports the result
 * on the UI thread. Every service call runs off the UI thread, and every change to a bound
 * collection is sent back through the view's Dispatcher.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Holiday;
using Quabetor.Modules.Setting.Views.Holiday;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.Setting.ViewModels.Holiday
{
    /// <summary>
    /// 假日列表
    /// </summary>
    public class UCHolidayListViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// View passed in by the loaded command; every Dispatcher call, owner window and drop-down
        /// hook goes through it, so nothing else here works until that command has run.
        /// </summary>
        private UCHolidayList ucHolidayList;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Set to true only on the UI thread after the first year and holiday loads have finished.
        /// </summary>
        private bool isLoaded = false;
        private ObservableCollection<DicModel> yearList;

        /// <summary>
        /// 年列表
        /// </summary>
        public ObservableCollection<DicModel> YearList
        {
            get
            {
                // The collection is created once and later cleared and refilled, never replaced,
                // so a binding keeps seeing the same instance.
                if (yearList == null)
                {
                    yearList = new ObservableCollection<DicModel>();
                }
                return yearList;
            }
        }
        DicModel selectedYear;
        /// <summary>
        /// 选择的年
        /// </summary>
        public DicModel SelectedYear
        {
            get { return selectedYear; }
            set
            {
                selectedYear = value;
                this.RaisePropertyChanged("SelectedYear");
            }
        }

        private ObservableCollection<DicModel> monthList;
        /// <summary>
        /// 月列表
        /// </summary>
        public ObservableCollection<DicModel> MonthList
        {
            get
            {
                // Created once and refilled in place, like YearList.
                if (monthList == null)
                {
                    monthList = new ObservableCollection<DicModel>();
                }
                return monthList;
            }
        }
        DicModel selectedMonth;
        /// <summary>
        /// 选择的月
        /// </summary>
        public DicModel SelectedMonth
        {
            get { return selectedMonth; }
            set
            {
                selectedMonth = value;
                this.RaisePropertyChanged("SelectedMonth");
            }
        }
        private ObservableCollection<HolidaysListModel> holidayList;
        /// <summary>
        /// 假日列表
        /// </summary>
        public ObservableCollection<HolidaysListModel> HolidayList
        {
            get
            {
                // Created once and refilled in place by LoadHolidayList.
                if (holidayList == null)
                {
                    holidayList = new ObservableCollection<HolidaysListModel>();
                }
                return holidayList;
            }
        }

        /// <summary>
        /// Selections saved when a drop-down opens, so the close handler can tell whether the user
        /// picked a different item.
        /// </summary>
        DicModel month;
        DicModel year;
        #endregion

        #region 命令
        /// <summary>
        /// 加载完控件
        /// </summary>
        public ICommand UCHolidayListLoadedCommand
        {
            get
            {
                // The view passes itself as the command parameter; the cast fails if anything else
                // is passed.
                return new RelayCommand<object>((x) =>
                {
                    // Guards against hooking the drop-down events twice when the loaded event
                    // fires again.
                    if (!isLoaded)
                    {
                        ucHolidayList = (UCHolidayList)x;
                        // The progress bar is looked up by name in the view and is shown and
                        // hidden by every command below.
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucHolidayList.FindName("ixrovoProgressBar");
                        // Reloads are triggered on open/close pairs, not on selection changes, so
                        // each pick causes at most one request.
                        ucHolidayList.cBoxYear.DropDownOpened += CBoxYear_DropDownOpened;
                        ucHolidayList.cBoxYear.DropDownClosed += CBoxYear_DropDownClosed;
                        ucHolidayList.cBoxMonth.DropDownOpened += cBoxMonth_DropDownOpened;
                        ucHolidayList.cBoxMonth.DropDownClosed += cBoxMonth_DropDownClosed;
                        LoadData();
                    }
                });
            }
        }

        /// <summary>
        /// 增加假日
        /// </summary>
        public ICommand AddHolidayCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The dialog's default year is the selected year's Id; with no year selected
                    // it is the current calendar year, for example "2024".
                    AddHolidayWindow addWindow = new AddHolidayWindow(selectedYear == null ? DateTime.Now.Year.ToString() : selectedYear.Id);
                    addWindow.Owner = Window.GetWindow(ucHolidayList);
                    // ShowDialog returns a nullable bool, and its Value is read directly, so the
                    // add runs only when the dialog ends with true.
                    if (addWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        AddHolidaysModel addModel = new AddHolidaysModel()
                        {
                            EndDate = addWindow.EndDate,
                            HolidaysName = addWindow.HolidayName,
                            IsWork = false,
                            Note = addWindow.Note,
                            ObjectType = addWindow.ObjectType,
                            SchoolId = ConfigBase.SchoolId,
                            StartDate = addWindow.StartDate,
                            GroupId = Guid.NewGuid().ToString()
                        };
                        Task.Factory.StartNew<bool>(() =>
                         {
                             AddHolidaysHandler addHandler = new AddHolidaysHandler();
                             HttpResponseModel result = addHandler.PostWithJWT(addModel);
                             // Success needs three things: a response, ResponseStatus equal to 1,
                             // and Data that converts to true; anything else counts as failure.
                             if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                             {
                                 return true;
                             }
                             else
                             {
                                 return false;
                             }
                         }).ContinueWith((t) =>
                         {
                             // This continuation runs on a thread-pool thread, so LoadHolidayList
                             // makes its HTTP call off the UI thread and sends only the collection
                             // update to the Dispatcher.
                             if (t.Result)
                             {
                                 LoadHolidayList();
                             }
                             return t.Result;
                         }).ContinueWith((t) =>
                             {
                                 // Invoke waits, so the bar is hidden and the message shown only
                                 // after the list reload above has finished.
                                 ucHolidayList.Dispatcher.Invoke(new Action(() =>
                                 {
                                     ixrovoProgressBar.Visibility = Visibility.Hidden;
                                     if (t.Result)
                                     {
                                         IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "新增成功");
                                     }
                                     else
                                     {
                                         IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "新增失败");
                                     }
                                 }));
                             });
                    }
                });
            }
        }

        /// <summary>
        /// 增加调休日
        /// </summary>
        public ICommand AddWorkDayCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AddWorkDayWindow addWindow = new AddWorkDayWindow(selectedYear == null ? DateTime.Now.Year.ToString() : selectedYear.Id);
                    addWindow.Owner = Window.GetWindow(ucHolidayList);
                    if (addWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        // A workday uses the same FullDate for start and end, so it covers one
                        // day, and IsWork is true to set it apart from a holiday.
                        AddHolidaysModel addModel = new AddHolidaysModel()
                        {
                            EndDate = addWindow.FullDate,
                            HolidaysName = addWindow.HolidayName,
                            IsWork = true,
                            Note = addWindow.Note,
                            ObjectType = addWindow.ObjectType,
                            SchoolId = ConfigBase.SchoolId,
                            StartDate = addWindow.FullDate,
                            GroupId = Guid.NewGuid().ToString()
                        };
                        // Same post, reload and report chain as AddHolidayCommand, with the same
                        // test for success.
                        Task.Factory.StartNew<bool>(() =>
                        {
                            AddHolidaysHandler addHandler = new AddHolidaysHandler();
                            HttpResponseModel result = addHandler.PostWithJWT(addModel);
                            if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }).ContinueWith((t) =>
                            {
                                if (t.Result)
                                {
                                    LoadHolidayList();
                                }
                                return t.Result;
                            }).ContinueWith((t) =>
                            {
                                ucHolidayList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                                    if (t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "新增成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "新增失败");
                                    }
                                }));
                            });
                    }
                });
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteHolidayCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // Nothing is sent unless the user answers Yes in the confirmation box.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "您确定要删除此假日吗？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                    {
                        // The parameter is expected to be the list row; the request sends only
                        // that row's GroupId.
                        HolidaysListModel model = x as HolidaysListModel;
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        
                        Task.Factory.StartNew<bool>(() =>
                            {
                                DelHolidaysHandler handler = new DelHolidaysHandler();
                                HttpResponseModel result = handler.PostWithJWT(model.GroupId);
                                // Same test for success as the add commands.
                                if (result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data))
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }).ContinueWith((t) =>
                            {
                                if (t.Result)
                                {
                                    // The list is refreshed before the UI-thread continuation
                                    // shows the result, so the message appears over the updated
                                    // list.
                                    LoadHolidayList();
                                }
                                return t.Result;
                            }).ContinueWith((t) =>
                            {
                                ucHolidayList.Dispatcher.Invoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                                    if (t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "删除成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucHolidayList), "删除失败");
                                    }
                                }));
                            });
                    }
                });
            }
        }

        #endregion

        #region 内部方法

        void cBoxMonth_DropDownOpened(object sender, EventArgs e)
        {
            // Keeps a reference to the current month item; the close handler compares references,
            // not Ids.
            month = selectedMonth;
        }

        void cBoxMonth_DropDownClosed(object sender, EventArgs e)
        {
            // If the user opens the list and picks the same item again, the references match and
            // no request is sent.
            if (selectedMonth != month)
            {
                // The bar is shown on the UI thread before the worker starts and hidden by the
                // continuation, whether or not the request succeeded.
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                    {
                        LoadHolidayList();
                    })
                    .ContinueWith((t) =>
                    {
                        ucHolidayList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                    });
            }
        }

        void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            // Year snapshot for the matching close handler, as with the month.
            year = selectedYear;
        }

        void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            // A different year item means a reload with the new year and the current month.
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                    {
                        LoadHolidayList();
                    })
                    .ContinueWith((t) =>
                    {
                        ucHolidayList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
            }
        }

        private void LoadData()
        {
            // The year load must finish before the holiday load, because LoadHolidayList reads the
            // selections that LoadYearList sets through a blocking Dispatcher.Invoke.
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadHolidayList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    // This last continuation has no cancellation token, so it still runs when the
                    // earlier steps are cancelled.
                    ucHolidayList.Dispatcher.Invoke(new Action(() =>
                    {
                        isLoaded = true;
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));                    
                });
        }

        private void LoadYearList()
        {
            // The month filter is built locally: an "all" entry with an empty Id, then one entry
            // per month; for i = 3 this gives Id "3" and DicName "3月".
            List<DicModel> months = new List<DicModel>();
            months.Add(new DicModel() { Id = string.Empty, DicName = "全部" });
            for (int i = 1; i <= 12; i++)
            {
                DicModel model = new DicModel();
                model.Id = i.ToString();
                model.DicName = string.Format("{0}月", i);
                months.Add(model);
            }

            GetHolidayYearListHandler handler = new GetHolidayYearListHandler();
            HttpResponseModel result = handler.GetWithJWT();
            // The month list is filled only when the year request succeeds, so a failed request
            // leaves both lists empty.
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is turned into a string and parsed as JSON into year entries whose Id is
                // used later as the year parameter.
                List<DicModel> yearList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());   
                // Invoke blocks this worker until the collections and selections are updated, so
                // when this method returns the selections are in place.
                ucHolidayList.Dispatcher.Invoke(new Action(() =>
                {
                    this.YearList.Clear();
                    foreach (DicModel item in yearList)
                    {
                        this.YearList.Add(item);
                    }
                    // Selects the first year returned; an empty year list from the service leaves
                    // no year selected.
                    this.SelectedYear = this.YearList.Count > 0 ? this.YearList[0] : null;

                    this.MonthList.Clear();
                    foreach (DicModel item in months)
                    {
                        this.MonthList.Add(item);
                    }
                    // The month filter starts on the "all" entry, the first one added.
                    this.SelectedMonth = this.MonthList[0];
                }));
            }
        }

        /// <summary>
        /// Runs on a worker thread in every caller; only the collection update is marshalled to the
        /// UI thread. Reads selectedYear and selectedMonth as they are at call time, so it must run
        /// after LoadYearList has set them; with no year selected the current calendar year is used.
        /// </summary>
        private void LoadHolidayList()
        {
            // The school, year Id and month Id are passed to the handler; picking the "all" month
            // sends an empty string as the month.
            GetHolidaysListHandler handler = new GetHolidaysListHandler(ConfigBase.SchoolId, selectedYear == null ? DateTime.Now.Year.ToString() : selectedYear.Id, selectedMonth.Id);
            HttpResponseModel result = handler.GetWithJWT();   
            // On a failed or empty response the current list is left as it is, not cleared.
            if (result != null && result.ResponseStatus == 1)
            {
                List<HolidaysListModel> holidayList = JsonHelper.ToObject<List<HolidaysListModel>>(result.Data.ToString());
                ucHolidayList.Dispatcher.Invoke(new Action(() =>
                {
                    // Clearing and refilling on the UI thread keeps the bound collection instance
                    // and raises a change for each item.
                    this.HolidayList.Clear();

                    foreach (var item in holidayList)
                    {
                        this.HolidayList.Add(item);
                    }
                }));
            }
        }
        #endregion
    }
}
