using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using task_2_sample.ViewModel;

namespace task_2_sample.Views
{
    /// <summary>
    /// Interaction logic for Sample_2UserControl.xaml
    /// </summary>
    public partial class Sample_2UserControl : UserControl
    {
        public event Action PrintCompleted;

        public Sample_2UserControl()
        {
            InitializeComponent();
        }

        public FlowDocument GetDocument()
        {
            return DocumentViewer.Document;
        }

        private void MyDataGrid_Loaded(object Sender, RoutedEventArgs e)
        {

            // Call this method after your DataGrid is fully loaded or after updating the ItemsSource
            HideEmptyColumns(MyDataGrid);
        }
        /// <summary>
        /// Generated cells can only be read once the rows are realised, so this runs from Loaded;
        /// changing ItemsSource later will not hide columns again.
        /// </summary>
        private void HideEmptyColumns(DataGrid dataGrid)
        {
            foreach (var column in dataGrid.Columns)
            {
                // True when at least one row has non-blank text: the column has content and stays
                // visible.
                bool columnHasContent = dataGrid.Items.Cast<object>().Any(item =>
                {
                    // Cells that are not realized, or whose content is not a TextBlock, count as
                    // having content, so such columns stay visible.
                    var cellContent = column.GetCellContent(item) as TextBlock;
                    return cellContent == null || !string.IsNullOrWhiteSpace(cellContent.Text);
                });

                // Set the column visibility based on whether it has content
                column.Visibility = columnHasContent ? Visibility.Visible : Visibility.Collapsed;
            }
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
                    // Check the number of invoice items
                    var itemCount = (DataContext as task_2_sample.ViewModel.Sample_2ViewModel)?.Sample_2Model?.Products?.Count ?? 0;

                    // Up to 10 items keeps the following section on the same page; with 11 or more
                    // the section starts on a new page. Both upper branches do the same thing.
                    if (itemCount <= 10)
                    {
                        // Up to 10 items: no page break before the section
                        pageBreak.BreakPageBefore = false;
                    }
                    else if (itemCount >= 11 && itemCount <= 15)
                    {
                        // 11 to 15 items: page break before the section
                        pageBreak.BreakPageBefore = true;
                    }
                    else
                    {
                        // More than 15 items: page break before the section
                        pageBreak.BreakPageBefore = true;
                    }

                    // Set consistent properties
                    printDoc.PageWidth = printDialog.PrintableAreaWidth; // Set a fixed or dynamic page width if needed
                    // Page size follows the selected printer's printable area, so layout changes
                    // with the printer chosen.
                    printDoc.PageHeight = printDialog.PrintableAreaHeight; // Set a fixed page height if needed
                    printDoc.ColumnWidth = printDialog.PrintableAreaWidth; // Responsive column width
                    printDoc.PagePadding = new Thickness(50);
                    IDocumentPaginatorSource idpSource = printDoc;

                    // Print the document
                    printDialog.PrintDocument(idpSource.DocumentPaginator, "printing documents");
                    return;
                }
                MessageBox.Show("No Documents found for printing...");
            }
        }

    }
}
