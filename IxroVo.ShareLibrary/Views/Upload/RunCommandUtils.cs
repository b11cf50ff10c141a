/*
 * Runs an external program with its error output redirected and tracks every unfinished run. Each
 * instance adds itself to the static AllUtils on construction and removes itself on Dispose, so
 * disposing the entries kills processes still running. WaitExit starts the process, forwards each
 * stderr line through ErrorDataReceived, blocks until exit, and then disposes. Dispose runs its
 * body once: the result of Remove gates the kill.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IxroVo.ShareLibrary.Views.Upload
{
    /// <summary>
    /// 运行命令行程序（FFmpeg 转码、截图）。AllUtils 保存尚未结束的实例，界面卸载时逐个 Dispose 结束进程
    /// </summary>
    public class RunCommandUtils : IDisposable
    {
        /// <summary>
        /// Shared across all instances and guarded by locking on the list itself.
        /// </summary>
        public static List<RunCommandUtils> AllUtils = new List<RunCommandUtils>();

        private Process process;

        /// <summary>
        /// 调用者附带的对象（如源文件名）
        /// </summary>
        public object Object1 { get; set; }

        /// <summary>
        /// 程序的错误输出（FFmpeg 的进度信息），sender 为本实例
        /// </summary>
        public event DataReceivedEventHandler ErrorDataReceived;

        public RunCommandUtils(string fileName, string arguments, string workingDirectory, bool showWindow)
        {
            process = new Process();
            // UseShellExecute must be false for stderr redirection to work.
            process.StartInfo = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                CreateNoWindow = !showWindow,
                RedirectStandardError = true
            };
            // Forwards the process's stderr lines with this wrapper as sender, so subscribers can
            // read Object1. These callbacks arrive on a thread-pool thread.
            process.ErrorDataReceived += (sender, e) =>
            {
                if (ErrorDataReceived != null)
                {
                    ErrorDataReceived(this, e);
                }
            };
            lock (AllUtils)
            {
                AllUtils.Add(this);
            }
        }

        /// <summary>
        /// 启动程序并等待其结束
        /// </summary>
        public void WaitExit()
        {
            try
            {
                process.Start();
                // Asynchronous reading must begin after Start. It keeps draining stderr so the
                // child does not block on a full pipe.
                process.BeginErrorReadLine();
                process.WaitForExit();
            }
            finally
            {
                // Disposes even if Start throws, so the instance always leaves AllUtils.
                Dispose();
            }
        }

        /// <summary>
        /// 结束仍在运行的程序并移出 AllUtils
        /// </summary>
        public void Dispose()
        {
            lock (AllUtils)
            {
                // A second Dispose finds the instance already removed and returns, so the process
                // is not killed or disposed twice.
                if (!AllUtils.Remove(this))
                {
                    return;
                }
            }
            try
            {
                // HasExited throws InvalidOperationException for a process that was never started;
                // the catch below handles that case.
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
                //程序未启动
            }
            // Releases the process handle whether or not a kill happened.
            process.Dispose();
        }
    }
}
