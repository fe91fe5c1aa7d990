/*
 * Code-behind for a user control whose constructor only loads its XAML layout and sets no data
 * context itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for SetupConnectionMenuView.xaml
    /// </summary>
    public partial class SetupConnectionMenuView : UserControl
    {
        public SetupConnectionMenuView()
        {
            InitializeComponent();
        }
    }
}
