/*
 * Runs a dialog that collects an activity name and summary for one grade and suggests existing
 * activities whose names contain the typed text. The constructor starts a background download of
 * the grade's activities. When that finishes, isLoaded is set on the UI thread. From then on, each
 * key-up in the name box starts a background filter that refills SimilarActivityList and opens or
 * closes the suggestion popup. Picking a suggestion copies its name and summary into the boxes. OK
 * requires a name, stores the trimmed texts in ActivityName and Summary, and ends the dialog with
 * DialogResult true.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.TeachPlan;
using Quabetor.Modules.TeachManage.ViewModels.TeachTheme;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Quabetor.Modules.TeachManage.Views.TeachPlan
{
    /// <summary>
    /// EditActivityWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditActivityWindow : Window
    {
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 活动简介
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// 年级Id
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// Written by the background load and read by the background filter. It stays null if the
        /// request returns null or a status other than 1, and then the filter does nothing.
        /// </summary>
        private List<WeekPlanlistModel> allActivityList;

        private ObservableCollection<WeekPlanlistModel> similarActivityList;
        /// <summary>
        /// 相似名称的活动列表
        /// </summary>
        public ObservableCollection<WeekPlanlistModel> SimilarActivityList
        {
            get
            {
                // Created once, so the instance bound as ItemsSource in the constructor is the
                // same one the filter later clears and refills.
                if (similarActivityList == null)
                {
                    similarActivityList = new ObservableCollection<WeekPlanlistModel>();
                }
                return similarActivityList;
            }
        }

        /// <summary>
        /// Set only after the load attempt has ended, so typing earlier never filters a list that
        /// is not there yet.
        /// </summary>
        private bool isLoaded;

        public EditActivityWindow(string gradeId)
        {
            InitializeComponent();
            GradeId = gradeId;

            btnOK.Click += (sender, e) =>
            {
                if (string.IsNullOrEmpty(txtName.Text))
                {
                    IxroVoMessageBox.Show(this, "请输入计划名称！");
                    return;
                }
                
                ActivityName = txtName.Text.Trim();
                Summary = txtNote.Text.Trim();
                // In WPF, setting DialogResult on a window shown with ShowDialog closes it and
                // returns this value to the caller.
                this.DialogResult = true;
            };

            btnClose.Click += BtnCancel_Click;

            txtName.KeyUp += TxtName_KeyUp;

            lsSimilarName.ItemsSource = SimilarActivityList;

            Init();
        }

        /// <summary>
        /// The chained constructor runs first, so the download has already started. Filling txtName
        /// here raises no KeyUp, so no suggestions appear until the user types.
        /// </summary>
        public EditActivityWindow(string gradeId,string name,string summary)
            : this(gradeId)
        {
            Title = "修改计划";
            txtName.Text = name;
            txtNote.Text = summary;
        }

        private void TxtName_KeyUp(object sender, KeyEventArgs e)
        {
            if (isLoaded && !string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                // The trimmed text becomes the search term that LoadSimilarActivityList reads when
                // its task runs.
                ActivityName = txtName.Text.Trim();
                Task.Factory.StartNew(LoadSimilarActivityList);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnUse_Click(object sender, RoutedEventArgs e)
        {
            // The clicked row button carries its activity model in Tag.
            var weekPlanlist = ((sender as Button).Tag as WeekPlanlistModel);
            txtName.Text = weekPlanlist.ActivityName;
            txtNote.Text = weekPlanlist.Summary;

            // Setting txtName.Text in code raises no KeyUp, so the popup stays closed after a
            // pick.
            popupName.IsOpen = false;
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        private void Init()
        {
            // The continuation runs whether the load finished or threw, so isLoaded becomes true
            // in either case.
            Task.Factory.StartNew(LoadAllActivityList).ContinueWith(t =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    isLoaded = true;
                }));
            });
        }

        /// <summary>
        /// 获取所有活动列表
        /// </summary>
        private void LoadAllActivityList()
        {
            var result = new GetActivityListForSelectHandler(ConfigBase.SchoolId, GradeId, string.Empty).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is turned into a string and then deserialized into the activity list.
                allActivityList = result.Data.ToString().ToObject<List<WeekPlanlistModel>>();
            }
        }

        /// <summary>
        /// 加载相似名称的活动列表
        /// </summary>
        private void LoadSimilarActivityList()
        {
            // With no loaded activities the method returns without touching the list or the popup.
            if (allActivityList != null && allActivityList.Count > 0)
            {
                // String.Contains is an ordinal, case-sensitive match, and names that are null or
                // empty are skipped. For example, the term "春" matches "春游" and "迎春".
                var tmp = allActivityList.Where(p => !string.IsNullOrEmpty(p.ActivityName) && p.ActivityName.Contains(ActivityName)).ToList();
                // The bound collection and the popup belong to the UI thread, so changes are
                // marshalled there.
                lsSimilarName.Dispatcher.Invoke(new Action(() =>
                {
                    SimilarActivityList.Clear();
                    if (tmp != null && tmp.Count > 0)
                    {
                        foreach (var item in tmp)
                        {
                            SimilarActivityList.Add(item);
                        }
                        // The popup opens only when at least one name matched; otherwise it is
                        // closed.
                        popupName.IsOpen = true;
                    }
                    else
                    {
                        popupName.IsOpen = false;
                    }
                }));
            }
        }
    }
}
