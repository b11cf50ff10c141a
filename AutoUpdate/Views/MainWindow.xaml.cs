using System.Windows;

namespace AutoUpdate.Views
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			// Loads the XAML markup; named elements exist only after this call.
			this.InitializeComponent();
		}
	}
}
