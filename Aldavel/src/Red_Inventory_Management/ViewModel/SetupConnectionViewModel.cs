using BusinessLayer;
using Common;
using Red_Inventory_Management.Model;
using System.Windows;
using System.Windows.Input;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The database connection screen: names the database folder and name in this machine's database
    /// settings file and creates the database there. Opened when the database can't be reached and
    /// from the menu.
    /// </summary>
    public class SetupConnectionViewModel : BindableBase
    {
        private string _systemFilesPath = CommonInfo.SystemFilePath;
        private string _databaseName = CommonInfo.GetDatabaseName();
        private string _message;
        private ICommand _saveCommand;

        public string SystemFilesPath
        {
            get { return _systemFilesPath; }
            set { SetProperty(ref _systemFilesPath, value); }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set { SetProperty(ref _databaseName, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save));

        /// <summary>
        /// Writes the settings, then creates the database; the window (the parameter) closes when it can be reached.
        /// </summary>
        private void Save(object window)
        {
            DatabaseConnection.WriteDbSettings(SystemFilesPath, DatabaseName);
            if (!DatabaseConnection.CreateDatabase())
            {
                Message = "Can't connect to the database.";
                return;
            }
            (window as Window)?.Close();
        }
    }
}
