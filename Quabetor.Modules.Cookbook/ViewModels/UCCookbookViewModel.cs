/*
 * Backs the cookbook management screen. It loads school years, the weeks of the chosen year, that
 * year's grades and one week's meal plan for the chosen grade from HTTP handlers, and exposes them
 * as bindable collections. Loading runs on background tasks chained with ContinueWith, and each
 * step writes its results back through the view's Dispatcher so that later steps can read them.
 * The loaded command captures the view and wires its drop-downs, page control and progress bar.
 * Closing a drop-down or changing the page reruns part of the chain, and the fields pubWeeks and
 * currentWeekIndex carry the current week between steps.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models;
using IxroVo.ShareLibrary.Views.ReportView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.Modules.Cookbook.Models;
using Quabetor.Modules.Cookbook.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.Cookbook.ViewModels
{
    public class UCCookbookViewModel : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Created on first read and never replaced, so bindings keep one instance. LoadYearList
        /// appends to it without clearing it first.
        /// </summary>
        public ObservableCollection<Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel> YearList
        {
            get
            {
                if (yearList == null)
                {
                    yearList = new ObservableCollection<Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel>();
                }
                return yearList;
            }
        }


        Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel selectedYear;
        public Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel SelectedYear
        {
            get
            {
                return selectedYear;
            }
            set
            {
                selectedYear = value;
                // Raises the change on every assignment, even when the value is the same.
                // LoadYearList may assign null here when no year matches the configured current
                // year.
                RaisePropertyChanged("SelectedYear");
            }
        }

        /// <summary>
        /// Lazily created like YearList. LoadGradeList clears and refills it in place, so the bound
        /// list stays attached to the same collection.
        /// </summary>
        public ObservableCollection<Quabetor.HttpRequest.Models.DicModel> GradeList
        {
            get
            {
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<Quabetor.HttpRequest.Models.DicModel>();
                }
                return gradeList;
            }
        }

        Quabetor.HttpRequest.Models.DicModel selectedGrade;

        public Quabetor.HttpRequest.Models.DicModel SelectedGrade
        {
            get
            {
                return selectedGrade;
            }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// Holds copies of every grade except the selected one, each created already checked.
        /// CopyCookbookCommand copies the current week only to the entries that are still checked.
        /// </summary>
        public ObservableCollection<Quabetor.HttpRequest.Models.DicModel> OtherGradeList
        {
            get
            {
                if (otherGradeList == null)
                {
                    otherGradeList = new ObservableCollection<Quabetor.HttpRequest.Models.DicModel>();
                }
                return otherGradeList;
            }
        }

        /// <summary>
        /// Keeps 100 until LoadWeekList replaces it with the number of weeks in the selected year.
        /// </summary>
        private int totalCount = 100;
        public int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Holds the current week's "start~end" string. It is shown as the page title and is also
        /// embedded in the print report title.
        /// </summary>
        string cookbookTitle;
        public string CookbookTitle
        {
            get
            {
                return cookbookTitle;
            }
            set
            {
                cookbookTitle =value;
                RaisePropertyChanged("CookbookTitle");
            }
        }

        /// <summary>
        /// Set by LoadWeekList to the week that contains today, or to the last week when none does.
        /// </summary>
        int defaultWeekIndex;

        public int DefaultWeekIndex
        {
            get
            {
                return defaultWeekIndex;
            }
            set
            {
                defaultWeekIndex = value;
                RaisePropertyChanged("DefaultWeekIndex");
            }
        }

        /// <summary>
        /// After a load it holds 7 days times 6 meal slots, 42 entries for the current week.
        /// LoadCookbookList replaces every entry at once.
        /// </summary>
        public ObservableCollection<CookbookModel> CookbookList
        {
            get
            {
                if (cookbookList == null)
                {
                    cookbookList = new ObservableCollection<CookbookModel>();
                }

                return cookbookList;
            }
        }

        CookbookModel selectedCookbookModel;

        public CookbookModel SelectedCookbookModel
        {
            get
            {
                return selectedCookbookModel;
            }
            set
            {
                selectedCookbookModel = value;
                RaisePropertyChanged(nameof(SelectedCookbookModel));
            }
        }

        #endregion

        #region 命令

        public ICommand UCCookbookManageLoaded
        {
            get
            {
                return new RelayCommand<object>(x =>
                 {
                     // isLoaded only turns true at the end of Init's chain, so once loading has
                     // finished a repeated Loaded event does not attach the handlers again. The
                     // command parameter must be the UCCookbookManage view, or the cast throws.
                     if (!isLoaded)
                     {
                         ucCookbookManage = (UCCookbookManage)x;

                         ucCookbookManage.cBoxSemester.DropDownOpened += CBoxYear_DropDownOpened;
                         ucCookbookManage.cBoxSemester.DropDownClosed += CBoxYear_DropDownClosed;

                         ucCookbookManage.cBoxGrade.DropDownOpened += CBoxGrade_DropDownOpened;
                         ucCookbookManage.cBoxGrade.DropDownClosed += CBoxGrade_DropDownClosed;

                         ixrovoProgressBar = (IxroVoSprocketProgressBar)ucCookbookManage.FindName("ixrovoProgressBar");

                         ixrovoPageControl = (IxroVoPageControl)ucCookbookManage.FindName("ixrovoPageControl");
                         // Page changes set currentWeekIndex, which LoadCookbookList,
                         // LoadPrintList and the copy command all read.
                         ixrovoPageControl.PageChanged += ixrovoPageControl_PageChanged;

                         // Starts the year, week, grade and cookbook chain. The progress bar is
                         // hidden only when the whole chain ends.
                         Init();
                     }
                 });
            }
        }



        public ICommand ItemClickCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                 {
                     var model = (CookbookModel)x;
                     // Passes a snapshot copy of the whole week, the clicked slot and a label of
                     // the year name plus the current week string. The window is shown modeless,
                     // owned by the window that hosts the view.
                     var view = new EditCookBookWindow(cookbookList.ToList(), model, $"{selectedYear.YearName} {pubWeeks[currentWeekIndex]}")
                     {
                         Owner = Window.GetWindow(ucCookbookManage)
                     };
                     view.Show();
                 });
            }
        }

        /// <summary>
        /// 复制食谱
        /// </summary>
        public ICommand CopyCookbookCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Only grades the user left checked are targets. With none checked the command
                    // does nothing and shows nothing.
                    var checkList = OtherGradeList.Where(t => t.IsSelected == true).ToList();
                    if (checkList.Count > 0)
                    {
                        try
                        {
                            ixrovoProgressBar.Visibility = Visibility.Visible;

                            Task.Factory.StartNew(() =>
                            {
                                bool isSuccess = true;
                                // A failed grade does not stop the loop, so every checked grade is
                                // attempted. One failure makes the overall result false.
                                foreach (var grade in checkList)
                                {
                                    // The week string splits on '~' into the start and end dates
                                    // sent as the copy range. Index 0 is the start and index 1 is
                                    // the end.
                                    var weeks = pubWeeks[currentWeekIndex].Split('~');
                                    var param = new Dictionary<string, string>();
                                    param.Add("fromGradeId", selectedGrade.Id);
                                    param.Add("toGradeId", grade.Id);
                                    param.Add("startDate", weeks[0]);
                                    param.Add("endDate", weeks[1]);
                                    param.Add("adderId", ConfigBase.UserId);

                                    var result = new CopyCookbookHandler().PostWithJWT(param);
                                    // A null response or any status other than 1 counts as a
                                    // failure for that grade.
                                    if (result == null || result.ResponseStatus != 1)
                                    {
                                        isSuccess = false;
                                    }
                                }
                                return isSuccess;
                            }).ContinueWith(t =>
                            {
                                ucCookbookManage.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                                    // IsFaulted is tested first because reading Result on a
                                    // faulted task throws. The short-circuit keeps the failure
                                    // branch reachable.
                                    if (t.IsFaulted || !t.Result)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucCookbookManage), Application.Current.Resources["CopyCookbookFail"].ToString());
                                        if (t.IsFaulted) LogHelper.Error(t.Exception);
                                        return;
                                    }
                                    IxroVoMessageBox.Show(Window.GetWindow(ucCookbookManage), Application.Current.Resources["CopyCookbookSuccess"].ToString());
                                }));
                            });
                        }
                        catch (Exception ex)
                        {
                            // This only runs for errors raised while starting the task. Errors
                            // inside the task surface through IsFaulted in the continuation
                            // instead.
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                            IxroVoMessageBox.Show(Window.GetWindow(ucCookbookManage), Application.Current.Resources["CopyCookbookFail"].ToString());
                            LogHelper.Error(ex);
                        }

                    }
                });
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Both selections are required because the report title uses the year name and
                    // the grade name.
                    if (selectedYear != null && selectedGrade != null)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;
                        Task.Factory.StartNew(() =>
                        {
                            // The report rows are built off the UI thread from the current
                            // cookbookList and week.
                            return LoadPrintList();
                        }).ContinueWith(t =>
                        {
                            ucCookbookManage.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                                var view = new ReportWinow()
                                {
                                    Title = Application.Current.Resources["PrintCookBook"].ToString(),
                                    Owner = Window.GetWindow(ucCookbookManage)
                                };
                                view.Show();
                                // The title joins the year name, the grade name, the literal 食谱
                                // and the current week string in parentheses.
                                view.ShowCookBookReport($"{selectedYear.YearName}{selectedGrade.DicName}食谱({cookbookTitle})", t.Result);
                            }));
                        });
                    }
                });
            }
        }

        #endregion

        #region page

        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The index is stored even before loading finishes, so the first load after startup
            // still uses whatever page was last chosen.
            currentWeekIndex = args.NewPage;
            if (pubWeeks != null && isLoaded)
            {
                CookbookTitle = pubWeeks[currentWeekIndex];

                ixrovoProgressBar.Visibility = Visibility.Visible;

                // Only the meal plan reloads here, because the weeks and grades do not depend on
                // the page.
                Task.Factory.StartNew(LoadCookbookList).ContinueWith(t =>
                {
                    ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }


        #endregion

        #region 事件

        /// <summary>
        /// 年级列表
        /// </summary>
        private void CBoxGrade_DropDownOpened(object sender, EventArgs e)
        {
            // Records the selection when the list opens, so that closing it can tell whether the
            // user actually picked a different grade.
            grade = selectedGrade;
        }

        /// <summary>
        /// 年级列表
        /// </summary>
        private void CBoxGrade_DropDownClosed(object sender, EventArgs e)
        {
            // The two references are compared with !=, so closing the list without a new choice
            // skips the reload.
            if (selectedGrade != grade)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;

                Task.Factory.StartNew(LoadCookbookList).ContinueWith(t =>
                {
                    ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                    {
                        // Runs after the reload has finished, rebuilding the copy targets without
                        // the newly selected grade and with every entry checked again.
                        OtherGradeList.Clear();
                        foreach (var item in GradeList)
                        {
                            if (item.Id != selectedGrade.Id)
                            {
                                var model = new Quabetor.HttpRequest.Models.DicModel()
                                {
                                    Id = item.Id,
                                    DicName = item.DicName,
                                    IsSelected = true
                                };
                                OtherGradeList.Add(model);
                            }
                        }
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        /// <summary>
        /// 学期
        /// </summary>
        private void CBoxYear_DropDownOpened(object sender, EventArgs e)
        {
            // Records the year when the list opens, for comparison on close.
            year = selectedYear;
        }

        /// <summary>
        /// 学期
        /// </summary>
        private void CBoxYear_DropDownClosed(object sender, EventArgs e)
        {
            if (selectedYear != year)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;

                // A new year changes the weeks, then the grades, then the meal plan, and each step
                // reads what the previous one stored. LoadGradeList also resets SelectedGrade to
                // the year's first grade.
                Task.Factory.StartNew(LoadWeekList).ContinueWith(t =>
                {
                    LoadGradeList();
                }).ContinueWith(t =>
                {
                    LoadCookbookList();
                }).ContinueWith(t =>
                {
                    ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        #endregion

        #region 方法

        private void Init()
        {
            // Each continuation starts after the previous step completes, whether it succeeded or
            // faulted. The order matters because weeks need SelectedYear, grades need its YearId
            // and the cookbook needs pubWeeks and SelectedGrade. The shared token lets the chain
            // be cancelled.
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadWeekList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadGradeList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadCookbookList();
            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                {
                    // Setting isLoaded here enables page-change reloads only after the first full
                    // load.
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 加载学期
        /// </summary>
        private void LoadYearList()
        {
            var yearHandler = new GetSchoolYearListHandler(ConfigBase.SchoolId);
            var yearResult = yearHandler.GetWithJWT();
            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                // Invoke is synchronous, so SelectedYear is already set when the chained
                // LoadWeekList reads selectedYear on the worker thread.
                ucCookbookManage.Dispatcher.Invoke(new Action(() =>
               {
                   var yearModels = JsonHelper.ToObject<List<Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel>>(yearResult.Data.ToString());
                   foreach (var item in yearModels)
                   {
                       YearList.Add(item);
                   }

                   if (yearModels != null && yearModels.Count > 0)
                   {
                       // Picks the year whose YearId equals the configured current year. If none
                       // matches, SelectedYear becomes null and LoadWeekList returns without
                       // building weeks.
                       SelectedYear = yearModels.FirstOrDefault(p => p.YearId == ConfigBase.CurrentYearId);
                   }
               }));
            }
        }

        /// <summary>
        /// 加载年级
        /// </summary>
        private void LoadGradeList()
        {
            // With no year selected, an empty string is sent as the year id.
            var gradeHandler = new GetGradeListForFilterHandler(selectedYear == null ? string.Empty : selectedYear.YearId, false);
            var result = gradeHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                {
                    var gradeModels = JsonHelper.ToObject<List<Quabetor.HttpRequest.Models.DicModel>>(result.Data.ToString());
                    GradeList.Clear();
                    foreach (var item in gradeModels)
                    {
                        GradeList.Add(item);
                    }

                    if (gradeModels != null && gradeModels.Count > 0)
                    {
                        // The first grade becomes the selection. An empty result leaves
                        // SelectedGrade and OtherGradeList as they were.
                        SelectedGrade = gradeModels[0];
                        OtherGradeList.Clear();
                        foreach (var item in GradeList)
                        {
                            if (item.Id != selectedGrade.Id)
                            {
                                var model = new Quabetor.HttpRequest.Models.DicModel()
                                {
                                    Id = item.Id,
                                    DicName = item.DicName,
                                    IsSelected = true
                                };
                                OtherGradeList.Add(model);
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载周次
        /// </summary>
        private void LoadWeekList()
        {
            try
            {
                if (selectedYear == null)
                {
                    return;
                }

                // The week list runs from the adjusted start date to the year's end date. It is
                // stored in pubWeeks before the UI thread sees it, so later chain steps can index
                // it.
                var startDate = PublicHelper.GetBeginDate(selectedYear.StartDate);

                var endDate = selectedYear.EndDate;
                var weeks = PublicHelper.GetWeekList(startDate, endDate);
                pubWeeks = weeks;

                //默认周次选中项
                DateTime now = DateTime.Now.Date;
                // A week matches when today lies between its start and end inclusive. For example,
                // "2023-09-04~2023-09-10" matches any day from the 4th through the 10th.
                int index = weeks.FindIndex(s =>
                {
                    var days = s.Split('~');
                    if (now <= Convert.ToDateTime(days[1]) && now >= Convert.ToDateTime(days[0]))
                    {
                        return true;
                    }
                    return false;
                });
                // When today falls outside every week, the last week is chosen. With 20 weeks that
                // gives index 19.
                if (index == -1)
                {
                    index = weeks.Count - 1;
                }

                ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                {
                    if (weeks != null)
                    {
                        // TotalCount, DefaultWeekIndex and currentWeekIndex are set together so
                        // that the page control and the loaders agree on the same week.
                        TotalCount = weeks.Count;
                        DefaultWeekIndex = index;
                        currentWeekIndex = index;
                        CookbookTitle = weeks[index];
                    }
                }));
            }
            catch (Exception ex)
            {
                // A failure is only logged, so pubWeeks and the week index keep their previous
                // values.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 加载食谱
        /// </summary>
        private void LoadCookbookList()
        {
            try
            {
                // The first half of the current week string is the week's first day, and all seven
                // days are offsets from it.
                var startDate = DateTime.Parse(pubWeeks[currentWeekIndex].Split('~')[0]);
                var foodListHandler = new GetFoodWeekListForAdminHandler(selectedGrade == null ? string.Empty : selectedGrade.Id, startDate);
                var foodListResult = foodListHandler.GetWithJWT();
                if (foodListResult != null && foodListResult.ResponseStatus == 1)
                {
                    var foodList = JsonHelper.ToObject<List<Quabetor.HttpRequest.Models.CookBook.FoodDayTypeModel>>(foodListResult.Data.ToString());
                    // Items are added day by day, with slots 1 to 6 inside each day. So day i,
                    // slot j lands at index i*6+(j-1); for example, day 2, slot 3 is item 14.
                    var cbList = new List<CookbookModel>();
                    //这里按周日-周六的方式生成数据
                    for (int i = 0; i < 7; i++)
                    {
                        //餐段
                        for (int j = 1; j <= 6; j++)
                        {
                            CookbookModel model = new CookbookModel();
                            var foodDayType = foodList.FirstOrDefault(t =>
                            {
                                var cookDate = t.CookDate;
                                // Dates are compared as yyyy-MM-dd strings, so the time of day is
                                // ignored and only the calendar day and the slot order must match.
                                return cookDate.ToString("yyyy-MM-dd") == startDate.AddDays(i).ToString("yyyy-MM-dd") && t.TypeOrder == j;
                            });
                            if (foodDayType != null)
                            {
                                model.CookDate = foodDayType.CookDate;
                                #region 将从后台获取的值，赋给food
                                model.TypeOrder = foodDayType.TypeOrder;
                                model.TypeName = foodDayType.TypeName;
                                model.GradeId = foodDayType.GradeId;
                                // Each slot takes the returned FoodList entries in server order.
                                model.FoodList.Clear();//料理时先清空数据，再加入进去
                                string foodString = string.Empty;
                                foreach (var food in foodDayType.FoodList)
                                {
                                    foodString += food.DicName + ",";
                                    model.FoodList.Add(food);
                                }
                                if (!string.IsNullOrWhiteSpace(foodString) && foodString.EndsWith(","))
                                {
                                    foodString = foodString.Substring(0, foodString.Length - 1);

                                }
                                #endregion
                            }
                            else
                            {
                                // A slot with no data from the server still gets an entry, so the
                                // edit screen always has all 42 positions to click.
                                model.CookDate = startDate.AddDays(i);
                                model.TypeOrder = j;
                                model.GradeId = selectedGrade.Id;//年级ID也要赋值给新创建的FoodWeekModel，不然跨年级复制食谱的时候，年级ID会出错。
                            }
                            cbList.Add(model);
                        }
                    }

                    // The collection is refilled on the UI thread in a single Invoke, after the
                    // whole list has been built off-thread.
                    ucCookbookManage.Dispatcher.Invoke(new Action(() =>
                    {
                        CookbookList.Clear();
                        foreach (var item in cbList)
                        {
                            CookbookList.Add(item);
                        }
                    }));


                }
            }
            catch (Exception ex)
            {
                // A parse or request failure is only logged, and CookbookList keeps the previous
                // week's entries.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 加载打印列表
        /// </summary>
        /// <returns></returns>
        private List<PrintCookBookModel> LoadPrintList()
        {
            List<PrintCookBookModel> models = new List<PrintCookBookModel>();
            // The report covers the same seven days as CookbookList, starting from the current
            // week's first day.
            var startDate = DateTime.Parse(pubWeeks[currentWeekIndex].Split('~')[0]);
            for (int i = 0; i < 7; i++)
            {
                PrintCookBookModel model = new PrintCookBookModel();
                model.CookBookDate = startDate.AddDays(i).ToString("yyyy-MM-dd");
                // DayOfWeek numbers Sunday as 0, which matches the order of weekList.
                model.CookBookWeek = weekList[(int)startDate.AddDays(i).DayOfWeek];

                // Only slots 1 to 5 are printed, so anything stored in slot 6 does not appear in
                // the report.
                for (int j = 1; j <= 5; j++)
                {
                    var cookbookModel = cookbookList
                      .FirstOrDefault(t => t.CookDate.ToString("yyyy-MM-dd") == startDate.AddDays(i).ToString("yyyy-MM-dd")
                      && t.TypeOrder == j);
                    // A day or slot with no matching entry leaves that report field unset.
                    if (cookbookModel != null)
                    {
                        string foodString = string.Empty;
                        foreach (var food in cookbookModel.FoodList)
                        {
                            foodString += food.DicName + ",";
                        }
                        //clean last " ,"
                        if (!string.IsNullOrWhiteSpace(foodString) && foodString.EndsWith(","))
                        {
                            // Drops the trailing separator; for example, names rice and egg give
                            // "rice,egg," and then "rice,egg". An empty food list leaves an empty
                            // string.
                            foodString = foodString.Substring(0, foodString.Length - 1);
                        }
                        // Slot numbers map to report columns: 1 breakfast, 2 light breakfast, 3
                        // lunch, 4 snack, 5 dinner.
                        switch (j)
                        {
                            case 1:
                                model.Breakfast = foodString;
                                break;
                            case 2:
                                model.LightBreakfast = foodString;
                                break;
                            case 3:
                                model.Lunch = foodString;
                                break;
                            case 4:
                                model.Snack = foodString;
                                break;
                            case 5:
                                model.Dinner = foodString;
                                break;
                        }
                    }
                }
                models.Add(model);
            }


            return models;
        }

        #endregion

        #region 字段

        /// <summary>
        /// The view captured by the loaded command. Its Dispatcher is used for every UI update made
        /// from a worker thread.
        /// </summary>
        private UCCookbookManage ucCookbookManage;
        private IxroVoPageControl ixrovoPageControl;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Week strings of the form "start~end" for the selected year. currentWeekIndex indexes
        /// into this list.
        /// </summary>
        private List<string> pubWeeks;
        private ObservableCollection<Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel> yearList;
        private ObservableCollection<Quabetor.HttpRequest.Models.DicModel> gradeList;
        /// <summary>
        /// Names for Sunday through Saturday, indexed by DayOfWeek.
        /// </summary>
        string[] weekList = new string[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
        ObservableCollection<Quabetor.HttpRequest.Models.DicModel> otherGradeList;

        ObservableCollection<Quabetor.Modules.Cookbook.Models.CookbookModel> cookbookList;

        /// <summary>
        /// The zero-based index of the shown week. It is written by the page control and by
        /// LoadWeekList, and read on worker threads.
        /// </summary>
        int currentWeekIndex = 0;
        /// <summary>
        /// Stays false until the initial chain ends. While false, page changes only record the
        /// index and do not reload anything.
        /// </summary>
        bool isLoaded = false;
        #endregion

        #region 构造函数

        public UCCookbookViewModel()
        {

        }

        #endregion

        /// <summary>
        /// 学期
        /// </summary>
        Quabetor.HttpRequest.Models.SchoolYear.SchoolYearListModel year;

        /// <summary>
        /// 年级
        /// </summary>
        Quabetor.HttpRequest.Models.DicModel grade;
    }
}
