/*
 * User-control code-behind with no logic of its own; the constructor's single call builds the
 * control tree from its XAML markup.
 */
using System.Windows.Controls;



using Red_Inventory_Management.Model;
using EntityLayer;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for ProductCategoriesTableView.xaml
    /// </summary>
    public partial class ProductCategoriesTableView : UserControl
    {
        
        public ProductCategoriesTableView()
        {
            InitializeComponent();
           
        }
    }



    }
