/*
 * Shows one page of a work set; setting DataContext after InitializeComponent replaces any
 * DataContext the markup set.
 */
using Quabetor.Modules.SchoolDynamic.Models;
using System.Windows.Controls;

namespace Quabetor.Modules.SchoolDynamic.Workbook
{
    /// <summary>
    /// 作品集的一页：作品、简介与点评
    /// </summary>
    public partial class UCPage : UserControl
    {
        public UCPage(OSPageModel page)
        {
            InitializeComponent();
            this.DataContext = page;
        }
    }
}
