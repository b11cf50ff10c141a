/*
 * Dialog for moving a teacher to another class with a new position and a date. The constructor
 * fills the class box from the caller's list, selects the teacher's current class and starts an
 * asynchronous request for the position list. When that reply arrives, it fills the position box
 * on the UI thread. On OK, the chosen position, class and date are copied into properties that the
 * caller reads after DialogResult becomes true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ControlLibrary;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// ChangeClassWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeClassWindow : Window
    {
        private DicModel selectedPosition;

        public DicModel SelectedPosition
        {
            get { return selectedPosition; }
            set { selectedPosition = value; }
        }

        private DicModel selectedClass;

        public DicModel SelectedClass
        {
            get { return selectedClass; }
            set { selectedClass = value; }
        }

        private DateTime changeDate;

        public DateTime ChangeDate
        {
            get { return changeDate; }
            set { changeDate = value; }
        }

        /// <summary>
        /// The default class is selected only if classInfo equals one of the items in classList;
        /// otherwise the class box starts with no selection.
        /// </summary>
        public ChangeClassWindow(string teacherName, List<DicModel> classList, DicModel classInfo)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;

            runTeacherName.Text = teacherName;
            // The date defaults to now, so the date check in BtnOK_Click only triggers if the user
            // clears the picker.
            dpChangeDate.SelectedDate = DateTime.Now;
            txtSchoolName.Text = ConfigBase.SchoolName;
            cBoxClass.ItemsSource = classList;  // 加载班级数据
            cBoxClass.SelectedItem = classInfo;   // 默认选择教师所在班级
            LoadClassPositionList();    // 加载班级职务数据
        }

        /// <summary>
        /// Position and class are copied before the date check and may be null, for example when
        /// the position list has not loaded yet. If the date is missing, DialogResult stays unset
        /// and the window stays open.
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedPosition = (DicModel)cBoxPosition.SelectedItem;
            this.SelectedClass = (DicModel)cBoxClass.SelectedItem;
            // The user is asked for a date if the date picker has been cleared.
            if (!dpChangeDate.SelectedDate.HasValue)
            {
                IxroVoMessageBox.Show(this, "请选择日期！");
                return;
            }
            this.ChangeDate = dpChangeDate.SelectedDate.Value;
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        // 加载班级职位的数据
        private void LoadClassPositionList()
        {
            // The callback goes through Dispatcher.Invoke before touching cBoxPosition. Only
            // ResponseStatus 1 fills the list. A null result or any other status leaves the
            // position box empty. A non-empty list gets its first entry preselected.
            new GetClassPositionListHandler()
                .GetWithJWTAsync(result =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (result != null)
                        {
                            if (result.ResponseStatus == 1)
                            {
                                var positionLsit = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                                this.cBoxPosition.ItemsSource = positionLsit;
                                if (positionLsit != null && positionLsit.Count > 0)
                                {
                                    cBoxPosition.SelectedItem = positionLsit[0];
                                }
                            }
                        }
                    }));
                });
        }
    }
}
