/*
 * A ListBox that carries a prompt string and a column count, where the count is recomputed from
 * the window width and a minimum column width. Changing either WindowWidth or ColumnMinWidth takes
 * the window width minus the left margin, raises it to at least one column width, divides and
 * rounds, then writes Columns, whose callback throws on any value below 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVo.ControlLibrary
{
    public class IxroVoListBox:ListBox
    {
        public static readonly DependencyProperty EmptyPromptProperty;
        public static readonly DependencyProperty ColumnsProperty;       
        public static readonly DependencyProperty ColumnMinWidthProperty;
        public static readonly DependencyProperty WindowWidthProperty;
        static IxroVoListBox()
        {
            EmptyPromptProperty = DependencyProperty.Register("EmptyPrompt", typeof(string), typeof(IxroVoListBox), new PropertyMetadata(string.Empty));
            // Columns stays at 3 until WindowWidth or ColumnMinWidth is set, because default
            // values do not run the width callbacks that overwrite it.
            ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(IxroVoListBox), new PropertyMetadata(3, new PropertyChangedCallback(OnColumnsChanged)));
            ColumnMinWidthProperty = DependencyProperty.Register("ColumnMinWidth", typeof(double), typeof(IxroVoListBox), new PropertyMetadata(200.00, new PropertyChangedCallback(OnColumnMinWidthChanged)));
            WindowWidthProperty=DependencyProperty.Register("WindowWidth",typeof(double),typeof(IxroVoListBox),new PropertyMetadata(1024.00,new PropertyChangedCallback(OnWindowWidthChanged)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IxroVoListBox), new FrameworkPropertyMetadata(typeof(IxroVoListBox)));
        }

        public string EmptyPrompt
        {
            get { return (string)GetValue(EmptyPromptProperty); }
            set { SetValue(EmptyPromptProperty, value); }
        }


        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        private static void OnColumnsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            int newItem = (int)e.NewValue;
            // A count below 1 throws from the change callback; the width callbacks cannot produce
            // one because they clamp the width before dividing.
            if (newItem < 1)
            {
                throw new ArgumentOutOfRangeException("Columns");
            }
            (sender as IxroVoListBox).Columns = newItem;
        }

        public double ColumnMinWidth
        {
            get { return (double)GetValue(ColumnMinWidthProperty); }
            set { SetValue(ColumnMinWidthProperty, value); }
        }
        private static void OnColumnMinWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double newItem = (double)e.NewValue;
            if (newItem <= 0)
            {
                return;
            }
            IxroVoListBox itemList = sender as IxroVoListBox;
            // Uses the same width formula as OnWindowWidthChanged, so changing either input gives
            // the same count for the same state.
            double containerWidth = itemList.WindowWidth - itemList.Margin.Left;
            if (containerWidth < newItem)
            {
                containerWidth = newItem;
            }
            // Convert.ToInt32 rounds to the nearest integer, halves to even: with the default 1024
            // window and zero margin, 1024 / 200 = 5.12 gives 5 columns, while 500 / 200 = 2.5
            // gives 2.
            int columns = Convert.ToInt32(containerWidth / newItem);
            itemList.Columns = columns;
        }

        public double WindowWidth
        {
            get { return (double)GetValue(WindowWidthProperty); }
            set { SetValue(WindowWidthProperty, value); }
        }
        /// <summary>
        /// 应用程序窗体的宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnWindowWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double newItem = (double)e.NewValue;
            if (newItem <= 0)
            {
                return;
            }
            IxroVoListBox itemList = sender as IxroVoListBox;
            // Only the left margin is removed: a 1024 window with a left margin of 24 leaves 1000,
            // which at a 200 minimum gives 5 columns.
            newItem = newItem - itemList.Margin.Left;
            // Clamping to one column width keeps the ratio at 1 or more, so a narrow window still
            // yields one column rather than 0.
            if (newItem < itemList.ColumnMinWidth)
            {
                newItem = itemList.ColumnMinWidth;
            }
            int columns = Convert.ToInt32(newItem / itemList.ColumnMinWidth);
            itemList.Columns = columns;
        }
       
    }
}
