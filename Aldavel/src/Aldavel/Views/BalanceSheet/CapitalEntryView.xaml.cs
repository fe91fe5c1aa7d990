using System.Windows.Controls;

namespace Aldavel.Views.BalanceSheet
{
    /// <summary>
    /// Interaction logic for CapitalEntryView.xaml
    /// </summary>
    public partial class CapitalEntryView : UserControl
    {
        /// <summary>
        /// Holds no logic of its own beyond loading its XAML.
        /// </summary>
        public CapitalEntryView()
        {
            InitializeComponent();
        }
    }
}
