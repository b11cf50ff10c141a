/*
 * Manages the school's food list one page at a time against the server. The loaded command stores
 * the view, its page control and progress bar, subscribes to page changes and calls LoadData.
 * LoadData runs on a worker task: first the total count, then the current page, each a blocking
 * HTTP call whose result is applied through the UI dispatcher, and finally it sets isLoaded. A
 * change to the search text reloads both the count and the page, while a page change reloads only
 * the page. Every food loaded or added has its PropertyChanged hooked, so renaming the selected
 * food in the grid posts an update, and add and delete change FoodList only after the server
 * confirms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Quabetor.Modules.Cookbook.Views;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using Quabetor.HttpRequest.Models.CookBook;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.CoreLibrary.CoreBase;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using IxroVo.ControlLibrary;
using System.Threading;

namespace Quabetor.Modules.Cookbook.ViewModels
{
    public class UCFoodManageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once by the loaded command; its Dispatcher and window are used by every callback and
        /// message box.
        /// </summary>
        UCFoodManage ucFoodManage;
        private IxroVoPageControl ixrovoPageControl;

        /// <summary>
        /// 当前页码
        /// </summary>
        private int currentPageIndex = 1;

        private string searchStr = string.Empty;

        private int pageSize = 50;

        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Becomes true only after the first LoadData chain finishes on the UI thread. Until then,
        /// page changes only record the page number, and the loaded command stays able to run.
        /// </summary>
        private bool isLoaded;

        private ObservableCollection<FoodModel> foodList;

        private FoodModel selectedFood;

        private int totalCount;

        public ObservableCollection<FoodModel> FoodList
        {
            get
            {
                if (foodList == null)
                {
                    foodList = new ObservableCollection<FoodModel>();
                }
                return foodList;
            }
        }

        public string SearchStr
        {
            get { return searchStr; }
            set
            {
                searchStr = value;
                RaisePropertyChanged("SearchStr");
                // Every change to the search text starts a new count and page query on a worker
                // task; the view must already be loaded, since the progress bar is used.
                // A new search always starts again from the first page.
                currentPageIndex = 1;
                LoadData();
            }
        }

        /// <summary>
        /// UpdateFood reads this property rather than the item that raised the change, so the
        /// renamed row has to be the selected one.
        /// </summary>
        public FoodModel SelectedFood
        {
            get { return selectedFood; }
            set
            {
                selectedFood = value;
                RaisePropertyChanged("SelectedFood");
            }
        }

        /// <summary>
        /// 单页数量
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
        /// 数据总数量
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

        //loaded完成后触发
        public ICommand UCFoodManageLoaded
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The check keeps the PageChanged handler from being added again and the data
                    // from reloading when the view's Loaded fires again after the first load.
                    if (!isLoaded)
                    {
                        ucFoodManage = (UCFoodManage)x;
                        ixrovoPageControl = (IxroVoPageControl)ucFoodManage.FindName("ixrovoPageControl");
                        ixrovoPageControl.PageChanged += new IxroVoPageControl.PageChangedEventHandler(ixrovoPageControl_PageChanged);
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucFoodManage.FindName("ixrovoProgressBar");

                        LoadData();
                    }
                }, null);
            }
        }

        public ICommand AddFoodCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AddFood();
                });
            }
        }

        public ICommand DeleteFoodCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    try
                    {
                        // Only OK goes on; the question text is the IsDeleteFood resource followed
                        // by a full-width question mark.
                        if (IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["IsDeleteFood"].ToString() + "？", Application.Current.Resources["Prompt"].ToString(), IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                        {
                            FoodModel foodModel = (FoodModel)x;
                            DelFoodHandler delFoodHandler = new DelFoodHandler();
                            // The server deletes by FoodId. On Data true the row leaves the
                            // current page; a false result or a failed response shows
                            // DeleteFoodFail. TotalCount is not changed.
                            delFoodHandler.PostWithJWTAsync(foodModel.FoodId, (result) =>
                            {
                                ucFoodManage.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        if (Convert.ToBoolean(result.Data))
                                        {
                                            FoodList.Remove(foodModel);
                                        }
                                        else
                                        {
                                            IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["DeleteFoodFail"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["DeleteFoodFail"].ToString());
                                    }
                                }));
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only errors raised before the post returns land here; the callback runs
                        // later and outside this block.
                        IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["DeleteFoodFail"].ToString());
                        LogHelper.Error(ex);
                    }
                }, null);
            }
        }

        /// <summary>
        /// Hooked on every loaded or added food; only a FoodName change calls UpdateFood, and other
        /// property changes are ignored.
        /// </summary>
        private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FoodName")
            {
                UpdateFood();
            }
        }

        /// <summary>
        /// Stores the new page and, once loaded, fetches that page on a worker task without
        /// counting again. Before the first load the number is only stored, and the first LoadData
        /// then uses it.
        /// </summary>
        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            currentPageIndex = args.NewPage;
            if (isLoaded)
            {
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                    {
                        LoadFoodList();
                    }).ContinueWith((t) =>
                        {
                            // The continuation runs whether LoadFoodList finished or threw, so the
                            // progress bar is hidden in either case.
                            ucFoodManage.Dispatcher.Invoke(new Action(
                            () =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                        });
            }
        }

        /// <summary>
        /// Chains count, page and finish steps in order, so the page request runs only after the
        /// count. The first two steps use the shared cancellation token; the last has none and runs
        /// even after a cancellation, so the bar is still hidden and isLoaded is set.
        /// </summary>
        private void LoadData()
        {
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadFoodCount, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                    {
                        LoadFoodList();
                    }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                    {
                        ucFoodManage.Dispatcher.Invoke(new Action(() =>
                            {
                                isLoaded = true;
                                ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            }));
                    });
        }

        /// <summary>
        /// 加载总数
        /// </summary>
        private void LoadFoodCount()
        {
            // Sends the trimmed search text; when the response fails, the old TotalCount stays.
            GetFoodCountHandler getFoodCountHandler = new GetFoodCountHandler(ConfigBase.SchoolId, SearchStr.Trim());
            HttpResponseModel result = getFoodCountHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucFoodManage.Dispatcher.Invoke(new Action(() =>
                {
                    TotalCount = Convert.ToInt32(result.Data);
                }));
            }
        }

        /// <summary>
        /// 根据搜索条件加载列表
        /// </summary>
        private void LoadFoodList()
        {
            // Gives one-based inclusive bounds; for example, page 3 with 50 per page requests
            // items 101 to 150.
            int startIndex = (currentPageIndex - 1) * pageSize + 1;
            int endIndex = currentPageIndex * pageSize;
            GetFoodListHandler getFoodListHandler = new GetFoodListHandler(ConfigBase.SchoolId, SearchStr.Trim(), startIndex, endIndex);
            HttpResponseModel result = getFoodListHandler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucFoodManage.Dispatcher.Invoke(new Action(() =>
                {
                    // The page is replaced on the UI thread, and each item is hooked so that a
                    // rename in the grid triggers UpdateFood.
                    List<FoodModel> foodList = JsonHelper.ToObject<List<FoodModel>>(result.Data.ToString());
                    FoodList.Clear();
                    foreach (FoodModel item in foodList)
                    {
                        item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
                        FoodList.Add(item);
                    }
                    (ucFoodManage.dgFood.Template.FindName("DG_ScrollViewer", ucFoodManage.dgFood) as ScrollViewer).ScrollToTop();
                }));
            }
        }

        /// <summary>
        /// 新增菜式
        /// </summary>
        private void AddFood()
        {
            try
            {
                // A blank search text shows InputFoodName. The name check below looks only at the
                // current page, since foodList holds one page.
                if (!string.IsNullOrWhiteSpace(searchStr))
                {

                    if (foodList.FirstOrDefault(t => { return t.FoodName == searchStr; }) == null)
                    {
                        // The new food gets a Guid id made here, together with the school and user
                        // ids.
                        AddFoodModel addFoodModel = new AddFoodModel()
                        {
                            FoodId = Guid.NewGuid().ToString(),
                            FoodName = searchStr,
                            SchoolId = ConfigBase.SchoolId,
                            AdderId = ConfigBase.UserId
                        };
                        AddFoodHandler addFoodHandler = new AddFoodHandler();
                        addFoodHandler.PostWithJWTAsync(addFoodModel, (result) =>
                        {
                            // Invoke blocks the callback thread until the UI update is done.
                            ucFoodManage.Dispatcher.Invoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    bool isS = Convert.ToBoolean(result.Data);
                                    if (isS)
                                    {
                                        // The new food starts with zero counts, is hooked for
                                        // renames, and goes to the top of the page so it is
                                        // visible; TotalCount is not changed.
                                        FoodModel model = new FoodModel()
                                        {
                                            FoodId = addFoodModel.FoodId,
                                            FoodName = addFoodModel.FoodName,
                                            BreakfastNum = 0,
                                            DessertNum = 0,
                                            DinnerNum = 0,
                                            LunchNum = 0,
                                            SnackNum = 0
                                        };
                                        model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
                                        this.FoodList.Insert(0, model);
                                    }
                                }
                            }));
                        });
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["FoodExsited"].ToString());
                    }
                }
                else
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["InputFoodName"].ToString());
                }
            }
            catch (Exception ex)
            {
                IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["AddFoodFail"].ToString());
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 更新菜式
        /// </summary>
        private void UpdateFood()
        {
            try
            {
                // Works on SelectedFood; a blank name shows InputFoodName.
                if (!string.IsNullOrWhiteSpace(selectedFood.FoodName))
                {

                    // A name already used by another food on the current page is rejected; for
                    // example, renaming "Soup" to a listed "Rice" shows FoodExsited. In both
                    // rejection cases the edited name stays on the item.
                    if (foodList.FirstOrDefault(t => { return t.FoodId != selectedFood.FoodId && t.FoodName == selectedFood.FoodName; }) == null)
                    {
                        // The update reuses AddFoodModel with the existing FoodId, so the server
                        // changes that food instead of adding one.
                        AddFoodModel updateFoodModel = new AddFoodModel()
                        {
                            FoodId = selectedFood.FoodId,
                            FoodName = selectedFood.FoodName,
                            SchoolId = ConfigBase.SchoolId,
                            AdderId = ConfigBase.UserId
                        };
                        UpdateFoodHandler updateFoodHandler = new UpdateFoodHandler();
                        updateFoodHandler.PostWithJWTAsync(updateFoodModel, (result) =>
                        {
                            ucFoodManage.Dispatcher.Invoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    bool isS = Convert.ToBoolean(result.Data);
                                    // Only a message is shown, because the item already holds the
                                    // new name.
                                    if (isS)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["UpdateFoodSuccess"].ToString());
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["UpdateFoodFail"].ToString());
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["UpdateFoodFail"].ToString());
                                }
                            }));
                        });
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["FoodExsited"].ToString());
                    }
                }
                else
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["InputFoodName"].ToString());
                }
            }
            catch (Exception ex)
            {
                // Shows UpdateFoodFail for errors raised before the post returns, and logs them.
                IxroVoMessageBox.Show(Window.GetWindow(ucFoodManage), Application.Current.Resources["UpdateFoodFail"].ToString());
                LogHelper.Error(ex);
            }
        }
    }
}
