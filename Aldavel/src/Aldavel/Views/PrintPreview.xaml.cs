using System.Windows;
using Aldavel.ViewModel.Lists;

namespace Aldavel.Views
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    /// 

    public partial class PrintPreview : Window
    {

        /// <summary>
        /// A null file path is passed on unchanged to the view model.
        /// </summary>
        public PrintPreview(string filePath = null)
        {
            InitializeComponent();

            // Create the ViewModel and pass the file path
            DataContext = new PrintPreviewViewModel(filePath,documentViewer);
        }
    }
}
