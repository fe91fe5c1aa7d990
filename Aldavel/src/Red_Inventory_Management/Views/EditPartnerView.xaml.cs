namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for EditPartnerView.xaml
    /// </summary>
    public partial class EditPartnerView 
    {

        public EditPartnerView()
        {
            // Builds the XAML, including the PartnerName ClickSelectTextBox.
            InitializeComponent();
        }
    }
}
