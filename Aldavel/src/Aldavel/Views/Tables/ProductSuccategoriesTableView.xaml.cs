/*
 * Code-behind for a table user control defined in XAML.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for ProductSuccategoriesTableView.xaml
    /// </summary>
    public partial class ProductSuccategoriesTableView : UserControl
    {
        public ProductSuccategoriesTableView()
        {
            // Builds the child elements declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}
