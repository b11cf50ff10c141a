/*
 * User control for moving the listed students to another class on a chosen date. It shows the
 * students, the year and class lists with preset selections, and today's date. Changing the year
 * reloads that year's classes from the server and selects the first. OK requires a class, copies
 * the year, class and date into public properties and raises Closed. The host reads those
 * properties from its Closed handler and closes the control itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.StudentInfo;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// UCBatchChangeClass.xaml 的交互逻辑
    /// </summary>
    public partial class UCBatchChangeClass : UserControl
    {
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

        public UCBatchChangeClass(List<DicModel> yearList, List<DicModel> classList, DicModel yearInfo, DicModel classInfo, List<StudentListModel> studentList)
        {
            InitializeComponent();

            // The student list is only displayed; OK does not read it.
            listStudent.ItemsSource = studentList;
            cBoxYear.ItemsSource = yearList;
            cBoxYear.SelectedItem = yearInfo;
            cBoxClass.ItemsSource = classList;
            cBoxClass.SelectedItem = classInfo;
            dpChangeDate.SelectedDate = DateTime.Now;

            // Subscribed after the initial selection, so presetting the year does not trigger a
            // reload that would replace classList and classInfo.
            cBoxYear.SelectionChanged += CBoxYear_SelectionChanged;
            btnOK.Click += BtnOK_Click;
        }

        /// <summary>
        /// 换学年时重新加载该学年的班级
        /// </summary>
        private void CBoxYear_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Synchronous request on the UI thread, using the ID of the newly selected year.
            var result = new GetClassListForFilterHandler(((DicModel)cBoxYear.SelectedItem).Id, string.Empty, false).GetWithJWT();
            // Only ResponseStatus 1 is treated as success. Otherwise the class list keeps the
            // previous year's classes.
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is turned back into a string and parsed as a DicModel list.
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                cBoxClass.ItemsSource = list;
                // An empty list leaves no class selected, and OK then shows the "choose a class"
                // prompt.
                cBoxClass.SelectedItem = list.FirstOrDefault();
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (cBoxClass.SelectedItem == null)
            {
                IxroVoMessageBox.Show(Window.GetWindow(this), "请选择班级");
                return;
            }
            SelectedYear = (DicModel)cBoxYear.SelectedItem;
            SelectedClass = (DicModel)cBoxClass.SelectedItem;
            // With no date picked, the current time is used.
            ChangeDate = dpChangeDate.SelectedDate ?? DateTime.Now;
            // Raises Closed so the host can read the selections; the control does not close
            // itself.
            OnClosed();
        }

        public event ClosedHandler Closed;
        public delegate void ClosedHandler(object sender);
        public void OnClosed()
        {
            // With no subscriber, OK only stores the selections.
            if (Closed != null)
                Closed(this);
        }
    }
}
