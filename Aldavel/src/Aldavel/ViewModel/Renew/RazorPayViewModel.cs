/*
 * Drives a UPI QR payment screen. The generate command asks the QR service for a single-use code
 * at the bound rupee amount, shows its image and starts a four-second dispatcher timer that checks
 * the code's status. Polling stops when a payment arrives, when the code reports closed, or when
 * the cancel command closes it through the service. The current code's id is the state that cancel
 * and the status check share, and neither acts until a code has been generated.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Aldavel.ViewModel.RazorPay;

namespace Aldavel.ViewModel.Renew
{
    public partial class RazorPayViewModel : ObservableObject
    {
        private readonly IRazorpayQrService _qrService;
        /// <summary>
        /// Replaced on every start and set to null on stop, so this field holds at most one running
        /// timer.
        /// </summary>
        private DispatcherTimer _pollTimer;
        /// <summary>
        /// Set only after a successful create; while it is empty, cancel and the status check
        /// return at once.
        /// </summary>
        private string _currentQrId;

        [ObservableProperty]
        private decimal amount = 100; // rupees

        [ObservableProperty]
        private string statusMessage = "Ready to generate QR";

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private BitmapImage qrImage;

        [ObservableProperty]
        private bool isQrVisible;

        [ObservableProperty]
        private string qrIdDisplay;

        public RazorPayViewModel(IRazorpayQrService qrService)
        {
            _qrService = qrService;
        }

        [RelayCommand]
        private async Task GenerateQrAsync()
        {
            try
            {
                IsBusy = true;
                StatusMessage = "Creating QR Code...";
                // Hides any earlier code while the new one is created; if creation fails it stays
                // hidden and only the error message shows.
                IsQrVisible = false;

                var qr = await _qrService.CreateQrCodeAsync(
                    Amount,
                    "WPF POS Payment",
                    $"Payment of ₹{Amount}",
                    singleUse: true);

                // The id is kept for polling and closing, and is also shown on screen.
                _currentQrId = qr.Id;
                QrIdDisplay = qr.Id;
                QrImage = new BitmapImage(new Uri(qr.ImageUrl));
                IsQrVisible = true;
                StatusMessage = "Scan the QR code with any UPI app";

                // Polling starts last, so a failed create never starts a timer.
                StartPolling();
            }
            catch (Exception ex)
            {
                StatusMessage = "Error: " + ex.Message;
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task CancelQrAsync()
        {
            if (string.IsNullOrEmpty(_currentQrId))
                return;

            try
            {
                // The timer is stopped before the close request, so no further ticks are scheduled
                // while the request is awaited.
                StopPolling();
                await _qrService.CloseQrCodeAsync(_currentQrId);
                StatusMessage = "QR Code closed";
                IsQrVisible = false;
                QrImage = null;
            }
            catch (Exception ex)
            {
                StatusMessage = "Close failed: " + ex.Message;
            }
        }

        private void StartPolling()
        {
            // Stopping any current timer first keeps repeated generates from stacking pollers.
            StopPolling();
            _pollTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(4) // poll every 4s
            };
            // Ticks run on the UI thread, so the status check can set bound properties directly.
            _pollTimer.Tick += async (s, e) => await CheckPaymentStatus();
            _pollTimer.Start();
        }

        private void StopPolling()
        {
            _pollTimer?.Stop();
            _pollTimer = null;
        }

        private async Task CheckPaymentStatus()
        {
            if (string.IsNullOrEmpty(_currentQrId))
                return;

            try
            {
                var status = await _qrService.GetQrStatusAsync(_currentQrId);

                // A received payment is checked before the status. Either outcome stops polling,
                // and any other status leaves the timer running.
                if (status.PaymentsCountReceived > 0)
                {
                    StopPolling();
                    // Paisa are divided by 100m to show rupees, so 25000 received shows as ₹250.
                    StatusMessage = $"Payment received! ₹{status.PaymentsAmountReceived / 100m}";
                    IsQrVisible = false; // hide QR
                }
                else if (status.Status == "closed")
                {
                    StopPolling();
                    StatusMessage = "QR Code expired / closed";
                    IsQrVisible = false;
                }
            }
            catch
            {
                // Polling errors are ignored
            }
        }
    }
}
