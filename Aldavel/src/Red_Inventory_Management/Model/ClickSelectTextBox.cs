using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Red_Inventory_Management.Model
{
    /// <summary>
    /// A text box that selects all its text when it gets focus by keyboard or by a click, so typing
    /// replaces the value.
    /// </summary>
    public class ClickSelectTextBox : TextBox
    {
        public ClickSelectTextBox()
        {
            AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
            AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
        }

        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (!textBox.IsKeyboardFocusWithin)
            {
                // The first click only focuses; the focus handler then selects the text.
                e.Handled = true;
                textBox.Focus();
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
