/*
 * User control code-behind with no logic of its own; everything shown is declared in XAML.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for SettingEditPartnerView.xaml
    /// </summary>
    public partial class SettingEditPartnerView : UserControl
    {
        public SettingEditPartnerView()
        {
            InitializeComponent();
        }
    }
}
