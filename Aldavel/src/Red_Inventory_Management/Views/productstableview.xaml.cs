/*
 * Code-behind whose constructor loads the control's XAML layout; display and behaviour are defined
 * in the markup.
 */
using System.Windows.Controls;




namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for ProductsTableView.xaml
    /// </summary>
    public partial class ProductsTableView : UserControl
    {
       
        public ProductsTableView()
        {
            InitializeComponent();
        }
    }
}
