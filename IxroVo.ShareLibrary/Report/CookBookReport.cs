/*
 * A single unheaded section with one row per day, showing the date, weekday and five meals. Values
 * are passed as the model holds them.
 */
using IxroVo.ShareLibrary.Models;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 食谱
    /// </summary>
    public class CookBookReport : ReportBase
    {
        public CookBookReport(List<PrintCookBookModel> list, string title)
            : base(title)
        {
            AddSection(string.Empty, new[] { "日期", "星期", "早餐", "早点", "午餐", "午点", "晚餐" }, list,
                p => new object[] { p.CookBookDate, p.CookBookWeek, p.Breakfast, p.LightBreakfast, p.Lunch, p.Snack, p.Dinner });
        }
    }
}
