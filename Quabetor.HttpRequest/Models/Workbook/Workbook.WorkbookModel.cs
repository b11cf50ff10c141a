/*
 * Data classes for workbook statistics, detail and lists, plus the reply to one piece of a chunked
 * upload. WorkbookInfoModel nests a list of WorkbookFileModel items, and each file can carry a
 * WorkbookCommentModel. Only WorkbookStudentStatisticsModel notifies a bound view, and only for
 * ExcellentNum. FileResponseModel is what FileModel.Upload parses from each piece's reply to find
 * where the next piece starts.
 */
using System;
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.Workbook
{
    #region 作业统计
    /// <summary>
    /// A statistics row per class. AttendRate and CommentRate are ints, so they hold whole values
    /// only.
    /// </summary>
    public class WorkbookClassStatisticsModel
    {
        public string ClassId { get; set; }
        public string ClassName { get; set; }
        public string GradeName { get; set; }
        public int BookNum { get; set; }
        public int AttendRate { get; set; }
        public int CommentRate { get; set; }
        public int ClassOrderNum { get; set; }

        public int ExcellentNum { get; set; }
    }
    #endregion

    #region 作业详情-作业文件
    /// <summary>
    /// A teacher's comment on a file. It can hold text, a voice recording with its length in
    /// seconds, or both.
    /// </summary>
    public class WorkbookCommentModel
    {
        public string Id { get; set; }
        public string Content { get; set; }
        public string VoicePath { get; set; }
        public int VoiceSecond { get; set; }
        public string TeacherName { get; set; }
    }

    /// <summary>
    /// One submitted work file. FileType tells how FilePath and Thumbnail are meant to be read.
    /// </summary>
    public class WorkbookFileModel
    {
        public string FileId { get; set; }
        /// <summary>
        ///  0记录单 1 图片 2 视频 3 组合图片
        /// </summary>
        public int FileType { get; set; }
        public string FilePath { get; set; }
        public string Thumbnail { get; set; }
        public string FileIntro { get; set; }
        /// <summary>
        /// 拥有者
        /// </summary>
        public string StudentId { get; set; }
        public string StudentName { get; set; }
        public string StudentHeader { get; set; }
        /// <summary>
        /// 录制时间
        /// </summary>
        public DateTime AddDate { get; set; }
        public WorkbookCommentModel CommentInfo { get; set; }
        public string BookId { get; set; }
        public string BookName { get; set; }
        public string BookCoverImg { get; set; }
        public string ClassName { get; set; }
    }
    #endregion

    #region 作业详情信息
    /// <summary>
    /// BookType is a string holding one of the digits listed above, not an int, so comparisons must
    /// use text.
    /// </summary>
    public class WorkbookInfoModel
    {
        public string BookId { get; set; }
        public string BookName { get; set; }
        /// <summary>
        /// 1 作业本 2 预习录 3 复习录 4 课堂拍 5 神笔记
        /// </summary>
        public string BookType { get; set; }
        public string CoverImg { get; set; }
        public DateTime BookDate { get; set; }
        public string BookIntro { get; set; }
        public string TeacherName { get; set; }
        /// <summary>
        /// 已点评孩子数
        /// </summary>
        public int AttendNum { get; set; }
        public List<WorkbookFileModel> FileList { get; set; }
    }
    #endregion

    #region 作业列表
    public class WorkbookListModel
    {
        public string BookId { get; set; }
        public string BookName { get; set; }
        public string ClassName { get; set; }
        public string TypeName { get; set; }
        public int AttendNum { get; set; }
        public int ExcellentNum { get; set; }
        public int AttendRate { get; set; }
        public int CommentRate { get; set; }
        public string TeacherName { get; set; }
        public DateTime AddDate { get; set; }
    }
    #endregion

    #region 学生作品统计列表
    /// <summary>
    /// Only ExcellentNum raises PropertyChanged, so a view bound to this row updates only when that
    /// count changes.
    /// </summary>
    public class WorkbookStudentStatisticsModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public string StudentId { get; set; }
        public string StudentName { get; set; }
        public string ClassName { get; set; }
        public int FileNum { get; set; }
        private int excellentNum;
        public int ExcellentNum
        {
            get { return excellentNum; }
            set
            {
                excellentNum = value;
                this.RaisePropertyChanged("ExcellentNum");
            }
        }
        public string ExcellentType { get; set; }
        public int OrderNum { get; set; }
    }
    #endregion
}

namespace Quabetor.HttpRequest.Models.Upload
{
    #region 分片上传

    /// <summary>
    /// Reply to one uploaded piece, parsed by FileModel.Upload from HttpResponseModel.Data. That
    /// loop reads only StartOffset, as the offset of the next piece to send.
    /// </summary>
    public class FileResponseModel
    {
        /// <summary>
        /// 是否处理成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 分片处理完成后的下一次偏移量
        /// </summary>
        public int StartOffset { get; set; }

        /// <summary>
        /// 返回的错误消息
        /// </summary>
        public string Msg { get; set; }

        /// <summary>
        /// 如果是图片文件且处理成功的话,会返回 文件路径 + 名称 + 2个扩展名 如 6553786940355200721_0.png
        /// </summary>
        public string ThumbnailPath { get; set; }
    }

    #endregion
}
