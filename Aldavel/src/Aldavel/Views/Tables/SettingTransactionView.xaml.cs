/*
 * User control whose constructor only loads its XAML, where the visible content and bindings are
 * defined.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for SettingTransactionView.xaml
    /// </summary>
    public partial class SettingTransactionView : UserControl
    {
        public SettingTransactionView()
        {
            this.InitializeComponent();
        }
    }
}
