namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for ProductCodeWindow.xaml
    /// </summary>
    public partial class ProductCodeWindow
    {
        /// <summary>
        /// Loads the window's XAML; the base class is declared only in the markup.
        /// </summary>
        public ProductCodeWindow()
        {
            InitializeComponent();
        }
    }
}
