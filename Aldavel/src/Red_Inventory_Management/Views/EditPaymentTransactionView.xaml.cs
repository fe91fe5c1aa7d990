namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for EditPaymentTransactionView.xaml
    /// </summary>
    public partial class EditPaymentTransactionView 
    {

        public EditPaymentTransactionView()
        {
            // Builds the XAML, including the InvoiceNumber ClickSelectTextBox.
            InitializeComponent();
        }
    }
}
