/*
 * Main window code-behind that loads its layout, opens the Windows calculator on request, and
 * closes the notification provider when the window closes.
 */
using Red_Inventory_Management.Notifications;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {

            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void openCalculator(object Sender, RoutedEventArgs e)
        {
            // Starts calc.exe as a separate process that keeps running on its own.
            Process.Start("calc.exe");
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
            // Closes NotificationProvider as the window closes.
            NotificationProvider.Close();
        }
    }
}
