using System.Windows.Controls;

namespace Aldavel.Views.BalanceSheet
{
    /// <summary>
    /// Interaction logic for BalanceSheetView.xaml
    /// </summary>
    public partial class BalanceSheetView : UserControl
    {
        /// <summary>
        /// Holds no logic of its own beyond loading its XAML.
        /// </summary>
        public BalanceSheetView()
        {
            InitializeComponent();
        }
    }
}
