using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for SettingEditBarcode.xaml
    /// </summary>
    public partial class SettingEditBarcode : UserControl
    {
        /// <summary>
        /// Loads the barcode settings markup only.
        /// </summary>
        public SettingEditBarcode()
        {
            InitializeComponent();
        }
    }
}
