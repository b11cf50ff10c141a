/*
 * Shows one teacher's details for a given id. The constructor starts a task that fetches the
 * record with a blocking request, and its continuation hides the progress bar. Fields are written
 * through Dispatcher.Invoke because the load runs on the task, not the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.TeacherInfo;

namespace Quabetor.Modules.BaseInfoManage.Views.TeacherInfo
{
    /// <summary>
    /// UCTeacherDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCTeacherDetail : UserControl
    {
        public UCTeacherDetail(string id)
        {
            InitializeComponent();
            // ContinueWith uses default options and never inspects t, so the progress bar is
            // hidden whether the load succeeded, returned nothing or threw.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                LoadTeacherInfo(id);
            }).ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private void LoadTeacherInfo(string id)
        {
            // A blocking call is acceptable here because it runs inside the task. Only
            // ResponseStatus 1 fills the view; otherwise the fields keep their XAML defaults.
            var result = new GetTeacherInfoHandler(id).GetWithJWT();
            if (result != null)
            {
                if (result.ResponseStatus == 1)
                {
                    var model = JsonHelper.ToObject<TeacherInfoModel>(result.Data.ToString());
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.runGrowingNo.Text = model.GrowingNo;
                        this.runPhone.Text = model.Phone;
                        this.runSex.Text = model.Sex;
                        this.runTeacherName.Text = model.TeacherName;
                        this.imgHeadPhoto.EJImageUrl = model.HeadPhoto;
                        // Empty or whitespace names are replaced by fixed placeholder texts, one
                        // for a missing class and one shared by department, role and duty.
                        runClassName.Text = string.IsNullOrWhiteSpace(model.ClassName) ? "未分班" : model.ClassName;
                        runDepartmentName.Text = string.IsNullOrWhiteSpace(model.DepartmentName) ? "无" : model.DepartmentName;
                        runRoleName.Text = string.IsNullOrWhiteSpace(model.RoleName) ? "无" : model.RoleName;
                        runDutyName.Text = string.IsNullOrWhiteSpace(model.DutyName) ? "无" : model.DutyName;
                        dgTeacherList.ItemsSource = model.ClassList;
                    }));
                }
            }
        }
    }
}
