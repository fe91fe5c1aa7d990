/*
 * Async contract to create a Razorpay QR code for a rupee amount, check its status, and close it.
 */
namespace Aldavel.ViewModel.RazorPay;

public interface IRazorpayQrService
{
    Task<QrCodeResult> CreateQrCodeAsync(decimal amountInRupees, string name, string description, bool singleUse = true);
    Task<QrCodeStatus> GetQrStatusAsync(string qrId);
    Task CloseQrCodeAsync(string qrId);
}
