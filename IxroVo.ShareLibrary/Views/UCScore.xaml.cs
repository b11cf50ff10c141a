/*
 * A five-star rating control whose Score dependency property drives the star colors. A click on a
 * star computes a new score from that button's Tag. It raises ClickStar with the old and new
 * scores, then sets Score. The property-changed callback repaints every star. The control handles
 * its clicks in code-behind, and callers can also set Score directly to repaint.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for UCScore.xaml
    /// </summary>
    public partial class UCScore : UserControl
    {
        /// <summary>
        /// The default 0 does not invoke the callback, so the stars start with whatever foreground
        /// the XAML gives them until Score first changes.
        /// </summary>
        public static readonly DependencyProperty ScoreProperty =
                         DependencyProperty.Register("Score", typeof(int), typeof(UCScore),
                         new PropertyMetadata (0,new PropertyChangedCallback(ScorePropertyChanged)));

        //Orange color
        SolidColorBrush selectedColor
                    = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F78E01"));
        //Gray color
        SolidColorBrush unSelectedColor
                        = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#dcdcdc"));
        /// <summary>
        /// btnList is filled at the end of the constructor. The changed callback walks this list,
        /// so Score must not change before construction finishes.
        /// </summary>
        List<Button> btnList;
        public int Score
        {
            get { return (int)GetValue(ScoreProperty); }
            set { SetValue(ScoreProperty, value); }
        }

        private static void ScorePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCScore uc5StarScore = d as UCScore;
            // Values above 5 or below 0 are stored in Score but leave the stars unchanged.
            if (uc5StarScore == null || (int)e.NewValue >5 || (int)e.NewValue<0)
                return;

            foreach (Button star in uc5StarScore.btnList)
            {
                // A star is orange when its Tag is below the new score. For example, score 3
                // colors stars tagged 0, 1 and 2 orange and the rest gray, and score 0 turns all
                // of them gray.
                if (Convert.ToInt32(star.Tag) < Convert.ToInt32(e.NewValue))
                {
                    star.Foreground = uc5StarScore.selectedColor;
                }
                else
                {
                    star.Foreground = uc5StarScore.unSelectedColor;
                }
            }
        }

        public UCScore()
        {
            InitializeComponent();
            this.btn1.Click += new RoutedEventHandler(Btn_Click);
            this.btn2.Click += new RoutedEventHandler(Btn_Click);
            this.btn3.Click += new RoutedEventHandler(Btn_Click);
            this.btn4.Click += new RoutedEventHandler(Btn_Click);
            this.btn5.Click += new RoutedEventHandler(Btn_Click);
            btnList = new List<Button>() { btn1, btn2, btn3, btn4, btn5 };
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // A star's Tag is taken as its zero-based position. Clicking the star tagged 2 gives
            // score 3.
            int newScore =Convert.ToInt32(btn.Tag)+1;
            // ClickStar fires before Score is assigned, so handlers can still read the old value
            // from the control. It fires even when the same star is clicked again. In that case
            // SetValue sees no change and the callback does not run.
            OnClickStar(Score,newScore);
            Score = newScore;
        }
        public delegate void ClickStarHandler(object sender, int oldScore, int newScore);
        public event ClickStarHandler ClickStar;

        /// <summary>
        /// The event is raised on the calling thread with this control as the sender. Nothing
        /// happens when no handler is attached.
        /// </summary>
        public void OnClickStar(int oldScore, int newScore)
        {
            if (ClickStar != null)
            {
                ClickStar(this, oldScore, newScore);
            }
        }
    }
}
