/*
 * Downloads an installer from UpdateUrl on a background thread and reports the byte counts and a
 * percentage through bound properties. It then saves the installer under the temp folder and
 * starts it with msiexec. The window's loaded command stores the window, deletes leftover
 * *.msi.uTMP files and starts the thread. Update fills a buffer sized from the response's
 * Content-Length, writes that buffer to a .uTMP file and passes the file's path to Relaunch.
 * Exceptions in Update and Relaunch are logged through LogHelper.Error and are not shown in the
 * window.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using AutoUpdate.Views;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace AutoUpdate.ViewModels
{
	public class MainViewModel : ViewModelBase
	{
		private MainWindow mainWindow;
		//安装包下载目录
		private string downloadFilePath;
		//最新的安装包Url
		private string updateUrl;
		//已经下载的文件大小
		private int downloadedSize = 0;
		private int fileSize = 1;
		private string downloadProgress = "0%";

		/// <summary>
		/// 最新的安装包Url
		/// </summary>
		public string UpdateUrl
		{
			get { return this.updateUrl; }
			set
			{
				this.updateUrl = value;
			}
		}
		/// <summary>
		/// 已经下载的文件大小
		/// </summary>
		public int DownloadedSize
		{
			get
			{
				return this.downloadedSize;
			}
			set
			{
				this.downloadedSize = value;
				this.RaisePropertyChanged("DownloadedSize");
			}
		}
		/// <summary>
		/// 文件大小
		/// </summary>
		public int FileSize
		{
			get
			{
				return this.fileSize;
			}
			set
			{
				this.fileSize = value;
				this.RaisePropertyChanged("FileSize");
			}
		}
		/// <summary>
		/// 下载进度
		/// </summary>
		public string DownloadProgress
		{
			get
			{
				return this.downloadProgress;
			}
			set
			{
				this.downloadProgress = value;
				this.RaisePropertyChanged("DownloadProgress");
			}
		}

		
		/// <summary>
		/// 窗口加载时事件
		/// </summary>
		public ICommand MainWindowLoadedCommand
		{
			get
			{
				return new RelayCommand<object>((x) =>
				{
					mainWindow = (MainWindow)x;
					// GetTempPath ends with a separator, so this path ends in a backslash, which
					// the later file name concatenation relies on.
					downloadFilePath = System.IO.Path.GetTempPath() + @"SchoolPlat\";
					if (Directory.Exists(downloadFilePath))
					{
						// Files that cannot be deleted are skipped silently.
						foreach (var file in Directory.GetFiles(downloadFilePath, "*.msi.uTMP"))
						{
							try
							{
								System.IO.File.Delete(file);
							}
							catch
							{
							}
						}
					}
					Thread readThread = new Thread(new ThreadStart(Update));
					// A background thread does not keep the process alive, so closing the window
					// ends the application even during a download.
					readThread.IsBackground = true;
					readThread.Start();
				});
			}
		}
		/// <summary>
		/// 取消时触发事件
		/// </summary>
		public ICommand BtnCloseCommand
		{
			get
			{
				return new RelayCommand(() =>
				{
					mainWindow.Close();
				});
			}
		}

		/// <summary>
		/// 更新方法
		/// </summary>
		private void Update()
		{
			try
			{
				//1. 获取需要下载的文件的大小
				WebResponse response = WebRequest.Create(updateUrl).GetResponse();
				long totalBytes = response.ContentLength;

				//赋值,表示已经下载的文件大小
				this.DownloadedSize = 0;

				//赋值,文件大小
				this.FileSize = (int)totalBytes;

				Stream stResponse = response.GetResponseStream();

				StreamReader reader = new StreamReader(stResponse);

				// The whole file is buffered in memory, so Content-Length must be known; a value
				// of -1 makes this allocation throw, and the catch block logs the exception.
				byte[] cachebytes = new byte[totalBytes];

				int cacheDataLength = cachebytes.Length;
				int offset = 0;

				while (totalBytes > 0)
				{
					//2. 读取数据, 读取的长度
					int actualBytes = stResponse.Read(cachebytes, offset, offset + 64 * 1024 <= cacheDataLength ? 64 * 1024 : cacheDataLength - offset);
					// totalBytes is never decreased, so the loop only ends here. Once the buffer
					// is full, the requested count is 0 and Read returns 0.
					if (actualBytes == 0)
					{
						//一次数据都没有读到
						break;
					}
					//读取成功了
					offset += actualBytes;

					this.DownloadedSize += actualBytes;
					float downloadedKilByte = offset / 1024f;
					float totalKilByte = cachebytes.Length / 1024f;

					// The percentage is computed from kilobytes. For example, 76800 of 153600
					// bytes gives 75/150*100 = 50%.
					int percent = Convert.ToInt32((downloadedKilByte / totalKilByte) * 100);
					this.DownloadProgress = percent + "%";
				}

				//3. 创建存储目录,创建存储文件
				if (!Directory.Exists(downloadFilePath))
				{
					Directory.CreateDirectory(downloadFilePath);
				}

				// For a URL ending in /setup.msi this gives setup.msi, so the saved file becomes
				// setup.msi.uTMP, which matches the cleanup pattern.
				string fileName = updateUrl.Substring(updateUrl.LastIndexOf("/") + 1);

				string downloadFile = downloadFilePath + fileName + ".uTMP";

				//4. 往存储文件上写数据
				FileStream fileStream = new FileStream(downloadFile, FileMode.OpenOrCreate,
					 FileAccess.Write);
				fileStream.Write(cachebytes, 0, cachebytes.Length);

				//关流
				stResponse.Close();
				reader.Close();

				fileStream.Close();

				//启动安装包
				this.Relaunch(downloadFile);
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex);
			}
		}


		/// <summary>
		/// 下载完成后启动安装包进行更新
		/// </summary>
		/// <param name="iSetupFilePath"></param>
		private void Relaunch(string iSetupFilePath)
		{
			try
			{
				if (System.IO.File.Exists(iSetupFilePath))
				{
					// /i installs the package and /passive shows only a progress bar. The path is
					// quoted so that spaces in it are kept.
					System.Diagnostics.Process.Start("msiexec.exe",@"/passive /i """ + iSetupFilePath + @"""");
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex);
			}
		}

	}
}
