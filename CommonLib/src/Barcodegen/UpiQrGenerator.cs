using QRCoder;
using System;

namespace Barcodegen
{
    public static class UpiQRGenerator
    {
        public static string GenerateUPIQRCodeBase64(string upiId, string amount, bool showAmountInQRCode)
        {
            if (string.IsNullOrWhiteSpace(upiId)) return null;


            string upiUrl = null;
            if (showAmountInQRCode)
            {
                upiUrl = $"upi://pay?pa={upiId}&pn=Receiver&am={amount}&cu=INR";
            }
            else
            {
                upiUrl = $"upi://pay?pa={upiId}&pn=Receiver&cu=INR";
            }

            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            {
                QRCodeData data = qrGenerator.CreateQrCode(upiUrl, QRCodeGenerator.ECCLevel.Q);
                PngByteQRCode png = new PngByteQRCode(data);
                // Uses Q-level error correction, 20 pixels per module, and draws the quiet-zone
                // border.
                byte[] pngBytes = png.GetGraphic(20, drawQuietZones: true);
                return Convert.ToBase64String(pngBytes);
            }
        }
    }
}
