using System.Windows;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for ListDetailsWindow.xaml
    /// </summary>
    public partial class ListDetailsWindow : Window
    {
        public ListDetailsWindow()
        {
            // Loads the window's XAML; must run before the window is shown.
            InitializeComponent();
        }
    }
}
