/*
 * Backs the duty-item edit window's grade checklist. When the window finishes loading, the loaded
 * command stores the window, fetches the grades for the current year and fills GradeList on the
 * window's dispatcher. The list holds one entry with an empty Id that acts as a select-all switch,
 * alongside the real grades. Preselection comes from the window's GradeLevels string: when it is
 * empty every grade starts checked, otherwise only grades whose Tag appears in it. The selection
 * command keeps the switch and the real grades consistent after each click, so the loaded command
 * must run first for the list to have content.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Views.DutyItem;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.ViewModels.DutyItem
{
    public class EditDutyItemViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Created once and refilled in place by InitGradeList, so bindings keep seeing the same
        /// collection unless the setter replaces it.
        /// </summary>
        ObservableCollection<DicModel> gradeList = new ObservableCollection<DicModel>();
        /// <summary>
        /// Set by the loaded command; InitGradeList reads GradeLevels and the Dispatcher from it,
        /// so it must be assigned before that call.
        /// </summary>
        EditDutyItemWindow editDutyItemWindow;
        public ObservableCollection<DicModel> GradeList
        {
            get { return gradeList; }
            set { gradeList = value; }
        }

        /// <summary>
        /// 值日项信息窗口 已加载
        /// </summary>
        public ICommand EditDutyItemWindowLoadedCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(x =>
                    {
                        // The command parameter is expected to be the window itself; the cast
                        // throws if anything else is passed.
                        editDutyItemWindow = (EditDutyItemWindow)x;
                        InitGradeList();
                    });
            }
        }

        /// <summary>
        /// dic已选
        /// </summary>
        public ICommand SelectedDicItemCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<object>(x =>
                    {
                        try
                        {
                            DicModel model = (DicModel)x;
                            // An empty Id marks the select-all entry, so its new checked state is
                            // copied onto every item, including itself.
                            if (string.IsNullOrEmpty(model.Id))
                            {
                                if (model.IsSelected)
                                {
                                    foreach (var item in gradeList)
                                    {
                                        item.IsSelected = true;
                                    }
                                }
                                else
                                {
                                    foreach (var item in gradeList)
                                    {
                                        item.IsSelected = false;
                                    }
                                }
                            }
                            else
                            {
                                // A real grade changed: checking it checks select-all only when
                                // every real grade is now checked, and unchecking any one clears
                                // select-all. For example, with three grades of which two are
                                // checked, checking the third also checks select-all.
                                if (model.IsSelected)
                                {
                                    if (gradeList.Where(p => !string.IsNullOrWhiteSpace(p.Id)).All(p => p.IsSelected))
                                    {
                                        gradeList.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Id)).IsSelected = true;
                                    }
                                }
                                else
                                {
                                    gradeList.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Id)).IsSelected = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors, such as a parameter that is not a DicModel, are logged and
                            // swallowed, so the command never throws to the view.
                            LogHelper.Error(ex);
                        }
                    });
            }
        }

        /// <summary>
        /// 初始化年级列表
        /// </summary>
        private void InitGradeList()
        {
            // The request runs on the calling thread before the dispatcher hop, with the current
            // year Id and true passed to the handler.
            GetGradeListForFilterHandler handler = new GetGradeListForFilterHandler(ConfigBase.CurrentYearId, true);
            var result = handler.GetWithJWT();
            editDutyItemWindow.Dispatcher.Invoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        // Data is turned into text and parsed as a list; the collection is cleared
                        // only after a success status, so a failed request keeps the previous
                        // contents.
                        List<DicModel> models = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                        gradeList.Clear();
                        if (models != null && models.Count > 0)
                        {
                            foreach (var model in models)
                            {
                                if (string.IsNullOrEmpty(editDutyItemWindow.GradeLevels))
                                {
                                  model.IsSelected = true;
                                }
                                else
                                {
                                    // Contains here is a substring test of the Tag within the
                                    // GradeLevels string; grades without a Tag stay unchecked
                                    // unless GradeLevels is empty.
                                    if (!string.IsNullOrEmpty(model.Tag) && editDutyItemWindow.GradeLevels.Contains(model.Tag))
                                    {
                                        model.IsSelected = true;
                                    }
                                }
                                gradeList.Add(model);
                            }
                            // After filling, select-all is checked when all real grades are; with
                            // an empty GradeLevels this always holds.
                            if (gradeList.Where(p => !string.IsNullOrEmpty(p.Id)).All(p => p.IsSelected))
                            {
                                gradeList.FirstOrDefault(p => string.IsNullOrEmpty(p.Id)).IsSelected = true;
                            }
                        }
                    }
                }));
        }
    }
}
