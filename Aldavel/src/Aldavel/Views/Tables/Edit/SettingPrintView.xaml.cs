using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for SettingPrintView.xaml
    /// </summary>
    public partial class SettingPrintView : UserControl
    {
        /// <summary>
        /// Loads the print settings markup only.
        /// </summary>
        public SettingPrintView()
        {
            InitializeComponent();
        }
    }
}
