/*
 * Drives the webcam capture window. The constructor picks the first video capture device found,
 * and the three commands start capture, take a picture and stop capture on the supplied control.
 * Capture saves the current frame as a timestamped PNG under CapturedImages in the working
 * directory, raises OnClose with its path and then closes Window, so Window must be set before
 * Capture runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Red_Inventory_Management.Model;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WebEye.Controls.Wpf;

namespace Aldavel.ViewModel.DocumentViewerViewer
{
	public class WebCamViewModel
	{
		public ICommand StartCommand { get; }
		public ICommand CaptureCommand { get; }
		public ICommand StopCommand { get; }
		private readonly WebCameraControl _webCamera;
		private WebCameraId _camera;
		public string FilePath { get; set; }

		public delegate void CloseDlg(string filePath);
		public event CloseDlg? OnClose;
		public Window Window { get; set; }

		public WebCamViewModel(WebCameraControl webCamera)
		{
			_webCamera = webCamera ?? throw new ArgumentNullException(nameof(webCamera));

			var cameras = _webCamera.GetVideoCaptureDevices();
			if (cameras.Count() > 0)
			{
				_camera = cameras.ElementAt(0);
			}

			// Start is enabled only when a device was found. Capture and Stop are enabled only
			// while the control is capturing.
			StartCommand = new RelayCommand(_ => Start(), _ => _camera != null);
			CaptureCommand = new RelayCommand(_ => Capture(), _ => _webCamera.IsCapturing);
			StopCommand = new RelayCommand(_ => Stop(), _ => _webCamera.IsCapturing);
		}

		// Methods
		private void Start()
		{
			if (_camera is not null)
			{
				_webCamera.StartCapture(_camera);
			}
		}

		private void Capture()
		{
			if (_webCamera.IsCapturing)
			{
				var image = _webCamera.GetCurrentImage();
				var hBitmap = image.GetHbitmap();

				try
				{
					var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

					string outputDirectory = Path.Combine(Environment.CurrentDirectory, "CapturedImages");
					Directory.CreateDirectory(outputDirectory);
					// The name is precise to the second. FileMode.Create replaces an earlier
					// capture taken within the same second.
					string filePath = Path.Combine(outputDirectory, $"Capture_{DateTime.Now:yyyyMMdd_HHmmss}.png");
					using (var fileStream = new FileStream(filePath, FileMode.Create))
					{
						var encoder = new PngBitmapEncoder();
						encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
						encoder.Save(fileStream);
					}
					FilePath = filePath;
					if (OnClose != null)
					{
						// The subscriber receives the path before the window closes.
						OnClose(filePath);
					}
					Window.Close();
				}
				finally
				{
					image.Dispose();
				}
			}
		}

		private void Stop()
		{
			if (_webCamera.IsCapturing)
			{
				_webCamera.StopCapture();
			}
		}

	}
}
