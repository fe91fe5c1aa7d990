/*
 * Holds process-wide application state as static members: store and GST details, login and company
 * selection, document-number prefixes, file paths and database provider flags. Many values come
 * from app settings, from a per-user config read through UserConfigManager, or from fixed
 * defaults; the rest stay null until other code assigns them. Static field initializers run once,
 * in textual order, when the class is first touched. Fields that depend on earlier ones, such as
 * the database name and note prefixes, therefore see only what was set above them. Values read
 * from the clock stay fixed for the life of the process.
 */
using CommonLib;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Configuration;
using Aldavel.Utility;
using log4net;

namespace Common
{
    public static class CommonInfo
    {
        public enum GSTTypes
        {
            Regular,
            Composition
        }
        public static bool IsTesting { get; set; } = false;



        public const string DATABASE_SETTING_FILE_NAME = "DatabaseSettings.txt";

        public static string? ImageFilePath = null;

        public static string? GstNumber = null;
        public static string? GstUserName = null;

        public static string? GSPUserNameForEWayBill = null;
        public static string? GSPPasswordForEWayBill = null;

        public static string? StoreName = null;
        public static string? StoreEmail = null;
        public static string? StoreAddress = null;
        public static string? StorePincode = null;
        public static string? StoreLicenseNumber = null;
        public static string? StoreUPIId = null;
        public static string? StoreGoogleReviewUrl = null;

        public static string? StoreMenuUrl = null;

        public static string? HeadLine1 = null;
        public static string? HeadLine2 = null;

        public static string? FooterLine = null;

        public static string? FooterLine2 = null;

        public static string? StorePanCard = null;
        public static byte[]? StoreLogo = null;

        public static byte[]? StampLogo = null;

        public static string? TermsAndConditions = null;
        /// <summary>
        /// Resolves the database name in one of two ways. If the per-machine settings file exists,
        /// CommonFunc.ReadDbSettings fills the server and name from it. Otherwise the
        /// "DatabaseName" app setting is used, then a fixed name. It is called from the
        /// _databaseName initializer, which runs before `log` is assigned, so the null checks on
        /// log keep logging from throwing during type initialization.
        /// </summary>
        public static string? GetDatabaseName()
        {

            string? Server = null;
            string? DataBaseName = null;


         
            if (!File.Exists(DB_SETTING_FILE_PATH))
            {
               
                if (string.IsNullOrEmpty(DataBaseName))
                {
                    if (log != null) { log.Info($"Database name is empty. Fetching from app settings. inside GetDatabaseName()"); }
                    DataBaseName = ConfigurationManager.AppSettings["DatabaseName"];
                    if (string.IsNullOrEmpty(DataBaseName))
                    {
                        if (log != null) { log.Error($"Database name is empty in app settings.So hard code it. inside GetDatabaseName()"); }
                        DataBaseName = "Database-2024-25";
                    }
                }
                return DataBaseName;
            }

            // Server is filled but not returned; whatever name the file yields, including null or
            // empty, is returned without the app-setting fallback used above.
            CommonFunc.ReadDbSettings(ref Server, ref DataBaseName,DB_SETTING_FILE_PATH);
            return DataBaseName;

          
        }
        /// <summary>
        /// Null until a login assigns it, as is UserRole below.
        /// </summary>
        public static string? LoggedInUserId = null;


        public static SoftwareType SoftwareTypeProp;
        public static RoleEnum? UserRole = null;
        public static string? StoreCity = null;
        public static DateTime? InstallationDate = null;
        public static DateTime? FirstTransactionDate = null;
        public static string? Description = null;
        public static string? StoreWebsite = null;
        public static string? StoreStateCode = null;
        public static string? StoreMobileNumberForDatabase = null;
        public static string? StoreMobileNumber = null;
        /// <summary>
        /// The Description texts give display names with spaces, e.g. Medical_Store shows as
        /// "Medical Store"; the StoreType property below is a plain string, not this enum.
        /// </summary>
        public enum StoreTypes
        {
            [Description("Medical Store")]
            Medical_Store,
            [Description("Other Store")]
            Other_Store,
            [Description("Mandi")]
            Mandi,
            [Description("Dynamic")]
            Dynamic,
            [Description("Opticals")]
            Opticals
        }
        /// <summary>
        /// Public backing field, so code can read or write it without going through StoreType; both
        /// hold the same value.
        /// </summary>
        public static string? _storeType = null;

        public static string? StoreType
        {
            get { return _storeType; }
            set { _storeType = value; }
        }

        private static string? _screenType = null;

        public static string? ScreenType
        {
            get { return _screenType; }
            set { _screenType = value; }
        }

        /// <summary>
        /// Recomputed on each access, so every computer gets its own settings file beside the
        /// executable; e.g. machine PC1 gives the base directory followed by
        /// "PC1_DatabaseSettings.txt", relying on BaseDirectory ending with a separator.
        /// </summary>
        public static string DB_SETTING_FILE_PATH => AppDomain.CurrentDomain.BaseDirectory + Environment.MachineName + "_DatabaseSettings.txt";
        /// <summary>
        /// Each read creates the system folder if it is missing, as a side effect, and adds a
        /// trailing backslash only when absent. For example, "C:\System" becomes
        /// "C:\System\icwin.dll", while a path already ending in a backslash is joined directly.
        /// </summary>
        public static string SETTING_FILE_PATH
        {
            get
            {
                string path = SystemFilePath;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
               
                if (!path.EndsWith(@"\"))
                {
                    path = path + '\\';
                }
                return path + "icwin.dll"; ;
            }
        }

        public static string BackupFilePath
        {
            get
            {
                // The ?? chain only skips null, so an empty per-user value is returned as is,
                // unlike SystemFilePath, which also skips empty strings.
                return UserConfigManager.GetValue("FilesPath") ?? ConfigurationManager.AppSettings["FilesPath"] ?? @"C:\System";
            }
        }
        /// <summary>
        /// Built on every access from the current StoreEmail; a null email leaves an empty segment,
        /// e.g. prefix P and email shop give "P_shop.txt", null gives "P_.txt".
        /// </summary>
        public static string SYNC_FileName => $"{Constant.SYNC_PREFFIX + "_" + StoreEmail + ".txt"}";
        public const string MAIL_AND_EXIT = "MailAndExit";

        private const string USE_SQLSERVER_PROVIDER = "UseSqlServerProvider";
        private const string USE_SQL_LITE_PROVIDER = "UseSqlLiteProvider";
        private const string USE_MySQL_PROVIDER = "UseMySQLProvider";
        private const string USE_PostGreSQL_PROVIDER = "UsePostGreSQLProvider";

        private static string? _connectionString = null;

        public static string? ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }
     
        public static string MachineName { get; set; } = "DESKTOP-EXAMPLE";

        public static string Caption { get; set; } = "Aldavel Services";
        /// <summary>
        /// Computed once under the local application data folder; nothing here creates the
        /// subfolder or file.
        /// </summary>
        public static string RememberMeFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AldavelBilling", "login.dat");

        /// <summary>
        /// The financial-year part comes from the date at type initialization and only changes
        /// through the setter, not when the year rolls over while running.
        /// </summary>
        private static string _invoice_prefix = "A" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        public static string INVOICE_PREFIX { get { return _invoice_prefix; } set { _invoice_prefix = value; } }
        private static string _invoice_postfix = "";
        public static string INVOICE_POSTFIX
        {
            get
            {
                return _invoice_postfix;
            }
            set { _invoice_postfix = value; }
        }
        private static string _invoice_counter = "";
        public static string INVOICE_COUNTER
        {
            get
            {
                return _invoice_counter;
            }
            set
            {
                _invoice_counter = value;
            }
        }
        /// <summary>
        /// Same scheme as the GST invoice prefix but with its own letter, so GST and non-GST
        /// numbers carry different prefixes.
        /// </summary>
        private static string _non_gst_invoice_prefix = "X" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        public static string NON_GST_INVOICE_PREFIX { get { return _non_gst_invoice_prefix; } set { _non_gst_invoice_prefix = value; } }
        public static string BILL_PREFIX = "B" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        public static string PAYMENT_IN_PREFIX = "CPI";
        public static string PAYMENT_OUT_PREFIX = "CPO";
        public static string EXPENSE_PREFIX = "E" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        public static string QUOTATION_PREFIX = "Q" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        public static string SALE_RETURN_PREFIX = "R" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        public static string PURCHASE_RETURN_PREFIX = "PR" + CommonFunc.ToFinancialYearShort(DateTime.Now);
        /// <summary>
        /// Copies INVOICE_PREFIX once at initialization, so assigning INVOICE_PREFIX later does not
        /// change the debit and credit note prefixes; these must be assigned separately to follow
        /// it.
        /// </summary>
        public static string DEBIT_NOTE_PREFIX = INVOICE_PREFIX + "-DN";
        public static string CREDIT_NOTE_PREFIX = INVOICE_PREFIX + "-CN";
        public static string DELIVERY_CHALLAN_PREFIX = "DC";
        public static string PURCHASE_ORDER_PREFIX = "PO";
        public static string WORK_ORDER_ENTRY_PREFIX = "WOE";
        public static string BILL_OF_MATERIAL_PREFIX = "BOM";
        public static string PERFORMA_INVOICE_PREFIX = "PI";


        public static string MESSAGE_BOX_CAPTION = "Aldavel";
        public static bool LoginScreen = false;

        public static string ReportFolderPath = UserConfigManager.GetValue("ReportFolderPath") ?? ConfigurationManager.AppSettings["ReportFolderPath"];
        /// <summary>
        /// Fixed when the class initializes; hour, minute and second are not zero-padded, so
        /// 9:05:07 yields "_9_5_7" after the formatted date.
        /// </summary>
        public static string TimePostFix = DateTime.Now.ToString(Constant.DATE_FORMAT) + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + "_" + DateTime.Now.Second;
        public static DateTime? SubscriptionDate = null;
        public static decimal AmountPaid = 0;

        /// <summary>
        /// Convert.ToBoolean returns false for a missing key (null) and throws FormatException for
        /// text other than true or false. Because this runs in a static initializer, that surfaces
        /// as a type initialization failure of the whole class.
        /// </summary>
        public static bool MailAndExit = Convert.ToBoolean(ConfigurationManager.AppSettings["MailAndExit"]);
        public static bool UseSqlServerProvider = Convert.ToBoolean(ConfigurationManager.AppSettings["UseSqlServerProvider"]);
        /// <summary>
        /// Unlike the other provider flags, a missing key here means true, so SQLite is on unless
        /// the setting explicitly says false.
        /// </summary>
        public static bool UseSqlLiteProvider = System.Configuration.ConfigurationManager.AppSettings["UseSqlLiteProvider"] != null ? Convert.ToBoolean(ConfigurationManager.AppSettings["UseSqlLiteProvider"]) : true; ///Sql Lite Provider by default True.
        public static bool UseMySQLProvider = Convert.ToBoolean(ConfigurationManager.AppSettings["UseMySQLProvider"]);
        public static bool UsePostGreSQLProvider = Convert.ToBoolean(ConfigurationManager.AppSettings["UsePostGreSQLProvider"]);
        public static string? MySQLUserName = ConfigurationManager.AppSettings["MySQLUserName"];
        public static string? MySQLPORT = ConfigurationManager.AppSettings["MySQLPort"];
        public static string? MySQLUserPassword = ConfigurationManager.AppSettings["MySQLUserPassword"];

        public static string? PostGreSQLUserName = ConfigurationManager.AppSettings["PostGreSQLUserName"];
        public static string? PostGreSQLPORT = ConfigurationManager.AppSettings["PostGreSQLPORT"];
        public static string? PostGreSQLUserPassword = ConfigurationManager.AppSettings["PostGreSQLUserPassword"];

        public static string TEST_DATABASE_NAME = "Database-2A1";

        ///5July2023:
        ///If key DatabaseName not present in app setting file then initialize with test database name.
        private static string? _databaseName = ConfigurationManager.AppSettings["DatabaseName"] == null ? TEST_DATABASE_NAME : GetDatabaseName();
        /// <summary>
        /// A missing key yields an empty string rather than null, so callers can concatenate it
        /// without a null check.
        /// </summary>
        private static string? _serverName = ConfigurationManager.AppSettings["ServerName"] == null ? "" : ConfigurationManager.AppSettings["ServerName"];

        public static string? DatabaseName
        {
            get { return _databaseName; }
            set { _databaseName = value; }
        }

        public static string? ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        /// <summary>
        /// Assigned after _databaseName's initializer has already run, which is why GetDatabaseName
        /// guards against a null logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string CUSTOMER_CARE_NUMBER1 = "CustomerCareNumber1";
        private const string CUSTOMER_CARE_NUMBER2 = "CustomerCareNumber2";
        private const string BACKUP_FREQUENCY = "BackupFrequency";
        public static string? CustomerCareNumber1 = ConfigurationManager.AppSettings["CustomerCareNumber1"];
        public static string? CustomerCareNumber2 = ConfigurationManager.AppSettings["CustomerCareNumber2"];
        public static string? BackupFrequency = ConfigurationManager.AppSettings["BackupFrequency"];
        [Obsolete("Use from FileConfig")]
        public static string SystemFilePath = (UserConfigManager.GetValue("SystemFilesPath") == null || UserConfigManager.GetValue("SystemFilesPath") == "") ? (string.IsNullOrEmpty(ConfigurationManager.AppSettings["SystemFilesPath"]) ? @"C:\System" : ConfigurationManager.AppSettings["SystemFilesPath"]) : UserConfigManager.GetValue("SystemFilesPath");
        public static string? ZipFilePath = null;
        public static string SENT_BACKUP_MAIL = "SentBackupMail";

        /// <summary>
        /// All three separation flags default to false; the products and party flags go through
        /// properties, the customers flag is a plain field.
        /// </summary>
        public static bool IsSeparateCustomersForEveryCompany = false;
        private static bool _isSeparateProductsForEveryCompany = false;
        private static bool _isSeparatePartyForEveryCompany = false;

        public static bool IsSeparateProductsForEveryCompany
        {
            get { return _isSeparateProductsForEveryCompany; }
            set { _isSeparateProductsForEveryCompany = value; }
        }

        public static bool IsSeparatePartyForEveryCompany
        {
            get { return _isSeparatePartyForEveryCompany; }
            set { _isSeparatePartyForEveryCompany = value; }
        }

        public static string? SelectedCompanyId = null;
        public static Guid? ClientId = null;

        private static string? _gstReturnFrequency = null; 
        public const string GST_RETURN_FREQUENCY = "GSTReturnFrequency";

        public static string? GSTReturnFrequency
        {
            get { return _gstReturnFrequency; }
            set { _gstReturnFrequency = value; }
        }

        public const string VISIBILITY = "visibility";
        public const string PRODUCTEDIT = "ProductEdit";
        public const string SHOWWITHORWITHOUTTAX = "ShowWithOrWithoutTax";
        public const string SHOWFRISTUNIT = "ShowFristUnit";
        public const string SHOWSECONDUNIT = "ShowSecondUnit";
        public const string SHOWHSNCODE = "ShowHsnCode";
        public const string SHOWWHOLESELLPRICEC = "ShowWholeSellPriceC";
        public const string SHOWWHOLESELLPRICEB = "ShowWholeSellPriceB";
        public const string SHOWDISCOUNT = "ShowDiscount";
        public const string SHOWPACKING = "ShowPacking";
        public const string SHOWCOMPANYNAME = "ShowCompanyName";
        public static string? BankName = null;
        public static string? BankAccountNumber = null;
        public static string? BankIFSCCode = null;
        public static string? BankBranch = null;
        public static CurrencyType CurrencyType;
        public static string? AccountHolderName = null;

        /// <summary>
        /// Defaults span a whole day, from 00:00 to 23:59, kept as separate hour and minute fields
        /// that other code can change.
        /// </summary>
        public static int FROM_DATE_HOUR = 0;
        public static int FROM_DATE_MINUTE = 0;
        public static int TO_DATE_HOUR = 23;
        public static int TO_DATE_MINUTE = 59;

        //DueAmt Limit For Credit Bills
        public static readonly decimal LIMIT_AMOUNT = 250000;

        /// <summary>
        /// Compile-time constants: callers see these values baked in and cannot change them at run
        /// time.
        /// </summary>
        public const bool IsExpYearInTwoDigit = true;
        public const bool IsAmountWithoutRupeeSymbol = true;
        public const string RupeeSymbol = "₹";

        //CLOUD SYNCINIG
        public const string SYNC_FILE_ID = "YOUR_SYNC_FILE_ID";
        }
}
