using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for BarcodesTableView.xaml
    /// </summary>
    public partial class BarcodesTableView : UserControl
    {
        public BarcodesTableView()
        {
            // Creates the paging control named PagingControlProductsTable.
            this.InitializeComponent();
        }
    }
}
