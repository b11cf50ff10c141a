/*
 * User control that holds the Id of the class a student is being added to. It also exposes a
 * Closed event that a host can listen for.
 */
using System.Windows;
using System.Windows.Controls;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;

namespace Quabetor.Modules.BaseInfoManage.Views.StudentInfo
{
    /// <summary>
    /// UCAddStudent.xaml 的交互逻辑
    /// </summary>
    public partial class UCAddStudent : UserControl
    {
        #region Properties

        public string ClassId { get; set; }

        #endregion

        #region Functions
        #region Constructed Function
        public UCAddStudent()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chaining to the parameterless constructor runs InitializeComponent before ClassId is
        /// stored.
        /// </summary>
        public UCAddStudent(string classId)
            : this()
        {
            this.ClassId = classId;
        }
        #endregion

        #region Event Functions


        #endregion

        #region Common Functions

        #endregion



        #region Null

        #endregion

        #region Button Click Event

        #endregion

        #region Selection Changed

        #endregion
        #endregion

        #region Events

        public event ClosedHandler Closed;
        public delegate void ClosedHandler(object sender);
        /// <summary>
        /// Raises Closed with this control as the sender. When there are no subscribers, the null
        /// check makes the call do nothing.
        /// </summary>
        public void OnClosed()
        {
            if (Closed != null)
                Closed(this);
        }
        #endregion

    }
}
