/*
 * Attached property for a TextBlock that rebuilds its Inlines so every match of the search text is
 * shown yellow, black and bold. The work happens only when SearchText changes. Matching ignores
 * case, while the original casing of the text is kept in the output.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Aldavel.Views.Behavior
{
    public class HighlightBehavior
    {
        /// <summary>
        /// The default is an empty string, which shows the text with no highlighting.
        /// </summary>
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.RegisterAttached("SearchText", typeof(string), typeof(HighlightBehavior),
                new PropertyMetadata("", OnSearchTextChanged));

        public static string GetSearchText(DependencyObject obj) =>
            (string)obj.GetValue(SearchTextProperty);

        public static void SetSearchText(DependencyObject obj, string value) =>
            obj.SetValue(SearchTextProperty, value);

        /// <summary>
        /// Has no effect on anything other than a TextBlock.
        /// </summary>
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlock textBlock)
            {
                // Text is read before Inlines is cleared, because clearing the inlines also
                // empties Text.
                string originalText = textBlock.Text;
                string searchText = e.NewValue?.ToString() ?? "";
                textBlock.Inlines.Clear();

                if (string.IsNullOrWhiteSpace(searchText))
                {
                    textBlock.Inlines.Add(originalText);
                    return;
                }

                // Both strings are lowercased for matching, and the found positions are used to
                // cut the original text. This relies on lowercasing keeping the string length
                // unchanged.
                int index = originalText.ToLower().IndexOf(searchText.ToLower());
                int lastIndex = 0;

                // Matches do not overlap, because each search resumes right after the previous
                // match. For "Apple pie" with "p", the runs are "A", [p], "", [p], "le ", [p],
                // then "ie".
                while (index != -1)
                {
                    // Add non-highlighted part
                    string beforeHighlight = originalText.Substring(lastIndex, index - lastIndex);
                    textBlock.Inlines.Add(new Run(beforeHighlight));

                    // Add highlighted part
                    string highlightPart = originalText.Substring(index, searchText.Length);
                    textBlock.Inlines.Add(new Run(highlightPart)
                    {
                        Background = Brushes.Yellow,
                        Foreground = Brushes.Black,
                        FontWeight = FontWeights.Bold
                    });

                    lastIndex = index + searchText.Length;
                    index = originalText.ToLower().IndexOf(searchText.ToLower(), lastIndex);
                }

                // Add remaining text
                if (lastIndex < originalText.Length)
                {
                    textBlock.Inlines.Add(originalText.Substring(lastIndex));
                }
            }
        }
    }
}
