/*
 * Appends exception text to a per-day file named yyyyMMdd.log in a Log folder under the
 * application base directory. Open and Close flip a static flag that every write checks; logging
 * starts enabled. Writes are serialized by a lock, and any IO failure is swallowed, so logging
 * never throws to the caller.
 */
using System;
using System.IO;
using System.Text;

namespace IxroVo.CoreLibrary.PublicLib
{
    /// <summary>
    /// 日志帮助类：写入程序目录下 Log 文件夹的当天日志文件
    /// </summary>
    public static class LogHelper
    {
        private static readonly object lockObj = new object();
        private static bool isOpen = true;

        /// <summary>
        /// 日志目录
        /// </summary>
        private static readonly string LogDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");

        /// <summary>
        /// 开启日志
        /// </summary>
        public static void Open()
        {
            isOpen = true;
        }

        /// <summary>
        /// 关闭日志
        /// </summary>
        public static void Close()
        {
            isOpen = false;
        }

        /// <summary>
        /// 记录异常
        /// </summary>
        public static void Error(Exception ex)
        {
            // A null exception writes nothing.
            if (ex != null)
            {
                Write(ex.ToString());
            }
        }

        private static void Write(string message)
        {
            if (!isOpen)
            {
                return;
            }
            try
            {
                // The lock serializes writers only within this process.
                lock (lockObj)
                {
                    Directory.CreateDirectory(LogDirectory);
                    string file = Path.Combine(LogDirectory, DateTime.Now.ToString("yyyyMMdd") + ".log");
                    // Each entry is one line with a timestamp and the [ERROR] tag, followed by the
                    // exception's full ToString text, which includes its stack trace.
                    File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss} [ERROR] {1}{2}", DateTime.Now, message, Environment.NewLine), Encoding.UTF8);
                }
            }
            catch
            {
            }
        }
    }
}
