/*
 * Code-behind for the balance-sheet entry view; its handler allows only text input that keeps a
 * text box holding a valid decimal.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Aldavel.Views.BalanceSheet
{
    /// <summary>
    /// Interaction logic for BalanceSheetEntryView.xaml
    /// </summary>
    public partial class BalanceSheetEntryView : UserControl
    {
        public BalanceSheetEntryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the text as it would be after inserting the typed characters at the caret and
        /// blocks the input if that text is not a decimal. For example, "12" followed by "a" gives
        /// "12a", which fails, so the keystroke is dropped.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            string newText = textBox.Text.Insert(textBox.SelectionStart, e.Text);
            e.Handled = !decimal.TryParse(newText, out decimal _);
        }
    }
}
