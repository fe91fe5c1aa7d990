/*
 * Backs the password recovery screen, where the user enters a mobile number, a key and an email
 * address. The send command looks up the client by mobile number, checks the key, stores the
 * client id, fetches the user credentials and emails them to the entered address. If the number is
 * unknown or the key does not match, a message box is shown and the email step is not reached. The
 * property getters turn null into an empty string for bindings.
 */
using BusinessLayer;
using CommonLib;
using Common;
using Red_Inventory_Management.Model;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using UnitOfWorkDemo.Core.Models.Client;
using Aldavel.Service;
using Module.EmailSenderSmtp.Services;
using EntityLayer;
using Red_Inventory_Management.Notifications;

namespace Aldavel.ViewModel.Login
{
    public class ForgotViewModel : BindableBase
    {
        #region Private member fields

        /// <summary>
        /// Service used both for the client lookup and for fetching the credentials.
        /// </summary>
        private IManageLogin _manageLogin;
        private string _inputMobile;
        private string _email;
        private ICommand _sendPasswordCommand;
        /// <summary>
        /// Backing field for Key. The key check reads this field directly, so it is still null, not
        /// empty, until Key is read or set.
        /// </summary>
        public string _key;
        #endregion

        #region Constructor

        public ForgotViewModel(IManageLogin manageLogin)
        {
            _manageLogin = manageLogin;
        }
        #endregion

        #region Public properties
        public string InputMobile
        {
            get
            {
                if (_inputMobile == null)
                {
                    _inputMobile = "";
                }
                return _inputMobile;
            }
            set
            {
                SetProperty(ref _inputMobile, value);
            }
        }

        public string Email
        {
            get
            {
                if (_email == null)
                {
                    _email = "";
                }
                return _email;
            }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        public string Key
        {
            get
            {
                if (_key == null)
                {
                    _key = "";
                }
                return _key;
            }
            set
            {
                SetProperty(ref _key, value);
            }
        }

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        public ICommand SendPasswordCommand => _sendPasswordCommand ?? (_sendPasswordCommand = new RelayCommand(SendPassword));

        #endregion

        #region Private functions

        /// <summary>
        /// Send an email to user with user id and password
        /// </summary>
        /// <param name="obj"></param>
        private void SendPassword(object obj)
        {
            // Sets the busy state before the lookup starts.
            UiServices.SetBusyState();
            // InputMobile is an empty string if never set, so the lookup then runs with "".
            ClientDTO clientDTO = _manageLogin.ClientsGetByMobile(InputMobile);

            if (clientDTO == null)
            {
                MessageBox.Show("Mobile number is not valid", CommonInfo.Caption);
                return;
            }

            // An exact, case-sensitive comparison against the key stored for the client.
            if (clientDTO.KeyForSoftware != _key)
            {
                MessageBox.Show("Key is not valid", CommonInfo.Caption);
                return;
            }

            // Stored in CommonInfo before the user list is fetched.
            CommonInfo.ClientId = clientDTO.Id;

            var users = _manageLogin.GetUserIdPassword();

            SendEmail(users);

        }

        /// <summary>
        /// Builds the body as numbered blocks, "User 1", "User Id : ...", "Password : ...", each
        /// followed by a blank line. It is sent to the address in _email, and an info notification
        /// naming that address follows.
        /// </summary>
        private void SendEmail(List<UserEntity> users)
        {
            EmailSender commonFuncMail = new EmailSender(null);

            StringBuilder sb = new StringBuilder();

            var commonFuncLatest = new CommonFuncDI();
            int i = 1;
            foreach (var item in users)
            {
                sb.AppendLine("User " + (i++));
                sb.AppendLine("User Id : " + item.Username);
                sb.AppendLine("Password : " + item.Password);
                sb.AppendLine();
            }
            // The subject is "Your Credential", and the user list follows a fixed opening line.
            commonFuncMail.SendEmail(_email, "Your Credential", "Here is your user id and password.\r\n" + sb.ToString(), null);
            NotificationProvider.Info(CommonInfo.Caption, "Please check your email " + _email);
        }

        #endregion

    }
}
