/*
 * A time-of-day picker: a text box shows the chosen time, and a popup lists hours and then
 * minutes. Opening the popup shows the hour list built from StartHour through EndHour. Picking an
 * hour swaps to a minute list stepped by IntervalMinute. Picking a minute closes the choice by
 * unchecking btnTime. Both picks write the "HH:mm" text into the box and into currentTime.
 * currentHour and currentMinute remember the last pick so the rebuilt lists can mark it as
 * selected. The watermark shows only while the box is empty.
 */
using Quabetor.HttpRequest.Models;
using IxroVo.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IxroVo.CoreLibrary.PublicLib;

namespace IxroVo.ShareLibrary.Views
{
    /// <summary>
    /// Interaction logic for UCTimeSelector.xaml
    /// </summary>
    public partial class UCTimeSelector : UserControl
    {
        /// <summary>
        /// Changes are pushed into txtWater by the callback below. An empty default leaves the
        /// watermark blank and lets Loaded fill in the current time.
        /// </summary>
        public static readonly DependencyProperty WaterMarkTextProperty
                              = DependencyProperty.Register("WaterMarkText", typeof(string),
                              typeof(UCTimeSelector),
                              new PropertyMetadata(string.Empty, WaterMarkTextPropertyChanged));

        public static readonly DependencyProperty StartHourProperty
                              = DependencyProperty.Register("StartHour", typeof(int),
                              typeof(UCTimeSelector),
                              new PropertyMetadata(6));

        /// <summary>
        /// The default range of 6 through 21 inclusive gives 16 hour entries, from 06:00 to 21:00.
        /// </summary>
        public static readonly DependencyProperty EndHourProperty
                              = DependencyProperty.Register("EndHour", typeof(int),
                              typeof(UCTimeSelector),
                              new PropertyMetadata(21));

        /// <summary>
        /// The step is in minutes and must be at least 1. Both LoadHours and LoadMinutes divide by
        /// it or step by it.
        /// </summary>
        public static readonly DependencyProperty IntervalMinuteProperty
                              = DependencyProperty.Register("IntervalMinute", typeof(int),
                              typeof(UCTimeSelector),
                              new PropertyMetadata(1));

        private string currentTime;

        /// <summary>
        /// The getter returns whatever the text box holds. The setter only stores the value, which
        /// is applied to the box when the control loads. A value set after Loaded is returned by
        /// the getter only after the next pick.
        /// </summary>
        public string CurrentTime
        {
            get
            {
                return txtTime.Text;
            }
            set
            {
                currentTime = value;
            }
        }

        public UCTimeSelector()
        {
            InitializeComponent();

            this.Loaded += UCTimeSelector_Loaded;
            this.popup.Opened += Popup_Opened;
            this.txtTime.TextChanged += TxtTime_TextChanged;
        }

        private void UCTimeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // With no preset time and no watermark, the box starts at the current time. For
            // example, 9:05 shows "09:05" and records hour "9" and minute "5" unpadded, which
            // matches how the lists compare them. With a watermark, the box stays empty so the
            // watermark shows.
            if (string.IsNullOrEmpty(currentTime))
            {
                if (string.IsNullOrEmpty(WaterMarkText))
                {
                    DateTime curDateTime = DateTime.Now;
                    txtTime.Text = curDateTime.ToString("HH:mm");
                    currentHour = curDateTime.Hour.ToString();
                    currentMinute = curDateTime.Minute.ToString();
                }
            }
            else
            {
                txtTime.Text = currentTime;
                // The preset string goes through DateTime.Parse, so it must be a time that Parse
                // accepts. Otherwise Loaded throws FormatException.
                DateTime curTime = DateTime.Parse(currentTime);
                currentHour = curTime.Hour.ToString();
                currentMinute = curTime.Minute.ToString();
            }
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // Every opening starts over at the hour list and rebuilds it, so changes to StartHour
            // or EndHour show up on the next open.
            this.lsHours.Visibility = Visibility.Visible;
            this.lsMinutes.Visibility = Visibility.Collapsed;
            LoadHours();
        }
        public string WaterMarkText
        {
            get { return (string)GetValue(WaterMarkTextProperty); }
            set { SetValue(WaterMarkTextProperty, value); }
        }

        private static void WaterMarkTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {           
            UCTimeSelector uctimeSelector = d as UCTimeSelector;
            if (uctimeSelector == null)
                return;        
            // The text is copied directly into txtWater. Visibility is handled separately by
            // TxtTime_TextChanged.
            uctimeSelector.txtWater.Text = e.NewValue.ToString();
        }

          #region Properties 


          /// <summary>
          /// 可选择开始时间的小时数
          /// </summary>
          public int StartHour
          {
              get { return (int)GetValue(StartHourProperty); }
              set { SetValue(StartHourProperty, value); }
          }

          /// <summary>
          /// 可选择结束时间的小时数
          /// </summary>
          public int EndHour
          {
              get { return (int)GetValue(EndHourProperty); }
              set { SetValue(EndHourProperty, value); }
          }

          /// <summary>
          /// 分钟间隔
          /// </summary>
          public int IntervalMinute
          {
              get { return (int)GetValue(IntervalMinuteProperty); }
              set { SetValue(IntervalMinuteProperty, value); }
          }
        
        #endregion
        /// <summary>
        /// These hold unpadded numbers, such as "7" and "5". They are compared with the unpadded Id
        /// of each list item to set IsSelected.
        /// </summary>
        string currentHour = string.Empty;
        string currentMinute = string.Empty;
        /// <summary>
        /// Each RadioButton's Tag carries the DicModel built by LoadHours or LoadMinutes. The
        /// model's Tag "0" marks an hour item, and "1" marks a minute item.
        /// </summary>
        private void rbtnSelect_Click(object sender, RoutedEventArgs e)
        {
            DicModel itemModel = (sender as RadioButton).Tag as DicModel;
            if (itemModel == null)
                return;
           
            if (itemModel.Tag == "0")
            {
                this.lsHours.Visibility = Visibility.Collapsed;
                this.lsMinutes.Visibility = Visibility.Visible;
                // The minute list is built from the chosen hour's Id, so every minute entry
                // carries that hour in its text.
                LoadMinutes(itemModel);
                currentHour = itemModel.Id;
            }
            else if (itemModel.Tag == "1")
            {
                currentMinute = itemModel.Id;
                // Unchecking btnTime is the step that ends the selection once a minute is chosen.
                // Picking an hour leaves it checked, so the minute list stays available.
                this.btnTime.IsChecked = false;
            }
            // An hour pick already writes text such as "08:00" before any minute is chosen, so
            // CurrentTime is valid after either step.
            this.txtTime.Text = itemModel.DicName;
            currentTime = itemModel.DicName;

        }

        private void TxtTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtTime.Text))
            {
                txtWater.Visibility = Visibility.Visible;
            }
            else
            {
                txtWater.Visibility = Visibility.Collapsed;
            }

        }
        /// <summary>
        /// 加载小时
        /// </summary>
        private void LoadHours()
        {
            // The popup height follows the minute step. For example, step 1 gives i = 60/1/8 = 7
            // and a height of 8*50+10 = 410. Step 5 gives i = 12/8 = 1 and a height of 110. Step
            // 15 gives i = 0 and a height of 60.
            int i = 60 / IntervalMinute / 8;
            if (IntervalMinute * i < 60)
            {
                this.gridTime.Height = (i + 1) * 50 + 10;
            }
            else
            {
                this.gridTime.Height = (i + 1) * 50 + 10;
            }


            List<DicModel> hourList = new List<DicModel>();
            // Both ends are inclusive. If StartHour is greater than EndHour, the list is empty.
            for (int i1 = StartHour; i1 <= EndHour; i1++)
            {
                DicModel itemModel = new DicModel()
                {
                    Id = i1.ToString(),
                    DicName = string.Format("{0}:00", i1.ToString().PadLeft(2, '0')),
                    Tag = "0",
                    IsSelected = i1.ToString() == currentHour
                };
                hourList.Add(itemModel);
            }
            this.lsHours.ItemsSource = hourList;
        }
        /// <summary>
        /// 加载分钟
        /// </summary>
        /// <param name="hour"></param>
        private void LoadMinutes(DicModel hour)
        {
            List<DicModel> minuteList = new List<DicModel>();
            // Minutes run from 0 up to but not including 60. For example, step 15 gives 0, 15, 30
            // and 45, and with hour "7" the texts are "07:00" to "07:45".
            for (int i1 = 0; i1 < 60; i1 += IntervalMinute)
            {
                DicModel itemModel = new DicModel()
                {
                    Id = i1.ToString(),
                    DicName = string.Format("{0}:{1}", hour.Id.PadLeft(2, '0'), i1.ToString().PadLeft(2, '0')),
                    Tag = "1",
                    IsSelected = i1.ToString() == currentMinute
                };
                minuteList.Add(itemModel);
            }
            this.lsMinutes.ItemsSource = minuteList;
        }
    }
}
