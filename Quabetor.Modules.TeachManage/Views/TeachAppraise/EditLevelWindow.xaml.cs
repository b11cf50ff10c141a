/*
 * Runs a modal dialog for one appraisal item whose name, level rows and selected guide targets
 * live in EditLevelWindowViewModel. On OK the window checks them and copies a filtered snapshot
 * into its public properties for the caller; AppraiseId is only stored from the constructor.
 */
using IxroVo.ControlLibrary;
using IxroVo.ShareLibrary;
using IxroVo.ShareLibrary.Models.TeachManage;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Models;
using Quabetor.Modules.TeachManage.ViewModels.TeachAppraise;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quabetor.Modules.TeachManage.Views.TeachAppraise
{
    /// <summary>
    /// EditLevelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditLevelWindow
    {
        private EditLevelWindowViewModel vm;

        public string AppraiseId { get; set; }
        public string AppraiseName { get; set; }
        public List<AppraiseLevelModel> LevelList { get; set; }
        public List<GuideTargetModel> GuideTargetList { get; set; }

        public EditLevelWindow()
        {
            InitializeComponent();
            // as gives null if DataContext is not this view model, and BtnOK_Click dereferences vm
            // without a check, so the XAML must supply it.
            vm = this.DataContext as EditLevelWindowViewModel;

            btnClose.Click += BtnClose_Click;
            btnOK.Click += BtnOK_Click;
        }

        public EditLevelWindow(string id)
            : this()
        {
            AppraiseId = id;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(vm.AppraiseName))
            {
                IxroVoMessageBox.Show(this, "请输入评价项！");
                return;
            }
            // All returns true for an empty LevelList too, so having no rows at all also shows
            // this message.
            if (vm.LevelList.All(p => string.IsNullOrWhiteSpace(p.LevelName)))
            {
                IxroVoMessageBox.Show(this, "请至少填写一个级别！");
                return;
            }
            this.AppraiseName = vm.AppraiseName.Trim();
            // Blank rows are dropped rather than rejected: rows named "A", "" and "B" give a
            // two-item list. ToList builds new lists, so adding or removing rows in the view model
            // afterwards leaves these unchanged.
            this.LevelList = vm.LevelList.Where(p => !string.IsNullOrWhiteSpace(p.LevelName)).ToList();
            this.GuideTargetList = vm.SelectedGuideTargets.ToList();
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
