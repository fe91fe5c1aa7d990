/*
 * Code-behind for a user control whose constructor only loads its XAML layout and adds no
 * behaviour.
 */
using System.Windows.Controls;
namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for InventoryListDetailsView.xaml
    /// </summary>
    public partial class InventoryListDetailsView : UserControl
    {
        public InventoryListDetailsView()
        {
            InitializeComponent();
        }
    }
}
