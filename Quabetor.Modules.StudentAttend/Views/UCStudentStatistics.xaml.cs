/*
 * Student statistics control that stores the year, class and date range it was opened with. It
 * pre-selects the period radio button from type: 0 today, 1 week, 2 month, 3 custom.
 */
using System;

namespace Quabetor.Modules.StudentAttend.Views
{
    public partial class UCStudentStatistics
    {
        public string YearId { get; set; }
        public string ClassId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public UCStudentStatistics(string yearId,string classId,int type,DateTime startDate,DateTime endDate)
        {
            InitializeComponent();
            YearId = yearId;
            ClassId = classId;
            StartDate = startDate;
            EndDate = endDate;
            // For example, type 2 checks rbtnMonth. Any value outside 0 to 3 falls to default, and
            // the radio buttons stay as the XAML set them.
            switch (type)
            {
                case 0:
                    this.rbtnToday.IsChecked = true;
                    break;
                case 1:
                    this.rbtnWeek.IsChecked = true;
                    break;
                case 2:
                    this.rbtnMonth.IsChecked = true;
                    break;
                case 3:
                    this.rbtnCustom.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
    }
}
