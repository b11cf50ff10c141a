/*
 * Dialog that asks whether a fee applies and, if so, its whole-number amount. After DialogResult
 * is true, the caller reads IsMoney and Mondy.
 */
using IxroVo.ControlLibrary;
using System.Windows;

namespace Quabetor.Modules.StudentAttend.Views
{
    public partial class SetMoneyWindow
    {
        public bool IsMoney { get; set; }
        /// <summary>
        /// Assigned only when the yes option is confirmed, so otherwise it keeps its earlier value,
        /// 0 by default.
        /// </summary>
        public int Mondy { get; set; }
        public SetMoneyWindow()
        {
            InitializeComponent();
            btnOK.Click += BtnOK_Click;
            btnClose.Click += BtnClose_Click;
        }

        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (rbtnYes.IsChecked.Value)
            {
                // Blank input and unparsable input show the same prompt and leave the dialog open.
                if (string.IsNullOrWhiteSpace(txtMoney.Text))
                {
                    IxroVoMessageBox.Show(this, "请输入餐费！");
                    return;
                }
                // The text must be a whole number. Anything else, such as "12.5", is rejected.
                int money;
                if (!int.TryParse(txtMoney.Text.Trim(), out money))
                {
                    IxroVoMessageBox.Show(this, "请输入餐费！");
                    return;
                }
                Mondy = money;
            }
            // Reached only after validation, so a rejected entry leaves both properties unchanged.
            IsMoney = rbtnYes.IsChecked.Value;
            DialogResult = true;
        }
    }
}
