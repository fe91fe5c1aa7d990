/*
 * View model for the home dashboard. It totals purchases, sales and expenses over a chosen time
 * period and derives profit or loss from them. Each total comes back asynchronously from
 * IManageTransactions, and every callback recomputes ProfitLoss from the three current totals.
 * Commands open new sale, payment, party or product screens, and the total tiles raise
 * OnScreenChange for the host to switch screens. It also stores a dashboard image flag in
 * settings.xml and shows a home image that the user can replace.
 */
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using GSTRAPI;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using Aldavel.Utility;
using static Red_Inventory_Management.ViewModel.ExpenseTransactionsViewModel;
namespace Aldavel.ViewModel.Tables
{
    public class Homeviewmodel : BindableBase
    {
        /// <summary>
        /// These backing fields are public, but only the setters below raise change notifications;
        /// writing a field directly does not update bindings.
        /// </summary>
        public decimal _totalPurchase;
        public decimal _totalSale;
        public decimal _totalExpense;
        public decimal _profitLoss;
        /// <summary>
        /// Logger for this type; the image methods log only the exception's stack trace.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private PartnersViewModel _partyViewModel;
        private IManagePartners _managePartner;
        private ICommonFuncDI _commonFuncDI;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageTransactions _manageTransaction;
        private TelveVex.Tables.Interfaces.ITransactionsViewModelHelper _transactionsViewModelHelper;
        public string Filepath;
        public string FileName;
        private ProductsViewModel _products;
        private BindableBase _currentViewModel;
        private TransactionsViewModel _paymentTransactions;

        private TransactionsViewModel _outgoingTransactions;
        private readonly IServiceProvider _serviceProvider;
        private string _companyName;
        private bool _showHeader;
        private ICommand _uploadImageCommand;
        private BitmapImage _imagepathtodisplayxmal;
        public decimal TotalPurchase
        {
            get { return _totalPurchase; }
            set { SetProperty(ref _totalPurchase, value, nameof(TotalPurchase)); }
        }

        public decimal TotalSale
        {
            get { return _totalSale; }
            set { SetProperty(ref _totalSale, value, nameof(TotalSale)); }
        }

        public decimal TotalExpense
        {
            get { return _totalExpense; }
            set { SetProperty(ref _totalExpense, value, nameof(TotalExpense)); }
        }

        public decimal ProfitLoss
        {
            get { return _profitLoss; }
            set { SetProperty(ref _profitLoss, value, nameof(ProfitLoss)); }
        }

        public ICommand TotalPurchaseCommand { get; }
        public ICommand TotalSaleCommand { get; }
        public ICommand TotalExpenseCommand { get; }
        
        /// <summary>
        /// The order matters. _commonFuncDI and _manageCompanyInformation must be set before the
        /// company name lookup, and _manageTransaction before CalculateSum. Field initializers run
        /// before this body, so the first sums use the default Last30Days period.
        /// </summary>
        public Homeviewmodel(ICommonFuncDI commonFuncDI, 
            IManageCompanyInformation manageCompanyInformation,
            IServiceProvider serviceProvider,
            IManageTransactions manageTransaction)
        {
            // Runs first; if settings.xml has a Dashboard entry, setting DashBoardImage also
            // writes the same value straight back to the file.
            ReadDashboardSetting();
            _serviceProvider = serviceProvider;
            CreateInvoiceCommand = new RelayCommand(OpenNewSale);
            
            AddPartyCommand = new RelayCommand(NewParty);
           PaymentInCommand = new RelayCommand(PaymentIn);
            PaymentOutCommand = new RelayCommand(PaymentOut);

            AddNewProductCommand = new RelayCommand(NewProduct);
            ShowHeader=false;
            ConvertImage();
            _commonFuncDI = commonFuncDI;
            _manageCompanyInformation = manageCompanyInformation;
            // With no store name, the selected company is used, or else the first of up to 10
            // listed companies. CompanyName stays null if neither is found.
            if (string.IsNullOrEmpty(CommonInfo.StoreName))
            {
                string compId = _commonFuncDI.GetSelectedCompanyId();
                if (_manageCompanyInformation.GetCompanyById(compId) != null)
                {
                    CompanyName = _manageCompanyInformation.GetCompanyById(compId)?.Name;
                }
                else
                {
                    CompanyName = _manageCompanyInformation.ListCompanies(0, 10, "")?.FirstOrDefault()?.Name;
                }
            }
            else
            {
                CompanyName=CommonInfo.StoreName;
            }
            // Needed before CalculateSum, which calls ListHead through this field.
            _manageTransaction = manageTransaction;
            CalculateSum();
            // The tiles open a screen for that transaction type rather than a dialog; see
            // OnScreenChange.
            TotalPurchaseCommand = new RelayCommand((x) =>
            {
                NavigateToPurchases();
            });
            TotalSaleCommand = new RelayCommand((x) =>
            {
                NavigateToSales();
            });
            TotalExpenseCommand = new RelayCommand((x) =>
            {
                NavigateToExpenses();
            });
        }

        /// <summary>
        /// The event is raised only when something has subscribed; with no handler the click does
        /// nothing.
        /// </summary>
        private void NavigateToExpenses()
        {
            if (OnScreenChange != null)
            {
                OnScreenChange(TransactionType.Expense);
            }
        }

        private void NavigateToSales()
        {
            if (OnScreenChange != null)
            {
                OnScreenChange(TransactionType.Sale);
            }
        }

        private ExpenseTransactionsViewModel GetExpenseTransactionViewModelObject(CommonLib.TransactionType transactionType)
        {
            return ActivatorUtilities.CreateInstance<ExpenseTransactionsViewModel>(_serviceProvider, transactionType);
        }
        /// <summary>
        /// The host subscribes and receives the transaction type whose screen should be shown.
        /// </summary>
        public event ScreenChange OnScreenChange;
        public delegate void ScreenChange(CommonLib.TransactionType transactionType);

        

        private void NavigateToPurchases()
        {
            if (OnScreenChange != null)
            {
                OnScreenChange(TransactionType.Purchase);
            }
        }

        /// <summary>
        /// The column name is "Date", so CaluclateSum's check for "Date" passes; the search text is
        /// empty, so every head of the period counts.
        /// </summary>
        private SortData GetSortData()
        {
            string searchText = "";
            SortData sortData = new SortData("Date", ListSortDirection.Ascending, searchText);
            SetDate(sortData);
            return sortData;
        }


        /// <summary>
        /// Sets FromDate and ToDate from the selected period, always ending at the current moment.
        /// For example, Last7Days run at 10:00 on the 20th gives from 10:00 on the 13th to now.
        /// </summary>
        private void SetDate(SortData sortData)
        {
            switch (_selectedTimePeriod)
            {
                
                case TimePeriod.Last7Days:
                    sortData.ToDate = DateTime.Now;
                    sortData.FromDate = DateTime.Now.AddDays(-7);
                    break;
                case TimePeriod.Last30Days:
                    sortData.ToDate = DateTime.Now;
                    sortData.FromDate = DateTime.Now.AddDays(-30);
                    break;
                // FromDate is midnight on the 1st: on 15 March the range is 1 March 00:00 to now.
                case TimePeriod.ThisMonth:
                    sortData.ToDate = DateTime.Now;
                    sortData.FromDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    break;
                case TimePeriod.ThisYear:
                    sortData.ToDate = DateTime.Now;
                    sortData.FromDate = new DateTime(DateTime.Now.Year,1,1);
                    break;
            }
        }

        /// <summary>
        /// One SortData object is reused for all three types. Each CaluclateSum call copies
        /// TransactionType into a local before the next assignment, so each callback updates its
        /// own total.
        /// </summary>
        private void CalculateSum()
        
        {
          
           
                {
                    // Built fresh on every refresh, so the date range is worked out again from the
                    // clock each time.
                    SortData sortData = GetSortData();

                    sortData.TransactionType = TransactionType.Purchase;

                    // Purchase
                    
                    CaluclateSum(sortData);

                    sortData.TransactionType = TransactionType.Sale;

                    // Sale
                    
                    CaluclateSum(sortData);

                    sortData.TransactionType = TransactionType.Expense;

                    // Expense
                    
                    CaluclateSum(sortData);

                }
            

        }

        /// <summary>
        /// The result arrives in a callback. Skip 0 and take int.MaxValue request every head in the
        /// range, and the total is the sum of Head.TotalPrice.
        /// </summary>
        private void CaluclateSum(object sortData)
        {
            TransactionType transactionType = ((SortData)sortData).TransactionType;
            List<TransactionHeadListEntity>? list=null;
            {
                // GetSortData always uses "Date", so this branch runs; any other column name would
                // leave the totals unchanged.
                if (((SortData)sortData).ColumnName == "Date")
                {
                    // Errors are not thrown back to the caller; they are shown as an error
                    // notification with the exception message.
                    _manageTransaction.ListHead<DateTime>(0, int.MaxValue,sortData,transactionType).FireAndForget((result) => 
                    { 
                        list=result;
                        // A null result leaves the previous total in place, and Payment heads are
                        // not counted in any tile.
                        if (list != null && transactionType != TransactionType.Payment)
                        {
                            if (transactionType == TransactionType.Purchase)
                            {
                                TotalPurchase = list.Select(x => x.Head.TotalPrice).Sum();
                                CalculateProfitLoss(TotalPurchase, TotalSale, TotalExpense);
                            }
                            else if (transactionType == TransactionType.Sale)
                            {
                                TotalSale = list.Select(x => x.Head.TotalPrice).Sum();
                                CalculateProfitLoss(TotalPurchase, TotalSale, TotalExpense);
                            }
                            else if (transactionType == TransactionType.Expense)
                            {
                                TotalExpense = list.Select(x => x.Head.TotalPrice).Sum();
                                CalculateProfitLoss(TotalPurchase, TotalSale, TotalExpense);
                            }
                        }
                    }, ex => NotificationProvider.Error(CommonInfo.Caption, ex.Message));
                }
            }
        }

        /// <summary>
        /// ProfitLoss comes from whichever callback finishes last, so until all three have returned
        /// it mixes fresh totals with earlier ones. For example, sale 5000, purchase 3000 and
        /// expense 500 give 1500; a negative result is a loss.
        /// </summary>
        private void CalculateProfitLoss(decimal purchase, decimal sale, decimal expense)
        {
            // PL = Sale - Purchase - Expense
            ProfitLoss = sale - purchase - expense;
        }

        /// <summary>
        /// The new view model becomes CurrentViewModel before NewProduct is called on it, so the
        /// view is bound when the new-product flow starts.
        /// </summary>
        private void NewProduct(object obj)
        {
            _products = ActivatorUtilities.CreateInstance<ProductsViewModel>(_serviceProvider,"1"); 
            CurrentViewModel = _products;
            _products.NewProduct("FROM_MAIN_SCREEN");
        }
        public BindableBase CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                SetProperty(ref _currentViewModel, value, nameof(CurrentViewModel));               
            }
        }



        private void NewParty(object obj)
        {
            _partyViewModel=ActivatorUtilities.CreateInstance<PartnersViewModel>(_serviceProvider);
            CurrentViewModel = _partyViewModel;
            _partyViewModel.NewParty();
        }

        private void PaymentOut(object obj)
        {
            // PaymentOut and PaymentIn both create a Payment-type view model and call NewCode.
            // Neither sets CurrentViewModel.
            _paymentTransactions = GetTransactionViewModelObject(CommonLib.TransactionType.Payment);
            _paymentTransactions.NewCode(CommonLib.TransactionType.Payment);
        }

        private void PaymentIn(object obj)
        {
            _paymentTransactions = GetTransactionViewModelObject(CommonLib.TransactionType.Payment);
            _paymentTransactions.NewCode(CommonLib.TransactionType.Payment);
        }

        private void OpenNewSale(object obj)
        {
            _outgoingTransactions = GetTransactionViewModelObject(CommonLib.TransactionType.Sale);
            _outgoingTransactions.NewCode(CommonLib.TransactionType.Sale);
        }

        /// <summary>
        /// Created through ActivatorUtilities, so services come from the container and
        /// transactionType fills the extra constructor argument.
        /// </summary>
        private TransactionsViewModel? GetTransactionViewModelObject(CommonLib.TransactionType transactionType)
        {
            TransactionsViewModel _vm = ActivatorUtilities.CreateInstance<TransactionsViewModel>(_serviceProvider, transactionType);
            // Only sale and purchase view models get OnSave and OnClose handlers; payment view
            // models get none.
            if (transactionType == CommonLib.TransactionType.Sale || transactionType == CommonLib.TransactionType.Purchase)
            {
                _vm.OnSave += TransactionsViewModel_OnSave;
                _vm.OnClose += TransactionsViewModel_OnClose;
            }
            return _vm;
        }

        private void TransactionsViewModel_OnClose(CommonLib.TransactionType transactionType, bool isPaymentIn)
        {
        }

        private void TransactionsViewModel_OnSave(CommonLib.TransactionType transactionType, bool isPaymentIn)
        {
        }

        /// <summary>
        /// A new command is created on every read, and each run recalculates all three totals.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand((obj) => { CalculateSum(); });
            }
        }
        public string CurrentPageTitle { get; set; } = "Dashboard";
        
        public UserEntity CurrentUser { get; set; } = new UserEntity { Username = "John Doe", Role = CommonLib.RoleEnum.Admin };

        public int PendingInvoices { get; set; }
        public int ActiveCustomers { get; set; }

        // Invoice List
        public ObservableCollection<Invoice> RecentInvoices { get; set; }

        // Time Period Filter
        public ObservableCollection<TimePeriodItem> TimePeriods { get; } = new()
        {
            new TimePeriodItem { Value = TimePeriod.Last7Days, Display = "Last 7 Days" },
            new TimePeriodItem { Value = TimePeriod.Last30Days, Display = "Last 30 Days" },
            new TimePeriodItem { Value = TimePeriod.ThisMonth, Display = "This Month" },
            new TimePeriodItem { Value = TimePeriod.ThisYear, Display = "This Year" }
        };

        /// <summary>
        /// Default period, used by the constructor's first CalculateSum.
        /// </summary>
        private TimePeriod _selectedTimePeriod = TimePeriod.Last30Days;
        public TimePeriod SelectedTimePeriod
        {
            get => _selectedTimePeriod;
            set
            {
                SetProperty(ref _selectedTimePeriod, value, nameof(SelectedTimePeriod));
                // Runs on every set, even when the value is unchanged, so reselecting a period
                // also refreshes the totals.
                CalculateSum();
            }
        }

        public ICommand NavigateToDashboardCommand { get; }
        public ICommand NavigateToInvoicesCommand { get; }
        public ICommand CreateInvoiceCommand { get; }
        public ICommand AddPartyCommand { get; }
        public ICommand ViewInvoiceCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand PaymentInCommand { get; }
        public ICommand PaymentOutCommand { get; }
        public ICommand AddNewProductCommand { get; }
        public enum TimePeriod
        {
            Last7Days,
            Last30Days,
            ThisMonth,
            ThisYear
        }

        public class TimePeriodItem
        {
            public TimePeriod Value { get; set; }
            public string Display { get; set; } = string.Empty;
        }
        public string CompanyName
        {
            get
            {
                return _companyName;
            }
            set
            {
                SetProperty(ref _companyName, value, nameof(CompanyName));
            }
        }
        /// <summary>
        /// Defaults to true, which stays in effect when settings.xml or its Dashboard node does not
        /// exist.
        /// </summary>
        private bool _dashBoardImage=true;
        public bool DashBoardImage
        {
            get { return _dashBoardImage; }
            set { SetProperty(ref _dashBoardImage, value, nameof(DashBoardImage));
                // Every set is persisted, including the one made while reading settings at
                // startup.
                SaveDashboardSetting(value);
            }
        }

        /// <summary>
        /// Updates or creates SystemFilePath\settings.xml so that it holds a Dashboard element with
        /// a single Show attribute.
        /// </summary>
        private void SaveDashboardSetting(bool value)
        {
            string filePath = CommonInfo.SystemFilePath + "\\settings.xml";

            XmlDocument doc = new XmlDocument();

            if (System.IO.File.Exists(filePath))
            {
                doc.Load(filePath);
            }
            else
            {
                // A missing file starts as an empty Settings root, so the Dashboard node is always
                // created under it.
                doc.LoadXml("<Settings></Settings>");
            }

            XmlNode root = doc.SelectSingleNode("//Settings");
            XmlNode dashboard = doc.SelectSingleNode("//Dashboard");

            if (dashboard == null)
            {
                dashboard = doc.CreateElement("Dashboard");
                root.AppendChild(dashboard);
            }

            XmlAttribute attr = doc.CreateAttribute("Show");
            attr.Value = value.ToString();  // true / false

            // All existing attributes are cleared first so that only Show remains; bool.ToString
            // writes "True" or "False".
            dashboard.Attributes.RemoveAll();
            dashboard.Attributes.Append(attr);

            doc.Save(filePath);
        }

        /// <summary>
        /// Reads the Show flag saved by SaveDashboardSetting and applies it through the
        /// DashBoardImage property.
        /// </summary>
        private void ReadDashboardSetting()
        {
            string filePath = CommonInfo.SystemFilePath + "\\settings.xml";

            // No settings file means nothing was saved yet, and the default true is kept.
            if (!System.IO.File.Exists(filePath))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);

            XmlNode dashboard = doc.SelectSingleNode("//Dashboard");

            if (dashboard != null)
            {
                // bool.Parse accepts "True" and "False" regardless of case, which matches what
                // SaveDashboardSetting writes.
                bool show = bool.Parse(dashboard.Attributes["Show"].Value);
                DashBoardImage = show;
            }
        }

        public bool ShowHeader
        {
            get { return _showHeader; }
            set { SetProperty(ref _showHeader, value, nameof(ShowHeader));}
        }
        public ICommand UploadImageCommand
        {
            get {
                if (_uploadImageCommand == null)
                {
                    _uploadImageCommand = new RelayCommand(this.UploadImage);
                }
                return _uploadImageCommand; 
            }
            set { SetProperty(ref _uploadImageCommand, value, nameof(UploadImageCommand)); }
        }
        /// <summary>
        /// The chosen file is copied to SystemFilePath\HomeImage.jpg, replacing any earlier copy,
        /// and then shown. A cancelled dialog changes nothing, and any exception is only logged.
        /// </summary>
        public void UploadImage(Object parameter)
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                Nullable<bool> result = dialog.ShowDialog();
                if (result == true)
                {
                    Filepath = dialog.FileName;
                    // The fixed name is what ConvertImage looks for at startup, so the uploaded
                    // image persists across runs.
                    FileName = "HomeImage.jpg";



                    string folderPath1 = CommonInfo.SystemFilePath;
                    string filePath1 = folderPath1 + "\\" + FileName;
                    if (System.IO.File.Exists(filePath1))
                    {
                        System.IO.File.Delete(filePath1);
                    }
                    // Possible because ConvertToBase64 reads the image into memory, so the
                    // displayed image does not keep HomeImage.jpg open.
                    System.IO.File.Copy(Filepath, filePath1, true);
                    string filePath = folderPath1 + "\\" + FileName;
                    Imagepathtodisplayxmal = ConvertToBase64(filePath);
                }
            }
            catch (Exception ex) {
                log.Error(ex.StackTrace);
            }
            
        }

        /// <summary>
        /// Shows the uploaded HomeImage.jpg when it exists, or else the bundled image in the
        /// application's base directory. Failures are logged, and the image stays unset.
        /// </summary>
        private void ConvertImage()
        {
            try
            {
                if (System.IO.File.Exists(CommonInfo.SystemFilePath + "\\HomeImage.jpg"))
                {
                    Imagepathtodisplayxmal = ConvertToBase64(CommonInfo.SystemFilePath + "\\HomeImage.jpg");
                }
                else
                {
                    string fileName = AppDomain.CurrentDomain.BaseDirectory + "_b2bservice.jpg";
                    Imagepathtodisplayxmal = ConvertToBase64(fileName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
            
        }

        /// <summary>
        /// Reads the whole file into memory and builds the BitmapImage from a MemoryStream. Once
        /// ReadAllBytes returns, the file is closed and can be replaced.
        /// </summary>
        private BitmapImage ConvertToBase64(string filePath)
        {
            // Encoding to Base64 and decoding it again gives back the same bytes, so the stream
            // holds exactly the file's contents.
            string data=System.Convert.ToBase64String(System.IO.File.ReadAllBytes(filePath)); 
            BitmapImage imageSource = new BitmapImage();
            imageSource.BeginInit();
            imageSource.StreamSource = new System.IO.MemoryStream( Convert.FromBase64String(data));
            imageSource.EndInit();

            return imageSource;
        }

        private void TransactionsViewModel_OnClose(CommonLib.TransactionType transactionType)
        {
        }

        private void TransactionsViewModel_OnSave(CommonLib.TransactionType transactionType)
        {

        }
        public BitmapImage Imagepathtodisplayxmal
        {
            get { return _imagepathtodisplayxmal; }
            set { SetProperty(ref _imagepathtodisplayxmal, value, nameof(Imagepathtodisplayxmal)); }
        }

        private TransactionsViewModel? _incomingTransactions;
        private ExpenseTransactionsViewModel? _expenseTransactions;

       
    }
}
