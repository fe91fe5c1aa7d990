/*
 * Backs the users table by running IManageLogin calls from the table actions the TableModel base
 * invokes. Refresh and filter both reload the whole list, and the search text picks the query.
 * New, edit and delete change users through modal windows or a confirmation box, then reload the
 * list so it shows the stored state.
 */
using System;
using System.Reflection;
using System.Windows;
using BusinessLayer;
using Common;
using EntityLayer;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The users table (menu USER): lists the login users through IManageLogin, adds one in
    /// NewUserWindow, edits the selected one in EditUserWindow and removes it.
    /// </summary>
    public class UsersViewModel : TableModel<UserEntity>
    {
        /// <summary>
        /// Logger named after UsersViewModel; it receives the errors caught in NewItem and
        /// EditItem.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IManageLogin _manageLogin;

        public UsersViewModel(IManageLogin manageLogin) : base(false, "User")
        {
            _manageLogin = manageLogin;
            TableName = "Users";
        }

        protected override void RefreshList(object parameter)
        {
            // An empty or null search lists users through the bool overload with true; any other
            // text is passed on as the search.
            List = string.IsNullOrEmpty(SearchText) ? _manageLogin.ListUsers(true) : _manageLogin.ListUsers(SearchText);
        }

        protected override void FilterItems(object parameter)
        {
            // Filtering runs the same query as a refresh, because the search text already chooses
            // the query.
            RefreshList(parameter);
        }

        protected override void NewItem(object parameter)
        {
            try
            {
                var newUserWindow = new NewUserWindow(_manageLogin, false);
                newUserWindow.ShowDialog();
                // Reloads after the dialog closes, however it closed; if the window throws, the
                // error is logged and the list is not reloaded.
                RefreshList(parameter);
            }
            catch (Exception ex)
            {
                log.Error("UsersViewModel-NewItem", ex);
            }
        }

        protected override void EditItem(object parameter)
        {
            // A UserEntity passed by the command becomes the selection; any other parameter leaves
            // the current selection, and with none selected nothing happens.
            if (parameter is UserEntity item)
                SelectedItem = item;
            if (SelectedItem == null)
                return;
            try
            {
                var vm = new NewUserViewModel(_manageLogin, false, "") { EditUser = SelectedItem };
                var editWin = new EditUserWindow { DataContext = vm };
                editWin.ShowDialog();
                // The dialog sets SaveEdit only on a save, so cancelling shows no notice, though
                // the list is still reloaded.
                if (vm.SaveEdit)
                    NotificationProvider.Info("User Modified", "User: " + vm.UserID);
                RefreshList(parameter);
            }
            catch (Exception ex)
            {
                log.Error("UsersViewModel-EditItem", ex);
            }
        }

        protected override void DeleteItem(object parameter)
        {
            if (parameter is UserEntity item)
                SelectedItem = item;
            if (SelectedItem == null)
                return;
            string name = SelectedItem.Username;
            if (MessageBox.Show("Are you sure you want to delete " + name + "?", CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;
            // Removal goes by username, not by id; on failure the list is left as it was.
            if (_manageLogin.RemoveUser(name))
            {
                NotificationProvider.Info("User Deleted", "User: " + name);
                RefreshList(parameter);
            }
            else
                NotificationProvider.Error(CommonInfo.Caption, "User could not be deleted.");
        }
    }
}
