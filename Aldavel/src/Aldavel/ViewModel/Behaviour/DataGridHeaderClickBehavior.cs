/*
 * Runs a bound ICommand when a DataGridColumnHeader is clicked, passing the header's column as the
 * parameter. The attached Command is read again at click time, so swapping one non-null command
 * for another needs no rewiring.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Aldavel.ViewModel.Behaviour
{
    public static class DataGridHeaderClickBehavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(
                "Command",
                typeof(ICommand),
                typeof(DataGridHeaderClickBehavior),
                new PropertyMetadata(null, OnCommandChanged));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only DataGridColumnHeader targets are wired; setting the property on other elements
            // has no effect.
            if (d is DataGridColumnHeader header)
            {
                if (e.NewValue != null)
                {
                    // Removing before adding keeps a single Click handler when the command
                    // changes; a null command detaches it.
                    header.Click -= Header_Click;
                    header.Click += Header_Click;
                }
                else
                {
                    header.Click -= Header_Click;
                }
            }
        }

        private static void Header_Click(object sender, RoutedEventArgs e)
        {
            if (sender is DataGridColumnHeader header && GetCommand(header) is ICommand command)
            {
                command.Execute(header.Column);
            }
        }
    }
}
