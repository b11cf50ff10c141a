/*
 * Dialog for restoring a student into a class, where the user picks a school year, a class of that
 * year and a date. Choosing a year drives LoadClassList, which requests that year's classes
 * through GetClassListForFilterHandler, binds them to the class combo box and selects the first
 * one. The constructor preselects the configured current year, so when that year is in yearList
 * the class list is loaded before the window appears. OK checks the class and the date, then sets
 * SelectedYear, SelectedClass and ChangeDate and returns DialogResult true; Close returns false.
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
    /// RestoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RestoreWindow : Window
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
        public RestoreWindow(string studentName, List<DicModel> yearList, List<DicModel> classList
            , DicModel classInfo)
        {
            InitializeComponent();
            
            // Event wiring comes before the year preselection below. Reversing the two would leave
            // the class list empty until the user changed the year.
            InitEvents();

            runStudentName.Text = studentName;
            dpChangeDate.SelectedDate = DateTime.Now;
            this.txtSchoolName.Text = ConfigBase.SchoolName;

            cBoxYear.ItemsSource = yearList;
            // The year is matched by Id against ConfigBase.CurrentYearId, and the first match wins
            // if several entries share that Id.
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
            if (cBoxYear.SelectedItem != null)
            {
                SelectedYear = (DicModel)cBoxYear.SelectedItem;
                // The year Id is the only filter here; the other two arguments are passed as an
                // empty string and false.
                GetClassListForFilterHandler handler = new GetClassListForFilterHandler(SelectedYear.Id, string.Empty, false);

                var result = handler.GetWithJWT();

                if (result != null)
                {
                    // A failed request leaves the class list untouched, so classes of the earlier
                    // year can remain selectable.
                    if (result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        //to run in main UI thread and load the list data
                        this.cBoxClass.Dispatcher.Invoke(new Action(() =>
                        {
                            // After the JSON is parsed, the first class is selected so that OK can
                            // proceed without a manual pick. An empty list selects nothing.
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
            // Both selections are read from the combo boxes again when OK is clicked, rather than
            // relying on SelectedYear from the last load.
            SelectedYear = (DicModel)cBoxYear.SelectedItem;
            SelectedClass = (DicModel)cBoxClass.SelectedItem;
            // The date was seeded in the constructor; the dialog stays open if the user cleared it.
            if (!dpChangeDate.SelectedDate.HasValue)
            {
                IxroVoMessageBox.Show(this, "请选择日期！");
                return;
            }
            ChangeDate = dpChangeDate.SelectedDate.Value;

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
