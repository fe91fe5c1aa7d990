/*
 * WPF editing control code-behind; its constructor only loads the XAML markup that defines the
 * control's content.
 */
using System.Windows;
using System.Windows.Controls;
using AutocompleteUserControlMVVM;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EditPartyPaymentTransactionView.xaml
    /// </summary>
    public partial class EditPartyPaymentTransactionView : UserControl
    {
        public EditPartyPaymentTransactionView()
        {
            InitializeComponent();
        }
    }
}
