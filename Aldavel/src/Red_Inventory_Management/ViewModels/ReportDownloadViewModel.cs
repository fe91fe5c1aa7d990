using Red_Inventory_Management.Model;
using Red_Inventory_Management.Views;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Red_Inventory_Management.ViewModels
{
    /// <summary>
    /// Each report flag can be toggled; AllReports follows them, true only while all three are
    /// selected.
    /// </summary>
    public class ReportDownloadViewModel : BindableBase
    {
        private bool _allReports;
        /// <summary>
        /// Gets or sets a value indicating whether all reports are selected.
        /// </summary>
        public bool AllReports
        {
            get => _allReports;
            set
            {
                // Returning early on an unchanged value stops the AllReports and individual
                // setters from triggering each other repeatedly.
                if (_allReports == value)
                    return;
                SetProperty(ref _allReports, value);

                // If AllReports is checked, also check all individual checkboxes
                if (value)
                {
                    // Each of these setters calls UpdateAllReports, which finds AllReports already
                    // true and changes nothing.
                    ExcelReport = true;
                    JsonReport = true;
                    PdfReport = true;
                }
            }
        }

        private bool _excelReport;
        /// <summary>
        /// Gets or sets a value indicating whether the Excel report is selected.
        /// </summary>
        public bool ExcelReport
        {
            get => _excelReport;
            set
            {
                if (_excelReport == value)
                    return;
                SetProperty(ref _excelReport, value);
                // Keeps AllReports in step, so clearing any one report also clears AllReports.
                UpdateAllReports();
            }
        }

        private bool _jsonReport;
        /// <summary>
        /// Gets or sets a value indicating whether the JSON report is selected.
        /// </summary>
        public bool JsonReport
        {
            get => _jsonReport;
            set
            {
                if (_jsonReport == value)
                    return;
                SetProperty(ref _jsonReport, value);
                UpdateAllReports();
            }
        }

        private bool _pdfReport;
        /// <summary>
        /// Gets or sets a value indicating whether the PDF report is selected.
        /// </summary>
        public bool PdfReport
        {
            get => _pdfReport;
            set
            {
                if (_pdfReport == value)
                    return;
                SetProperty(ref _pdfReport, value);
                UpdateAllReports();
            }
        }

        private ICommand _generateReportsCommand;
        /// <summary>
        /// Gets the command to generate the selected reports.
        /// </summary>
        public ICommand GenerateReportsCommand
        {
            get
            {
                // The command is created lazily once and reused, so bindings always see the same
                // instance.
                if (_generateReportsCommand == null)
                {
                    _generateReportsCommand = new RelayCommand(GenerateReports);
                }
                return _generateReportsCommand;
            }
        }

        private bool _hasMinimizeButton;
        /// <summary>
        /// Gets or sets a value indicating whether the window has a minimize button.
        /// </summary>
        public bool HasMinimizeButton
        {
            get => _hasMinimizeButton;
            set => SetProperty(ref _hasMinimizeButton, value);
        }
        private ICommand _closeCommand;
        /// <summary>
        /// Gets the command to close the window.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(CloseWindow);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Updates the AllReports property based on the state of individual report selections.
        /// </summary>
        private void UpdateAllReports()
        {
            // Example: Excel and JSON true, PDF false gives false, so the select-all box is
            // cleared.
            bool allSelected = ExcelReport && JsonReport && PdfReport;
            if (_allReports != allSelected)
            {
                // Writes the field through SetProperty instead of the AllReports setter, so
                // clearing AllReports never clears the other reports.
                SetProperty(ref _allReports, allSelected);
            }
        }

        private void GenerateReports(object parameter)
        {
            // With no report chosen, a warning is shown and the dialog stays open.
            if (!ExcelReport && !JsonReport && !PdfReport)
            {
                MessageBox.Show("Please select at least one report.", "Report Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Uses the first open ReportDownloadWindow; if several are open, the others are not
            // affected.
            var window = Application.Current.Windows.OfType<ReportDownloadWindow>().FirstOrDefault();
            if (window != null)
            {
                // Setting DialogResult closes a window shown with ShowDialog, and the caller
                // receives true.
                window.DialogResult = true;
            }
        }

        private void CloseWindow(object parameter)
        {
            // Centralized window closing logic
            var window = Application.Current.Windows.OfType<ReportDownloadWindow>().FirstOrDefault();
            if (window != null)
            {
                // false tells the caller the dialog was cancelled; setting it closes the window
                // when it was shown with ShowDialog.
                window.DialogResult = false;
            }
        }
    }
}
