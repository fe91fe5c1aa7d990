using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for PurchaseReportView.xaml
    /// </summary>
    public partial class PurchaseReportView : UserControl
    {
        public PurchaseReportView()
        {
            // Creates the LiveCharts chart named DailyChart.
            this.InitializeComponent();
        }
    }
}
