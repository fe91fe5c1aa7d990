using System.Windows;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for EditItemWindow.xaml
    /// </summary>
    public partial class EditItemWindow : Window
    {
        public EditItemWindow()
        {
            // Creates the named EIWindow and ConCon1 elements from the XAML.
            InitializeComponent();
        }
    }
}
