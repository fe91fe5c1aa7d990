/*
 * Code-behind for a table user control; apart from loading its XAML it adds no behaviour of its
 * own.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for TransactionSummaryTableView.xaml
    /// </summary>
    public partial class TransactionSummaryTableView : UserControl
    {
        public TransactionSummaryTableView()
        {
            this.InitializeComponent();
        }
    }
}
