/*
 * User-control code-behind: the constructor loads the XAML layout, and the class declares a
 * mouse-enter handler matching the MouseEventHandler signature so markup can attach it.
 */
using Red_Inventory_Management.Model;
using EntityLayer;

using System.Windows;
using System.Windows.Controls;
using Red_Inventory_Management.ViewModels;


namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for TableView.xaml
    /// </summary>
    public partial class TableView : UserControl
    {
        public TableView()
        {
          
            InitializeComponent();
          

        }

        private void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
           
        }
    }
}
