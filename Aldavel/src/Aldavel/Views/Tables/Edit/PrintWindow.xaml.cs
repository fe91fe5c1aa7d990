using System.Windows;
using task_2_sample.Views;
using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for PrintWindow.xaml
    /// </summary>
    public partial class PrintWindow : Window
    {
        public PrintWindow()
        {
            InitializeComponent();
        }

        // Handle combo box selection change
        private void SampleSelector_SampleChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only ComboBoxItem entries are handled; a deselection sets SelectedItem to null and
            // leaves the current content shown.
            if (SampleSelectors.SelectedItem is ComboBoxItem selectedItem)
            {
                // The match is on the item's displayed text, so renaming an item in the XAML
                // silently stops its view from loading.
                string selectedSample = selectedItem.Content.ToString()!;

                // Handle sample selection
                if (selectedSample == "Sample 1")
                {
                    // A new view is built on every selection, so switching back to a sample never
                    // reuses earlier state.
                    Sample_1UserControl view = new();
                    ContentArea.Content = view;
                }
                else if (selectedSample == "Sample 2")
                {
                    Sample_2UserControl view = new();
                    ContentArea.Content = view;
                }
            }
        }

        // Example of resetting after print operation
        private void OnPrintCompleted()
        {
            // Reset the combo box after printing
            SampleSelectors.SelectedIndex = -1; // Deselect the selected item
        }
    }
}
