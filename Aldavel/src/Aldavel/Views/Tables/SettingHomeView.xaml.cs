using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for SettingHomeView.xaml
    /// </summary>
    public partial class SettingHomeView : UserControl
    {
        public SettingHomeView()
        {
            // The markup declares only an empty grid.
            this.InitializeComponent();
        }
    }
}
