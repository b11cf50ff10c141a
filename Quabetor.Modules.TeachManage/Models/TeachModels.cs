using IxroVo.ShareLibrary.Models.TeachManage;
using GalaSoft.MvvmLight;
using GongSolutions.Wpf.DragDrop;
using Quabetor.HttpRequest.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// Only members marked [JsonProperty] are read or written by Json.NET, so the UI-only flags
    /// IsFirst and IsLast never reach or come from the server.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AppraiseModel : ViewModelBase
    {
        /// <summary>
        /// 评价项Id
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }
        /// <summary>
        /// 评价领域Id
        /// </summary>
        [JsonProperty]
        public string FieldId { get; set; }

        /// <summary>
        /// Each setter raises PropertyChanged with the property name as a string, and that string
        /// must match the property name exactly or bindings will not refresh after a rename.
        /// </summary>
        private string appraiseName;
        /// <summary>
        /// 评价项名称
        /// </summary>
        [JsonProperty]
        public string AppraiseName
        {
            get { return appraiseName; }
            set
            {
                appraiseName = value;
                RaisePropertyChanged("AppraiseName");
            }
        }

        /// <summary>
        /// A change is raised only when the whole list is replaced; adding or removing levels in
        /// the existing list does not notify the view.
        /// </summary>
        private List<AppraiseLevelModel> levelList;
        /// <summary>
        /// 评价等级列表
        /// </summary>
        [JsonProperty]
        public List<AppraiseLevelModel> LevelList
        {
            get { return levelList; }
            set
            {
                levelList = value;
                RaisePropertyChanged("LevelList");
            }
        }

        private List<GuideTargetModel> guideTargetList;
        /// <summary>
        /// 评价维度列表
        /// </summary>
        [JsonProperty]
        public List<GuideTargetModel> GuideTargetList
        {
            get { return guideTargetList; }
            set
            {
                guideTargetList = value;
                RaisePropertyChanged("GuideTargetList");
            }
        }

        /// <summary>
        /// 排序号
        /// </summary>
        [JsonProperty]
        public int OrderNum { get; set; }

        /// <summary>
        /// 使用次数
        /// </summary>
        [JsonProperty]
        public int UseTimes { get; set; }

        /// <summary>
        /// 评价项创建人
        /// </summary>
        [JsonProperty]
        public string AdderId { get; set; }

        /// <summary>
        /// Set by the view model from the item's position so the view can treat the ends of the
        /// list differently; it is not serialized, so it must be set again after every load.
        /// </summary>
        private bool isFirst;
        /// <summary>
        /// 标识第一个元素
        /// </summary>
        public bool IsFirst
        {
            get { return isFirst; }
            set
            {
                isFirst = value;
                RaisePropertyChanged("IsFirst");
            }
        }

        private bool isLast;
        /// <summary>
        /// 标识最后一个元素
        /// </summary>
        public bool IsLast
        {
            get { return isLast; }
            set
            {
                isLast = value;
                RaisePropertyChanged("IsLast");
            }
        }
    }

    /// <summary>
    /// 评价等级 Json模型
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AppraiseLevelModel : ViewModelBase
    {
        /// <summary>
        /// Under opt-in serialization this attribute is what makes Id part of the JSON; removing it
        /// drops the field silently.
        /// </summary>
        [JsonProperty]
        public string Id { get; set; }

        /// <summary>
        /// 评价等级越低，表现越好，1为最好
        /// </summary>
        private int level = 1;
        /// <summary>
        /// A new instance starts at level 1, the best level, until the server value or the user
        /// sets it.
        /// </summary>
        [JsonProperty]
        public int Level
        {
            get { return level; }
            set
            {
                level = value;
                RaisePropertyChanged("Level");
            }
        }

        private string levelName;
        [JsonProperty]
        public string LevelName
        {
            get { return levelName; }
            set
            {
                levelName = value;
                RaisePropertyChanged("LevelName");
            }
        }


        [JsonProperty]
        public int UseTimes { get; set; }

        [JsonProperty]
        public string LevelAlias { get; set; }


        /// <summary>
        /// 仅在界面上用于判断是否是新加的等级
        /// </summary>
        public bool IsNew { get; set; }
    }

    /// <summary>
    /// This derives from ObservableObject rather than ViewModelBase, but only IsSelected raises
    /// change notification; the mapped fields are plain properties.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AppraiseStatisticsModel: ObservableObject
    {
        /// <summary>
        /// 领域Id
        /// </summary>
        [JsonProperty(PropertyName = "FieldId")]
        public string FieldId { get; set; }

        /// <summary>
        /// 领域名称
        /// </summary>
        [JsonProperty(PropertyName = "FieldName")]
        public string FieldName { get; set; }

        /// <summary>
        /// 该领域所有统计项目
        /// </summary>
        [JsonProperty(PropertyName = "ItemList")]
        public List<ItemStatisticsModel> ItemList { get; set; }

        /// <summary>
        /// Selection is view state only and is not serialized, so it resets to false on every
        /// reload.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }

    /// <summary>
    /// 评价统计项
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemStatisticsModel
    {
        /// <summary>
        /// 领域Id
        /// </summary>
        [JsonProperty(PropertyName = "FieldId")]
        public string FieldId { get; set; }

        /// <summary>
        /// 统计项目编号
        /// </summary>
        [JsonProperty(PropertyName = "ItemId")]
        public string ItemId { get; set; }

        /// <summary>
        /// 统计项目名称
        /// </summary>
        [JsonProperty(PropertyName = "ItemName")]
        public string ItemName { get; set; }

        /// <summary>
        /// 等级统计列表
        /// </summary>
        [JsonProperty(PropertyName = "LevelList")]
        public List<LevelStatisticsModel> LevelList { get; set; }

        /// <summary>
        /// 统计列表
        /// </summary>
        public List<DicModel> ShowModeList { get; set; }


        /// <summary>
        /// Neither this nor ShowModeList carries [JsonProperty], so under opt-in serialization both
        /// stay null after deserialization until code fills them.
        /// </summary>
        public List<LevelPieModel> LevelGroupList { get; set; }
    }

    /// <summary>
    /// 等级统计，评价次数
    /// </summary>
    public class LevelPieModel
    {
        /// <summary>
        /// 等级名称
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 评价次数
        /// </summary>
        public double AppraiseCount { get; set; }
    }
    /// <summary>
    /// 等级统计，评价次数和评价日期
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LevelStatisticsModel
    {
        /// <summary>
        /// 评价项目编号
        /// </summary>
        [JsonProperty(PropertyName = "ItemId")]
        public string ItemId { get; set; }

        /// <summary>
        /// 评价结果编号
        /// </summary>
        [JsonProperty(PropertyName = "LevelId")]
        public string LevelId { get; set; }

        /// <summary>
        /// 等级名称
        /// </summary>
        [JsonProperty(PropertyName = "LevelName")]
        public string LevelName { get; set; }

        /// <summary>
        /// 评价日期
        /// </summary>
        [JsonProperty(PropertyName = "AppraiseDate")]
        public DateTime AppraiseDate { get; set; }

        /// <summary>
        /// 评价次数
        /// </summary>
        [JsonProperty(PropertyName = "AppraiseCount")]
        public int AppraiseCount { get; set; }

        /// <summary>
        /// 本页面使用，评价比例
        /// </summary>
        public double AppraiseRate { get; set; }
    }


    /// <summary>
    /// This type has no JsonObject attribute, so Json.NET uses its default rules and writes every
    /// public property, including those left null or zero.
    /// </summary>
    public class AddPlanHistoryModel
    {
        /// <summary>
        /// 历史记录ID（若传空则新增一条历史记录，修改活动方案版本的内容）
        /// </summary>
        public string HistoryId { get; set; }
        /// <summary>
        /// 活动方案版本ID
        /// </summary>
        public string PlanVersionId { get; set; }
        /// <summary>
        /// 存储类型（1美美教案并审核；2活动方案版本历史保存并审核）
        /// </summary>
        public int OrderNum { get; set; }
        /// <summary>
        /// 活动方案版本内容（Html内容）
        /// </summary>
        public string PlanContent { get; set; }
        /// <summary>
        /// 审核状态（1通过2否决）
        /// </summary>
        public int CurrentStatus{ get; set; }
        /// <summary>
        /// 审核人（传教师Id）
        /// </summary>
        public string VerifyBy { get; set; }
        /// <summary>
        /// 审核原因
        /// </summary>
        public string VerifyReason { get; set; }
        /// <summary>
        /// 审核图片（审核图片地址，审核图片已经上传相应服务器了）
        /// </summary>
        public string VerifyImage{ get; set; }
        /// <summary>
        /// 封面图片（保存活动方案版本，提交审核时需要的封面）
        /// </summary>
        public string CoverImg{ get; set; }
        /// <summary>
        /// 简介（保存活动方案版本，提交审核时需要的封面）
        /// </summary>
        public string Summary { get; set; }
    }

    /// <summary>
    /// 教学计划集列表模型
    /// </summary>
    public class PlanVersionModel
    {
        /// <summary>
        /// 活动计划Id
        /// </summary>
        public string ActivityPlanId { get; set; }
        /// <summary>
        /// 活动计划名称
        /// </summary>
        public string ActivityPlanName { get; set; }
        /// <summary>
        /// 版本所属教师
        /// </summary>
        public string AuthorName { get; set; }
        /// <summary>
        /// 版本创建时间
        /// </summary>
        public string AddTime { get; set; }
        /// <summary>
        /// 版本Id
        /// </summary>
        public string PlanVersionId { get; set; }
        /// <summary>
        /// 所属班级
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 分数
        /// </summary>
        public double Score { get; set; }
        /// <summary>
        /// 版本所属教师的Id
        /// </summary>
        public string PlanVersionAdderId { get; set; }
    }

    /// <summary>
    /// 记录列表
    /// </summary>
    public class RecordlistModel : ObservableObject
    {
        /// <summary>
        /// 活动记录Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 活动计划Id
        /// </summary>
        public string ActivityId { get; set; }

        /// <summary>
        /// 活动名
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 活动描述
        /// </summary>
        public string Intro { get; set; }
        /// <summary>
        /// 发布人Id
        /// </summary>
        public string SenderId { get; set; }

        /// <summary>
        /// 发布人名字
        /// </summary>
        public string SenderName { get; set; }
        /// <summary>
        /// 发布人头像
        /// </summary>
        public string SenderPhoto { get; set; }
        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 活动照片列表
        /// </summary>
        public List<PubPhotoModel> PhotoList { get; set; }

        /// <summary>
        /// 活动视频列表
        /// </summary>
        public List<PubVideoModel> VideoList { get; set; }

        /// <summary>
        /// 评价学员数
        /// </summary>
        public int AppraiseStudentNum { get; set; }

        /// <summary>
        /// 评价学员头像列表
        /// </summary>
        public List<string> AppraiseStudentPhotoList { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// 标签列表
        /// </summary>
        public List<string> TagList { get; set; }

        /// <summary>
        /// 评论数
        /// </summary>
        public int CommentNum { get; set; }

        /// <summary>
        /// 是否管理
        /// </summary>
        public int IsManage { get; set; }

        /// <summary>
        /// 是否点赞
        /// </summary>
        public int IsPraise { get; set; }

        /// <summary>
        /// 点赞数
        /// </summary>
        public int PraiseCount { get; set; }
        /// <summary>
        /// 点赞用户列表
        /// </summary>
        public List<string> PraiseUserNameList { get; set; }

        /// <summary>
        /// 班级Id
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// The view gets this display text only through this setter, so it must be set whenever the
        /// count it describes changes.
        /// </summary>
        private string appraiseCountStr;
        /// <summary>
        /// 评价次数文字描述
        /// </summary>
        public string AppraiseCountStr
        {
            get
            {
                return appraiseCountStr;
            }
            set
            {
                appraiseCountStr = value;
                RaisePropertyChanged("AppraiseCountStr");
            }
        }

        /// <summary>
        /// The list is created on first read and has no setter, so it is never null and bindings
        /// always see the same instance; it must be cleared and refilled in place, never replaced.
        /// </summary>
        private ObservableCollection<PubPhotoModel> showPhotoList;
        /// <summary>
        /// 移动端展示图片列表
        /// </summary>
        public ObservableCollection<PubPhotoModel> ShowPhotoList
        {
            get
            {
                if (showPhotoList == null)
                {
                    showPhotoList = new ObservableCollection<PubPhotoModel>();
                }

                return showPhotoList;
            }
        }

        /// <summary>
        /// Paired with IsShowRemainPhotoCount; each raises its own change, so the view updates only
        /// if both are set.
        /// </summary>
        private int remainPhotoCount;
        /// <summary>
        /// 剩余图片数
        /// </summary>
        public int RemainPhotoCount
        {
            get
            {
                return remainPhotoCount;
            }
            set
            {
                remainPhotoCount = value;
                RaisePropertyChanged("RemainPhotoCount");
            }
        }

        private bool isShowRemainPhotoCount;
        /// <summary>
        /// 是否显示剩余图片数
        /// </summary>
        public bool IsShowRemainPhotoCount
        {
            get
            {
                return isShowRemainPhotoCount;
            }
            set
            {
                isShowRemainPhotoCount = value;
                RaisePropertyChanged("IsShowRemainPhotoCount");
            }
        }
    }

    /// <summary>
    /// 发表分数模型
    /// </summary>
    public class AddScoreModel
    {
        /// <summary>
        /// Ids and content are sent as plain properties with no change notification, so this type
        /// is meant to be filled once and then sent.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string CommentContent { get; set; }
        /// <summary>
        /// 分数
        /// </summary>
        public int Score { get; set; }
        /// <summary>
        /// 图片（上传返回的图片路径）
        /// </summary>
        public string CommentImage { get; set; }
        /// <summary>
        /// 发表添加者
        /// </summary>
        public string AdderId { get; set; }
        /// <summary>
        /// 对象Id（活动方案Id/文章Id）
        /// </summary>
        public string ObjectId { get; set; }
    }

    /// <summary>
    /// Only CommentContent and Score notify the view; changing the other properties after binding
    /// does not refresh the display.
    /// </summary>
    public class PlanVersionScoreModel : ObservableObject
    {
        /// <summary>
        /// 评分Id
        /// </summary>
        public string ScoreId { get; set; }
        /// <summary>
        /// 评分内容
        /// </summary>
        private string commentContent;
        public string CommentContent
        {
            get { return commentContent; }
            set
            {
                commentContent = value;
                RaisePropertyChanged("CommentContent");
            }
        }
        /// <summary>
        /// 评分值
        /// </summary>
        private int score;
        public int Score
        {
            get { return score; }
            set
            {
                score = value;
                RaisePropertyChanged("Score");
            }
        }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string CommentImage { get; set; }
        /// <summary>
        /// 评分创建者Id
        /// </summary>
        public string AdderId { get; set; }
        /// <summary>
        /// 评分人
        /// </summary>
        public string TeacherName { get; set; }
        /// <summary>
        /// 评分人头像
        /// </summary>
        public string HeadPhoto { get; set; }
        /// <summary>
        /// 是否是自己
        /// </summary>
        public int IsSelf { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime AddTime { get; set; }

    }
    /// <summary>
    /// Same shape as PlanVersionScoreModel but a separate type, so a change to one must be repeated
    /// in the other by hand.
    /// </summary>
    public class ArticleScoreModel : ObservableObject
    {
        /// <summary>
        /// 评分Id
        /// </summary>
        public string ScoreId { get; set; }
        /// <summary>
        /// 评分内容
        /// </summary>
        private string commentContent;
        public string CommentContent
        {
            get { return commentContent; }
            set
            {
                commentContent = value;
                RaisePropertyChanged("CommentContent");
            }
        }
        /// <summary>
        /// 评分值
        /// </summary>
        private int score;
        public int Score
        {
            get { return score; }
            set
            {
                score = value;
                RaisePropertyChanged("Score");
            }
        }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string CommentImage { get; set; }
        /// <summary>
        /// 评分创建者Id
        /// </summary>
        public string AdderId { get; set; }
        /// <summary>
        /// 评分人
        /// </summary>
        public string TeacherName { get; set; }
        /// <summary>
        /// 评分人头像
        /// </summary>
        public string HeadPhoto { get; set; }
        /// <summary>
        /// 是否是自己
        /// </summary>
        public int IsSelf { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime AddTime { get; set; }
    }


    /// <summary>
    /// 学生评价详情模型
    /// </summary>
    public class StudentAppraiseDetailModel
    {
        /// <summary>
        /// 学生名称
        /// </summary>
        public string StudentName { get; set; }

        /// <summary>
        /// 学生头像
        /// </summary>
        public string HeadPhoto { get; set; }

        /// <summary>
        /// May be null when the response carries no field list, so readers should check before
        /// iterating.
        /// </summary>
        public List<FieldModel> FieldList { get; set; }
    }

    /// <summary>
    /// 领域评价明细
    /// </summary>
    public class FieldModel
    {
        /// <summary>
        /// 领域名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 评价项列表
        /// </summary>
        public List<AppraiseItemModel> AppraiseItemList { get; set; }
    }

    /// <summary>
    /// 评价项评价明细
    /// </summary>
    public class AppraiseItemModel
    {
        /// <summary>
        /// 评价项名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 评价次数
        /// </summary>
        public int AppraiseTimes { get; set; }

        /// <summary>
        /// 等级编号
        /// </summary>
        public int LevelNum { get; set; }

        /// <summary>
        /// 等级描述
        /// </summary>
        public string LevelDes { get; set; }
    }

    /// <summary>
    /// 年级角色列表
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TeacherListModel:ObservableObject
    {
        /// <summary>
        /// 教师唯一编号
        /// </summary>
        [JsonProperty]
        public string TeacherId { get; set; }

        /// <summary>
        /// 教师姓名
        /// </summary>
        [JsonProperty]
        public string TeacherName { get; set; }

        /// <summary>
        /// 教师头像
        /// </summary>
        [JsonProperty]
        public string HeadPhoto { get; set; }

        /// <summary>
        /// 教师电话
        /// </summary>
        [JsonProperty]
        public string Phone { get; set; }

        /// <summary>
        /// 教师部门班级标识名
        /// </summary>

        [JsonProperty]
        public string DepartmentClassName { get; set; }

        /// <summary>
        /// 班级角色级别，数值越小越大
        /// </summary>
        [JsonProperty]
        public int GradeLevel { get; set; }

        /// <summary>
        /// Selection is UI state and is left out of the JSON because of opt-in serialization.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }

    /// <summary>
    /// GradeLevel uses the same scale as TeacherListModel.GradeLevel, where a smaller number means
    /// a higher role.
    /// </summary>
    public class GradeRoleModel:ObservableObject
    {
        /// <summary>
        /// 班级角色级别
        /// </summary>
        public int GradeLevel { get; set; }

        /// <summary>
        /// 角色名
        /// </summary>
        public string GradeRoleName { get; set; }

        /// <summary>
        /// 本页面头像列表
        /// </summary>
        private List<TeacherListModel> memberList = new List<TeacherListModel>();

        /// <summary>
        /// The field starts as an empty list so the view can bind before data arrives, but the
        /// setter accepts null and would replace it.
        /// </summary>
        public List<TeacherListModel> MemberList
        {
            get
            {
                return memberList;
            }
            set
            {
                memberList = value;
                RaisePropertyChanged("MemberList");
            }
        }
    }
    /// <summary>
    /// 管理角色列表响应模型
    /// </summary>
    public class ActivityPlanRoleModel
    {
        /// <summary>
        /// 活动责任人列表
        /// </summary>
        public List<TeacherListModel> ManagerList { get; set; }

        /// <summary>
        /// 班级角色组列表
        /// </summary>
        public List<GradeRoleModel> GradeRoleList { get; set; }
    }

    /// <summary>
    /// 教案记录列表Json模型
    /// </summary>
    public class TeachNoteModel : ObservableObject
    {
        /// <summary>
        /// These plain properties raise no change, so the view shows their values only as they were
        /// when bound.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        public string ClassId { get; set; }
        public string ClassName { get; set; }
        public string TeacherId { get; set; }
        public string TeacherName { get; set; }
        public DateTime AddDate { get; set; }
        public DateTime ActivityDate { get; set; }

        private int commentNum;
        public int CommentNum
        {
            get { return commentNum; }
            set
            {
                commentNum = value;
                // The lambda form of RaisePropertyChanged takes the name from the expression, so
                // it stays correct if the property is renamed.
                RaisePropertyChanged(() => CommentNum);
            }
        }

        private string note;
        /// <summary>
        /// This setter raises no change, so a new Note is not pushed to a view already bound to it.
        /// </summary>
        public string Note
        {
            get { return note; }
            set
            {
                note = value;
            }
        }

        public string MyCommentId { get; set; }

        /// <summary>
        /// Score is a double while MyScore is an int; the two hold different kinds of value and are
        /// not interchangeable.
        /// </summary>
        private double score;
        public double Score
        {
            get { return score; }
            set
            {
                score = value;
                RaisePropertyChanged(() => Score);
            }
        }

        private int myScore;
        public int MyScore
        {
            get { return myScore; }
            set
            {
                myScore = value;
                RaisePropertyChanged(() => MyScore);
            }
        }

        private string myComment;
        public string MyComment
        {
            get { return myComment; }
            set
            {
                myComment = value;
                RaisePropertyChanged(() => MyComment);
            }
        }

        /// <summary>
        /// Raises a change so the view can toggle the comment display for this record without
        /// rebuilding the list.
        /// </summary>
        private bool isComment;
        /// <summary>
        /// 用于区分评价者并展示评价（评价列表）
        /// </summary>
        public bool IsComment
        {
            get { return isComment; }
            set
            {
                isComment = value;
                RaisePropertyChanged(() => IsComment);
            }
        }
    }

    /// <summary>
    /// 目标达成情况模型
    /// </summary>
    public class TargetStatusModel
    {
        /// <summary>
        /// 活动目标
        /// </summary>
        public GoalModel ActivityGoal { get; set; }

        /// <summary>
        /// 该目标对应的教案ID
        /// </summary>
        public string TeachNoteId { get; set; }
        
        /// <summary>
        /// 完全达成的学生人数
        /// </summary>
        public int ComplatedNum { get; set; }

        /// <summary>
        /// 完全达成的学生列表
        /// </summary>
        public List<DicModel> ComplatedStudentList { get; set; }

        /// <summary>
        /// 部分达成的学生列表
        /// </summary>
        public List<DicModel> PartCompatedStudentList { get; set; }
    }

    /// <summary>
    /// 教学周模型
    /// </summary>
    public class TeachWeekListModel
    {
        /// <summary>
        /// 教学周Id
        /// </summary>
        public string WeekId { get; set; }

        /// <summary>
        /// 教学周名称
        /// </summary>
        public string WeekName { get; set; }

        /// <summary>
        /// 周开始日期
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 周结束日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 是否当前周
        /// </summary>
        public bool IsCurrent { get; set; }

        /// <summary>
        /// 学年Id
        /// </summary>
        public string YearId { get; set; }

        /// <summary>
        /// 学年名
        /// </summary>
        public string YearName { get; set; }

        /// <summary>
        /// 学期Id
        /// </summary>
        public string SemesterId { get; set; }

        /// <summary>
        /// 学期名
        /// </summary>
        public string SemesterName { get; set; }
    }

    /// <summary>
    /// 文教主题模块
    /// </summary>
    public class ThemeInfoModel
    {
        /// <summary>
        /// 当前主题Id
        /// </summary>
        public string ThemeId { get; set; }

        /// <summary>
        /// 当前主题名
        /// </summary>
        public string ThemeName { get; set; }

        /// <summary>
        /// 文教内容
        /// </summary>
        public string ThemeContent { get; set; }

        /// <summary>
        /// 文教创建者
        /// </summary>
        public string AdderId { get; set; }

        /// <summary>
        /// 作者名
        /// </summary>
        public string AutherName { get; set; }

        /// <summary>
        /// 作者头像
        /// </summary>
        public string AutherHeadPhoto { get; set; }

        /// <summary>
        /// 是否对家长可见
        /// </summary>
        public int IsPublic { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 浏览次数
        /// </summary>
        public int ViewCount { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public List<FileModel> FileList { get; set; }

        /// <summary>
        /// 是否管理
        /// </summary>
        public int CanManage { get; set; }
    }

    /// <summary>
    /// 课题列表模型
    /// </summary>
    public class ThemeListModel
    {
        /// <summary>
        /// 课题对象Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 课题名
        /// </summary>
        public string ThemeName { get; set; }

        /// <summary>
        /// 所属班级
        /// </summary>
        public string GradeName { get; set; }

        /// <summary>
        /// 添加日期
        /// </summary>
        public DateTime AddDate { get; set; }

        /// <summary>
        /// 添加人
        /// </summary>
        public string AutherName { get; set; }
    }

    /// <summary>
    /// 课题分页模型
    /// </summary>
    public class PageThemeListModel: PageDataModel
    {
        /// <summary>
        /// 课程列表
        /// </summary>
        public List<ThemeListModel> ThemeList { get; set; }
    }
}
