/*
 * A pager control that turns TotalCount and PageSize into a list of page numbers shown in a
 * templated ListBox, and raises a bubbling PageChanged routed event when the user moves the
 * selection to another page. Any change to PageSize, TotalCount or DefaultPageNo rebuilds the list
 * and reselects a page through ResetPageControl. That method does nothing until OnApplyTemplate
 * has found the ListBox, so values set earlier take effect once the template is applied.
 * StartAtOne decides both how DefaultPageNo maps to an item and whether the reported page number
 * is one- or zero-based.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ControlLibrary
{
    [TemplatePart(Name = "PART_PageList", Type = typeof(ListBox))]
    public class IxroVoPageControl : Control
    {
        public delegate void PageChangedEventHandler(object sender, PageChangedEventArgs args);

        /// <summary>
        /// 页码列表框
        /// </summary>
        private ListBox pageListBox;

        /// <summary>
        /// Page count last computed by ResetPageControl; it keeps its old value when the division
        /// there throws.
        /// </summary>
        private int pageCount;

        /// <summary>
        /// 换页事件
        /// </summary>
        public static readonly RoutedEvent PageChangedEvent;
        /// <summary>
        /// 一页中包含的数据数量
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty;
        /// <summary>
        /// 总数量
        /// </summary>
        public static readonly DependencyProperty TotalCountProperty;
        /// <summary>
        /// 是否从 1 开始计数
        /// </summary>
        public static readonly DependencyProperty StartAtOneProperty;
        /// <summary>
        /// 默认页码
        /// </summary>
        public static readonly DependencyProperty DefaultPageNoProperty;

        static IxroVoPageControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxroVoPageControl), new FrameworkPropertyMetadata(typeof(IxroVoPageControl)));
            PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(IxroVoPageControl), new PropertyMetadata(10, new PropertyChangedCallback(OnPageSizePropertyChanged)));
            TotalCountProperty = DependencyProperty.Register("TotalCount", typeof(int), typeof(IxroVoPageControl), new PropertyMetadata(0, new PropertyChangedCallback(OnTotalCountPropertyChanged)));
            // StartAtOne has no change callback, so toggling it alone neither rebuilds the list
            // nor changes the selection.
            StartAtOneProperty = DependencyProperty.Register("StartAtOne", typeof(bool), typeof(IxroVoPageControl), new PropertyMetadata(true));
            DefaultPageNoProperty = DependencyProperty.Register("DefaultPageNo", typeof(int), typeof(IxroVoPageControl), new PropertyMetadata(0, new PropertyChangedCallback(OnDefaultPageNoPropertyChanged)));

            PageChangedEvent = EventManager.RegisterRoutedEvent("PageChanged", RoutingStrategy.Bubble, typeof(PageChangedEventHandler), typeof(IxroVoPageControl));
        }

        ~IxroVoPageControl()
        {
            if (pageListBox != null)
            {
                pageListBox.SelectionChanged -= new SelectionChangedEventHandler(pageListBox_SelectionChanged);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template must contain a ListBox named PART_PageList, since the next line
            // subscribes to it without a null check.
            pageListBox = this.Template.FindName("PART_PageList", this) as ListBox;

            pageListBox.SelectionChanged += new SelectionChangedEventHandler(pageListBox_SelectionChanged);

            // Property changes made before the template existed were skipped by ResetPageControl,
            // so the list is built here for the first time.
            ResetPageControl();

            base.OnApplyTemplate();
        }

        /// <summary>
        /// 切换到新的页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fires only when one page replaces another; a selection made while nothing was
            // selected before raises no event.
            if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0)
            {
                if (StartAtOne)
                {
                    RaisePageChanged(((PageModel)(e.AddedItems[0])).PageIndex);
                }
                else
                {
                    // PageIndex is 1-based, so clicking the third item reports 3 when StartAtOne
                    // is true and 2 otherwise.
                    RaisePageChanged(((PageModel)(e.AddedItems[0])).PageIndex - 1);
                }
            }
        }

        public event PageChangedEventHandler PageChanged
        {
            // Subscribing here is the same as AddHandler with PageChangedEvent; because the event
            // bubbles, ancestors of the control can handle it too.
            add { base.AddHandler(PageChangedEvent, value); }
            remove { base.RemoveHandler(PageChangedEvent, value); }
        }

        /// <summary>
        /// 一页中包含的数据数量
        /// </summary>
        public int PageSize
        {
            get { return (int)this.GetValue(PageSizeProperty); }
            set { this.SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// 总数量
        /// </summary>
        public int TotalCount
        {
            get { return (int)this.GetValue(TotalCountProperty); }
            set { this.SetValue(TotalCountProperty, value); }
        }

        /// <summary>
        /// 是否从 1 开始计数
        /// </summary>
        public bool StartAtOne
        {
            get { return (bool)this.GetValue(StartAtOneProperty); }
            set { this.SetValue(StartAtOneProperty, value); }
        }

        /// <summary>
        /// 默认页码
        /// </summary>
        public int DefaultPageNo
        {
            get { return (int)this.GetValue(DefaultPageNoProperty); }
            set { this.SetValue(DefaultPageNoProperty, value); }
        }

        /// <summary>
        /// 默认页码
        /// </summary>
        private static void OnDefaultPageNoPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // All three property callbacks only forward to ResetPageControl, so each of these
            // changes rebuilds the list and resets the selection to the default page.
            IxroVoPageControl control = (IxroVoPageControl)sender;

            if (control == null)
            {
                return;
            }

            control.ResetPageControl();
        }

        /// <summary>
        /// 每页的数量发生改变时
        /// </summary>
        private static void OnPageSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IxroVoPageControl control = (IxroVoPageControl)sender;

            if (control == null)
            {
                return;
            }

            control.ResetPageControl();
        }

        /// <summary>
        /// 总的数量发生改变时
        /// </summary>
        private static void OnTotalCountPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IxroVoPageControl control = (IxroVoPageControl)sender;

            if (control == null)
            {
                return;
            }

            control.ResetPageControl();
        }

        /// <summary>
        /// 引发换页事件
        /// </summary>
        /// <param name="NewPage"></param>
        private void RaisePageChanged(int NewPage)
        {
            PageChangedEventArgs pageChangedEvent = new PageChangedEventArgs(PageChangedEvent, NewPage);

            RaiseEvent(pageChangedEvent);
        }

        /// <summary>
        /// 重设页码控件
        /// </summary>
        private void ResetPageControl()
        {
            List<PageModel> pageList = new List<PageModel>();

            try
            {
                if (pageListBox == null)
                {
                    // Returning skips the whole rebuild, list included, until the template has
                    // been applied.
                    return;
                }

                // Rounds the page count up: TotalCount 25 with PageSize 10 leaves a remainder of
                // 5, so 2 + 1 = 3 pages; 20 gives exactly 2. A PageSize of 0 throws a
                // DivideByZeroException that the empty catch swallows, keeping the previous
                // pageCount.
                if ((TotalCount % PageSize) == 0)
                {
                    pageCount = (TotalCount / PageSize);
                }
                else
                {
                    pageCount = (TotalCount / PageSize) + 1;

                }
            }
            catch
            {
            }

            #region 处理列表中要显示的页码值

            if (pageCount > 0)
            {
                for (int i = 1; i <= this.pageCount; i++)
                {
                    pageList.Add(new PageModel { PageIndex = i });
                }
            }
            else
            {
                // With no pages (TotalCount 0) a single page 1 is still listed, so the list always
                // holds at least one item.
                pageList.Add(new PageModel { PageIndex = 1 });
            }
            pageListBox.ItemsSource = pageList;

            #endregion

            #region 处理选中的页码

            // With StartAtOne, DefaultPageNo is one-based: 2 selects the second item, and the
            // default 0 gives index -1, leaving no page selected. Without it the value is used
            // directly as the index and must be below pageCount; any other case falls to the first
            // item.
            if (StartAtOne && DefaultPageNo <= pageCount)
            {
                pageListBox.SelectedIndex = DefaultPageNo - 1;
            }
            else if (!StartAtOne && DefaultPageNo < pageCount)
            {
                pageListBox.SelectedIndex = DefaultPageNo;
            }
            else
            {
                pageListBox.SelectedIndex = 0;
            }
            // Brings the selected page number into view when the list is longer than the visible
            // area.
            pageListBox.ScrollIntoView(pageListBox.SelectedItem);

            #endregion
        }
    }

    /// <summary>
    /// One entry in the page list; PageIndex is the 1-based number shown and, adjusted by
    /// StartAtOne, reported.
    /// </summary>
    public class PageModel
    {
        public int PageIndex { get; set; }
    }

    /// <summary>
    /// 页变化事件参数
    /// </summary>
    public class PageChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 改变后的页
        /// </summary>
        private int _NewPage;

        public int NewPage
        {
            get { return _NewPage; }
        }

        /// <summary>
        /// Carries the page number already adjusted for StartAtOne by the control.
        /// </summary>
        public PageChangedEventArgs(RoutedEvent EventToRaise, int NewPage)
            : base(EventToRaise)
        {
            _NewPage = NewPage;
        }
    }

}
