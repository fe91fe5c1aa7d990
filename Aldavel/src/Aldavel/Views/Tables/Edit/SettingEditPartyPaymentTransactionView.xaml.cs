/*
 * Code-behind for a user control defined entirely in XAML; the constructor does nothing beyond
 * loading the markup.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for SettingEditPartyPaymentTransactionView.xaml
    /// </summary>
    public partial class SettingEditPartyPaymentTransactionView : UserControl
    {
        public SettingEditPartyPaymentTransactionView()
        {
            InitializeComponent();
        }
    }
}
