/*
 * Starts the WPF desktop application and wires its services together. The constructor sets up
 * logging and reads the MultiUser setting, which picks a web-backed or a local data layer. It then
 * shows a splash window, builds a host with one database context and starts background backup and
 * weekly backup-mail work. OnStartup picks sheet details, builds the service container through
 * ConfigureServices, keeps the data managers, checks for a second running instance and hooks a
 * global key handler that moves focus. OnExit syncs the database through the kept managers,
 * deletes the log file and stops the host, after which the Exit event uploads the sync file.
 */
using BusinessLayer;
using BusinessLayer.API;
using BusinessLayer.Custom;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Red_Inventory_Management.ViewModel;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.GST;
using Aldavel.ViewModel.GST.GSTR3B;
using Aldavel.ViewModel.Interfaces;
using Aldavel.Views;
using Aldavel.Views.Splash;
using GSTRAPI;
using GSTRAPI.GSTR3B;
using GSTRAPI.Interface;
using GSTRAPI.Validations;
using log4net;
using UnitOfWorkDemo.Infrastructure.Repositories;
using Aldavel.ViewModel.CommonControls;
using TelveVex;
using Aldavel.ViewModel.Renew;
using TelveVex.Tables.Interfaces;
using TelveVex.Tables;
using TelveVex.GSTR1;
using QuaraLix;
using GoogleDriveHelper.GoogleDrive;
using Common;
using Aldavel.ViewModel.RazorPay;
using System.Net.Http;
using Microsoft.Win32;
using System.IO.Compression;
namespace Aldavel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private Aldavel.Views.Splash.SplashScreenWindow splashScreen;
        /// <summary>
        /// Set in OnStartup from ServiceProvider and handed to SyncHelper in OnExit; if OnStartup
        /// fails before resolving them they are still null when OnExit passes them on.
        /// </summary>
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageBatchNumbers _manageBatchNumbers;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageProductCategory _manageProductCategory;

        /// <summary>
        /// Built in OnStartup, so Resolve and MainWindowViewModel work only after OnStartup has
        /// run.
        /// </summary>
        private ServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// One logger for the whole class, named after the App type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger
          (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static so the named mutex stays referenced for the life of the process once OnStartup
        /// creates it.
        /// </summary>
        static System.Threading.Mutex _mutex = null;
        /// <summary>
        /// Logging is configured first so every later step can log, and the splash window is shown
        /// before the slower host building starts.
        /// </summary>
        public App()
        {
            try
            {
                // Reads log4net settings from log4net.config in the executable's folder, so
                // logging follows that file rather than the working directory.
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
                log.Info("In App 1");
                // A user-level MultiUser value overrides the app setting; only the exact string
                // "true" turns web mode on, so "True" or a missing value gives false.
                // ConfigureServices reads this flag later, so it must be set first.
                BusinessLayer.CommonBusniess.useWebDatabase = ((Utility.UserConfigManager.GetValue("MultiUser") == null ? ConfigurationManager.AppSettings["MultiUser"] : Utility.UserConfigManager.GetValue("MultiUser")) == "true" ? true : false);
                // In web mode the login screen flag is forced on; otherwise it keeps whatever
                // value it already had.
                if (BusinessLayer.CommonBusniess.useWebDatabase)
                    Common.CommonInfo.LoginScreen = true;
                splashScreen = new Aldavel.Views.Splash.SplashScreenWindow();
                // Making the splash the MainWindow ties the application's main window to it until
                // another window is assigned.
                this.MainWindow = splashScreen;
                MainWindow.Closing += MainWindow_Closing1;
                splashScreen.Show();
                log.Info("In App 2");

                // The file name is per machine: on a machine named PC1 it is
                // PC1_DatabaseSettings.txt in the base folder. It is written only when absent, so
                // existing settings are kept.
                if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + System.Environment.MachineName + "_DatabaseSettings.txt"))
                    BusinessLayer.DatabaseConnection.WriteDbSettings(ConfigurationManager.AppSettings["SystemFilesPath"], ConfigurationManager.AppSettings["DatabaseName"]);

                log.Info("In App 3");
                Stopwatch sw = Stopwatch.StartNew();
                // The provider flags are checked in order and the first true one decides the
                // context type; if none is true, no SuperInventoryContext is registered in the
                // host.
                AppHost = Host.CreateDefaultBuilder()
                    .ConfigureServices((hostContext, services) =>
                    {
                        log.Info("In App 3A");
                        services.AddSingleton<MainWindow>();
                        if (Common.CommonInfo.UseSqlServerProvider)
                        {
                            services.AddDbContext<SuperInventoryContext, SqlServerInventoryContext>();
                        }
                        else if (CommonInfo.UseSqlLiteProvider)
                        {
                            services.AddDbContext<SuperInventoryContext, SqlLiteInventoryContext>();
                        }
                        else if (CommonInfo.UseMySQLProvider)
                        {
                            services.AddDbContext<SuperInventoryContext, MySQLInventoryContext>();
                        }
                    })
                    .Build();
                log.Info("In App 4");
                // Both tasks go to the thread pool without being awaited, so the constructor
                // finishes while the backup copy and the mail check run.
                Task.Run(() => ZipBackupAsync());
                Task.Run(() => SendEmailAsync(DateTime.Now, ConfigurationManager.AppSettings["BackupDay"]));
                sw.Stop();
                var elapsed = sw.ElapsedMilliseconds;
                log.Info("In App 5");
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so startup goes on with whatever state was
                // set before the exception.
                log.Error("App.xaml.cs", ex);
            }
        }

        /// <summary>
        /// Deletes the local .db file and its -wal and -shm companions only when the file exists
        /// and the Online setting is true; a missing setting reads as false and nothing is deleted.
        /// </summary>
        private static void DeleteDatabaseInCaseOfSync()
        {
            ICommonFuncDI commonFuncDI = new CommonFuncDI();
            IFileConfig fileConfig = new FileConfig();
            var isOnline = commonFuncDI.ReadAttribute<Boolean>("common_setting.xml", "//Application/Online", "value", false);
            string databaseFile = Path.Combine(fileConfig.SystemFilePath, fileConfig.DatabaseName + ".db");
            if (File.Exists(databaseFile) & isOnline)
            {
                File.Delete(databaseFile);
                File.Delete(databaseFile + "-wal");
                File.Delete(databaseFile + "-shm");
                log.Info("Delete database file...");
            }
        }

        /// <summary>
        /// Attached to the splash window's Closing event in the constructor; it does nothing, so
        /// closing is never cancelled.
        /// </summary>
        private void MainWindow_Closing1(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// The sheet details must exist before ConfigureServices, because that method registers the
        /// SheetDetail instance itself.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {try
            {
                log.Info("Inside sendbackup OnStartup.");
                log.Info("OnStartup 2.");
                string prefix = null;
                string sheet = null;
                string spreadSheetId = null;
                log.Info("Release Mode.");
                // Default sheet names used unless the debug check below replaces them.
                prefix = "Trial";
                sheet = "InventoryKey";
                spreadSheetId = "YOUR_SPREADSHEET_ID";
                log.Debug($"Trial Sheet Name: {prefix}" + $" License Sheet Name: {sheet}");
                log.Info("OnStartup 3.");
                // Either a Debug.txt file beside the executable or an attached debugger switches
                // to test sheet names and also sets the static Drive folder id.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Debug.txt")) || Debugger.IsAttached)
                {
                    log.Info("Debug file exist.--");
                    prefix = "TrialTest";
                    sheet = "InventoryKeyTest";
                    spreadSheetId = "YOUR_TEST_SPREADSHEET_ID";
                    InitGoogleDrive.folderId = "YOUR_TEST_FOLDER_ID";
                }
                log.Info("OnStartup 4.");
                SheetDetail sheetDetail = new SheetDetail(sheet, prefix, spreadSheetId);
                var services = new ServiceCollection();
                ConfigureServices(services, sheetDetail);
                // This provider is the one kept in ServiceProvider and used by Resolve; the
                // managers below come from it.
                ServiceProvider = services.BuildServiceProvider();
                // GetRequiredService throws when a type is not registered. The exception goes to
                // the catch below and leaves the later fields unset.
                _managePartner = ServiceProvider.GetRequiredService<IManagePartners>();
                _manageCompanyInformation = ServiceProvider.GetRequiredService<IManageCompanyInformation>();
                _manageProducts = ServiceProvider.GetRequiredService<IManageProducts>();
                _manageTransactions = ServiceProvider.GetRequiredService<IManageTransactions>();
                _manageLogin = ServiceProvider.GetRequiredService<IManageLogin>();
                bool is64BitOS = Environment.Is64BitOperatingSystem;
                log.Info("OnStartup 11 A.");
                if (is64BitOS)
                {
                    // Requests initial ownership of a named mutex; createdNew is false when
                    // another process already holds that name. This check runs only on a 64-bit
                    // OS, and startup is not stopped after bringing the other instance forward.
                    _mutex = new Mutex(true, "Aldavel", out bool createdNew);
                    log.Info("OnStartup 12.");
                    if (!createdNew)
                    {
                        log.Info("OnStartup 1a.");
                        SetTopAlreadyRunningApp.DoAction();
                        log.Info("OnStartup 1b.");
                    }
                }
                // A class handler fires for KeyDown on every UIElement in every window, so
                // Grid_PreviewKeyDown sees keys application-wide; registering it again would add a
                // second handler.
                EventManager.RegisterClassHandler(typeof(UIElement), UIElement.KeyDownEvent,
                   new KeyEventHandler(Grid_PreviewKeyDown));
                log.Info("OnStartup 5.");
                // Raises the Startup event after services exist, so Startup handlers can resolve
                // them.
                base.OnStartup(e);
                log.Info("OnStartup 6.");

                Stopwatch sw = Stopwatch.StartNew();
                log.Info("OnStartup 7.");
                sw.Stop();
                var elapsed = sw.ElapsedMilliseconds;
                // Exit is raised by base.OnExit at the very end of OnExit, so the sync file upload
                // happens after the database sync and host shutdown.
                Application.Current.Exit += async (sender, args) =>
                {
                    UploadSyncFile();
                };
            }
            catch (Exception ex)
            {
                log.Error("App.xaml.cs-OnStartup", ex);
            }
        }

        /// <summary>
        /// When one service type is registered more than once, resolving it gives the last
        /// registration. For example, IFileConfig is a singleton at first and transient later, so
        /// each resolve creates a new FileConfig. IGSTR1API ends up a singleton.
        /// </summary>
        private void ConfigureServices(IServiceCollection services, SheetDetail sheetDetail)
        {
            services.AddMemoryCache();
            services.AddTransient<RazorPayViewModel>();
            // The factory runs on first resolve, and that single instance is then shared.
            services.AddSingleton<IRazorpayQrService>(sp =>
            {
                return new RazorpayQrService("rzp_test_XXXX", "your_secret_key");
            });

            // Use Red_Inventory_Management.ViewModel to make sure we get the right view model from here 
            // otherwise we will get different view model and there xaml
            services.AddSingleton<Red_Inventory_Management.ViewModel.MainWindowViewModel>();

            // GSTR1 API and ViewModel
            services.AddTransient<GSTR1ViewModel, GSTR1ViewModel>();
            services.AddTransient<GSTR3BViewModel, GSTR3BViewModel>();
            services.AddTransient<GSTR1B2BViewModel, GSTR1B2BViewModel>();
            services.AddTransient<GSTR3BViewModel, GSTR3BViewModel>();
            services.AddTransient<IGSTR1API, GSTR1API>();
            services.AddTransient<IGSTR3BAPI, GSTR3BAPI>();
            services.AddTransient<GSTR1B2CLViewModel, GSTR1B2CLViewModel>();

            services.AddSingleton<IFileConfig, FileConfig>();
            services.AddSingleton<IFileConfigGst, FileConfigGst>();
            services.AddSingleton<ICommonFuncDI, CommonFuncDI>();
            services.AddSingleton<IGSTR1API, GSTR1API>();
            services.AddTransient<IValidation, GSTRAPI.Validations.Validation>();
            services.AddTransient<IValidationB2BOfflineJson, ValidationB2BOfflineJson>();
            services.AddTransient<IValidationOfflineJson, ValidationOfflineJson>();
            services.AddSingleton<IValidationGeneral, ValidationGeneral>();
            services.AddSingleton<IValidationB2B, ValidationB2B>();
            services.AddSingleton<IValidationB2CL, ValidationB2CL>();
            services.AddSingleton<IGSTR1ViewModelHelper, GSTR1ViewModelHelper>();
            services.AddSingleton<IUploadGSTR1Service, UploadGSTR1Service>();
            services.AddSingleton<IFileGSTR1Service, FileGSTR1Service>();
            services.AddSingleton<IGSTR3BService, GSTR3BService>();
            services.AddSingleton<ICommonFuncDI, CommonFuncDI>();
            services.AddSingleton<ITransactionsViewModelHelper, TransactionsViewModelHelper>();
            services.AddSingleton<IPartnersViewModelHelper, PartnersViewModelHelper>();
            services.AddTransient<IExpire, ExpireUsnigFile>();
            services.AddTransient<IInventoryKeyRepository, InventoryKeyRepository>();
            services.AddTransient<IAuthenticationAPIMaster, AuthenticationAPIMaster>();
            services.AddTransient<IValidationB2CLOfflineJson, ValidationB2CLOfflineJson>();
            services.AddSingleton<GoogleSheetsHelper>();
            // Registers the exact object built in OnStartup, so every resolver gets the same sheet
            // names and spreadsheet id.
            services.AddSingleton(typeof(SheetDetail), sheetDetail);
            services.AddTransient<IManageCustom, ManageCustom>();

            services.AddTransient<IFileConfig, FileConfig>();
            services.AddTransient<IGSTR1OfflineJsonService, GSTR1OfflieJsonService>();

            services.AddTransient<IFactory, Factory>();
            services.AddTransient<IManageInvoiceAPI, ManageInvoiceAPI>();
            services.AddSingleton<IWaitService, WaitService>();

            #region "Interface dependency injection"
            // Web mode maps the manager interfaces to API-backed classes, otherwise to local ones.
            // IAPIPath, IManageTransactionsSummary and IManageEWayBillAPI get the same classes
            // either way, and IManageLogin is a shared singleton in both modes.
            if (BusinessLayer.CommonBusniess.useWebDatabase)
            {
                services.AddTransient<IAPIPath, APIPath>();
                services.AddSingleton<IManagePartners, ManagePartnersAPI>();
                services.AddTransient<IManageCompanyInformation, ManageCompanyInformationAPI>();
                services.AddTransient<IManageProducts, ManageProductsAPI>();
                services.AddTransient<IManageTransactions, ManageTransactionsAPI>();
                services.AddSingleton<IManageLogin, ManageLoginAPI>();
                services.AddTransient<IManageBatchNumbers, ManageBatchNumbersAPI>();
                services.AddTransient<IManageTransactionSetting, ManageTransactionSettingAPI>();
                services.AddTransient<IManageProductCategory, ManageProductCategoriesAPI>();
                services.AddTransient<IManageProductsSubCategories, ManageProductsSubCategoriesAPI>();
                services.AddTransient<IManageProductCodes, ManageProductCodeAPI>();
                services.AddTransient<IManageTransactionsSummary, ManageTransactionsSummaryAPI>();
                services.AddTransient<IManageEWayBillAPI, ManageEWayBillAPI>();
            }
            else
            {
                services.AddTransient<IAPIPath, APIPath>();
                services.AddTransient<IManagePartners, ManagePartners>();
                services.AddTransient<IManageCompanyInformation, ManageCompanyInformation>();
                services.AddTransient<IManageProducts, ManageProducts>();
                services.AddTransient<IManageTransactions, ManageTransactions>();
                services.AddSingleton<IManageLogin, UserLogin>();
                services.AddTransient<IManageBatchNumbers, ManageBatchNumbers>();
                services.AddTransient<IManageTransactionSetting, ManageTransactionSetting>();
                services.AddTransient<IManageProductCategory, ManageProductsCategories>();
                services.AddTransient<IManageProductsSubCategories, ManageProductsSubCategories>();
                services.AddTransient<IManageProductCodes, ManageProductCodes>();
                services.AddTransient<IManageTransactionsSummary, ManageTransactionsSummaryAPI>();
                services.AddTransient<IManageEWayBillAPI, ManageEWayBillAPI>();
            }
            #endregion
            ServiceProvider provider = services.BuildServiceProvider();
        }

        /// <summary>
        /// Runs at exit and returns early in web mode or when the Online setting is false or
        /// missing. Otherwise it writes the sync file and uploads it to the file id stored in the
        /// settings.
        /// </summary>
        private static void UploadSyncFile()
        {
            try
            {
                ICommonFuncDI commonFuncDI = new CommonFuncDI();
                if (BusinessLayer.CommonBusniess.useWebDatabase)
                {
                    return;
                }
                if (!Convert.ToBoolean(commonFuncDI.ReadAttribute<Boolean>("common_setting.xml", "//Application/Online", "value", false)))
                {
                    return;
                }
                var spreadSheetId = commonFuncDI.ReadAttribute<string>("common_setting.xml", "//Application//GoogleDriveFileInfo", "GoogleDriveSyncFileId");
                string localFilePath = Path.Combine(Common.CommonInfo.SystemFilePath, Common.CommonInfo.SYNC_FileName);
                var jsonString = "";
                // The file is overwritten with empty content before upload.
                File.WriteAllText(localFilePath, jsonString);
                // Sets the static folder id right before uploading, replacing any test folder id
                // set during OnStartup.
                InitGoogleDrive.folderId = "YOUR_SYNC_FOLDER_ID";
                var uploadresult = new UploadOnGoogleDrive().UploadFilesToDrive(localFilePath, spreadSheetId);
            }
            catch (Exception ex)
            {
                // Upload or file errors are logged with inner exception and stack trace and never
                // reach the exit path.
                log.Error(ex.Message + " Inner Exception : " + ex.InnerException + " StackTrace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handles the bubbling KeyDown for all UIElements. A first-column grid cell that has
        /// focus, while its row is neither focused nor selected, goes to a grid-specific handler.
        /// Other Enter presses move focus to the next element.
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                UIElement uie = e.OriginalSource as UIElement;

                if (e.OriginalSource is DataGridCell)
                {
                    DataGridCell cell = (DataGridCell)e.OriginalSource;
                    DataGridRow r2 = DataGridRow.GetRowContainingElement(cell);
                    var rowindex = r2.GetIndex();

                    // The grid rule depends on the screen or store type: the dynamic path selects
                    // the row only on Enter, while the other path also selects it when the cell
                    // text is empty.
                    if (CommonLib.CommonFunc.IsImperialScreen() ||
                        Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Dynamic))
                    {
                        // If these cell conditions fail, the method falls through to the window
                        // and Enter checks below.
                        if (cell.Column.DisplayIndex == 0
                            && !r2.IsFocused && cell.IsFocused && r2.IsSelected == false)
                        {
                            ProcessForDynamic(e, uie, cell, r2);
                            return;
                        }
                    }
                    else
                    {
                        if (cell.Column.DisplayIndex == 0
                             && !r2.IsFocused && cell.IsFocused && r2.IsSelected == false)
                        {
                            ProcessForOther(e, uie, cell, r2);
                            return;
                        }
                    }
                }
                // Keys whose source is a window never move focus. The title check returns early,
                // and other windows also skip the Enter branch because it is an else-if.
                if (e.OriginalSource is System.Windows.Window)
                {
                    var wind = e.OriginalSource as System.Windows.Window;
                    if (wind.Title.StartsWith("Aldavel"))
                    {
                        return;
                    }
                }
                else if (e.Key == Key.Enter && uie != null)
                {
                    // A TextBox named "deposit" keeps its own Enter behaviour and is not moved on.
                    if (e.OriginalSource is TextBox && ((e.OriginalSource as TextBox).Name == "deposit"))
                    {
                        return;
                    }

                    log.Info($"Enter key pressed and capture in App.xaml for move to nex element.");
                    MovetoNextElement(e, uie);
                }
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and the key event carries on unhandled.
                log.Error(ex.StackTrace);
            }
        }

        private bool IsScreenTypeImperial()
        {
            // True only when both the screen type is Imperial and the store type is Other_Store,
            // compared through their enum description strings.
            return Common.CommonInfo.ScreenType == CommonLib.CommonFunc.GetEnumDescription(CommonLib.ScreenTypes.Imperial) &&
                Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Other_Store);
        }

        /// <summary>
        /// Enter selects the row and puts focus back on the cell, so the user stays in the grid.
        /// Any other key marks the event handled and moves focus onward.
        /// </summary>
        private static void ProcessForDynamic(KeyEventArgs e, UIElement uie, DataGridCell cell, DataGridRow r2)
        {
            if (!r2.IsFocused && cell.IsFocused)
            {
                if (e.Key == Key.Enter)
                {
                    r2.Focus();
                    r2.IsSelected = true;
                    cell.Focus();
                }
                else
                {
                    MovetoNextElement(e, uie);
                }
            }
        }

        /// <summary>
        /// The row is selected for any key when the cell shows an empty TextBlock, and also on
        /// Enter. For non-TextBlock content, GetTextBlock gives null, so only Enter selects the
        /// row.
        /// </summary>
        private static void ProcessForOther(KeyEventArgs e, UIElement uie, DataGridCell cell, DataGridRow r2)
        {
            if (!r2.IsFocused && cell.IsFocused)
            {
                var textBlock = GetTextBlock(cell);
                if ((textBlock != null && string.IsNullOrEmpty(textBlock.Text)) || e.Key == Key.Enter)
                {
                    r2.Focus();
                    r2.IsSelected = true;
                    cell.Focus();
                }
                else
                {
                    MovetoNextElement(e, uie);
                }
            }
        }

        /// <summary>
        /// A cast of non-TextBlock content throws and is turned into null. Null content casts to
        /// null without an exception.
        /// </summary>
        private static TextBlock GetTextBlock(DataGridCell cell)
        {
            try
            {
                return (TextBlock)cell.Content;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void MovetoNextElement(KeyEventArgs e, UIElement uie)
        {
            // Marking the key handled stops further routing, so controls above do not also act on
            // it.
            e.Handled = true;
            //MoveFocus takes a TraversalRequest as its argument.
            if (uie != null)
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// The main window's DataContext (MainWindow.xaml binds it): the one MainWindowViewModel of the container.
        /// </summary>
        public object MainWindowViewModel => Resolve(typeof(Red_Inventory_Management.ViewModel.MainWindowViewModel), null, null);

        /// <summary>
        /// Key and name are ignored. A null type gives null, and GetService returns null for an
        /// unregistered type.
        /// </summary>
        private object Resolve(Type type, object key, string name)
        {
            if (type != null)
            {
                return ServiceProvider.GetService(type);
            }
            return null;
        }

        /// <summary>
        /// The sync runs on the thread pool while the UI thread blocks for up to 30 seconds. If it
        /// takes longer, shutdown goes on while the sync may still be running.
        /// </summary>
        protected override async void OnExit(ExitEventArgs e)
        {
            IFileConfig fileConfig = new FileConfig();
            SyncHelper syncHelper = new SyncHelper(fileConfig, _managePartner, _manageCompanyInformation,
                _manageProducts, _manageTransactions, _manageLogin);
            log.Info("Back database on Exit.");
            Task.Run(async () =>
            {
                await syncHelper.SyncDatabaseAsync();
            }).Wait(TimeSpan.FromSeconds(30));

            try
            {
                // The log file is deleted on every exit, and any error from the delete is ignored.
                File.Delete(LogHelper.GetLogFilePath());
            }
            catch (Exception)
            {
            }
            // The host is stopped before base.OnExit, which raises Exit and so triggers
            // UploadSyncFile.
            await AppHost.StopAsync();
            base.OnExit(e);
        }

        /// <summary>
        /// Set once in the constructor; it stays null if host building threw there.
        /// </summary>
        public static IHost AppHost { get; private set; }

        /// <summary>
        /// Synchronous copy that also shows a message box on failure, unlike ZipBackupAsync, which
        /// only logs.
        /// </summary>
        private void ZipBackup()
        {
            try
            {
                log.Info($"Inside ZipBackup.");
                CommonLib.CommonFunc.CopyMDFFile();
                log.Info("Backup zipped successfully.");
            }
            catch (Exception ex)
            {
                log.Error("App.xaml.cs-ZipBackup", ex);
                MessageBox.Show("Error in sending backup." + ex.Message, "Error");
            }
        }
        /// <summary>
        /// Picks the copy routine by provider flag and copies nothing for other providers. There is
        /// no await, so it runs synchronously inside Task.Run.
        /// </summary>
        private async Task ZipBackupAsync()
        {
            try
            {
                log.Info($"Inside sendbackup.");
                if (Common.CommonInfo.UseMySQLProvider)
                {
                    CommonLib.CommonFunc.CopyMDFFile();
                }
                else if (Common.CommonInfo.UseSqlLiteProvider)
                {
                    CommonLib.CommonFunc.CopyDBFile();
                }
            }
            catch (Exception ex)
            {
                log.Error("App.xaml.cs-ZipBackup", ex);
            }
        }
        /// <summary>
        /// Sends the backup mail once per matching weekday using the SENT_BACKUP_MAIL flag. With
        /// BackupDay "Monday", the first Monday launch sends the mail and sets the flag; later
        /// launches that Monday do nothing; any other day resets the flag, so the next Monday sends
        /// again.
        /// </summary>
        private async Task SendEmailAsync(DateTime dateTime, string dayName)
        {
            try
            {
                var isBackupSendWeekly = Convert.ToBoolean(CommonLib.CommonFunc.ReadSetting(Common.CommonInfo.SENT_BACKUP_MAIL));
                if (Common.CommonInfo.BackupFrequency == @"Weekly" && isBackupSendWeekly == false)
                {

                    // DayOfWeek.ToString() gives English names such as "Monday", so the BackupDay
                    // setting must match exactly; a null value never matches.
                    if (dateTime.DayOfWeek.ToString() == dayName)
                    {
                        Module.EmailSenderSmtp.Services.EmailSender sender = new Module.EmailSenderSmtp.Services.EmailSender();

                        var zipFilePath = CommonLib.CommonFunc.GetZipFilePath();
                        await sender.SendEmailAsync(null, "Aldavel Backup", "Here is attached backup file.", zipFilePath);

                        // The flag is set only after the send finishes, so a failed send leaves it
                        // false and the next launch that day tries again.
                        CommonLib.CommonFunc.SetSetting(Common.CommonInfo.SENT_BACKUP_MAIL, "true");
                    }
                }
                else
                {
                    // This branch also resets the flag when the frequency is not Weekly and a flag
                    // left true from earlier is seen on a non-matching day.
                    if (dateTime.DayOfWeek.ToString() != dayName && isBackupSendWeekly)
                    {
                        CommonLib.CommonFunc.SetSetting(Common.CommonInfo.SENT_BACKUP_MAIL, "false");
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows into the returned task, which the constructor does not await.
                throw;
            }
        }

        /// <summary>
        /// Sends on every call on the matching weekday, because it has no sent flag.
        /// </summary>
        private void SendEmail(DateTime dateTime, string dayName)
        {
            if (Common.CommonInfo.BackupFrequency == @"Weekly")
            {
                if (dateTime.DayOfWeek.ToString() == dayName)
                {
                    Module.EmailSenderSmtp.Services.EmailSender sender = new Module.EmailSenderSmtp.Services.EmailSender();
                    var zipFilePath = CommonLib.CommonFunc.GetZipFilePath();
                    sender.SendEmail(null, "Aldavel Backup", "Here is attached backup file.", zipFilePath);
                }
            }
        }
    }
}
