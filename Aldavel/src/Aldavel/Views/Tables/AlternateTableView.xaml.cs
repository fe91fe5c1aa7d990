using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for AlternateTableView.xaml
    /// </summary>
    public partial class AlternateTableView : UserControl
    {
        public AlternateTableView()
        {
            // Creates the paging control named PagingControlAlternateUnit.
            this.InitializeComponent();
        }
    }
}
