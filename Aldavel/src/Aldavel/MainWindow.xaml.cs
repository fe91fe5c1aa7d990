using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Aldavel
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// InitializeComponent loads the markup, which declares only an empty grid, so this window
		/// shows nothing until content is added.
		/// </summary>
		public MainWindow()
		{
			this.InitializeComponent();
		}
	}
}
