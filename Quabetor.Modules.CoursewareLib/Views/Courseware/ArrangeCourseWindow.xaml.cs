/*
 * Dialog that collects a class, a date and an E_Nood value and hands them back through properties.
 * The constructor fills the class box from the given list, offers every E_Nood value with the
 * first one selected, and presets today's date. OK checks the class, copies the three choices and
 * sets DialogResult true; Close sets it false. Setting DialogResult closes a window opened with
 * ShowDialog.
 */
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Courseware;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Quabetor.Modules.CoursewareLib.Views.Courseware
{
    /// <summary>
    /// ArrangeCourseWindow.xaml 的交互逻辑：选择班级、日期和上下午，把课程排进课程表
    /// </summary>
    public partial class ArrangeCourseWindow : Window
    {
        /// <summary>
        /// 点确定且通过检查后才有值，调用方在 ShowDialog 返回 true 后读取
        /// </summary>
        public string ClassId { get; set; }
        public DateTime CourseDate { get; set; }
        public E_Nood Nood { get; set; }

        public ArrangeCourseWindow(List<DicModel> classList)
        {
            this.InitializeComponent();

            this.cBoxClass.ItemsSource = classList;
            this.cBoxNood.ItemsSource = Enum.GetValues(typeof(E_Nood));
            // Preselecting the first value keeps SelectedItem non-null, so the E_Nood cast in
            // BtnOK_Click has a value to unbox.
            this.cBoxNood.SelectedIndex = 0;
            this.dpDate.SelectedDate = DateTime.Today;
            this.btnOK.Click += BtnOK_Click;
            this.btnClose.Click += (sender, e) => { this.DialogResult = false; };
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DicModel classModel = this.cBoxClass.SelectedItem as DicModel;
            // Both no selection and an item with an empty id stop here: the message shows, the
            // dialog stays open and the properties keep their earlier values.
            if (classModel == null || string.IsNullOrEmpty(classModel.Id))
            {
                IxroVo.ControlLibrary.IxroVoMessageBox.Show(this, "请选择班级");
                return;
            }

            this.ClassId = classModel.Id;
            // A cleared picker falls back to today at midnight, the same value the picker starts
            // with.
            this.CourseDate = this.dpDate.SelectedDate ?? DateTime.Today;
            this.Nood = (E_Nood)this.cBoxNood.SelectedItem;
            this.DialogResult = true;
        }
    }
}
