/*
 * Code-behind for a WPF search control; creating it only loads its XAML markup.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace Aldavel.Views.Tables.Search
{
    /// <summary>
    /// Interaction logic for SettingProductSearch.xaml
    /// </summary>
    public partial class SettingProductSearch : UserControl
    {
        public SettingProductSearch()
        {
            InitializeComponent();
        }
    }
}
