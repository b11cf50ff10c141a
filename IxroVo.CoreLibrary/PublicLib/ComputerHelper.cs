/*
 * Reads local machine details: a hardware code hashed from the computer name and a physical
 * adapter's MAC, that adapter's IPv4 address, and the OS version string. Both network methods
 * choose the adapter through GetPhysicsNetworkCard.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 本机信息帮助类
    /// </summary>
    public static class ComputerHelper
    {
        /// <summary>
        /// 物理网卡（以太网、无线）
        /// </summary>
        private static NetworkInterface GetPhysicsNetworkCard()
        {
            // Keeps Ethernet and Wi-Fi adapters and sorts those that are up first, since true
            // sorts above false. The sort is stable, so ties keep their enumeration order. Returns
            // null when there is no such adapter.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                .FirstOrDefault();
        }

        /// <summary>
        /// 机器码：计算机名与物理网卡MAC地址的MD5
        /// </summary>
        public static string GetHardwareCode()
        {
            NetworkInterface card = GetPhysicsNetworkCard();
            // With no adapter only the machine name is hashed, so the code then changes only if
            // the name does.
            string mac = card == null ? string.Empty : card.GetPhysicalAddress().ToString();
            return MD5EncryptHelper.Encry(Environment.MachineName + mac).ToUpper();
        }

        /// <summary>
        /// 物理网卡的IPv4地址，没有时返回空字符串
        /// </summary>
        public static string GetPhysicsNetworkCardIP()
        {
            NetworkInterface card = GetPhysicsNetworkCard();
            if (card == null)
            {
                return string.Empty;
            }
            // Takes the first IPv4 unicast address and skips IPv6 addresses.
            var address = card.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? string.Empty : address.Address.ToString();
        }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
