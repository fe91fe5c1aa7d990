using System.Windows;

namespace Aldavel.Views.DocumentViewer
{
    /// <summary>
    /// The images attached to a party or a transaction; its DataContext is the DocumentViewerViewModel
    /// the opening screen gives it.
    /// </summary>
    public partial class DocumentViewer : Window
    {
        public DocumentViewer()
        {
            InitializeComponent();
        }
    }
}
