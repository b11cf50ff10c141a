/*
 * Shows a dialog with a teacher work-time arrangement list deserialized from JSON, a list of date
 * ranges with the first one selected, and filter values passed in by the caller. The constructor
 * sets up the grid's date columns from the selected range. The two combo box handlers share the
 * worktime field: opening a dropdown records the current choice, and closing it compares the new
 * choice against that record. If the choice changed, the row model held in the box's Tag is marked
 * changed and gets the new work-time Id, so the opened event must come before the closed event for
 * the comparison to work.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using Quabetor.Modules.TeacherAttend.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime
{
    /// <summary>
    /// CopyArrangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CopyArrangeWindow : Window
    {
        public List<ArrangeTeacherlistModel> ArrangeTeacherList { get; set; }

        public DateRangeModel SelectedDateRange { get; set; }

        public List<DateRangeModel> DateRangeList { get; set; }

        public string DepartmentId { get; set; }
        public string ClassId { get; set; }
        public string AttendGroupId { get; set; }
        public string SearchKey { get; set; }
        public string SwitchMode { get; set; }

        public CopyArrangeWindow(string arrangeJson, List<DateRangeModel> dateRangeList,string departmentId,string classId,string attendGroupId,string searchKey,string switchMode)
        {
            InitializeComponent();
            this.DateRangeList = dateRangeList;
            // The first range is taken by default. It is null when the list is null or empty.
            this.SelectedDateRange = this.DateRangeList != null && this.DateRangeList.Count > 0 ? this.DateRangeList[0] : null;
            this.ArrangeTeacherList = arrangeJson.ToObject<List<ArrangeTeacherlistModel>>();
            this.DepartmentId = departmentId;
            this.ClassId = classId;
            this.AttendGroupId = attendGroupId;
            this.SearchKey = searchKey;
            this.SwitchMode = switchMode;
            // 日期列：表头与可见性随所选日期段
            for (int j = 0; j < 31; j++)
            {
                // Column 0 is skipped, so grid columns 1 to 31 map to Dates[0] to Dates[30]. The
                // grid needs at least 32 columns and the range needs 31 date entries. Each entry
                // sets its own column's visibility.
                this.dg.Columns[j + 1].Header = this.SelectedDateRange.Dates[j].WeekName;
                this.dg.Columns[j + 1].Visibility = this.SelectedDateRange.Dates[j].Visible;
            }
        }

        /// <summary>
        /// Holds the selection as of the last dropdown opening. Both handlers share it, and it is
        /// overwritten on every opening.
        /// </summary>
        DicModel worktime;
        private void Cbox_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;
            this.worktime = box.SelectedItem as DicModel;
        }

        private void Cbox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;
            // If the same item is picked again, or nothing is selected, the row model is left as
            // it was.
            if (box.SelectedItem != null && !box.SelectedItem.Equals(this.worktime))
            {
                // The Tag must carry the row's ArrangeWorkTimelistModel. IsChanged flags that row
                // as edited.
                var model = box.Tag as ArrangeWorkTimelistModel;
                model.IsChanged = true;
                model.WorkTimeId = (box.SelectedItem as DicModel).Id;
            }
        }
    }
}
