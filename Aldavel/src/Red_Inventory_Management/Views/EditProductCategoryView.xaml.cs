/*
 * Code-behind for a user control that only loads its XAML layout, leaving all behaviour to the
 * markup and bindings.
 */
namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for EditProductCategoryView.xaml
    /// </summary>
    public partial class EditProductCategoryView : System.Windows.Controls.UserControl
    {

        public EditProductCategoryView()
        {
            InitializeComponent();
        }

    }
}
