/*
 * Models for teaching week plans. They cover request shapes for adding a week, adding an activity
 * to a week and verifying a class's week, plus a week summary with its goals, activity types and
 * activities. ActivityTypeModel owns eight DayPlanModel cells: one whole-week cell and one per
 * weekday. SetDayPlan stamps those cells with the type's Id and, for non-merged types, with
 * consecutive dates from a start date. It then calls ResetDayPlan, which clears the cells and
 * sorts a WeekActivityListModel list into them by each item's IsWholeWeek flag and the DayOfWeek
 * of its ActivityDate.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IxroVo.ShareLibrary.Models.TeachManage
{
    /// <summary>
    /// Plain request data with no notification or logic. ActivityTypeList and GoalList stay null
    /// until assigned.
    /// </summary>
    public class AddTeachWeekModel
    {
        // 周主键
        public string Id { get; set; }

        /// <summary>
        /// 周名称
        /// </summary>
        public string WeekName { get; set; }

        /// <summary>
        /// 学校ID
        /// </summary>
        public string SchoolId { get; set; }

        /// <summary>
        /// 学期ID
        /// </summary>
        public string SemesterId { get; set; }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 排序编号
        /// </summary>
        public int OrderNum { get; set; }

        /// <summary>
        /// 活动类型数组
        /// </summary>
        public List<ActivityTypeModel> ActivityTypeList { get; set; }

        // 周主题ID
        public string ThemeId { get; set; }

        /// <summary>
        /// 目标数组
        /// </summary>
        public List<GoalModel> GoalList { get; set; }

         // 教师
        public string TeacherId { get; set; }



    }

    /// <summary>
    /// Only Status raises PropertyChanged. The other members are plain, so changes to them show up
    /// only when a binding reads them again.
    /// </summary>
    public class TeachWeekInfoModel : ObservableObject
    {
        // 周主键
        public string Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string ThemeId { get; set; }

        public string ThemeName { get; set; }

        public int OrderNum { get; set; }

        /// <summary>
        /// 是否已经被制作（给班级用的：0-未被制作，9-制作中，1-已经被制作）
        /// </summary>
        private int status;

        /// <summary>
        /// Raising on set lets a bound status view change as soon as the value is updated, without
        /// reloading the week.
        /// </summary>
        public int Status
        {
            get { return status; }
            set
            {
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// 班级周状态
        /// </summary>
        public int GradeClassWeekStatus { get; set; }

        /// <summary>
        /// 目标列表
        /// </summary>
        public List<GoalModel> GoalList { get; set; }

        /// <summary>
        /// 活动类型列表
        /// </summary>
        public List<ActivityTypeModel> ActivityTypeList { get; set; }

        /// <summary>
        /// 周活动列表（用于更新）
        /// </summary>
        public List<WeekActivityListModel> ActivityList { get; set; }
    }

    /// <summary>
    /// Plain request data. Nothing here derives ActivityDate or ties IsWholeWeek to the date;
    /// callers fill every field.
    /// </summary>
    public class AddPlanToWeekModel
    {
        /// <summary>
        /// 活动Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 描述（如明日扬帆校园漫游）
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 形式（早上活动）
        /// </summary>
        public string ActivityTypeId { get; set; }
        /// <summary>
        /// 活动时间（执行时间）
        /// </summary>
        public DateTime ActivityDate { get; set; }
        /// <summary>
        /// 活动介绍（计划目标内容）
        /// </summary>
        public string Intro { get; set; }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string ClassId { get; set; }
        /// <summary>
        /// 录入人
        /// </summary>
        public string AdderId { get; set; }

        /// <summary>
        /// 周ID 
        /// </summary>
        public string WeekId { get; set; }

        /// <summary>
        /// 年级ID
        /// </summary>
        public string GradeId { get; set; }

        /// <summary>
        /// 上次修改人
        /// </summary>
        public string LastModifier { get; set; }

        /// <summary>
        /// 是否是全周（早上、下午统一活动）
        /// </summary>
        public bool IsWholeWeek { get; set; }

        /// <summary>
        /// 课件ID
        /// </summary>
        public string CoursewareId { get; set; }
    }


    /// <summary>
    /// Three string IDs and no logic; all default to null.
    /// </summary>
    public class VerifyWeekModel
    {
        /// <summary>
        /// 主周主键
        /// </summary>
        public string WeekPlanId { get; set; }

        /// <summary>
        /// 班级ID
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// 审核老师ID
        /// </summary>
        public string VerifierId { get; set; }



    }


    /// <summary>
    /// 周计划活动数据
    /// </summary>
    public class WeekActivityListModel : ObservableObject
    {
        /// <summary>
        /// 周活动表主键
        /// </summary>
        public string WeekActivityId { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        private string activityName;

        /// <summary>
        /// Only the name notifies. ActivityDate and IsWholeWeek are plain, yet ResetDayPlan reads
        /// exactly those two to choose a cell, so a change to them takes effect only on the next
        /// reset.
        /// </summary>
        public string ActivityName
        {
            get { return activityName; }
            set
            {
                activityName = value;
                RaisePropertyChanged("ActivityName");
            }
        }

        /// <summary>
        /// 周ID
        /// </summary>
        public string WeekId { get; set; }

        /// <summary>
        /// 活动类型ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 活动日期
        /// </summary>
        public DateTime ActivityDate { get; set; }

        /// <summary>
        /// 是否关联课件（0-没有，1-有）
        /// </summary>
        public int HasCourseware { get; set; }

        /// <summary>
        /// 是否为全周
        /// </summary>
        public bool IsWholeWeek { get; set; }
    }

    /// <summary>
    /// Opt-in JSON persists Id, WeekId, TypeName, StartTime, EndTime, IsMerge, TimePeriod and
    /// FieldList. The eight DayPlanModel cells are not serialized; each new instance starts with
    /// empty cells and fills them through SetDayPlan.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActivityTypeModel : ViewModelBase
    {
        [JsonProperty]
        public string Id { get; set; }

        [JsonProperty]
        public string WeekId { get; set; }

        private string typeName;

        [JsonProperty]
        public string TypeName
        {
            get { return typeName; }
            set
            {
                typeName = value;
                RaisePropertyChanged("TypeName");
            }
        }

        private string startTime;


        /// <summary>
        /// 时间段开始时间
        /// </summary>
        [JsonProperty]
        public string StartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// Plain auto-property. Unlike StartTime, it raises no PropertyChanged when changed.
        /// </summary>
        [JsonProperty]
        public string EndTime { get; set; }


        /// <summary>
        /// 是否合并用于周计划（0-不是，1-是）
        /// </summary>
        [JsonProperty]
        public int IsMerge { get; set; }

        /// <summary>
        /// 时间段（1-上午、2-下午 3-其他）
        /// </summary>
        [JsonProperty]
       public int TimePeriod { get; set; }

        /// <summary>
        /// 评价表字段列表
        /// </summary>
        private List<AppraiseFieldModel> fieldList;
        
        /// <summary>
        /// Replacing the list notifies bindings; adding to or removing from it does not.
        /// </summary>
        [JsonProperty]
        public List<AppraiseFieldModel> FieldList
        {
            get { return fieldList; }
            set
            {
                fieldList = value;
                RaisePropertyChanged("FieldList");
            }
        }

        /// <summary>
        /// 全周计划
        /// </summary>
        DayPlanModel wholeWeek = new DayPlanModel(true);

        /// <summary>
        /// The whole-week cell is built with true and every day cell with false. Setters swap cells
        /// without notification, so bindings keep pointing at the old cell.
        /// </summary>
        public DayPlanModel WholeWeek
        {
            get { return wholeWeek; }
            set { wholeWeek = value; }
        }

        DayPlanModel monday = new DayPlanModel(false);

        public DayPlanModel Monday
        {
            get { return monday; }
            set { monday = value; }
        }

        
        DayPlanModel tuesday = new DayPlanModel(false);

        public DayPlanModel Tuesday
        {
            get { return tuesday; }
            set { tuesday = value; }
        }

        
        DayPlanModel wednesday = new DayPlanModel(false);

        public DayPlanModel Wednesday
        {
            get { return wednesday; }
            set { wednesday = value; }
        }

        
        DayPlanModel thursday = new DayPlanModel(false);

        public DayPlanModel Thursday
        {
            get { return thursday; }
            set { thursday = value; }
        }
        
        DayPlanModel friday = new DayPlanModel(false);

        public DayPlanModel Friday
        {
            get { return friday; }
            set { friday = value; }
        }

        
        DayPlanModel saturday = new DayPlanModel(false);

        public DayPlanModel Saturday
        {
            get { return saturday; }
            set { saturday = value; }
        }

        
        DayPlanModel sunday = new DayPlanModel(false);

        public DayPlanModel Sunday
        {
            get { return sunday; }
            set { sunday = value; }
        }

        /// <summary>
        /// 设置每天的数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="startDate"></param>
        public void SetDayPlan(List<WeekActivityListModel> list, DateTime startDate)
        {
            // With IsMerge 1, only the whole-week cell is stamped and the day cells keep their
            // earlier TypeId and Date. Otherwise, only the seven day cells are stamped.
            if (IsMerge == 1)
            {
                WholeWeek.TypeId = Id;
                // DateTime.MinValue marks a cell that stands for the whole week rather than one
                // day.
                WholeWeek.Date = DateTime.MinValue;
            }
            else
            {
                Monday.TypeId = Id;
                Tuesday.TypeId = Id;
                Wednesday.TypeId = Id;
                Thursday.TypeId = Id;
                Friday.TypeId = Id;
                Saturday.TypeId = Id;
                Sunday.TypeId = Id;

                // Dates are offsets from startDate, while ResetDayPlan places items by weekday.
                // The two agree only when startDate is a Monday. For example, starting on a
                // Wednesday gives the Monday cell a Wednesday date, yet it still collects Monday
                // activities.
                Monday.Date = startDate;
                Tuesday.Date = startDate.AddDays(1);
                Wednesday.Date = startDate.AddDays(2);
                Thursday.Date = startDate.AddDays(3);
                Friday.Date = startDate.AddDays(4);
                Saturday.Date = startDate.AddDays(5);
                Sunday.Date = startDate.AddDays(6);
            }
           
            // Stamping comes first, so the cells already carry their type and dates when the
            // activities arrive.
            ResetDayPlan(list);
        }

        /// <summary>
        /// 重置每天的活动列表
        /// </summary>
        /// <param name="list"></param>
        public void ResetDayPlan(List<WeekActivityListModel> list)
        {
            // Clears only the cells that match IsMerge: the whole-week cell when merged, the seven
            // day cells otherwise.
            if (IsMerge == 1)
            {
                WholeWeek.ActivityList.Clear();
            }
            else
            {
                //清空数据
                Monday.ActivityList.Clear();
                Tuesday.ActivityList.Clear();
                Wednesday.ActivityList.Clear();
                Thursday.ActivityList.Clear();
                Friday.ActivityList.Clear();
                Saturday.ActivityList.Clear();
                Sunday.ActivityList.Clear();
            }


            // A null or empty list leaves the cleared cells empty. Placement below goes by each
            // item's own IsWholeWeek flag, not by IsMerge. With IsMerge 1, a day item therefore
            // goes into a day cell that was not cleared above.
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.IsWholeWeek)
                    {
                        // Items are added by reference, so the cell and the caller's list share
                        // the same WeekActivityListModel objects.
                        WholeWeek.ActivityList.Add(item);
                    }
                    else
                    {
                        // Only the weekday counts, not whether the date falls within this week. An
                        // activity dated a week later still lands in its weekday's cell.
                        var date = item.ActivityDate;
                        switch (date.DayOfWeek)
                        {
                            case DayOfWeek.Sunday:
                                {
                                    Sunday.ActivityList.Add(item);
                                }
                                break;
                            case DayOfWeek.Monday:
                                {
                                    Monday.ActivityList.Add(item);
                                }
                                break;
                            case DayOfWeek.Tuesday:
                                {
                                    Tuesday.ActivityList.Add(item);
                                }
                                break;
                            case DayOfWeek.Wednesday:
                                {
                                    Wednesday.ActivityList.Add(item);
                                }
                                break;
                            case DayOfWeek.Thursday:
                                {
                                    Thursday.ActivityList.Add(item);
                                }
                                break;
                            case DayOfWeek.Friday:
                                {
                                    Friday.ActivityList.Add(item);
                                }
                                break;
                            case DayOfWeek.Saturday:
                                {
                                    Saturday.ActivityList.Add(item);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// One cell of an activity type's week grid. It holds the activities for one day, or for the
    /// whole week, along with the type's ID and the cell's date.
    /// </summary>
    public class DayPlanModel
    {
        public DayPlanModel(bool isWholeWeek)
        {
            // Fixed when ActivityTypeModel builds its cells: true for the whole-week cell, false
            // for the seven day cells. The property can still be set later.
            this.IsWholeWeek = isWholeWeek;
        }
        /// <summary>
        /// 日期（默认为DateTime.MinValue）
        /// </summary>
        public DateTime Date { get; set; }

        private ObservableCollection<WeekActivityListModel> activityList;
        /// <summary>
        /// 具体活动
        /// </summary>
        public ObservableCollection<WeekActivityListModel> ActivityList
        {
            get
            {
                // Created empty on first read, so ActivityList is never null and ResetDayPlan can
                // call Clear without a check. There is no setter, so the same ObservableCollection
                // instance persists and bound lists see every Clear and Add through its change
                // events.
                activityList = activityList ?? new ObservableCollection<WeekActivityListModel>();
                return activityList;
            }
        }

        /// <summary>
        /// 活动类型ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 是否是全周
        /// </summary>
        public bool IsWholeWeek { get; set; }
    }
}
