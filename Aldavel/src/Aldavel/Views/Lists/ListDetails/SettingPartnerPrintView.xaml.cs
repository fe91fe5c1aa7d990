/*
 * Code-behind for a user control whose whole layout comes from its XAML; the constructor only
 * loads that markup.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Lists.ListDetails
{
    /// <summary>
    /// Interaction logic for SettingPartnerPrintView.xaml
    /// </summary>
    public partial class SettingPartnerPrintView : UserControl
    {
        public SettingPartnerPrintView()
        {
            InitializeComponent();
        }
    }
}
