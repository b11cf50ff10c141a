/*
 * Backs the dialog that edits the kindergarten's own record. When the window's loaded command
 * runs, it keeps the window and its progress bar, hooks the province and city drop-downs, and
 * starts a background chain. That chain fetches the saved school record, then the level, province,
 * city and county lists, and preselects the saved entries. Every call to a server handler runs off
 * the UI thread, and each result is copied into the bound collections through the window's
 * dispatcher. Closing a drop-down on a new province or city reloads the lists below it. The OK
 * command checks the inputs, posts the edited record and closes the dialog on success.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.SchoolInfo;
using Quabetor.Modules.Setting.Views.SchoolInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.Setting.ViewModels.SchoolInfo
{
    /// <summary>
    /// 修改幼儿园信息ViewModel
    /// </summary>
    public class UpdateSchoolViewModel : ViewModelBase
    {
        /// <summary>
        /// Nothing is prepared here. The window, the progress bar and all data are set only when
        /// UpdateSchoolWindowLoadedCommand runs, so every other member depends on that command
        /// having run first.
        /// </summary>
        public UpdateSchoolViewModel()
        {

        }
        #region 页面属性设置

        /// <summary>
        /// Set by the loaded command and null before it. It owns the dispatcher that each loader
        /// uses, it is the owner of the message boxes, and its DialogResult ends the dialog.
        /// </summary>
        private UpdateSchoolWindow updateSchoolWindow;

        /// <summary>
        /// Found by name in the window's XAML. OKCommand shows it while a save is pending, and the
        /// last step of LoadData hides it.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 幼儿园级别集合
        /// </summary>
        private ObservableCollection<DicModel> schoolLevelList;
        /// <summary>
        /// 幼儿园级别集合
        /// </summary>
        public ObservableCollection<DicModel> SchoolLevelList
        {
            get
            {
                // Created lazily, so the getter never returns null. The loaders and bindings can
                // call Clear and Add on it with no null check, and the same pattern is used for
                // the province, city and county lists.
                if (schoolLevelList == null)
                {
                    schoolLevelList = new ObservableCollection<DicModel>();
                }
                return schoolLevelList;
            }
        }

        /// <summary>
        /// 选择的幼儿园级别
        /// </summary>
        private DicModel selectedSchoolLevel;
        /// <summary>
        /// 选择的幼儿园级别
        /// </summary>
        public DicModel SelectedSchoolLevel
        {
            get { return selectedSchoolLevel; }
            set
            {
                // Set by the user through binding, or by LoadSchoolLevelList when an item's Id
                // matches the saved level. OKCommand reads the backing field and parses its Id as
                // the level.
                selectedSchoolLevel = value;
                RaisePropertyChanged("SelectedSchoolLevel");
            }
        }
        /// <summary>
        /// 幼儿园名称
        /// </summary>
        private string schoolName;
        /// <summary>
        /// 幼儿园名称
        /// </summary>
        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                schoolName = value;
                RaisePropertyChanged("SchoolName");
            }
        }


        /// <summary>
        /// 园长姓名
        /// </summary>
        private string presidentName;
        /// <summary>
        /// 园长姓名
        /// </summary>
        public string PresidentName
        {
            get { return presidentName; }
            set
            {
                presidentName = value;
                RaisePropertyChanged("PresidentName");
            }
        }
        /// <summary>
        /// 联系方式
        /// </summary>
        private string phoneNumber;
        /// <summary>
        /// 联系方式
        /// </summary>
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }
        /// <summary>
        /// 省集合
        /// </summary>
        private ObservableCollection<DicModel> provinceList;
        /// <summary>
        /// 省集合
        /// </summary>
        public ObservableCollection<DicModel> ProvinceList
        {
            get
            {
                if (provinceList == null)
                {
                    provinceList = new ObservableCollection<DicModel>();
                }
                return provinceList;
            }
        }
        /// <summary>
        /// 选择的省
        /// </summary>
        private DicModel selectedProvince;
        /// <summary>
        /// 选择的省
        /// </summary>
        public DicModel SelectedProvince
        {
            get { return selectedProvince; }
            set
            {
                // Changing the province through binding does not reload the cities by itself. The
                // reload happens in CbProvince_DropDownClosed, which compares this value with the
                // one saved when the drop-down opened.
                selectedProvince = value;
                RaisePropertyChanged("SelectedProvince");
            }
        }
        /// <summary>
        /// 市集合
        /// </summary>
        private ObservableCollection<DicModel> cityList;
        /// <summary>
        /// 市集合
        /// </summary>
        public ObservableCollection<DicModel> CityList
        {
            get
            {
                if (cityList == null)
                {
                    cityList = new ObservableCollection<DicModel>();
                }
                return cityList;
            }
        }
        /// <summary>
        /// 选择的市
        /// </summary>
        private DicModel selectedCity;
        /// <summary>
        /// 选择的市
        /// </summary>
        public DicModel SelectedCity
        {
            get { return selectedCity; }
            set
            {
                // LoadCityList also sets this, and LoadCountyList then reads selectedCity.Id to
                // query the counties. That is why the city must be chosen before the county load
                // starts.
                selectedCity = value;
                RaisePropertyChanged("SelectedCity");
            }
        }
        /// <summary>
        /// 县集合
        /// </summary>
        private ObservableCollection<DicModel> countyList;
        /// <summary>
        /// 县集合
        /// </summary>
        public ObservableCollection<DicModel> CountyList
        {
            get
            {
                if (countyList == null)
                {
                    countyList = new ObservableCollection<DicModel>();
                }
                return countyList;
            }
        }
        /// <summary>
        /// 选择的县
        /// </summary>
        private DicModel selectedCounty;
        /// <summary>
        /// 选择的县
        /// </summary>
        public DicModel SelectedCounty
        {
            get { return selectedCounty; }
            set
            {
                // This is the bottom of the cascade: nothing is reloaded when it changes.
                // OKCommand requires it to be non-null.
                selectedCounty = value;
                RaisePropertyChanged("SelectedCounty");
            }
        }

        /// <summary>
        /// 校区地址
        /// </summary>
        private string schoolAddress;
        /// <summary>
        /// 校区地址
        /// </summary>
        public string SchoolAddress
        {
            // Optional. OKCommand sends it as is and does not check it.
            get { return schoolAddress; }
            set
            {
                schoolAddress = value;
                RaisePropertyChanged("SchoolAddress");
            }
        }



        /// <summary>
        /// 省id
        /// </summary>
        private string provinceId = string.Empty;
        /// <summary>
        /// 市id
        /// </summary>
        private string cityId = string.Empty;
        /// <summary>
        /// 县id
        /// </summary>
        private string countyId = string.Empty;
        /// <summary>
        /// 幼儿园级别id
        /// </summary>
        private string schoolLevel = string.Empty;

        #endregion

        #region 控件命令

        /// <summary>
        /// UpdateSchoolWindow_Loaded命令
        /// </summary>
        public ICommand UpdateSchoolWindowLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on every read of the property. Its parameter must be
                // the UpdateSchoolWindow itself, because the cast throws for any other object.
                return new RelayCommand<object>(x =>
                {
                    updateSchoolWindow = (UpdateSchoolWindow)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)updateSchoolWindow.FindName("ixrovoProgressBar");
                    // The Opened handlers record the current selection and the Closed handlers
                    // compare against it. A reload therefore happens only when the user actually
                    // picks a different item, not each time a list is opened.
                    updateSchoolWindow.cbProvince.DropDownOpened += new EventHandler(CbProvince_DropDownOpened);
                    updateSchoolWindow.cbProvince.DropDownClosed += new EventHandler(CbProvince_DropDownClosed);

                    updateSchoolWindow.cbCity.DropDownOpened += new EventHandler(CbCity_DropDownOpened);
                    updateSchoolWindow.cbCity.DropDownClosed += new EventHandler(CbCity_DropDownClosed);

                    // Starts the background load chain. It returns at once, so the window is shown
                    // before any data arrives.
                    LoadData();
                });
            }
        }



        /// <summary>
        /// 打开省下拉框时选择的省
        /// </summary>
        DicModel p;
        /// <summary>
        /// 打开市下拉框时选择的市
        /// </summary>
        DicModel c;

        /// <summary>
        /// 市下拉框DropDownClosed命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CbCity_DropDownClosed(object sender, EventArgs e)
        {
            // object.Equals returns true when both are null, and otherwise uses the Equals of the
            // selected DicModel. Reopening the list and leaving the same item selected triggers no
            // request.
            if (!object.Equals(selectedCity, c))
            {
                // Runs on the thread pool because LoadCountyList blocks on a server call. Its
                // collection changes still reach the UI through Dispatcher.Invoke.
                Task.Factory.StartNew(LoadCountyList);
            }
        }

        /// <summary>
        /// 市下拉框DropDownOpened命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CbCity_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot used by CbCity_DropDownClosed to detect a change.
            c = selectedCity;
        }


        /// <summary>
        /// 省下拉框DropDownClosed命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CbProvince_DropDownClosed(object sender, EventArgs e)
        {
            if (!object.Equals(selectedProvince, p))
            {
                // The county load waits for the city load. LoadCityList sets SelectedCity
                // synchronously through Dispatcher.Invoke before it returns, so LoadCountyList
                // queries the counties of the newly selected city. For example, switching province
                // A to B loads B's cities, selects the saved cityId if B has it or else B's first
                // city, then loads that city's counties.
                Task.Factory.StartNew(LoadCityList).ContinueWith((t) =>
                {
                    LoadCountyList();
                });
            }
        }



        /// <summary>
        /// 省下拉框DropDownOpened命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CbProvince_DropDownOpened(object sender, EventArgs e)
        {
            // Snapshot used by CbProvince_DropDownClosed to detect a change.
            p = selectedProvince;
        }




        /// <summary>
        /// 关闭窗体命令
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Setting DialogResult on a window opened with ShowDialog closes it, and
                    // ShowDialog returns false to the caller. Nothing is saved.
                    updateSchoolWindow.DialogResult = false;
                });
            }
        }

        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {

                    // Checks run in order, and only the first failure is reported before the
                    // command stops. Name and president must not be blank, the phone must pass
                    // ValidateHelper.IsMobilePhoneNumber, and the level and all three region
                    // levels must be chosen.
                    if (string.IsNullOrWhiteSpace(SchoolName))
                    {
                        IxroVoMessageBox.Show(updateSchoolWindow, "请输入幼儿园名字");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(PresidentName))
                    {
                        IxroVoMessageBox.Show(updateSchoolWindow, "请输入园长姓名");
                        return;
                    }
                    if (!ValidateHelper.IsMobilePhoneNumber(PhoneNumber))
                    {
                        IxroVoMessageBox.Show(updateSchoolWindow, "手机号码格式不正确");
                        return;
                    }
                    if (selectedSchoolLevel == null || selectedProvince == null || selectedCity == null || selectedCounty == null)
                    {
                        IxroVoMessageBox.Show(updateSchoolWindow, "请选择幼儿园级别和地区");
                        return;
                    }
                    // Stays visible until the post callback hides it on the dispatcher.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The DicModel Ids are strings, so each one is parsed with int.Parse, which
                    // throws FormatException if an Id is not numeric. SchoolId comes from
                    // ConfigBase, the same value LoadSchoolInfo used to fetch the record.
                    UpdateSchoolModel updateSchoolModel = new UpdateSchoolModel()
                    {
                        CityId = int.Parse(selectedCity.Id),
                        CountyId = int.Parse(selectedCounty.Id),
                        PresidentName = PresidentName,
                        ProvinceId = int.Parse(selectedProvince.Id),
                        SchoolAddress = SchoolAddress,
                        SchoolId = ConfigBase.SchoolId,
                        SchoolLevel = int.Parse(selectedSchoolLevel.Id),
                        SchoolName = SchoolName,
                        TelPhoneNumber = PhoneNumber
                    };
                    // The post is asynchronous and the command returns at once. The callback uses
                    // BeginInvoke, so the UI update is queued on the window's thread without
                    // blocking the thread the callback runs on.
                    new UpdateSchoolInfoHandler().PostWithJWTAsync(updateSchoolModel, result =>
                    {
                        updateSchoolWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                            // Success needs both ResponseStatus 1 and Data that converts to true.
                            // A null result, any other status, or false Data all show the same
                            // failure message and keep the dialog open for another try.
                            if (result != null && result.ResponseStatus == 1)
                            {
                                if (Convert.ToBoolean(result.Data))
                                {
                                    // Closes the dialog, and ShowDialog returns true so the caller
                                    // can react to the saved change.
                                    updateSchoolWindow.DialogResult = true;
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(updateSchoolWindow, "修改失败");
                                }

                            }
                            else
                            {
                                IxroVoMessageBox.Show(updateSchoolWindow, "修改失败");
                            }
                        }));
                    });
                });
            }
        }



        #endregion

        #region 逻辑

        /// <summary>
        /// The order is needed. LoadSchoolInfo must store the saved ids before the list loaders
        /// match against them, and provinces must load before cities and cities before counties,
        /// because each loader reads the selection made by the one before it. ContinueWith without
        /// options starts each step after the previous one whether it completed or faulted.
        /// </summary>
        private void LoadData()
        {
            Task.Factory.StartNew(LoadSchoolInfo).ContinueWith((t) =>
            {
                LoadSchoolLevelList();
            }).ContinueWith((t) =>
            {
                LoadProvinceList();
            }).ContinueWith((t) =>
            {
                LoadCityList();
            }).ContinueWith((t) =>
            {
                LoadCountyList();
            }).ContinueWith((t) =>
            {
                // Last step of the chain. It runs whether or not the earlier loads succeeded, so
                // the progress bar is hidden in either case.
                updateSchoolWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// 加载幼儿园级别集合
        /// </summary>
        private void LoadSchoolLevelList()
        {
            // Synchronous request made on the background thread that runs this step of LoadData.
            var result = new GetSchoolLevelListHandler().GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is turned into text and deserialized into DicModel items by the ToObject
                // extension.
                List<DicModel> list = result.Data.ToString().ToObject<List<DicModel>>();
                // Invoke blocks until the UI thread has replaced the items. The selection is
                // therefore in place before the next step in LoadData runs.
                updateSchoolWindow.Dispatcher.Invoke(new Action(() =>
                {
                    SchoolLevelList.Clear();
                    foreach (var item in list)
                    {
                        SchoolLevelList.Add(item);
                    }
                    // Matches on the string Id stored by LoadSchoolInfo. If no level matches, the
                    // selection is left as it was; unlike the region lists, there is no fallback
                    // to the first item.
                    var sl = SchoolLevelList.FirstOrDefault(p => p.Id == schoolLevel);
                    if (sl != null)
                    {
                        SelectedSchoolLevel = sl;
                    }
                }));
            }
        }

        /// <summary>
        /// 加载省别集合
        /// </summary>
        private void LoadProvinceList()
        {
            var result = new GetProvinceListHandler().GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = result.Data.ToString().ToObject<List<DicModel>>();
                updateSchoolWindow.Dispatcher.Invoke(new Action(() =>
                {
                    ProvinceList.Clear();
                    foreach (var item in list)
                    {
                        ProvinceList.Add(item);
                    }
                    // If the server returns an empty list, the collection is cleared and
                    // SelectedProvince keeps its old value.
                    if (list != null && list.Count > 0)
                    {
                        DicModel dm = ProvinceList.FirstOrDefault(p => p.Id == provinceId);
                        if (dm != null)
                        {
                            SelectedProvince = dm;
                        }
                        else
                        {
                            // With no province matching the saved provinceId, the first province
                            // is chosen, so LoadCityList always has a province to query when the
                            // list is non-empty.
                            SelectedProvince = list[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载市别集合
        /// </summary>
        private void LoadCityList()
        {
            // Requires selectedProvince to be set, either by LoadProvinceList or by the user. The
            // Id is passed to the handler as the parent region.
            var result = new GetCityListHandler(selectedProvince.Id).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = result.Data.ToString().ToObject<List<DicModel>>();
                updateSchoolWindow.Dispatcher.Invoke(new Action(() =>
                {
                    CityList.Clear();
                    foreach (var item in list)
                    {
                        CityList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // cityId holds the city from the saved record. After the user switches
                        // province, that city is reselected only if it appears in the new list;
                        // otherwise the first city is taken.
                        DicModel dm = CityList.FirstOrDefault(p => p.Id == cityId);
                        if (dm != null)
                        {
                            SelectedCity = dm;
                        }
                        else
                        {
                            SelectedCity = list[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载县别集合
        /// </summary>
        private void LoadCountyList()
        {
            // Requires selectedCity to be set, either by LoadCityList or by the user. Its Id
            // selects which counties the server returns.
            var result = new GetCountyListHandler(selectedCity.Id).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = result.Data.ToString().ToObject<List<DicModel>>();
                updateSchoolWindow.Dispatcher.Invoke(new Action(() =>
                {
                    CountyList.Clear();
                    foreach (var item in list)
                    {
                        CountyList.Add(item);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // countyId is the saved county. It is reselected when present; otherwise
                        // the first county is used, which always leaves a county selected for
                        // OKCommand when the list is non-empty.
                        DicModel dm = CountyList.FirstOrDefault(p => p.Id == countyId);
                        if (dm != null)
                        {
                            SelectedCounty = dm;
                        }
                        else
                        {
                            SelectedCounty = list[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载幼儿园信息
        /// </summary>
        private void LoadSchoolInfo()
        {
            // Fetches the record for the school in ConfigBase.SchoolId. On failure, the fields and
            // saved ids keep their current values.
            var result = new GetSchoolInfoForUpdateHandler(ConfigBase.SchoolId).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                UpdateSchoolModel model = result.Data.ToString().ToObject<UpdateSchoolModel>();
                updateSchoolWindow.Dispatcher.Invoke(new Action(() =>
                {
                    SchoolName = model.SchoolName;
                    PresidentName = model.PresidentName;
                    PhoneNumber = model.TelPhoneNumber;
                    SchoolAddress = model.SchoolAddress;
                    // The numeric ids are kept as strings so they can be compared with DicModel.Id
                    // in the list loaders. They are assigned inside Invoke, which finishes before
                    // LoadSchoolLevelList starts.
                    schoolLevel = model.SchoolLevel.ToString();
                    provinceId = model.ProvinceId.ToString();
                    cityId = model.CityId.ToString();
                    countyId = model.CountyId.ToString();
                }));
            }
        }
        #endregion
    }
}
