/*
 * Replaces the default paste in a TextBox with one that turns line breaks into spaces. Setting
 * ReplaceEnterWithSpace to true registers a preview handler for routed commands on the TextBox.
 * The handler lets every command but Paste pass and reads the clipboard text. It swaps line breaks
 * for spaces and writes the result at the caret or over the selection. It then marks the command
 * handled so the built-in paste does not also run.
 */
using log4net;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Aldavel.ViewModel.Behaviour
{
    public static class PasteSanitizerBehavior
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly DependencyProperty ReplaceEnterWithSpaceProperty =
    DependencyProperty.RegisterAttached(
        "ReplaceEnterWithSpace",
        typeof(bool),
        typeof(PasteSanitizerBehavior),
        new PropertyMetadata(false, OnChanged));

        public static bool GetReplaceEnterWithSpace(DependencyObject obj) =>
            (bool)obj.GetValue(ReplaceEnterWithSpaceProperty);

        public static void SetReplaceEnterWithSpace(DependencyObject obj, bool value) =>
            obj.SetValue(ReplaceEnterWithSpaceProperty, value);

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox tb)
            {
                if ((bool)e.NewValue)
                    CommandManager.AddPreviewExecutedHandler(tb, OnPreviewExecuted);
                else
                    CommandManager.RemovePreviewExecutedHandler(tb, OnPreviewExecuted);
            }
        }

        private static void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Command != ApplicationCommands.Paste)
                    return;

                // Without text on the clipboard the command is left unhandled, so the normal paste
                // runs.
                if (!Clipboard.ContainsText())
                    return;

                string text = Clipboard.GetText();

                // "\r\n" is replaced first so a Windows line break becomes one space, not two:
                // "a\r\nb" becomes "a b".
                text = text.Replace("\r\n", " ")
                   .Replace("\n", " ")
                   .Replace("\r", " ");

                if (sender is TextBox tb)
                {
                    // Insert sanitized text manually
                    int caret = tb.CaretIndex;

                    // A selection is removed first and the paste goes at its start. Example:
                    // "hello" with selection start 1 and length 3 becomes "ho"; pasting "XY" at 1
                    // gives "hXYo" and puts the caret at 3.
                    if (tb.SelectionLength > 0)
                    {
                        int start = tb.SelectionStart;
                        tb.Text = tb.Text.Remove(start, tb.SelectionLength);
                        caret = start;
                    }

                    tb.Text = tb.Text.Insert(caret, text);
                    tb.CaretIndex = caret + text.Length;
                }

                e.Handled = true;
            
            }
            catch (Exception ex)
            {
                // Handled is not set when an exception is thrown, so in that case the built-in
                // paste still runs.
                log.Error(ex.Message + ex.InnerException + ex.StackTrace);
            }
        }
    }
}
