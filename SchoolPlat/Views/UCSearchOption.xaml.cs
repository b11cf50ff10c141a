/*
 * Builds a grade and class picker. ShowData turns each grade into its own one-item Menu. A grade
 * with an Id opens a submenu that is filled when opened, with the grade itself followed by its
 * classes. Picking an item shows its DisplayName on the checkbox, unchecks it and raises
 * SelectChanged. ShowData must run first, because Mi_SubmenuOpened filters the classList it
 * stores.
 */
using Quabetor.HttpRequest.Models.HomePage;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SchoolPlat.Views
{
    /// <summary>
    /// UCSearchOption.xaml 的交互逻辑
    /// </summary>
    public partial class UCSearchOption : UserControl
    {
        List<SearchOptionModel> classList = new List<SearchOptionModel>();
        public UCSearchOption()
        {
            InitializeComponent();
        }
        public void ShowData(Dictionary<string, List<SearchOptionModel>> dic)
        {
            // The indexer throws if either key is missing. classList is replaced even when the
            // null check then returns.
            List<SearchOptionModel> grades = dic["年级列表"];
            classList = dic["班级列表"];
            if (grades == null || classList == null) { return; }
            this.spMenu.Children.Clear();
            foreach (SearchOptionModel item in grades)
            {
                Menu menu = new Menu();
                MenuItem mi = new MenuItem();
                // A grade with an Id gets a placeholder child so it shows as a submenu; a grade
                // with an empty Id is selectable directly.
                if (item.Id != string.Empty)
                {
                    mi.Items.Add(new MenuItem() { });   // 二级菜单占位用的 MenuItem (解决没有显示父菜单的属性而显示菜单为空的 MenuItem 的问题)
                    mi.SubmenuOpened += Mi_SubmenuOpened;
                }
                else
                {
                    mi.Click += Mi_Click;
                }
                // DataContext carries the model to the click and submenu handlers.
                mi.DataContext = item;
                menu.Items.Add(mi);
                spMenu.Children.Add(menu);
            }
        }

        private void Mi_Click(object sender, RoutedEventArgs e)
        {
            SearchOptionModel model = (sender as MenuItem).DataContext as SearchOptionModel;
            this.ckBoxOption.Content = model.DisplayName;
            this.ckBoxOption.IsChecked = false;
            // Marking the event handled stops the Click from bubbling to the parent grade item.
            e.Handled = true;
            OnSelectChanged(model);
        }

        private void Mi_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            SearchOptionModel grade = mi.DataContext as SearchOptionModel;
            // Example: grade "g1" with two classes whose ParentId is "g1" yields three entries,
            // the grade first. Clearing removes the placeholder, and the list is rebuilt on every
            // open.
            List<SearchOptionModel> classes = classList.Where(p => p.ParentId == grade.Id).ToList();
            classes.Insert(0, grade);
            mi.Items.Clear();
            foreach (SearchOptionModel item in classes)
            {
                MenuItem subMi = new MenuItem();
                subMi.Click += Mi_Click;
                subMi.DataContext = item;
                mi.Items.Add(subMi);
            }
        }

        public event SelectChangedHandler SelectChanged;
        public delegate void SelectChangedHandler(object sender, SearchOptionModel seachOption);
        /// <summary>
        /// Raises SelectChanged only when it has subscribers, with this control as sender.
        /// </summary>
        public void OnSelectChanged(SearchOptionModel model)
        {
            if (SelectChanged != null)
            {
                SelectChanged(this, model);
            }
        }
    }
}
