/*
 * Runs an ICommand when a TextBox gets keyboard focus, through the attached GotFocusCommand
 * property, which acts only on TextBox targets.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aldavel.ViewModel.Behaviour
{
    public static class FocusBehaviors
    {
        public static void SetGotFocusCommand(UIElement element, ICommand value)
        {
            element.SetValue(GotFocusCommandProperty, value);
        }

        public static ICommand GetGotFocusCommand(UIElement element)
        {
            return (ICommand)element.GetValue(GotFocusCommandProperty);
        }

        public static readonly DependencyProperty GotFocusCommandProperty =
            DependencyProperty.RegisterAttached("GotFocusCommand", typeof(ICommand), typeof(FocusBehaviors),
                new PropertyMetadata(null, OnGotFocusCommandChanged));

        private static void OnGotFocusCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox textBox)
            {
                // Detaching first means changing the command never adds a second handler. A value
                // that is not an ICommand, such as null, leaves the handler detached.
                textBox.GotFocus -= TextBox_GotFocus;
                if (e.NewValue is ICommand)
                {
                    textBox.GotFocus += TextBox_GotFocus;
                }
            }
        }

        private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The command is read from the focused TextBox itself (OriginalSource) and run with a
            // null parameter, only if CanExecute(null) allows it.
            if (e.OriginalSource is TextBox textBox)
            {
                var command = GetGotFocusCommand(textBox);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
                // Marking the event handled stops GotFocus from bubbling further, even when the
                // TextBox has no command or CanExecute is false.
                e.Handled = true;
            }
        }
    }
}
