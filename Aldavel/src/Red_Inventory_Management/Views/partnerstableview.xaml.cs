/*
 * User-control code-behind whose constructor only loads the layout defined in XAML, so its content
 * and behaviour come from the markup.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using EntityLayer;
using Dapper;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for PartnersTableView.xaml
    /// </summary>
    public partial class PartnersTableView : UserControl
    {


        public PartnersTableView()
        {
            InitializeComponent();
        }
    }
}
