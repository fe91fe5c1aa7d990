// Stand-in for the NetBarcode package (not served): a Code 128 barcode of the text, drawn by ZXing.Net
// and handed back as an ImageSharp image.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;
using ZXing.Common;

namespace NetBarcode
{
    public class Barcode
    {
        private readonly string _data;
        private readonly bool _showLabel;

        public Barcode(string data, bool showLabel)
        {
            _data = data;
            _showLabel = showLabel;
        }

        public Image GetImage()
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                // ZXing's pixel writer draws no text under the bars; the flag is passed on as given.
                Options = new EncodingOptions { Height = 100, Margin = 10, PureBarcode = !_showLabel }
            };
            var pixelData = writer.Write(_data);
            return Image.LoadPixelData<Bgra32>(pixelData.Pixels, pixelData.Width, pixelData.Height);
        }
    }
}
