using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using CommunityToolkit.Mvvm.Messaging;
using DataLayer;
using EntityLayer;
using GoogleDriveHelper.GoogleDrive;
using GoogleSheetHelper.Models;
using GSTRAPI;
using log4net;
using log4net.Util;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using UnitOfWorkDemo.Infrastructure.Repositories;
using WhatsappSender;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.BalanceSheet;
using Aldavel.ViewModel.GST;
using Aldavel.ViewModel.GST.GSTR3B;
using Aldavel.ViewModel.Interfaces;
using Aldavel.ViewModel.Lists.ListDetails;
using Aldavel.ViewModel.Tables;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.ViewModel.Tables.Search;
using PelbeTia.Views.Renew;
using QuaraLix;
using Application = System.Windows.Application;
using CurrencyType = CommonLib.CurrencyType;
using Task = System.Threading.Tasks.Task;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Main window view model. It owns the screen view models and, for every menu entry, a caption,
    /// a background colour and, for groups, a panel and arrow visibility pair. It also keeps the
    /// selected company in step with the persisted selection. Only CurrentViewModel decides what
    /// the content area shows, and within this class only NavigateNew assigns it.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        /// <summary>
        /// Cleared by SendHeartbeat when any heartbeat step throws and by InformUser when
        /// connectivity is lost; InformUser sets it back to true once CommonFunc.CheckNet succeeds
        /// after the user has confirmed the message.
        /// </summary>
        public bool IsInternetAvailable { get; set; } = true;
        /// <summary>
        /// The injected services from here on are assigned once in the constructor and handed on to
        /// the windows and view models this class builds. For example, LoginWindow receives the
        /// partner, company, product, transaction and login managers, and SyncHelper receives most
        /// of them again after each save.
        /// </summary>
        private TelveVex.Tables.Interfaces.ITransactionsViewModelHelper _transactionsViewModelHelper;
        private CommonLib.ICommonFuncDI _commonFuncDI;
        private GSTRAPI.IFileConfigGst _fileConfigGst;
        /// <summary>
        /// The instance created here is replaced by a fresh AlternateUnitTableViewModel on every
        /// navigation to Alternate Unit, so list state is not kept between visits.
        /// </summary>
        private AlternateUnitTableViewModel _alternateUnitViewModel = new AlternateUnitTableViewModel();
        /// <summary>
        /// Created on the first navigation to Categories and reused afterwards; its list is
        /// refreshed on every visit.
        /// </summary>
        private ProductCategoriesViewModel _productCategories;
        private BusinessLayer.Interface.IManagePartners _managePartner;
        private BusinessLayer.Interface.IManageCompanyInformation _manageCompanyInformation;
        private BusinessLayer.Interface.IManageProducts _manageProducts;
        private BusinessLayer.Interface.IManageTransactions _manageTransactions;
        private GSTRAPI.IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        private BusinessLayer.IManageLogin _manageLogin;
        private BusinessLayer.Interface.IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumber;
        /// <summary>
        /// Backing field of SelCompnay. The initial "0" lasts only until the constructor assigns
        /// the stored or first company id; assigning through the SelCompnay setter is what also
        /// persists the choice and reloads the dependent view models.
        /// </summary>
        public string _selCompnay = "0";
        private IPageViewModel _pageViewModel;
        /// <summary>
        /// Used with ActivatorUtilities.CreateInstance so that view models and windows can receive
        /// container services and extra explicit arguments, such as a TransactionType or a flag, in
        /// the same constructor call.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private VehicleDetailsViewModel _vehicleDetailsViewModel;
        private IFactory _factory;
        private IFileConfig _fileConfig;
        private GSTR1ViewModel _gstr1ViewModel;
        private GSTR3BViewModel _gstr3BViewModel;
        /// <summary>
        /// Ordered menu model for keyboard navigation, filled by FillListMenuItems. Each item's
        /// Index comes from a counter in insertion order, and GetNextMenuItem and
        /// GetPreviousMenuItem use that Index to address the neighbouring entry in this same list,
        /// so index and position have to agree.
        /// </summary>
        private List<MenuItem> _listMenuItems;
        private string SYNC_FileName;
        /// <summary>
        /// Device id, read once and only on a 64-bit OS by SendHeartbeat.
        /// CheckIfRunningOnAnotherMachine compares it with the first field of the shared sync file.
        /// On a 32-bit OS it stays null.
        /// </summary>
        private string _deviceId;
        /// <summary>
        /// Local path of the sync file, fetched on each heartbeat; the file is rewritten with the
        /// current identity and timestamp before it is uploaded.
        /// </summary>
        private string _syncFilePath;
        /// <summary>
        /// Set to true for each file found in the extracted archive during DownloadDatabase.
        /// </summary>
        private bool _downloadDatabase;
        private CommonLib.Item item = new CommonLib.Item();
        private object value;

        /// <summary>
        /// Page view model property kept separate from CurrentViewModel; NavigateNew does not touch
        /// it.
        /// </summary>
        public IPageViewModel CurrentPageViewModel
        {
            get
            {
                return _pageViewModel;
            }
            set
            {
                _pageViewModel = value; SetProperty(ref _pageViewModel, value, nameof(CurrentPageViewModel));
            }
        }

        /// <summary>
        /// Starts the heartbeat. DispatcherTimer ticks on the UI thread, so SendHeartbeat and any
        /// message box it raises run there too; the lambda awaits it and SendHeartbeat catches its
        /// own exceptions. Because ShowDialog runs a nested message loop, ticks can fire while the
        /// licence, setup and login dialogs opened later in the constructor are still open.
        /// </summary>
        private void DispatchInit()
        {
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = TimeSpan.FromSeconds(30);
            dispatcherTimer.Tick += async (s, e) => await SendHeartbeat();
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Stores the Drive file id returned by the first sync upload in common_setting.xml under
        /// Application/GoogleDriveFileInfo, so later heartbeats pass that id to the uploader. A
        /// missing settings file is started from an empty &lt;Document&gt; root; an existing one is
        /// loaded first so that its other settings survive the save.
        /// </summary>
        private void AddFolderInfoInXml(String fileId)
        {
            var xmlDoc = new XmlDocument();
            string xmlFilePath = Common.CommonInfo.SystemFilePath + "//common_setting.xml";

            // Check if the XML file exists
            if (!File.Exists(xmlFilePath))
            {
                xmlDoc.LoadXml("<Document></Document>");
            }
            else
            {
                xmlDoc.Load(xmlFilePath);
            }

            // Find the "Application" node or create it if it doesn't exist
            XmlNode applicationNode = xmlDoc.DocumentElement.SelectSingleNode("Application");

            // Check if the "Application" node exists
            if (applicationNode == null)
            {
                // Create and append the "Application" node
                applicationNode = xmlDoc.CreateElement("Application");
                xmlDoc.DocumentElement.AppendChild(applicationNode);
            }
            // SendHeartbeat reads the value back with the path //Application//GoogleDriveFileInfo
            // and the attribute GoogleDriveSyncFileId, so the element and attribute names written
            // here must stay identical to that read.
            _commonFuncDI.SetAttributeValue(xmlDoc, applicationNode, "GoogleDriveFileInfo", fileId, "GoogleDriveSyncFileId");
            // Save
            xmlDoc.Save(xmlFilePath);

        }

        /// <summary>
        /// One heartbeat, run every 30 seconds and only while the Online setting is true. Order:
        /// confirm connectivity (InformUser on failure), get the device id, let
        /// CheckIfRunningOnAnotherMachine inspect the shared file, then write this machine's own
        /// line and upload it. Any exception is logged and clears IsInternetAvailable, so a failed
        /// upload or download looks the same as lost connectivity to anything reading that flag.
        /// </summary>
        private async Task SendHeartbeat()
        {
            try
            {
                // ReadAttribute falls back to false when the setting is absent, so heartbeats do
                // nothing unless Online is configured true.
                if (Convert.ToBoolean(_commonFuncDI.ReadAttribute<bool>("common_setting.xml", "//Application/Online", "value", false)))
                {
                    // InformUser blocks on a modal message; this tick then ends without any
                    // upload.
                    if (!CommonFunc.CheckNet())
                    {
                        InformUser();
                        return;
                    }

                    // The bitness of the OS decides the identity written to the sync file: a
                    // 64-bit machine writes its device id, a 32-bit one the licence Key from the
                    // DB settings.
                    var is64Bit = Environment.Is64BitOperatingSystem;
                    if (is64Bit && _deviceId == null)
                        _deviceId = CommonFunc.GetDeviceId();

                    // The remote check runs before this machine writes its own line, so the shared
                    // file still holds the previous writer's entry. The check may shut the
                    // application down instead of simply returning.
                    await CheckIfRunningOnAnotherMachine();

                    _syncFilePath = CommonFunc.GetSyncFilePath();

                    // Upload on google drive
                    var googleDriveSyncFileId = _commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveSyncFileId");
                    // Update file content
                    string? content = null;
                    if (is64Bit)
                    {
                        // Payload is identity|timestamp, for example "DEV1|<date> 14:05:09" with
                        // the date part in Constant.DATE_FORMAT. CheckIfRunningOnAnotherMachine
                        // splits on '|' and parses the second part with the same format string, so
                        // both places must change together.
                        content = $"{_deviceId}|{DateTime.Now.ToString($"{Constant.DATE_FORMAT} HH:mm:ss")}";
                    }
                    else
                    {
                        string? key = null;
                        _expire.ReadDbSettingsFor("Key", ref key);
                        content = $"{key}|{DateTime.Now.ToString($"{Constant.DATE_FORMAT} HH:mm:ss")}";
                    }

                    // Overwrites the whole file, so only the latest line is ever uploaded.
                    File.WriteAllText(_syncFilePath, content);

                    // Sets a static field on InitGoogleDrive; the value stays set for the rest of
                    // the process and is seen by anything that reads it afterwards.
                    GoogleDriveHelper.GoogleDrive.InitGoogleDrive.folderId = "YOUR_ACTIVE_DEVICE_FOLDER_ID";
                    var uploader = new UploadOnGoogleDrive();
                    // On the first heartbeat googleDriveSyncFileId is empty; the string returned
                    // by this upload is then saved by AddFolderInfoInXml and read back on every
                    // later tick.
                    var result = await uploader.UploadFilesToDriveAsync(_syncFilePath, googleDriveSyncFileId, Common.CommonInfo.StoreMobileNumberForDatabase);
                    if (string.IsNullOrEmpty(googleDriveSyncFileId))
                    {
                        AddFolderInfoInXml(result);
                    }
                    googleDriveSyncFileId = null;
                }

            }
            catch (Exception exc)
            {
                // Every heartbeat failure ends here and is not rethrown, so the timer keeps
                // running and the next tick starts again from the connectivity check.
                this.IsInternetAvailable = false;
                MainWindowViewModel.log.Error("Message : " + exc.Message + " InnerException : " + exc.InnerException + exc.StackTrace);
            }
        }

        /// <summary>
        /// Reads the shared sync file from Google Drive through its public download address and
        /// decides whether another machine is using the application. When the first field differs
        /// from _deviceId and the timestamp is less than 3 minutes old, the user is told and the
        /// application shuts down. Example: a line written at 10:00:00 read at 10:02:00 gives 2
        /// minutes and a shutdown; read at 10:04:00 it gives 4 and nothing happens. Network errors
        /// propagate to SendHeartbeat. Every path that returns gives true.
        /// </summary>
        private async Task<bool> CheckIfRunningOnAnotherMachine()
        {
            string url = "https://drive.google.com/uc?export=download&id=FILE_ID";
            url = url.Replace("FILE_ID", "YOUR_ACTIVE_DEVICE_FILE_ID");

            // A new HttpClient is created on every call and disposed when the block ends.
            using (var httpClient = new HttpClient())
            {
                string content = await httpClient.GetStringAsync(url);
                // Content without '|' yields a single element and is ignored by the Length test
                // below.
                var contents = content.Split('|');

                if (contents.Length > 1 && contents[0] != _deviceId)
                {
                    // When parsing fails, formattedDate stays DateTime.MinValue, the age in
                    // minutes is huge and no shutdown happens.
                    DateTime.TryParseExact(contents[1], Constant.DATE_FORMAT + " HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime formattedDate);
                    // Both timestamps are local clock readings: the remote one was written with
                    // DateTime.Now on the other machine, so any difference between the two clocks
                    // shifts this age by the same amount.
                    var mins = (DateTime.Now - formattedDate).TotalMinutes;
                    if (mins < 3)
                    {
                        MessageBox.Show("Software running on another machine. Please close it first. And wait for five minutes.");
                        System.Windows.Application.Current.Shutdown();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Static handler for lost connectivity during a heartbeat. It takes the first open window
        /// and acts only when that window's DataContext is a MainWindowViewModel: the window is
        /// disabled, the flag cleared and a modal message shown. After OK the time the message
        /// stayed open decides: over 5 whole minutes shuts down, otherwise the connection is tested
        /// again and the window re-enabled on success or the application shut down on failure.
        /// </summary>
        private static void InformUser()
        {
            var mainWindow = System.Windows.Application.Current?.Windows[0];
            var mainWindowViewModel = mainWindow.DataContext as MainWindowViewModel;
            if (mainWindowViewModel != null)
            {
                var sw = Stopwatch.StartNew();
                sw.Start();
                mainWindow.IsEnabled = false;
                mainWindowViewModel.IsInternetAvailable = false;
                if (MessageBox.Show("Internet is not connected.Please check connection and restart the application.", Common.CommonInfo.Caption, MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    sw.Stop();
                    // Integer division truncates twice: 359,999 ms gives 359 s and then 5 minutes,
                    // which is not above 5; 360,000 ms gives 6 and closes the application.
                    if (((sw.ElapsedMilliseconds / 1000) / 60) > 5)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                    // Single re-test after the user confirms; there is no retry loop, so a
                    // connection that is still missing ends the application.
                    if (CommonFunc.CheckNet())
                    {
                        mainWindow.IsEnabled = true;
                        mainWindowViewModel.IsInternetAvailable = true;
                    }
                    else
                    {
                        Application.Current.Shutdown();
                    }
                }
            }
        }
        private readonly Dictionary<string, IPageViewModel> _pageViewModels = new Dictionary<string, IPageViewModel>();
        /// <summary>
        /// These initial values equal DefaultColourButton, so both entries start unfocused.
        /// </summary>
        private string _partySearchColour = "Transparent";
        private string _newPartyColour = "Transparent";
        /// <summary>
        /// Toggled between "200" and "40" by ToppanelOpen and ToppanelClosed, mirrored into
        /// TopbtnText, and compared with the parameter in showSubpanel.
        /// </summary>
        private string TOPBTN = "200";
        /// <summary>
        /// Set to the active colour only by the Performa Invoice branch of NavigateNew;
        /// DefaultBackground resets PerformaInvoiceColour, which is a separate property.
        /// </summary>
        public string PerformaInvoiceColor { get; private set; }

        /// <summary>
        /// Runs the whole startup sequence; an early return leaves a partly built object while the
        /// application closes or exits. Order: provider check, heartbeat timer, folders and
        /// permissions, menu list, settings, connectivity, database file and licence checks (local
        /// database only), database creation or setup, import, window close, login, title and menu
        /// defaults, transaction view models, test data, company selection and first navigation.
        /// Failures in the login and licence block have their own recovery; others are logged and
        /// rethrown unless the invalid_grant path returns first.
        /// </summary>
        public MainWindowViewModel(CommonLib.IFileConfig fileConfig, GSTR1ViewModel gstr1ViewModel, GSTR3BViewModel gstr3BViewModel, TelveVex.Tables.Interfaces.ITransactionsViewModelHelper transactionsViewModelHelper, CommonLib.ICommonFuncDI commonFuncDI,
            IFileConfigGst fileConfigGst, IExpire expire, BusinessLayer.Interface.IManagePartners managePartner, BusinessLayer.Interface.IManageCompanyInformation manageCompanyInformation, BusinessLayer.Interface.IManageProducts manageProducts,
            BusinessLayer.Interface.IManageTransactions manageTransactions, IInventoryKeyRepository inventoryRepository, SheetDetail sheetDetail, BusinessLayer.IManageLogin manageLogin, IManageBatchNumbers manageBatchNumber, BusinessLayer.Interface.IManageTransactionSetting manageTransactionSetting, IServiceProvider serviceProvider, IFactory factory)
        {
            _factory = factory;
            _fileConfig = fileConfig;
            _gstr1ViewModel = gstr1ViewModel;
            _gstr3BViewModel = gstr3BViewModel;
            _commonFuncDI = commonFuncDI;
            _fileConfigGst = fileConfigGst;
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _transactionsViewModelHelper = transactionsViewModelHelper;
            _manageTransactionSetting = manageTransactionSetting;
            _expire = expire;
            _inventoryRepository = inventoryRepository;
            _sheetDetail = sheetDetail;
            _manageLogin = manageLogin;
            _manageBatchNumber = manageBatchNumber;
            // Times startup; the watch is stopped after the database step and that reading is
            // printed to the console at the end of the constructor.
            Stopwatch stopWatch = Stopwatch.StartNew();
            _serviceProvider = serviceProvider;
            // Built eagerly and reused by every visit to Vehicle Details.
            _vehicleDetailsViewModel = ActivatorUtilities.CreateInstance<VehicleDetailsViewModel>(_serviceProvider);
            MainWindowViewModel.log.Info("MainWindowViewModel constructor");
            try
            {
                // At least one database provider flag must be set; otherwise the process exits
                // with code 1 before the timer or any later step starts.
                if (Common.CommonInfo.UseSqlLiteProvider == false && Common.CommonInfo.UseSqlServerProvider == false && Common.CommonInfo.UseMySQLProvider == false)
                {
                    MessageBox.Show("One of these (UseSqlLiteProvider,UseSqlServerProvider,UseMySQLProvider) must be true in config.");
                    System.Environment.Exit(1);
                }
                // The heartbeat timer starts before any licence or login check, so ticks can run
                // while the dialogs below are open.
                DispatchInit();

                // Creates the backup and system folders. On failure it shows a message and
                // rethrows, which reaches the outer catch and leaves the constructor with the
                // exception.
                ValidateConfigPath();

                MainWindowViewModel.log.Info("MainWindowViewModel constructor 1");
                string parentDir = Common.CommonInfo.SystemFilePath;
                MainWindowViewModel.log.Info("Parent Dir " + parentDir);
                // Adds an inheritable allow rule for Everyone on the system folder; a failure only
                // makes SetEveryoneAccess return false, which is not checked here.
                SetEveryoneAccess(parentDir);
                // Must run before the first NavigateNew, because GetCurrentIndex and
                // GetFocusedMenuItem look names up in _listMenuItems.
                FillListMenuItems();
                // Settings go into the shared Common.CommonInfo so that other view models see
                // them; missing attributes fall back to the defaults given here, no login screen
                // and the Common screen type.
                Common.CommonInfo.LoginScreen = _commonFuncDI.ReadAttribute("common_setting.xml", "//Application/ShowLoginScreen", "value", false);
                Common.CommonInfo.ScreenType = _commonFuncDI.ReadAttribute("common_setting.xml", "//Application/SCREEN_TYPE", "value", ScreenTypes.Common.ToString());
                Common.CommonInfo.ClientId = _commonFuncDI.GetClientId();
                // With the web database the per-company product and party separation flags are
                // read and the login screen is always shown, whatever ShowLoginScreen says.
                if (CommonBusniess.useWebDatabase)
                {
                    Common.CommonInfo.IsSeparateProductsForEveryCompany = _commonFuncDI.ReadAttribute("common_setting.xml", "//Application/IsSeparateProductForEveryCompany", "value", false);
                    Common.CommonInfo.IsSeparatePartyForEveryCompany = _commonFuncDI.ReadAttribute("common_setting.xml", "//Application/IsSeparatePartyForEveryCompany", "value", false);

                    Common.CommonInfo.LoginScreen = true;
                }
                // Online mode or a multi-user configuration requires connectivity at startup.
                // Application.Shutdown does not abort the constructor, which is why an explicit
                // return follows it.
                if (_commonFuncDI.ReadAttribute("common_setting.xml", "//Application/Online", "value", false) || _fileConfig.IsMultiUser == "true")
                {
                    if (CommonFunc.CheckNet() == false)
                    {
                        MessageBox.Show("Internet is required to run this application.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                        System.Windows.Application.Current.Shutdown();
                        return;
                    }
                }

                MainWindowViewModel.log.Info("MainWindowViewModel constructor 2");
                // ReadDbSettings can replace pathDir through its ref parameter, so the database
                // path uses the folder from the DB setting file when one is given. Example: folder
                // C:\Data and database name Shop give C:\Data\Shop.db.
                string pathDir = Common.CommonInfo.SystemFilePath, settingsDatabaseName = null;
                CommonFunc.ReadDbSettings(ref pathDir, ref settingsDatabaseName, Common.CommonInfo.DB_SETTING_FILE_PATH);
                String databasePath = System.IO.Path.Combine(pathDir, Common.CommonInfo.GetDatabaseName() + ".db");

                // An empty database name leaves a path ending in just ".db"; the case is only
                // logged and startup goes on.
                if (Common.CommonInfo.GetDatabaseName() == "")
                {
                    log.Info(@"Database name is not correct. Please check DBSetting file.->" + Environment.MachineName + "_DatabaseSettings.txt");
                }

                log.Info("databasePath " + databasePath);


                // Licence handling applies only to the local database. ExpireCheck runs when the
                // database file is missing or this is the first run; if it did not stop startup,
                // the stored expiry date is checked, and DoActionOnExpire is called only when that
                // date has passed because && short-circuits. Either call returning false ends the
                // constructor early.
                if (!CommonBusniess.useWebDatabase)
                {
                    if (System.IO.File.Exists(databasePath) == false || DatabaseConnection.IsSoftwareRunningFirstTime())
                    {
                        if (!ExpireCheck())
                            return;
                    }

                    if (_expire.IsExpired(DateTime.Now) && !DoActionOnExpire())
                        return;
                }
                MainWindowViewModel.log.Debug(">>> Program started. <<<");

                try
                {
                    MainWindowViewModel.log.Debug(">>> Program 1. <<<");

                    // Warns when between 1 and 29 days remain; the same notice is raised again
                    // after login.
                    if (_expire.RemainingDays < 30 && _expire.RemainingDays > 0)
                    {
                        NotificationProvider.Info(Common.CommonInfo.Caption, (string)(_expire.RemainingDays.ToString() + " days remaining to expire."));
                    }

                    MainWindowViewModel.log.Debug(">>> Program 2. <<<");

                    Common.CommonInfo.SoftwareTypeProp = _expire.SoftwareType;
                    // The mobile number from the expiry settings names the backup archive used by
                    // DownloadDatabase; an empty value leaves the earlier number in place.
                    if (string.IsNullOrEmpty(_expire.Mobile) == false)
                    {
                        Common.CommonInfo.StoreMobileNumberForDatabase = _expire.Mobile;
                    }
                    if (!CommonBusniess.useWebDatabase)
                    {
                        // When the database cannot be created or reached, the connection setup
                        // window is shown and the attempt repeated once; a second failure shuts
                        // the application down.
                        if (!DatabaseConnection.CreateDatabase())
                        {
                            MainWindowViewModel.log.Debug("Can't connect to database. => Opening connection setup window.");
                            SetupConnectionWindow window = ActivatorUtilities.CreateInstance<SetupConnectionWindow>(_serviceProvider);
                            CommonAldavel.TopMostWindow(window);
                            window.ShowDialog();
                            if (!DatabaseConnection.CreateDatabase())
                            {
                                MainWindowViewModel.log.Debug("Database connection wasn't set.");
                                this.CloseWindow();
                                return;
                            }
                        }
                        // More than one .db file in the system folder opens the import window
                        // before the main screen.
                        if (IsImportRequired())
                            new Aldavel.Views.Login.ImportWindow().ShowDialog();
                        MainWindowViewModel.log.Debug(">>> Program 2. <<<");
                    }




                    stopWatch.Stop();
                    long milliseconds = stopWatch.ElapsedMilliseconds;
                    MainWindowViewModel.log.Debug(">>> Program 3. <<<");

                    // Closes whatever window is Application.MainWindow at this moment and clears
                    // that property, so it is gone before the login window below opens.
                    CloseSplashScreen();

                    MainWindowViewModel.log.Info(@"CommonInfo.LoginScreen =" + Common.CommonInfo.LoginScreen);
                    MainWindowViewModel.log.Info(@"CommonInfo.IsTesting =" + Common.CommonInfo.IsTesting);
                    MainWindowViewModel.log.Info(@"_manageLogin.IsEmptyUserDatabase() =" + Common.CommonInfo.IsTesting);
                    // Login is skipped in testing mode or when the login screen is off, and the
                    // user then gets the Admin role. A login dialog returning false exits the
                    // process with code 0; a dialog that ends otherwise but leaves LoginedUser
                    // empty shows "Login Failed." and shuts down.
                    if (Common.CommonInfo.IsTesting == false && Common.CommonInfo.LoginScreen)
                    {
                        MainWindowViewModel.log.Debug("Opening login window.");
                        LoginWindow window = new LoginWindow(_managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin, _serviceProvider, _factory);
                        var loginWindow = window.DataContext;
                        var dialogResult = window.ShowDialog();
                        if (dialogResult == false)
                        {
                            System.Environment.Exit(0);
                        }
                        if (_manageLogin.LoginedUser == "")
                        {
                            NotificationProvider.Error(Common.CommonInfo.Caption, "Login Failed.");
                            MainWindowViewModel.log.Debug("Not logged in.");
                            this.CloseWindow();
                            return;
                        }
                    }
                    else
                    {
                        Common.CommonInfo.UserRole = RoleEnum.Admin;
                    }

                    if (_expire.RemainingDays < 30 && _expire.RemainingDays > 0)
                    {
                        NotificationProvider.Info(Common.CommonInfo.Caption, (string)(_expire.RemainingDays.ToString() + " days remaining to expire."));
                    }


                    MainWindowViewModel.log.Debug(">>> Program 3A. <<<");

                    // The assembly version becomes part of the window title; SetTitle also reads
                    // the role settled just above, so it must run after login.
                    string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    SetTitle(version);

                    MainWindowViewModel.log.Debug(">>> Program 4. <<<");

                    // Visibility fields start as Visibility.Visible, the enum default, so this
                    // first hidepanel call is what closes every group panel; DefaultBackground and
                    // DefaultText then give every entry its default colour and caption.
                    hidepanel();
                    DefaultBackground();
                    DefaultText();
                    MainWindowViewModel.log.Debug(">>> Program 5. <<<");
                }
                catch (Exception exc)
                {
                    // Recovery for failures in the login and licence block. The test is false only
                    // for Guid.Empty: a null ClientId or a real client id goes to the test-data
                    // branch and startup continues without rethrowing, while Guid.Empty logs a
                    // fatal error, shows it and shuts down.
                    if (Common.CommonInfo.ClientId == null || Common.CommonInfo.ClientId != Guid.Empty)
                    {
                        // Remains client
                        var clientDTO = _manageLogin.ClientsGetByMobile(Common.CommonInfo.StoreMobileNumberForDatabase);
                        // When the client found by the stored mobile number has no companies,
                        // AddTestItems seeds a test company, party and product.
                        if (clientDTO.CompanyDTOs == null || clientDTO.CompanyDTOs.Count == 0)
                        {
                            AddTestItems();
                        }
                    }
                    else
                    {
                        MainWindowViewModel.log.Fatal("Program initialization error.", exc);
                        MessageBox.Show("Program initialization error.\nCheck RedLog.txt for more information." + exc.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.CloseWindow();
                        return;
                    }
                }


                // One view model per transaction type, created after login. The Purchase, Sale and
                // E-Way Bill ones are rebuilt by the SelCompnay setter each time a company is
                // selected; the rest live for the whole session. A failing summary creation yields
                // null, which the B2B branch of NavigateNew checks.
                _B2BTransactions = GetTransactionSummaryViewModelObject(TransactionSummaryType.B2B);
                _incomingTransactions = GetTransactionViewModelObject(TransactionType.Purchase);
                _outgoingTransactions = GetTransactionViewModelObject(TransactionType.Sale);
                _eWayBillTransactions = GetTransactionViewModelObject(TransactionType.EWayBill);
                _saleReturnTransactions = GetTransactionViewModelObject(TransactionType.SaleReturn);
                _performaInvoiceTransactions = GetTransactionViewModelObject(TransactionType.PerformaInvoice);
                _debitNoteTransactions = GetTransactionViewModelObject(TransactionType.DebitNote);
                _creditNoteTransactions = GetTransactionViewModelObject(TransactionType.CreditNote);
                _workOrderEntryTransactions = GetTransactionViewModelObject(TransactionType.WorkOrderEntry);
                _billOfMaterialTransactions = GetTransactionViewModelObject(TransactionType.BillOfMaterial);
                _purchaseOrderTransactions = GetTransactionViewModelObject(TransactionType.PurchaseOrder);
                _deliveryChallanTransactions = GetTransactionViewModelObject(TransactionType.DeliveryChallan);
                _purchaseReturnTransactions = GetTransactionViewModelObject(TransactionType.PurchaseReturn);
                _quotationTransactions = GetTransactionViewModelObject(TransactionType.Quotation);
                _expenseTransactions = GetExpenseTransactionViewModelObject(TransactionType.Expense);
                // Seeds test data only when StoreName is empty and the database has no company at
                // all; when the recovery path above has already seeded, this call finds that
                // company and does nothing.
                AddTestItems();

                // A configured StoreName wins over the name stored for the selected company.
                if (string.IsNullOrEmpty(Common.CommonInfo.StoreName))
                {
                    CompanyName = _manageCompanyInformation.GetCompanyById(_commonFuncDI.GetSelectedCompanyId())?.Name;
                }
                else
                {
                    CompanyName = Common.CommonInfo.StoreName;
                }
                // CompanyList items carry the company id in Value and the name in DisplayName. The
                // persisted selection is kept if it is still listed, otherwise the first company
                // is taken; an empty list gives null. _homeviewmodel is not built yet, so the
                // NavigateNew(HOME) inside the setter shows nothing; the navigation at the end of
                // the constructor brings up the home screen.
                CompanyList = CommonFunc.ConvertListToObservableCollection(_manageCompanyInformation.ListCompaniesCustomList());
                var selCompanyId = _commonFuncDI.GetSelectedCompanyId();
                if (CompanyList.Any(x => x.Value == selCompanyId))
                {
                    SelCompnay = selCompanyId;
                }
                else
                {
                    SelCompnay = CompanyList?.Select(x => x.Value).FirstOrDefault();
                }
                _transactionsHelpViewModel = new TransactionsHelpViewModel();
                _homeviewmodel = ActivatorUtilities.CreateInstance<Homeviewmodel>(_serviceProvider);
                // Home tiles raise OnScreenChange with a transaction type, which
                // _homeviewmodel_OnScreenChange turns into navigation.
                _homeviewmodel.OnScreenChange += _homeviewmodel_OnScreenChange;
                _settingViewModel = new SetttingViewModel(null, true, "", _commonFuncDI, _manageLogin);
                _settingHomeViewModel = new SettingHomeViewModel();
                // No selectable company: a test company is added and the company screen opened so
                // that real details are entered first.
                if (string.IsNullOrEmpty(SelCompnay))
                {
                    AddTestCompany();

                    NavigateNew(MainWindowViewModel.COMPANYINFORMATION);
                    NotificationProvider.Info(Common.CommonInfo.Caption, "Please fill the your company(store) information first.");
                }
                else
                {
                    // On the normal path DefaultText has set HomeText to HOME, so this opens the
                    // home screen.
                    object homeItem = HomeText;
                    NavigateNew(homeItem);
                }
                // Runs after company selection; errors inside it are only logged.
                MoveSettignFile();
            }
            catch (Exception e)
            {
                // Outermost handler. An error message containing invalid_grant is answered with
                // clock checks: without administrator rights the user is asked to fix the time and
                // the constructor returns without rethrowing; otherwise a resync through the
                // Windows time service and then through NTP is tried. The early returns skip the
                // rethrow at the end; every other path logs and rethrows.
                MainWindowViewModel.log.Error("Error : " + e.StackTrace);
                if (e.Message.Contains("invalid_grant"))
                {
                    CloseSplashScreen();
                    if (!IsRunningAsAdministrator())
                    {
                        MessageBox.Show("Run this app as Administrator Or Sync your system time manually.", Common.CommonInfo.Caption);
                        return;
                    }
                    // IsTimesync reads the time service status; a local CMOS clock source counts
                    // as not synchronised.
                    if (!IsTimesync())
                    {
                        SyncInternetTime();
                        if (!IsTimesync())
                        {
                            // NTP is the last attempt; if it also fails the user is asked to set
                            // the time manually and the constructor returns.
                            if (!Aldavel.Utility.SyncTime.SyncTimeWithNtp("pool.ntp.org"))
                            {
                                MessageBox.Show("Runt this app as Administrator Or Sync your system time manually.", Common.CommonInfo.Caption);
                                return;
                            }
                        }
                    }
                }
                MainWindowViewModel.log.Error("MainWindowViewModel constructor" + e.StackTrace);
                throw;
            }
            // Reached after normal completion or after the recovered inner catch; prints the
            // reading taken when the watch was stopped after the database step.
            stopWatch.Stop();
            Console.Write(stopWatch.ElapsedMilliseconds);

        }

        /// <summary>
        /// Turns a home-screen request into a screen: Purchase opens the purchase list, Sale the
        /// sale list and Expense the expense list; other types are ignored.
        /// </summary>
        private void _homeviewmodel_OnScreenChange(TransactionType transactionType)
        {
            if (transactionType == TransactionType.Purchase)
            {
                NavigateNew(PURCHASE_SEARCH);
            }
            else if (transactionType == TransactionType.Sale)
            {
                NavigateNew(SALE_SEARCH);
            }
            else if (transactionType == TransactionType.Expense)
            {
                NavigateNew(EXPENSE);
            }
        }

        /// <summary>
        /// Seeds test data for a first run. Nothing happens when StoreName is set or when any
        /// company exists, which makes repeated calls harmless. Otherwise a company, a party and a
        /// product are created under one new company id, that id becomes the selected company, and
        /// a settings file is written if none exists yet.
        /// </summary>
        private void AddTestItems()
        {
            if (!String.IsNullOrEmpty(Common.CommonInfo.StoreName))
            {
                return;
            }

            if (_manageCompanyInformation.ListCompanies(0, int.MaxValue, "").Count == 0)
            {
                log.Info(@"No company in database so created new test company.");
                var companyId = AddTestCompany();
                AddTestParty(companyId);
                AddTestProduct(companyId);
                _commonFuncDI.SetSelectedCompanyId(companyId);
                SaveSettingFile(companyId);
            }

        }

        /// <summary>
        /// Writes the settings file for the Other_Store type only when it does not exist; an
        /// existing file returns before anything is saved. A new file starts from an empty
        /// &lt;Document&gt; root and is filled by OtherSetting.SaveOtherXml for the given company
        /// id.
        /// </summary>
        private void SaveSettingFile(string companyId)
        {
            string storeTypeName = CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store);
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(storeTypeName);
            XmlDocument xmlDocument = null;
            xmlDocument = new XmlDocument();
            if (File.Exists(fileName) == false)
            {
                xmlDocument.LoadXml("<Document></Document>");
            }
            else
            {
                xmlDocument.Load(fileName);
            }
            if (File.Exists(fileName))
            {
                return;
            }
            var filePath = fileName;
            var otherSetting = new OtherSetting();
            otherSetting.SaveOtherXml(filePath, xmlDocument, companyId);
        }

        /// <summary>
        /// Creates a test company with fixed name, email, type Other_Store, rupee currency and
        /// state code "05", under the current client id, or Guid.Empty when none is set. Returns
        /// the new GUID string so the party and product can be linked to it.
        /// </summary>
        private string AddTestCompany()
        {
            var companyEntity = new CompanyInformationEntity();
            companyEntity.Id = Guid.NewGuid().ToString();
            companyEntity.Name = "Business Name";
            companyEntity.EmailAddress = "test@gmail.com";
            companyEntity.CompanyType = Common.CommonInfo.StoreTypes.Other_Store;
            companyEntity.Currency = CurrencyType.Rupees;
            companyEntity.ClientId = Common.CommonInfo.ClientId.GetValueOrDefault();
            companyEntity.StateCode = "05";
            _manageCompanyInformation.NewCompany(companyEntity);
            return companyEntity.Id;
        }
        /// <summary>
        /// Adds one test product to the given company, priced 100 in SellPriceA, with the unit
        /// "PCS" produced by upper-casing Unit.Pcs.
        /// </summary>
        private void AddTestProduct(string companyId)
        {
            var productList = new ProductListEntity() { Name = "Item1", SellPriceA = 100, CompanyId = companyId, Id = Guid.NewGuid().ToString(), Pack = "", Unit = Unit.Pcs.ToString().ToUpper() };
            _manageProducts.NewProduct(productList);
        }
        /// <summary>
        /// Adds one test party marked both customer and supplier; State is looked up from StateCode
        /// so the two fields agree.
        /// </summary>
        private void AddTestParty(string companyId)
        {
            var partyEntity = new PartnerEntity() { Name = "TestParty", CompanyId = companyId, Customer = true, Supplier = true, StateCode = "05" };
            partyEntity.State = CommonFunc.GetStateNameByValue(partyEntity.StateCode);
            partyEntity.Id = Guid.NewGuid().ToString();
            _managePartner.NewPartner(partyEntity);
        }
        /// <summary>
        /// Starts net with the given argument string and no window, reads all standard output and
        /// waits for the process to end. Output is read before WaitForExit so that a full output
        /// pipe cannot hold the child while this thread waits; the text itself is discarded.
        /// </summary>
        private void RunTimeService(string command)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo("net", command)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas" // Run as Administrator
            };

            using (Process process = Process.Start(processInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// True only when the current Windows token is in the Administrators role; under UAC an
        /// unelevated process reports false even for an administrator account.
        /// </summary>
        private bool IsRunningAsAdministrator()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
        /// <summary>
        /// Closes Application.MainWindow and clears the property; does nothing when there is no
        /// Application. Called after the database step and again in the invalid_grant path of the
        /// constructor.
        /// </summary>
        private static void CloseSplashScreen()
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.MainWindow.Close();
                System.Windows.Application.Current.MainWindow = null;
            }
        }
        /// <summary>
        /// Compatibility step for medical stores: when the settings file under its current name is
        /// missing, a file with the same name minus "_medical" is moved into place. Example: if
        /// GetSettingFileName returned setting_medical.xml, an existing setting.xml would be
        /// renamed to it. The move needs the target folder to exist and only happens while the
        /// target is absent; errors are only logged.
        /// </summary>
        private void MoveSettignFile()
        {
            try
            {
                // For backward compatiblity 
                if (Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    var newPath = System.IO.Path.Combine(_fileConfig.SystemFilePath, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));

                    if (File.Exists(newPath) == false)
                    {
                        var oldPath = newPath.Replace("_medical", "");
                        if (File.Exists(oldPath) && Directory.Exists(Path.GetDirectoryName(newPath)))
                        {
                            File.Move(oldPath, newPath);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MainWindowViewModel.log.Error(exc.StackTrace);
            }
        }

        private const string SETTING_HOME = "SETTING_HOME";
        /// <summary>
        /// Only makes sure the menu list exists; called from the Sale branch of showSubpanel.
        /// </summary>
        private void FillListSubMenuItemsForSale()
        {
            if (_listMenuItems == null)
            {
                _listMenuItems = new List<MenuItem>();
            }
        }
        /// <summary>
        /// Builds one menu entry; callers pass a running counter as index.
        /// </summary>
        private MenuItem Gettem(string name, ItemType itemType, int index)
        {
            return new MenuItem { Name = name, ItemType = itemType, Index = index };
        }

        /// <summary>
        /// Defines keyboard order. Each main item is followed by its sub items, which is what lets
        /// GetNextMenuItem and GetPreviousMenuItem skip a closed group by walking on to the next
        /// main item. Index comes from a counter that starts at 0 on each call, so inserting an
        /// entry anywhere shifts the Index of every entry after it.
        /// </summary>
        private void FillListMenuItems()
        {
            var index = 0;
            if (_listMenuItems == null)
            {
                _listMenuItems = new List<MenuItem>();
            }
            _listMenuItems.Add(Gettem(HOME, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(PARTY, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(NEW_PARTY, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(PARTY_SEARCH, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(LEDGER, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PARTYTRANSACTION, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(REMINDER, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PRODUCTS, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(NEW_PRODUCT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PRODUCT_SEARCH, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(INVENTORY, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(CATEGORIES, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SUBCATEGORIES, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(ALTERNATE_UNIT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(UTILITIES, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(BARCODES, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(NEW_BARCODE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(BARCODE_SEARCH, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SALE, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(NEW_SALE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SALE_SEARCH, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(EWAYBILL_SEARCH, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PERFORMA_INVOICE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SALE_RETURN, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(QUOTATION, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PAYMENT_IN, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(CREDIT_NOTE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(DELIVERY_CHALLAN, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PURCHASE, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(NEW_PURCHASE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PURCHASE_SEARCH, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PURCHASE_RETURN, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PAYMENT_OUT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(DEBIT_NOTE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PURCHASE_ORDER, ItemType.SubMenuItem, index++));
            // Expense is a main item without sub items, so it sits directly between the purchase
            // group and Reports.
            _listMenuItems.Add(Gettem(EXPENSE, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(REPORTS, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(PROFIT_AND_LOSS, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SALES_REPORT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PURCHASE_REPORT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(EXPENSE_REPORT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(BALANCE_SHEET, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(TRANSACTIONS, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(PRODUCTION, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(BILL_OF_MATERIAL, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(WORK_ORDER_ENTRY, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(GST, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(B2B, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(CREDIT_NOTE_SUMMARY, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(HSNB2B, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(HSNB2C, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(PAYROLL, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(EMPLOYEE, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SALARY, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(ACCOUNT, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(CALCULATOR, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(DATABASE, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(USER, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(COMPANYINFORMATION, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(SETTING, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(HELP, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(RENEW, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(UPDATE, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(EXIT, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(VEHICLE, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(VEHICLE_DETAILS, ItemType.SubMenuItem, index++));
            _listMenuItems.Add(Gettem(SETTING, ItemType.MainMenuItem, index++));
            _listMenuItems.Add(Gettem(SETTING_HOME, ItemType.MainMenuItem, index++));
        }

        /// <summary>
        /// Runs when the stored expiry has passed. A still-valid key is looked up in the trial
        /// sheet first, then the licence sheet; if one is found, the expiry settings are rewritten
        /// from it, the database restored for a local database, and true returned, the only way
        /// this method returns true. Otherwise the process ends in one of three exits: payment not
        /// received, renew dialog cancelled, or renewal done followed by a restart request.
        /// </summary>
        private bool DoActionOnExpire()
        {
            var inventoryKey = GetKeyIfSoftwareNotExpired(_sheetDetail.TrialSheetName);
            if (inventoryKey == null)
            {
                inventoryKey = this.GetKeyIfSoftwareNotExpired(_sheetDetail.LicenseSheetName);
            }
            if (inventoryKey != null)
            {
                log.Info("Inside If if (inventoryKey != null)");
                // The old expiry file is deleted before WriteExpiry writes the values taken from
                // the key.
                _expire.DelteExpireSettingsFile();
                WriteExpiry(inventoryKey);
                if (!(CommonBusniess.useWebDatabase))
                {
                    DownloadDatabase(inventoryKey?.MobileNumber, inventoryKey?.GoogleDriveFolderId, inventoryKey?.GoogleDriveFileId);
                }
            }
            else
            {
                // With payment not received the process exits right after opening the contact
                // page; the return after Environment.Exit is never reached.
                if (_expire.IsPaymentReceived == false)
                {
                    MessageBox.Show("Payment not receved. Please contact at Mobile Number : - " + Common.CommonInfo.CustomerCareNumber1 + ", " + Common.CommonInfo.CustomerCareNumber2, Common.CommonInfo.Caption, MessageBoxButton.OK);
                    var html = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                    html.OpenFile("https://www.aldavel.example/contact");
                    System.Environment.Exit(0);
                    return false;
                }
                MainWindowViewModel.log.Error("Trial expired. More than one year old.");
                // Expired without a valid key: a pricing page opens, then the Renew window.
                NotificationProvider.Error(Common.CommonInfo.Caption, "Software expired.Please buy key or contact Aldavel Services.");
                var htmlViewModel = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                htmlViewModel.OpenFile("https://www.aldavel.example/pricing");

                var window = ActivatorUtilities.CreateInstance<Renew>(_serviceProvider);
                CommonAldavel.TopMostWindow(window);
                var dialogResult = window.ShowDialog();
                if (dialogResult == false)
                {
                    System.Environment.Exit(0);
                    return false;
                }

                RenewViewModel? renewViewModel = window.DataContext as RenewViewModel;
                _expire.SoftwareType = renewViewModel.SoftwareType;
                // The three paid types reset the expiry file, restore the database when possible
                // and exit after asking for a restart; every other type resets the file and exits
                // the same way without a restore.
                if (_expire.SoftwareType == SoftwareType.License || _expire.SoftwareType == SoftwareType.Premium || _expire.SoftwareType == SoftwareType.Standarad)
                {
                    _expire.DelteExpireSettingsFile();
                    // new DateTime() is DateTime.MinValue, so that is the value
                    // WriteExpireSettings receives here.
                    _expire.WriteExpireSettings(new DateTime());

                    DownloadDatabase(inventoryKey?.MobileNumber, renewViewModel.GoogleDriveFileId, renewViewModel.GoogleDriveFileId);
                    MessageBox.Show("Please restart the application.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                    Environment.Exit(0);
                }
                else
                {
                    _expire.DelteExpireSettingsFile();
                    _expire.WriteExpireSettings(new DateTime());
                    MessageBox.Show("Please restart the application.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                    System.Environment.Exit(0);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Licence check for a first run or a missing database file. Keys are looked up in the
        /// licence sheet first, then the trial sheet. With no key, an existing database that
        /// already has users is treated as expired: renew dialog and exit; otherwise the Renew
        /// window decides. With a key, the expiry is written on a first run and the database
        /// restored when the file is missing. Any exception is logged and true returned, so startup
        /// continues.
        /// </summary>
        private bool ExpireCheck()
        {
            try
            {
                log.Info("Inside Expire Check");
                var inventoryKey = GetKeyIfSoftwareNotExpired(_sheetDetail.LicenseSheetName);
                if (inventoryKey == null)
                {
                    inventoryKey = GetKeyIfSoftwareNotExpired(_sheetDetail.TrialSheetName);
                }

                if (inventoryKey == null)
                {
                    if (System.IO.File.Exists(Path.Combine(Common.CommonInfo.SystemFilePath, Common.CommonInfo.GetDatabaseName() + ".db")) && _manageLogin.IsEmptyUserDatabase() == false)
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Software expired.Please Buy key to renew or contact Aldavel Services.");
                        var htmlViewModel = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                        htmlViewModel.OpenFile("https://aldavel.example/pricing");
                        this.Renew();
                        MainWindowViewModel.log.Error("Trial expired. Database is not epmty while software is running first time.");
                        System.Environment.Exit(0);
                        return false;
                    }
                    Common.CommonInfo.StoreMobileNumber = inventoryKey?.MobileNumber;
                    return this.Renew();

                }
                else
                {
                    // Expiry settings are written from the key only on a first run, so later runs
                    // keep their stored start date.
                    if (DatabaseConnection.IsSoftwareRunningFirstTime())
                    {
                        WriteExpiry(inventoryKey);
                    }
                    if (System.IO.File.Exists(_fileConfig.SystemFilePath + "\\" + Common.CommonInfo.GetDatabaseName() + ".db") == false)
                    {
                        // The key's mobile number names the archive that DownloadDatabase
                        // restores.
                        Common.CommonInfo.StoreMobileNumberForDatabase = inventoryKey.MobileNumber;
                        DownloadDatabase(inventoryKey.MobileNumber, inventoryKey?.GoogleDriveFolderId, inventoryKey?.GoogleDriveFileId);
                    }
                    return true;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// Restores the database only when the .db file is missing. The archive comes from a local
        /// backup if present, otherwise from Google Drive: by file id when one is passed or stored
        /// in common_setting.xml, else by searching for the archive name. It is extracted into a
        /// fresh Temp\UnZip folder and each file copied to the system folder unless a file of that
        /// name is already there. Success is judged only by whether the .db file exists afterwards,
        /// which is logged.
        /// </summary>
        private void DownloadDatabase(string mobileNumber, string folderIdParam, string fileIdParam)
        {
            log.Info("DownloadDatabase started.");
            if (File.Exists(_fileConfig.SystemFilePath + @"//" + Common.CommonInfo.GetDatabaseName() + ".db") == false)
            {
                var tempFolder = Path.Combine(_fileConfig.SystemFilePath, "Temp");
                if (System.IO.Directory.Exists(tempFolder) == false)
                {
                    Directory.CreateDirectory(tempFolder);
                }

                // Nothing can be located when neither a mobile number nor a file id is given, so
                // the restore stops here.
                if (Common.CommonInfo.StoreMobileNumberForDatabase == null && string.IsNullOrEmpty(fileIdParam))
                {
                    log.Error(@"Store mobile number and fileId is null");
                    return;
                }
                // For mobile number M, the download target is Temp\M.zip under the system folder
                // and the backup looked for is Backup\M.zip under the backup folder.
                String requiredFilePath = Path.Combine(tempFolder, Common.CommonInfo.StoreMobileNumberForDatabase) + ".zip";
                bool fileDownloadSucceeded = false;

                var backupFileNameToBeDownload = Path.Combine(_fileConfig.BackupFilePath, "Backup");
                backupFileNameToBeDownload = Path.Combine(backupFileNameToBeDownload, Common.CommonInfo.StoreMobileNumberForDatabase) + ".zip";

                if (File.Exists(backupFileNameToBeDownload) == false)
                {
                    DownloadFromGoogleDrive googleDrive = new DownloadFromGoogleDrive();
                    string message = "";
                    string returnFileId = "";
                    if (string.IsNullOrEmpty(fileIdParam))
                    {
                        // A caller without a file id falls back to the id stored in
                        // common_setting.xml.
                        fileIdParam = _commonFuncDI.ReadAttribute<String>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveFileId");
                    }
                    if (string.IsNullOrEmpty(fileIdParam))
                    {
                        // Last resort: look the archive up by its file name, the mobile number
                        // plus ".zip".
                        fileDownloadSucceeded = googleDrive.DownloadFile(Common.CommonInfo.StoreMobileNumberForDatabase + ".zip", requiredFilePath, out message, out returnFileId);
                    }
                    else
                    {
                        fileDownloadSucceeded = googleDrive.DownloadFileWithId(fileIdParam, requiredFilePath);
                    }
                }
                else
                {
                    // A local backup is copied over any earlier download of the same name and
                    // counts as a successful download.
                    System.IO.File.Copy(backupFileNameToBeDownload, requiredFilePath, true);
                    fileDownloadSucceeded = true;
                }

                if (fileDownloadSucceeded)
                {
                    var unzippedFolder = Path.Combine(tempFolder, "UnZip");
                    if (Directory.Exists(unzippedFolder))
                    {
                        // The extraction folder is emptied first: ZipFile.ExtractToDirectory
                        // throws when a file it would extract already exists, and left-over files
                        // would be copied as well.
                        Directory.Delete(unzippedFolder, true);
                    }
                    if (Directory.Exists(unzippedFolder) == false)
                    {
                        Directory.CreateDirectory(unzippedFolder);
                    }
                    ZipFile.ExtractToDirectory(requiredFilePath, unzippedFolder);

                    DirectoryInfo d = new DirectoryInfo(unzippedFolder);
                    FileInfo[] Files = d.GetFiles("*.*");
                    foreach (FileInfo file in Files)
                    {
                        string writeToFileName = System.IO.Path.Combine(_fileConfig.SystemFilePath, file.Name);
                        // Existing files in the system folder are never overwritten by the
                        // archive.
                        if (File.Exists(writeToFileName) == false)
                        {
                            file.CopyTo(writeToFileName, true);
                        }
                        _downloadDatabase = true;
                    }
                }
            }
            log.Info("DownloadDatabase ended.");
            if (File.Exists(_fileConfig.SystemFilePath + @"//" + Common.CommonInfo.GetDatabaseName() + ".db") == false)
            {
                log.Error("Database file downloading failed.");
            }
            else
            {
                log.Info("Database file downloaded successfully.");
            }
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }


        /// <summary>
        /// Builds the window title from the version, the customer care numbers, the software type,
        /// single or multi-user mode, the role and the remaining days. It is called after login and
        /// after a renewal, so it shows the role and type current at those moments.
        /// </summary>
        private void SetTitle(string version)
        {
            // Multi-user mode is the string "true" in the configuration; any other value reads as
            // single user.
            String caption = _fileConfig.IsMultiUser == "true" ? "Multi User" : "Single User";
            Title = "Aldavel (v " + version + ")  Customer Care Call/WhatsApp "
                + Common.CommonInfo.CustomerCareNumber1 + "," + Common.CommonInfo.CustomerCareNumber2 + " | Software Type : " + Common.CommonInfo.SoftwareTypeProp.ToString()
                + " | " + caption + " | Role :" + Common.CommonInfo.UserRole + " | (Validity) Remaining Days to Expire : " + _expire.RemainingDays;
        }

        bool _showInventory;

        /// <summary>
        /// Used when no licence key was found. Cancelling exits the process. After the dialog the
        /// DB settings are written; with a known mobile number the database is restored using the
        /// Drive ids stored in common_setting.xml and the expiry written with the current
        /// StartDate, otherwise a new database is created and the expiry written with
        /// DateTime.MinValue. Every path that returns gives true.
        /// </summary>
        private bool Renew()
        {
            var window = ActivatorUtilities.CreateInstance<Renew>(_serviceProvider);
            CommonAldavel.TopMostWindow(window);
            var dialogResult = window.ShowDialog();
            if (dialogResult == false)
            {
                System.Environment.Exit(0);
                return false;
            }

            DatabaseConnection.WriteDbSettings(Common.CommonInfo.SystemFilePath, Common.CommonInfo.DatabaseName);
            if (string.IsNullOrEmpty(Common.CommonInfo.StoreMobileNumberForDatabase) == false)
            {
                var googleDriveFileId = _commonFuncDI.ReadAttribute<String>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveFileId");
                var googleDriveFolderId = _commonFuncDI.ReadAttribute<String>("common_setting.xml", "//Application//GoogleDriveFolderInfo", "GoogleDriveFolderId");

                DownloadDatabase(Common.CommonInfo.StoreMobileNumberForDatabase, googleDriveFolderId, googleDriveFileId);
                _expire.WriteExpireSettings(_expire.StartDate);
            }
            else
            {
                DatabaseConnection.CreateDatabase();
                _expire.WriteExpireSettings(new DateTime());
            }
            return true;
        }

        /// <summary>
        /// Copies a key's software type and value into _expire, writes the DB settings and then the
        /// expiry with the key's start date. Enum.Parse is case-sensitive and throws for a name not
        /// defined in SoftwareType. A null key does nothing.
        /// </summary>
        private void WriteExpiry(InventoryKey inventoryKey)
        {
            if (inventoryKey != null)
            {
                _expire.SoftwareType = (SoftwareType)Enum.Parse(typeof(SoftwareType), inventoryKey.SoftwareType);
                _expire.Key = inventoryKey.KeyValue;
                DatabaseConnection.WriteDbSettings(Common.CommonInfo.SystemFilePath, Common.CommonInfo.DatabaseName);
                _expire.WriteExpireSettings(inventoryKey.StartDate);
            }
        }

        /// <summary>
        /// Expiry and licence values (remaining days, start date, software type, key, mobile
        /// number, payment flag) used by the startup checks, SetTitle and the renew flows.
        /// </summary>
        private IExpire _expire;
        /// <summary>
        /// Sheet-backed key store; GetKeyIfSoftwareNotExpired sets its sheet name and spreadsheet
        /// id before each query.
        /// </summary>
        private IInventoryKeyRepository _inventoryRepository;
        /// <summary>
        /// Supplies the trial and licence sheet names and the spreadsheet id for the key lookups.
        /// </summary>
        private SheetDetail _sheetDetail;

        /// <summary>
        /// Finds a key in the named sheet that is still within its duration. The machine is
        /// identified by device id on a 64-bit OS, otherwise by the Key stored in the DB settings.
        /// With a device id, the first key for that device younger than the duration is returned;
        /// failing that, the stored Key is looked up and kept only if it is not older than the
        /// duration. When nothing is found, null is returned and the candidate keys are logged.
        /// </summary>
        private InventoryKey GetKeyIfSoftwareNotExpired(string sheetName)
        {
            try
            {
                log.Info("Getting device Id");
                string? deviceId = null;
                string? key = null;
                if (Environment.Is64BitOperatingSystem)
                {
                    deviceId = CommonFunc.GetDeviceId();
                }
                else
                {
                    _expire.ReadDbSettingsFor("Key", ref key);
                }
                log.Info($"Devce Id {deviceId}");
                // The repository is shared: its sheet name and spreadsheet id are set here before
                // each query, so the most recent call decides which sheet it points at.
                _inventoryRepository.SheetName = sheetName;
                _inventoryRepository.SpreadSheetId = _sheetDetail.SheetId;
                InventoryKey inventoryKey = null;
                decimal duration = default;
                var list = default(List<InventoryKey>);
                if (!string.IsNullOrEmpty(deviceId))
                {
                    list = _inventoryRepository.GetByDeviceId(deviceId.Trim(), false);
                    // The trial sheet uses Constant.TrialVersionDuration and every other sheet
                    // Constant.LicensedVersionDuration; both are compared with whole days.
                    duration = sheetName == _sheetDetail.TrialSheetName ? Constant.TrialVersionDuration : Constant.LicensedVersionDuration;
                    // Age is whole days, truncated by TimeSpan.Days. If the duration were 30, a
                    // key started 29 days and 23 hours ago has age 29 and is kept; at exactly 30
                    // days it is passed over.
                    inventoryKey = list.Where(x => (decimal)DateTime.Now.Subtract(x.StartDate).Days < duration).FirstOrDefault();
                    if (inventoryKey == null)
                    {
                        _expire.ReadDbSettingsFor("Key", ref key);
                        if (key != null)
                        {
                            inventoryKey = _inventoryRepository.Get(key.Trim());
                        }

                        if (inventoryKey != null)
                        {
                            if ((decimal)DateTime.Now.Subtract(inventoryKey.StartDate).Days > duration)
                            {
                                inventoryKey = null;
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(key))
                {
                    if (key != null)
                    {
                        inventoryKey = _inventoryRepository.Get(key.Trim());
                    }

                    if ((decimal)DateTime.Now.Subtract(inventoryKey.StartDate).Days > duration)
                    {
                        inventoryKey = null;
                    }
                }

                if (inventoryKey == null)
                {
                    log.Info($"SheetName {sheetName} Device Id : '{deviceId}' duration : {duration} ");
                    if (list != null)
                        foreach (var invKey in list)
                        {
                            log.Info($"Start Date{invKey.StartDate} Device Id : {invKey.DeviceId} End Date : {invKey.EndDate} ");
                        }
                }
                return inventoryKey;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the company table view model and connects its events, so a changed primary
        /// company updates the selection and added or renamed companies update CompanyList.
        /// </summary>
        private CompanyInformationTableViewModel GetCompanyObject()
        {
            var result = ActivatorUtilities.CreateInstance<CompanyInformationTableViewModel>(_serviceProvider);
            result.OnChangePrimaryCompany += _companyInformationTableViewModel_OnChangePrimaryCompany;
            result.OnAddCompany += _companyInformationTableViewModel_OnAddCompany;
            result.OnUpdateCompany += _companyInformationTableViewModel_OnUpdateCompany;
            return result;
        }

        /// <summary>
        /// Finds the selector entry by company id (Value) and copies the new display name onto it.
        /// </summary>
        private void _companyInformationTableViewModel_OnUpdateCompany(CustomList<string, string> company)
        {
            CompanyList.Where(x => x.Value == company.Value).FirstOrDefault().DisplayName = company.DisplayName;
        }

        private void _companyInformationTableViewModel_OnAddCompany(CustomList<string, string> company)
        {
            CompanyList.Add(company);
        }

        /// <summary>
        /// True when the system folder holds more than one .db file, for example the current
        /// database and an older one.
        /// </summary>
        private bool IsImportRequired()
        {
            string[] fileEntries = Directory.GetFiles(_fileConfig.SystemFilePath, "*.db");
            if (fileEntries.Length > 1)
            {
                return true;
            }
            return false;
        }

        private ICommand _loadedCommand;
        /// <summary>
        /// Created on first access; its handler navigates to HomeText.
        /// </summary>
        public ICommand LoadedCommand => _loadedCommand ?? (_loadedCommand = new RelayCommand(this.OnLoaded));

        private void OnLoaded(object paramtere)
        {
            NavigateNew(HomeText);
        }

        /// <summary>
        /// Creates a transaction list view model; ActivatorUtilities passes the type to its
        /// constructor along with container services. Only Sale, Purchase, Payment and Salary view
        /// models are wired to OnSave and OnClose, so saving or closing other types neither
        /// navigates back nor starts a sync. Each call makes a new instance with its own handlers.
        /// </summary>
        private TransactionsViewModel GetTransactionViewModelObject(TransactionType transactionType)
        {
            var transactionsViewModel = ActivatorUtilities.CreateInstance<TransactionsViewModel>(_serviceProvider, new object[] { transactionType });
            if (transactionType == TransactionType.Sale || transactionType == TransactionType.Purchase || transactionType == TransactionType.Payment || transactionType == TransactionType.Salary)
            {
                transactionsViewModel.OnSave += TransactionsViewModel_OnSave;
                transactionsViewModel.OnClose += TransactionsViewModel_OnClose;
            }
            return transactionsViewModel;
        }

        /// <summary>
        /// Creates a GST summary view model; only B2B gets an OnSave handler. Construction errors
        /// are logged and null is returned, which callers have to allow for.
        /// </summary>
        private TransactionsSummaryViewModel GetTransactionSummaryViewModelObject(TransactionSummaryType transactionType)
        {
            try
            {
                var transactionsSummaryViewModel = ActivatorUtilities.CreateInstance<TransactionsSummaryViewModel>(_serviceProvider, new object[] { transactionType });
                if (transactionType == TransactionSummaryType.B2B)
                {
                    transactionsSummaryViewModel.OnSave += TransactionsSummaryViewModel_OnSave;
                }
                return transactionsSummaryViewModel;
            }
            catch (Exception exc)
            {
                MainWindowViewModel.log.Error(exc.Message);
                return null;
            }
        }

        private void TransactionsSummaryViewModel_OnSave(TransactionType transactionType, bool isPaymentIn)
        {
        }

        private void TransactionsViewModel_OnClose(TransactionType transactionType, bool isPaymentIn)
        {
            RefreshList(transactionType, isPaymentIn);
        }

        /// <summary>
        /// After a save the matching list is shown again, then a database sync starts on a
        /// thread-pool task that this method does not wait for.
        /// </summary>
        private void TransactionsViewModel_OnSave(TransactionType transactionType, bool isPaymentIn)
        {
            RefreshList(transactionType, isPaymentIn);
            var syncHelper = new SyncHelper(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
            Task.Run(async () => await syncHelper.SyncDatabaseAsync());
        }

        /// <summary>
        /// Refreshes the WhatsApp token when the stored one is not valid and uploads the new one;
        /// errors are only logged.
        /// </summary>
        private async Task UpdateWhatsAppToken()
        {
            try
            {
                var whatsAppServiceUsingMeta = new WhatsAppServiceUsingMeta(true);
                string token = whatsAppServiceUsingMeta.GetTokenFromStore();
                if (!whatsAppServiceUsingMeta.IsValidToken(token))
                {
                    string newToken = await whatsAppServiceUsingMeta.RefreshtokenAsync(token);
                    await whatsAppServiceUsingMeta.UploadWhatsAppTokenAsync(newToken);
                }
            }
            catch (Exception exc)
            {
                MainWindowViewModel.log.Error(exc.Message + "Stack Trace :" + exc.StackTrace);
            }
        }

        /// <summary>
        /// Maps a saved or closed transaction to the screen that lists it: Sale to sale search,
        /// Purchase to purchase search, Debit and Credit Note to their lists, Payment to Payment In
        /// or Payment Out by isPamentIn, and Salary to the salary list.
        /// </summary>
        private void RefreshList(TransactionType transactionType, bool isPamentIn)
        {
            if (transactionType == TransactionType.Sale)
            {
                NavigateNew(SALE_SEARCH);
            }
            if (transactionType == TransactionType.DebitNote)
            {
                NavigateNew(DEBIT_NOTE);
            }
            if (transactionType == TransactionType.CreditNote)
            {
                NavigateNew(CREDIT_NOTE);
            }
            else if (transactionType == TransactionType.Purchase)
            {
                NavigateNew(PURCHASE_SEARCH);
            }
            else if (transactionType == TransactionType.Payment && isPamentIn)
            {
                NavigateNew(PAYMENT_IN, isPamentIn, true);
            }
            else if (transactionType == TransactionType.Payment && !isPamentIn)
            {
                NavigateNew(PAYMENT_OUT, isPamentIn, true);
            }
            else if (transactionType == TransactionType.Salary)
            {
                NavigateNew(SALARY, isPamentIn, true);
            }
        }

        /// <summary>
        /// ActivatorUtilities matches the explicit arguments to constructor parameters by type and
        /// fills the rest from the container.
        /// </summary>
        private ExpenseTransactionsViewModel GetExpenseTransactionViewModelObject(TransactionType transactionType)
        {
            return ActivatorUtilities.CreateInstance<ExpenseTransactionsViewModel>(_serviceProvider, new object[] { transactionType, _commonFuncDI, _transactionsViewModelHelper, _fileConfigGst, _fileConfig });
        }

        /// <summary>
        /// Sets CompanyName first, then SelCompnay, whose setter persists the selection, rebuilds
        /// the Purchase, Sale and E-Way Bill view models and returns to the home screen.
        /// </summary>
        private void _companyInformationTableViewModel_OnChangePrimaryCompany(string id)
        {
            CompanyName = _manageCompanyInformation.GetCompanyById(id).Name;
            SelCompnay = id.ToString();
        }

        /// <summary>
        /// Starts the Windows time service and requests a forced resync, each through
        /// RunTimeService; errors are written to the console only.
        /// </summary>
        public void SyncInternetTime()
        {
            try
            {
                RunTimeService("/C net start w32time");
                RunTimeService("/C w32tm /resync /force");
                Console.WriteLine("Internet time synchronization initiated successfully.");
            }
            catch (Exception exc)
            {
                Console.WriteLine("Error during time synchronization: " + exc.Message);
            }
        }

        /// <summary>
        /// Runs w32tm /query /status and reads its Source line. "Source: Local CMOS Clock" means
        /// not synchronised; any other Source line counts as synchronised and its value is printed;
        /// output without a Source line, such as an error text when the service is stopped, gives
        /// false.
        /// </summary>
        private bool IsTimesync()
        {
            ProcessStartInfo processInfo = new ProcessStartInfo("w32tm", "/query /status")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };

            using (Process process = Process.Start(processInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Console.WriteLine("W32Time Status:\n" + output);
                if (output.Contains("Source: Local CMOS Clock"))
                {
                    return false;
                }
                var parts = output.Split(new string[] { "Source:" }, StringSplitOptions.None);
                if (parts.Length > 1)
                {
                    Console.WriteLine("✅ System time is synced with: " + parts[1].Split('\n')[0].Trim());
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Grants Everyone list, create, append, attribute, execute, delete and read-permission
        /// rights on the folder, inherited by subfolders and files. The well-known World SID is
        /// used rather than a name, so it works whatever the language of the system's account
        /// names. A missing folder or any access error returns false.
        /// </summary>
        private bool SetEveryoneAccess(string dirName)
        {
            try
            {
                if (!Directory.Exists(dirName))
                {
                    throw new Exception(string.Format("Directory {0} does not exist, so permissions cannot be set.", dirName));
                }
                DirectoryInfo directoryInfo = new DirectoryInfo(dirName);
                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                directorySecurity.AddAccessRule(new FileSystemAccessRule(everyone,
                    FileSystemRights.ListDirectory | FileSystemRights.CreateFiles | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                directoryInfo.SetAccessControl(directorySecurity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Makes sure the backup and system folders exist. When the drive of the backup path does
        /// not exist, the path is moved to C:\ and saved as FilesPath. Example: E:\Shop\Backup on a
        /// machine without E: becomes C:\Shop\Backup. Errors are logged, shown and rethrown.
        /// </summary>
        private void ValidateConfigPath()
        {
            try
            {
                log.Info("ValidateConfigPath 1");
                string path = Common.CommonInfo.BackupFilePath;
                if (!Directory.Exists(Path.GetPathRoot(path)))
                {
                    string defaultRoot = "C:\\";
                    string root = Path.GetPathRoot(path);
                    string newPath = defaultRoot + path.Substring(root.Length);
                    UserConfigManager.SetValue("FilesPath", newPath);
                    // Read again after the setting change so the folder created below uses the
                    // updated value.
                    path = Common.CommonInfo.BackupFilePath;
                }
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                log.Info("ValidateConfigPath 2");
                path = Common.CommonInfo.SystemFilePath;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                log.Info("ValidateConfigPath 3");
            }
            catch (Exception exc)
            {
                log.Error("Config Path Validation" + exc.StackTrace);
                MessageBox.Show("Config Path Validation " + exc.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        private DispatcherTimer dispatcherTimer;
        private UsersViewModel _users;
        private SetupConnectionViewModel _setupConnection;
        private BalanceSheetViewModel _balanceSheetViewModel;
        /// <summary>
        /// Created on the first visit to Company Info and kept, so its event handlers are attached
        /// only once.
        /// </summary>
        private CompanyInformationTableViewModel _companyInformationTableViewModel;
        private InventoryViewModel _inventory;
        private PartnerTransactionsViewModel _partnerTransactions;

        private ReminderViewModel _reminderViewModel;
        private LedgerViewModel _ledgerViewModel;

        private ProductsViewModel _products;
        private BarcodesViewModel _barcodes;
        private string _barcodeSearchColour;
        private string _expenseColour;
        private ProductSubcategoriesViewModel _productSubcategories;
        private string _newBarcodeColour;
        private PartnersViewModel _partyViewModel;
        private string _purchaseOrderColour;
        private string _productionColour;
        private string _utilitiesColour;
        private SetttingViewModel _settingViewModel;
        private SettingHomeViewModel _settingHomeViewModel;
        private string _calculatorColour;
        private string _billOfMaterialColour;
        private string _workOrderEntryColour;
        private string _b2bColour;
        private string _hsnB2BColour;
        private string _hsnB2CColour;
        private string _employeeColour;
        private string _salaryColour;
        private string _accountColour;
        private string _deliveryChallanColour;
        private string _reminderClour;
        private string _ledgerColour;
        private string _balanceSheetColour;
        private string _alternateUnitColour;
        private string _barcodesColour;
        private string _updatecolour;
        public string _payrollClolur;
        /// <summary>
        /// Public colour fields start as "Transparent", the value of DefaultColourButton; colour
        /// fields without an initializer start null. Either way they differ from
        /// ActiveColourButton, so GetFocusedMenuItem treats them as not focused.
        /// </summary>
        public string _performaInvoiceColor = "Transparent";
        public string _productSearchColour = "Transparent";
        public string _saleColour = "Transparent";
        public string _newSaleColour = "Transparent";
        public string _newProductColour = "Transparent";
        public string _saleReturnColour = "Transparent";
        public string _debitNoteColour = "Transparent";
        public string _creditNoteColour = "Transparent";
        public string _puchaseReturnColour = "Transparent";
        public string _quotationColour = "Transparent";
        public string _purchaseColour = "Transparent";
        public string _newPurchaseColour = "Transparent";
        public string _purchaseSearchColour = "Transparent";
        public string _paymentInColour = "Transparent";
        public string _paymentOutColour = "Transparent";
        public string _profitAndLossColour = "Transparent";
        public string _partytransactioncolour = "Transparent";
        public string _salesReportColour = "Transparent";
        public string _purchaseReportColour = "Transparent";
        public string _expenseReportColour = "Transparent";
        public string _transactionColour = "Transparent";
        public string _paymentsColour = "Transparent";
        public string _reportColour = "Transparent";
        public string _categoriescolour = "Transparent";
        public string _subcategoriescolour = "Transparent";
        public string _wearhousecolour = "Transparent";
        public string _inventorycolour = "Transparent";
        public string _productsColour = "Transparent";
        public string _exitcolour = "Transparent";
        public string _gstclolur = "Transparent";
        public string _homecolour = "Transparent";
        public string _gstr1colour = "Transparent";
        public string _gstr3bcolour = "Transparent";
        public string _partycolour = "Transparent";
        public string _settingColour = "Transparent";
        public string _helpColour = "Transparent";
        public string _companyColour = "Transparent";
        public string _renewcolour = "Transparent";
        public string _userColour = "Transparent";
        /// <summary>
        /// Per-type transaction view models. Most are built once in the constructor;
        /// _paymentTransactions is rebuilt on every Payment In, Payment Out and Salary visit.
        /// </summary>
        private string _creditNoteSummaryColour; private TransactionsSummaryViewModel _B2BTransactions;
        private TransactionsViewModel _incomingTransactions;
        private TransactionsViewModel _outgoingTransactions;
        private TransactionsViewModel _eWayBillSearchTransactions;
        private TransactionsViewModel _eWayBillTransactions;
        private TransactionsViewModel _saleReturnTransactions;
        private TransactionsViewModel _debitNoteTransactions;
        private TransactionsViewModel _creditNoteTransactions;
        private TransactionsViewModel _deliveryChallanTransactions;
        private TransactionsViewModel _purchaseOrderTransactions;
        private TransactionsViewModel _workOrderEntryTransactions;
        private TransactionsViewModel _billOfMaterialTransactions;
        private TransactionsViewModel _calculator;
        private TransactionsViewModel _purchaseReturnTransactions;
        private TransactionsViewModel _performaInvoiceTransactions;
        private TransactionsViewModel _quotationTransactions;
        private TransactionsViewModel _paymentTransactions;
        private ExpenseTransactionsViewModel _expenseTransactions;
        private TransactionsHelpViewModel _transactionsHelpViewModel;
        private Homeviewmodel _homeviewmodel;
        private ProfitAndLossViewModel _profitAndLossViewModel;
        private SalesReportViewModel _salesReportViewModel;
        private PurchaseReportViewModel _purchaseReportViewModel;
        private ExpenseReportViewModel _expenseReportViewModel;

        private BindableBase _currentViewModel;
        /// <summary>
        /// The menu names from here on have three roles: caption text through DefaultText, the
        /// parameter passed to NavigateNew, and the name of an entry in _listMenuItems. The switch
        /// in NavigateNew compares exact strings, so a parameter must match its constant character
        /// for character, including the combining characters some constants contain.
        /// </summary>
        private ICommand _switchViewCommand; private ICommand _nextMenuItemCommand; const string SALE = "S̲ale";
        const string SALE_SEARCH = "S̲aleSearch";
        const string EWAYBILL_SEARCH = "EWayBillSearch";
        const string PERFORMA_INVOICE = "PerformaInvoice";
        const string PRODUCTION = "Production";
        const string UTILITIES = "Utilities";
        const string BARCODE_SEARCH = "BarcodeSearch";
        const string PRODUCT_SEARCH = "ProductSearch";
        const string PARTY_SEARCH = "PartySearch";
        const string NEW_SALE = "NewSale";
        const string NEW_PRODUCT = "NewProduct";
        const string NEW_PARTY = "NewParty";
        const string NEW_BARCODE = "NewBarcode";
        const string SALE_RETURN = "Sale Return";
        const string PURCHASE_RETURN = "Purchase Return";
        const string DEBIT_NOTE = "Debit Note";
        const string CREDIT_NOTE = "Credit Note";
        const string DELIVERY_CHALLAN = "Delivery Challan";
        const string PURCHASE_ORDER = "Purchase Order";
        const string BILL_OF_MATERIAL = "Bill of Material";
        const string WORK_ORDER_ENTRY = "Work Order Entry";
        const string B2B = "B2B";
        const string CREDIT_NOTE_SUMMARY = "CreditNoteSummary";
        const string HSNB2B = "HSN B2B";
        const string HSNB2C = "HSN B2C";
        const string CALCULATOR = "Calculator";
        const string QUOTATION = "Quotation";
        public const string PURCHASE = "P̲urchase";
        public const string PURCHASE_SEARCH = "P̲urchaseSearch";
        public const string NEW_PURCHASE = "NewP̲urchase";

        public const string PAYMENT_IN = "PaymentIn";
        public const string PAYMENT_OUT = "PaymentOut";
        public const string PROFIT_AND_LOSS = "Profit & Loss";

        const string PARTYTRANSACTION = "Par̲ty Transaction";

        const string REMINDER = "Reminder";

        // MenuItems
        public const string TRANSACTIONS = "T̲ransactions";
        public const string PAYMENTS = "Payments";
        public const string REPORTS = "Reports";
        private const string SETTING = "Setting";
        const string SALES_REPORT = "Sales Report";
        const string PURCHASE_REPORT = "Purchase Report";
        const string EXPENSE_REPORT = "Expense Report";
        /// <summary>
        /// WEARHOUSE has a panel branch in showSubpanel but no entry in _listMenuItems, so keyboard
        /// navigation never reaches it.
        /// </summary>
        const string BALANCE_SHEET = "Balance Sheet"; public const string WEARHOUSE = "W̲earhouse";
        public const string GST = "G̲ST";
        public const string PAYROLL = "Payroll";
        public const string EMPLOYEE = "Employee";
        public const string SALARY = "Salary";
        public const string ACCOUNT = "Account";
        const string CATEGORIES = "C̲ategories";
        const string SUBCATEGORIES = "Subcategories";
        const string ALTERNATE_UNIT = "AlternateUnit";
        const string INVENTORY = "I̲nventory";
        public const string PRODUCTS = "Pro̲ducts";
        public const string BARCODES = "Barcodes";
        const string EXIT = "Ex̲it";
        /// <summary>
        /// NEW is handled before the switch: NavigateNew keeps the current panels and colours,
        /// switches on the focused entry's name instead and forces isOpen true. Example: with
        /// NewSaleColour active, the New Sale branch runs and starts a new sale.
        /// </summary>
        const string NEW = "New";
        const string DATABASE = "D̲atabase";
        const string USER = "U̲ser";
        const string COMPANYINFORMATION = "Com̲pany Info";
        const string RENEW = "Renew";
        const string UPDATE = "Update";
        public const string HELP = "Hel̲p";
        public const string PARTY = "Partie̲s";

        const string VEHICLE = "Vehicle";
        const string VEHICLE_DETAILS = "Vehicle_Details";
        private const string SETTING_HOMEVIEW = "Setting_Home";

        private const String GSTR3B = "Gstr 3b";
        private const String GSTR1 = "Gstr 1";
        public const string HOME = "H̲ome";
        private const string EXPENSE = "Expense";
        private const string LEDGER = "Ledger";

        /// <summary>
        /// Focus is tested by comparing colour strings with this value, so a colour property holds
        /// selection state, not only appearance.
        /// </summary>
        public const String ActiveColourButton = "#448ECF";
        public const String DefaultColourButton = "Transparent";

        /// <summary>
        /// Content shown by the main window. NavigateNew sets it; a name without a branch sets it
        /// to null.
        /// </summary>
        public BindableBase CurrentViewModel
        {
            get
            {
                return _currentViewModel;
            }
            set
            {
                SetProperty(ref _currentViewModel, value, nameof(CurrentViewModel));
            }
        }

        /// <summary>
        /// Lazily created; runs the single-argument NavigateNew, which passes isOpen and isFocus as
        /// true.
        /// </summary>
        public ICommand SwitchViewCommand
        {
            get
            {
                if (_switchViewCommand == null)
                {
                    _switchViewCommand = new RelayCommand(param => this.NavigateNew(param));
                }
                return _switchViewCommand;
            }
            set { SetProperty(ref _switchViewCommand, value); }
        }
        /// <summary>
        /// Expects "Next" or "Previous" as parameter; see NextMenuItem.
        /// </summary>
        public ICommand NextMenuItemCommand
        {
            get
            {
                if (_nextMenuItemCommand == null)
                {
                    _nextMenuItemCommand = new RelayCommand(param => this.NextMenuItem(param));
                }
                return _nextMenuItemCommand;
            }
        }

        private ICommand? _openSubMenuCommand;
        /// <summary>
        /// Opens the focused entry; see OpenSubMenu.
        /// </summary>
        public ICommand OpenSubMenuCommand
        {
            get
            {
                if (_openSubMenuCommand == null)
                {
                    _openSubMenuCommand = new RelayCommand(param => this.OpenSubMenu(param));
                }
                return _openSubMenuCommand;
            }
        }

        /// <summary>
        /// True while a group panel is open; set by showSubpanel and cleared by hidepanel.
        /// GetNextMenuItem and GetPreviousMenuItem step into sub items only while it is true.
        /// </summary>
        bool _isSubMenuOpened;
        /// <summary>
        /// Acts on the focused entry. A main item toggles its group panel, except Parties, which
        /// opens its list directly; a sub item is opened with isOpen true, so New entries actually
        /// start a new record.
        /// </summary>
        private void OpenSubMenu(object obj)
        {
            var currentItem = GetFocusedMenuItem();
            var menu = _listMenuItems.Where(x => x.Name == currentItem).FirstOrDefault();
            if (menu.ItemType == ItemType.MainMenuItem)
            {
                if (menu.Name == PARTY)
                {
                    NavigateNew(menu.Name, true, true);
                    return;
                }

                showSubpanel(currentItem);
            }
            else
            {
                NavigateNew(menu.Name, true, true);
            }
        }

        private ICommand? _hideSubMenuCommand;

        public ICommand HideSubMenuCommand
        {
            get
            {
                if (_hideSubMenuCommand == null)
                {
                    _hideSubMenuCommand = new RelayCommand(param => this.HideSubMenu(param));
                }
                return _hideSubMenuCommand;
            }
        }

        /// <summary>
        /// Closes every group panel; hidepanel also clears _isSubMenuOpened, so arrow navigation
        /// skips sub items again.
        /// </summary>
        private void HideSubMenu(object obj)
        {
            GetFocusedMenuItem();

            FillListMenuItems();
            hidepanel();
        }
        /// <summary>
        /// Moves focus one entry forward or back and shows that entry with isOpen false, so passing
        /// over New Sale or New Product highlights them without starting a record. An error, such
        /// as stepping past either end of the list, is thrown before DefaultBackground runs and is
        /// caught and logged, so the highlighted entry stays as it was.
        /// </summary>
        private void NextMenuItem(object obj)
        {
            try
            {
                var currentMenuName = GetFocusedMenuItem();
                MenuItem newItem = null;
                if (obj.ToString() == "Next")
                {
                    newItem = GetNextMenuItem(currentMenuName, _isSubMenuOpened);
                }
                else if (obj.ToString() == "Previous")
                {
                    newItem = GetPreviousMenuItem(currentMenuName, _isSubMenuOpened);
                }

                DefaultBackground();
                NavigateNew(newItem.Name, false, false);
            }
            catch (System.Exception exc)
            {
                log.Error(exc.StackTrace);
            }
        }

        /// <summary>
        /// Works out the focused entry from the colour properties, testing them in a fixed order
        /// and returning the first that equals ActiveColourButton. Entries without a test here,
        /// such as Ledger or Categories, fall through to the name at _currentSelectedIndex, the
        /// index NavigateNew stored for the last name it received.
        /// </summary>
        private string GetFocusedMenuItem()
        {
            if (Homecolour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.HOME;
            }
            if (PartyColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PARTY;
            }
            // ProductsColour Menu
            if (ProductsColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PRODUCTS;
            }
            if (NewProductColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.NEW_PRODUCT;
            }
            if (ProductSearchColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PRODUCT_SEARCH;
            }
            if (Inventorycolour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.INVENTORY;
            }

            // Barcodes Menu           
            if (BarcodesColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.BARCODES;
            }

            // Sale ProductsColour
            if (SaleColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.SALE;
            }
            if (NewSaleColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.NEW_SALE;
            }
            if (SaleSearchColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.SALE_SEARCH;
            }
            if (SaleSearchColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.EWAYBILL_SEARCH;
            }
            if (SaleSearchColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PERFORMA_INVOICE;
            }
            if (SaleReturnColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.SALE_RETURN;
            }
            if (QuotationColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.QUOTATION;
            }
            if (PaymentInColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PAYMENT_IN;
            }

            if (CreditNoteColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.CREDIT_NOTE;
            }
            if (DeliveryChallanColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.DELIVERY_CHALLAN;
            }
            if (PaymentInColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PAYMENT_IN;
            }


            // Purchase Menu
            if (PurchaseColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PURCHASE;
            }
            if (NewPurchaseColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.NEW_PURCHASE;
            }
            if (PurchaseReturnColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PURCHASE_RETURN;
            }
            if (PurchaseSearchColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PURCHASE_SEARCH;
            }
            if (PaymentOutColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PAYMENT_OUT;
            }
            if (DebitNoteColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.DEBIT_NOTE;
            }
            if (PurchaseOrderColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PURCHASE_ORDER;
            }


            if (ExpenseColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.EXPENSE;
            }
            // Reports Menu
            if (ReportColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.REPORTS;
            }

            // Transaction Menu
            if (TransactionColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.TRANSACTIONS;
            }

            // Production Menu
            if (ProductionColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.PRODUCTION;
            }
            if (UtilitiesColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.UTILITIES;
            }
            if (DatabaseColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.DATABASE;
            }
            if (UserColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.USER;
            }
            if (CompanyColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.COMPANYINFORMATION;
            }
            if (SettingColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.SETTING;
            }
            if (HelpColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.HELP;
            }
            if (RenewColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.RENEW;
            }
            if (UpdateColour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.UPDATE;
            }
            if (Exitcolour == MainWindowViewModel.ActiveColourButton)
            {
                return MainWindowViewModel.EXIT;
            }

            // Fallback when none of the tested colours is active.
            return _listMenuItems[_currentSelectedIndex].Name;
        }
        /// <summary>
        /// Next entry in menu order. A null or empty name gives the first entry. A neighbour of the
        /// same kind is returned directly, and so is any neighbour while a group is open. From a
        /// main item whose group is closed, sub items are skipped until the next main item.
        /// Example: from Purchase with its group closed, the six purchase sub items are skipped and
        /// Expense is returned. The last entry has no successor, and indexing past it throws to the
        /// caller.
        /// </summary>
        private MenuItem? GetNextMenuItem(string currentItem, bool isSubMenuOpened)
        {

            if (string.IsNullOrEmpty(currentItem))
            {
                return _listMenuItems[0];
            }

            var menu = _listMenuItems.Where(x => x.Name == currentItem).FirstOrDefault();

            var currentIndex = _listMenuItems.Where(x => x.Name == currentItem).FirstOrDefault().Index;

            MenuItem? nextItem = _listMenuItems[currentIndex + 1];
            if (menu.ItemType == nextItem.ItemType)
            {
                return nextItem;
            }

            if (isSubMenuOpened)
            {
                return nextItem;
            }

            if (menu.ItemType == ItemType.MainMenuItem && nextItem.ItemType == ItemType.SubMenuItem)
            {
                while (nextItem.ItemType != ItemType.MainMenuItem)
                {
                    nextItem = _listMenuItems[++currentIndex];
                }
                return nextItem;
            }
            return nextItem;
        }

        /// <summary>
        /// Mirror of GetNextMenuItem towards the start of the list. Example: from Expense with
        /// groups closed, the walk goes back over the six purchase sub items and returns Purchase.
        /// The first entry has no predecessor, and indexing before it throws to the caller.
        /// </summary>
        private MenuItem? GetPreviousMenuItem(string currentItem, bool isSubMenuOpened)
        {
            if (string.IsNullOrEmpty(currentItem))
            {
                return _listMenuItems[0];
            }
            var menu = _listMenuItems.Where(x => x.Name == currentItem).FirstOrDefault();

            var currentIndex = _listMenuItems.Where(x => x.Name == currentItem).FirstOrDefault().Index;

            MenuItem? preItem = _listMenuItems[currentIndex - 1];
            if (menu.ItemType == preItem.ItemType)
            {
                return preItem;
            }

            if (isSubMenuOpened)
            {
                return preItem;
            }

            if (menu.ItemType == ItemType.MainMenuItem && preItem.ItemType == ItemType.SubMenuItem)
            {
                while (preItem.ItemType != ItemType.MainMenuItem)
                {
                    preItem = _listMenuItems[--currentIndex];
                }
                return preItem;
            }
            return preItem;
        }

        private ICommand _sidepanelvisibility;
        /// <summary>
        /// Toggles the group named by the parameter, or closes all groups when the parameter is
        /// null.
        /// </summary>
        public ICommand Sidepanelvisibility
        {
            get
            {
                if (_sidepanelvisibility == null)
                {
                    _sidepanelvisibility = new RelayCommand(param => this.bindsubpanel(param));
                }
                return _sidepanelvisibility;
            }
            set { SetProperty(ref _sidepanelvisibility, value); }
        }

        /// <summary>
        /// Name shown for the selected company; the SelCompnay setter passes the company's name to
        /// the home view model separately.
        /// </summary>
        public string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                SetProperty(ref _companyName, value, nameof(CompanyName));
            }
        }

        /// <summary>
        /// Selected company id, bound to the company selector.
        /// </summary>
        public string SelCompnay
        {
            get
            {
                return _selCompnay;
            }
            // When the id differs from the persisted selection, an id not found in the database is
            // replaced by the first company's id, the choice is persisted and the shared company
            // values are loaded. On every assignment the field is updated, the home screen shown,
            // the Purchase, Sale and E-Way Bill view models rebuilt for the company, and
            // ShowInventory set false only for the Mandi store type.
            set
            {
                if (value != _commonFuncDI.GetSelectedCompanyId())
                {
                    var company = _manageCompanyInformation.GetCompanyById(value);
                    if (company == null)
                    {
                        var firstId = _manageCompanyInformation.ListCompanies(0, int.MaxValue).FirstOrDefault().Id;
                        _commonFuncDI.SetSelectedCompanyId(firstId);
                        value = firstId;
                    }
                    else
                    {
                        _commonFuncDI.SetSelectedCompanyId(value);
                    }
                    _manageCompanyInformation.SetCommonInfoValues(value);
                    if (_homeviewmodel != null)
                    {
                        _homeviewmodel.CompanyName = company.Name;
                    }
                }
                // With no configured StoreName the shared values are loaded for the final id,
                // including when the id did not change.
                if (string.IsNullOrEmpty(Common.CommonInfo.StoreName))
                {
                    _manageCompanyInformation.SetCommonInfoValues(value);
                }
                SetProperty(ref _selCompnay, value, nameof(SelCompnay));
                NavigateNew(HOME);
                _incomingTransactions = GetTransactionViewModelObject(TransactionType.Purchase);
                _outgoingTransactions = GetTransactionViewModelObject(TransactionType.Sale);
                _eWayBillTransactions = GetTransactionViewModelObject(TransactionType.EWayBill);

                // The store type is compared through its enum description text.
                if (Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    ShowInventory = false;
                }
                else
                {
                    ShowInventory = true;
                }

            }
        }







        /// <summary>
        /// Company selector items: Value is the company id and DisplayName its name; the company
        /// table events keep the list current.
        /// </summary>
        private ObservableCollection<CustomList<string, string>> _companyList;
        public ObservableCollection<CustomList<string, string>> CompanyList
        {
            get { return _companyList; }
            set { SetProperty(ref _companyList, value, nameof(CompanyList)); }
        }

        /// <summary>
        /// Mirrors TOPBTN for the view.
        /// </summary>
        public string _topbtntext;
        public string TopbtnText
        {
            get
            {
                return _topbtntext;
            }
            set
            {
                SetProperty(ref _topbtntext, value, nameof(TopbtnText));
            }
        }

        /// <summary>
        /// Caption properties: DefaultText fills each one from its menu constant at startup.
        /// HomeText is also used as a navigation key by the constructor and OnLoaded, so it must
        /// keep the HOME value.
        /// </summary>
        public string _homeText;
        public string HomeText
        {
            get
            {
                return _homeText;
            }
            set
            {
                SetProperty(ref _homeText, value, nameof(HomeText));
            }
        }

        public string _databaseText;
        public string DatabaseText
        {
            get
            {
                return _databaseText;
            }
            set
            {
                SetProperty(ref _databaseText, value, nameof(DatabaseText));
            }
        }

        public string _userText;
        public string UserText
        {
            get
            {
                return _userText;
            }
            set
            {
                SetProperty(ref _userText, value, nameof(UserText));
            }
        }

        public string _companyInformationText;
        public string CompanyInformationText
        {
            get
            {
                return _companyInformationText;
            }
            set
            {
                SetProperty(ref _companyInformationText, value, nameof(CompanyInformationText));
            }
        }

        public string _renewText;
        public string RenewText
        {
            get
            {
                return _renewText;
            }
            set
            {
                SetProperty(ref _renewText, value, nameof(RenewText));
            }
        }

        public string _updateText;
        public string UpdateText
        {
            get
            {
                return _updateText;
            }
            set
            {
                SetProperty(ref _updateText, value, nameof(UpdateText));
            }
        }

        public string _helpText;
        public string HelpText
        {
            get
            {
                return _helpText;
            }
            set
            {
                SetProperty(ref _helpText, value, nameof(HelpText));
            }
        }

        public string _exitText;
        public string ExitText
        {
            get
            {
                return _exitText;
            }
            set
            {
                SetProperty(ref _exitText, value, nameof(ExitText));
            }
        }

        public string _partyText;
        public string PartyText
        {
            get
            {
                return _partyText;
            }
            set
            {
                SetProperty(ref _partyText, value, nameof(PartyText));
            }
        }

        public string _settingText;
        public string SettingText
        {
            get
            {
                return _settingText;
            }
            set
            {
                SetProperty(ref _settingText, value, nameof(SettingText));
            }
        }

        public string _gstr3bText;
        public string Gstr3bText
        {
            get { return _gstr3bText; }
            set { SetProperty(ref _gstr3bText, value, nameof(Gstr3bText)); }
        }

        public string _gstr1Text;
        public string Gstr1Text
        {
            get { return _gstr1Text; }
            set { SetProperty(ref _gstr1Text, value, nameof(Gstr1Text)); }
        }

        public string _productsText;
        public string ProductsText
        {
            get
            {
                return _productsText;
            }
            set
            {
                SetProperty(ref _productsText, value, nameof(ProductsText));
            }
        }

        public string _barcodesText;
        public string BarcodesText
        {
            get
            {
                return _barcodesText;
            }
            set
            {
                SetProperty(ref _barcodesText, value, nameof(BarcodesText));
            }
        }

        public string _inventoryText;
        public string InventoryText
        {
            get
            {
                return _inventoryText;
            }
            set
            {
                SetProperty(ref _inventoryText, value, nameof(InventoryText));
            }
        }

        public string _categoriesText;
        public string CategoriesText
        {
            get
            {
                return _categoriesText;
            }
            set
            {
                SetProperty(ref _categoriesText, value, nameof(CategoriesText));
            }
        }

        public string _subcategoriesText;
        public string SubcategoriesText
        {
            get
            {
                return _subcategoriesText;
            }
            set
            {
                SetProperty(ref _subcategoriesText, value, nameof(SubcategoriesText));
            }
        }

        public string _alternateUnitText;
        public string AlternateUnitText
        {
            get
            {
                return _alternateUnitText;
            }
            set
            {
                SetProperty(ref _alternateUnitText, value, nameof(AlternateUnitText));
            }
        }

        public string _purchaseText;
        public string PurchaseText
        {
            get
            {
                return _purchaseText;
            }
            set
            {
                SetProperty(ref _purchaseText, value, nameof(PurchaseText));
            }
        }

        public string _purchaseSearchText;
        public string PurchaseSearchText
        {
            get
            {
                return _purchaseSearchText;
            }
            set
            {
                SetProperty(ref _purchaseSearchText, value, nameof(PurchaseSearchText));
            }
        }

        public string _newPurchaseText;
        public string NewPurchaseText
        {
            get
            {
                return _newPurchaseText;
            }
            set
            {
                SetProperty(ref _newPurchaseText, value, nameof(NewPurchaseText));
            }
        }

        public string _profitAndLossText;
        public string ProfitAndLossText
        {
            get
            {
                return _profitAndLossText;
            }
            set
            {
                SetProperty(ref _profitAndLossText, value, nameof(ProfitAndLossText));
            }
        }


        public string _saleSearchText;
        public string SaleSearchText
        {
            get
            {
                return _saleSearchText;
            }
            set
            {
                SetProperty(ref _saleSearchText, value, nameof(SaleSearchText));
            }
        }

        public string _eWayBillSearchText;
        public string EWayBillSearchText
        {
            get { return _eWayBillSearchText; }
            set { SetProperty(ref _eWayBillSearchText, value, nameof(EWayBillSearchText)); }
        }

        public string _performaInvoiceText;
        public string PerformaInvoiceText
        {
            get { return _performaInvoiceText; }
            set { SetProperty(ref _performaInvoiceText, value, nameof(PerformaInvoiceText)); }
        }
        public string _barcodeSearchText;
        public string BarcodeSearchText
        {
            get
            {
                return _barcodeSearchText;
            }
            set
            {
                SetProperty(ref _barcodeSearchText, value, nameof(BarcodeSearchText));
            }
        }

        public string _productSearchText;
        public string ProductSearchText
        {
            get
            {
                return _productSearchText;
            }
            set
            {
                SetProperty(ref _productSearchText, value, nameof(ProductSearchText));
            }
        }

        public string _partySearchText;
        public string PartySearchText
        {
            get
            {
                return _partySearchText;
            }
            set
            {
                SetProperty(ref _partySearchText, value, nameof(PartySearchText));
            }
        }

        public string _saleNewText;
        public string NewSaleText
        {
            get
            {
                return _saleNewText;
            }
            set
            {
                SetProperty(ref _saleNewText, value, nameof(NewSaleText));
            }
        }

        public string _newProductText;
        public string NewProductText
        {
            get
            {
                return _newProductText;
            }
            set
            {
                SetProperty(ref _newProductText, value, nameof(NewProductText));
            }
        }

        public string _newPartyText;
        public string NewPartyText
        {
            get
            {
                return _newPartyText;
            }
            set
            {
                SetProperty(ref _newPartyText, value, nameof(NewPartyText));
            }
        }

        public string _newBarcodeText;
        public string NewBarcodeText
        {
            get
            {
                return _newBarcodeText;
            }
            set
            {
                SetProperty(ref _newBarcodeText, value, nameof(NewBarcodeText));
            }
        }

        public string _saleText;
        public string SaleText
        {
            get
            {
                return _saleText;
            }
            set
            {
                SetProperty(ref _saleText, value, nameof(SaleText));
            }
        }

        public string _saleReturnText;
        public string SaleReturnText
        {
            get
            {
                return _saleReturnText;
            }
            set
            {
                SetProperty(ref _saleReturnText, value, nameof(SaleReturnText));
            }
        }

        public string _debitNoteText;
        public string DebitNoteText
        {
            get
            {
                return _debitNoteText;
            }
            set
            {
                SetProperty(ref _debitNoteText, value, nameof(DebitNoteText));
            }
        }

        public string _productionText;
        public string ProductionText
        {
            get
            {
                return _productionText;
            }
            set
            {
                SetProperty(ref _productionText, value, nameof(ProductionText));
            }
        }

        public string _utilitiesText;
        public string UtilitiesText
        {
            get
            {
                return _utilitiesText;
            }
            set
            {
                SetProperty(ref _utilitiesText, value, nameof(UtilitiesText));
            }
        }

        public string _workOrderEntryText;
        public string WorkOrderEntryText
        {
            get
            {
                return _workOrderEntryText;
            }
            set
            {
                SetProperty(ref _workOrderEntryText, value, nameof(WorkOrderEntryText));
            }
        }

        public string _b2bText;
        public string B2BText
        {
            get
            {
                return _b2bText;
            }
            set
            {
                SetProperty(ref _b2bText, value, nameof(B2BText));
            }
        }

        public string _hsnB2BText;
        public string HSNB2BText
        {
            get
            {
                return _hsnB2BText;
            }
            set
            {
                SetProperty(ref _hsnB2BText, value, nameof(HSNB2BText));
            }
        }
        public string _hsnB2CText;
        public string HSNB2CText
        {
            get
            {
                return _hsnB2CText;
            }
            set
            {
                SetProperty(ref _hsnB2CText, value, nameof(HSNB2CText));
            }
        }

        public string _creditNoteSummaryText;
        public string CreditNoteSummaryText
        {
            get
            {
                return _creditNoteSummaryText;
            }
            set
            {
                SetProperty(ref _creditNoteSummaryText, value, nameof(CreditNoteSummaryText));
            }
        }

        public string _billOfMaterialText;
        public string BillOfMaterialText
        {
            get
            {
                return _billOfMaterialText;
            }
            set
            {
                SetProperty(ref _billOfMaterialText, value, nameof(BillOfMaterialText));
            }
        }

        public string _calculatorText;
        public string CalculatorText
        {
            get
            {
                return _calculatorText;
            }
            set
            {
                SetProperty(ref _calculatorText, value, nameof(CalculatorText));
            }
        }

        public string _purchaseOrderText;
        public string PurchaseOrderText
        {
            get
            {
                return _purchaseOrderText;
            }
            set
            {
                SetProperty(ref _purchaseOrderText, value, nameof(PurchaseOrderText));
            }
        }

        public string _creditNoteText;
        public string CreditNoteText
        {
            get
            {
                return _creditNoteText;
            }
            set
            {
                SetProperty(ref _creditNoteText, value, nameof(CreditNoteText));
            }
        }

        public string _deliveryChallanText;
        public string DeliveryChallanText
        {
            get
            {
                return _deliveryChallanText;
            }
            set
            {
                SetProperty(ref _deliveryChallanText, value, nameof(DeliveryChallanText));
            }
        }

        public string _purchaseReturnText;
        public string PurchaseReturnText
        {
            get
            {
                return _purchaseReturnText;
            }
            set
            {
                SetProperty(ref _purchaseReturnText, value, nameof(PurchaseReturnText));
            }
        }

        public string _quotationText;
        public string QuotationText
        {
            get
            {
                return _quotationText;
            }
            set
            {
                SetProperty(ref _quotationText, value, nameof(QuotationText));
            }
        }

        public string _expenseText;
        public string ExpenseText
        {
            get
            {
                return _expenseText;
            }
            set
            {
                SetProperty(ref _expenseText, value, nameof(ExpenseText));
            }
        }

        public string _ledgerText;
        public string LedgerText
        {
            get
            {
                return _ledgerText;
            }
            set
            {
                SetProperty(ref _ledgerText, value, nameof(LedgerText));
            }
        }

        public string _partyTransactionText;
        public string PartyTransactionText
        {
            get
            {
                return _partyTransactionText;
            }
            set
            {
                SetProperty(ref _partyTransactionText, value, nameof(PartyTransactionText));
            }
        }

        public string _reminderText;
        public string ReminderText
        {
            get
            {
                return _reminderText;
            }
            set
            {
                SetProperty(ref _reminderText, value, nameof(ReminderText));
            }
        }


        public string _salesReportText;
        public string SalesReportText
        {
            get
            {
                return _salesReportText;
            }
            set
            {
                SetProperty(ref _salesReportText, value, nameof(SalesReportText));
            }
        }

        public string _purchaseReportText;
        public string PurchaseReportText
        {
            get
            {
                return _purchaseReportText;
            }
            set
            {
                SetProperty(ref _purchaseReportText, value, nameof(PurchaseReportText));
            }
        }

        public string _expenseReportText;
        public string ExpenseReportText
        {
            get
            {
                return _expenseReportText;
            }
            set
            {
                SetProperty(ref _expenseReportText, value, nameof(ExpenseReportText));
            }
        }
        public string _balancesheetText;
        public string BalanceSheetText
        {
            get
            {
                return _balancesheetText;
            }
            set
            {
                SetProperty(ref _balancesheetText, value, nameof(BalanceSheetText));
            }
        }


        public string _transactionsText;
        public string TransactionsText
        {
            get
            {
                return _transactionsText;
            }
            set
            {
                SetProperty(ref _transactionsText, value, nameof(TransactionsText));
            }
        }
        public string _paymentInText;
        public string PaymentInText
        {
            get
            {
                return _paymentInText;
            }
            set
            {
                SetProperty(ref _paymentInText, value, nameof(PaymentInText));
            }
        }
        public string _paymentOutText;
        public string PaymentOutText
        {
            get
            {
                return _paymentOutText;
            }
            set
            {
                SetProperty(ref _paymentOutText, value, nameof(PaymentOutText));
            }
        }

        public string _paymentsText;
        public string PaymentsText
        {
            get
            {
                return _paymentsText;
            }
            set
            {
                SetProperty(ref _paymentsText, value, nameof(PaymentsText));
            }
        }

        public string _reportText;
        public string ReportText
        {
            get
            {
                return _reportText;
            }
            set
            {
                SetProperty(ref _reportText, value, nameof(ReportText));
            }
        }


        public string _wearhouseText;
        public string WearhouseText
        {
            get { return _wearhouseText; }
            set { SetProperty(ref _wearhouseText, value, nameof(WearhouseText)); }
        }
        public string _gstText;
        public string GstText
        {
            get { return _gstText; }
            set { SetProperty(ref _gstText, value, nameof(GstText)); }
        }
        public string _empolyeeText;
        public string EmpolyeeText
        {
            get { return _empolyeeText; }
            set { SetProperty(ref _empolyeeText, value, nameof(EmpolyeeText)); }
        }
        public string _salaryText;
        public string SalaryText
        {
            get { return _salaryText; }
            set { SetProperty(ref _salaryText, value, nameof(SalaryText)); }
        }
        public string _accountText;
        public string AccountText
        {
            get { return _accountText; }
            set { SetProperty(ref _accountText, value, nameof(AccountText)); }
        }
        public string _payrollText;
        public string PayrollText
        {
            get { return _payrollText; }
            set { SetProperty(ref _payrollText, value, nameof(PayrollText)); }
        }

        public string _vehicleText;
        public string VehicleText
        {
            get { return _vehicleText; }
            set { SetProperty(ref _vehicleText, value, nameof(VehicleText)); }
        }

        public string _vehicleDetailsText;
        public string VehicleDetailsText
        {
            get { return _vehicleDetailsText; }
            set { SetProperty(ref _vehicleDetailsText, value, nameof(VehicleDetailsText)); }
        }


        /// <summary>
        /// These visibility fields have no initializer, so they start as Visibility.Visible, the
        /// enum default. hidepanel only hides panels that are Visible and showSubpanel only opens
        /// panels that are Hidden, so the first hidepanel call at startup is what brings every
        /// group into its closed state.
        /// </summary>
        public Visibility _topdotclosed;
        public System.Windows.Visibility Topdotclosed
        {
            get
            {
                return _topdotclosed;
            }
            set
            {
                SetProperty(ref _topdotclosed, value, nameof(Topdotclosed));
            }
        }

        public Visibility _toplineopen;
        public System.Windows.Visibility Toplineopen
        {
            get
            {
                return _toplineopen;
            }
            set
            {
                SetProperty(ref _toplineopen, value, nameof(Toplineopen));
            }
        }

        /// <summary>
        /// Warehouse group panel, toggled by showSubpanel for WEARHOUSE.
        /// </summary>
        public Visibility _warehousepanel;
        public System.Windows.Visibility Warehousepanel
        {
            get
            {
                return _warehousepanel;
            }
            set
            {
                SetProperty(ref _warehousepanel, value, nameof(Warehousepanel));
            }
        }

        public Visibility _wearhousearrowdown;
        public System.Windows.Visibility Wearhousearrowdown
        {
            get
            {
                return _wearhousearrowdown;
            }
            set
            {
                SetProperty(ref _wearhousearrowdown, value, nameof(Wearhousearrowdown));
            }
        }

        public Visibility _wearhousearrowup;
        public System.Windows.Visibility Wearhousearrowup
        {
            get
            {
                return _wearhousearrowup;
            }
            set
            {
                SetProperty(ref _wearhousearrowup, value, nameof(Wearhousearrowup));
            }
        }

        public Visibility _gstpanel;
        public System.Windows.Visibility Gstpanel
        {
            get
            {
                return _gstpanel;
            }
            set
            {
                SetProperty(ref _gstpanel, value, nameof(Gstpanel));
            }
        }

        public Visibility _gstarrowup;
        /// <summary>
        /// Up-arrow visibility of the GST group; ShowArrow sets it when the group opens and
        /// hidepanel hides it again.
        /// </summary>
        public System.Windows.Visibility Gstrrowup
        {
            get
            {
                return _gstarrowup;
            }
            set
            {
                SetProperty(ref _gstarrowup, value, nameof(Gstrrowup));
            }
        }

        public Visibility _gstarrowdown;
        public Visibility Gstarrowdown
        {
            get
            {
                return _gstarrowdown;
            }
            set
            {
                SetProperty(ref _gstarrowdown, value, nameof(Gstarrowdown));
            }
        }

        /// <summary>
        /// Payroll group panel; showSubpanel opens it for Payroll, and the Employee, Salary and
        /// Account branches of NavigateNew open it without highlighting the group.
        /// </summary>
        public Visibility _payrollPanel;
        public Visibility PayrollPanel
        {
            get
            {
                return _payrollPanel;
            }
            set
            {
                SetProperty(ref _payrollPanel, value, nameof(PayrollPanel));
            }
        }

        public Visibility _payrollArrowup;
        public Visibility PayrollArrowup
        {
            get
            {
                return _payrollArrowup;
            }
            set
            {
                SetProperty(ref _payrollArrowup, value, nameof(PayrollArrowup));
            }
        }

        public Visibility _payrollArrowdown;
        public Visibility PayrollArrowdown
        {
            get
            {
                return _payrollArrowdown;
            }
            set
            {
                SetProperty(ref _payrollArrowdown, value, nameof(PayrollArrowdown));
            }
        }

        public Visibility _transactionarrowdown;
        public System.Windows.Visibility Transactionarrowdown
        {
            get
            {
                return _transactionarrowdown;
            }
            set
            {
                SetProperty(ref _transactionarrowdown, value, nameof(Transactionarrowdown));
            }
        }



        public Visibility _productsArrowDown;
        public System.Windows.Visibility ProductsArrowDown
        {
            get
            {
                return _productsArrowDown;
            }
            set
            {
                SetProperty(ref _productsArrowDown, value, nameof(ProductsArrowDown));
            }
        }

        public Visibility _partyArrowDown;
        public System.Windows.Visibility PartyArrowDown
        {
            get
            {
                return _partyArrowDown;
            }
            set
            {
                SetProperty(ref _partyArrowDown, value, nameof(PartyArrowDown));
            }
        }



        public Visibility _saleArrowDown;
        public System.Windows.Visibility SaleArrowDown
        {
            get
            {
                return _saleArrowDown;
            }
            set
            {
                SetProperty(ref _saleArrowDown, value, nameof(SaleArrowDown));
            }
        }

        public Visibility _purchaseArrowDown;
        public System.Windows.Visibility PurchaseArrowDown
        {
            get
            {
                return _purchaseArrowDown;
            }
            set
            {
                SetProperty(ref _purchaseArrowDown, value, nameof(PurchaseArrowDown));
            }
        }

        public Visibility _paymentsArrowDown;
        public Visibility PaymentsArrowDown
        {
            get
            {
                return _paymentsArrowDown;
            }
            set
            {
                SetProperty(ref _paymentsArrowDown, value, nameof(PaymentsArrowDown));
            }
        }

        public Visibility _reportArrowDown;
        public Visibility ReportArrowDown
        {
            get
            {
                return _reportArrowDown;
            }
            set
            {
                SetProperty(ref _reportArrowDown, value, nameof(ReportArrowDown));
            }
        }

        public Visibility _transactionarrowup;
        public System.Windows.Visibility Transactionarrowup
        {
            get
            {
                return _transactionarrowup;
            }
            set
            {
                SetProperty(ref _transactionarrowup, value, nameof(Transactionarrowup));
            }
        }





        public Visibility _saleArrowUp;
        public System.Windows.Visibility SaleArrowUp
        {
            get
            {
                return _saleArrowUp;
            }
            set
            {
                SetProperty(ref _saleArrowUp, value, nameof(SaleArrowUp));
            }
        }

        public Visibility _productsArrowUp;
        public System.Windows.Visibility ProductsArrowUp
        {
            get
            {
                return _productsArrowUp;
            }
            set
            {
                SetProperty(ref _productsArrowUp, value, nameof(ProductsArrowUp));
            }
        }

        public Visibility _partyArrowUp;
        public System.Windows.Visibility PartyArrowUp
        {
            get
            {
                return _partyArrowUp;
            }
            set
            {
                SetProperty(ref _partyArrowUp, value, nameof(PartyArrowUp));
            }
        }

        public Visibility _productionArrowUp;
        public Visibility ProductionArrowUp
        {
            get
            {
                return _productionArrowUp;
            }
            set
            {
                SetProperty(ref _productionArrowUp, value, nameof(ProductionArrowUp));
            }
        }


        public Visibility _productionArrowDown;
        public Visibility ProductionArrowDown
        {
            get
            {
                return _productionArrowDown;
            }
            set
            {
                SetProperty(ref _productionArrowDown, value, nameof(ProductionArrowDown));
            }
        }

        public Visibility _utilitiesArrowUp;
        public System.Windows.Visibility UtilitiesArrowUp
        {
            get
            {
                return _utilitiesArrowUp;
            }
            set
            {
                SetProperty(ref _utilitiesArrowUp, value, nameof(UtilitiesArrowUp));
            }
        }

        public Visibility _utilitiesArrowDown;
        public System.Windows.Visibility UtilitiesArrowDown
        {
            get
            {
                return _utilitiesArrowDown;
            }
            set
            {
                SetProperty(ref _utilitiesArrowDown, value, nameof(UtilitiesArrowDown));
            }
        }

        public Visibility _barcodesArrowDown;
        public System.Windows.Visibility BarcodesArrowDown
        {
            get
            {
                return _barcodesArrowDown;
            }
            set
            {
                SetProperty(ref _barcodesArrowDown, value, nameof(BarcodesArrowDown));
            }
        }

        public Visibility _purchaseArrowUp;
        public System.Windows.Visibility PurchaseArrowUp
        {
            get
            {
                return _purchaseArrowUp;
            }
            set
            {
                SetProperty(ref _purchaseArrowUp, value, nameof(PurchaseArrowUp));
            }
        }

        public Visibility _barcodesArrowUp;
        public System.Windows.Visibility BarcodesArrowUp
        {
            get
            {
                return _barcodesArrowUp;
            }
            set
            {
                SetProperty(ref _barcodesArrowUp, value, nameof(BarcodesArrowUp));
            }
        }

        public Visibility _paymentsArowUp;
        public Visibility PaymentsArrowUp
        {
            get
            {
                return _paymentsArowUp;
            }
            set
            {
                SetProperty(ref _paymentsArowUp, value, nameof(PaymentsArrowUp));
            }
        }

        public Visibility _reportArrowUp;
        public Visibility ReportArrowUp
        {
            get
            {
                return _reportArrowUp;
            }
            set
            {
                SetProperty(ref _reportArrowUp, value, nameof(ReportArrowUp));
            }
        }

        public Visibility _transactionPanel;
        public System.Windows.Visibility TransactionPanel
        {
            get
            {
                return _transactionPanel;
            }
            set
            {
                SetProperty(ref _transactionPanel, value, nameof(TransactionPanel));
            }
        }

        public Visibility _productionPanel;
        public Visibility ProductionPanel
        {
            get
            {
                return _productionPanel;
            }
            set
            {
                SetProperty(ref _productionPanel, value, nameof(ProductionPanel));
            }
        }

        public Visibility _utilitiesPanel;
        public System.Windows.Visibility UtilitiesPanel
        {
            get
            {
                return _utilitiesPanel;
            }
            set
            {
                SetProperty(ref _utilitiesPanel, value, nameof(UtilitiesPanel));
            }
        }

        public Visibility _barcodesPanel;
        public System.Windows.Visibility BarcodesPanel
        {
            get
            {
                return _barcodesPanel;
            }
            set
            {
                SetProperty(ref _barcodesPanel, value, nameof(BarcodesPanel));
            }
        }

        public Visibility _productsPanel;
        public System.Windows.Visibility ProductsPanel
        {
            get
            {
                return _productsPanel;
            }
            set
            {
                SetProperty(ref _productsPanel, value, nameof(ProductsPanel));
            }
        }

        public Visibility _partyPanel;
        public System.Windows.Visibility PartyPanel
        {
            get
            {
                return _partyPanel;
            }
            set
            {
                SetProperty(ref _partyPanel, value, nameof(PartyPanel));
            }
        }

        public Visibility _salePanel;
        public System.Windows.Visibility SalePanel
        {
            get
            {
                return _salePanel;
            }
            set
            {
                SetProperty(ref _salePanel, value, nameof(SalePanel));
            }
        }

        public Visibility _purchasePanel;
        public Visibility PurchasePanel
        {
            get
            {
                return _purchasePanel;
            }
            set
            {
                SetProperty(ref _purchasePanel, value, nameof(PurchasePanel));
            }
        }

        public Visibility _paymentsPanel;
        public Visibility PaymentsPanel
        {
            get
            {
                return _paymentsPanel;
            }
            set
            {
                SetProperty(ref _paymentsPanel, value, nameof(PaymentsPanel));
            }
        }

        public Visibility _reportPanel;
        public Visibility ReportPanel
        {
            get
            {
                return _reportPanel;
            }
            set
            {
                SetProperty(ref _reportPanel, value, nameof(ReportPanel));
            }
        }

        /// <summary>
        /// Colour properties: DefaultBackground sets each to DefaultColourButton, NavigateNew sets
        /// the chosen entry's to ActiveColourButton, and GetFocusedMenuItem reads them back to find
        /// the focused entry.
        /// </summary>
        public string _databaseColour = "Transparent";
        public string DatabaseColour
        {
            get { return _databaseColour; }
            set { SetProperty(ref _databaseColour, value, nameof(DatabaseColour)); }
        }

        /// <summary>
        /// Also tested by NewWindow: while it is active, New on a transaction screen starts a new
        /// sale.
        /// </summary>
        public string _saleSearchColour = "Transparent";
        public string SaleSearchColour
        {
            get
            {
                return _saleSearchColour;
            }
            set
            {
                SetProperty(ref _saleSearchColour, value, nameof(SaleSearchColour));
            }
        }
        public string _eWayBillSearchColour = "Transparent";
        public string EWayBillSearchColour
        {
            get
            {
                return _eWayBillSearchColour;
            }
            set
            {
                SetProperty(ref _eWayBillSearchColour, value, nameof(EWayBillSearchColour));
            }
        }


        /// <summary>
        /// Starts null; DefaultBackground sets it to the default colour during startup.
        /// </summary>
        private string _performaInvoiceColour;
        public string PerformaInvoiceColour
        {
            get
            {
                return _performaInvoiceColour;
            }
            set
            {
                SetProperty(ref _performaInvoiceColour, value, nameof(PerformaInvoiceColour));
            }
        }
        public string BarcodeSearchColour
        {
            get
            {
                return _barcodeSearchColour;
            }
            set
            {
                SetProperty(ref _barcodeSearchColour, value, nameof(BarcodeSearchColour));
            }
        }
        public string ProductSearchColour
        {
            get
            {
                return _productSearchColour;
            }
            set
            {
                SetProperty(ref _productSearchColour, value, nameof(ProductSearchColour));
            }
        }
        public string PartySearchColour
        {
            get
            {
                return _partySearchColour;
            }
            set
            {
                SetProperty(ref _partySearchColour, value, nameof(PartySearchColour));
            }
        }
        public string NewSaleColour
        {
            get
            {
                return _newSaleColour;
            }
            set
            {
                SetProperty(ref _newSaleColour, value, nameof(NewSaleColour));
            }
        }
        public string ExpenseColour
        {
            get
            {
                return _expenseColour;
            }
            set
            {
                SetProperty(ref _expenseColour, value, nameof(ExpenseColour));
            }
        }

        public string NewProductColour
        {
            get
            {
                return _newProductColour;
            }
            set
            {
                SetProperty(ref _newProductColour, value, nameof(NewProductColour));
            }
        }

        public string NewPartyColour
        {
            get
            {
                return _newPartyColour;
            }
            set
            {
                SetProperty(ref _newPartyColour, value, nameof(NewPartyColour));
            }
        }

        public string NewBarcodeColour
        {
            get
            {
                return _newBarcodeColour;
            }
            set
            {
                SetProperty(ref _newBarcodeColour, value, nameof(NewBarcodeColour));
            }
        }

        public string SaleColour
        {
            get
            {
                return _saleColour;
            }
            set
            {
                SetProperty(ref _saleColour, value, nameof(SaleColour));
            }
        }

        public string SaleReturnColour
        {
            get
            {
                return _saleReturnColour;
            }
            set
            {
                SetProperty(ref _saleReturnColour, value, nameof(SaleReturnColour));
            }
        }

        public string DebitNoteColour
        {
            get
            {
                return _debitNoteColour;
            }
            set
            {
                SetProperty(ref _debitNoteColour, value, nameof(DebitNoteColour));
            }
        }

        public string PurchaseOrderColour
        {
            get
            {
                return _purchaseOrderColour;
            }
            set
            {
                SetProperty(ref _purchaseOrderColour, value, nameof(PurchaseOrderColour));
            }
        }

        public string ProductionColour
        {
            get
            {
                return _productionColour;
            }
            set
            {
                SetProperty(ref _productionColour, value, nameof(ProductionColour));
            }
        }

        public string UtilitiesColour
        {
            get
            {
                return _utilitiesColour;
            }
            set
            {
                SetProperty(ref _utilitiesColour, value, nameof(UtilitiesColour));
            }
        }

        public string CalculatorColour
        {
            get
            {
                return _calculatorColour;
            }
            set
            {
                SetProperty(ref _calculatorColour, value, nameof(CalculatorColour));
            }
        }

        public string BillOfMaterialColour
        {
            get
            {
                return _billOfMaterialColour;
            }
            set
            {
                SetProperty(ref _billOfMaterialColour, value, nameof(BillOfMaterialColour));
            }
        }

        public string WorkOrderEntryColour
        {
            get
            {
                return _workOrderEntryColour;
            }
            set
            {
                SetProperty(ref _workOrderEntryColour, value, nameof(WorkOrderEntryColour));
            }
        }

        public string B2BColour
        {
            get
            {
                return _b2bColour;
            }
            set
            {
                SetProperty(ref _b2bColour, value, nameof(B2BColour));
            }
        }
        public string HSNB2BColour
        {
            get
            {
                return _hsnB2BColour;
            }
            set
            {
                SetProperty(ref _hsnB2BColour, value, nameof(HSNB2BColour));
            }
        }
        public string HSNB2CColour
        {
            get
            {
                return _hsnB2CColour;
            }
            set
            {
                SetProperty(ref _hsnB2CColour, value, nameof(HSNB2CColour));
            }
        }
        public string EmpolyeeColour
        {
            get
            {
                return _employeeColour;
            }
            set
            {
                SetProperty(ref _employeeColour, value, nameof(EmpolyeeColour));
            }
        }
        public string SalaryColour
        {
            get
            {
                return _salaryColour;
            }
            set
            {
                SetProperty(ref _salaryColour, value, nameof(SalaryColour));
            }
        }
        public string AccountColour
        {
            get
            {
                return _accountColour;
            }
            set
            {
                SetProperty(ref _accountColour, value, nameof(AccountColour));
            }
        }

        public string CreditNoteSummaryColour
        {
            get
            {
                return _creditNoteSummaryColour;
            }
            set
            {
                SetProperty(ref _creditNoteSummaryColour, value, nameof(CreditNoteSummaryColour));
            }
        }

        public string CreditNoteColour
        {
            get
            {
                return _creditNoteColour;
            }
            set
            {
                SetProperty(ref _creditNoteColour, value, nameof(CreditNoteColour));
            }
        }

        public string DeliveryChallanColour
        {
            get
            {
                return _deliveryChallanColour;
            }
            set
            {
                SetProperty(ref _deliveryChallanColour, value, nameof(DeliveryChallanColour));
            }
        }

        public string PurchaseReturnColour
        {
            get
            {
                return _puchaseReturnColour;
            }
            set
            {
                SetProperty(ref _puchaseReturnColour, value, nameof(PurchaseReturnColour));
            }
        }

        public string QuotationColour
        {
            get
            {
                return _quotationColour;
            }
            set
            {
                SetProperty(ref _quotationColour, value, nameof(QuotationColour));
            }
        }

        /// <summary>
        /// Tested by NewWindow: while it is active, New on a transaction screen starts a new
        /// purchase.
        /// </summary>
        public string PurchaseColour
        {
            get
            {
                return _purchaseColour;
            }
            set
            {
                SetProperty(ref _purchaseColour, value, nameof(PurchaseColour));
            }
        }

        public string NewPurchaseColour
        {
            get
            {
                return _newPurchaseColour;
            }
            set
            {
                SetProperty(ref _newPurchaseColour, value, nameof(NewPurchaseColour));
            }
        }

        public string PurchaseSearchColour
        {
            get
            {
                return _purchaseSearchColour;
            }
            set
            {
                SetProperty(ref _purchaseSearchColour, value, nameof(PurchaseSearchColour));
            }
        }
        public string PaymentInColour
        {
            get
            {
                return _paymentInColour;
            }
            set
            {
                SetProperty(ref _paymentInColour, value, nameof(PaymentInColour));
            }
        }
        public string PaymentOutColour
        {
            get
            {
                return _paymentOutColour;
            }
            set
            {
                SetProperty(ref _paymentOutColour, value, nameof(PaymentOutColour));
            }
        }

        public string ProfitAndLossColour
        {
            get
            {
                return _profitAndLossColour;
            }
            set
            {
                SetProperty(ref _profitAndLossColour, value, nameof(ProfitAndLossColour));
            }
        }

        public string Partytransactioncolour
        {
            get
            {
                return _partytransactioncolour;
            }
            set
            {
                SetProperty(ref _partytransactioncolour, value, nameof(Partytransactioncolour));
            }
        }

        public string ReminderColour
        {
            get
            {
                return _reminderClour;
            }
            set
            {
                SetProperty(ref _reminderClour, value, nameof(ReminderColour));
            }
        }

        public string LedgerColour
        {
            get
            {
                return _ledgerColour;
            }
            set
            {
                SetProperty(ref _ledgerColour, value, nameof(LedgerColour));
            }
        }


        public string SalesReportColour
        {
            get
            {
                return _salesReportColour;
            }
            set
            {
                SetProperty(ref _salesReportColour, value, nameof(SalesReportColour));
            }
        }

        public string PurchaseReportColour
        {
            get
            {
                return _purchaseReportColour;
            }
            set
            {
                SetProperty(ref _purchaseReportColour, value, nameof(PurchaseReportColour));
            }
        }

        public string ExpenseReportColour
        {
            get
            {
                return _expenseReportColour;
            }
            set
            {
                SetProperty(ref _expenseReportColour, value, nameof(ExpenseReportColour));
            }
        }

        public string BalanceSheetColour
        {
            get
            {
                return _balanceSheetColour;
            }
            set
            {
                SetProperty(ref _balanceSheetColour, value, nameof(BalanceSheetColour));
            }
        }

        public string TransactionColour
        {
            get
            {
                return _transactionColour;
            }
            set
            {
                SetProperty(ref _transactionColour, value, nameof(TransactionColour));
            }
        }


        public string PaymentsColour
        {
            get
            {
                return _paymentsColour;
            }
            set
            {
                SetProperty(ref _paymentsColour, value, nameof(PaymentsColour));
            }
        }

        public string ReportColour
        {
            get
            {
                return _reportColour;
            }
            set
            {
                SetProperty(ref _reportColour, value, nameof(ReportColour));
            }
        }

        public string Categoriescolour
        {
            get
            {
                return _categoriescolour;
            }
            set
            {
                SetProperty(ref _categoriescolour, value, nameof(Categoriescolour));
            }
        }

        public string Subcategoriescolour
        {
            get
            {
                return _subcategoriescolour;
            }
            set
            {
                SetProperty(ref _subcategoriescolour, value, nameof(Subcategoriescolour));
            }
        }

        public string AlternateUnitColour
        {
            get
            {
                return _alternateUnitColour;
            }
            set
            {
                SetProperty(ref _alternateUnitColour, value, nameof(AlternateUnitColour));
            }
        }

        public string Wearhousecolour
        {
            get
            {
                return _wearhousecolour;
            }
            set
            {
                SetProperty(ref _wearhousecolour, value, nameof(Wearhousecolour));
            }
        }

        public string Inventorycolour
        {
            get
            {
                return _inventorycolour;
            }
            set
            {
                SetProperty(ref _inventorycolour, value, nameof(Inventorycolour));
            }
        }

        /// <summary>
        /// Tested before its sub entries in GetFocusedMenuItem, so when it and a sub entry are both
        /// active the group wins.
        /// </summary>
        public string ProductsColour
        {
            get
            {
                return _productsColour;
            }
            set
            {
                SetProperty(ref _productsColour, value, nameof(ProductsColour));
            }
        }

        public string BarcodesColour
        {
            get
            {
                return _barcodesColour;
            }
            set
            {
                SetProperty(ref _barcodesColour, value, nameof(BarcodesColour));
            }
        }

        /// <summary>
        /// Last colour GetFocusedMenuItem tests before falling back to _currentSelectedIndex.
        /// </summary>
        public string Exitcolour
        {
            get
            {
                return _exitcolour;
            }
            set
            {
                SetProperty(ref _exitcolour, value, nameof(Exitcolour));
            }
        }

        public string PayrollColour
        {
            get
            {
                return _payrollClolur;
            }
            set
            {
                SetProperty(ref _payrollClolur, value, nameof(PayrollColour));
            }
        }
        public string Gstcolour
        {
            get
            {
                return _gstclolur;
            }
            set
            {
                SetProperty(ref _gstclolur, value, nameof(Gstcolour));
            }
        }
        /// <summary>
        /// First colour GetFocusedMenuItem tests, so an active Home overrides every other entry.
        /// </summary>
        public string Homecolour
        {
            get
            {
                return _homecolour;
            }
            set
            {
                SetProperty(ref _homecolour, value, nameof(Homecolour));
            }
        }
        public string Gstr1colour
        {
            get
            {
                return _gstr1colour;
            }
            set
            {
                SetProperty(ref _gstr1colour, value, nameof(Gstr1colour));
            }
        }

        public string Gstr3bcolour
        {
            get
            {
                return _gstr3bcolour;
            }
            set
            {
                SetProperty(ref _gstr3bcolour, value, nameof(Gstr3bcolour));
            }
        }

        public string HelpColour
        {
            get
            {
                return _helpColour;
            }
            set
            {
                SetProperty(ref _helpColour, value, nameof(HelpColour));
            }
        }

        /// <summary>
        /// Second colour GetFocusedMenuItem tests; OpenSubMenu opens the Parties list directly
        /// rather than toggling its panel.
        /// </summary>
        public string PartyColour
        {
            get { return _partycolour; }
            set { SetProperty(ref _partycolour, value, nameof(PartyColour)); }
        }

        public string SettingColour
        {
            get
            {
                return _settingColour;
            }
            set
            {
                SetProperty(ref _settingColour, value, nameof(SettingColour));
            }
        }

        public string CompanyColour
        {
            get
            {
                return _companyColour;
            }
            set
            {
                SetProperty(ref _companyColour, value, nameof(CompanyColour));
            }
        }

        public string RenewColour
        {
            get
            {
                return _renewcolour;
            }
            set
            {
                SetProperty(ref _renewcolour, value, nameof(RenewColour));
            }
        }

        public string UpdateColour
        {
            get
            {
                return _updatecolour;
            }
            set
            {
                SetProperty(ref _updatecolour, value, nameof(UpdateColour));
            }
        }

        public string UserColour
        {
            get
            {
                return _userColour;
            }
            set
            {
                SetProperty(ref _userColour, value, nameof(UserColour));
            }
        }

        /// <summary>
        /// False only when the selected company's store type is Mandi; set by the SelCompnay
        /// setter.
        /// </summary>
        public bool ShowInventory
        {
            get
            {
                return _showInventory;
            }
            set
            {
                SetProperty(ref _showInventory, value, nameof(ShowInventory));
            }
        }

        #region Vehicle Menu
        /// <summary>
        /// The vehicle panel and up arrow start Hidden explicitly, unlike the other groups, which
        /// start Visible and are closed by the first hidepanel call.
        /// </summary>
        public Visibility _vehiclePanel = Visibility.Hidden;
        public Visibility _vehicleArrowup = Visibility.Hidden;
        public Visibility _vehicleArrowdown;
        private Visibility _vehicleMenuVisibility;
        /// <summary>
        /// Also switched by ShowVehicleDetails.
        /// </summary>
        public Visibility VehiclePanel
        {
            get
            {
                return _vehiclePanel;
            }
            set
            {
                SetProperty(ref _vehiclePanel, value, nameof(VehiclePanel));
            }
        }

        public Visibility VehicleArrowUp
        {
            get
            {
                return _vehicleArrowup;
            }
            set
            {
                SetProperty(ref _vehicleArrowup, value, nameof(VehicleArrowUp));
            }
        }

        public Visibility VehicleArrowDown
        {
            get
            {
                return _vehicleArrowdown;
            }
            set
            {
                SetProperty(ref _vehicleArrowdown, value, nameof(VehicleArrowDown));
            }
        }
        #endregion




        string _title;

        /// <summary>
        /// Parameter from the side panel command: a group name toggles that group, null closes all
        /// of them.
        /// </summary>
        private void bindsubpanel(object parameter)
        {
            if (parameter != null)
            {
                showSubpanel(parameter.ToString());
            }
            else
            {
                hidepanel();
            }
        }
        /// <summary>
        /// Toggles one group panel. Colours are reset first; if the named group's panel is Hidden,
        /// all panels are closed, this one opened with its up arrow and marked open, and with
        /// showSelected its group button is highlighted. An already open group is closed instead.
        /// NavigateNew passes showSelected false when opening a sub item's parent, so only the sub
        /// item ends up highlighted.
        /// </summary>
        public void showSubpanel(string parameter, bool showSelected = true)
        {
            DefaultBackground();
            if (parameter == MainWindowViewModel.TRANSACTIONS)
            {
                if (TransactionPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    TransactionPanel = Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        TransactionColour = ActiveColourButton;
                    }
                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            if (parameter == MainWindowViewModel.PRODUCTION)
            {
                if (ProductionPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    ProductionPanel = Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        ProductionColour = ActiveColourButton;
                    }
                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            if (parameter == MainWindowViewModel.UTILITIES)
            {
                if (UtilitiesPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    UtilitiesPanel = Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        UtilitiesColour = ActiveColourButton;
                    }
                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            if (parameter == MainWindowViewModel.SALE)
            {
                if (SalePanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    SalePanel = Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        SaleColour = ActiveColourButton;
                    }
                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
                // Runs whether the Sale group was opened or closed.
                this.FillListSubMenuItemsForSale();
            }
            if (parameter == MainWindowViewModel.PRODUCTS)
            {
                if (ProductsPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    ProductsPanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        ProductsColour = ActiveColourButton;
                    }
                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }

            if (parameter == MainWindowViewModel.PARTY)
            {
                if (PartyPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    PartyPanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        PartyColour = ActiveColourButton;
                    }
                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }

            if (parameter == MainWindowViewModel.BARCODES)
            {
                if (BarcodesPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    BarcodesPanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        BarcodesColour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }

            if (parameter == MainWindowViewModel.PURCHASE)
            {
                if (PurchasePanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    PurchasePanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);
                    if (showSelected)
                    {
                        PurchaseColour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }

            if (parameter == MainWindowViewModel.PAYMENTS)
            {
                if (PaymentsPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    PaymentsPanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);

                    if (showSelected)
                    {
                        PaymentsColour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }

            if (parameter == MainWindowViewModel.REPORTS)
            {
                if (ReportPanel == System.Windows.Visibility.Hidden)
                {
                    hidepanel();
                    ReportPanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);

                    if (showSelected)
                    {
                        ReportColour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            if (parameter == MainWindowViewModel.WEARHOUSE)
            {
                if (Warehousepanel == Visibility.Hidden)
                {
                    hidepanel();
                    Warehousepanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);

                    if (showSelected)
                    {
                        Wearhousecolour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            if (parameter == MainWindowViewModel.GST)
            {
                if (Gstpanel == Visibility.Hidden)
                {
                    hidepanel();
                    Gstpanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);

                    if (showSelected)
                    {
                        Gstcolour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            if (parameter == MainWindowViewModel.PAYROLL)
            {
                if (PayrollPanel == Visibility.Hidden)
                {
                    hidepanel();
                    PayrollPanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);

                    if (showSelected)
                    {
                        PayrollColour = ActiveColourButton;
                    }

                    _isSubMenuOpened = true;
                }
                else
                {
                    hidepanel();
                }
            }
            // The Vehicle group never highlights a button and records the open state only when
            // showSelected is true.
            if (parameter == VEHICLE)
            {
                if (VehiclePanel == Visibility.Hidden)
                {
                    hidepanel();
                    VehiclePanel = System.Windows.Visibility.Visible;
                    ShowArrow(parameter);

                    if (showSelected)
                    {
                        _isSubMenuOpened = true;
                    }
                }
                else
                {
                    hidepanel();
                }
            }


            if (parameter == TOPBTN)
            {
                if (TOPBTN == "200")
                {
                    hidepanel();
                    ToppanelClosed();
                    return;
                }

                ToppanelOpen();
            }
        }

        /// <summary>
        /// Sets TOPBTN to "200", copies it to TopbtnText, hides the line element and shows the dot
        /// element; ToppanelClosed does the opposite with "40".
        /// </summary>
        public void ToppanelOpen()
        {
            TOPBTN = "200";
            TopbtnText = TOPBTN;
            Toplineopen = System.Windows.Visibility.Hidden;
            Topdotclosed = System.Windows.Visibility.Visible;
        }

        public void ToppanelClosed()
        {
            TOPBTN = "40";
            TopbtnText = TOPBTN;
            Topdotclosed = System.Windows.Visibility.Hidden;
            Toplineopen = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Closes every visible group panel and turns its arrows to the down state; panels already
        /// hidden are left as they are. It also resets the top panel and clears _isSubMenuOpened.
        /// showSubpanel calls it before opening a group, which keeps at most one group open.
        /// </summary>
        public void hidepanel()
        {
            ToppanelOpen();
            if (TransactionPanel == Visibility.Visible)
            {
                TransactionPanel = System.Windows.Visibility.Hidden;
                Transactionarrowup = Visibility.Hidden;
                Transactionarrowdown = Visibility.Visible;
            }
            if (SalePanel == Visibility.Visible)
            {
                SalePanel = System.Windows.Visibility.Hidden;
                SaleArrowUp = Visibility.Hidden;
                SaleArrowDown = Visibility.Visible;
            }
            if (ProductsPanel == Visibility.Visible)
            {
                ProductsPanel = Visibility.Hidden;
                ProductsArrowUp = Visibility.Hidden;
                ProductsArrowDown = Visibility.Visible;
            }

            if (PartyPanel == Visibility.Visible)
            {
                PartyPanel = Visibility.Hidden;
                PartyArrowUp = Visibility.Hidden;
                PartyArrowDown = Visibility.Visible;
            }

            if (ProductionPanel == Visibility.Visible)
            {
                ProductionPanel = Visibility.Hidden;
                ProductionArrowUp = Visibility.Hidden;
                ProductionArrowDown = Visibility.Visible;
            }

            if (UtilitiesPanel == Visibility.Visible)
            {
                UtilitiesPanel = Visibility.Hidden;
                UtilitiesArrowUp = Visibility.Hidden;
                UtilitiesArrowDown = Visibility.Visible;
            }

            if (BarcodesPanel == Visibility.Visible)
            {
                BarcodesPanel = Visibility.Hidden;
                BarcodesArrowDown = Visibility.Visible;
                BarcodesArrowUp = Visibility.Hidden;
            }
            if (PurchasePanel == Visibility.Visible)
            {
                PurchasePanel = Visibility.Hidden;
                PurchaseArrowUp = Visibility.Hidden;
                PurchaseArrowDown = Visibility.Visible;
            }
            if (PaymentsPanel == Visibility.Visible)
            {
                PaymentsPanel = Visibility.Hidden;
                PaymentsArrowDown = Visibility.Visible;
                PaymentsArrowUp = Visibility.Hidden;
            }
            if (Warehousepanel == Visibility.Visible)
            {
                Warehousepanel = Visibility.Hidden;
                Wearhousearrowup = Visibility.Hidden;
                Wearhousearrowdown = Visibility.Visible;
            }
            if (Gstpanel == Visibility.Visible)
            {
                Gstpanel = Visibility.Hidden;
                Gstrrowup = Visibility.Hidden;
                Gstarrowdown = Visibility.Visible;
            }

            if (ReportPanel == Visibility.Visible)
            {
                ReportPanel = Visibility.Hidden;
                ReportArrowUp = Visibility.Hidden;
                ReportArrowDown = Visibility.Visible;
            }
            if (PayrollPanel == Visibility.Visible)
            {
                PayrollPanel = Visibility.Hidden;
                PayrollArrowup = Visibility.Hidden;
                PayrollArrowdown = Visibility.Visible;
            }
            if (VehiclePanel == Visibility.Visible)
            {
                VehiclePanel = Visibility.Hidden;
                VehicleArrowUp = Visibility.Hidden;
                VehicleArrowDown = Visibility.Visible;
            }
            _isSubMenuOpened = false;
        }

        /// <summary>
        /// Shows the up arrow and hides the down arrow of the named group; names without a branch
        /// here leave all arrows unchanged.
        /// </summary>
        public void ShowArrow(string subpanel)
        {
            if (subpanel == MainWindowViewModel.TRANSACTIONS)
            {
                Transactionarrowup = Visibility.Visible;
                Transactionarrowdown = Visibility.Hidden;
            }
            if (subpanel == MainWindowViewModel.SALE)
            {
                SaleArrowUp = Visibility.Visible;
                SaleArrowDown = Visibility.Hidden;
            }
            if (subpanel == MainWindowViewModel.PRODUCTS)
            {
                ProductsArrowUp = Visibility.Visible;
                ProductsArrowDown = Visibility.Hidden;
            }

            if (subpanel == MainWindowViewModel.PRODUCTION)
            {
                ProductionArrowUp = Visibility.Visible;
                ProductionArrowDown = Visibility.Hidden;
            }

            if (subpanel == MainWindowViewModel.UTILITIES)
            {
                UtilitiesArrowUp = Visibility.Visible;
                UtilitiesArrowDown = Visibility.Hidden;
            }

            if (subpanel == MainWindowViewModel.PAYMENTS)
            {
                PaymentsArrowUp = Visibility.Visible;
                PaymentsArrowDown = Visibility.Hidden;
            }

            if (subpanel == MainWindowViewModel.REPORTS)
            {
                ReportArrowUp = Visibility.Visible;
                ReportArrowDown = Visibility.Hidden;
            }
            if (subpanel == MainWindowViewModel.WEARHOUSE)
            {
                Wearhousearrowup = Visibility.Visible;
                Wearhousearrowdown = Visibility.Hidden;
            }
            if (subpanel == MainWindowViewModel.GST)
            {
                Gstrrowup = Visibility.Visible;
                Gstarrowdown = Visibility.Hidden;
            }
            if (subpanel == MainWindowViewModel.PAYROLL)
            {
                PayrollArrowup = Visibility.Visible;
                PayrollArrowdown = Visibility.Hidden;
            }
            if (subpanel == MainWindowViewModel.VEHICLE)
            {
                VehicleArrowUp = Visibility.Visible;
                VehicleArrowDown = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Copies every menu constant into its caption property once at startup, so captions show
        /// the constants exactly, combining characters included.
        /// </summary>
        public void DefaultText()
        {
            ReportText = MainWindowViewModel.REPORTS;
            TransactionsText = MainWindowViewModel.TRANSACTIONS;
            PaymentsText = MainWindowViewModel.PAYMENTS;
            WearhouseText = MainWindowViewModel.WEARHOUSE;
            GstText = MainWindowViewModel.GST;
            PayrollText = MainWindowViewModel.PAYROLL;
            EmpolyeeText = MainWindowViewModel.EMPLOYEE;
            SalaryText = MainWindowViewModel.SALARY;
            AccountText = MainWindowViewModel.ACCOUNT;
            PurchaseText = MainWindowViewModel.PURCHASE;
            NewPurchaseText = MainWindowViewModel.NEW_PURCHASE;
            PurchaseSearchText = MainWindowViewModel.PURCHASE_SEARCH;
            PaymentInText = PAYMENT_IN;
            PaymentOutText = PAYMENT_OUT;
            ProfitAndLossText = PROFIT_AND_LOSS;
            SaleSearchText = MainWindowViewModel.SALE_SEARCH;
            EWayBillSearchText = MainWindowViewModel.EWAYBILL_SEARCH;
            PerformaInvoiceText = MainWindowViewModel.PERFORMA_INVOICE;
            BarcodeSearchText = MainWindowViewModel.BARCODE_SEARCH;
            ProductSearchText = MainWindowViewModel.PRODUCT_SEARCH;
            PartySearchText = MainWindowViewModel.PARTY_SEARCH;
            NewSaleText = MainWindowViewModel.NEW_SALE;
            NewProductText = MainWindowViewModel.NEW_PRODUCT;
            NewPartyText = MainWindowViewModel.NEW_PARTY;
            NewBarcodeText = MainWindowViewModel.NEW_BARCODE;
            SaleText = MainWindowViewModel.SALE;
            SaleReturnText = MainWindowViewModel.SALE_RETURN;
            DebitNoteText = MainWindowViewModel.DEBIT_NOTE;
            CreditNoteText = MainWindowViewModel.CREDIT_NOTE;
            DeliveryChallanText = MainWindowViewModel.DELIVERY_CHALLAN;
            PurchaseOrderText = MainWindowViewModel.PURCHASE_ORDER;
            BillOfMaterialText = MainWindowViewModel.BILL_OF_MATERIAL;
            WorkOrderEntryText = MainWindowViewModel.WORK_ORDER_ENTRY;
            B2BText = MainWindowViewModel.B2B;
            CreditNoteSummaryText = MainWindowViewModel.CREDIT_NOTE_SUMMARY;
            HSNB2BText = MainWindowViewModel.HSNB2B;
            HSNB2CText = MainWindowViewModel.HSNB2C;
            CalculatorText = MainWindowViewModel.CALCULATOR;

            ProductionText = MainWindowViewModel.PRODUCTION;
            UtilitiesText = MainWindowViewModel.UTILITIES;
            PurchaseReturnText = MainWindowViewModel.PURCHASE_RETURN;
            QuotationText = MainWindowViewModel.QUOTATION;
            ExpenseText = MainWindowViewModel.EXPENSE;
            LedgerText = MainWindowViewModel.LEDGER;
            PartyTransactionText = MainWindowViewModel.PARTYTRANSACTION;
            ReminderText = MainWindowViewModel.REMINDER;

            SalesReportText = MainWindowViewModel.SALES_REPORT;
            PurchaseReportText = MainWindowViewModel.PURCHASE_REPORT;
            ExpenseReportText = MainWindowViewModel.EXPENSE_REPORT;
            BalanceSheetText = MainWindowViewModel.BALANCE_SHEET;


            ProductsText = MainWindowViewModel.PRODUCTS;
            BarcodesText = MainWindowViewModel.BARCODES;
            InventoryText = MainWindowViewModel.INVENTORY;
            CategoriesText = MainWindowViewModel.CATEGORIES;
            SubcategoriesText = MainWindowViewModel.SUBCATEGORIES;
            AlternateUnitText = MainWindowViewModel.ALTERNATE_UNIT;

            Gstr1Text = MainWindowViewModel.GSTR1;
            Gstr3bText = MainWindowViewModel.GSTR3B;

            PartyText = MainWindowViewModel.PARTY;
            SettingText = MainWindowViewModel.SETTING;
            DatabaseText = MainWindowViewModel.DATABASE;
            UserText = MainWindowViewModel.USER;
            CompanyInformationText = MainWindowViewModel.COMPANYINFORMATION;
            HelpText = MainWindowViewModel.HELP;
            RenewText = MainWindowViewModel.RENEW;
            UpdateText = MainWindowViewModel.UPDATE;
            ExitText = MainWindowViewModel.EXIT;
            HomeText = MainWindowViewModel.HOME;
            TopbtnText = TOPBTN;
            VehicleText = MainWindowViewModel.VEHICLE;
            VehicleDetailsText = MainWindowViewModel.VEHICLE_DETAILS;

        }
        /// <summary>
        /// Resets every colour property to DefaultColourButton. A new colour property must be added
        /// here as well, or it can stay active beside the newly focused entry and be picked up by
        /// GetFocusedMenuItem.
        /// </summary>
        public void DefaultBackground()
        {
            ProductsColour = MainWindowViewModel.DefaultColourButton;
            NewProductColour = MainWindowViewModel.DefaultColourButton;
            NewPartyColour = MainWindowViewModel.DefaultColourButton;
            ProductSearchColour = MainWindowViewModel.DefaultColourButton;
            PartySearchColour = MainWindowViewModel.DefaultColourButton;
            SaleSearchColour = MainWindowViewModel.DefaultColourButton;

            EWayBillSearchColour = MainWindowViewModel.DefaultColourButton;
            PerformaInvoiceColour = MainWindowViewModel.DefaultColourButton;
            BarcodeSearchColour = MainWindowViewModel.DefaultColourButton;
            NewSaleColour = MainWindowViewModel.DefaultColourButton;
            ExpenseColour = MainWindowViewModel.DefaultColourButton;
            NewBarcodeColour = MainWindowViewModel.DefaultColourButton;
            SaleColour = MainWindowViewModel.DefaultColourButton;
            BarcodesColour = MainWindowViewModel.DefaultColourButton;
            SaleReturnColour = MainWindowViewModel.DefaultColourButton;
            DebitNoteColour = MainWindowViewModel.DefaultColourButton;
            PurchaseOrderColour = MainWindowViewModel.DefaultColourButton;
            PurchaseReturnColour = MainWindowViewModel.DefaultColourButton;
            BillOfMaterialColour = MainWindowViewModel.DefaultColourButton;
            DeliveryChallanColour = MainWindowViewModel.DefaultColourButton;
            WorkOrderEntryColour = MainWindowViewModel.DefaultColourButton;
            ProductionColour = MainWindowViewModel.DefaultColourButton;
            CreditNoteColour = MainWindowViewModel.DefaultColourButton;
            UtilitiesColour = MainWindowViewModel.DefaultColourButton;
            CalculatorColour = MainWindowViewModel.DefaultColourButton;
            QuotationColour = MainWindowViewModel.DefaultColourButton;
            PurchaseColour = MainWindowViewModel.DefaultColourButton;
            NewPurchaseColour = MainWindowViewModel.DefaultColourButton;
            PaymentInColour = MainWindowViewModel.DefaultColourButton;
            PurchaseSearchColour = MainWindowViewModel.DefaultColourButton;
            PaymentOutColour = MainWindowViewModel.DefaultColourButton;
            ProfitAndLossColour = MainWindowViewModel.DefaultColourButton;
            Partytransactioncolour = MainWindowViewModel.DefaultColourButton;
            ReminderColour = MainWindowViewModel.DefaultColourButton;
            LedgerColour = MainWindowViewModel.DefaultColourButton;

            SalesReportColour = MainWindowViewModel.DefaultColourButton;
            PurchaseReportColour = MainWindowViewModel.DefaultColourButton;
            ExpenseReportColour = MainWindowViewModel.DefaultColourButton;
            BalanceSheetColour = MainWindowViewModel.DefaultColourButton;

            TransactionColour = MainWindowViewModel.DefaultColourButton;
            ReportColour = MainWindowViewModel.DefaultColourButton;
            PaymentsColour = MainWindowViewModel.DefaultColourButton;


            Categoriescolour = MainWindowViewModel.DefaultColourButton;
            Subcategoriescolour = MainWindowViewModel.DefaultColourButton;
            AlternateUnitColour = MainWindowViewModel.DefaultColourButton;
            Wearhousecolour = MainWindowViewModel.DefaultColourButton;
            Inventorycolour = MainWindowViewModel.DefaultColourButton;
            ProductsColour = MainWindowViewModel.DefaultColourButton;
            Exitcolour = MainWindowViewModel.DefaultColourButton;
            DatabaseColour = MainWindowViewModel.DefaultColourButton;
            Gstcolour = MainWindowViewModel.DefaultColourButton;

            PayrollColour = DefaultColourButton;
            Homecolour = MainWindowViewModel.DefaultColourButton;
            Gstr1colour = MainWindowViewModel.DefaultColourButton;
            Gstr3bcolour = MainWindowViewModel.DefaultColourButton;
            PartyColour = MainWindowViewModel.DefaultColourButton;
            SettingColour = MainWindowViewModel.DefaultColourButton;
            HelpColour = MainWindowViewModel.DefaultColourButton;
            CompanyColour = MainWindowViewModel.DefaultColourButton;
            RenewColour = MainWindowViewModel.DefaultColourButton;
            UpdateColour = MainWindowViewModel.DefaultColourButton;
            UserColour = MainWindowViewModel.DefaultColourButton;
            PayrollColour = MainWindowViewModel.DefaultColourButton;
            EmpolyeeColour = MainWindowViewModel.DefaultColourButton;
            SalaryColour = MainWindowViewModel.DefaultColourButton;
            AccountColour = MainWindowViewModel.DefaultColourButton;
        }

        /// <summary>
        /// Default navigation from the menu and commands: opens the entry and gives it focus.
        /// </summary>
        public void NavigateNew(object parameter)
        {
            NavigateNew(parameter, true, true);
        }

        /// <summary>
        /// Index of the last name passed to NavigateNew, taken from GetCurrentIndex;
        /// GetFocusedMenuItem falls back to it.
        /// </summary>
        private int _currentSelectedIndex;
        /// <summary>
        /// Shows the screen for a menu name. Except for NEW, panels and colours are reset first.
        /// Each branch highlights its entry, opens its parent group with showSelected false,
        /// creates or reuses its view model, makes it current and refreshes its list. isOpen false
        /// stops the New branches before a record is started and Renew and Exit before their
        /// dialogs. Screens such as Subcategories, Alternate Unit, Balance Sheet, Party
        /// Transaction, Reminder, Ledger, the HSN and credit note summaries, payments, Salary and
        /// Database are rebuilt per visit; the others keep their instance.
        /// </summary>
        public void NavigateNew(object parameter, bool isOpen, bool isFocus = true)
        {
            // The parameter has to be a string or null; any other type fails this cast.
            string menuItemName = (string)parameter;
            _currentSelectedIndex = GetCurrentIndex(parameter);
            if (System.Convert.ToString(parameter) != MainWindowViewModel.NEW)
            {
                ToppanelOpen();
                hidepanel();
                DefaultBackground();
            }
            if (System.Convert.ToString(parameter) == MainWindowViewModel.NEW)
            {
                menuItemName = GetFocusedMenuItem();
                isOpen = true;
            }
            MainWindowViewModel.log.Debug(string.Format("Navigate to: {0}", menuItemName));
            switch (menuItemName)
            {
                #region Products
                case MainWindowViewModel.CATEGORIES://Categories
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTS, false);
                    Categoriescolour = MainWindowViewModel.ActiveColourButton;
                    if (_productCategories == null)
                        _productCategories = ActivatorUtilities.CreateInstance<ProductCategoriesViewModel>(_serviceProvider);
                    this.CurrentViewModel = _productCategories;
                    _productCategories.RefreshListCommand.CheckAndExecute(_productCategories);
                    break;
                case MainWindowViewModel.SUBCATEGORIES://Subcategories   
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTS, false);
                    Subcategoriescolour = MainWindowViewModel.ActiveColourButton;
                    _productSubcategories = ActivatorUtilities.CreateInstance<ProductSubcategoriesViewModel>(_serviceProvider);
                    this.CurrentViewModel = _productSubcategories;
                    _productSubcategories.RefreshListCommand.CheckAndExecute(_productSubcategories);
                    break;
                case MainWindowViewModel.ALTERNATE_UNIT://AlternateUnit 
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTS, false);
                    AlternateUnitColour = MainWindowViewModel.ActiveColourButton;
                    _alternateUnitViewModel = new AlternateUnitTableViewModel();
                    this.CurrentViewModel = _alternateUnitViewModel; _alternateUnitViewModel.RefreshListCommand.CheckAndExecute(_alternateUnitViewModel);
                    break;
                #endregion
                #region Party 
                case MainWindowViewModel.PARTY:
                    UiServices.SetBusyState();
                    PartyColour = MainWindowViewModel.ActiveColourButton;
                    if (_partyViewModel == null)
                        _partyViewModel = new PartnersViewModel(this._serviceProvider, _managePartner);
                    _partyViewModel.PeopleType = PeopleType.Client;
                    this.CurrentViewModel = _partyViewModel;
                    _partyViewModel.RefreshListCommand.CheckAndExecute(_partyViewModel);
                    break;
                #endregion
                #region Utilities
                case MainWindowViewModel.SETTING:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.UTILITIES, false);
                    SettingColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _settingViewModel;
                    break;
                case MainWindowViewModel.CALCULATOR://Calculator
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.UTILITIES, false);
                    CalculatorColour = MainWindowViewModel.ActiveColourButton;
                    // Starts the system calculator; CurrentViewModel is not changed, so the
                    // previous screen stays visible.
                    Process.Start("calc.exe");
                    break;
                case MainWindowViewModel.VEHICLE_DETAILS://Vehicle Details
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.VEHICLE, false);

                    this.CurrentViewModel = _vehicleDetailsViewModel;
                    break;
                case MainWindowViewModel.USER://User
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.UTILITIES, false);
                    UserColour = MainWindowViewModel.ActiveColourButton;
                    if (_users == null)
                        _users = new UsersViewModel(_manageLogin);
                    this.CurrentViewModel = _users;
                    _users.RefreshListCommand.CheckAndExecute(_users);
                    break;
                #endregion
                #region Purchase
                case MainWindowViewModel.NEW_PURCHASE://New Purchase
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PURCHASE, false);
                    NewPurchaseColour = MainWindowViewModel.ActiveColourButton;
                    if (isOpen == false)
                        break;
                    // Starts a new purchase through the shared purchase view model without
                    // changing CurrentViewModel.
                    _incomingTransactions.NewCode(TransactionType.Purchase);
                    break;
                case MainWindowViewModel.PURCHASE_SEARCH://Purchase Search
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PURCHASE, false);
                    PurchaseSearchColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _incomingTransactions;
                    _incomingTransactions.RefreshListCommand.CheckAndExecute(_incomingTransactions);
                    break;
                #endregion
                #region Sale
                case MainWindowViewModel.SALE_SEARCH://Sales Search
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    SaleSearchColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _outgoingTransactions;
                    _outgoingTransactions.RefreshListCommand.CheckAndExecute(_outgoingTransactions);
                    break;
                case EWAYBILL_SEARCH://E-Way Bill Search
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    EWayBillSearchColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _eWayBillTransactions;
                    _eWayBillTransactions.RefreshListCommand.CheckAndExecute(_eWayBillTransactions);
                    break;
                case PERFORMA_INVOICE://Performa Invoice
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    // Highlights through PerformaInvoiceColor, not PerformaInvoiceColour.
                    PerformaInvoiceColor = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _performaInvoiceTransactions;
                    _performaInvoiceTransactions.RefreshListCommand.CheckAndExecute(_performaInvoiceTransactions);
                    break;
                // Group entries such as Sale only highlight their button; the screen stays as it
                // was.
                case MainWindowViewModel.SALE://Sale
                    UiServices.SetBusyState();
                    SaleColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.PRODUCTION://Production
                    UiServices.SetBusyState();
                    ProductionColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.UTILITIES://Utilities
                    UiServices.SetBusyState();
                    UtilitiesColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.REPORTS://Reports
                    UiServices.SetBusyState();
                    ReportColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.TRANSACTIONS://Transactions
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PARTY, false);
                    TransactionColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.PURCHASE://Purchase
                    UiServices.SetBusyState();
                    PurchaseColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.BARCODE_SEARCH://Barcode Search
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.BARCODES, false);
                    BarcodeSearchColour = MainWindowViewModel.ActiveColourButton;
                    // The "1" argument goes to the BarcodesViewModel constructor through
                    // ActivatorUtilities, as it does for ProductsViewModel in the product
                    // branches.
                    if (_barcodes == null)
                        _barcodes = ActivatorUtilities.CreateInstance<BarcodesViewModel>(_serviceProvider, new object[] { "1" });
                    this.CurrentViewModel = _barcodes;
                    _barcodes.RefreshListCommand.CheckAndExecute(_barcodes);
                    break;
                // Creates the products view model early so that New Product and Product Search
                // find it, but does not show it.
                case MainWindowViewModel.PRODUCTS://Products
                    UiServices.SetBusyState();
                    if (_products == null)
                        _products = ActivatorUtilities.CreateInstance<ProductsViewModel>(_serviceProvider, new object[] { "1" });
                    ProductsColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.PRODUCT_SEARCH://Product Search
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTS, false);
                    ProductSearchColour = MainWindowViewModel.ActiveColourButton;
                    if (_products == null)
                        _products = ActivatorUtilities.CreateInstance<ProductsViewModel>(_serviceProvider, new object[] { "1" });
                    this.CurrentViewModel = _products;
                    _products.RefreshListCommand.CheckAndExecute(_products);
                    break;
                case MainWindowViewModel.NEW_SALE://New Sale
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    NewSaleColour = MainWindowViewModel.ActiveColourButton;
                    if (isOpen == false)
                        break;
                    _outgoingTransactions.NewCodeAsync(TransactionType.Sale);
                    break;
                case MainWindowViewModel.PARTY_SEARCH://Party Search
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PARTY, false);
                    PartySearchColour = MainWindowViewModel.ActiveColourButton;
                    if (_partyViewModel == null)
                        _partyViewModel = new PartnersViewModel(this._serviceProvider, _managePartner);
                    _partyViewModel.PeopleType = PeopleType.Client;
                    this.CurrentViewModel = _partyViewModel;
                    _partyViewModel.RefreshListCommand.CheckAndExecute(_products);
                    break;
                case MainWindowViewModel.NEW_PRODUCT://New Product
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTS, false);
                    NewProductColour = MainWindowViewModel.ActiveColourButton;
                    if (_products == null)
                        _products = ActivatorUtilities.CreateInstance<ProductsViewModel>(_serviceProvider, new object[] { "1" });
                    this.CurrentViewModel = _products;
                    // The products list becomes current even when isOpen is false; only the
                    // new-product form depends on isOpen.
                    if (isOpen == false)
                        break;
                    _products.NewProduct("FROM_MAIN_SCREEN");
                    break;
                case MainWindowViewModel.NEW_PARTY://New Party
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PARTY, false);
                    NewPartyColour = MainWindowViewModel.ActiveColourButton;
                    if (_partyViewModel == null)
                        _partyViewModel = new PartnersViewModel(this._serviceProvider, _managePartner);
                    _partyViewModel.PeopleType = PeopleType.Client;
                    this.CurrentViewModel = _partyViewModel;
                    if (isOpen == false)
                        break;
                    _partyViewModel.NewParty();
                    break;

                case MainWindowViewModel.NEW_BARCODE://New Barcode
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.BARCODES, false);
                    NewBarcodeColour = MainWindowViewModel.ActiveColourButton;
                    if (_barcodes == null)
                        _barcodes = ActivatorUtilities.CreateInstance<BarcodesViewModel>(_serviceProvider, new object[] { "1" });
                    this.CurrentViewModel = _barcodes;
                    if (isOpen == false)
                        break;
                    _barcodes.NewBarcode("FROM_MAIN_SCREEN");
                    break;
                case MainWindowViewModel.SALE_RETURN://Sale Return
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    SaleReturnColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _saleReturnTransactions;
                    _saleReturnTransactions.RefreshListCommand.CheckAndExecute(_saleReturnTransactions);
                    break;
                case MainWindowViewModel.DEBIT_NOTE://Debit Note
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PURCHASE, false);
                    DebitNoteColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _debitNoteTransactions;
                    _debitNoteTransactions.RefreshListCommand.CheckAndExecute(_debitNoteTransactions);
                    break;
                case MainWindowViewModel.CREDIT_NOTE:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    CreditNoteColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _creditNoteTransactions;
                    _creditNoteTransactions.RefreshListCommand.CheckAndExecute(_creditNoteTransactions);
                    break;
                case MainWindowViewModel.DELIVERY_CHALLAN://Delivery Challan
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    DeliveryChallanColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _deliveryChallanTransactions;
                    _deliveryChallanTransactions.RefreshListCommand.CheckAndExecute(_deliveryChallanTransactions);
                    break;
                case MainWindowViewModel.WORK_ORDER_ENTRY:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTION, false);
                    WorkOrderEntryColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _workOrderEntryTransactions;
                    _workOrderEntryTransactions.RefreshListCommand.CheckAndExecute(_workOrderEntryTransactions);
                    break;
                case MainWindowViewModel.B2B:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.GST, false);
                    B2BColour = MainWindowViewModel.ActiveColourButton;
                    // The B2B view model is null when its creation failed in the constructor; the
                    // screen then stays as it was.
                    if (_B2BTransactions != null)
                    {
                        this.CurrentViewModel = _B2BTransactions;
                        _B2BTransactions.RefreshListCommand.CheckAndExecute(_B2BTransactions);
                    }
                    break;
                case MainWindowViewModel.HSNB2B:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.GST, false);
                    HSNB2BColour = MainWindowViewModel.ActiveColourButton;
                    // Built fresh on every visit; a failed creation sets CurrentViewModel to null
                    // and the as-cast with ?. skips the refresh.
                    this.CurrentViewModel = GetTransactionSummaryViewModelObject(TransactionSummaryType.HSNB2B);
                    (this.CurrentViewModel as TransactionsSummaryViewModel)?.RefreshListCommand.CheckAndExecute(this.CurrentViewModel);
                    break;
                case MainWindowViewModel.HSNB2C:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.GST, false);
                    HSNB2CColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = GetTransactionSummaryViewModelObject(TransactionSummaryType.HSNB2C);
                    (this.CurrentViewModel as TransactionsSummaryViewModel)?.RefreshListCommand.CheckAndExecute(this.CurrentViewModel);
                    break;
                case MainWindowViewModel.CREDIT_NOTE_SUMMARY://Credit Note Summary
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.GST, false);
                    CreditNoteSummaryColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = GetTransactionSummaryViewModelObject(TransactionSummaryType.CDNR);
                    (this.CurrentViewModel as TransactionsSummaryViewModel)?.RefreshListCommand.CheckAndExecute(this.CurrentViewModel);
                    break;
                case MainWindowViewModel.BILL_OF_MATERIAL://Bill of Material
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTION, false);
                    BillOfMaterialColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _billOfMaterialTransactions;
                    _billOfMaterialTransactions.RefreshListCommand.CheckAndExecute(_billOfMaterialTransactions);
                    break;
                case MainWindowViewModel.PURCHASE_ORDER://Purchase Order
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PURCHASE, false);
                    PurchaseOrderColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _purchaseOrderTransactions;
                    _purchaseOrderTransactions.RefreshListCommand.CheckAndExecute(_purchaseOrderTransactions);
                    break;
                case MainWindowViewModel.PURCHASE_RETURN://Purchase Return
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PURCHASE, false);
                    PurchaseReturnColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _purchaseReturnTransactions;
                    _purchaseReturnTransactions.RefreshListCommand.CheckAndExecute(_purchaseReturnTransactions);
                    break;
                case MainWindowViewModel.QUOTATION://Quotation
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    QuotationColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _quotationTransactions;
                    _quotationTransactions.RefreshListCommand.CheckAndExecute(_quotationTransactions);
                    break;
                case MainWindowViewModel.EXPENSE://Expense
                    UiServices.SetBusyState();
                    ExpenseColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _expenseTransactions;
                    _expenseTransactions.RefreshListCommand.CheckAndExecute(_expenseTransactions);
                    break;
                #endregion
                #region Report
                case MainWindowViewModel.PURCHASE_REPORT://Purchase Report
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.REPORTS, false);
                    PurchaseReportColour = MainWindowViewModel.ActiveColourButton;
                    if (_purchaseReportViewModel == null)
                        _purchaseReportViewModel = ActivatorUtilities.CreateInstance<PurchaseReportViewModel>(_serviceProvider);
                    this.CurrentViewModel = _purchaseReportViewModel;
                    _purchaseReportViewModel.RefreshListCommand.CheckAndExecute(_purchaseReportViewModel);
                    break;
                case MainWindowViewModel.EXPENSE_REPORT://Expense Report
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.REPORTS, false);
                    ExpenseReportColour = MainWindowViewModel.ActiveColourButton;
                    if (_expenseReportViewModel == null)
                        _expenseReportViewModel = ActivatorUtilities.CreateInstance<ExpenseReportViewModel>(_serviceProvider);
                    this.CurrentViewModel = _expenseReportViewModel;
                    _expenseReportViewModel.RefreshListCommand.CheckAndExecute(_expenseReportViewModel);
                    break;
                case MainWindowViewModel.BALANCE_SHEET://Balance Sheet
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.REPORTS, false);
                    BalanceSheetColour = MainWindowViewModel.ActiveColourButton;
                    _balanceSheetViewModel = ActivatorUtilities.CreateInstance<BalanceSheetViewModel>(_serviceProvider);
                    this.CurrentViewModel = _balanceSheetViewModel;
                    break;
                #endregion
                #region Payment
                case MainWindowViewModel.PAYMENT_IN://PaymentIn
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.SALE, false);
                    this.PaymentInColour = MainWindowViewModel.ActiveColourButton;
                    // Each visit builds a new payment view model, so list state is not kept
                    // between visits. The refresh receives true here and false in Payment Out.
                    _paymentTransactions = GetTransactionViewModelObject(TransactionType.Payment);
                    _paymentTransactions.TransactionType = TransactionType.Payment;
                    this.CurrentViewModel = _paymentTransactions;
                    _paymentTransactions.RefreshListCommand.CheckAndExecute(true);
                    break;
                case MainWindowViewModel.PAYMENT_OUT://PaymentOut
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PURCHASE, false);
                    this.PaymentOutColour = MainWindowViewModel.ActiveColourButton;
                    _paymentTransactions = GetTransactionViewModelObject(TransactionType.Payment);
                    this.CurrentViewModel = _paymentTransactions;
                    _paymentTransactions.RefreshListCommand.CheckAndExecute(false);
                    break;
                #endregion
                // Home neither marks busy state nor opens a group; before the constructor has
                // built _homeviewmodel this shows nothing.
                case MainWindowViewModel.HOME:
                    Homecolour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _homeviewmodel;
                    break;
                case MainWindowViewModel.HELP:
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.UTILITIES, false);
                    HelpColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _transactionsHelpViewModel;

                    break;
                case MainWindowViewModel.INVENTORY://Inventory
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PRODUCTS, false);
                    Inventorycolour = MainWindowViewModel.ActiveColourButton;
                    if (_inventory == null)
                        _inventory = ActivatorUtilities.CreateInstance<InventoryViewModel>(_serviceProvider);
                    this.CurrentViewModel = _inventory;
                    _inventory.RefreshListCommand.CheckAndExecute(_inventory);
                    break;
                case MainWindowViewModel.PARTYTRANSACTION://PartyTransaction
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PARTY, false);
                    Partytransactioncolour = MainWindowViewModel.ActiveColourButton;
                    _partnerTransactions = ActivatorUtilities.CreateInstance<PartnerTransactionsViewModel>(_serviceProvider);
                    this.CurrentViewModel = _partnerTransactions;
                    _partnerTransactions.RefreshListCommand.CheckAndExecute(_partnerTransactions);
                    break;
                case MainWindowViewModel.REMINDER://Reminder
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PARTY, false);
                    ReminderColour = MainWindowViewModel.ActiveColourButton;
                    _reminderViewModel = new ReminderViewModel(_managePartner);
                    this.CurrentViewModel = _reminderViewModel;
                    break;
                case MainWindowViewModel.SETTING_HOME://SettingHome
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.UTILITIES, false);
                    _settingHomeViewModel = new SettingHomeViewModel();
                    this.CurrentViewModel = _settingHomeViewModel;
                    break;
                case MainWindowViewModel.LEDGER://Ledger
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PARTY, false);
                    LedgerColour = MainWindowViewModel.ActiveColourButton;
                    // Ledger is rebuilt on each visit and receives isFocus; arrow navigation
                    // passes false, the menu commands true.
                    var ledgerViewModel = ActivatorUtilities.CreateInstance<LedgerViewModel>(_serviceProvider, new object[] { isFocus });
                    this.CurrentViewModel = ledgerViewModel;
                    break;
                case MainWindowViewModel.SALES_REPORT://Sales Report
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.REPORTS, false);
                    SalesReportColour = MainWindowViewModel.ActiveColourButton;
                    if (_salesReportViewModel == null)
                        _salesReportViewModel = new SalesReportViewModel(_manageProducts, _manageTransactions);
                    this.CurrentViewModel = _salesReportViewModel;
                    _salesReportViewModel.RefreshListCommand.CheckAndExecute(_salesReportViewModel);
                    break;
                case MainWindowViewModel.DATABASE://Setup Connection
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.UTILITIES, false);
                    _setupConnection = ActivatorUtilities.CreateInstance<SetupConnectionViewModel>(_serviceProvider);
                    DatabaseColour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _setupConnection;
                    break;
                case MainWindowViewModel.COMPANYINFORMATION://Company
                    CompanyColour = MainWindowViewModel.ActiveColourButton;
                    if (this._companyInformationTableViewModel == null)
                        this._companyInformationTableViewModel = GetCompanyObject();
                    this.CurrentViewModel = _companyInformationTableViewModel;
                    _companyInformationTableViewModel.RefreshListCommand.CheckAndExecute(_companyInformationTableViewModel);
                    // The hint appears only while no company exists.
                    if (_manageCompanyInformation.ListCompanies(0, int.MaxValue).Count == 0)
                    {
                        NotificationProvider.Info(Common.CommonInfo.Caption, "Please fill the company detail first.");
                    }
                    break;
                case MainWindowViewModel.RENEW://Renew
                    RenewColour = MainWindowViewModel.ActiveColourButton;
                    if (isOpen == false)
                        break;
                    DoRenew("");
                    break;
                case MainWindowViewModel.UPDATE://Update
                    UpdateColour = MainWindowViewModel.ActiveColourButton;
                    // DoUpdate runs without checking isOpen, so reaching Update with the arrow
                    // keys also starts the version check.
                    DoUpdate();
                    break;
                case MainWindowViewModel.GSTR1://Gstr1
                    showSubpanel(MainWindowViewModel.GST, false);
                    Gstr1colour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _gstr1ViewModel;
                    break;
                case MainWindowViewModel.GSTR3B://GSTR 3b
                    showSubpanel(MainWindowViewModel.GST, false);
                    Gstr3bcolour = MainWindowViewModel.ActiveColourButton;
                    this.CurrentViewModel = _gstr3BViewModel;
                    break;
                case MainWindowViewModel.BARCODES://Barcodes
                    BarcodesColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.EXIT://Exit
                    Exitcolour = MainWindowViewModel.ActiveColourButton;
                    if (isOpen == false)
                        break;
                    // Closes the first application window after a Yes; with isOpen false Exit is
                    // only highlighted.
                    if (System.Windows.MessageBox.Show("Do you want to close Aldavel?", Common.CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        System.Windows.Application.Current.Windows[0].Close();
                    }
                    break;
                case MainWindowViewModel.NEW://New
                    NewWindow();
                    break;

                case MainWindowViewModel.PROFIT_AND_LOSS://Profit And Loss
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.REPORTS, false);
                    ProfitAndLossColour = MainWindowViewModel.ActiveColourButton;
                    if (_profitAndLossViewModel == null)
                        _profitAndLossViewModel = new ProfitAndLossViewModel(_manageProducts, _manageTransactions);
                    this.CurrentViewModel = _profitAndLossViewModel;
                    _profitAndLossViewModel.RefreshListCommand.CheckAndExecute(_profitAndLossViewModel);
                    break;
                case MainWindowViewModel.PAYROLL://Payroll
                    UiServices.SetBusyState();
                    // Opens the Payroll group through showSubpanel without highlighting, then
                    // highlights the group button here.
                    showSubpanel(MainWindowViewModel.PAYROLL, false);
                    PayrollColour = MainWindowViewModel.ActiveColourButton;
                    break;
                case MainWindowViewModel.EMPLOYEE://Employee
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PAYROLL, false);
                    EmpolyeeColour = MainWindowViewModel.ActiveColourButton;
                    if (_partyViewModel == null)
                        _partyViewModel = new PartnersViewModel(this._serviceProvider, _managePartner);
                    // Employees reuse the parties view model with PeopleType switched to Employee;
                    // the Parties branches switch it back to Client.
                    _partyViewModel.PeopleType = PeopleType.Employee;
                    this.CurrentViewModel = _partyViewModel;
                    _partyViewModel.RefreshListCommand.CheckAndExecute(_partyViewModel);
                    break;
                case MainWindowViewModel.SALARY://Salary
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PAYROLL, false);
                    SalaryColour = MainWindowViewModel.ActiveColourButton;
                    // Salary uses a payment-style view model built for the Salary type, with
                    // Employee people and TransactionType.Salary as the refresh parameter.
                    _paymentTransactions = GetTransactionViewModelObject(TransactionType.Salary);
                    _paymentTransactions.PeopleType = PeopleType.Employee;
                    _paymentTransactions.TransactionType = TransactionType.Salary;
                    this.CurrentViewModel = _paymentTransactions;
                    _paymentTransactions.RefreshListCommand.CheckAndExecute(TransactionType.Salary);
                    break;
                case MainWindowViewModel.ACCOUNT://Account
                    UiServices.SetBusyState();
                    showSubpanel(MainWindowViewModel.PAYROLL, false);
                    AccountColour = MainWindowViewModel.ActiveColourButton;
                    var accountViewModel = ActivatorUtilities.CreateInstance<LedgerViewModel>(_serviceProvider, new object[] { isFocus });
                    accountViewModel.PeopleType = PeopleType.Employee;
                    this.CurrentViewModel = accountViewModel;
                    break;
                // Any name without a branch clears the content area.
                default:
                    this.CurrentViewModel = null;
                    break;
            }
        }

        private void DoUpdate()
        {
            try
            {
                UiServices.SetBusyState();

                String downloadLinkOfVersionTextFile = System.Configuration.ConfigurationManager.AppSettings["VersionFileUrl"];

                string starterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe");

                string currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Decimal currentVersionCompare = default;
                Decimal.TryParse(currentVersion.Replace(".", ""), out currentVersionCompare);
                var uploadedVersion = new WebClient().DownloadString(downloadLinkOfVersionTextFile).Trim();
                Decimal uploadedVersionCompare = default;
                Decimal.TryParse(uploadedVersion.Replace(".", ""), out uploadedVersionCompare);

                if (currentVersionCompare >= uploadedVersionCompare)
                {
                    NotificationProvider.Info(Common.CommonInfo.Caption, "You have the latest vestion (" + currentVersion + "). Uploaded version is " + uploadedVersion);
                }
                else if (currentVersionCompare < uploadedVersionCompare)
                {
                    if (System.Windows.MessageBox.Show("Latest version (" + uploadedVersion + ") available. Do you want to update?", Common.CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return;
                    // Without Updater.exe in the application folder nothing happens after Yes.
                    if (File.Exists(starterPath))
                    {
                        var process = Process.Start(starterPath, true.ToString());
                        System.Environment.Exit(0);
                    }
                }
            }
            catch (Exception exc)
            {
                MainWindowViewModel.log.Error(exc.StackTrace);
            }
        }

        /// <summary>
        /// Index of the named entry in _listMenuItems. A null parameter gives 0. For a name not in
        /// the list FirstOrDefault returns null, the Index access throws, and the catch logs and
        /// returns 0, which is the Home entry's index.
        /// </summary>
        private int GetCurrentIndex(object parameter)
        {
            try
            {
                if (parameter == null)
                {
                    return 0;
                }

                if (_listMenuItems.Where(x => x.Name == parameter.ToString()) != null)
                {
                    return _listMenuItems.Where(x => x.Name == parameter.ToString()).FirstOrDefault().Index;
                }
                return 0;
            }
            catch (Exception exc)
            {
                MainWindowViewModel.log.Error(exc.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Renewal from the menu. _expire.SoftwareType is set to Premium before the dialog opens
        /// and stays so when the dialog is cancelled. After a confirmed dialog a paid type resets
        /// the expiry settings, updates the shared software type and refreshes the title.
        /// </summary>
        private void DoRenew(object obj)
        {
            _expire.SoftwareType = SoftwareType.Premium;
            var window = ActivatorUtilities.CreateInstance<Renew>(_serviceProvider);
            CommonAldavel.TopMostWindow(window);
            var dialogResult = window.ShowDialog();
            if (dialogResult == false)
            {
                return;
            }
            if (_expire.SoftwareType == SoftwareType.License || _expire.SoftwareType == SoftwareType.Premium || _expire.SoftwareType == SoftwareType.Standarad)
            {
                _expire.DelteExpireSettingsFile();
                _expire.WriteExpireSettings(new DateTime());
                NotificationProvider.Info(Common.CommonInfo.Caption, "Software Renewed Successfully.");
                Common.CommonInfo.SoftwareTypeProp = _expire.SoftwareType;
                String version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                SetTitle(version);
            }
        }

        /// <summary>
        /// Handles New for the current screen: products and parties run their new-item command; on
        /// a transaction screen the sale or purchase view model does, chosen by whether
        /// SaleSearchColour or PurchaseColour is active. Any other screen ignores it.
        /// </summary>
        private void NewWindow()
        {

            if (this.CurrentViewModel is ProductsViewModel)
            {
                this._products.NewItemCommand.CheckAndExecute(_products);
            }
            else if (this.CurrentViewModel is PartnersViewModel)
            {
                this._partyViewModel.NewItemCommand.CheckAndExecute(_partyViewModel);
            }
            else if (this.CurrentViewModel is TransactionsViewModel)
            {
                if (SaleSearchColour == ActiveColourButton)
                {
                    _outgoingTransactions.NewItemCommand.CheckAndExecute(_outgoingTransactions);
                }
                else if (PurchaseColour == ActiveColourButton)
                {
                    _incomingTransactions.NewItemCommand.CheckAndExecute(_incomingTransactions);
                }
            }
        }

        #region Properties
        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value, nameof(Title));
            }
        }

        /// <summary>
        /// Shuts down the whole application, not just one window; callers in the constructor return
        /// right after it.
        /// </summary>
        private void CloseWindow(object parameter = null)
        {
            System.Windows.Application.Current.Shutdown();
        }


        #endregion
        /// <summary>
        /// Logger named after this class; GetCurrentMethod inside the static initializer resolves
        /// to the type being initialised.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One keyboard-navigation entry: Name equals a menu constant, ItemType marks a group or a
        /// sub item, and Index is its position as assigned by FillListMenuItems.
        /// </summary>
        public class MenuItem
        {
            public string? Name { get; set; }
            public ItemType ItemType { get; set; }
            public int Index { get; set; }
        }

        /// <summary>
        /// Groups are MainMenuItem; entries shown inside a group panel are SubMenuItem.
        /// </summary>
        public enum ItemType
        {
            MainMenuItem,
            SubMenuItem,
        }

        /// <summary>
        /// Driven by ShowVehicleDetails; starts as Visible, the enum default.
        /// </summary>
        public Visibility VehicleMenuVisibility
        {
            get
            {
                return _vehicleMenuVisibility;
            } set
            {
                SetProperty(ref _vehicleMenuVisibility, value, nameof(VehicleMenuVisibility));
            }
        }
        /// <summary>
        /// Shows or hides the vehicle menu and its panel together. The backing field starts true,
        /// but the setter does not run during construction, so the panel keeps its initial Hidden
        /// state until the property is assigned.
        /// </summary>
        public bool ShowVehicleDetails
        {
            get
            {
                return _showVehicleDetails;
            }
            set
            {
                SetProperty(ref _showVehicleDetails, value, nameof(ShowVehicleDetails));
                VehicleMenuVisibility = value == true ? Visibility.Visible : Visibility.Hidden;
                VehiclePanel = value == true ? Visibility.Visible : Visibility.Hidden;
            }
        }

        bool _showVehicleDetails = true;
    }
}
