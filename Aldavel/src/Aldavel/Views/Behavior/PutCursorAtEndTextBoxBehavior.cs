/*
 * Behavior that moves a TextBox's caret to the end whenever its text changes to end with "/". It
 * attaches to any UIElement but only acts when that element is a TextBox.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace Aldavel.Views.Behavior
{
    class PutCursorAtEndTextBoxBehavior : Behavior<UIElement>
    {
        private TextBox _textBox;

        protected override void OnAttached()
        {
            base.OnAttached();
            _textBox = this.AssociatedObject as TextBox;
            if (_textBox == null)
            {
                return;
            }
            _textBox.TextChanged += _textBox_TextChanged;
        }

        /// <summary>
        /// The caret is moved only when the new text ends with "/"; other edits leave it where it
        /// is.
        /// </summary>
        private void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_textBox.Text.EndsWith("/"))
            {
                _textBox.CaretIndex = _textBox.Text.Length;
            }
        }

        /// <summary>
        /// Removes the TextChanged handler added in OnAttached so the behavior no longer holds on
        /// to the text box.
        /// </summary>
        protected override void OnDetaching()
        {
            if (_textBox == null)
            {
                return;
            }
            _textBox.TextChanged -= _textBox_TextChanged;
            base.OnDetaching();
        }
        private void TextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            this._textBox.CaretIndex = _textBox.Text.Length;
        }
    }

}
