/*
 * Code-behind for a user control whose constructor only loads its XAML layout, with no added
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for SetupConnectionView.xaml
    /// </summary>
    public partial class SetupConnectionView : UserControl
    {
        public SetupConnectionView()
        {
            InitializeComponent();
        }
    }
}
