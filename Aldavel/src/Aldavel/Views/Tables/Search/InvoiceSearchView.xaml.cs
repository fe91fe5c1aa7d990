using System.Windows.Controls;

namespace Aldavel.Views.Tables.Search
{
    /// <summary>
    /// Interaction logic for InvoiceSearchView.xaml
    /// </summary>
    public partial class InvoiceSearchView : UserControl
    {
        public InvoiceSearchView()
        {
            // The markup declares only an empty grid.
            this.InitializeComponent();
        }
    }
}
