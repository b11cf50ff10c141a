/*
 * Runs a dialog that defines an activity type: its name, start and end time, a whole-week flag,
 * and the selected appraise fields. Times default to now and forty minutes later. OK reads the
 * name from the combo box and the type list and field selection from an EditTypeViewModel in
 * DataContext, then fills the public properties the caller reads afterwards.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using Quabetor.HttpRequest.Handlers;
using Quabetor.Modules.TeachManage.ViewModels.TeachPlan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Quabetor.Modules.TeachManage.Views.TeachPlan
{
    /// <summary>
    /// EditTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditTypeWindow : Window
    {
        /// <summary>
        /// 类型名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 活动开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 活动结束时间
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 是否为整周活动
        /// </summary>
        public bool IsWholeWeek { get; set; }

        /// <summary>
        /// 是否已存在
        /// </summary>
        public bool IsExsit { get; set; }

        /// <summary>
        /// 年级
        /// </summary>
        public string GradeLevel { get; set; }

        /// <summary>
        /// 已选择字段
        /// </summary>
        public List<AppraiseFieldModel> SelectedFieldList { get; set; }
     
        public EditTypeWindow(string gradeLevel)
        {
            InitializeComponent();
            GradeLevel = gradeLevel;

            btnClose.Click += BtnClose_Click;

            btnOK.Click += BtnOK_Click;

            tsStartTime.CurrentTime = DateTime.Now.ToString("HH:mm");
            // "HH:mm" is a 24-hour format. For example, opening at 09:30 gives 09:30 to 10:10, and
            // opening at 23:40 gives an end of 00:20.
            tsEndTime.CurrentTime = DateTime.Now.AddMinutes(40).ToString("HH:mm");
        }

        /// <summary>
        /// Edit mode keeps the base setup but overrides the default times with the given ones and
        /// hides the whole-week checkbox.
        /// </summary>
        public EditTypeWindow(string gradeLevel, string typeName,string  startTime, string endTime, List<AppraiseFieldModel> list)
            : this(gradeLevel)
        {
            TypeName = typeName;
            tsStartTime.CurrentTime = startTime;
            tsEndTime.CurrentTime = endTime;
            cbWholeWeek.Visibility = Visibility.Collapsed;
            SelectedFieldList = list;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsNullOrWhiteSpace also rejects a name made only of spaces.
            if (string.IsNullOrWhiteSpace(cBoxType.Text))
            {
                IxroVoMessageBox.Show(this, "请输入活动类型名称！");
                return;
            }

            TypeName = cBoxType.Text.Trim();
            StartTime = tsStartTime.CurrentTime;
            EndTime = tsEndTime.CurrentTime;
            IsWholeWeek = cbWholeWeek.IsChecked.Value;
            
            // The DataContext must be an EditTypeViewModel set by the caller; the next two lines
            // read from it.
            var model = this.DataContext as EditTypeViewModel;
            // An exact match, so only a type whose name equals the entered name counts as
            // already listed.
            IsExsit = model.AllTypeList.Any(p => p.DicName == TypeName);
            // ToList copies the current selection into a new list, so later changes to the view
            // model's collection do not alter the result.
            SelectedFieldList = model.SelectedFieldList.ToList();
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
