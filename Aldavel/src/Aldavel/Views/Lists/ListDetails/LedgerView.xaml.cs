using System.Windows;
using System.Windows.Controls;

namespace Aldavel.Views.Lists.ListDetails
{
    /// <summary>
    /// Interaction logic for LedgerView.xaml
    /// </summary>
    public partial class LedgerView : UserControl
    {
        /// <summary>
        /// Loads the ledger markup; behaviors are attached in XAML.
        /// </summary>
        public LedgerView()
        {
            InitializeComponent();
        }
    }
}
