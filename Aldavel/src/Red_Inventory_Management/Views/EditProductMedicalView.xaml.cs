/*
 * Code-behind for the medical product editing control, which loads its XAML layout and lets a
 * document button run the view model's DocumentCommand from a click handler instead of a binding.
 */
using Red_Inventory_Management.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for EditProductMedicalView.xaml
    /// </summary>
    public partial class EditProductMedicalView : UserControl
    {

        public EditProductMedicalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs DocumentCommand only when the DataContext is an EditProductMedicalViewModel and the
        /// command reports it can execute with a null parameter.
        /// </summary>
        private void DocumentButton_Click(object sender, RoutedEventArgs e)
        {
            // Get the ViewModel
            var viewModel = this.DataContext as EditProductMedicalViewModel;

            if (viewModel != null && viewModel.DocumentCommand.CanExecute(null))
            {
                viewModel.DocumentCommand.Execute(null);
            }
            else
            {
                // Shows two message boxes in turn, the second saying whether the DataContext was
                // the expected view model type or not.
                System.Windows.MessageBox.Show("PartnerVM is not assigned or DocumentCommand cannot execute.");
                System.Windows.MessageBox.Show(viewModel == null ? "ViewModel is NULL" : "ViewModel found");
            }
        }

        private void CompanyNameAvailableBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }

}
