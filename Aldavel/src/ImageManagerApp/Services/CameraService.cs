/*
 * Lists DirectShow video input devices, streams frames from a chosen device to the caller's
 * callback, and writes a given bitmap as a JPEG under the app's Images folder. The device list is
 * read again on every listing and on every start. StopCamera has nothing to stop until StartCamera
 * has run.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System.Drawing;

namespace ImageManagerApp.Services
{
    public class CameraService
    {
        private FilterInfoCollection? _videoDevices;
        private VideoCaptureDevice? _videoSource;

        // Get list of available camera devices
        public IEnumerable<string> GetDeviceNames()
        {
            _videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            foreach (FilterInfo device in _videoDevices)
            {
                yield return device.Name;
            }
        }

        // Start capturing from the selected camera
        public void StartCamera(int deviceIndex, Action<Bitmap> onFrame)
        {
            _videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (_videoDevices.Count == 0)
                throw new Exception("No webcam found!");

            // The index refers to the list that was just enumerated, so it matches the order
            // GetDeviceNames yielded only if the devices have not changed between the two calls.
            var device = _videoDevices[deviceIndex];
            _videoSource = new VideoCaptureDevice(device.MonikerString);
            _videoSource.NewFrame += (s, e) =>
            {
                // Clone frame and send it to the callback
                var frame = (Bitmap)e.Frame.Clone();
                // The callback receives its own copy of the frame, and nothing here disposes that
                // copy.
                onFrame.Invoke(frame);
            };

            _videoSource.Start();
        }

        // Stop camera capture
        public void StopCamera()
        {
            if (_videoSource != null && _videoSource.IsRunning)
            {
                _videoSource.SignalToStop();
                _videoSource = null;
            }
        }

        public string CaptureImage(System.Drawing.Bitmap bitmap)
        {
            // Putting the ticks in the name keeps successive captures from sharing a file name.
            string fileName = $"Webcam_{DateTime.Now.Ticks}.jpg";
            string tempPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", fileName);
            bitmap.Save(tempPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            return tempPath;
        }

    }
}
