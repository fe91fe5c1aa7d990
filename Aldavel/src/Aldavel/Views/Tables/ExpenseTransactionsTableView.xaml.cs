/*
 * Holds no logic beyond loading its XAML; the table's layout and data bindings are declared there.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for ExpenseTransactionsTableView.xaml
    /// </summary>
    public partial class ExpenseTransactionsTableView : UserControl
    {
        public ExpenseTransactionsTableView()
        {
            this.InitializeComponent();
        }
    }
}
