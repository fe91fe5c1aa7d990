namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for ListView.xaml
    /// </summary>
    public partial class ListView
    {
        public ListView()
        {
            // Loads the XAML, which also supplies the UserControl base type for this partial
            // class.
            InitializeComponent();
        }
    }
}
