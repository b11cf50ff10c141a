/*
 * A toast-style window that shows MessageBoxText and dismisses itself. Win_Loaded slides it 80
 * units down to the owner's top (or to 0 with no owner) while fading it in. When that storyboard
 * completes, a 3000 ms timer starts; its Elapsed handler marshals to the UI thread and calls
 * WinClose. WinClose plays the reverse animation and closes the window once it finishes. The
 * Closed handler then reactivates the owner.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace IxroVo.ControlLibrary
{
    public partial class IxroVoNotifyMessageWindow 
    {
        /// <summary>
        /// Created only after the entrance animation completes, so it is null before that point.
        /// </summary>
        private Timer timer;
        public string MessageBoxText { get; set; }
        public IxroVoMessageBoxResult Result;

        public IxroVoNotifyMessageWindow()
        {
            InitializeComponent();
                // Bindings in the window's markup resolve against this instance. MessageBoxText
                // raises no change notification, so it has to be set before the bindings read it,
                // as IxroVoMessageBox does before calling Show.
                this.DataContext = this;
                Result = IxroVoMessageBoxResult.None;
                this.Closed+=new EventHandler(IxroVoNotifyMessageWindow_Closed);
        }

        void IxroVoNotifyMessageWindow_Closed(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                // Gives focus back to the owner once the notification is gone.
                this.Owner.Activate();
            }
        }
        private void Win_Loaded(object sender, RoutedEventArgs e)
        {
            double Top =this.Owner!=null?Owner.Top:0 ;
            // Animates Top from 80 above the owner's top down to it over 0.2 s; with the owner at
            // Top 100, the window moves from 20 to 100.
            var storyboard1 = new DoubleAnimation(Top - 80, Top, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(storyboard1, this);
            Storyboard.SetTargetProperty(storyboard1, new PropertyPath(Window.TopProperty));

            // Fades opacity from 0 to 1 over 0.1 s, running in parallel with the slide in the same
            // storyboard.
            var storyboard2 = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.1)));
            Storyboard.SetTarget(storyboard2, this);
            Storyboard.SetTargetProperty(storyboard2, new PropertyPath(OpacityProperty));

            var loadStoryboard = new Storyboard() { Children = { storyboard1, storyboard2 } };
            loadStoryboard.Completed += loadStoryboard_Completed;
            loadStoryboard.Begin();
        }

        void loadStoryboard_Completed(object sender, EventArgs e)
        {
            timer = new Timer();
            // AutoReset stays at its default of true, so Elapsed repeats every 3000 ms until
            // closeStoryboard_Completed stops the timer.
            timer.Interval = 3000;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the animation and
            // Close are pushed onto the window's dispatcher thread.
            this.Dispatcher.Invoke(new Action(() =>{
                WinClose();
            }));
        }

        /// <summary>
        /// Public so callers can dismiss the window early; it is the entrance animation reversed,
        /// sliding 80 units up and fading to 0.
        /// </summary>
        public void WinClose()
        {
            double top = this.Owner != null ? Owner.Top : 0;
            var storyboard = new DoubleAnimation(top, top - 80, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(storyboard, this);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(Window.TopProperty));

            var storyboard2 = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.1)));
            Storyboard.SetTarget(storyboard2, this);
            Storyboard.SetTargetProperty(storyboard2, new PropertyPath(OpacityProperty));

            var loadStoryboard = new Storyboard() { Children = { storyboard, storyboard2 } };
            loadStoryboard.Completed += closeStoryboard_Completed;
            loadStoryboard.Begin();
        }

        void closeStoryboard_Completed(object sender, EventArgs e)
        {
            // The timer is null if WinClose runs before the entrance animation has completed.
            if (timer != null)
            {
                timer.Stop();
            }
            this.Close();
        }
    }
}
