// Stand-in for the AForge.Video.DirectShow package and AForge.Video (not served). A camera is a device:
// the device list is empty, and a capture device built from a moniker delivers no frame.
using System.Collections.ObjectModel;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString, string name)
        {
            MonikerString = monikerString;
            Name = name;
        }

        public string MonikerString { get; }
        public string Name { get; }
    }

    /// <summary>The devices of one category; this stand-in finds none.</summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category) : base(new List<FilterInfo>())
        {
        }
    }

    public class VideoCaptureDevice
    {
        private readonly string _deviceMoniker;

        public VideoCaptureDevice(string deviceMoniker)
        {
            _deviceMoniker = deviceMoniker;
        }

        public event AForge.Video.NewFrameEventHandler NewFrame;

        public bool IsRunning { get; private set; }

        public void Start()
        {
            throw new InvalidOperationException("No capture device: " + _deviceMoniker);
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }
    }
}
