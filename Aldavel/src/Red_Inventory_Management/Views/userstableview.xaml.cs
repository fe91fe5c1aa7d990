/*
 * User-control code-behind containing only a constructor that builds the control from its XAML
 * markup.
 */
using System.Windows.Controls;

using System.Windows;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for UsersTableView.xaml
    /// </summary>
    public partial class UsersTableView : UserControl
    {

        public UsersTableView()
        {
            InitializeComponent();

        }
    }



   
}
