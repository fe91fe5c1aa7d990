/*
 * Drives the login window: the constructor takes the services from dependency injection, builds
 * the LoginViewModel, and sets it as the DataContext. When the window loads it first restores
 * saved credentials and then sets keyboard focus. Saved credentials sit in a per-user file
 * encrypted with Windows data protection. The file holds the user ID and password separated by a
 * newline. The remaining handlers toggle password visibility, minimize, close, and drag the
 * window.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using static Common.CommonInfo;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.ViewModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Aldavel.ViewModel.Interfaces;

namespace Red_Inventory_Management.Views
{
    public partial class LoginWindow : Window
    {
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IServiceProvider _serviceProvider;
        private IFactory _factory;
    
        public LoginWindow
        (IManagePartners managePartner,
            IManageCompanyInformation manageCompanyInformation,
            IManageProducts manageProducts,
            IManageTransactions manageTransactions,
             IManageLogin manageLogin, IServiceProvider serviceProvider, IFactory factory
           )
        {

            InitializeComponent();
            _factory = factory;
            // The repository returned here is not stored; only the call itself happens.
            _factory.GetLoginDetailRepository();
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageLogin = manageLogin;
            _serviceProvider = serviceProvider;

            // ActivatorUtilities resolves the LoginViewModel constructor's parameters from the
            // service provider, so the view model need not be registered itself.
            LoginViewModel loginVM =
                ActivatorUtilities.CreateInstance<LoginViewModel>(_serviceProvider);

            // The view model gets a reference back to this window before it becomes the
            // DataContext, so its commands can act on the window.
            loginVM.LoginWindow = this;
            DataContext = loginVM;
            _manageProducts = manageProducts;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The credentials must load before focusing, because Focus decides where to go by
            // whether both fields are already filled.
            LoadRememberMe1();
            Focus();
        }


        private void Focus()
        {
            // Queued at Input priority, so it runs after pending higher-priority work such as
            // layout and rendering, when the boxes already hold their restored values.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // With both fields filled, focus jumps to the login button so Enter signs in at
                // once; otherwise the user starts typing in the username box.
                if (!string.IsNullOrWhiteSpace(usernameTextBox.Text) && !string.IsNullOrWhiteSpace(passwordPasswordBox.Password))
                {
                    LoginButton.Focus();
                    System.Windows.Input.Keyboard.Focus(LoginButton);
                }
                else
                {
                    usernameTextBox.Focus();
                    System.Windows.Input.Keyboard.Focus(usernameTextBox);
                }
            }), DispatcherPriority.Input);

        }

        private void LoadRememberMe1()
        {
            try
            {
                if (!File.Exists(RememberMeFile))
                {
                    return;
                }

                byte[] encryptedData = File.ReadAllBytes(RememberMeFile);
                // Decryption uses the CurrentUser scope, so only the same Windows user can read
                // the file back.
                byte[] data = ProtectedData.Unprotect(encryptedData, null, DataProtectionScope.CurrentUser);
                // Splits at the first newline only, so a password containing newlines stays whole:
                // "admin\nab\ncd" gives "admin" and "ab\ncd".
                string[] decodedValues = Encoding.UTF8.GetString(data).Split('\n', 2);

                // Content with no newline gives a single element and is ignored, leaving the file
                // in place.
                if (decodedValues.Length != 2)
                {
                    return;
                }

                var viewModel = (LoginViewModel)DataContext;
                viewModel.UserID = decodedValues[0];
                passwordPasswordBox.Password = decodedValues[1];
                rememberMeCheckbox.IsChecked = true;
            }
            catch
            {
                // Any read, decrypt, or parse failure deletes the file, so broken saved data is
                // not read again on the next start.
                DeleteRememberMe();
            }
        }


        private void DeleteRememberMe()
        {
            try
            {
                if (File.Exists(RememberMeFile))
                {
                    File.Delete(RememberMeFile);
                }
            }
            catch { }
        }

        private void ShowPassword_Checked(object sender, RoutedEventArgs e)
        {
            // The text box is filled from the password box before it is shown, so the visible copy
            // holds the current password.
            passwordTextBox.Text = passwordPasswordBox.Password;
            passwordTextBox.Visibility = Visibility.Visible;
            passwordPasswordBox.Visibility = Visibility.Collapsed;
        }

        private void ShowPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            // Copies any edits made in the plain text box back into the password box before hiding
            // it, keeping both in step.
            passwordPasswordBox.Password = passwordTextBox.Text;
            passwordTextBox.Visibility = Visibility.Collapsed;
            passwordPasswordBox.Visibility = Visibility.Visible;
        }

        private void SetupButton_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check keeps other buttons
            // from reaching it.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
        }
    }
}
