/*
 * Shows short coloured messages. Info, Error and Alert differ only in background colour and all go
 * through Show, which builds a borderless, topmost window that does not take focus. Every window
 * is created and closed on the UI thread through OnUiThread. OpenWindows lists the windows still
 * shown, so each new one is placed above them and Close can shut them all. A window leaves the
 * list in its Closed handler, whether a click, the timer or Close closed it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Red_Inventory_Management.Notifications
{
    /// <summary>
    /// Shows a short message with its title in a small window at the bottom right of the screen,
    /// above any still open. Each closes when clicked or after a few seconds. Callable from any
    /// thread: the window is shown on the UI thread.
    /// </summary>
    public static class NotificationProvider
    {
        private static readonly TimeSpan ShowFor = TimeSpan.FromSeconds(6);
        /// <summary>
        /// This list is read and changed only inside OnUiThread actions, so it is used from one
        /// thread.
        /// </summary>
        private static readonly List<Window> OpenWindows = new List<Window>();

        public static void Info(string title, string message)
        {
            Show(title, message, Brushes.SteelBlue);
        }

        public static void Error(string title, string message)
        {
            Show(title, message, Brushes.Firebrick);
        }

        public static void Alert(string title, string message)
        {
            Show(title, message, Brushes.DarkOrange);
        }

        /// <summary>
        /// Closes every message still shown.
        /// </summary>
        public static void Close()
        {
            OnUiThread(() =>
            {
                // The loop runs over a copy because each Closed handler removes its window from
                // OpenWindows.
                foreach (var window in OpenWindows.ToList())
                {
                    window.Close();
                }
            });
        }

        private static void OnUiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no running Application the action is dropped and no message appears.
            if (dispatcher == null)
            {
                return;
            }
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // From another thread the message is queued, so the caller returns before the
                // window exists.
                dispatcher.BeginInvoke(action);
            }
        }

        private static void Show(string title, string message, Brush background)
        {
            OnUiThread(() =>
            {
                var content = new StackPanel { Margin = new Thickness(12) };
                content.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap });
                content.Children.Add(new TextBlock { Text = message, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });

                var window = new Window
                {
                    Content = content,
                    Background = background,
                    Width = 340,
                    SizeToContent = SizeToContent.Height,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = true
                };

                // Stacked above the messages already shown.
                var area = SystemParameters.WorkArea;
                // Messages are spaced 8 units apart. With a work area bottom of 1040, the first
                // message ends at 1032; if it is 80 high its top is 952, so the next one ends at
                // 944.
                double bottom = OpenWindows.Count > 0 ? OpenWindows.Min(w => w.Top) - 8 : area.Bottom - 8;
                window.Left = area.Right - window.Width - 8;
                window.Top = bottom;
                // Top is only a placeholder until SizeToContent gives the height. This handler
                // then moves the window so its bottom edge sits at bottom.
                window.SizeChanged += (s, e) => window.Top = bottom - e.NewSize.Height;
                window.MouseLeftButtonUp += (s, e) => window.Close();

                var timer = new DispatcherTimer { Interval = ShowFor };
                timer.Tick += (s, e) => window.Close();
                // The timer is stopped so a window already closed by a click does not get closed
                // again when the timer ticks.
                window.Closed += (s, e) =>
                {
                    timer.Stop();
                    OpenWindows.Remove(window);
                };

                OpenWindows.Add(window);
                window.Show();
                timer.Start();
            });
        }
    }
}
