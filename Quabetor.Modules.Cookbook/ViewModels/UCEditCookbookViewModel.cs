/*
 * Edits the dishes of one meal in a cookbook against the server. The loaded command must run
 * first: it stores the view and its often-used ListBox, then fetches every food of the school into
 * allFoodList and searchFoodList. Typing into SearchStr filters searchFoodList from allFoodList.
 * Clicking a meal makes it the selected one and sorts the list box by that meal's usage count.
 * Picking a food, or creating one from the search text, posts a new cookbook entry, and deleting
 * posts the entry id. Each server callback is moved to the UI dispatcher, and local lists change
 * only when the response has ResponseStatus 1 and Data converts to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.Modules.Cookbook.Views;
using System.Windows.Input;
using IxroVo.CoreLibrary.CoreBase;
using Quabetor.Modules.Cookbook.Models;
using System.Windows.Data;
using System.Windows.Controls;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Models.CookBook;
using IxroVo.CoreLibrary.PublicLib;
using System.Collections.ObjectModel;
using System.Windows;

namespace Quabetor.Modules.Cookbook.ViewModels
{
    public class UCEditCookbookViewModel : ViewModelBase
    {  
        /// <summary>
        /// Set only by the loaded command; every callback uses its Dispatcher and every message box
        /// uses its window as owner, so the loaded command must run before any other command.
        /// </summary>
        private UCEditCookbook ucEditCookbook;
        /// <summary>
        /// Found by name in the view; SortHelper sorts its Items, and ItemClickCommand skips
        /// sorting while this is null.
        /// </summary>
        private ListBox listOftenUse;

        private string cookbookTitle;
        public string CookbookTitle
        {
            get { return cookbookTitle; }
            set
            {
                cookbookTitle = value;
                RaisePropertyChanged("CookbookTitle");
            }
        }

        /// <summary>
        /// Replacing the whole list raises a change notice; adding to it does not, since it is a
        /// plain List.
        /// </summary>
        private List<CookbookModel> cookbookList = new List<CookbookModel>();

        public List<CookbookModel> CookbookList
        {
            get { return cookbookList; }
            set
            {
                cookbookList = value;
                RaisePropertyChanged("CookbookList");
            }
        }

        /// <summary>
        /// The full, unfiltered food list from the server. SearchStr filters from it, and AddFood
        /// checks it for an existing name.
        /// </summary>
        private List<FoodModel> allFoodList = new List<FoodModel>();

        private CookbookModel selectedCookbookModel;

        public CookbookModel SelectedCookbookModel
        {
            get { return selectedCookbookModel; }
            set
            {
                selectedCookbookModel = value;
                RaisePropertyChanged("SelectedCookbookModel");
            }
        }

        /// <summary>
        /// The setter raises no notice, so the view stays on the first instance; the code clears
        /// and refills this same instance instead of replacing it.
        /// </summary>
        private ObservableCollection<FoodModel> searchFoodList = new ObservableCollection<FoodModel>();
        public ObservableCollection<FoodModel> SearchFoodList
        {
            get { return searchFoodList; }
            set
            {
                searchFoodList = value;
            }
        }

        private FoodModel selectedFood;

        public FoodModel SelectedFood
        {
            get { return selectedFood; }
            set
            {
                selectedFood = value;
                RaisePropertyChanged("SelectedFood");
                // Choosing a food copies its name into SearchStr, which refilters the list to that
                // food and any others whose code contains its code; choosing null leaves the text
                // as it is.
                if (selectedFood != null)
                {
                    SearchStr = selectedFood.FoodName;
                }
            }
        }

        private string searchStr = string.Empty;

        public string SearchStr
        {
            get { return searchStr; }
            set
            {
                searchStr = value;
                RaisePropertyChanged("SearchStr");
                // Both names go through SpellHelper.GetFullCode and a food matches when its code
                // contains the code of the search text; matches keep their order from allFoodList.
                if (allFoodList != null)
                {
                    searchFoodList.Clear();
                    foreach (FoodModel item in allFoodList.ToList().FindAll((t) => { return SpellHelper.GetFullCode(t.FoodName).Contains(SpellHelper.GetFullCode(searchStr)); }))
                    {
                        searchFoodList.Add(item);
                    }
                }
            }
        }

        public ICommand UCEditCookbookLoaded
        {
            get
            {
                // A new command is built on each read of the property; the parameter must be the
                // UCEditCookbook view, or the cast throws.
                return new RelayCommand<object>((x) =>
                {
                    ucEditCookbook = (UCEditCookbook)x;

                    listOftenUse = (ListBox)ucEditCookbook.FindName("listOftenUse");

                    LoadAllFoodList();
                }, null);
            }
        }

        //选择食物/菜式
        public ICommand SelectFoodCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the FoodModel picked from the food list; AddCookbook does
                    // the duplicate check and the server call.
                    FoodModel parameter = (FoodModel)x;
                    AddCookbook(parameter);
                }, null);
            }
        }

        public ICommand DeleteSelelectedFoodCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is a dish of the selected meal; its Tag holds the cookbook
                    // entry id that AddCookbook generated, and that id is what the server deletes.
                    DicModel parameter = (DicModel)x;
                    DelCookbookHandler delCookbookHandler = new DelCookbookHandler();
                    delCookbookHandler.PostWithJWTAsync(parameter.Tag, (result) =>
                    {
                        // The removal runs on the UI thread because FoodList is bound to the view,
                        // and it acts on the meal selected when the response arrives.
                        ucEditCookbook.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (result != null && result.ResponseStatus == 1)
                            {
                                bool isS = Convert.ToBoolean(result.Data);
                                if (isS)
                                {
                                    //删除列表里面的选中数据
                                    selectedCookbookModel.FoodList.Remove(parameter);
                                }
                            }
                        }));
                    });
                }, null);
            }
        }

        //切换FoodList
        public ICommand ItemClickCommand
        {
            get
            {
                return new RelayCommand<object>((x) =>
                {
                    // The parameter is the clicked meal, which becomes the target of later add and
                    // delete commands.
                    CookbookModel parameter = (CookbookModel)x;
                    SelectedCookbookModel = parameter;
                    if (listOftenUse != null)
                    {
                        if (selectedCookbookModel != null)
                        {
                            // TypeOrder picks the count to sort by, most used first; for example a
                            // lunch slot (3) sorts by LunchNum, and any value outside 1 to 5
                            // leaves the current sort as it is.
                            switch (selectedCookbookModel.TypeOrder)
                            {
                                //breakfast
                                case 1:
                                    SortHelper("BreakfastNum");
                                    break;
                                //dessert
                                case 2:
                                    SortHelper("DessertNum");
                                    break;
                                //lunch
                                case 3:
                                    SortHelper("LunchNum");
                                    break;
                                //snack
                                case 4:
                                    SortHelper("SnackNum");
                                    break;
                                //dinner
                                case 5:
                                    SortHelper("DinnerNum");
                                    break;
                                default:
                                    break;
                            }

                        }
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

        /// <summary>
        /// Fetches every food of ConfigBase.SchoolId, then on the UI thread replaces both lists
        /// with the response and sorts again with the same mapping as ItemClickCommand. Invoke
        /// blocks the callback thread until that work is done.
        /// </summary>
        private void LoadAllFoodList()
        {
            GetAllFoodListHandler getFoodListHandler = new GetAllFoodListHandler(ConfigBase.SchoolId);
            getFoodListHandler.GetWithJWTAsync((result) =>
            {
                ucEditCookbook.Dispatcher.Invoke(new Action(() =>
                    {
                        if (result != null && result.ResponseStatus == 1)
                        {
                            // Data carries the JSON text of a FoodModel list.
                            List<FoodModel> list = JsonHelper.ToObject<List<FoodModel>>(result.Data.ToString());
                            allFoodList.Clear();
                            searchFoodList.Clear();
                            foreach (FoodModel item in list)
                            {
                                allFoodList.Add(item);
                                searchFoodList.Add(item);
                            }
                            // Sorting again makes the list match a meal that was clicked before
                            // the response arrived.
                            if (selectedCookbookModel != null)
                            {
                                switch (selectedCookbookModel.TypeOrder)
                                {
                                    //breakfast
                                    case 1:
                                        SortHelper("BreakfastNum");
                                        break;
                                    //dessert
                                    case 2:
                                        SortHelper("DessertNum");
                                        break;
                                    //lunch
                                    case 3:
                                        SortHelper("LunchNum");
                                        break;
                                    //snack
                                    case 4:
                                        SortHelper("SnackNum");
                                        break;
                                    //dinner
                                    case 5:
                                        SortHelper("DinnerNum");
                                        break;
                                    default:
                                        break;
                                }

                            }
                        }
                    }));
            });
        }

        /// <summary>
        /// Takes the default view of the ListBox items, so only the displayed order changes and
        /// allFoodList keeps its own order. The sort is always descending on the given property
        /// name.
        /// </summary>
        private void SortHelper(string propertyName)
        {
            ICollectionView source = CollectionViewSource.GetDefaultView(listOftenUse.Items); //自动获取绑定集合的视图
            // At most one sort key is kept. For example, after breakfast and then lunch, leaving
            // BreakfastNum in place would keep it as the first key, and LunchNum would only break
            // ties.
            if (source.SortDescriptions.Count > 0)
            {
                source.SortDescriptions.Clear();
            }
            source.SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName,
                System.ComponentModel.ListSortDirection.Descending));     //添加排序的列和方向
        }

        private void AddCookbook(FoodModel iModel)
        {
            // A dish already in the selected meal is detected by comparing DicModel.Id with
            // FoodId, since the Id stores the dish Id. Nothing is added if no meal is selected.
            if (selectedCookbookModel == null)
            {
                return;
            }
            if (selectedCookbookModel.FoodList.FirstOrDefault(t => { return t.Id == iModel.FoodId; }) == null)
            {
                // The entry id is generated here and kept as the dish's Tag so that delete can
                // send it. CookType is the meal order as text, for example 3 becomes "3".
                AddCookbookModel addCookbookModel = new AddCookbookModel()
                {
                    Id = Guid.NewGuid().ToString(),
                    FoodId = iModel.FoodId,
                    GradeId = selectedCookbookModel.GradeId,
                    AdderId = ConfigBase.UserId,
                    CookDate = selectedCookbookModel.CookDate,
                    CookType = selectedCookbookModel.TypeOrder.ToString()
                };
                AddCookbookHandler addCookbookHandler = new AddCookbookHandler();
                // The dish is added to the meal only after the server confirms the entry.
                addCookbookHandler.PostWithJWTAsync(addCookbookModel, (result) =>
                {
                    ucEditCookbook.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (result != null && result.ResponseStatus == 1)
                        {
                            bool isS = Convert.ToBoolean(result.Data);
                            if (isS)
                            {
                                // Id holds the food id for the duplicate check, DicName is the
                                // shown name, and Tag holds the entry id for deletion.
                                DicModel model = new DicModel()
                                {
                                    Id = iModel.FoodId,
                                    DicName = iModel.FoodName,
                                    Tag = addCookbookModel.Id
                                };
                                //食谱列表新增数据
                                selectedCookbookModel.FoodList.Add(model);
                            }
                        }
                    }));
                });
            }
            else
            {
                // Shown when the dish is already in the selected meal.
                IxroVoMessageBox.Show(Window.GetWindow(ucEditCookbook), Application.Current.Resources["FoodAdded"].ToString());
            }
        }

        /// <summary>
        /// 新增菜式
        /// </summary>
        private void AddFood()
        {
            // Needs non-blank search text, otherwise the InputFoodName message is shown.
            if (!string.IsNullOrWhiteSpace(searchStr))
            {

                // The name must match exactly and is not trimmed, so "Rice " and "Rice" count as
                // different foods.
                if (allFoodList.FirstOrDefault(t => { return t.FoodName == searchStr; }) == null)
                {
                    // The food id is a new Guid made here, and the server is told which school and
                    // user added it.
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
                        ucEditCookbook.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (result != null && result.ResponseStatus == 1)
                            {
                                bool isS = Convert.ToBoolean(result.Data);
                                if (isS)
                                {
                                    // All usage counts start at zero, so the new food ties with
                                    // other unused foods under any meal's sort.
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
                                    // The food goes into both lists without filtering again; its
                                    // name equals the search text, so it matches the filter
                                    // anyway.
                                    allFoodList.Add(model);
                                    searchFoodList.Add(model);
                                    // It is then added to the selected meal; with no meal
                                    // selected, AddCookbook returns and the food stays only in the
                                    // food lists.
                                    AddCookbook(model);
                                }
                            }
                        }));
                    });
                }
                else
                {
                    IxroVoMessageBox.Show(Window.GetWindow(ucEditCookbook), Application.Current.Resources["FoodExsited"].ToString());
                }
            }
            else
            {
                IxroVoMessageBox.Show(Window.GetWindow(ucEditCookbook), Application.Current.Resources["InputFoodName"].ToString());
            }
        }
    }
}
