/*
 * A status strip for a card device. It connects through CardHelper when loaded and then polls the
 * device on a background task. The task checks every 3 seconds that CardHelper still reports a
 * version. When the device is lost, the strip turns red, shows the connect button again and
 * unloads the device. Unloading the control stops the loop and releases the device. isStart and
 * loopToken together decide whether a running poll loop should keep going.
 */
using IxroVo.ControlLibrary;
using GalaSoft.MvvmLight;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for UCIssueCardDevice.xaml
    /// </summary>
    public partial class UCIssueCardDevice : UserControl
    {
        #region Constructor
        bool isStart = false;
        /// <summary>
        /// A fresh object is stored here on each successful connect. A loop keeps running only
        /// while this still refers to its own token, so an older loop exits once a reconnect
        /// replaces the token or Unloaded clears it.
        /// </summary>
        volatile object loopToken;
        public UCIssueCardDevice()
            : base()
        {
            InitializeComponent();
            this.Loaded += UCIssueCardDevice_Loaded;
            this.Unloaded += UCIssueCardDevice_Unloaded;
        }

        private void UCIssueCardDevice_Loaded(object sender, RoutedEventArgs e)
        {
            // The device is not touched in the designer. The isStart check prevents a second
            // connect when the control is loaded again while still connected.
            if (ViewModelBase.IsInDesignModeStatic == false && !isStart)
            {
                InitDevice();
            }
        }

        private void UCIssueCardDevice_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unload and cleanup run only when a connection is active. When CheckDevice has
            // already unloaded a lost device, isStart is false and this step is skipped.
            if (isStart)
            {
                isStart = false;
                loopToken = null;
                CardHelper.UnloadDevice();
            }
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {

            InitDevice();
        }  
        private void InitDevice()
        {
            if (CardHelper.LoadDevice())
            {
                this.txtStatus.Text = Application.Current.Resources["CardDeviceConnected"].ToString();
                this.bdStatus.Background = new SolidColorBrush(Colors.Green);
                // A width of 0 hides the connect button while connected. A width of 60 shows it
                // again for a retry.
                this.btnConnect.Width = 0;
                isStart = true;
                object token = new object();
                loopToken = token;
                Task.Factory.StartNew(() =>
                {
                    // The loop runs on a thread-pool thread. Each pass checks first and then
                    // sleeps, so a lost device is noticed within about 3 seconds. A stop request
                    // takes effect after the current sleep.
                    while (isStart && loopToken == token)
                    {
                        CheckDevice();
                        System.Threading.Thread.Sleep(3000);
                    }
                });
            }
            else
            {
                this.txtStatus.Text = Application.Current.Resources["CardDeviceNoConnected"].ToString();
                this.bdStatus.Background = new SolidColorBrush(Colors.Red);
                this.btnConnect.Width = 60;
            }
        }

        private void CheckDevice()
        {
            // An empty or null version string is taken as a disconnected device.
            if (string.IsNullOrEmpty(CardHelper.GetVerion()))
            {

                // CheckDevice runs on the background loop, so UI changes are marshalled with
                // Dispatcher.Invoke. The loop waits until the UI thread applies them.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.txtStatus.Text = Application.Current.Resources["CardDeviceNoConnected"].ToString();
                    this.bdStatus.Background = new SolidColorBrush(Colors.Red);
                    this.btnConnect.Width = 60;
                }));
                // Setting isStart to false ends the poll loop after its sleep. The device is
                // unloaded here, and Unloaded will not unload it a second time.
                isStart = false;
                CardHelper.UnloadDevice();
            }
        }
        #endregion

       
    }
}
