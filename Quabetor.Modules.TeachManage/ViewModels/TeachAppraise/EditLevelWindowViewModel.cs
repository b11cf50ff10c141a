/*
 * Backs a window that edits an appraise item's name, its level list and the guide targets chosen
 * for it. When the Loaded command passes the window in, the view model keeps it and fetches the
 * appraise item on a background task. The full grouped target list is fetched the same way when
 * the open command receives true. Both loads parse the HTTP response off the UI thread, then fill
 * the bound collections through the window's dispatcher. SelectedGuideTargets is the shared state:
 * the select and delete commands edit it, and loading the full list reads it to pre-check targets
 * already chosen.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.TeachAppraise;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachAppraise
{
    /// <summary>
    /// 编辑分类窗体ViewModel类
    /// </summary>
    public class EditLevelWindowViewModel : ViewModelBase
    {
        #region 绑定（属性)

        /// <summary>
        /// 编辑分类窗体
        /// </summary>
        private EditLevelWindow editLevelWindow { get; set; }

        /// <summary>
        /// 评分项名称
        /// </summary>
        public string AppraiseName
        {
            get
            {
                return this.appraiseName;
            }
            set
            {
                this.appraiseName = value;
                this.RaisePropertyChanged("AppraiseName");
            }
        }
        private string appraiseName;

        /// <summary>
        /// 分类列表
        /// </summary>
        public ObservableCollection<AppraiseLevelModel> LevelList
        {
            get
            {
                if (levelList == null)
                {
                    levelList = new ObservableCollection<AppraiseLevelModel>();
                }

                return levelList;
            }
        }
        private ObservableCollection<AppraiseLevelModel> levelList;

        /// <summary>
        /// 选中的目标
        /// </summary>
        public ObservableCollection<GuideTargetModel> SelectedGuideTargets
        {
            get
            {
                if (selectedGuideTargets == null)
                {
                    selectedGuideTargets = new ObservableCollection<GuideTargetModel>();
                }

                return selectedGuideTargets;
            }
        }
        private ObservableCollection<GuideTargetModel> selectedGuideTargets;

        /// <summary>
        /// 所有目标
        /// </summary>
        public ObservableCollection<GuideModel> AllGuideTargets
        {
            get
            {
                if (allGuideTargets == null)
                {
                    allGuideTargets = new ObservableCollection<GuideModel>();
                }

                return allGuideTargets;
            }
        }
        private ObservableCollection<GuideModel> allGuideTargets;
        #endregion

        #region 绑定（命令)
        /// <summary>
        /// 编辑分类窗体Loaded事件命令
        /// </summary>
        public ICommand EditLevelWindowLoadedCommand
        {
            // Each read of this property builds a new RelayCommand. The window must be stored
            // before LoadAppraise starts, because that method reads its AppraiseId and its
            // Dispatcher.
            get
            {
                return new RelayCommand<object>(x =>
                {
                    editLevelWindow = (EditLevelWindow)x;
                    Task.Factory.StartNew(LoadAppraise);
                });
            }
        }

        /// <summary>
        /// 加载所有GTPS窗口命令
        /// </summary>
        public ICommand OpenAllFieldListCommand
        {
            get
            {
                // Only a true argument starts the load. False does nothing, so AllGuideTargets
                // keeps its contents.
                return new RelayCommand<bool>(st =>
                {
                    if (st)
                    {
                        Task.Factory.StartNew(LoadAllFieldList);
                    }
                });
            }
        }

        /// <summary>
        /// 选中GTPS命令
        /// </summary>
        public ICommand SelectFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Checking adds the passed model instance itself. Unchecking removes the first
                    // entry with the same Id, which may be a different instance from the one
                    // passed in, such as one that came from LoadAppraise.
                    var model = (GuideTargetModel)x;
                    if (model.IsSelected)
                    {
                        this.SelectedGuideTargets.Add(model);
                    }
                    else
                    {
                        var e = this.SelectedGuideTargets.FirstOrDefault(p => p.Id == model.Id);
                        if (e != null)
                        {
                            this.SelectedGuideTargets.Remove(e);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 删除GTPS命令
        /// </summary>
        public ICommand DeleteFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    var model = (GuideTargetModel)x;
                    // Clearing IsSelected first unticks the object wherever it is shown. Removal
                    // here is by reference, unlike SelectFieldCommand, so x must be the very
                    // instance held in SelectedGuideTargets.
                    model.IsSelected = false;
                    this.SelectedGuideTargets.Remove(model);
                });
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 加载评分项
        /// </summary>
        private void LoadAppraise()
        {
            // Runs on a background task. Only a non-null response with ResponseStatus 1 changes
            // anything; any other result leaves the bound fields as they were.
            var response = new GetAppraiseForUpdateHandler(editLevelWindow.AppraiseId).GetWithJWT();

            if (response != null && response.ResponseStatus == 1)
            {
                var appraise = JsonHelper.ToObject<AppraiseModel>(response.Data.ToString());
                // Invoke blocks until the UI thread has applied the changes, because collections
                // bound to the view must be changed on that thread.
                editLevelWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.AppraiseName = appraise.AppraiseName;
                    // Each list is replaced only when the server sends entries, so a null or empty
                    // list keeps what is already shown.
                    if (appraise.LevelList != null && appraise.LevelList.Count > 0)
                    {
                        this.LevelList.Clear();
                        foreach (var item in appraise.LevelList)
                        {
                            // Every loaded level gets the same IsNew value: true only when the
                            // window's AppraiseId is null or empty, false for any real id.
                            item.IsNew = string.IsNullOrEmpty(editLevelWindow.AppraiseId);
                            this.LevelList.Add(item);
                        }
                    }

                    if (appraise.GuideTargetList != null && appraise.GuideTargetList.Count > 0)
                    {
                        this.SelectedGuideTargets.Clear();
                        foreach (var item in appraise.GuideTargetList)
                        {
                            this.SelectedGuideTargets.Add(item);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 加载所有GTPS
        /// </summary>
        private void LoadAllFieldList()
        {
            var response = new GetGuideTargetListForSelectHandler().GetWithJWT();

            if (response != null && response.ResponseStatus == 1)
            {
                var modelList = JsonHelper.ToObject<List<GuideModel>>(response.Data.ToString());
                // BeginInvoke queues the update without waiting, so this background task can
                // finish before AllGuideTargets is filled.
                editLevelWindow.tcAllTargets.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Cleared before the null check, so a null or empty response list leaves
                    // AllGuideTargets empty.
                    this.AllGuideTargets.Clear();
                    if (modelList != null && modelList.Count > 0)
                    {
                        foreach (var item in modelList)
                        {
                            this.AllGuideTargets.Add(item);

                            if (item.TaregetList != null && item.TaregetList.Count > 0)
                            {
                                foreach (var guide in item.TaregetList)
                                {
                                    // A target whose Id appears in SelectedGuideTargets is ticked,
                                    // and the rest keep the IsSelected value they were parsed
                                    // with. For example, selected Ids A and C tick A and C in
                                    // every group that lists them.
                                    if (this.SelectedGuideTargets.Count > 0 && this.SelectedGuideTargets.Any(p => p.Id == guide.Id))
                                    {
                                        guide.IsSelected = true;
                                    }
                                }
                            }
                        }
                    }
                }));
            }
        }

        #endregion
    }
}
