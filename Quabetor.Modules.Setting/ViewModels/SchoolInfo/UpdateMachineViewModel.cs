/*
 * The view model behind a dialog that edits a school machine's schedule: latest arrival, earliest
 * departure, power-on and power-off times, each as an hour/minute pair, plus which ring sound
 * plays on entry and on exit. When the window's loaded command runs, it keeps the window and its
 * progress bar. It then runs a chain of background tasks that fill the hour and minute choices,
 * fetch the current config and copy it onto the bound properties on the UI thread. OK checks that
 * all eight time selections are set, builds a MachineConfigModel with "HH:mm" strings and ring
 * codes 0 or 1, and posts it. It sets DialogResult to true only when the server reports success.
 * The loaded command must run before the other commands, because they all use the stored window
 * and progress bar.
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
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.Setting.ViewModels.SchoolInfo
{
    public class UpdateMachineViewModel : ViewModelBase
    {
        #region  属性
        /// <summary>
        /// Set only by UpdateMachineWindowLoadedCommand and null before then, so
        /// CloseWindowCommand, OKCommand and every dispatcher call depend on that command having
        /// run.
        /// </summary>
        UpdateMachineWindow updateMachineWindow;

        /// <summary>
        /// Found by the name "ixrovoProgressBar" in the window. It is hidden when the load chain
        /// ends and again when the save reply arrives, and shown while a save is pending.
        /// </summary>
        IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Holds the 24 entries "00" to "23", with Id and DicName equal. LoadMachineConfig matches
        /// server time strings against Id, so this two-digit format must match what the server
        /// stores.
        /// </summary>
        List<DicModel> hourList;
        /// <summary>
        /// 小时
        /// </summary>
        public List<DicModel> HourList
        {
            get { return hourList; }
            set { hourList = value; RaisePropertyChanged("HourList"); }
        }

        List<DicModel> minuteList;
        /// <summary>
        /// 分钟
        /// </summary>
        public List<DicModel> MinuteList
        {
            get { return minuteList; }
            set { minuteList = value; RaisePropertyChanged("MinuteList"); }
        }

        /// <summary>
        /// Null until LoadMachineConfig assigns it. If a server hour has no matching entry,
        /// FirstOrDefault leaves it null, and OKCommand then refuses to save.
        /// </summary>
        DicModel lastestInHour;
        /// <summary>
        /// 最晚进校时间-小时
        /// </summary>
        public DicModel LastestInHour
        {
            get { return lastestInHour; }
            set { lastestInHour = value; RaisePropertyChanged("LastestInHour"); }
        }

        DicModel lastestInMinute;
        /// <summary>
        /// 最晚进校时间-分钟
        /// </summary>
        public DicModel LastestInMinute
        {
            get { return lastestInMinute; }
            set { lastestInMinute = value; RaisePropertyChanged("LastestInMinute"); }
        }


        DicModel earliestInHour;
        /// <summary>
        /// 最早离校时间-小时
        /// </summary>
        public DicModel EarliestInHour
        {
            get { return earliestInHour; }
            set { earliestInHour = value; RaisePropertyChanged("EarliestInHour"); }
        }

        DicModel earliestMinute;
        /// <summary>
        /// 最早离校期间-分钟
        /// </summary>
        public DicModel EarliestMinute
        {
            get { return earliestMinute; }
            set { earliestMinute = value; RaisePropertyChanged("EarliestMinute"); }
        }

        DicModel onHour;
        /// <summary>
        /// 开机时间-小时
        /// </summary>
        public DicModel OnHour
        {
            get { return onHour; }
            set { onHour = value; RaisePropertyChanged("OnHour"); }
        }

        DicModel onMinute;
        /// <summary>
        /// 开机时间-分钟
        /// </summary>
        public DicModel OnMinute
        {
            get { return onMinute; }
            set { onMinute = value; RaisePropertyChanged("OnMinute"); }
        }

        DicModel offHour;
        /// <summary>
        /// 关机时间-小时
        /// </summary>
        public DicModel OffHour
        {
            get { return offHour; }
            set { offHour = value; RaisePropertyChanged("OffHour"); }
        }

        DicModel offMinute;
        /// <summary>
        /// 关机时间-分钟
        /// </summary>
        public DicModel OffMinute
        {
            get { return offMinute; }
            set { offMinute = value; RaisePropertyChanged("OffMinute"); }
        }


        /// <summary>
        /// Starts true, so the entry ring code sent is 0 unless the loaded config says 1.
        /// LoadMachineConfig always sets this flag and InDiRing as an opposite pair.
        /// </summary>
        bool inDefaultRing=true;

        /// <summary>
        /// 原生铃声-进校
        /// </summary>
        public bool InDefaultRing
        {
            get { return inDefaultRing; }
            set { inDefaultRing = value; RaisePropertyChanged("InDefaultRing"); }
        }

        /// <summary>
        /// If this and InDefaultRing are both false, OKCommand leaves InRing at the value a new
        /// MachineConfigModel starts with.
        /// </summary>
        bool inDiRing;

        /// <summary>
        /// 直读校铃声-进校
        /// </summary>
        public bool InDiRing
        {
            get { return inDiRing; }
            set { inDiRing = value; RaisePropertyChanged("InDiRing"); }
        }

        bool outDefaultRing=true;

        /// <summary>
        /// 原生铃声-离校
        /// </summary>
        public bool OutDefaultRing
        {
            get { return outDefaultRing; }
            set { outDefaultRing = value; RaisePropertyChanged("OutDefaultRing"); }
        }

        bool outDiRing;

        /// <summary>
        /// 直读校铃声-离校
        /// </summary>
        public bool OutDiRing
        {
            get { return outDiRing; }
            set { outDiRing = value; RaisePropertyChanged("OutDiRing"); }
        }
        #endregion

        #region  命令
        public ICommand UpdateMachineWindowLoadedCommand
        {
            get
            {
                // A new RelayCommand is built on each get. The parameter must be the
                // UpdateMachineWindow itself, or the cast throws.
                return new RelayCommand<object>(x =>
                {
                    updateMachineWindow = (UpdateMachineWindow)x;

                    ixrovoProgressBar = (IxroVoSprocketProgressBar)updateMachineWindow.FindName("ixrovoProgressBar");
                    LoadData();
                });
            }
        }

        /// <summary>
        /// 关闭界面命令
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Setting DialogResult on a window opened with ShowDialog closes it and
                    // reports false to the caller.
                    updateMachineWindow.DialogResult = false;
                });
            }
        }

        /// <summary>
        /// OK命令
        /// </summary>
        public ICommand OKCommand {
            get {
                return new RelayCommand(() =>
                {
                    // All eight selections are checked because building the time strings reads .Id
                    // from each one and would throw on null.
                    if (lastestInHour == null || lastestInMinute == null || earliestInHour == null || earliestMinute == null
                        || onHour == null || onMinute == null || offHour == null || offMinute == null)
                    {
                        IxroVoMessageBox.Show(updateMachineWindow, "请选择时间");
                        return;
                    }
                    // Shown before the asynchronous post and hidden only inside its callback, so
                    // it covers the whole round trip.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    MachineConfigModel model = new MachineConfigModel();
                    // Default sound is code 0 and the other sound is code 1. If both flags are
                    // true, the default wins.
                    if (inDefaultRing) { model.InRing = 0; }
                    else if (inDiRing) { model.InRing = 1; }
                    if (outDefaultRing) { model.OutRing = 0; }
                    else if (outDiRing) { model.OutRing = 1; }
                    model.SchoolId = ConfigBase.SchoolId;
                    // For example, hour "07" and minute "30" give "07:30", the same form
                    // LoadMachineConfig splits on ':'.
                    model.InTime = lastestInHour.Id + ":" + lastestInMinute.Id;
                    // OutTime is built from EarliestInHour and EarliestMinute, the
                    // earliest-departure pair.
                    model.OutTime = earliestInHour.Id + ":" + earliestMinute.Id;
                    model.OnTime = onHour.Id + ":" + onMinute.Id;
                    model.OffTime = offHour.Id + ":" + offMinute.Id;
                    var upHandler = new UpdateMachineConfigHandler();
                    upHandler.PostWithJWTAsync(model, result => {
                        // The callback may run off the UI thread, so the progress bar and dialog
                        // are touched only through the window's Dispatcher.
                        updateMachineWindow.Dispatcher.BeginInvoke(new Action(() => {
                            ixrovoProgressBar.Visibility = Visibility.Collapsed;
                            ///200请求成功，ResponseStatus=1处理请求成功
                            if (result != null && result.ResponseStatus == 1)
                            {
                                // The window closes with true only when Data converts to true. A
                                // reply that succeeds but carries false still shows the failure
                                // message and keeps the dialog open.
                                if (Convert.ToBoolean(result.Data))
                                {
                                    updateMachineWindow.DialogResult = true;
                                }
                                else
                                { IxroVoMessageBox.Show(updateMachineWindow, "修改失败"); }
                            }
                            else
                            {
                                // Reached on a null reply or any ResponseStatus other than 1.
                                IxroVoMessageBox.Show(updateMachineWindow, "修改失败");
                            }
                        }));
                    });
                });
            }
        }
        #endregion

        #region  加载数据
        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // The steps run one after another because LoadMachineConfig looks up hourList and
            // minuteList. ContinueWith without options runs each step even if the previous one
            // faulted, so the progress bar is hidden even after a failure.
            Task.Factory.StartNew(LoadHourList)
                .ContinueWith(t => { LoadMinuteList(); })
                .ContinueWith(t => { LoadMachineConfig(); })
                .ContinueWith(t => {
                    // Invoke waits for the UI thread, so the chain ends only after the bar is
                    // collapsed.
                    updateMachineWindow.Dispatcher.Invoke(new Action(() => { ixrovoProgressBar.Visibility = Visibility.Collapsed; }));
                });            
        }

        /// <summary>
        /// 加载小时
        /// </summary>
        private void LoadHourList() {
            List<DicModel> models = new List<DicModel>();
            // Single digits are padded, so 7 becomes "07" and 23 stays "23".
            for (int i = 0; i < 24; i++)
            {
                string result = i.ToString();
                if (i < 10) { result = "0" + i; }
                DicModel model = new DicModel()
                {
                    Id=result,
                    DicName=result
                };
                models.Add(model);
            }

            // Invoke blocks until the list is assigned on the UI thread, which guarantees hourList
            // is filled before LoadMinuteList and LoadMachineConfig run.
            updateMachineWindow.Dispatcher.Invoke(new Action(() => { HourList = models; }));
        }

        /// <summary>
        /// 加载分钟
        /// </summary>
        private void LoadMinuteList()
        {
            List<DicModel> models = new List<DicModel>();
            // The same padding is used for 0 to 59, so 5 becomes "05".
            for (int i = 0; i < 60; i++)
            {
                string result = i.ToString();
                if (i < 10) { result = "0" + i; }
                DicModel model = new DicModel()
                {
                    Id = result,
                    DicName = result
                };
                models.Add(model);
            }

            // Assigned synchronously on the UI thread so minuteList is ready before
            // LoadMachineConfig runs.
            updateMachineWindow.Dispatcher.Invoke(new Action(() => { MinuteList = models; }));
        }

        /// <summary>
        /// 加载校园机配置信息
        /// </summary>
        private void LoadMachineConfig() {
            // A blocking request, acceptable here only because it runs on a background task. On a
            // null reply or a status other than 1, nothing is changed and all time selections stay
            // null.
            GetMachineConfigInfoHandler handler = new GetMachineConfigInfoHandler(ConfigBase.SchoolId);
            HttpResponseModel responseModel = handler.GetWithJWT();
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                // Data is deserialised from its string form into the same model type that
                // OKCommand posts.
                var model = JsonHelper.ToObject<MachineConfigModel>(responseModel.Data.ToString());
                updateMachineWindow.Dispatcher.Invoke(new Action(() =>
                {
                    // A ring value other than 0 or 1 leaves both flags at their current values.
                    if (model.InRing == 0) { InDefaultRing = true; InDiRing = false; }
                    else if (model.InRing == 1) { InDefaultRing = false; InDiRing = true; }
                    if (model.OutRing == 0) { OutDefaultRing = true; OutDiRing = false; }
                    else if (model.OutRing == 1) { OutDefaultRing = false; OutDiRing = true; }
                    // For example, "08:05" splits into "08" and "05", which are matched against
                    // Id. "8:5" would match nothing and leave both selections null. A string with
                    // no colon falls back to "00" for hour and minute.
                    if (model.InTime.Contains(":"))
                    {
                        string[] times = model.InTime.Split(':');
                        LastestInHour = hourList.FirstOrDefault(t => t.Id == times[0]);
                        LastestInMinute = minuteList.FirstOrDefault(t => t.Id == times[1]);
                    }
                    else { LastestInHour = hourList.First(); LastestInMinute = minuteList.First(); }

                    // The departure string follows the same split-and-match rule and sets the
                    // earliest-departure pair.
                    if (model.OutTime.Contains(":"))
                    {
                        string[] times = model.OutTime.Split(':');
                        EarliestInHour = hourList.FirstOrDefault(t => t.Id == times[0]);
                        EarliestMinute = minuteList.FirstOrDefault(t => t.Id == times[1]);
                    }
                    else { EarliestInHour = hourList.First(); EarliestMinute = minuteList.First(); }

                    // The power-on time follows the same split-and-match rule and "00:00"
                    // fallback.
                    if (model.OnTime.Contains(":"))
                    {
                        string[] times = model.OnTime.Split(':');
                        OnHour = hourList.FirstOrDefault(t => t.Id == times[0]);
                        OnMinute = minuteList.FirstOrDefault(t => t.Id == times[1]);
                    }
                    else { OnHour = hourList.First(); OnMinute = minuteList.First(); }

                    // The power-off time follows the same rule, completing all eight selections
                    // that OKCommand checks.
                    if (model.OffTime.Contains(":"))
                    {
                        string[] times = model.OffTime.Split(':');
                        OffHour = hourList.FirstOrDefault(t => t.Id == times[0]);
                        OffMinute = minuteList.FirstOrDefault(t => t.Id == times[1]);
                    }
                    else { OffHour = hourList.First(); OffMinute = minuteList.First(); }
                }));
            }
        }
        #endregion
    }
}
