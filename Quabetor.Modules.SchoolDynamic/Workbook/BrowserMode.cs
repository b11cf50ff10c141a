/*
 * Defines four browsing modes numbered 0 to 3, each tagged with a Description attribute string.
 */
using System.ComponentModel;

namespace Quabetor.Modules.SchoolDynamic.Workbook
{
    public enum BrowserMode
    {
        [Description("AllByPhotoAlbumMode")]
        按作品集查看所有 = 0,
        [Description("AllExcellentByPhotoAlbumMode")]
        按作品集查看优秀 = 1,
        [Description("AllByUserMode")]
        按学生查看所有 = 2,
        [Description("AllExcellentByUserMode")]
        按学生查看优秀 = 3
    }
}
