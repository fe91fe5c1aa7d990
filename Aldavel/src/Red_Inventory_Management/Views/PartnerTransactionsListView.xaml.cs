/*
 * Code-behind for a user control that only loads its XAML layout; its behaviour is in markup and
 * bindings.
 */
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for PartnerTransactionsListView.xaml
    /// </summary>
    public partial class PartnerTransactionsListView : UserControl
    {
        public PartnerTransactionsListView()
        {
            InitializeComponent();
        }
    }
}
