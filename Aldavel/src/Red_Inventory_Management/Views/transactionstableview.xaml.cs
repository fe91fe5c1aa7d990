/*
 * User-control code-behind that loads its XAML layout and makes a button open its attached context
 * menu on an ordinary left click rather than only on right-click.
 */
using System.Windows.Controls;


using System.Windows;
using System.Windows.Controls.Primitives;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for TransactionsTableView.xaml
    /// </summary>
    public partial class TransactionsTableView : UserControl
    {
        public TransactionsTableView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The as-cast gives null for a sender that is not a Button, so the menu step is
            // skipped.
            if (button != null)
            {
                // Open the context menu manually
                button.ContextMenu.IsOpen = true;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
