/*
 * Week helpers where a week runs Monday to Sunday. GetBeginDate finds a date's Monday, and
 * GetWeekList labels consecutive seven-day spans.
 */
using System;
using System.Collections.Generic;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 公共帮助类
    /// </summary>
    public static class PublicHelper
    {
        /// <summary>
        /// 日期所在周的周一
        /// </summary>
        public static DateTime GetBeginDate(DateTime date)
        {
            // DayOfWeek numbers Sunday 0, so Sunday steps back 6 days. Wednesday (3) steps back 2.
            int days = date.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)date.DayOfWeek - 1;
            return date.Date.AddDays(-days);
        }

        /// <summary>
        /// 周次列表，每项为 "周一~周日" 的日期，如 "2024-09-02~2024-09-08"
        /// </summary>
        public static List<string> GetWeekList(DateTime beginDate, DateTime endDate)
        {
            List<string> weeks = new List<string>();
            // The start is not aligned to Monday here; callers pass a GetBeginDate result for
            // Monday-based labels. Any span starting on or before endDate is included, and the
            // list is empty when beginDate is after endDate.
            for (DateTime d = beginDate.Date; d <= endDate; d = d.AddDays(7))
            {
                weeks.Add(d.ToString("yyyy-MM-dd") + "~" + d.AddDays(6).ToString("yyyy-MM-dd"));
            }
            return weeks;
        }
    }
}
