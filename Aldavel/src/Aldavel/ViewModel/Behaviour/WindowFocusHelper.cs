/*
 * Gives a window keyboard focus once it has loaded, when its attached AutoFocus property is set to
 * true.
 */
using System.Windows;

namespace Aldavel.ViewModel.Behaviour
{
    public static class WindowFocusHelper
    {
        public static readonly DependencyProperty AutoFocusProperty =
            DependencyProperty.RegisterAttached("AutoFocus", typeof(bool), typeof(WindowFocusHelper), new PropertyMetadata(false, OnAutoFocusChanged));

        public static bool GetAutoFocus(Window window)
        {
            return (bool)window.GetValue(AutoFocusProperty);
        }

        public static void SetAutoFocus(Window window, bool value)
        {
            window.SetValue(AutoFocusProperty, value);
        }

        private static void OnAutoFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window && (bool)e.NewValue)
            {
                // The lambda is not kept, so it stays subscribed for the window's lifetime;
                // setting AutoFocus to false later does not remove it.
                window.Loaded += (sender, args) => window.Focus();
            }
        }
    }
}
