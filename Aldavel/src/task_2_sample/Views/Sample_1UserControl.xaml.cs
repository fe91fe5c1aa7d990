using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using task_2_sample.ViewModel;

namespace task_2_sample.Views
{
    /// <summary>
    /// Interaction logic for Sample_1UserControl.xaml
    /// </summary>
    public partial class Sample_1UserControl : UserControl
    {

        public event Action PrintCompleted;
        public Sample_1UserControl()
        {
            InitializeComponent();
        }

        private void Button_Clicked(object sender, RoutedEventArgs e)
        {
            // Create PrintDialog instance
            PrintDialog printDialog = new PrintDialog();

            // Show the dialog and check if the user clicked Print
            if (printDialog.ShowDialog() == true)
            {
                if (this.DocumentViewer.Document != null)
                {
                    // Get the document from the document viewer
                    FlowDocument printDoc = DocumentViewer.Document;

                    // Set consistent properties
                    printDoc.PageWidth = printDialog.PrintableAreaWidth; // Set a fixed or dynamic page width if needed
                    printDoc.PageHeight = printDialog.PrintableAreaHeight; // Page height follows the printable area
                    // The column width and the page width both come from the printer's printable
                    // width.
                    printDoc.ColumnWidth = printDialog.PrintableAreaWidth; // Responsive column width
                    printDoc.PagePadding = new Thickness(50);


                    // Printing needs the paginator, which FlowDocument exposes through this
                    // interface.
                    IDocumentPaginatorSource idpSource = printDoc;

                    // Print the document
                    printDialog.PrintDocument(idpSource.DocumentPaginator, "printing documents");
                    return;
                }
                // Shown only when the user confirmed the dialog but the viewer holds no document;
                // cancelling shows nothing.
                MessageBox.Show("No Documents found for printing...");
            }
        }

    }
}
