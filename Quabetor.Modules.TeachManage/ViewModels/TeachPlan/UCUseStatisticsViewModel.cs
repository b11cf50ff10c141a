/*
 * Shows per-teacher usage statistics: once the view is loaded it fetches year, grade and article
 * type filters, then the statistics list, and shows them in a data grid whose columns are built at
 * run time. It can also write the same table to an Excel workbook with NPOI. Loading runs as a
 * chain of pool-thread tasks in a fixed order, because each step reads what the step before it
 * stored: the selected year feeds the grade request, and the year, grade and article types feed
 * the statistics request. Changes to bound collections and to the grid go through the view's
 * Dispatcher. The DataTable in dt is the shared result: each statistics load rebuilds it and the
 * export reads it, and its article type columns carry an extended property that makes both the
 * grid builder and the export split them into a count part and a score part.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Models.TeachManage;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.TeachManage.Views.TeachPlan;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quabetor.Modules.TeachManage.ViewModels.TeachPlan
{
    /// <summary>
    /// 使用数量统计View
    /// </summary>
    public class UCUseStatisticsViewModel : ViewModelBase
    {
        //使用统计数统计
        private UCUseStatistics ucUseStatistics = null;
        //读取loading
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;
        //文章类型列表
        private List<DicModel> archivesTypeList = null;
        //数据集
        DataTable dt = null;
        //导出样式缓存
        private IWorkbook styleWorkbook = null;
        /// <summary>
        /// The two cached styles belong to the workbook held in styleWorkbook; CreateCellStyle
        /// creates each one at most once per workbook and gives the same object to every later cell
        /// of that kind.
        /// </summary>
        private ICellStyle boldCellStyle = null;
        private ICellStyle normalCellStyle = null;
        //年份列表
        private ObservableCollection<DicModel> yearList = null;
        /// <summary>
        /// Created on first access so the view can bind before loading. LoadYearList only appends
        /// to it, and Init is the only path that calls LoadYearList.
        /// </summary>
        public ObservableCollection<DicModel> YearList
        {
            get
            {
                if (yearList == null)
                {
                    yearList = new ObservableCollection<DicModel>();
                }
                return yearList;
            }
        }
        //选中的年份
        private DicModel selectedYear;
        /// <summary>
        /// Set by LoadYearList on the UI thread. LoadGradeList and LoadStatisticsList read the
        /// backing field from a pool thread. Changing it through binding reloads nothing: the
        /// grades stay those of the year chosen at load, and the new year is used at the next
        /// statistics load.
        /// </summary>
        public DicModel SelectedYear
        {
            get
            {
                return selectedYear;
            }
            set
            {
                selectedYear = value;
                this.RaisePropertyChanged("SelectedYear");
            }
        }
        //年级列表
        private ObservableCollection<DicModel> gradeList = null;
        /// <summary>
        /// Cleared and refilled by LoadGradeList, with the user's role deciding which grades are
        /// kept.
        /// </summary>
        public ObservableCollection<DicModel> GradeList
        {
            get
            {
                if (gradeList == null)
                {
                    gradeList = new ObservableCollection<DicModel>();
                }
                return gradeList;
            }
        }
        //选中的年级
        private DicModel selectedGrade;
        /// <summary>
        /// Its Tag is parsed as an integer for the statistics request; with no selection the
        /// request gets -1 for the grade.
        /// </summary>
        public DicModel SelectedGrade
        {
            get
            {
                return selectedGrade;
            }
            set
            {
                selectedGrade = value;
                this.RaisePropertyChanged("SelectedGrade");
            }
        }
        //搜索关键词
        private string searchKey = string.Empty;
        /// <summary>
        /// Passed unchanged to the statistics request and starts empty, so the first load is not
        /// narrowed by a keyword.
        /// </summary>
        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                this.RaisePropertyChanged("SearchKey");
            }
        }
        //开始时间
        private DateTime startDate = DateTime.Today;
        /// <summary>
        /// Both dates start at today, so the load started by Init covers only the current day until
        /// a range command or a search changes it.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                this.RaisePropertyChanged("StartDate");
            }
        }
        //结束时间
        private DateTime endDate = DateTime.Today;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }
        /// <summary>
        /// 加载完成
        /// </summary>
        public ICommand UCUseStatisticsLoadedCommand
        {
            get
            {
                // The parameter must be the UCUseStatistics view itself. The view and its progress
                // bar are stored here before Init starts, and every loader later uses the view's
                // Dispatcher, grid and resources.
                return new RelayCommand<object>(x =>
                {
                    ucUseStatistics = (UCUseStatistics)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucUseStatistics.FindName("ixrovoProgressBar");
                    Init();
                });
            }
        }
        /// <summary>
        /// 本周命令
        /// </summary>
        public ICommand NearWeekCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Both bounds are set before ReLoadData, which reads the backing fields on a
                    // pool thread. For example, with today as day 10 of a month the range is day 3
                    // to day 10.
                    StartDate = DateTime.Today.AddDays(-7);
                    EndDate = DateTime.Today;
                    ReLoadData();
                });
            }
        }
        /// <summary>
        /// 近一个月命令
        /// </summary>
        public ICommand NearMonthCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // AddMonths keeps the day of the month and clamps it to the shorter month, so
                    // the last day of a 31-day month maps to the last day of a shorter previous
                    // month.
                    StartDate = DateTime.Today.AddMonths(-1);
                    EndDate = DateTime.Today;
                    ReLoadData();
                });
            }
        }

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() => 
                {
                    // Uses the current year, grade, keyword and dates; year and grade lists are
                    // not fetched again.
                    ReLoadData();
                });
            }
        }
        /// <summary>
        /// 导出统计表格
        /// </summary>
        public ICommand ExportStatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    SaveFileDialog saveFile = new SaveFileDialog();
                    saveFile.Filter = "Excel文件|*.xlsx;*.xls";
                    saveFile.DefaultExt = "xlsx";
                    saveFile.FileName = "使用数据统计.xlsx";
                    // ShowDialog returns false when the user cancels, and then nothing is written.
                    if (saveFile.ShowDialog().Value)
                    {
                        // ExportToExcel returns -1 for an unknown extension or an error. Any other
                        // result counts as success, including 2 for a table with no teacher rows,
                        // because the two header rows are counted.
                        int count = ExportToExcel(saveFile.FileName);
                        if (count > 0)
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucUseStatistics), "导出成功");
                        }
                        else
                        {
                            IxroVoMessageBox.Show(Window.GetWindow(ucUseStatistics), "导出失败");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 操作初始化
        /// </summary>
        private void Init()
        {
            // Each step starts only after the previous one returns. The Dispatcher.Invoke calls
            // inside the loaders block until the UI thread has applied their results, so
            // SelectedYear is set before LoadGradeList reads it and SelectedGrade before
            // LoadStatisticsList does. ContinueWith without options also runs after a faulted
            // step, so one failed request does not stop the rest. The last step has no token, so
            // the progress bar is hidden even when the token cancels the steps before it.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadYearList, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadGradeList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadArchivesTypeList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    LoadStatisticsList();
                }, ConfigBase.CancellationToken.Token)
                .ContinueWith((t) =>
                {
                    ucUseStatistics.Dispatcher.Invoke(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    });
                });
        }
        /// <summary>
        /// 重新加载数据
        /// </summary>
        private void ReLoadData()
        {
            // Unlike Init, this does not fetch years and grades again. It does fetch article types
            // again, so a changed type list gives new columns, and then it rebuilds the statistics
            // with the current selection.
            ixrovoProgressBar.Visibility = Visibility.Visible;
            Task.Factory.StartNew(LoadArchivesTypeList, ConfigBase.CancellationToken.Token)
                    .ContinueWith((t) =>
                    {
                        LoadStatisticsList();
                    }, ConfigBase.CancellationToken.Token)
                    .ContinueWith((t) =>
                    {
                        ucUseStatistics.Dispatcher.Invoke(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        });
                    });
        }
        /// <summary>
        /// 加载年份列表
        /// </summary>
        private void LoadYearList()
        {
            // The HTTP call blocks this pool thread; only deserializing and the collection update
            // run on the UI thread.
            GetYearListForFilterHandler handler = new GetYearListForFilterHandler(ConfigBase.SchoolId);
            HttpResponseModel yearResult = handler.GetWithJWT();
            if (yearResult != null && yearResult.ResponseStatus == 1)
            {
                ucUseStatistics.Dispatcher.Invoke(() =>
                {
                    List<DicModel> yearsList = JsonHelper.ToObject<List<DicModel>>(yearResult.Data.ToString());                   
                    //年份加载
                    foreach (DicModel item in yearsList)
                    {
                        YearList.Add(item);
                    }
                    if (yearsList != null && yearsList.Count > 0)
                    {
                        // Selects the configured current year. If no item has that Id, the
                        // first year is taken.
                        SelectedYear = yearsList.FirstOrDefault(p => p.Id == ConfigBase.CurrentYearId) ?? yearsList[0];
                    }
                });
            }
        }
        /// <summary>
        /// 加载年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // Without a year, for example after a failed year request, no grades are loaded,
            // SelectedGrade stays null and the statistics request gets -1 for the grade.
            if (selectedYear == null)
            {
                return;
            }
            GetGradeListForFilterHandler handler = new GetGradeListForFilterHandler(selectedYear.Id, true);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                ucUseStatistics.Dispatcher.Invoke(() =>
                {
                    List<DicModel> dicList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                    GradeList.Clear();
                    foreach (DicModel item in dicList)
                    {
                        // Role 0 gets every grade; role 1 gets only grades whose Tag is in
                        // ManageGradeLevels. Any other role value gets none, which leaves the list
                        // empty and SelectedGrade as it was.
                        if (ConfigBase.TeachRoleType == 0)
                        {
                            GradeList.Add(item);
                        }
                        else
                        {
                            if (ConfigBase.TeachRoleType == 1 &&
                                ConfigBase.ManageGradeLevels.Contains(item.Tag))
                            {
                                GradeList.Add(item);
                            }
                        }
                    }
                    //选择第一个年级
                    if (GradeList.Count > 0)
                    {
                        SelectedGrade = GradeList[0];
                    }
                });
            }
        }
        /// <summary>
        /// 加载文章类型
        /// </summary>
        private void LoadArchivesTypeList()
        {
            // When the request fails, archivesTypeList keeps its previous value; if it was never
            // loaded, the table gets only the six fixed columns.
            GetArchivesTypeListForFilterHandler handler = new GetArchivesTypeListForFilterHandler(ConfigBase.SchoolId, false);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                 archivesTypeList = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
            }
        }
        /// <summary>
        /// 加载统计数量列表
        /// </summary>
        private void LoadStatisticsList()
        {
            // A missing year becomes an empty string. int.Parse throws if the grade Tag is not an
            // integer, which faults this task; the continuation after it still hides the progress
            // bar.
            GetTeacherUseStatisticsListHandler handler = new GetTeacherUseStatisticsListHandler(selectedYear == null ? string.Empty : selectedYear.Id,
                selectedGrade == null ? -1 : int.Parse(selectedGrade.Tag), searchKey, startDate, endDate);
            HttpResponseModel result = handler.GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<TeacherUseStatisticsModel> teacherUseStatisticsList = JsonHelper.ToObject<List<TeacherUseStatisticsModel>>(result.Data.ToString());
                // A new table on each load, so the grid and the export always see the columns
                // built from the latest article type list.
                dt = new DataTable();
                dt.Columns.Add(new DataColumn("教师姓名", typeof(string)));
                dt.Columns.Add(new DataColumn("班级", typeof(string)));
                dt.Columns.Add(new DataColumn("活动方案数", typeof(int)));
                dt.Columns.Add(new DataColumn("课件数", typeof(int)));
                dt.Columns.Add(new DataColumn("观察记录数", typeof(int)));
                dt.Columns.Add(new DataColumn("儿童观察总人次", typeof(int)));
                if (archivesTypeList != null && archivesTypeList.Count > 0)
                {
                    foreach (DicModel item in archivesTypeList)
                    {
                        // Type columns are named by DicName, so two types with the same name, or a
                        // type named like a fixed column, make Columns.Add throw
                        // DuplicateNameException.
                        DataColumn dc = new DataColumn(item.DicName, typeof(TeacherArticleStatisticsModel));
                        // This entry is the only marker. CreateTemplateColumn is chosen and the
                        // export writes two cells for any column that has extended properties.
                        dc.ExtendedProperties.Add("type", 1);
                        dt.Columns.Add(dc);
                    }
                }
                if (teacherUseStatisticsList != null && teacherUseStatisticsList.Count > 0)
                {
                    foreach (TeacherUseStatisticsModel item in teacherUseStatisticsList)
                    {
                        DataRow dataRow = dt.NewRow();
                        dataRow["教师姓名"] = item.TeacherName;
                        dataRow["班级"] = item.ClassName;
                        dataRow["活动方案数"] = item.AcivityPlanCount;
                        dataRow["课件数"] = item.CoursewareCount;
                        dataRow["观察记录数"] = item.RecordCount;
                        dataRow["儿童观察总人次"] = item.StudentAppraiseCount;
                        if (archivesTypeList != null && archivesTypeList.Count > 0)
                        {
                            foreach (DicModel type in archivesTypeList)
                            {
                                // A teacher's entry is matched by TypeId against the type's Id; if
                                // several entries match, the first one is used.
                                var articleForType = item.ArticleStatisticsList == null ? null : item.ArticleStatisticsList.FirstOrDefault(p => p.TypeId == type.Id);
                                if (articleForType != null)
                                {
                                    dataRow[type.DicName] = articleForType;
                                }
                                else
                                {
                                    // The zero entry means every type cell holds a model object.
                                    // The export casts these cells and reads ArticleCount and
                                    // Score from them.
                                    dataRow[type.DicName] = new TeacherArticleStatisticsModel()
                                    {
                                        ArticleCount = 0,
                                        Score = 0,
                                        TeacherId = item.TeacherId,
                                        TypeId = type.Id,
                                        TypeName = type.DicName
                                    };
                                }
                            }
                        }
                        dt.Rows.Add(dataRow);
                    }
                }
                //显示数据
                ucUseStatistics.Dispatcher.Invoke(() =>
                {
                    // The columns are rebuilt from dt on each load because the set of type columns
                    // can change between loads.
                    ucUseStatistics.dg.Columns.Clear();
                    //动态生成列

                    foreach (DataColumn dc in dt.Columns)
                    {
                        if (dc.ExtendedProperties != null && dc.ExtendedProperties.Count > 0)
                        {
                            ucUseStatistics.dg.Columns.Add(CreateTemplateColumn(dc.ColumnName));
                        }
                        else
                        {
                            ucUseStatistics.dg.Columns.Add(CreateTextColumn(dc.ColumnName));
                        }
                    }
                    // DataRowView exposes each column by its name, which is the path the generated
                    // column bindings use.
                    ucUseStatistics.dg.ItemsSource = dt.DefaultView;
                });
            }
        }
        /// <summary>
        /// 创建文本列
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private DataGridTextColumn CreateTextColumn(string columnName)
        {
            // The binding path is the column name, which resolves to that column's value in the
            // row's DataRowView.
            DataGridTextColumn dgc = new DataGridTextColumn();
            dgc.Header = columnName;
            dgc.MinWidth = 120;
            dgc.Width = 120;
            Binding textBinding = new Binding(columnName);
            dgc.Binding = textBinding;
            return dgc;
        }
        /// <summary>
        /// 创建自定义列
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private DataGridTemplateColumn CreateTemplateColumn(string columnName)
        {
            DataGridTemplateColumn dgc = new DataGridTemplateColumn();
            dgc.Header = columnName;
            dgc.MinWidth = 240;
            dgc.Width = 240;
            // The header style is looked up in the view's resources by key, so the view must
            // define TypeColumnHeaderStyle.
            dgc.HeaderStyle = (Style)ucUseStatistics.Resources["TypeColumnHeaderStyle"];
            //背景样式
            DataTemplate dataTemplate = new DataTemplate();
            //父Grid
            FrameworkElementFactory parentGrid = new FrameworkElementFactory(typeof(Grid));
            // The width of 240 matches the column width and is split into two equal star columns
            // of 120 each, with the count on the left and the score on the right. The height
            // follows the grid's minimum row height.
            parentGrid.SetValue(FrameworkElement.WidthProperty, 240D);
            parentGrid.SetValue(FrameworkElement.HeightProperty, ucUseStatistics.dg.MinRowHeight);
            parentGrid.SetValue(FrameworkElement.MarginProperty, new Thickness(-20, 0, 0, 0));
            // The grid's DataContext becomes the cell's TeacherArticleStatisticsModel, so the
            // inner ArticleCount and Score bindings resolve against it.
            parentGrid.SetBinding(FrameworkElement.DataContextProperty, new Binding(columnName));

            FrameworkElementFactory firstCol = new FrameworkElementFactory(typeof(ColumnDefinition));
            FrameworkElementFactory scoreCol = new FrameworkElementFactory(typeof(ColumnDefinition));
            firstCol.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            scoreCol.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            parentGrid.AppendChild(firstCol);
            parentGrid.AppendChild(scoreCol);
            //左侧数量
            FrameworkElementFactory firstText = new FrameworkElementFactory(typeof(TextBlock));
            firstText.SetBinding(TextBlock.TextProperty, new Binding("ArticleCount"));
            firstText.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            firstText.SetValue(FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            firstText.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#303133")));
            firstText.SetValue(Grid.ColumnProperty, 0);
            parentGrid.AppendChild(firstText);
            //分割线
            FrameworkElementFactory line = new FrameworkElementFactory(typeof(Rectangle));
            // A rectangle one unit wide, aligned right in the first column, draws the divider
            // between the count and the score.
            line.SetValue(FrameworkElement.WidthProperty, 1D);
            line.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Right);
            line.SetValue(Shape.FillProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e4e7ed")));
            line.SetValue(Grid.ColumnProperty, 0);
            parentGrid.AppendChild(line);
            //右侧分数
            FrameworkElementFactory secondText = new FrameworkElementFactory(typeof(TextBlock));
            secondText.SetBinding(TextBlock.TextProperty, new Binding("Score"));
            secondText.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            secondText.SetValue(FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            secondText.SetValue(TextBlock.ForegroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#303133")));
            secondText.SetValue(Grid.ColumnProperty, 1);
            parentGrid.AppendChild(secondText);

            dataTemplate.VisualTree = parentGrid;
            dgc.CellTemplate = dataTemplate;
            return dgc;
        }
        /// <summary>
        /// 导出到excel
        /// </summary>
        private int ExportToExcel(string fileName)
        {
            int count = 0;
            ISheet sheet = null;
            IWorkbook workbook = null;
            // FileMode.Create replaces any existing file. The stream is opened before the
            // extension is checked and is closed in finally on every path below.
            FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            // .xlsx is tested first because ".xls" also matches inside ".xlsx": report.xlsx gives
            // an XSSF workbook, report.xls an HSSF one, and any other name no workbook.
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本  
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本  
                workbook = new HSSFWorkbook();
            try
            {
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet("sheet0");
                }
                else
                {
                    return -1;
                }
                IRow navRow = sheet.CreateRow(0);
                // NPOI row height is in twentieths of a point, so 20 * 25 gives 25 points.
                navRow.Height = 20 * 25;
                IRow cellRow = sheet.CreateRow(1);
                cellRow.Height = 20 * 25;
                int cellLoc = 0;
                // Two header rows: a plain column has its name in both rows, and a type column
                // takes two sheet columns, with its name over both in row 0 and the labels 数量 and
                // 平均分 in row 1. For example, six plain columns and two types give sheet columns 0
                // to 5 for the plain ones, then 6–7 and 8–9.
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    string columnName = dt.Columns[j].ColumnName;
                    if (dt.Columns[j].ExtendedProperties != null && dt.Columns[j].ExtendedProperties.Count > 0)
                    {
                        CreateCell(workbook, navRow, cellLoc, columnName,true);
                        CreateCell(workbook, cellRow, cellLoc, "数量",true);
                        // Column width is in 1/256 of a character, so 5120 is 20 characters.
                        sheet.SetColumnWidth(cellLoc, 5120);
                        CreateCell(workbook, navRow, cellLoc + 1, columnName,true);
                        CreateCell(workbook, cellRow, cellLoc + 1, "平均分",true);
                        sheet.SetColumnWidth(cellLoc + 1, 5120);
                        cellLoc += 2;
                    }
                    else
                    {
                        // Plain columns are placed at j rather than cellLoc. The two agree because
                        // LoadStatisticsList adds all six plain columns before any type column.
                        CreateCell(workbook, navRow, j, columnName,true);
                        CreateCell(workbook, cellRow, j, columnName,true);
                        sheet.SetColumnWidth(j, 5120);
                        cellLoc += 1;
                    }
                }
                //合并行
                cellLoc = 0;

                // Plain columns merge rows 0 and 1 into one header cell. Type columns merge their
                // name across their two cells in row 0 and keep the two labels in row 1 separate.
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dt.Columns[j].ExtendedProperties != null && dt.Columns[j].ExtendedProperties.Count > 0)
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(0, 0, cellLoc, cellLoc + 1));
                        cellLoc += 2;
                    }
                    else
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(0, 1, j, j));
                        cellLoc += 1;
                    }
                }

                // Data starts at row 2, below the headers. count ends as 2 plus the number of
                // teachers: three teachers fill rows 2 to 4 and 5 is returned.
                count = 2;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    IRow row = sheet.CreateRow(count);
                    row.Height = 20 * 25;
                    cellLoc = 0;
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        if (dt.Columns[j].ExtendedProperties != null && dt.Columns[j].ExtendedProperties.Count > 0)
                        {
                            // The zero entries added in LoadStatisticsList mean this cast finds a
                            // model in every type cell.
                            TeacherArticleStatisticsModel tas = (TeacherArticleStatisticsModel)dt.Rows[i][j];
                            CreateCell(workbook, row, cellLoc, tas.ArticleCount.ToString(),false);
                            sheet.SetColumnWidth(cellLoc, 5120);
                            CreateCell(workbook, row, cellLoc + 1, tas.Score.ToString(),false);
                            sheet.SetColumnWidth(cellLoc + 1, 5120);
                            cellLoc += 2;
                        }
                        else
                        {
                            // Every value is written as text, integers included; DBNull becomes an
                            // empty string.
                            CreateCell(workbook, row, j, dt.Rows[i][j].ToString(),false);
                            sheet.SetColumnWidth(j, 5120);
                            cellLoc += 1;
                        }
                    }
                    count += 1;
                }
                // The whole workbook is serialized into the stream here; until then nothing but
                // the empty created file is on disk.
                workbook.Write(fs);
                return count;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return -1;
            }
            finally
            {
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// 创建单元格
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <param name="content"></param>
        /// <param name="isBold"></param>
        private void CreateCell(IWorkbook workbook, IRow row, int index, string content, bool isBold)
        {
            // The caller decides the index, so a type column's two cells are created by two
            // separate calls.
            ICell cell = row.CreateCell(index);
            // One header style and one data style are shared by all cells of a workbook.
            CreateCellStyle(workbook, cell, isBold);
            cell.SetCellValue(content);
        }
        /// <summary>
        /// 创建单元格样式
        /// </summary>
        /// <param name="workbook"></param>
        /// <param name="cell"></param>
        private void CreateCellStyle(IWorkbook workbook, ICell cell, bool isBold)
        {
            // Styles belong to the workbook that created them, so the cache is dropped when a
            // different workbook arrives; each export creates a new workbook and therefore new
            // styles.
            if (styleWorkbook != workbook)
            {
                styleWorkbook = workbook;
                boldCellStyle = null;
                normalCellStyle = null;
            }
            // On a cache hit the existing style is reused, and no new style or font is created for
            // this cell.
            ICellStyle style = isBold ? boldCellStyle : normalCellStyle;
            if (style != null)
            {
                cell.CellStyle = style;
                return;
            }
            // At most two styles, one bold and one normal, are created per workbook, so the style
            // count stays the same however many cells are written.
            style = workbook.CreateCellStyle();
            //水平对齐  
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            //垂直对齐  
            style.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            if (isBold)
            {
                // Only the header style gets its own bold font; the normal style keeps the
                // workbook's default font.
                IFont font = workbook.CreateFont();
                font.Boldweight = (short)FontBoldWeight.Bold;
                font.FontName = "宋体";
                font.FontHeightInPoints = 11;
                style.SetFont(font);
            }
            if (isBold)
            {
                boldCellStyle = style;
            }
            else
            {
                normalCellStyle = style;
            }
            cell.CellStyle = style;
        }
    }
}
