// Stand-in for DevExpress XtraReports, not served here: a plain stand-in. A report is a title (DisplayName) and, as
// DataSource, a list of DataTables, one a section (TableName is its heading, the columns its headers, the rows its lines).
using System.Collections.Generic;
using System.Data;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public string DisplayName { get; set; }

        public object DataSource { get; set; }

        /// <summary>
        /// The sections CreateDocument took from DataSource; the preview shows these.
        /// </summary>
        internal List<DataTable> Document { get; private set; }

        public void CreateDocument(bool buildPagesInBackground)
        {
            var tables = DataSource as IEnumerable<DataTable>;
            Document = tables != null ? new List<DataTable>(tables) : new List<DataTable>();
        }
    }
}
