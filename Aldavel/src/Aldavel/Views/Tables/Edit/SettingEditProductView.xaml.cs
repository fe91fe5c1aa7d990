/*
 * User control code-behind with no logic of its own; everything shown is declared in XAML.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for SettingEditProductView.xaml
    /// </summary>
    public partial class SettingEditProductView : UserControl
    {
        public SettingEditProductView()
        {
            InitializeComponent();
        }
    }
}
