using System.Windows;
using System.Windows.Controls;

namespace Aldavel.ViewModel.Tables.Edit
{
    /// <summary>
    /// Attached property that lets a binding set a WebBrowser's Source from a string.
    /// </summary>
    public static class WebBrowserHelper
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(string), typeof(WebBrowserHelper),
            new UIPropertyMetadata(null, SourceChanged));

        public static string GetSource(DependencyObject obj)
        {
            return (string)obj.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject obj, string value)
        {
            obj.SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Objects that are not WebBrowser controls are ignored. The new value should be an absolute
        /// URI string; null or a relative path clears the browser's Source.
        /// </summary>
        private static void SourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var wb = obj as WebBrowser;
            if (wb != null)
            {
                System.Uri uri;
                wb.Source = System.Uri.TryCreate(e.NewValue as string, System.UriKind.Absolute, out uri) ? uri : null;
            }
        }
    }
}
