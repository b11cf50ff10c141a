/*
 * Kills every running process named SchoolPlat, then shows the main window bound to a view model
 * whose download URL comes from the first command-line argument.
 */
using System.Diagnostics;
using System.Windows;
using AutoUpdate.Views;
using AutoUpdate.ViewModels;

namespace AutoUpdate
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
	        foreach (Process process in Process.GetProcessesByName("SchoolPlat"))
	        {
		        process.Kill();
	        }

			MainViewModel viewModel = new MainViewModel();
			// At least one command-line argument is required, because the URL is read directly
			// from the first one.
			viewModel.UpdateUrl = e.Args[0];
			MainWindow mainWindow = new MainWindow();
			mainWindow.DataContext = viewModel;
			this.MainWindow = mainWindow;
			mainWindow.Show();
            base.OnStartup(e);
        }
    }
}
