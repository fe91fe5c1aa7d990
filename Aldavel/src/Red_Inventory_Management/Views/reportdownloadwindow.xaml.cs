/*
 * Dialog window whose data context is the report-selection view model, which ends the dialog by
 * setting DialogResult.
 */
using Red_Inventory_Management.ViewModels;
using System.Windows;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for ReportDownloadWindow.xaml
    /// </summary>
    public partial class ReportDownloadWindow : Window
    {
        /// <summary>
        /// The cast runs on each read: it gives null if DataContext is unset and throws
        /// InvalidCastException for another type.
        /// </summary>
        public ReportDownloadViewModel ViewModel => (ReportDownloadViewModel)DataContext;
        public ReportDownloadWindow()
        {
            InitializeComponent();
        }
    }
}
