using System;

namespace Quabetor.Modules.SchoolDynamic.Models
{
    /// <summary>
    /// 画板页面显示位置
    /// </summary>
    public enum Locations
    {
        /// <summary>
        /// 置顶
        /// </summary>
        Top = 0,

        /// <summary>
        /// 置底
        /// </summary>
        Bottom,

        /// <summary>
        /// 左页
        /// </summary>
        Left,

        /// <summary>
        /// 右页
        /// </summary>
        Right
    }

    /// <summary>
    /// Combines a page's details with its optional comment and file fields in one flat model.
    /// </summary>
    public class OSPageModel
    {
        /// <summary>
        /// 页面ID
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// 页面名
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// 封面图
        /// </summary>
        public string CoverImg { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int IsComplete { get; set; }

        #region 评论

        /// <summary>
        /// 评论ID
        /// </summary>
        public string CommentId { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        public string CommentContent { get; set; }

        /// <summary>
        /// 评论音频路径
        /// </summary>
        public string CommentVoicePath { get; set; }

        /// <summary>
        /// 音频总时长
        /// </summary>
        public int VoiceSecond { get; set; }

        /// <summary>
        /// 评论人姓名
        /// </summary>
        public string CommentTeacherName { get; set; }

        /// <summary>
        /// 评论时间
        /// </summary>
        public DateTime AddDate { get; set; }
        #endregion

        /// <summary>
        /// 页面索引
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 页面位置
        /// </summary>
        public Locations Location { get; set; }

        #region 文件

        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件简介
        /// </summary>
        public string FileIntro { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件格式(1.图片 2.视频 3.音频)
        /// </summary>
        public int FileType { get; set; }

        /// <summary>
        /// 图片(或者视频的缩略图)
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// 是否优秀作品（2为优秀，1为非优秀作品）主要应用于亲子园园所端作品集优秀 作品集
        /// </summary>
        public int IsExcellent { get; set; }
        #endregion
    }
}
