using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for ExpenseReportView.xaml
    /// </summary>
    public partial class ExpenseReportView : UserControl
    {
        public ExpenseReportView()
        {
            // Creates the LiveCharts chart named DailyChart.
            this.InitializeComponent();
        }
    }
}
