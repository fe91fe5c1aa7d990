/*
 * Shows the wait cursor while the UI thread is busy and clears it once the dispatcher goes idle.
 * SetBusyState sets the cursor override and starts a zero-interval DispatcherTimer at
 * ApplicationIdle priority. Its tick runs only after queued higher-priority work finishes, then
 * resets the cursor and stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Aldavel.Service
{
    public static class UiServices
    {
        private static bool IsBusy;

        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            // Calls made while already busy do nothing, so only one idle timer is pending at a
            // time.
            if (busy != IsBusy)
            {
                IsBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;

                if (IsBusy)
                {
                    new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
                }
            }
        }

        private static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer dispatcherTimer)
            {
                SetBusyState(false);
                dispatcherTimer.Stop();
            }
        }
    }
}
