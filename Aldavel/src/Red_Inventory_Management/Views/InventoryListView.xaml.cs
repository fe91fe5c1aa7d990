/*
 * Code-behind for a user control whose constructor only loads its XAML layout; no data context is
 * set here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for InventoryListView.xaml
    /// </summary>
    public partial class InventoryListView : UserControl
    {
        public InventoryListView()
        {
            InitializeComponent();
        }

        private void ListView_Click(object sender, RoutedEventArgs e)
        {
        }
        
    }
}
