/*
 * Dialog for moving a student to a class in a chosen school year on a chosen date. The year combo
 * box is filled from the list passed in and preselected with the configured current year. Each
 * year selection reloads the class combo box through GetClassListForFilterHandler and selects its
 * first class. OK requires both a class and a date, then publishes SelectedYear, SelectedClass and
 * ChangeDate and closes with DialogResult true; Close sets it to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// ChangeClassWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeClassWindow : Window
    {
        #region Properties
        /// <summary>
        /// 选择的学年
        /// </summary>
        public DicModel SelectedYear { get; set; }
        /// <summary>
        /// 选择的班级
        /// </summary>
        public DicModel SelectedClass { get; set; }
        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime ChangeDate { get; set; }
        #endregion

        #region Functions

        #region Constructed Function
        public ChangeClassWindow(string studentName, List<DicModel> yearList, List<DicModel> classList
            , DicModel classInfo)
        {
            InitializeComponent();

            // InitEvents must run before the year is preselected below. Setting
            // cBoxYear.SelectedItem then raises SelectionChanged, so the class list is loaded
            // during construction.
            InitEvents();

            runStudentName.Text = studentName;
            dpChangeDate.SelectedDate = DateTime.Now;
            this.txtSchoolName.Text = ConfigBase.SchoolName;

            cBoxYear.ItemsSource = yearList;
            // If no entry in yearList has the configured current-year Id, nothing is selected, and
            // the class list stays empty until the user picks a year.
            var year = yearList.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId);

            if (year != null)
                cBoxYear.SelectedItem = year;

        }
        #endregion

        #region Event Functions
        private void CBoxYear_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            LoadClassList();
        }
        #endregion

        #region Common Functions
        /// <summary>
        /// 绑定事件触发
        /// </summary>
        private void InitEvents()
        {
            this.btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;

            this.cBoxYear.SelectionChanged += CBoxYear_SelectionChanged;
        }

        /// <summary>
        /// 加载班级列表
        /// </summary>
        private void LoadClassList()
        {
            // SelectedYear is refreshed here on every year change, before the request is made, so
            // it follows the combo box even if loading the classes fails.
            if (cBoxYear.SelectedItem != null)
            {
                SelectedYear = (DicModel)cBoxYear.SelectedItem;
                GetClassListForFilterHandler handler = new GetClassListForFilterHandler(SelectedYear.Id, string.Empty, false);

                var result = handler.GetWithJWT();

                // On a null result or a non-success status, the class combo box keeps whatever
                // items it had, and these may belong to the previously selected year.
                if (result != null)
                {
                    if (result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        //to run in main UI thread and load the list data
                        this.cBoxClass.Dispatcher.Invoke(new Action(() =>
                        {
                            // Data is turned into text and parsed as a JSON array of DicModel.
                            // When the parsed list is empty nothing is selected, so OK will ask
                            // for a class.
                            List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());

                            this.cBoxClass.ItemsSource = list;
                            if (list != null)
                            {
                                if (list.Count > 0)
                                    this.cBoxClass.SelectedItem = list[0];
                            }
                        }));
                    }
                }
            }
        }


        #endregion

        #region Button Click Event

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {

                if (cBoxClass.SelectedItem == null)
                {
                    IxroVoMessageBox.Show(this, "请选择班级");
                    return;
                }
                SelectedYear = (DicModel)cBoxYear.SelectedItem;
                SelectedClass = (DicModel)cBoxClass.SelectedItem;
                // The picker is seeded with today's date in the constructor; if the user cleared
                // the date, the dialog stays open.
                if (!dpChangeDate.SelectedDate.HasValue)
                {
                    IxroVoMessageBox.Show(this, "请选择日期！");
                    return;
                }
                // This line is reached only when the picker holds a date, as the HasValue check
                // above returns otherwise.
                ChangeDate =(DateTime) dpChangeDate.SelectedDate;

                DialogResult = true;
        }
        #endregion

        #region Selection Changed

        #endregion
        #region private Functions
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
        #endregion


    }
}
