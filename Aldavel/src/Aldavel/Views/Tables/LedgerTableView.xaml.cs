using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for LedgerTableView.xaml
    /// </summary>
    public partial class LedgerTableView : UserControl
    {
        public LedgerTableView()
        {
            // Creates the paging control named PagingControlProductsTable.
            this.InitializeComponent();
        }
    }
}
