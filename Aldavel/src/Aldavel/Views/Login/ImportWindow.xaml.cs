/*
 * Opens the import window with a view model built directly from new helper objects, and gives that
 * model a reference back to this window.
 */
using System.Windows;
using System.Windows.Controls;
using CommonLib;
using GoogleDriveHelper;
using Aldavel.ViewModel.Login;

namespace Aldavel.Views.Login
{
    /// <summary>
    /// Interaction logic for ImportWindow.xaml
    /// </summary>
    public partial class ImportWindow : Window
    {
        public ImportWindow()
        {
            InitializeComponent();
            // The object initializer sets ImportWindow before DataContext is assigned below.
            ImportViewModel viewModel = new(new CommonFuncDI(), new FileConfig())
            {
                ImportWindow = this
            };
            DataContext = viewModel;
        }
    }
}
