/*
 * Attached Body property that sets a WPF WebBrowser's content from an HTML string through
 * NavigateToString each time the value changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Aldavel.Views.Behavior
{
    public class WebBrowserBehavior
    {
        public static string GetBody(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BodyProperty);
        }

        public static void SetBody(DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(BodyProperty, body);
        }

        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.RegisterAttached("Body", typeof(string),
                typeof(WebBrowserBehavior),
                new PropertyMetadata(OnChanged));

        /// <summary>
        /// The target is cast directly, so attaching Body to anything but a WebBrowser throws
        /// InvalidCastException. A null or empty body is replaced by a single space so the browser
        /// still navigates and replaces the previous page.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = (WebBrowser)d;
            var body = (string)e.NewValue;
            webBrowser.NavigateToString(string.IsNullOrEmpty(body) ? " " : body);
        }
    }
}
