// Stand-in for the Razorpay package (billing service, not served). QR codes are kept in this process;
// each one's image is drawn locally with QRCoder. Billing answers unpaid: nothing here records a
// payment, so every code reports no payment received.
using QRCoder;

namespace Razorpay.Api
{
    public class RazorpayClient
    {
        public RazorpayClient(string key, string secret)
        {
        }

        public QrCode QrCode { get; } = new QrCode();
    }

    public class QrCode
    {
        private static readonly Dictionary<string, QrCode> Created = new Dictionary<string, QrCode>();
        private readonly Dictionary<string, object> _attributes = new Dictionary<string, object>();

        public object this[string key]
        {
            get { return _attributes[key]; }
        }

        public QrCode Create(Dictionary<string, object> options)
        {
            var qr = new QrCode();
            foreach (var option in options)
            {
                qr._attributes[option.Key] = option.Value;
            }
            string id = "qr_" + Guid.NewGuid().ToString("N");
            qr._attributes["id"] = id;
            qr._attributes["status"] = "active";
            qr._attributes["payments_count_received"] = 0;
            qr._attributes["payments_amount_received"] = 0;

            string imagePath = Path.Combine(Path.GetTempPath(), id + ".png");
            var data = new QRCodeGenerator().CreateQrCode(id, QRCodeGenerator.ECCLevel.M);
            File.WriteAllBytes(imagePath, new PngByteQRCode(data).GetGraphic(10));
            qr._attributes["image_url"] = new Uri(imagePath).AbsoluteUri;

            lock (Created)
            {
                Created[id] = qr;
            }
            return qr;
        }

        public QrCode Fetch(string id)
        {
            lock (Created)
            {
                return Created[id];
            }
        }

        public QrCode Close()
        {
            _attributes["status"] = "closed";
            return this;
        }
    }
}
