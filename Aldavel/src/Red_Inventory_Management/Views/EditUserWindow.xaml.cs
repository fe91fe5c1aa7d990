/*
 * Lets the edit-user window show or hide the password by swapping a plain text box with a password
 * box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for EditUserWindow.xaml
    /// </summary>
    public partial class EditUserWindow : Window
    {
        public EditUserWindow()
        {
            InitializeComponent();
        }

        private void ShowPassword_Checked(object sender, RoutedEventArgs e)
        {
            // The password is copied before the swap so the box that becomes visible holds the
            // current password.
            passwordTextBox.Text = passwordPasswordBox.Password;
            passwordTextBox.Visibility = Visibility.Visible;
            passwordPasswordBox.Visibility = Visibility.Collapsed;
        }

        private void ShowPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            // Text typed while the password was shown is copied back so it is not lost.
            passwordPasswordBox.Password = passwordTextBox.Text;
            passwordTextBox.Visibility = Visibility.Collapsed;
            passwordPasswordBox.Visibility = Visibility.Visible;
        }
    }
}
