/*
 * Base for the table reports. The constructor sets the report name and binds DataSource to an
 * internal list of DataTables. Subclass constructors then call AddSection once per section, and
 * each call appends a table whose name is the heading and whose columns are the headers.
 */
using DevExpress.XtraReports.UI;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxroVo.ShareLibrary.Report
{
    /// <summary>
    /// 报表的公共布局：DisplayName 为标题，DataSource 为各节的表格（DataTable 的 TableName 为节标题，列名为表头）
    /// </summary>
    public class ReportBase : XtraReport
    {
        /// <summary>
        /// This same list instance is the DataSource, so sections added after the constructor are
        /// still seen through it.
        /// </summary>
        private List<DataTable> sections = new List<DataTable>();

        public ReportBase(string title)
        {
            DisplayName = title;
            DataSource = sections;
        }

        /// <summary>
        /// 添加一节：节标题、表头及每行各列的值；rows 为 null 时只有标题和表头
        /// </summary>
        protected void AddSection<T>(string heading, string[] columns, IEnumerable<T> rows, Func<T, object[]> cells)
        {
            // A null heading becomes an empty table name.
            DataTable table = new DataTable(heading ?? string.Empty);
            foreach (string column in columns)
            {
                // Columns are added with no type given, so each holds strings. A repeated header
                // name throws.
                table.Columns.Add(column);
            }
            if (rows != null)
            {
                foreach (T row in rows)
                {
                    // The cells delegate must return no more values than there are columns, or
                    // Rows.Add throws. Fewer values leave the remaining cells empty.
                    table.Rows.Add(cells(row));
                }
            }
            sections.Add(table);
        }

        /// <summary>
        /// 多行标题（主标题、副标题、第三标题）
        /// </summary>
        protected static string Heading(params string[] lines)
        {
            // Lines are joined with "\n". A null line becomes an empty one, giving a blank line in
            // the heading.
            return string.Join("\n", lines);
        }
    }
}
