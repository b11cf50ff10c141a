/*
 * A student-appraisal list control that keeps the record ID and class ID it was built with as
 * public properties; its constructor is its only code.
 */
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System.Windows;
using System.Windows.Controls;
using IxroVo.CoreLibrary;
using Quabetor.HttpRequest;
using IxroVo.ShareLibrary;

namespace Quabetor.Modules.TeachManage.Views.ActivityPlan
{
    /// <summary>
    /// 学生评价列表
    /// </summary>
    public partial class UCStudentAppraiseList : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UCStudentAppraiseList(string recordId, string classId)
        {
            InitializeComponent();
            // Both values are stored as given after InitializeComponent and can be replaced later
            // through the setters.
            RecordId = recordId;
            ClassId = classId;
        }

        #region Properties
        /// <summary>
        /// 记录Id
        /// </summary>
        public string RecordId { get; set; }

        /// <summary>
        /// 班级Id
        /// </summary>
        public string ClassId { get; set; }
        #endregion
    }
}
