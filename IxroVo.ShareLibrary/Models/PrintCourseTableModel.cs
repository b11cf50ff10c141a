/*
 * One printable course-table row: a period label and one course string per weekday, which
 * CourseTableReport maps in that order to its columns.
 */
namespace IxroVo.ShareLibrary.Models
{
    /// <summary>
    /// 课程表打印的一行：时间段（上午、下午）及周一至周五的课程名称
    /// </summary>
    public class PrintCourseTableModel
    {
        public string Period { get; set; }
        public string Monday { get; set; }
        public string Tuesday { get; set; }
        public string Wednesday { get; set; }
        public string Thursday { get; set; }
        public string Friday { get; set; }
    }
}
