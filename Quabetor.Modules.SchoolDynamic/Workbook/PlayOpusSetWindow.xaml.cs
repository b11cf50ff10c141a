/*
 * Window that plays works chosen in one of two ways, by workbook id or by school year and student.
 * Each constructor fills the view model that the XAML creates as DataContext and picks one of four
 * BrowserMode values from the source and the isExcellent flag.
 */
using Quabetor.Modules.SchoolDynamic.ViewModels.Workbook;
using System.Windows;

namespace Quabetor.Modules.SchoolDynamic.Workbook
{
    /// <summary>
    /// PlayOpusSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlayOpusSetWindow : Window
    {
        /// <summary>
        /// 播放作品集（isExcellent 时只播放其中的优秀作品）
        /// </summary>
        public PlayOpusSetWindow(string bookId, bool isExcellent)
        {
            InitializeComponent();
            PlayOpusSetWindowViewModel vm = (PlayOpusSetWindowViewModel)this.DataContext;
            // WorkbookInfo must already exist on a fresh view model, since only its BookId is set
            // here.
            vm.WorkbookInfo.BookId = bookId;
            vm.Mode = isExcellent ? BrowserMode.按作品集查看优秀 : BrowserMode.按作品集查看所有;
        }

        /// <summary>
        /// 播放学生在学年里的作品（isExcellent 时只播放优秀作品）
        /// </summary>
        public PlayOpusSetWindow(string yearId, string studentId, bool isExcellent)
        {
            InitializeComponent();
            PlayOpusSetWindowViewModel vm = (PlayOpusSetWindowViewModel)this.DataContext;
            // This overload leaves WorkbookInfo untouched; the year and the student together
            // select the works.
            vm.YearId = yearId;
            vm.StudentId = studentId;
            vm.Mode = isExcellent ? BrowserMode.按学生查看优秀 : BrowserMode.按学生查看所有;
        }
    }
}
