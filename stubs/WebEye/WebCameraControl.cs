// Stand-in for the WebEye web-camera control package (not served). A camera is a device: this control
// finds no capture device, so it never captures, and the program's camera buttons stay disabled.
using System.Drawing;
using System.Windows.Controls;

namespace WebEye.Controls.Wpf
{
    /// <summary>Names one capture device.</summary>
    public class WebCameraId
    {
    }

    public class WebCameraControl : UserControl
    {
        public bool IsCapturing { get; private set; }

        public IEnumerable<WebCameraId> GetVideoCaptureDevices()
        {
            return Enumerable.Empty<WebCameraId>();
        }

        public void StartCapture(WebCameraId camera)
        {
            throw new InvalidOperationException("No capture device.");
        }

        public Bitmap GetCurrentImage()
        {
            throw new InvalidOperationException("The camera is not capturing.");
        }

        public void StopCapture()
        {
            IsCapturing = false;
        }
    }
}
