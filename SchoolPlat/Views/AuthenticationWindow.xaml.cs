/*
 * Keeps the phone number passed to the constructor in TelPhoneNumber. It is set after
 * InitializeComponent, so the window's elements exist by then, and it can be changed afterwards.
 */
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using System.Windows;

namespace SchoolPlat.Views
{
    /// <summary>
    /// AuthenticationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuthenticationWindow : Window
    {
        private string telPhoneNumber;

        public string TelPhoneNumber
        {
            get { return telPhoneNumber; }
            set { telPhoneNumber = value; }
        }

        public AuthenticationWindow(string phoneNumber)
        {
            InitializeComponent();
            TelPhoneNumber = phoneNumber;
        }
    }
}
