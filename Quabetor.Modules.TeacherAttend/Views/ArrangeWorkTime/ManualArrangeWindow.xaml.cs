/*
 * Shows a dialog for editing one given date range's teacher work-time arrangement, which is
 * deserialized from JSON. The constructor configures the 31 date columns. The dropdown open and
 * close handlers work the same way as in the copy dialog: a snapshot is taken on opening, and on
 * closing a changed choice is written to the row model in the box's Tag.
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
using System.Windows.Threading;

namespace Quabetor.Modules.TeacherAttend.Views.ArrangeWorkTime
{
    /// <summary>
    /// ManualArrangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ManualArrangeWindow : Window
    {
        public List<ArrangeTeacherlistModel> ArrangeTeacherList { get; set; }

        public DateRangeModel SelectedDateRange { get; set; }

        public ManualArrangeWindow(DateRangeModel model,string json)
        {
            InitializeComponent();
            this.SelectedDateRange = model;
            this.ArrangeTeacherList = json.ToObject<List<ArrangeTeacherlistModel>>();
            // 日期列：表头与可见性随所选日期段
            for (int j = 0; j < 31; j++)
            {
                // Unlike the copy dialog, this window uses each date's Header rather than
                // WeekName. Column 0 is skipped, so Dates[0] fills column 1.
                this.dg.Columns[j + 1].Header = this.SelectedDateRange.Dates[j].Header;
                this.dg.Columns[j + 1].Visibility = this.SelectedDateRange.Dates[j].Visible;
            }
        }

        /// <summary>
        /// This is the selection captured on the last dropdown opening, and the closing handler
        /// compares against it.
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
            // The model is updated only when a non-null selection differs from the snapshot.
            if (box.SelectedItem != null && !box.SelectedItem.Equals(this.worktime))
            {
                var model = box.Tag as ArrangeWorkTimelistModel;
                model.IsChanged = true;
                model.WorkTimeId = (box.SelectedItem as DicModel).Id;
            }
        }
    }
}
