using Aldavel.ViewModel.DocumentViewerViewer;
using System.Windows;

namespace Aldavel.Views.DocumentViewer
{
    /// <summary>
    /// Camera window the document viewer opens: its WebCamViewModel drives the camera control and
    /// hands the captured file back.
    /// </summary>
    public partial class WebCam : Window
    {
        public WebCamViewModel webCamViewModel;

        public WebCam()
        {
            InitializeComponent();
            webCamViewModel = new WebCamViewModel(webCameraControl);
            DataContext = webCamViewModel;
        }
    }
}
