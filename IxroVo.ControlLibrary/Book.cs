/*
 * Shows the items as a two-page spread picked by CurrentSheetIndex, and turns back or forward when
 * the user clicks the left or right half. The template supplies two presenters. ShowSheet copies
 * the matching items into them whenever the index changes, the items change or the template is
 * applied, and it does nothing until both presenters exist.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVo.ControlLibrary
{
    /// <summary>
    /// 翻页阅读器：Items 里每一项是一页，像书一样每次摊开两页。
    /// 第 0 张摊开只有右边的封面（第 0 页），第 n 张左边是第 2n-1 页、右边是第 2n 页；
    /// 点左半边翻到上一张，点右半边翻到下一张
    /// </summary>
    [TemplatePart(Name = "PART_LeftPage", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_RightPage", Type = typeof(ContentPresenter))]
    public class Book : ItemsControl
    {
        /// <summary>
        /// Set in OnApplyTemplate. They stay null if the template lacks the named part or it is not
        /// a ContentPresenter, and then no pages are shown.
        /// </summary>
        private ContentPresenter leftPage;
        private ContentPresenter rightPage;

        /// <summary>
        /// 当前摊开的是第几张（从 0 开始）
        /// </summary>
        public static readonly DependencyProperty CurrentSheetIndexProperty =
            DependencyProperty.Register("CurrentSheetIndex", typeof(int), typeof(Book), new PropertyMetadata(0, OnCurrentSheetIndexChanged));

        static Book()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Book), new FrameworkPropertyMetadata(typeof(Book)));
        }

        public int CurrentSheetIndex
        {
            get { return (int)GetValue(CurrentSheetIndexProperty); }
            set { SetValue(CurrentSheetIndexProperty, value); }
        }

        /// <summary>
        /// 摊开的张数：封面一张，之后每两页一张
        /// </summary>
        public int SheetCount
        {
            // Integer division: 0 items give 1 sheet, 4 items give 3 sheets (page 0, pages 1-2,
            // pages 3-4 with page 4 empty), and 5 items also give 3.
            get { return Items.Count / 2 + 1; }
        }

        public void NextSheet()
        {
            // Stops at the last sheet. Setting CurrentSheetIndex directly is not clamped, but
            // GetPage returns null for any page out of range, so such a sheet shows blank.
            if (CurrentSheetIndex < SheetCount - 1)
            {
                CurrentSheetIndex++;
            }
        }

        public void PreviousSheet()
        {
            if (CurrentSheetIndex > 0)
            {
                CurrentSheetIndex--;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            leftPage = GetTemplateChild("PART_LeftPage") as ContentPresenter;
            rightPage = GetTemplateChild("PART_RightPage") as ContentPresenter;
            // Catches up on an index or items that were set before the template existed.
            ShowSheet();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowSheet();
        }

        /// <summary>
        /// 页里的图片被拖动时已标记 Handled，只有点击才翻页
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // The position is in this control's coordinates, and a click exactly on the midpoint
            // counts as the right half.
            if (e.GetPosition(this).X < ActualWidth / 2)
            {
                PreviousSheet();
            }
            else
            {
                NextSheet();
            }
        }

        private static void OnCurrentSheetIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Book)d).ShowSheet();
        }

        private void ShowSheet()
        {
            if (leftPage == null || rightPage == null)
            {
                return;
            }
            // Sheet 2 shows page 3 on the left and page 4 on the right. Sheet 0 asks for page -1,
            // which GetPage turns into an empty left side.
            leftPage.Content = GetPage(CurrentSheetIndex * 2 - 1);
            rightPage.Content = GetPage(CurrentSheetIndex * 2);
        }

        private object GetPage(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index] : null;
        }
    }
}
