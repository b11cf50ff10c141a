/*
 * Lets a user create or edit one work-time shift of two, four or six sign-ins, made of one to
 * three start and end time pairs, each with a late-grace range and a valid-swipe range. The
 * parameterless constructor builds a fresh WorkTimeModel and default range texts; the model
 * constructor runs it first, then replaces WorkTime and fills the controls according to SignCount.
 * Clicking a sign-count radio button shows or collapses the second and third time grids and
 * re-centres the window. OK validates only the segments that the checked button needs, copies them
 * into WorkTime and ends the dialog with DialogResult true, leaving the result in WorkTime.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeacherAttend;
using System;
using System.Windows;
using System.Windows.Controls;
namespace Quabetor.Modules.TeacherAttend.Views.AttendSetting
{
    /// <summary>
    /// EditWorkTimeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditWorkTimeWindow : Window
    {
        /// <summary>
        /// 班次明细模型
        /// </summary>
        public WorkTimeModel WorkTime { get; set; }

        /// <summary>
        /// 添加构造函数
        /// </summary>
        public EditWorkTimeWindow()
        {
            // InitializeComponent must come first, because it creates the named controls that the
            // handler wiring and default texts below use.
            InitializeComponent();
            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
            rbtnTwo.Click += RbtnTwo_Click;
            rbtnFour.Click += RbtnFour_Click;
            rbtnSix.Click += RbtnSix_Click;

            // A new shift gets a fresh GUID id, the current user as adder, the configured school
            // and IsValid 1. The edit constructor discards this object by replacing WorkTime with
            // the passed model.
            WorkTime = new WorkTimeModel()
            {
                AddDate = DateTime.Now,
                Adder = new DicModel() { Id = ConfigBase.UserId, DicName = ConfigBase.UserName },
                Id = Guid.NewGuid().ToString(),
                IsValid = 1,
                SchoolId = ConfigBase.SchoolId
            };
            // Each segment defaults to 5 and 30, so a new shift passes the integer checks in
            // BtnOK_Click without typing. The edit constructor overwrites only the ranges of the
            // segments it loads.
            txtFirstTimeRange.Text = "5";
            txtFirstValidRange.Text = "30";

            txtSecondTimeRange.Text = "5";
            txtSecondValidRange.Text = "30";

            txtThirdTimeRange.Text = "5";
            txtThirdValidRange.Text = "30";
            // Centring waits for Loaded because ActualWidth and ActualHeight are still zero before
            // the first layout pass.
            Loaded += EditWorkTimeWindow_Loaded;
        }

        private void EditWorkTimeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window in the work area, which excludes the taskbar. For example, a
            // 1920-wide work area and a 600-wide window give Left = (1920 - 600) / 2 = 660.
            this.Left = (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
            this.Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
        }

        /// <summary>
        /// 修改构造函数
        /// </summary>
        /// <param name="model"></param>
        public EditWorkTimeWindow(WorkTimeModel model)
            : this()
        {
            // Replaces the model built by this(), so OK writes into the passed object and keeps
            // its Id, adder and date as they were.
            this.WorkTime = model;

            txtName.Text = model.WorkTimeName;


            // SignCount picks which radio button is checked, which grids show and which segment
            // values are loaded. Any value other than 2, 4 or 6 falls to default.
            switch (model.SignCount)
            {
                case 2:
                    this.rbtnTwo.IsChecked = true;
                    this.gridSecond.Visibility = Visibility.Collapsed;
                    this.gridThird.Visibility = Visibility.Collapsed;

                    // Only the fields of the chosen count are copied. Ranges of hidden segments
                    // keep the 5 and 30 set by this().
                    ucFirstStartTime.CurrentTime = model.FirstStartWorkTime;
                    ucFirstEndTime.CurrentTime = model.FirstEndWorkTime;
                    txtFirstTimeRange.Text = model.FirstTimeRange.ToString();
                    txtFirstValidRange.Text = model.FirstValidRange.ToString();
                    break;
                case 4:
                    this.rbtnFour.IsChecked = true;
                    this.gridSecond.Visibility = Visibility.Visible;
                    this.gridThird.Visibility = Visibility.Collapsed;

                    ucFirstStartTime.CurrentTime = model.FirstStartWorkTime;
                    ucFirstEndTime.CurrentTime = model.FirstEndWorkTime;
                    ucSecondStartTime.CurrentTime = model.SecondStartWorkTime;
                    ucSecondEndTime.CurrentTime = model.SecondEndWorkTime;
                    txtFirstTimeRange.Text = model.FirstTimeRange.ToString();
                    txtFirstValidRange.Text = model.FirstValidRange.ToString();

                    txtSecondTimeRange.Text = model.SecondTimeRange.ToString();
                    txtSecondValidRange.Text = model.SecondValidRange.ToString();
                    break;
                case 6:
                    this.rbtnSix.IsChecked = true;
                    this.gridSecond.Visibility = Visibility.Visible;
                    this.gridThird.Visibility = Visibility.Visible;

                    ucFirstStartTime.CurrentTime = model.FirstStartWorkTime;
                    ucFirstEndTime.CurrentTime = model.FirstEndWorkTime;
                    ucSecondStartTime.CurrentTime = model.SecondStartWorkTime;
                    ucSecondEndTime.CurrentTime = model.SecondEndWorkTime;
                    ucThirdEndTime.CurrentTime = model.ThirdEndWorkTime;
                    ucThirdStartTime.CurrentTime = model.ThirdStartWorkTime;
                    txtFirstTimeRange.Text = model.FirstTimeRange.ToString();
                    txtFirstValidRange.Text = model.FirstValidRange.ToString();

                    txtSecondTimeRange.Text = model.SecondTimeRange.ToString();
                    txtSecondValidRange.Text = model.SecondValidRange.ToString();

                    txtThirdTimeRange.Text = model.ThirdTimeRange.ToString();
                    txtThirdValidRange.Text = model.ThirdValidRange.ToString();
                    break;
                // Default checks the two-sign button and loads only the first time pair. Grid
                // visibility stays as XAML set it, and the first ranges stay at 5 and 30 rather
                // than the model's values.
                default:
                    this.rbtnTwo.IsChecked = true;
                    ucFirstStartTime.CurrentTime = model.FirstStartWorkTime;
                    ucFirstEndTime.CurrentTime = model.FirstEndWorkTime;
                    break;
            }
        }
        /// <summary>
        /// 创建按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //判断班次名称
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                // Each check shows a message box owned by this window and then returns. The dialog
                // stays open, and only the first failing field is reported.
                IxroVoMessageBox.Show(this, "请输入班次名称");
                return;
            }
            //判断第一考勤段上班时间
            if (string.IsNullOrEmpty(ucFirstStartTime.CurrentTime))
            {
                IxroVoMessageBox.Show(this, "请选择第一考勤段上班时间");
                return;
            }
            //判断第一考勤段下班时间
            if (string.IsNullOrEmpty(ucFirstEndTime.CurrentTime))
            {
                IxroVoMessageBox.Show(this, "请选择第一考勤段下班时间");
                return;
            }
            //判断第一考勤段迟到宽限时间
            int range;
            // Blank or non-integer text, such as "5m" or "", fails here. A negative number like
            // "-3" passes, since only parsing is tested.
            if (!int.TryParse(txtFirstTimeRange.Text.Trim(), out range))
            {
                IxroVoMessageBox.Show(this, "请输入第一考勤段迟到宽限范围");
                return;
            }
            //判断第一考勤段刷卡有效范围
            if (!int.TryParse(txtFirstValidRange.Text.Trim(), out range))
            {
                IxroVoMessageBox.Show(this, "请输入第一考勤段刷卡有效范围");
                return;
            }
            //最少四次考勤判断
            if (this.rbtnFour.IsChecked.Value || this.rbtnSix.IsChecked.Value)
            {
                //判断第二考勤段上班时间
                if (string.IsNullOrEmpty(ucSecondStartTime.CurrentTime))
                {
                    IxroVoMessageBox.Show(this, "请选择第二考勤段上班时间");
                    return;
                }
                //判断第二考勤段下班时间
                if (string.IsNullOrEmpty(ucSecondEndTime.CurrentTime))
                {
                    IxroVoMessageBox.Show(this, "请选择第二考勤段下班时间");
                    return;
                }
                //判断第二考勤段迟到宽限时间
                if (!int.TryParse(txtSecondTimeRange.Text.Trim(), out range))
                {
                    IxroVoMessageBox.Show(this, "请输入第二考勤段迟到宽限范围");
                    return;
                }
                //判断第二考勤段刷卡有效范围
                if (!int.TryParse(txtSecondValidRange.Text.Trim(), out range))
                {
                    IxroVoMessageBox.Show(this, "请输入第二考勤段刷卡有效范围");
                    return;
                }
            }
            //最少六次考勤判断
            if (this.rbtnSix.IsChecked.Value)
            {
                //判断第三考勤段上班时间
                if (string.IsNullOrEmpty(ucThirdStartTime.CurrentTime))
                {
                    IxroVoMessageBox.Show(this, "请选择第三考勤段上班时间");
                    return;
                }
                //判断第三考勤段下班时间
                if (string.IsNullOrEmpty(ucThirdEndTime.CurrentTime))
                {
                    IxroVoMessageBox.Show(this, "请选择第三考勤段下班时间");
                    return;
                }
                //判断第三考勤段迟到宽限时间
                if (!int.TryParse(txtThirdTimeRange.Text.Trim(), out range))
                {
                    IxroVoMessageBox.Show(this, "请输入第三考勤段迟到宽限范围");
                    return;
                }
                //判断第三考勤段刷卡有效范围
                if (!int.TryParse(txtThirdValidRange.Text.Trim(), out range))
                {
                    IxroVoMessageBox.Show(this, "请输入第三考勤段刷卡有效范围");
                    return;
                }
            }
            // The name is stored trimmed, which matches the test above that rejects names made
            // only of whitespace.
            WorkTime.WorkTimeName = txtName.Text.Trim();
            //判断考勤次数
            if (this.rbtnTwo.IsChecked.Value)//两次考勤
            {
                // Only the fields of the selected count are written. If a model is edited down
                // from six to two, its second and third fields keep their old values on WorkTime.
                WorkTime.SignCount = 2;
                WorkTime.FirstStartWorkTime = ucFirstStartTime.CurrentTime;
                WorkTime.FirstEndWorkTime = ucFirstEndTime.CurrentTime;
                // The ranges are whole minutes. Each was checked above to parse as an int, so the
                // text goes straight to int.Parse.
                WorkTime.FirstTimeRange = int.Parse(txtFirstTimeRange.Text.Trim());
                WorkTime.FirstValidRange = int.Parse(txtFirstValidRange.Text.Trim());
            }
            else if (this.rbtnFour.IsChecked.Value)//四次考勤
            {
                WorkTime.SignCount = 4;
                WorkTime.FirstStartWorkTime = ucFirstStartTime.CurrentTime;
                WorkTime.FirstEndWorkTime = ucFirstEndTime.CurrentTime;
                WorkTime.SecondStartWorkTime = ucSecondStartTime.CurrentTime;
                WorkTime.SecondEndWorkTime = ucSecondEndTime.CurrentTime;
                WorkTime.FirstTimeRange = int.Parse(txtFirstTimeRange.Text.Trim());
                WorkTime.FirstValidRange = int.Parse(txtFirstValidRange.Text.Trim());
                WorkTime.SecondTimeRange = int.Parse(txtSecondTimeRange.Text.Trim());
                WorkTime.SecondValidRange = int.Parse(txtSecondValidRange.Text.Trim());
            }
            else if (this.rbtnSix.IsChecked.Value)//六次考勤
            {
                WorkTime.SignCount = 6;
                WorkTime.FirstStartWorkTime = ucFirstStartTime.CurrentTime;
                WorkTime.FirstEndWorkTime = ucFirstEndTime.CurrentTime;
                WorkTime.SecondStartWorkTime = ucSecondStartTime.CurrentTime;
                WorkTime.SecondEndWorkTime = ucSecondEndTime.CurrentTime;
                WorkTime.ThirdStartWorkTime = ucThirdStartTime.CurrentTime;
                WorkTime.ThirdEndWorkTime = ucThirdEndTime.CurrentTime;
                WorkTime.FirstTimeRange = int.Parse(txtFirstTimeRange.Text.Trim());
                WorkTime.FirstValidRange = int.Parse(txtFirstValidRange.Text.Trim());
                WorkTime.SecondTimeRange = int.Parse(txtSecondTimeRange.Text.Trim());
                WorkTime.SecondValidRange = int.Parse(txtSecondValidRange.Text.Trim());
                WorkTime.ThirdTimeRange = int.Parse(txtThirdTimeRange.Text.Trim());
                WorkTime.ThirdValidRange = int.Parse(txtThirdValidRange.Text.Trim());
            }
            // Setting DialogResult on a window shown with ShowDialog closes it, and ShowDialog
            // returns true. This line runs only after every check above has passed.
            this.DialogResult = true;
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // False marks a cancel. WorkTime is left untouched by this path, whether it is the new
            // model or the passed one.
            this.DialogResult = false;
        }

        /// <summary>
        /// 选择六次考勤
        /// </summary>
        /// <param name="sender">事件源.</param>
        /// <param name="e">事件参数.</param>
        private void RbtnSix_Click(object sender, RoutedEventArgs e)
        {
            this.gridSecond.Visibility = Visibility.Visible;
            this.gridThird.Visibility = Visibility.Visible;
            // UpdateLayout forces a layout pass after the visibility change. ActualWidth and
            // ActualHeight then reflect the new size before the window is re-centred.
            this.UpdateLayout();
            this.Left = (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
            this.Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
        }
        /// <summary>
        /// 选择四次考勤
        /// </summary>
        /// <param name="sender">事件源.</param>
        /// <param name="e">事件参数.</param>
        private void RbtnFour_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same re-centring as RbtnSix_Click, with only the second grid shown.
            this.gridSecond.Visibility = Visibility.Visible;
            this.gridThird.Visibility = Visibility.Collapsed;
            this.UpdateLayout();
            this.Left = (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
            this.Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
        }
        /// <summary>
        /// 选择两次考勤
        /// </summary>
        /// <param name="sender">事件源.</param>
        /// <param name="e">事件参数.</param>
        private void RbtnTwo_Click(object sender, RoutedEventArgs e)
        {
            // Collapses both extra grids, so the window shrinks, and then re-centres it at its
            // smaller size.
            this.gridSecond.Visibility = Visibility.Collapsed;
            this.gridThird.Visibility = Visibility.Collapsed;
            this.UpdateLayout();
            this.Left = (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
            this.Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
        }
    }
}
