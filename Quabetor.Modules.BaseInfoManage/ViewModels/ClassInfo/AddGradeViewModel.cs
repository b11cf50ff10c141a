/*
 * Drives a modal dialog for adding a grade to the school year given by YearId. When the window
 * loads, it disables each grade-level option already used in GradeList and checks the lowest free
 * one. The OK command builds a new grade from the name, a client-generated Id and the checked
 * level. It posts that grade and closes the dialog with a true result only when the server reports
 * success.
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
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quabetor.Modules.BaseInfoManage.ViewModels.ClassInfo
{
    /// <summary>
    /// YearId and GradeList are read only when the window loads or OK runs, so the opener sets them
    /// beforehand; a null GradeList leaves every level enabled.
    /// </summary>
    public class AddGradeViewModel : ViewModelBase
    {
        private AddGradeWindow addGradeWindow;
        private IxroVoSprocketProgressBar ixrovoProgressBar;

        /// <summary>
        /// 获取或设置学年Id
        /// </summary>
        public string YearId { get; set; }

        /// <summary>
        /// 获取或设置年级列表
        /// </summary>
        public List<GradeListModel> GradeList { get; set; }

        /// <summary>
        /// 第一学期
        /// </summary>
        private bool firstEnabled = true;
        /// <summary>
        /// There are five flags, one for each grade level from 1 to 5, and each stays true while no
        /// existing grade uses that level; they feed the radio buttons and the CanExecute of OK.
        /// </summary>
        public bool FirstEnabled
        {
            get { return firstEnabled; }
            set
            {
                firstEnabled = value;
                RaisePropertyChanged("FirstEnabled");
            }
        }

        /// <summary>
        /// 第二学期
        /// </summary>
        private bool secondEnabled = true;
        public bool SecondEnabled
        {
            get { return secondEnabled; }
            set
            {
                secondEnabled = value;
                RaisePropertyChanged("SecondEnabled");
            }
        }

        /// <summary>
        /// 第三学期
        /// </summary>
        private bool thirdEnabled = true;
        public bool ThirdEnabled
        {
            get { return thirdEnabled; }
            set
            {
                thirdEnabled = value;
                RaisePropertyChanged("ThirdEnabled");
            }
        }

        /// <summary>
        /// 第四学期
        /// </summary>
        private bool fourthEnabled = true;
        public bool FourthEnabled
        {
            get { return fourthEnabled; }
            set
            {
                fourthEnabled = value;
                RaisePropertyChanged("FourthEnabled");
            }
        }

        /// <summary>
        /// 高考复习
        /// </summary>
        private bool fifthEnabled=true;
        /// <summary>
        /// Bindings must use this spelling, since it is both the property name and the name raised
        /// in the notification.
        /// </summary>
        public bool FifthEnalbed
        {
            get { return fifthEnabled; }
            set
            {
                fifthEnabled = value;
                RaisePropertyChanged("FifthEnalbed");
            }
        }

        /// <summary>
        /// 获取或设置年级名称
        /// </summary>
        private string gradeName;
        public string GradeName
        {
            get { return gradeName; }
            set
            {
                gradeName = value;
                RaisePropertyChanged("GradeName");
            }
        }



        /// <summary>
        /// 窗体加载命令
        /// </summary>
        public ICommand AddGradeWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The command parameter is cast to the window itself, and the progress bar is
                    // looked up in it by name.
                    addGradeWindow = (AddGradeWindow)x;

                    ixrovoProgressBar = (IxroVoSprocketProgressBar)addGradeWindow.FindName("ixrovoProgressBar");

                    // With a null or empty GradeList, all flags keep their initial true and no
                    // button is checked here.
                    if (this.GradeList != null && this.GradeList.Count > 0)
                    {
                        // Each level is checked against GradeList with Exists. For example,
                        // existing grades at levels 1 and 3 set First and Third to false and leave
                        // the rest true.
                        FirstEnabled = !this.GradeList.Exists(p => p.GradeLevel == 1);
                        SecondEnabled = !this.GradeList.Exists(p => p.GradeLevel == 2);
                        ThirdEnabled = !this.GradeList.Exists(p => p.GradeLevel == 3);
                        FourthEnabled = !this.GradeList.Exists(p => p.GradeLevel == 4);
                        FifthEnalbed = !this.GradeList.Exists(p => p.GradeLevel == 5);

                        // Buttons are checked from fifth down to first, so the lowest free level
                        // is the last one set checked. In the example above, rbtnFifth, rbtnFourth
                        // and then rbtnSecond are checked, ending on the second.
                        if (fifthEnabled)
                        {
                            addGradeWindow.rbtnFifth.IsChecked = true;
                        }

                        if (fourthEnabled)
                        {
                            addGradeWindow.rbtnFourth.IsChecked = true;
                        }

                        if (thirdEnabled)
                        {
                            addGradeWindow.rbtnThird.IsChecked = true;
                        }

                        if (secondEnabled)
                        {
                            addGradeWindow.rbtnSecond.IsChecked = true;
                        }

                        if (firstEnabled)
                        {
                            addGradeWindow.rbtnFirst.IsChecked = true;
                        }
                    }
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
                    // Closes the dialog, reporting false to the opener.
                    addGradeWindow.DialogResult = false;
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
                // CanExecute needs a non-blank GradeName and at least one free level; the WPF
                // RelayCommand requeries it as input changes.
                return new GalaSoft.MvvmLight.CommandWpf.RelayCommand(()=> {
                    // After showing progress, the model gets a new GUID as GradeId on each click.
                    // Its level is the first checked button from rbtnFirst to rbtnFourth, or 5
                    // when none of those is checked, so a checked rbtnThird gives 3.
                    ixrovoProgressBar.Visibility = Visibility.Visible;

                    //add grade
                    AddGradeModel addGradeModel = new AddGradeModel
                    {
                        GradeId = Guid.NewGuid().ToString(),
                        GradeName = this.GradeName,
                        YearId = YearId,
                        GradeLevel = (bool)addGradeWindow.rbtnFirst.IsChecked ? 1 : (bool)addGradeWindow.rbtnSecond.IsChecked ? 2 : (bool)addGradeWindow.rbtnThird.IsChecked ? 3 : (bool)addGradeWindow.rbtnFourth.IsChecked ? 4 : 5
                    };

                    AddGradeHandler handler = new AddGradeHandler();
                    // The callback passes its work to the UI thread with BeginInvoke to hide the
                    // progress bar and show the result.
                    handler.PostWithJWTAsync(addGradeModel, (HttpResponseModel result) => {

                        addGradeWindow.Dispatcher.BeginInvoke(new Action(() => {
                            //hide progress
                            ixrovoProgressBar.Visibility = Visibility.Hidden;

                            if (result != null && result.ResponseStatus == 1)
                            {
                                // Data carries the status as JSON; its enum name is shown as the
                                // message, and only 添加成功 closes the dialog with true, so any other
                                // status keeps it open.
                                E_AddGrade_Status status = JsonHelper.ToObject<E_AddGrade_Status>(result.Data.ToString());

                                IxroVoMessageBox.Show(addGradeWindow, status.ToString());

                                if (status == E_AddGrade_Status.添加成功)
                                {
                                    addGradeWindow.DialogResult = true;
                                }
                            }
                        }
                        ));
                    }
                );
                },()=> { return !string.IsNullOrWhiteSpace(this.GradeName)  &&(FifthEnalbed||FirstEnabled||SecondEnabled||ThirdEnabled||FourthEnabled); });
            }
        }
    }
}
