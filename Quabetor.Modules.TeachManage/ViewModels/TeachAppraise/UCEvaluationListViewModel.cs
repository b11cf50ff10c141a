/*
 * Drives a WPF control for managing a school's appraisal setup: the user picks a grade, then
 * manages that grade's appraisal fields and the appraisal items inside the selected field. The
 * Loaded command captures the control and its progress bar, then Init loads the grades, checks
 * whether the school has any appraisal data, optionally creates a default set, and loads fields
 * and items. Server calls run on thread-pool tasks or through async handler callbacks. Every
 * change to the bound collections and controls is sent back through the control's Dispatcher.
 * Selecting a field reloads its items, and ChangeAppraiseStatus keeps the IsFirst/IsLast flags on
 * items in step with their list positions.
 */
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.Views.TeachAppraise;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxroVo.CoreLibrary.CoreBase;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachAppraise
{
    /// <summary>
    /// Each command getter builds a new RelayCommand on every read, so a binding gets its own
    /// instance together with its CanExecute predicate.
    /// </summary>
    public class UCEvaluationListViewModel:ViewModelBase
    {
        /// <summary>
        /// Assigned only by UCEvaluationListLoadedCommand. Setters, commands and loaders all reach
        /// the Dispatcher, the owner window and btnNew through it, so it must be set before any of
        /// them run.
        /// </summary>
        private UCEvaluationList ucEvaluationList;
        /// <summary>
        /// Looked up by the name "ixrovoProgressBar" inside the control once it has loaded. It is
        /// shown before background loads and hidden again in their final continuations.
        /// </summary>
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// Like the other two lists, it is created on first read and never replaced. Reloads call
        /// Clear and Add, so bindings keep the same collection instance.
        /// </summary>
        private ObservableCollection<DicModel> gradeList;
        /// <summary>
        /// 年级列表
        /// </summary>
        public ObservableCollection<DicModel> GradeList
        {
            get
            {
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<DicModel>();
                }
                return gradeList;
            }
        }

        private DicModel selectedGrade;
        /// <summary>
        /// 选中年级
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            // Callers such as LoadGradeList assign this inside Dispatcher.Invoke, so the button
            // update below runs on the UI thread.
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
                if (selectedGrade != null)
                {
                    // The new button is enabled only when the chosen grade has a non-empty Id.
                    // Assigning null leaves the button in whatever state it had.
                    ucEvaluationList.btnNew.IsEnabled = !string.IsNullOrEmpty(selectedGrade.Id);
                }
            }
        }

        private ObservableCollection<AppraiseFieldModel> fieldList;
        /// <summary>
        /// 领域列表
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

        private AppraiseFieldModel selectedField;
        /// <summary>
        /// 选中领域
        /// </summary>
        public AppraiseFieldModel SelectedField
        {
            get { return selectedField; }
            // Assigning a non-null field triggers a background reload of AppraiseList for it.
            // Assigning null only raises the change notification, so the old items stay listed.
            set
            {
                selectedField = value;
                RaisePropertyChanged("SelectedField");
                if (selectedField != null)
                {
                    // This is reached from the UI thread, either from LoadFieldList's
                    // Dispatcher.Invoke, from DeleteField, or from the add-field callback, so
                    // touching the progress bar directly is allowed here.
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // ContinueWith without options runs even if LoadAppraiseList threw, so the bar
                    // is always collapsed afterward.
                    Task.Factory.StartNew(LoadAppraiseList)
                        .ContinueWith(t => ucEvaluationList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));
                }
            }
        }

        private ObservableCollection<AppraiseModel> appraiseList;
        /// <summary>
        /// 评价体系列表
        /// </summary>
        public ObservableCollection<AppraiseModel> AppraiseList
        {
            get
            {
                if (appraiseList == null)
                {
                    appraiseList = new ObservableCollection<AppraiseModel>();
                }
                return appraiseList;
            }
        }

        /// <summary>
        /// 用户控件加载完命令
        /// </summary>
        public ICommand UCEvaluationListLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The command parameter must be the UCEvaluationList itself; any other object
                    // makes the cast throw.
                    ucEvaluationList = (UCEvaluationList)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucEvaluationList.FindName("ixrovoProgressBar");
                    // Init relies on both fields above, so they must be assigned first.
                    Init();
                });
            }
        }

        /// <summary>
        /// 选中筛选项命令
        /// </summary>
        public ICommand SelectedDicItemCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    DicModel model = (DicModel)x;
                    // The setter updates btnNew before the fields are reloaded for the new grade.
                    SelectedGrade = model;

                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // LoadFieldList selects the first field it receives, and that setter starts
                    // its own item load. This chain only loads items itself when no field ended up
                    // selected.
                    Task.Factory.StartNew(LoadFieldList)
                        .ContinueWith(t =>
                        {
                            // When there are no fields, LoadAppraiseList runs with an empty field
                            // id, so the items shown match the empty field list rather than the
                            // previous grade. This also applies when the field request failed and
                            // no field had been selected before.
                            if (SelectedField == null)
                            {
                                LoadAppraiseList();
                            }
                        })
                        .ContinueWith(t =>
                        {
                            // Here the bar is set to Hidden, which keeps its layout space. The
                            // other completion paths use Collapsed.
                            ucEvaluationList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Hidden));
                        });
                });
            }
        }

        /// <summary>
        /// 新增领域命令
        /// </summary>
        public ICommand AddFieldCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A new field needs a grade with an Id, because the grade's Tag supplies
                    // GradeLevel and btnNew is enabled by the same check.
                    if (SelectedGrade != null && !string.IsNullOrEmpty(SelectedGrade.Id))
                    {
                        AddFieldWindow addFieldWindow = new AddFieldWindow();
                        addFieldWindow.Owner = Window.GetWindow(ucEvaluationList);
                        // ShowDialog returns true only when the dialog accepts, so a cancelled
                        // dialog adds nothing.
                        if (addFieldWindow.ShowDialog().Value)
                        {
                            AppraiseFieldModel fieldModel = new AppraiseFieldModel();
                            fieldModel.FieldName = addFieldWindow.FieldName;
                            // The Id is generated on the client, so the same object can be added
                            // to FieldList once the server confirms it, without another fetch.
                            fieldModel.Id = Guid.NewGuid().ToString();
                            fieldModel.Intro = addFieldWindow.Intro;
                            fieldModel.IsActive = 1;
                            // The new field goes after the existing ones. For example, with 3
                            // fields loaded it gets OrderNum 4.
                            fieldModel.OrderNum = FieldList.Count + 1;
                            fieldModel.SchoolId = ConfigBase.SchoolId;
                            // Tag must parse as an integer, or int.Parse throws before any request
                            // is sent. The same Tag is the grade filter in LoadFieldList.
                            fieldModel.GradeLevel = int.Parse(SelectedGrade.Tag);
                            Task.Factory.StartNew(() =>
                            {
                                AddAppraiseFieldHandler handler = new AddAppraiseFieldHandler();
                                var result = handler.PostWithJWT(fieldModel);
                                // Success needs a response, ResponseStatus 1, and Data that
                                // converts to true. Anything else is treated as failure.
                                return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
                            }).ContinueWith(t => ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (t.Result)
                                {
                                    // Setting SelectedField right after the add makes its setter
                                    // load the new field's items, which is normally an empty list.
                                    FieldList.Add(fieldModel);
                                    SelectedField = fieldModel;
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "新增领域失败");
                                }
                            })));
                        }
                    }
                    else
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "请选择年级");
                    }
                });
            }
        }

        /// <summary>
        /// 编辑领域命令
        /// </summary>
        public ICommand EditFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseFieldModel model = (AppraiseFieldModel)x;
                    AddFieldWindow addFieldWindow = new AddFieldWindow(model.FieldName,model.Intro);
                    addFieldWindow.Owner = Window.GetWindow(ucEvaluationList);
                    if (addFieldWindow.ShowDialog().Value)
                    {
                        // The edits are written into the bound model before the request is sent.
                        // The result is only reported by a message, and the model keeps the new
                        // values either way.
                        model.FieldName = addFieldWindow.FieldName;
                        model.Intro = addFieldWindow.Intro;
                        Task.Factory.StartNew(() =>
                        {
                            UpdateAppraiseFieldHandler handler = new UpdateAppraiseFieldHandler();
                            var result = handler.PostWithJWT(model);
                            return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
                        }).ContinueWith(t => ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (t.Result)
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "修改领域成功");
                            }
                            else
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "修改领域失败");
                            }
                        })));
                    }
                });
            }
        }

        /// <summary>
        /// 删除领域命令
        /// </summary>
        public ICommand DeleteFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseFieldModel model = (AppraiseFieldModel)x;

                    // This count request runs synchronously on the UI thread. If it gets no usable
                    // response, the command does nothing and shows no message.
                    HttpResponseModel response = new GetAppraiseCountHandler(model.Id).GetWithJWT();
                    if (response != null && response.ResponseStatus == 1)
                    {
                        int count = Convert.ToInt32(response.Data);
                        // An inactive field can be deleted only once it has no items, and that
                        // deletion runs without a confirmation prompt.
                        if (model.IsActive == 0)
                        {
                            if (count > 0)
                            {
                                IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "请先删除该领域的评价项");
                            }
                            else
                            {
                                DeleteField(model);
                            }
                        }
                        else
                        {
                            // For an active field, having items limits the action to deactivation.
                            // Otherwise, after confirmation, the field is removed outright.
                            if (count > 0)
                            {
                                if (IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "该领域内有评价项，此操作只能使领域无效，但不能删除",string.Empty,IxroVoMessageBoxButton.OKCancel,IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                                {
                                    // DisableField posts to the same delete handler as
                                    // DeleteField. The two differ only in local effect: the field
                                    // is kept and marked inactive instead of being removed.
                                    DisableField(model);
                                }
                            }
                            else
                            {
                                if (IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "确定要删除该领域吗？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                                {
                                    DeleteField(model);
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 恢复领域命令
        /// </summary>
        public ICommand RestoreFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseFieldModel model = (AppraiseFieldModel)x;
                    // Reactivation posts only the field Id. A failed request changes nothing and
                    // shows no message.
                    Task.Factory.StartNew(() =>
                    {
                        UpdateFieldStatusHandler handler = new UpdateFieldStatusHandler();
                        var result = handler.PostWithJWT(model.Id);
                        return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
                    }).ContinueWith(t => ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (t.Result)
                        {
                            // Runs on the UI thread through BeginInvoke, so bindings on IsActive
                            // see the change there.
                            model.IsActive = 1;
                        }
                    })));
                });
            }
        }

        /// <summary>
        /// 上移领域
        /// </summary>
        public ICommand MoveUpFiledCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseFieldModel model = (AppraiseFieldModel)x;
                    // The move request is encoded in a DicModel: Id is the field being moved and
                    // DicName is the Id of the neighbour it swaps with. For example, with [A,B,C],
                    // moving C up sends {Id=C, DicName=B}, and the callback turns the list into
                    // [A,C,B].
                    var index = FieldList.IndexOf(model);
                    DicModel instanceModel = new DicModel()
                    {
                        Id = model.Id,
                        DicName = FieldList[index - 1].Id
                    };
                    UpdateAppraiseFieldOrderHandler handler = new UpdateAppraiseFieldOrderHandler();
                    handler.PostWithJWTAsync(instanceModel, result =>
                     {
                         ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             // The callback moves the item using the index captured before the
                             // request, without inspecting result.
                             FieldList.Move(index, index - 1);
                         }));
                     });
                }, x => FieldList.IndexOf((AppraiseFieldModel)x) != 0);
            }
        }

        /// <summary>
        /// 下移领域
        /// </summary>
        public ICommand MoveDownFieldCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseFieldModel model = (AppraiseFieldModel)x;
                    // The CanExecute predicate below excludes the last field, so index + 1 is
                    // always a valid position here. For example, with [A,B,C], moving A down sends
                    // {Id=A, DicName=B} and gives [B,A,C].
                    var index = FieldList.IndexOf(model);
                    DicModel instanceModel = new DicModel()
                    {
                        Id = model.Id,
                        DicName = FieldList[index + 1].Id
                    };
                    UpdateAppraiseFieldOrderHandler handler = new UpdateAppraiseFieldOrderHandler();
                    handler.PostWithJWTAsync(instanceModel, result =>
                    {
                        ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            FieldList.Move(index, index + 1);
                        }));
                    });
                }, x =>FieldList.IndexOf((AppraiseFieldModel)x) != FieldList.Count - 1);
            }
        }

        /// <summary>
        /// 新增评价项命令
        /// </summary>
        public ICommand AddAppraiseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Items belong to a field, so a field must be selected first. The check reads
                    // the backing field, which is the same value the property returns.
                    if (selectedField == null)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "请选择领域");
                        return;
                    }
                    EditLevelWindow editLevelWindow = new EditLevelWindow();
                    editLevelWindow.Owner = Window.GetWindow(ucEvaluationList);
                    if (editLevelWindow.ShowDialog().Value)
                    {
                        // OrderNum puts the item at the end, so 2 existing items give OrderNum 3.
                        // The level and guide-target lists come straight from the dialog.
                        AppraiseModel model = new AppraiseModel()
                        {
                            AdderId = ConfigBase.UserId,
                            AppraiseName = editLevelWindow.AppraiseName,
                            FieldId = selectedField.Id,
                            Id = Guid.NewGuid().ToString(),
                            OrderNum = AppraiseList.Count + 1,
                            LevelList = editLevelWindow.LevelList,
                            GuideTargetList = editLevelWindow.GuideTargetList
                        };
                        AddAppraiseHandler handler = new AddAppraiseHandler();
                        handler.PostWithJWTAsync(model, result =>
                        {
                            // With no response or a status other than 1, the callback does
                            // nothing, so the user sees no message on that path.
                            if (result != null && result.ResponseStatus == 1)
                            {
                                var isSuccess = Convert.ToBoolean(result.Data);
                                ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        AppraiseList.Add(model);
                                        // Adding at the end means the former last item must lose
                                        // IsLast, so every flag is recomputed.
                                        ChangeAppraiseStatus();
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "新增评价项失败");
                                    }
                                }));
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 编辑评价项命令
        /// </summary>
        public ICommand EditAppraiseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseModel model = (AppraiseModel)x;
                    // The dialog is given only the item Id and works out its own contents. Its
                    // accepted values then overwrite the model before the update request is sent.
                    EditLevelWindow editLevelWindow = new EditLevelWindow(model.Id);
                    editLevelWindow.Owner = Window.GetWindow(ucEvaluationList);
                    if (editLevelWindow.ShowDialog().Value)
                    {
                        model.AppraiseName = editLevelWindow.AppraiseName;
                        model.LevelList = editLevelWindow.LevelList;
                        model.GuideTargetList = editLevelWindow.GuideTargetList;
                        UpdateAppraiseHandler handler = new UpdateAppraiseHandler();
                        handler.PostWithJWTAsync(model, result =>
                        {
                            if (result != null && result.ResponseStatus == 1)
                            {
                                var isSuccess = Convert.ToBoolean(result.Data);
                                ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "修改评价项成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "修改评价项失败");
                                    }
                                }));
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 删除评价项命令
        /// </summary>
        public ICommand DelAppraiseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The deletion is confirmed before the parameter is cast, so cancelling never
                    // touches the model.
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "确定要删除该评价项吗？", string.Empty, IxroVoMessageBoxButton.OKCancel, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        AppraiseModel model = (AppraiseModel)x;
                        DelAppraiseHandler handler = new DelAppraiseHandler();
                        handler.PostWithJWTAsync(model.Id, result =>
                        {
                            if (result != null && result.ResponseStatus == 1)
                            {
                                var isSuccess = Convert.ToBoolean(result.Data);
                                ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (isSuccess)
                                    {
                                        // Removing the first or last item shifts those roles to
                                        // the neighbouring items, so the flags are recomputed.
                                        AppraiseList.Remove(model);
                                        ChangeAppraiseStatus();
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "删除评价项失败");
                                    }
                                }));
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 上移评价项命令
        /// </summary>
        public ICommand MoveUpAppraiseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // Unlike the field move commands, no CanExecute predicate is supplied, and the
                    // neighbour is read at index - 1. The order request pairs the moved item's Id
                    // with that neighbour's Id in the same way as for fields.
                    AppraiseModel model = (AppraiseModel)x;
                    var index = AppraiseList.IndexOf(model);
                    DicModel instanceModel = new DicModel()
                    {
                        Id = model.Id,
                        DicName = AppraiseList[index - 1].Id
                    };
                    UpdateAppraiseOrderHandler handler = new UpdateAppraiseOrderHandler();
                    handler.PostWithJWTAsync(instanceModel, result =>
                    {
                        ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // After the swap, ChangeAppraiseStatus resets the position flags. For
                            // example, [A,B,C] with C moved up becomes [A,C,B], so B becomes
                            // IsLast and C loses it.
                            AppraiseList.Move(index, index - 1);
                            ChangeAppraiseStatus();
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 下移评价项命令
        /// </summary>
        public ICommand MoveDownAppraiseCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    AppraiseModel model = (AppraiseModel)x;
                    var index = AppraiseList.IndexOf(model);
                    DicModel instanceModel = new DicModel()
                    {
                        Id = model.Id,
                        DicName = AppraiseList[index + 1].Id
                    };
                    UpdateAppraiseOrderHandler handler = new UpdateAppraiseOrderHandler();
                    handler.PostWithJWTAsync(instanceModel, result =>
                    {
                        ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Mirrors the up move: [A,B,C] with A moved down becomes [B,A,C], so B
                            // becomes IsFirst.
                            AppraiseList.Move(index, index + 1);
                            ChangeAppraiseStatus();
                        }));
                    });
                });
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // The grades load first because LoadFieldList filters by SelectedGrade, which
            // LoadGradeList sets to the first grade.
            Task.Factory.StartNew(LoadGradeList)
                .ContinueWith(t =>
                {
                    // If the previous step faulted, the existence check still runs, because the
                    // continuation has no options.
                    return IsExistsAppraise();
                })
                .ContinueWith(t =>
                {
                    try
                    {
                        bool isSuccess = false;
                        // If IsExistsAppraise threw, reading t.Result raises an
                        // AggregateException, which the catch below logs.
                        if (!t.Result)
                        {
                            // Invoke blocks this background task until the user answers. That is
                            // why isSuccess, captured by the lambda, already holds its final value
                            // when it is checked below.
                            ucEvaluationList.Dispatcher.Invoke(new Action(() =>
                            {
                                if (IxroVoMessageBox.Show(Window.GetWindow(ucEvaluationList), "本园还没有评价体系，是否使用默认评价体系？", string.Empty, IxroVoMessageBoxButton.YesNO, IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.Yes)
                                {
                                    AddDefaultAppraiseHandler handler = new AddDefaultAppraiseHandler();
                                    // The default set is created with a synchronous request made
                                    // on the UI thread while the prompt's answer is being handled.
                                    var result = handler.PostWithJWT(ConfigBase.SchoolId);
                                    if (result != null && result.ResponseStatus == 1)
                                    {
                                        isSuccess = Convert.ToBoolean(result.Data);
                                    }
                                }
                            }));
                        }
                        else
                        {
                            isSuccess = true;
                        }
                        // Data is loaded only when the school already had appraisal data or the
                        // default set was created. If the user declines, the lists stay empty.
                        if (isSuccess)
                        {
                            // LoadFieldList selects the first field, whose setter starts a
                            // separate item load. The direct LoadAppraiseList call after it also
                            // fills AppraiseList, and each load clears the list before adding.
                            LoadFieldList();
                            LoadAppraiseList();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                })
                .ContinueWith(t => ucEvaluationList.Dispatcher.Invoke(new Action(() => ixrovoProgressBar.Visibility = Visibility.Collapsed)));

        }

        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // Grades are requested for ConfigBase.CurrentYearId. On a failed response, GradeList
            // and SelectedGrade are left unchanged.
            GetGradeListForFilterHandler handler = new GetGradeListForFilterHandler(ConfigBase.CurrentYearId, false);
            HttpResponseModel responseModel = handler.GetWithJWT();
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                ucEvaluationList.Dispatcher.Invoke(new Action(() =>
                {
                    // The JSON in Data is parsed inside the Dispatcher call. The existing list is
                    // replaced only when parsing gives a non-null list.
                    var result = JsonHelper.ToObject<List<DicModel>>(responseModel.Data.ToString());
                    if (result != null)
                    {
                        GradeList.Clear();
                        foreach (DicModel item in result)
                        {
                            GradeList.Add(item);
                        }
                        if (GradeList.Count > 0)
                        {
                            // Selecting the first grade enables btnNew through the setter, but
                            // fields are not reloaded here; Init loads them in a later step.
                            SelectedGrade = GradeList[0];
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 是否存在评价体系
        /// </summary>
        /// <returns></returns>
        private bool IsExistsAppraise()
        {
            GetIsExistsAppraiseHandler handler = new GetIsExistsAppraiseHandler(ConfigBase.SchoolId);
            HttpResponseModel responseModel = handler.GetWithJWT();
            // Any missing or failed response counts as "no appraisal data", which leads Init to
            // offer the default set.
            return responseModel != null && responseModel.ResponseStatus == 1 && Convert.ToBoolean(responseModel.Data);
        }

        /// <summary>
        /// 加载领域列表
        /// </summary>
        private void LoadFieldList()
        {
            // Fields are filtered by school and the selected grade's Tag, with an empty string
            // sent when no grade is selected.
            GetAppraiseFieldListHandler handler = new GetAppraiseFieldListHandler(ConfigBase.SchoolId, SelectedGrade != null ? SelectedGrade.Tag : string.Empty);
            var responseModel = handler.GetWithJWT();
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<AppraiseFieldModel>>(responseModel.Data.ToString());
                ucEvaluationList.Dispatcher.Invoke(new Action(() =>
                {
                    // This runs synchronously on the UI thread, so the caller resumes only after
                    // FieldList and SelectedField are updated.
                    FieldList.Clear();
                    foreach (AppraiseFieldModel item in result)
                    {
                        FieldList.Add(item);
                    }
                    if (FieldList.Count > 0)
                    {
                        // Through the SelectedField setter, selecting the first field also starts
                        // loading that field's items.
                        SelectedField = FieldList[0];
                    }
                    else
                    {
                        // Clearing the selection does not clear AppraiseList.
                        // SelectedDicItemCommand checks for this null and reloads the items
                        // itself.
                        SelectedField = null;
                    }
                }));
            }
        }

        /// <summary>
        /// 加载评价项列表
        /// </summary>
        private void LoadAppraiseList()
        {
            // When no field is selected, an empty field id is sent.
            GetAppraiseListHandler handler = new GetAppraiseListHandler(selectedField == null ? string.Empty : selectedField.Id);
            var responseModel = handler.GetWithJWT();
            if (responseModel != null && responseModel.ResponseStatus == 1)
            {
                var result = JsonHelper.ToObject<List<AppraiseModel>>(responseModel.Data.ToString());
                ucEvaluationList.Dispatcher.Invoke(new Action(() =>
                {
                    AppraiseList.Clear();
                    int index = 0;
                    foreach (AppraiseModel item in result)
                    {
                        // On a fresh load, IsFirst is set on the first item and IsLast on the
                        // last. A single item gets both; for example, with 3 items, index 0 is
                        // first and index 2 is last.
                        if (index == 0)
                        {
                            item.IsFirst = true;
                        }
                        if (index == result.Count - 1)
                        {
                            item.IsLast = true;
                        }
                        AppraiseList.Add(item);
                        index++;
                    }
                }));
            }
        }

        /// <summary>
        /// 删除领域
        /// </summary>
        /// <param name="model"></param>
        private void DeleteField(AppraiseFieldModel model)
        {
            Task.Factory.StartNew(() =>
            {
                DelAppraiseFieldHandler handler = new DelAppraiseFieldHandler();
                // The field Id is posted as the body. The continuation removes the field only when
                // the server reports success, and a failure shows no message.
                var result = handler.PostWithJWT(model.Id);
                return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
            }).ContinueWith(t => ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (t.Result)
                {
                    FieldList.Remove(model);
                    // Selecting the remaining first field reloads the items for it. When no fields
                    // remain, the items are cleared directly, because assigning null to
                    // SelectedField would not clear them.
                    if (FieldList.Count > 0)
                    {
                        SelectedField = FieldList[0];
                    }
                    else
                    {
                        AppraiseList.Clear();
                    }
                }
            })));
        }

        /// <summary>
        /// 关闭领域
        /// </summary>
        /// <param name="model"></param>
        private void DisableField(AppraiseFieldModel model)
        {
            Task.Factory.StartNew(() =>
            {
                // Same request as DeleteField. Here success only marks the field inactive, and it
                // stays in FieldList.
                DelAppraiseFieldHandler handler = new DelAppraiseFieldHandler();
                var result = handler.PostWithJWT(model.Id);
                return result != null && result.ResponseStatus == 1 && Convert.ToBoolean(result.Data);
            }).ContinueWith(t => ucEvaluationList.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (t.Result)
                {
                    model.IsActive = 0;
                }
            })));
        }

        /// <summary>
        /// 设置评价项位置状态
        /// </summary>
        private void ChangeAppraiseStatus()
        {
            // Recomputes the position flags after any add, delete or move. An empty list is left
            // untouched.
            if (AppraiseList.Count > 0)
            {
                int index = 0;
                foreach (AppraiseModel item in AppraiseList)
                {
                    // Both flags are cleared first, so an item that moved away from an end loses
                    // its old flag. For example, after [A,B,C] becomes [B,A,C], A loses IsFirst
                    // and B gains it.
                    item.IsFirst = false;
                    item.IsLast = false;
                    if (index == 0)
                    {
                        item.IsFirst = true;
                    }
                    if (index == AppraiseList.Count - 1)
                    {
                        item.IsLast = true;
                    }
                    index++;
                }
            }

        }
    }
}
