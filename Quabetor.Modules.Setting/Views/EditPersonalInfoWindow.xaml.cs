/*
 * Dialog for editing a teacher's name, sex and department. The constructor fills the name box and
 * radio buttons from its arguments, then requests the school's department list synchronously and
 * preselects the matching entry. OK validates the inputs, copies them into TeacherName, Sex and
 * Department, and sets DialogResult to true. Close sets it to false. The three properties stay
 * null until OK succeeds.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Quabetor.Modules.Setting.Views
{
    /// <summary>
    /// 编辑基本信息窗体
    /// </summary>
    public partial class EditPersonalInfoWindow : Window
    {
        #region 公开属性
        /// <summary>
        /// 教工姓名
        /// </summary>
        public string TeacherName { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public DicModel Department { get; set; }
        #endregion
        #region 公开方法
        /// <summary>
        /// 带参构造
        /// </summary>
        /// <param name="name">姓名</param>
        /// <param name="sex">性别</param>
        /// <param name="department">部门</param>
        public EditPersonalInfoWindow(string name,string sex,string department)
        {
            InitializeComponent();
            btnClose.Click += BtnClose_Click;

            btnOK.Click += BtnOK_Click;

            //填充姓名性别
            txtName.Text = name;
            // Any value other than "男", including null or an empty string, checks the woman
            // button, so one radio is checked when the window opens.
            if (sex == "男")
            {
                rbtnMan.IsChecked = true;
            }
            else
            {
                rbtnWoman.IsChecked = true;
            }
            //加载部门列表
            LoadDepartmentList(department);
        }
        #endregion
        #region 页面事件
        /// <summary>
        /// 提交按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //姓名不为空
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                // A name of only whitespace is rejected too, and the window stays open because
                // DialogResult is left unset.
                IxroVoMessageBox.Show(this,"请输入姓名");
                return;
            }
            //如果部门为空
            if(cBoxDepartment.SelectedItem==null)
            {
                // The selection is null only when the list request failed or returned no items,
                // since otherwise an item is preselected.
                IxroVoMessageBox.Show(this, "请选择部门");
                return;
            }

            //姓名赋值
            TeacherName = txtName.Text;
            //性别赋值
            if(rbtnMan.IsChecked.Value)
            {
                // Sex is set only when one of the two radios is checked; the constructor checks
                // one of them.
                Sex = "男";
            }
            else if(rbtnWoman.IsChecked.Value)
            {
                Sex = "女";
            }
            //部门赋值
            Department=(DicModel)cBoxDepartment.SelectedItem;
            //设置返回值为true
            DialogResult = true;
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            //设置返回值为false
            DialogResult = false;
        }
        /// <summary>
        /// 加载部门列表
        /// </summary>
        /// <param name="department"></param>
        private void LoadDepartmentList(string department)
        {
            //构造完之后进行请求
            HttpResponseModel result = new GetDepartmentListForSelectHandler(ConfigBase.SchoolId).GetWithJWT();
            // Only a non-null response with status 1 is used; otherwise the combo box stays empty,
            // the progress bar stays visible and OK stops at the department check.
            if (result != null && result.ResponseStatus == 1)
            {
                var list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                // The list is bound and the selection made through the window's dispatcher, and
                // the progress bar is hidden only on this path.
                this.Dispatcher.Invoke(new Action(() => {                    
                    //绑定列表
                    cBoxDepartment.ItemsSource = list;
                    if (list != null && list.Count > 0)
                    {
                        // Matching is by Id against the department argument; for example, with ids
                        // "1" and "2" and an argument of "5" or null there is no match, so the
                        // first item is preselected.
                        var model = list.FirstOrDefault(p => p.Id == department);
                        if (model == null)
                        {
                            cBoxDepartment.SelectedItem = list[0];
                        }
                        else
                        {
                            cBoxDepartment.SelectedItem = model;
                        }
                    }
                    //隐藏进度条
                    ixrovoProgressBar.Visibility = Visibility.Collapsed;
                }));
            }
        }
        #endregion
    }
}
