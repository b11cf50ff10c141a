// Stand-in for DevExpress.Xpf.Printing's report preview, not served here: a plain stand-in (renderer) that shows the
// report's title and each section's heading and rows as a plain table (no paging, printing or export).
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Printing
{
    public class XtraReportPreviewModel
    {
        public XtraReport Report { get; set; }
    }

    public class DocumentPreview : ContentControl
    {
        private XtraReportPreviewModel model;

        public XtraReportPreviewModel Model
        {
            get { return model; }
            set
            {
                model = value;
                Content = model == null || model.Report == null ? null : Render(model.Report);
            }
        }

        private static UIElement Render(XtraReport report)
        {
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = report.DisplayName, FontSize = 18, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
            if (report.Document != null)
            {
                foreach (DataTable table in report.Document)
                {
                    if (!string.IsNullOrEmpty(table.TableName))
                    {
                        panel.Children.Add(new TextBlock { Text = table.TableName, Margin = new Thickness(0, 10, 0, 4) });
                    }
                    panel.Children.Add(RenderTable(table));
                }
            }
            return new ScrollViewer { Content = panel, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// A header line of column names, then one line a row, each cell boxed.
        /// </summary>
        private static Grid RenderTable(DataTable table)
        {
            var grid = new Grid { HorizontalAlignment = HorizontalAlignment.Left };
            for (int c = 0; c < table.Columns.Count; c++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                AddCell(grid, 0, c, table.Columns[c].ColumnName, FontWeights.Bold);
            }
            for (int r = 0; r < table.Rows.Count; r++)
            {
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    AddCell(grid, r + 1, c, string.Format("{0}", table.Rows[r][c]), FontWeights.Normal);
                }
            }
            for (int r = 0; r <= table.Rows.Count; r++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            return grid;
        }

        private static void AddCell(Grid grid, int row, int column, string text, FontWeight weight)
        {
            var cell = new Border
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0.5),
                Padding = new Thickness(4, 2, 4, 2),
                Child = new TextBlock { Text = text, FontWeight = weight }
            };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, column);
            grid.Children.Add(cell);
        }
    }
}
