/*
 * Code-behind for a user control whose constructor only loads the XAML layout and sets no data
 * context of its own.
 */
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for PartnerTransactionsListDetailsView.xaml
    /// </summary>
    public partial class PartnerTransactionsListDetailsView : UserControl
    {
        public PartnerTransactionsListDetailsView()
        {
            InitializeComponent();
        }
    }
}
