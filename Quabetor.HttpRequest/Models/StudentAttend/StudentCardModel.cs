/*
 * Describes a student with GrowingNo, id, name, Header photo path, sex, birthday as text, counts
 * of cards and linked parents, school and class names, and a CardList of CardInfoModel items.
 * CardTotalNum is a separate integer and is not computed from CardList, so the two match only if
 * the source keeps them so. CardList is null unless assigned. None of the properties notify, so a
 * bound view shows the values as first read.
 */
using System.Collections.Generic;

namespace Quabetor.HttpRequest.Models.StudentAttend
{
    public class StudentCardModel
    {
        /// <summary>
        /// 学号
        /// </summary>
        public string GrowingNo
        {
            get;
            set;
        }

        /// <summary>
        /// 学生id
        /// </summary>
        public string StudentId
        {
            get;
            set;
        }


        /// <summary>
        /// 姓名
        /// </summary>
        public string StudentName
        {
            get;
            set;
        }


        /// <summary>
        /// 头像路径
        /// </summary>
        public string Header
        {
            get;
            set;
        }


        /// <summary>
        /// 性别
        /// </summary>
        public string Sex
        {
            get;
            set;
        }


        /// <summary>
        /// 生日
        /// </summary>
        public string Birthday
        {
            get;
            set;
        }


        /// <summary>
        /// 卡片总数
        /// </summary>
        public int CardTotalNum
        {
            get;
            set;
        }


        /// <summary>
        /// 关联家长数量
        /// </summary>
        public int RelationNum
        {
            get;
            set;
        }


        /// <summary>
        /// 学校名称
        /// </summary>
        public string SchoolName
        {
            get;
            set;
        }


        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName
        {
            get;
            set;
        }


        public List<CardInfoModel> CardList
        {
            get;
            set;
        }
    }
}
