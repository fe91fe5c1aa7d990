/*
 * Drives the login window: it lists the financial-year databases found on disk, checks the entered
 * credentials, stores session values in the shared static CommonInfo, and closes the owning window
 * with a true dialog result on success. The constructor reads the database names and preselects
 * the year of the current database. Choosing a different year rewrites the database setting and
 * restarts the process. Login creates the database file if it is missing, calls the login manager,
 * then writes or deletes the protected remember-me file. It offers renewal when the licence has
 * expired, then loads the selected company's values before closing LoginWindow, which must be
 * assigned before a login can succeed. Other commands open the setup, renew, forgot-password and
 * new-user dialogs, and an import path pages through partner transactions to collect opening
 * balances before running a database import.
 */
using System;
using System.Collections.Generic;
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using GoogleSheetHelper.Models;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Module.EmailSenderSmtp.Services;
using OldToNewDatabase;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UnitOfWorkDemo.Infrastructure.Repositories;
using Aldavel.Service;
using Aldavel.ViewModel;
using Aldavel.Views.Login;
using PelbeTia.Views.Renew;
using Application = System.Windows.Application;

namespace Red_Inventory_Management.ViewModel;

public class PrintSection
{
}

class YourItemType
{
    public int ListVariable { get; internal set; }
}
/// <summary>
/// View model for the login view. Each command is created on its first get and reused afterwards,
/// and property setters go through SetProperty.
/// </summary>
public class LoginViewModel : BindableBase
{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private readonly ICommonFuncDI _commonFuncDI;
    private readonly IFileConfig _fileConfig;
    private readonly IManagePartners _managePartner;
    private readonly IManageCompanyInformation _manageCompanyInformation;
    private readonly IManageProducts _manageProducts;
    private readonly IManageTransactions _manageTransactions;
    private readonly IManageLogin _manageLogin;
    private readonly IServiceProvider _serviceProvider;
    private readonly IExpire _expire;
    private ILoginDetailRepository _loginDetailRepository;
    public Window LoginWindow { get; set; }

    /// <summary>
    /// Dependencies come from the service container. The provider itself is kept so that dialogs
    /// can be built with ActivatorUtilities.CreateInstance. Years is filled before SelectedYear is
    /// set because a year is only selected when it appears in that list.
    /// </summary>
    public LoginViewModel(IServiceProvider serviceProvider,
        ICommonFuncDI commonFuncDI,
        IFileConfig fileConfig,
        IManagePartners managePartner,
        IManageCompanyInformation manageCompanyInformation,
        IManageProducts manageProducts,
        IManageTransactions manageTransactions,
        IManageLogin manageLogin, IExpire expire)
    {
        _commonFuncDI = commonFuncDI;
        _fileConfig = fileConfig;
        _managePartner = managePartner;
        _manageCompanyInformation = manageCompanyInformation;
        _manageProducts = manageProducts;
        _manageTransactions = manageTransactions;
        _manageLogin = manageLogin;
        _serviceProvider = serviceProvider;
        var dbNames = _commonFuncDI.CollectDbNames(fileConfig.SystemFilePath);
        Years = CommonFunc.ConvertListToObservableCollection(dbNames);
        CommonFunc.ToFinancialYearShort(DateTime.Now);
        var selectDbYear = _commonFuncDI.GetYear(CommonInfo.GetDatabaseName());
        _expire = expire;
        if (Years.Contains(selectDbYear))
        {
            // This value equals the current database's year, so the restart branch in the
            // SelectedYear setter is not taken during construction.
            SelectedYear = selectDbYear;
        }
    }

    /// <summary>
    /// Both credential fields start with a fixed value only on the machine whose name matches
    /// CommonInfo.MachineName. On any other machine they start empty.
    /// </summary>
    private string _password = Environment.MachineName == CommonInfo.MachineName ? "devuser" : "";
    private string _userID = Environment.MachineName == CommonInfo.MachineName ? "devuser" : "";
    public string UserID
    {
        get
        {
            // A binding can push null. Turning it into an empty string here means Login and
            // SaveRememberMe's blank checks never see null.
            if (_userID == null)
                _userID = "";
            return _userID;
        }
        set { SetProperty(ref _userID, value); }
    }

    public string Password
    {
        get
        {
            if (_password == null)
                _password = "";
            return _password;
        }
        set { SetProperty(ref _password, value); }
    }


    private ICommand _loginEnterCommand;
    /// <summary>
    /// LoginEnterCommand and Click_LoginCommand both run Login, so the two triggers behave the
    /// same.
    /// </summary>
    public ICommand LoginEnterCommand
    {
        get
        {
            if (_loginEnterCommand == null)
            {
                _loginEnterCommand = new RelayCommand(Login);
            }
            return _loginEnterCommand;
        }

        set { SetProperty(ref _loginEnterCommand, value); }
    }

    private ICommand _click_LoginCommand;
    public ICommand Click_LoginCommand
    {
        get
        {
            if (_click_LoginCommand == null)
            {
                _click_LoginCommand = new RelayCommand(Login);
            }
            return _click_LoginCommand;
        }

        set { SetProperty(ref _click_LoginCommand, value); }
    }

    private bool _isUserIdFocused = false;
    private ObservableCollection<string> _years;

    public bool IsUserIdFocused
    {
        get
        {
            return _isUserIdFocused;
        }
        set
        {
            SetProperty(ref _isUserIdFocused, value);
        }
    }

    public ObservableCollection<string> Years
    {
        get { return _years; }
        set { SetProperty(ref _years, value); }
    }

    private string _selectedYear;
    /// <summary>
    /// When the new value differs from the year of the current database name, the setter writes
    /// "Database-" plus the year into the settings under SystemFilePath, starts a fresh copy of the
    /// executable and shuts this instance down. For example, if the current database is in year A,
    /// picking A only stores the value, while picking B restarts into B.
    /// </summary>
    public string SelectedYear
    {
        get => _selectedYear;
        set
        {
            SetProperty(ref _selectedYear, value);
            var selectDbYear = _commonFuncDI.GetYear(CommonInfo.GetDatabaseName());
            if (_selectedYear != selectDbYear)
            {
                DatabaseConnection.WriteDbSettings(_fileConfig.SystemFilePath, "Database-" + _selectedYear);
                NotificationProvider.Info("Restart", "Database changed.Please restart your application.");
                // The running assembly's path with its extension switched to .exe gives the
                // launcher to start for the new process.
                Process.Start(System.IO.Path.ChangeExtension(Application.ResourceAssembly.Location, ".exe"));
                System.Windows.Application.Current.Shutdown();
            }
        }
    }

    /// <summary>
    /// Runs from either login command. It ends either by closing LoginWindow with DialogResult
    /// true, or by showing a message and leaving the window open.
    /// </summary>
    void Login(object parameter)
    {
        UiServices.SetBusyState();
        log.Debug($"Login button");

        var mobileNumber = CommonInfo.StoreMobileNumberForDatabase;

        // A non-null parameter must be a PasswordBox, whose Password is read directly. A null
        // parameter keeps the Password value that is already bound.
        if (parameter != null)
        {
            var passwordBox = (PasswordBox)parameter;
            Password = passwordBox.Password;
        }


        // The database file is expected under SystemFilePath, named after the current database. If
        // it is missing, creation is attempted, and a false result stops the login with a prompt
        // to set the connection first.
        var dbPath = System.IO.Path.Combine(CommonInfo.SystemFilePath, CommonInfo.GetDatabaseName() + ".db");
        if (!File.Exists(dbPath))
        {
            if (!DatabaseConnection.CreateDatabase(null))
            {
                MessageBox.Show("Please set the database connection, before login.");
                return;
            }
        }


        try
        {
            RoleEnum roleEnum = RoleEnum.User;
            log.Info($"User Name : {UserID}");
            // The role comes back through the out parameter. A null result means the user id and
            // password did not match.
            var login = _manageLogin.Login(UserID, Password, out roleEnum);
            if (login == null)
            {
                MessageBox.Show("Invalid user id or password.", "Login error");
                return;
            }
            // For a login that has not expired, the remember-me file is updated with the
            // credentials just used. In multi-user mode, the licence and client data are then
            // copied into _expire and CommonInfo. The IsMultiUser string must equal "true"
            // exactly.
            if (!login.IsExpired)
            {
                SaveRememberMe(UserID, Password);
                if (_fileConfig.IsMultiUser == "true")
                {
                    _expire.RemainingDays = login.RemainingDays;
                    _expire.SoftwareType = login.SoftwareType;
                    CommonInfo.SoftwareTypeProp = login.SoftwareType;
                    CommonInfo.StoreMobileNumberForDatabase = login.MobileNumber;
                    CommonInfo.ClientId = login.Id;
                    // With no companies the stored selection is cleared. Otherwise an existing
                    // selection is kept, and the first company is chosen only when nothing is
                    // stored yet.
                    if (login.CompanyDTOs.Count == 0)
                    {
                        _commonFuncDI.SetSelectedCompanyId("");
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(_commonFuncDI.GetSelectedCompanyId()))
                        {
                            _commonFuncDI.SetSelectedCompanyId(login.CompanyDTOs.FirstOrDefault().Id);
                        }
                    }
                }
            }
            else
            {
                // After this message the Renew dialog opens. Cancelling it ends the process, while
                // accepting it lets the login continue into company loading below.
                MessageBox.Show("Software expire.Please renew.");
                Renew();
            }

            // Company-wide values are loaded only when the stored id resolves to a company with a
            // non-empty Id.
            var selectCompanyId = _commonFuncDI.GetSelectedCompanyId();
            CompanyInformationEntity company = _manageCompanyInformation.GetCompanyById(selectCompanyId);
            if (company != null && !string.IsNullOrEmpty(company.Id))
                _manageCompanyInformation.SetCommonInfoValues(selectCompanyId);
            CommonInfo.UserRole = roleEnum;

            {
                // Exceptions thrown in this block are caught below and shown as a login error, so
                // the window stays open for another attempt.
                if (_fileConfig.IsMultiUser == "true")
                {
                    var login1 = _manageLogin.ClientsGetByMobile(CommonInfo.StoreMobileNumberForDatabase);
                    if (!_manageCompanyInformation.IsCompanyExist && login1 == null)
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Company information not found. Please delete common_setting file and restart.");
                        throw new Exception("Login failed. Company information not found.Please delete common_setting file and restart.");
                    }
                    // A client id that differs from the one just logged in is accepted only when
                    // the key validation file exists. A relative name is resolved against the
                    // current working directory.
                    if (login1.Id != CommonInfo.ClientId && !File.Exists(Constant.KEY_VALIDATION_FILE_NAME))
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Company information not found. Please delete common_setting file and restart.");
                        throw new Exception("Login failed. Company information not found.Please delete common_setting file and restart.");
                    }
                }
            }

            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller. WPF throws InvalidOperationException if the window was not shown as a
            // dialog.
            LoginWindow.DialogResult = true;
            LoginWindow.Close();

        }
        catch (ArgumentException ae)
        {
            // ArgumentException messages are shown without being logged. Any other exception is
            // logged first.
            MessageBox.Show(ae.Message, "Login error");
        }
        catch (Exception ex)
        {
            log.Error(ex);
            MessageBox.Show(ex.Message, "Login error");
        }
    }

    /// <summary>
    /// Shows the renewal dialog modally. A false result ends the process through Environment.Exit.
    /// A true or null result returns true, because the lifted comparison null == false evaluates to
    /// false.
    /// </summary>
    private bool Renew()
    {
        var window = ActivatorUtilities.CreateInstance<Renew>(_serviceProvider);

        CommonAldavel.TopMostWindow(window);
        var dialogResult = window.ShowDialog();
        if (dialogResult == false)
        {
            Environment.Exit(0);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes at most one access timestamp per day and month for the selected company. With no
    /// stored record, a new one is posted. Otherwise the record is updated only when the day or
    /// month differs from now. For example, 5 March against 5 April updates, but 5 March of last
    /// year against 5 March of this year does not, since the year is not compared. Errors are
    /// logged and swallowed.
    /// </summary>
    async Task UpdateLastTimeAccess(string userId)
    {
        try
        {
            var company = _manageCompanyInformation.GetCompanyById(_commonFuncDI.GetSelectedCompanyId());
            if (company == null) return;
            var data = _loginDetailRepository.Get(company.Name);
            if (data == null)
            {
                var loginDetail = new LoginDetail();
                loginDetail.CompanyName = company.Name;
                loginDetail.LastTimeAccess = DateTime.Now;
                loginDetail.DeviceId = "";
                loginDetail.Mobile = company.Mobile;
                await _loginDetailRepository.PostAsync(loginDetail);
            }
            else if (data.LastTimeAccess.Day != DateTime.Now.Day || data.LastTimeAccess.Month != DateTime.Now.Month)
            {
                data.LastTimeAccess = DateTime.Now;
                await _loginDetailRepository.PutAsync(data.RowId, data);
            }
        }
        catch (Exception exception)
        {
            log.Error(exception);
        }
    }






    private ICommand _click_SetupCommand;
    public ICommand Click_SetupCommand
    {
        get
        {
            if (_click_SetupCommand == null)
            {
                _click_SetupCommand = new RelayCommand(Setup);
            }
            return _click_SetupCommand;
        }

        set { SetProperty(ref _click_SetupCommand, value); }
    }

    private ICommand _renewCommand;
    /// <summary>
    /// The can-execute predicate returns true, so the command is never disabled.
    /// </summary>
    public ICommand RenewCommand
    {
        get
        {
            if (_renewCommand == null)
                _renewCommand = new RelayCommand(DoRenew, (b) => true);
            return _renewCommand;
        }

        set { SetProperty(ref _renewCommand, value); }
    }

    /// <summary>
    /// The process ends on every path. Cancelling exits at once. Any other result copies
    /// SoftwareType from the dialog's RenewViewModel, deletes the expire settings file and writes
    /// new settings before asking for a restart.
    /// </summary>
    void DoRenew(object obj)
    {
        var renewWindow = ActivatorUtilities.CreateInstance<Renew>(_serviceProvider);
        CommonAldavel.TopMostWindow(renewWindow);
        var dialogResult = renewWindow.ShowDialog();
        if (dialogResult == false)
        {
            Environment.Exit(0);
            return;
        }
        else
        {
            var data = renewWindow.DataContext as RenewViewModel;
            _expire.SoftwareType = data.SoftwareType;
            _expire.DelteExpireSettingsFile();
            _expire.WriteExpireSettings(default);
        }

        MessageBox.Show("Please restart the application.", CommonInfo.Caption);

        Environment.Exit(0);
    }

    /// <summary>
    /// Opens the connection setup dialog modally on top of other windows; its result is not used.
    /// </summary>
    private void Setup(object parameter)
    {
        var win = ActivatorUtilities.CreateInstance<SetupConnectionWindow>(_serviceProvider);
        CommonAldavel.TopMostWindow(win);
        win.ShowDialog();
    }

    /// <summary>
    /// Sets the busy cursor state, then opens the forgot-password dialog modally.
    /// </summary>
    void ForgotPassword(object parameter)
    {
        UiServices.SetBusyState();
        var win = ActivatorUtilities.CreateInstance<ForgotWindow>(_serviceProvider);
        var result = win.ShowDialog();
    }


    /// <summary>
    /// Bound to the remember-me checkbox. SaveRememberMe reads it to decide whether to write or
    /// delete the file.
    /// </summary>
    public bool _rememberMeCheck;
    public bool RememberMeCheck
    {
        get => _rememberMeCheck;
        set => SetProperty(ref _rememberMeCheck, value);
    }

    /// <summary>
    /// The file holds UTF-8 text "userid\npassword" encrypted with Windows data protection for the
    /// current user. Another Windows account, or a changed user key, makes Unprotect throw, and the
    /// catch then deletes the file.
    /// </summary>
    void LoadRememberMe()
    {
        try
        {
            if (!File.Exists(CommonInfo.RememberMeFile)) return;

            var protectedData = File.ReadAllBytes(CommonInfo.RememberMeFile);
            var unprotected = ProtectedData.Unprotect(protectedData, null, DataProtectionScope.CurrentUser);
            var text = Encoding.UTF8.GetString(unprotected);

            // A limit of two parts keeps any later newlines inside the password. For example,
            // "u1\npa\nss" gives the user id "u1" and the password "pa\nss", so a user id cannot
            // contain a newline.
            var parts = text.Split(new[] { '\n' }, 2);
            if (parts.Length != 2) return;

            UserID = parts[0];
            Password = parts[1];
            RememberMeCheck = true;
        }
        catch
        {
            // ignore (corrupt or key changed)
            DeleteRememberMe();
        }
    }


    /// <summary>
    /// Removal failures such as a locked file are ignored, leaving the file in place.
    /// </summary>
    void DeleteRememberMe()
    {
        try
        {
            if (File.Exists(CommonInfo.RememberMeFile))
                File.Delete(CommonInfo.RememberMeFile);
        }
        catch
        {
            // ignore
        }
    }


    /// <summary>
    /// Called after a successful login that has not expired. An unchecked box deletes the stored
    /// file. A blank user id or password leaves any existing file unchanged. Otherwise the folder
    /// is created if needed and the file is overwritten. All failures are ignored.
    /// </summary>
    void SaveRememberMe(string username, string password)
    {
        try
        {
            if (!RememberMeCheck)
            {

                DeleteRememberMe();
                return;
            }

            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
                return;


            var combined = username + "\n" + password;
            var bytes = Encoding.UTF8.GetBytes(combined);

            var protectedData = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);

            var folder = Path.GetDirectoryName(CommonInfo.RememberMeFile);
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllBytes(CommonInfo.RememberMeFile, protectedData);
        }
        catch
        {
            // ignore
        }
    }

    async Task SendEmailAsync()
    {
        var emailService = new EmailSender(null);
        CommonFunc.GetZipFilePath();
        emailService.SendEmailAsync(null, "Your Credential", "Here is your user id and password.", null);
    }

    /// <summary>
    /// Company values are loaded first so the confirmation can name CommonInfo.StoreEmail. The body
    /// lists each stored user as a numbered block, for example "User 1", then "User Id : ..." and
    /// "Password : ...", then a blank line before "User 2".
    /// </summary>
    void SendEmail()
    {
        var emailService = new EmailSender(null);
        StringBuilder stringBuilder = new StringBuilder();
        ICommonFuncDI _commonFuncDi = new CommonFuncDI();
        _manageCompanyInformation.SetCommonInfoValues(_commonFuncDi.GetSelectedCompanyId());
        var i = 1;
        foreach (var data in _manageLogin.GetUserIdPassword())
        {
            stringBuilder.AppendLine("User " + i++);
            stringBuilder.AppendLine("User Id : " + data.Username);
            stringBuilder.AppendLine("Password : " + data.Password);
            stringBuilder.AppendLine();
        }
        emailService.SendEmail(null, "Your Credential", "Here is your user id and password.\r\n" + stringBuilder, null);
        NotificationProvider.Info(CommonInfo.Caption, "Please check your email " + CommonInfo.StoreEmail);
    }

    private ICommand _forgotPasswordCommand;
    private System.Windows.Input.ICommand _newUserCommand;
    private System.Windows.Input.ICommand _importCommand;
    public ICommand ForgotPasswordCommand
    {
        get
        {
            if (_forgotPasswordCommand == null)
            {
                _forgotPasswordCommand = new RelayCommand(ForgotPassword);
            }
            return _forgotPasswordCommand;
        }

        set { SetProperty(ref _forgotPasswordCommand, value); }
    }



    /// <summary>
    /// Unlike the other commands, this property has no setter, so the command can only be created
    /// lazily here.
    /// </summary>
    public ICommand NewUserCommand
    {
        get
        {
            if (_newUserCommand == null)
            {
                _newUserCommand = new RelayCommand(NewUser);
            }
            return _newUserCommand;
        }
    }

    /// <summary>
    /// Builds the new-user window directly with the login manager and fixed arguments, including
    /// SoftwareType.Trial. The dialog result is not used.
    /// </summary>
    private void NewUser(object obj)
    {
        var newUser = new NewUserWindow(_manageLogin, true, true, "", "", null, null, SoftwareType.Trial);
        CommonAldavel.TopMostWindow(newUser);
        var result = newUser.ShowDialog();
    }

    public ICommand ImportCommand
    {
        get
        {
            if (_importCommand == null)
            {
                _importCommand = new RelayCommand(ImportData);

            }
            return _importCommand;
        }

        set { SetProperty(ref _importCommand, value); }
    }

    /// <summary>
    /// DoImport catches its own errors, so this message appears whether the import worked or not.
    /// </summary>
    private void ImportData(object parameter)
    {
        DoImport("");
        MessageBox.Show("Import button clicked!");
    }
    /// <summary>
    /// Collects partner opening balances in pages of 1000 starting at index 0, then runs
    /// ImportAction from the current database file to a fixed target path. openingStocks is passed
    /// to the import empty. Errors are only written to the console.
    /// </summary>
    void DoImport(object obj)
    {
        try
        {
            int startingIndex = 0;
            int batchSize = 1000;
            bool hasMoreData = true;
            var filter = new SortData("", ListSortDirection.Ascending, null);
            List<TransactionHeadListEntity> allTransactions = new List<TransactionHeadListEntity>();
            filter.FromDate = new DateTime(1, 1, 1);
            filter.ToDate = default;
            filter.TransactionStatus = TransactionStatus.All;
            filter.TransactionType = TransactionType.Transaction;
            Dictionary<string, decimal> openingBalances = new Dictionary<string, decimal>();
            Dictionary<string, decimal> openingStocks = new Dictionary<string, decimal>();
            GetOpeningBalance(ref startingIndex, batchSize, ref hasMoreData, filter, allTransactions,
                openingBalances);
            var oldDatabasePath = System.IO.Path.Combine(CommonInfo.SystemFilePath, CommonInfo.GetDatabaseName() + ".db");
            var newDatabasePath = @"C:\System\New_Database.db";

            var importAction = new ImportAction();
            importAction.Import(oldDatabasePath, newDatabasePath, openingBalances, openingStocks);
            Console.WriteLine($"Successfully imported {allTransactions.Count} transactions.");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"An error occurred during import: {ex.Message}");
        }
    }

    /// <summary>
    /// Pages are requested until one comes back null, empty or shorter than batchSize. For example,
    /// 2500 rows arrive as 1000, 1000 and 500 at indexes 0, 1000 and 2000, and the short page ends
    /// the loop. Exactly 2000 rows needs a third, empty request. The Mandi store type uses the
    /// static ManageTransactionsMandi call with its last argument false.
    /// </summary>
    private void GetOpeningBalance(ref int startingIndex, int batchSize, ref bool hasMoreData, SortData filter, List<TransactionHeadListEntity> allTransactions,
        Dictionary<string, decimal> openingBalances)
    {
        while (hasMoreData)
        {
            List<TransactionHeadListEntity> data;
            if (CommonInfo.StoreType == CommonInfo.StoreTypes.Mandi.GetEnumDescription())
            {
                data = ManageTransactionsMandi.ListPartnerTransactions("", startingIndex, batchSize, filter,
                    AccountType.Both, false);
            }
            else
            {
                data = _manageTransactions.ListPartnerTransactions("", startingIndex, batchSize, filter,
                    AccountType.Both, true);
            }

            if (data == null || data.Count == 0)
            {
                hasMoreData = false;
            }
            else
            {
                allTransactions.AddRange(data);
                startingIndex += batchSize;
                if (data.Count < batchSize)
                {
                    hasMoreData = false;
                }
            }
        }

        // Dictionary.Add throws ArgumentException on a repeated key, so each partner id must
        // appear only once across all collected pages.
        foreach (TransactionHeadListEntity data in allTransactions)
        {
            openingBalances.Add(data.Partner.Id, data.ListVariable);
        }
    }

    /// <summary>
    /// Uses the same paging rules as GetOpeningBalance, but over inventory rows. Each product id
    /// maps to its body quantity, and a repeated product id makes Dictionary.Add throw.
    /// </summary>
    private void GetOpeningStock(ref int startingIndex, int batchSize, ref bool hasMoreData, SortData filter, List<TransactionBodyListEntity> allStocks,
        Dictionary<string, decimal> openingStocks)
    {
        while (hasMoreData)
        {

            var data = _manageTransactions.ListInventory("", startingIndex, batchSize, filter);


            if (data == null || data.Count == 0)
            {
                hasMoreData = false;
            }
            else
            {
                allStocks.AddRange(data);
                startingIndex += batchSize;
                if (data.Count < batchSize)
                {
                    hasMoreData = false;
                }
            }
        }

        foreach (TransactionBodyListEntity data in allStocks)
        {
            openingStocks.Add(data.Product.Id, data.Body.Quantity);
        }

    }
}
