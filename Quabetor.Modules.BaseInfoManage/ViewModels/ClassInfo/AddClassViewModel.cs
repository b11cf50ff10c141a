/*
 * Drives a modal dialog for adding a class. When the window loads, it fetches the grades of
 * DefaultYear and picks a selected grade. It then fetches a suggested class model for that grade
 * and binds it as ClassModel. Each server call runs on a background task and writes its results
 * back through the window's Dispatcher, and the progress bar is hidden when the chain ends.
 * Choosing another grade repeats only the suggestion fetch, and the OK command posts ClassModel.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.ClassInfo;
using Quabetor.Modules.BaseInfoManage.Views.ClassInfo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.ClassInfo
{
    /// <summary>
    /// DefaultYear must be assigned before the Loaded command fires, because the grade query reads
    /// its Id; DefaultGrade may stay null and then becomes the first grade returned.
    /// </summary>
    public class AddClassViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the Loaded command; the other commands use it for Dispatcher calls and
        /// DialogResult, so they rely on the window having loaded first.
        /// </summary>
        private AddClassWindow addClassWindow;
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 获取或设置默认学年
        /// </summary>
        public DicModel DefaultYear { get; set; }

        /// <summary>
        /// 获取或设置默认年级
        /// </summary>
        public DicModel DefaultGrade { get; set; }

        /// <summary>
        /// 获取或设置年级列表
        /// </summary>
        private ObservableCollection<DicModel> gradeList;
        public ObservableCollection<DicModel> GradeList
        {
            // Created lazily once and never replaced, so bindings keep the same instance while
            // LoadGradeList clears and refills it.
            get { return gradeList == null ? gradeList = new ObservableCollection<DicModel>() : gradeList; }
        }

        /// <summary>
        /// 获取或设置选择的年级
        /// </summary>
        private DicModel selectedGrade;
        public DicModel SelectedGrade
        {
            get { return selectedGrade; }
            set
            {
                selectedGrade = value;
                RaisePropertyChanged("SelectedGrade");
            }
        }

        /// <summary>
        /// 获取或设置班级实体
        /// </summary>
        private AddClassModel classModel;
        public AddClassModel ClassModel
        {
            get { return classModel; }
            set
            {
                classModel = value;
                RaisePropertyChanged("ClassModel");
            }
        }

        /// <summary>
        /// 窗体加载命令
        /// </summary>
        public ICommand AddClassWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The command parameter is cast to the window itself, and the progress bar is
                    // then looked up inside it by name.
                    addClassWindow = (AddClassWindow)x;

                    ixrovoProgressBar = (IxroVoSprocketProgressBar)addClassWindow.FindName("ixrovoProgressBar");

                    LoadData();
                }
                );
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Setting DialogResult on a window shown as a dialog closes it and reports
                    // false to the opener.
                    addClassWindow.DialogResult = false;
                });

            }
        }

        /// <summary>
        /// 选择下拉项命令
        /// </summary>
        public ICommand SelectedDicItemCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    DicModel dicModel = (DicModel)x;

                    // Going through the property raises change notification and also updates the
                    // field that LoadSuggestClassInfo reads for the grade Id.
                    this.SelectedGrade = dicModel;

                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // The continuation runs whether or not the fetch succeeded, so the progress
                    // bar is hidden again either way; Invoke moves that change onto the UI thread.
                    Task.Factory.StartNew(LoadSuggestClassInfo).ContinueWith((Task t) =>
                    {
                        addClassWindow.Dispatcher.Invoke(new Action(() =>
                        {
                            //hide progress
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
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
                // The WPF RelayCommand has its CanExecute requeried by WPF, so the button enables
                // once ClassModel exists with a non-blank ClassName.
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Visible;

                    AddClassHandler handler = new AddClassHandler();
                    // The callback uses BeginInvoke so the progress bar and message box are
                    // updated on the UI thread.
                    handler.PostWithJWTAsync(this.ClassModel, (HttpResponseModel result) =>
                    {
                        addClassWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            //hide progress
                            ixrovoProgressBar.Visibility = Visibility.Hidden;

                            if (result != null && result.ResponseStatus == 1)
                            {
                                // Data holds the status as JSON; its enum name is shown as the
                                // message, and only the 添加成功 value closes the dialog with true, so
                                // any other status leaves the window open.
                                E_AddClass_Status status = JsonHelper.ToObject<E_AddClass_Status>(result.Data.ToString());

                                IxroVoMessageBox.Show(addClassWindow, status.ToString());

                                if (status == E_AddClass_Status.添加成功)
                                {
                                    addClassWindow.DialogResult = true;
                                }
                            }
                        }
                        ));
                    }
                );
                }, () => this.ClassModel != null && !string.IsNullOrWhiteSpace(this.ClassModel.ClassName));
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // The suggestion fetch is chained after the grade fetch because it needs the grade
            // that LoadGradeList selects; the last continuation hides the progress bar.
            Task.Factory.StartNew(LoadGradeList).ContinueWith((Task t)=> {               
                LoadSuggestClassInfo();
            }).ContinueWith((Task t) =>
            {
                addClassWindow.Dispatcher.Invoke(new Action(() =>
                {
                    //hide progress
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });            
        }

        /// <summary>
        /// 获取年级列表
        /// </summary>
        private void LoadGradeList()
        {

            //获取年级列表
            GetGradeListForFilterHandler gradeHandler = new GetGradeListForFilterHandler(this.DefaultYear.Id,false);
            HttpResponseModel result = gradeHandler.GetWithJWT();

            // Invoke blocks this background task until the list is rebuilt on the UI thread, so
            // SelectedGrade is already set when the next continuation starts.
            addClassWindow.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null && result.ResponseStatus == 1)
                {
                    var list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                    if (list != null && list.Count > 0)
                    {
                        if(this.DefaultGrade==null)
                        {
                            this.DefaultGrade = list[0];
                        }

                        this.GradeList.Clear();

                        foreach (var item in list)
                        {
                            // Selection is matched by Id, not by reference. For example, if
                            // DefaultGrade carries the Id of the second of three returned grades,
                            // that second item becomes SelectedGrade. If no Id matches,
                            // SelectedGrade keeps its previous value.
                            if (item.Id == this.DefaultGrade.Id)
                            {
                                this.SelectedGrade = item;
                            }

                            this.GradeList.Add(item);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 加载建议的班级信息
        /// </summary>
        private void LoadSuggestClassInfo()
        {
            // Reads the backing field, which is set either by LoadGradeList or by the grade
            // drop-down command.
            GetSuggestClassInfoHandler handler = new GetSuggestClassInfoHandler(this.selectedGrade.Id);

            var result = handler.GetWithJWT();

            addClassWindow.Dispatcher.Invoke(new Action(() =>
            {
                if (result != null && result.ResponseStatus == 1)
                {
                    // A successful response replaces ClassModel with the server's suggestion;
                    // otherwise the previous model stays.
                    this.ClassModel = JsonHelper.ToObject<AddClassModel>(result.Data.ToString());
                }
            }
            ));
        }
    }
}
