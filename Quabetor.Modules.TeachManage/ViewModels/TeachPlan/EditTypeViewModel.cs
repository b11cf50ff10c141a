/*
 * Backs a window for choosing or typing an activity type and picking field targets. When the
 * loaded command fires, the view model keeps the window, copies its preselected fields into
 * SelectedFieldList, then fetches the school's type list and, after that, the field list on a
 * background task. Every UI update is sent back through the window's Dispatcher. Typed text in
 * TypeName filters allTypeList into TypeList, and the selection commands keep SelectedFieldList in
 * step with each field's IsSelected flag. The window must be set by the loaded command before
 * TypeName or the loaders dereference it.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Views.TeachPlan;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

#endregion using

namespace Quabetor.Modules.TeachManage.ViewModels.TeachPlan
{
    public class EditTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by EditTypeWindowLoadedCommand; the loaders and the TypeName setter read
        /// controls and the preselected data from it.
        /// </summary>
        private EditTypeWindow editTypeWindow;
        /// <summary>
        /// Stays false until the first type list has been applied, so filling TypeName from the
        /// window during loading leaves the drop-down closed; later typing opens it.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Full type list from the server, which TypeList is filtered from; null until LoadTypeList
        /// succeeds.
        /// </summary>
        private List<DicModel> allTypeList;
        private List<DicModel> typeList;
        private DicModel selectedType;
        private string typeName;
        private ObservableCollection<AppraiseFieldModel> fieldList;
        private ObservableCollection<AppraiseFieldModel> selectedFieldList;

        /// <summary>
        /// 活动类型选项
        /// </summary>
        public List<DicModel> AllTypeList
        {
            get { return allTypeList; }
        }

        /// <summary>
        /// 活动类型选项
        /// </summary>
        public List<DicModel> TypeList
        {
            get { return typeList; }
            set
            {
                typeList = value;
                RaisePropertyChanged("TypeList");
            }
        }

        /// <summary>
        /// 选中的活动类型
        /// </summary>
        public DicModel SelectedType
        {
            get { return selectedType; }
            set
            {
                selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        /// <summary>
        /// 活动类型名称
        /// </summary>
        public string TypeName
        {
            get { return typeName; }
            set
            {
                typeName = value;
                RaisePropertyChanged("TypeName");
                // Blank or whitespace text shows the watermark again; any other text hides it.
                if (!string.IsNullOrWhiteSpace(typeName))
                {
                    editTypeWindow.txtWatermark.Visibility = Visibility.Collapsed;
                }
                else
                {
                    editTypeWindow.txtWatermark.Visibility = Visibility.Visible;
                }
                if (isLoaded)
                {
                    editTypeWindow.cBoxType.IsDropDownOpen = true;
                }
                // Re-filters the drop-down on every change: text "Art" narrows the items to those
                // whose DicName contains "Art", and blank text restores the full list.
                AddTypeItem(typeName);
            }
        }

        /// <summary>
        /// 领域目标可选内容
        /// </summary>
        public ObservableCollection<AppraiseFieldModel> FieldList
        {
            get
            {
                if (fieldList == null)
                {
                    fieldList = new ObservableCollection<AppraiseFieldModel>();
                }
                return fieldList;
            }
        }

        /// <summary>
        /// 当前已经选中的领域目标
        /// </summary>
        public ObservableCollection<AppraiseFieldModel> SelectedFieldList
        {
            get
            {
                if (selectedFieldList == null)
                {
                    selectedFieldList = new ObservableCollection<AppraiseFieldModel>();
                }
                return selectedFieldList;
            }
        }

        #region 命令
        /// <summary>
        /// 创建或编辑活动类型窗口加载命令
        /// </summary>
        public ICommand EditTypeWindowLoadedCommand
        {
            get { return new RelayCommand<object>(x =>
            {
                editTypeWindow = (EditTypeWindow) x;
                Init();

            }); }
        }

        /// <summary>
        /// 选择领域命令
        /// </summary>
        public ICommand SelectFieldCommand
        {
            get { return new RelayCommand<object>(x =>
            {
                AppraiseFieldModel model = (AppraiseFieldModel) x;
                // IsSelected decides the direction: true adds the model as passed, without
                // checking for an entry with the same Id.
                if (model.IsSelected)//说明是选中状态
                {
                    SelectedFieldList.Add(model);
                }
                else
                {
                    // Deselecting matches by Id rather than by reference, so an entry copied from
                    // the window's preselected list is found even though the field list holds a
                    // different instance; with no match the result is null and Remove changes
                    // nothing.
                    AppraiseFieldModel fieldModel = SelectedFieldList.FirstOrDefault(p => p.Id == model.Id);
                    SelectedFieldList.Remove(fieldModel);
                }
            }); }
        }

        /// <summary>
        /// 删除选中的领域
        /// </summary>
        public ICommand DeleteFieldCommand
        {
            get { return new RelayCommand<object>(x =>
            {
                AppraiseFieldModel selectedModel = (AppraiseFieldModel) x;
                // Removes by equality with the passed item; nothing changes if it is not in the
                // list.
                SelectedFieldList.Remove(selectedModel);
            }); } 
        }

        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Preselected fields are copied on the calling thread, so the selected list is filled
            // before the background loads start.
            if (editTypeWindow.SelectedFieldList != null && editTypeWindow.SelectedFieldList.Count > 0)
            {
                foreach (AppraiseFieldModel model in editTypeWindow.SelectedFieldList)
                {
                    SelectedFieldList.Add(model);
                }
            }

            // LoadTypeList runs on a pool thread and LoadFieldList as its continuation; a plain
            // ContinueWith runs even if the type load threw, so the field list still loads.
            Task.Factory.StartNew(LoadTypeList).ContinueWith(t =>
            {
                LoadFieldList();
            });
            
        }

        /// <summary>
        /// 加载活动类型下拉列表
        /// </summary>
        private void LoadTypeList()
        {
            var response = new GetActivityTypeListForSelectHandler(ConfigBase.SchoolId).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                // allTypeList is set on the background thread before the UI work is queued, so
                // AddTypeItem inside the dispatcher call already sees it.
                allTypeList = response.Data.ToString().ToObject<List<DicModel>>();

                editTypeWindow.Dispatcher.Invoke(new Action(() =>
                {
                    //默认显示全部选项
                    AddTypeItem(string.Empty);

                    // The window's existing type name is matched exactly against DicName: a match
                    // becomes the selection, otherwise the text goes into TypeName, which also
                    // filters the drop-down by it while isLoaded is still false.
                    if (!string.IsNullOrEmpty(editTypeWindow.TypeName))
                    {
                        //匹配当前类型
                        DicModel dicModel = allTypeList.FirstOrDefault(p => p.DicName == editTypeWindow.TypeName);
                        if (dicModel != null)
                        {
                            //存在则说明选中的类型
                            SelectedType = dicModel;
                        }
                        else
                        {
                            TypeName = editTypeWindow.TypeName;
                        }
                    }

                    isLoaded = true;
                }));
            }
        }

        /// <summary>
        /// 加载领域目标下拉列表内容
        /// </summary>
        private void LoadFieldList()
        {
            // Fields are requested for the school and the window's GradeLevel.
            var response = new GetAppraiseFieldListHandler(ConfigBase.SchoolId, editTypeWindow.GradeLevel).GetWithJWT();
            if (response != null && response.ResponseStatus == 1)
            {
                var rows = response.Data.ToString().ToObject<List<AppraiseFieldModel>>();
                editTypeWindow.Dispatcher.Invoke(new Action(() =>
                {
                    FieldList.Clear();
                    foreach (AppraiseFieldModel model in rows)
                    {
                        // IsSelected is overwritten only when the window supplied preselected
                        // fields; otherwise each model keeps the flag it was deserialized with.
                        if (editTypeWindow.SelectedFieldList != null && editTypeWindow.SelectedFieldList.Count > 0)
                        {
                            //判断要绑定的数据源是否已经被选择，是则选中标志改为true
                            model.IsSelected = editTypeWindow.SelectedFieldList.Any(p => p.Id == model.Id);
                        }
                        FieldList.Add(model);
                    }
                }));
            }
        }

        /// <summary>
        /// 按照文本框输入的关键字搜索已经存在的活动类型
        /// </summary>
        /// <param name="key"></param>
        private void AddTypeItem(string key)
        {
            // With no type list loaded yet, or an empty one, TypeList is left unchanged.
            if (allTypeList != null && allTypeList.Count > 0)
            {
                //当没有键值的时候
                if (string.IsNullOrWhiteSpace(key))
                {
                    TypeList = allTypeList;
                }
                else
                {
                    //存在则匹配包含输入内容的现有类型
                    var matches = allTypeList.Where(p => p.DicName.Contains(key));
                    TypeList = matches.ToList();
                }
            }
        }
    }
}
