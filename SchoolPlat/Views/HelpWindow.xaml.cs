/*
 * Shows a help dialog that blurs its owner while it is open and displays the running assembly
 * version. A beta label appears or stays hidden depending on a marker in the configured API
 * address. Clicking the version text six times, each click within two seconds of the one before,
 * swaps the SoftUrl value in the user ini file to the other host. It then shuts down and starts
 * the executable again. clickCount and lastClickTime carry that click sequence from one event to
 * the next.
 */
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.PublicLib;
using System.IO;
using System.Diagnostics;

namespace SchoolPlat.Views
{
    /// <summary>
    /// HelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// Number of clicks counted so far in the sequence, and the time of the last counted click.
        /// </summary>
        private int clickCount;
        private DateTime lastClickTime = new DateTime();
        public HelpWindow()
        {
            InitializeComponent();
            Loaded += HelpWindow_Loaded;
        }

        private void HelpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            BlurEffect blurEffect = new BlurEffect();
            blurEffect.Radius = 6;
            blurEffect.KernelType = KernelType.Gaussian;
            // Owner must be set before the window is shown, or this line throws. The blur is
            // removed again in IxroVoButton_Click.
            this.Owner.Effect = blurEffect;
            this.txtVesion.Text = "ver" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // If the address contains neither marker, the label keeps the visibility set in XAML.
            if (IxroVo.CoreLibrary.CoreBase.ConfigBase.SoftApiAddress.Contains("melvivik"))
            {
                this.txtBeta.Visibility = Visibility.Collapsed;
            }
            else if (IxroVo.CoreLibrary.CoreBase.ConfigBase.SoftApiAddress.Contains("ixrovo"))
            {
                this.txtBeta.Visibility = Visibility.Visible;
            }
        }

        private void IxroVoButton_Click(object sender, RoutedEventArgs e)
        {
            this.Owner.Effect = null;
            this.Close();
        }

        private void txtVesion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Trace: the first click sets the count to 1, and clicks two to five raise it to 5
            // when each comes within 2 s of the last. The sixth click reaches the ==5 branch. A
            // gap over 2 s resets the count to 0 without counting that click.
            if (clickCount >= 1 && clickCount < 5)
            {
                if (DateTime.Now.Subtract(lastClickTime).TotalSeconds <= 2)
                {
                    lastClickTime = DateTime.Now;
                    clickCount++;
                }
                else
                {
                    clickCount = 0;
                }
                return;
            }
            else if (clickCount < 1)
            {
                lastClickTime = DateTime.Now;
                clickCount++;
                return;
            }
            else if (clickCount > 5)
            {
                clickCount = 0;
                return;
            }
            else if (clickCount == 5)
            {
                // Writes the other host into SysConfig/SoftUrl so that the next start uses the
                // other API address.
                IniHelper iniHelper = new IniHelper(IxroVo.CoreLibrary.CoreBase.ConfigBase.AppUserInfoIniFilePath);
                if (IxroVo.CoreLibrary.CoreBase.ConfigBase.SoftApiAddress.Contains("melvivik"))
                {
                    iniHelper.WriteString("SysConfig", "SoftUrl", "http://softapi.ixrovo.example");
                }
                else if (IxroVo.CoreLibrary.CoreBase.ConfigBase.SoftApiAddress.Contains("ixrovo"))
                {
                    iniHelper.WriteString("SysConfig", "SoftUrl", "http://softapi.melvivik.example");
                }
                Application.Current.Shutdown();
                // Starts the same executable again and passes the current process id as its
                // argument.
                Process.Start(System.IO.Path.Combine(Environment.CurrentDirectory, System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            }
        }
    }
}
