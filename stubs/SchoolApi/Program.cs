// 学校 Web API 与文件服务器的替身（stand-in）：控制台程序入口。
using System;
using System.IO;
using System.Threading;

namespace SchoolApi
{
    class Program
    {
        /// <summary>
        /// 按 settings.json（或第一个参数给出的设置文件）启动，一直运行到进程结束
        /// </summary>
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json");
            var server = new ApiServer(Settings.Load(file));
            Console.WriteLine("SchoolApi listening on {0}", server.Start());
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
