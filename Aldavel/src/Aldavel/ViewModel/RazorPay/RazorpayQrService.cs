/*
 * Wraps the Razorpay client to create, check and close fixed-amount UPI QR codes, and copies the
 * SDK's results into small plain classes. The constructor builds one client from the key pair, and
 * all three methods share it. Each method runs the blocking SDK request on a thread-pool task so
 * callers can await it. Amounts go out and come back as whole paisa.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Razorpay.Api;

namespace Aldavel.ViewModel.RazorPay
{
    public class QrCodeResult
    {
        public string Id { get; set; }
        public string ImageUrl { get; set; }
        public string Status { get; set; }
        public int PaymentAmount { get; set; }  // in paisa
    }

    public class QrCodeStatus
    {
        public string Status { get; set; }
        public int PaymentsCountReceived { get; set; }
        public int PaymentsAmountReceived { get; set; }       // total received in paisa
    }

    public class RazorpayQrService : IRazorpayQrService
    {
        private readonly RazorpayClient _client;

        public RazorpayQrService(string keyId, string keySecret)
        {
            _client = new RazorpayClient(keyId, keySecret);
        }

        public async Task<QrCodeResult> CreateQrCodeAsync(
            decimal amountInRupees,
            string name,
            string description,
            bool singleUse = true)
        {
            // The rupee amount is scaled to paisa and cast to int, which drops any fraction
            // instead of rounding: 12.345 becomes 1234.5 and is sent as 1234. The code expires
            // thirty minutes after creation, given in Unix seconds.
            var options = new Dictionary<string, object>
            {
                { "type", "upi_qr" },
                { "name", name },
                { "usage", singleUse ? "single_use" : "multiple_use" },
                { "fixed_amount", true },
                { "payment_amount", (int)(amountInRupees * 100) },
                { "description", description },
                { "close_by", DateTimeOffset.UtcNow.AddMinutes(30).ToUnixTimeSeconds() } // optional expiry
            };

            var qrCode = await Task.Run(() => _client.QrCode.Create(options));

            // Only the id, image URL, status and amount are copied out of the created entity.
            return new QrCodeResult
            {
                Id = qrCode["id"].ToString(),
                ImageUrl = qrCode["image_url"].ToString(),
                Status = qrCode["status"].ToString(),
                PaymentAmount = Convert.ToInt32(qrCode["payment_amount"])
            };
        }

        public async Task<QrCodeStatus> GetQrStatusAsync(string qrId)
        {
            var qr = await Task.Run(() => _client.QrCode.Fetch(qrId));

            return new QrCodeStatus
            {
                Status = qr["status"].ToString(),
                PaymentsCountReceived = Convert.ToInt32(qr["payments_count_received"]),
                PaymentsAmountReceived = Convert.ToInt32(qr["payments_amount_received"])
            };
        }

        public async Task CloseQrCodeAsync(string qrId)
        {
            // Closing needs a fresh fetch of the entity first, so this makes two requests inside
            // one task.
            await Task.Run(() => _client.QrCode.Fetch(qrId).Close());
        }
    }
}
