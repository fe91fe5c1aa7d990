/*
 * User-control code-behind whose only member, the constructor, calls InitializeComponent to build
 * the control tree from its XAML.
 */
using EntityLayer;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for VehicleDetailsView.xaml
    /// </summary>
    public partial class VehicleDetailsView : UserControl
    {
        public VehicleDetailsView()
        {
            InitializeComponent();
        }
    }
}
