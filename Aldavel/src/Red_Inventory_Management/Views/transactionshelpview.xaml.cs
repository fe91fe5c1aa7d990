/*
 * User-control code-behind with no logic of its own; its constructor only builds the visual tree
 * described in XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for TransactionsHelpView.xaml
    /// </summary>
    public partial class TransactionsHelpView : UserControl
    {
        public TransactionsHelpView()
        {
            InitializeComponent();
        }
    }
}
