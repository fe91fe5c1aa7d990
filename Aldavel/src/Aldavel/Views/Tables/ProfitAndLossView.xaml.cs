using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for ProfitAndLossView.xaml
    /// </summary>
    public partial class ProfitAndLossView : UserControl
    {
        public ProfitAndLossView()
        {
            // Creates the LiveCharts chart named DailyChart.
            this.InitializeComponent();
        }
    }
}
