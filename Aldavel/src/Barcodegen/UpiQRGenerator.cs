/*
 * Turns a UPI id and an amount into a PNG QR code returned as Base64 text, or null when the id is
 * blank.
 */
using QRCoder;

namespace Barcodegen
{
    public static class UpiQRGenerator
    {
        public static string GenerateUPIQRCodeBase64(string upiId, string amount)
        {
            if (string.IsNullOrWhiteSpace(upiId))
                return null;

            // The payee name is fixed and the currency is INR, while the amount goes in exactly as
            // given.
            string upiData = $"upi://pay?pa={upiId}&pn=Receiver&am={amount}&cu=INR";

            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            {
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(upiData, QRCodeGenerator.ECCLevel.Q);
                using (PngByteQRCode pngQRCode = new PngByteQRCode(qrCodeData))
                {
                    byte[] qrCodeImageBytes = pngQRCode.GetGraphic(20);
                    return Convert.ToBase64String(qrCodeImageBytes);
                }
            }
        }
    }
}
