/*
 * Creates or changes login users. The view model starts as a new record, and setting EditUser
 * switches it to editing and fills UserID and Role from that user. Save checks the username,
 * password and confirmation. It then either modifies the user or, for a new one, checks that the
 * name is free, updates or adds the client record when a mobile number is shown and given, and
 * adds the user. Close hands SaveEdit back as the dialog result when NewUserWindow is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using BusinessLayer;
using Common;
using CommonLib;
using EntityLayer;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using UnitOfWorkDemo.Core.Models.Client;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Adds a login user through IManageLogin (NewUserWindow), or, with EditUser set, changes one
    /// (EditUserWindow). With a mobile number (first user after a licence) the client record of
    /// that number gets the key, software type and dates.
    /// </summary>
    public class NewUserViewModel : EditItemModel<UserEntity>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IManageLogin _manageLogin;

        public NewUserViewModel(IManageLogin manageLogin, bool showMobileNumber, string mobileNumber)
            : base(new UserEntity(), true, "User")
        {
            _manageLogin = manageLogin;
            ShowMobileNumber = showMobileNumber;
            MobileNumber = mobileNumber;
        }

        public string Key { get; set; }
        public SoftwareType SoftwareType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public Window NewUserWindow { get; set; }
        public bool ShowMobileNumber { get; }
        /// <summary>
        /// Every RoleEnum value is offered for the role choice.
        /// </summary>
        public List<RoleEnum> Roles { get; } = new List<RoleEnum>((RoleEnum[])Enum.GetValues(typeof(RoleEnum)));

        private UserEntity _editUser;
        /// <summary>The user being changed; null adds a new one.</summary>
        public UserEntity EditUser
        {
            get => _editUser;
            set
            {
                // The return of SetProperty is not checked, so NewRecord, UserID and Role are set
                // again even when the same user is assigned.
                SetProperty(ref _editUser, value);
                NewRecord = value == null;
                UserID = value?.Username;
                // Clearing EditUser resets the role to Admin and sets UserID to null.
                Role = value?.Role ?? RoleEnum.Admin;
            }
        }

        private string _userID;
        public string UserID { get => _userID; set => SetProperty(ref _userID, value); }
        private string _password;
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        private string _confirm;
        public string Confirm { get => _confirm; set => SetProperty(ref _confirm, value); }
        private string _mobileNumber;
        public string MobileNumber { get => _mobileNumber; set => SetProperty(ref _mobileNumber, value); }
        private RoleEnum _role = RoleEnum.Admin;
        public RoleEnum Role { get => _role; set => SetProperty(ref _role, value); }

        protected override bool Save(object parameter)
        {
            // The password comes from a visible PasswordBox passed as the parameter; otherwise the
            // bound Password is kept. Confirm always comes from its binding.
            if (parameter is PasswordBox box && box.IsVisible)
                Password = box.Password;
            if (string.IsNullOrWhiteSpace(UserID) || string.IsNullOrEmpty(Password))
            {
                NotificationProvider.Error(CommonInfo.Caption, "Please, enter a username and a password.");
                return false;
            }
            if (Password != Confirm)
            {
                NotificationProvider.Error(CommonInfo.Caption, "Password and confirm password do not match.");
                return false;
            }
            try
            {
                // On the edit path the old name and password identify the user, and a user without
                // an Id is sent as Guid.Empty. The store's result is returned with no message.
                if (EditUser != null)
                    return _manageLogin.ModifyUser(EditUser.Username, EditUser.Password, UserID, Password, Confirm, Role.ToString(), EditUser.Id ?? Guid.Empty);
                // IsValidUserID returning true means the name is already taken.
                if (_manageLogin.IsValidUserID(UserID))
                {
                    NotificationProvider.Error(CommonInfo.Caption, "User " + UserID + " already exists.");
                    return false;
                }
                // UpdateClient runs first, and AddClient runs whenever it returns false: both when
                // no client has the number and when the update itself returns false.
                if (ShowMobileNumber && !string.IsNullOrEmpty(MobileNumber) && !UpdateClient(MobileNumber, Password))
                    _manageLogin.AddClient(new ClientPost
                    {
                        MobileNumber = MobileNumber, Password = Password, Name = UserID, UserId = UserID, SoftwareType = SoftwareType,
                        KeyForDesktop = Key, StartDateForDesktopSoft = StartDate, ExpiryDateForDesktopSoft = EndDate
                    });
                // The user is added after the client step, so a client change stays even if
                // AddUser fails.
                bool added = _manageLogin.AddUser(UserID, Password, Role);
                if (added)
                {
                    // On success, Item is replaced by a new entity holding the saved name,
                    // password and role.
                    Item = new UserEntity(UserID, Password) { Role = Role };
                    NotificationProvider.Info("User Added", "User: " + UserID);
                }
                return added;
            }
            catch (Exception ex)
            {
                // Any exception from the store calls is logged and counts as not saved.
                log.Error("NewUserViewModel-Save", ex);
                return false;
            }
        }

        /// <summary>
        /// Gives the client of this mobile number the key, software type and dates (and the
        /// password when one is given). False when no client has the number.
        /// </summary>
        public bool UpdateClient(string mobileNumber, string password)
        {
            var client = _manageLogin.ClientsGetByMobile(mobileNumber);
            if (client == null)
                return false;
            // The same Key is sent as both Key and KeyForDesktop, and Name and Id come from the
            // stored client.
            return _manageLogin.UpdateClient(new ClientUpdate
            {
                Id = client.Id, MobileNumber = mobileNumber, Password = password ?? client.Password, Name = client.Name,
                Key = Key, KeyForDesktop = Key, StartDateForDesktopSoft = StartDate, ExpiryDateForDesktopSoft = EndDate, SoftwareType = SoftwareType
            });
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        protected override bool Close(object parameter)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and hands SaveEdit
            // back to the caller. Without NewUserWindow, the window holding the parameter is
            // closed; failing that, only CloseWindowFlag is set.
            if (NewUserWindow != null)
                NewUserWindow.DialogResult = SaveEdit;
            else if (Window.GetWindow(parameter as DependencyObject) is Window window)
                window.Close();
            else
                CloseWindowFlag = true;
            return true;
        }
    }
}
