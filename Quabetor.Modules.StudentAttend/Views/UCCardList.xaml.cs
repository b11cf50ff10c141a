/*
 * Card list control whose row expanders show or hide that row's details. When
 * ConfigBase.UseIdentityCard is set, the reset button and the card-issuing device are hidden at
 * construction.
 */
using IxroVo.ControlLibrary;
using Quabetor.Modules.StudentAttend.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Quabetor.Modules.StudentAttend.Views
{
    public partial class UCCardList
    {
        public UCCardList()
        {
            InitializeComponent();
            if (IxroVo.CoreLibrary.CoreBase.ConfigBase.UseIdentityCard)
            {
                this.btnResetCard.Visibility = Visibility.Hidden;
                this.ucIssueCardDevice.Visibility = Visibility.Hidden;
            }
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The expander's toggle sits inside a DataGridRow, so walking up the visual tree
            // reaches the row whose details are switched.
            FindVisualParent<DataGridRow>(sender as System.Windows.Controls.Primitives.ToggleButton).DetailsVisibility = Visibility.Visible;
        }
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the details' layout space reserved.
            FindVisualParent<DataGridRow>(sender as System.Windows.Controls.Primitives.ToggleButton).DetailsVisibility = Visibility.Hidden;
        }
        /// <summary>
        /// Recursive walk up VisualTreeHelper.GetParent from the child's parent. The child itself
        /// is never tested. It returns the first ancestor that is a T, or null once the root is
        /// passed with no match.
        /// </summary>
        public T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindVisualParent<T>(parentObject);
            }
        }
    }
}
