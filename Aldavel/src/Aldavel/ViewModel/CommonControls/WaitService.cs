/*
 * Shows and closes a single wait window from any thread. Both calls run synchronously on the UI
 * dispatcher. Show opens a window only when none is open, and Close clears the reference so the
 * next Show creates a new one.
 */
using System.Windows;
using System.Windows.Threading;
using Aldavel.Views.CommonControls;

namespace Aldavel.ViewModel.CommonControls
{
    public class WaitService : IWaitService
    {
        private WaitWndow _window;

        public void Show()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_window == null)
                {
                    _window = new WaitWndow();
                    _window.Show();
                }
            });
        }

        public void Close()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _window?.Close();
                _window = null;
            });
        }
    }
}
