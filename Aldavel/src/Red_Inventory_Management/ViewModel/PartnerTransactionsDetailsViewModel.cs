/*
 * Builds and shows the ledger for one partner. GetList loads the partner's transaction heads for
 * the current date window and puts a synthetic opening-balance row first. That row combines the
 * partner's stored opening balance with the credit-invoice and payment total from before the
 * window. GetTransactionItemModel turns the list into display rows with a running Dr/Cr balance,
 * and GetPartyTransactionDetail works out the net outstanding amount, debit and credit totals and
 * their labels. Print and Send render those rows into an HTML template chosen from the XML
 * settings file, convert it to PDF, then open the file or send it over WhatsApp. Details opens an
 * editor for one row, picking the view model by transaction type and store type, and saves come
 * back through ETVM_OnSave.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using Dapper;
using DataLayer;
using EntityLayer;
using Html2Pdf;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using Aldavel.Model.ViewModelBase;
using Aldavel.Service;
using Aldavel.ViewModel.Lists;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The inherited List holds the ledger rows. After every GetList its first element is the
    /// opening-balance row, which is why Send, Print and GetPaymetItemModel read the partner from
    /// List.FirstOrDefault().
    /// </summary>
    public class PartnerTransactionsDetailsViewModel : ListDetailModel<TransactionHeadListEntity>
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Chooses GetCustomer over GetParty in GetPartyTransactionDetail. It is also passed to
        /// every ListHead call, together with _isDealer and _accountType.
        /// </summary>
        private bool _isCustomer;
        private bool _isDealer;
        /// <summary>
        /// Holds the date window for the ledger. Its FromDate also marks where the carried-forward
        /// total in GetPreviousPendingAmount ends.
        /// </summary>
        private SortData _sortData;
        private AccountType _accountType;
        private ICommonFuncDI _commonFuncDI;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;
        private readonly IServiceProvider _serviceProvider;
        private ICommand _detailsCommand;
        private ICommand _sendCommand;
        private readonly GSTRAPI.IFileConfigGst _fileConfigGst;
        private readonly IFileConfig _fileConfig;
        private TransactionType _transactionType;
        /// <summary>
        /// Key for every partner and transaction lookup in this class.
        /// </summary>
        private string _partnerId;
        private decimal _totalTransactions;
        decimal? _openingBalance;
        private string _openingBalanceText;
        private decimal _totalDebit;
        private decimal _totalCredit;
        private string _partyName;
        private string _mobileNumber;
        private List<TransactionItemModel> _transactionItemModels;
        /// <summary>
        /// Description given to the synthetic first row. Every method finds that row by comparing
        /// Head.Description with this text, so any real transaction with the same description is
        /// handled the same way.
        /// </summary>
        private const string OPENING_BALANCE = "Opening Balance";
        /// <summary>
        /// When false, GetTransactionItemModel drops earlier rows each time the running balance
        /// returns to zero.
        /// </summary>
        public bool _isFullRecords;
        /// <summary>
        /// When true, FilterTransactions cuts the display rows down to the most recent ones.
        /// </summary>
        public bool _isLast20Transactions;
        public bool _filterRecords;
        private bool _visiblePrintButton;
        private string _totalTransactionsText = "";
        /// <summary>
        /// Template folder name read by ReadVisibilityForPrint. GenerateTransactionReceipt refuses
        /// to render while it is empty.
        /// </summary>
        private string _selectedTemplate;
        private decimal _previousPayment;

        /// <summary>
        /// Chained through this() by the public constructor.
        /// </summary>
        private PartnerTransactionsDetailsViewModel()
        {
        }
        /// <summary>
        /// Stores the services and loads the ledger at once through RefreshList. After that it
        /// creates _commonFuncDI and reads the print settings. Any exception is logged and not
        /// rethrown, so a failed load leaves a partly filled object. The last two assignments sit
        /// outside the try so they happen even then.
        /// </summary>
        public PartnerTransactionsDetailsViewModel(
           IManagePartners managePartner,
           IManageCompanyInformation manageCompanyInformation,
           IManageProducts manageProducts,
           IManageTransactions manageTransactions,
           IManageLogin manageLogin,
           IManageTransactionSetting manageTransactionSetting,
           IManageBatchNumbers manageBatchNumbers,
           IServiceProvider serviceProvider,
           string partnerId, bool isCustomer, bool isDealer, SortData sortData, AccountType accountType, PeopleType peopleType = default) : this()
        {
            try
            {
                _partnerId = partnerId;
                _isCustomer = isCustomer;
                _isDealer = isDealer;
                _sortData = sortData;
                _accountType = accountType;

                _fileConfigGst = new GSTRAPI.FileConfigGst();
                _fileConfig = new FileConfig();
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageLogin = manageLogin;
                _serviceProvider = serviceProvider;
                // Must be set before RefreshList, because the totals and labels in
                // GetPartyTransactionDetail branch on PeopleType.
                PeopleType = peopleType;
                RefreshList(null);
                VisiblePrintButton = true;
                _commonFuncDI = new CommonFuncDI();
                // Has to follow the creation of _commonFuncDI, which it uses. It sets
                // _selectedTemplate and the Show* flags that Print and Send depend on.
                ReadVisibilityForPrint();
            }
            catch (Exception ex)
            {
                log.Error("PartnerTransactionsDetailsViewModel-PartnerTransactionsDetailsViewModel", ex);
            }
            _manageLogin = manageLogin;
            _manageTransactionSetting = manageTransactionSetting;
        }
        /// <summary>
        /// Client gives Dr/Cr labels and classifies rows with IsDebit/IsCredit. Any other value
        /// splits rows into Income versus everything else.
        /// </summary>
        public PeopleType PeopleType { get; set; }
        /// <summary>
        /// True for document types that have line items; Details opens these in a transaction
        /// editor. Every other type, such as Payment, Expense or Income, goes to the party payment
        /// editor.
        /// </summary>
        private static bool IsGridMode(TransactionHeadListEntity Item)
        {
            return Item.Head.TransactionType == TransactionType.Sale ||
                Item.Head.TransactionType == TransactionType.PurchaseReturn ||
                Item.Head.TransactionType == TransactionType.Purchase ||
                Item.Head.TransactionType == TransactionType.SaleReturn ||
                Item.Head.TransactionType == TransactionType.DeliveryChallan ||
                Item.Head.TransactionType == TransactionType.DebitNote ||
                Item.Head.TransactionType == TransactionType.CreditNote ||
                Item.Head.TransactionType == TransactionType.PerformaInvoice ||
                Item.Head.TransactionType == TransactionType.PurchaseOrder ||
                Item.Head.TransactionType == TransactionType.Quotation ||
                Item.Head.TransactionType == TransactionType.BillOfMaterial;
        }

        /// <summary>
        /// Created on first read and always executable. The parameter is either a
        /// TransactionItemModel grid row or null, in which case the current SelectedItem is used.
        /// </summary>
        public ICommand DetailsCommand
        {
            get
            {
                try
                {
                    if (_detailsCommand == null)
                    {
                        _detailsCommand = new RelayCommand(Details, b =>
                        {
                            return true;
                        });
                    }
                }
                catch (Exception ex)
                {
                    log.Error("PartnerTransactionsViewModel-DetailsCommand", ex);
                }
                return _detailsCommand;
            }
        }
        /// <summary>
        /// Created on first read and always executable; runs Send.
        /// </summary>
        public ICommand SendCommand
        {
            get
            {
                try
                {
                    if (_sendCommand == null)
                    {
                        _sendCommand = new RelayCommand(Send, b =>
                        {
                            return true;
                        });
                    }
                }
                catch (Exception ex)
                {
                    log.Error("PartnerTransactionsViewModel-SendCommand", ex);
                }
                return _sendCommand;
            }
        }
        /// <summary>
        /// Builds the same ledger PDF as Print and sends it as a WhatsApp document template to the
        /// partner's phone. It stops with an error notice when the PDF fails or the phone is blank.
        /// Errors raised before the background send are logged only.
        /// </summary>
        private void Send(object obj)
        {
            try
            {
                UiServices.SetBusyState();
                Stopwatch sWatch = new Stopwatch();
                sWatch.Start();

                string pdfPath = null;

                // The first row is the opening-balance row, whose Partner comes from GetCustomer
                // in GetList.
                var customerName = List?.FirstOrDefault()?.Partner.Name;
                var phoneNumber = List?.FirstOrDefault()?.Partner.Phone;
                // For example, a cleaned name "Ram Traders" becomes "Ram Traders_Ledger", and the
                // next two lines turn it into "RamTraders_Ledger".
                var filename = _commonFuncDI.ReplaceInvalidCharForFileName(customerName) + "_Ledger";
                filename = filename.Replace(":", "");
                filename = filename.Replace(" ", "");
                string htmlPath = GenerateTransactionReceipt(filename);
                // Nothing is sent when the PDF could not be written.
                if (!GeneratePDF(htmlPath))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Unable to create PDF of this ledger.");
                    return;
                }
                // GeneratePDF writes the PDF next to the HTML file with only the extension
                // changed, so this rebuilds the same path.
                pdfPath = System.IO.Path.ChangeExtension(htmlPath, ".pdf");

                sWatch.Start();
                log.Info("Time taken for converting pdf from html - " + sWatch.ElapsedMilliseconds);
                // Fixed body parameters and the template name "report" are passed unchanged to the
                // WhatsApp service.
                var bodyParameters = new List<string>() { "ALDAVEL", "Device", "Ledger" };
                var templateName = "report";
                if (bodyParameters != null && bodyParameters.Count > 0)
                {
                    var parameters = bodyParameters.Select(p => new { type = "text", text = p }).ToList();
                }

                var partnerName = customerName;
                WhatsappSender.WhatsAppServiceUsingMeta whatsAppServiceUsingMeta = new WhatsappSender.WhatsAppServiceUsingMeta();
                // The phone check runs after the PDF is written, so a blank number still leaves
                // the files in the Temp folder.
                if (string.IsNullOrEmpty(phoneNumber)) { NotificationProvider.Error(Common.CommonInfo.Caption, "Mobile number is blank of this party."); return; }
                // The send runs in the background. The notice is shown once it completes, and a
                // failure is logged and reported instead.
                Task.Run(async () =>
                {
                    return await whatsAppServiceUsingMeta.SendWhatsAppDocumentTemplateAsync(phoneNumber, pdfPath, bodyParameters, templateName);
                }).ContinueWith(t =>
                {
                    // IsFaulted is tested first, so t.Result is only read on a completed task and
                    // does not rethrow. The continuation runs on the captured UI synchronization
                    // context, so the notifications are raised on the thread that invoked the
                    // command.
                    if (t.IsFaulted || !t.Result)
                    {
                        log.Error("Ledger not sent to " + phoneNumber, t.Exception);
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Ledger could not be sent to " + partnerName + "(" + phoneNumber + ")");
                    }
                    else
                    {
                        NotificationProvider.Info(Common.CommonInfo.Caption, "Ledger sent to " + partnerName + "(" + phoneNumber + ")");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " , Stack Track : " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Opens the editor for one ledger row. With a grid row it reloads the head by HeadId and
        /// its party and makes that the SelectedItem. Without one, SelectedItem must already be
        /// set. The editor works on a clone, so the list item is untouched until a save.
        /// </summary>
        private void Details(object parameter)
        {
            try
            {
                UiServices.SetBusyState();
                if (parameter != null)
                {
                    var transactionItemModel = (TransactionItemModel)parameter;
                    var head = _manageTransactions.GetHeadWithId(transactionItemModel.HeadId);
                    var partyDetail = _managePartner.GetParty(head.PartnerId);
                    var item = new TransactionHeadListEntity()
                    {
                        Head = head,
                        Partner = partyDetail.FirstOrDefault(),
                        PartyName = head.PartyName,
                        Amount = head.TotalPrice,
                        Payment = head.TotalPrice,
                    };
                    SelectedItem = item;
                }
                // Remembered so that ETVM_OnSave can raise OnSave with the type of the row that
                // was opened.
                _transactionType = SelectedItem.Head.TransactionType;
                log.Debug($"Edit {ItemName} button");
                var Item = new TransactionHeadListEntity();
                EntityCloner.CloneProperties(SelectedItem, Item);
                EditItemModel<TransactionHeadListEntity> ETVM;
                if (IsGridMode(Item))
                {
                    // The store type string is compared with enum descriptions. Mandi stores get
                    // the mandi editor, and medical and all other stores get
                    // EditTransactionViewModel.
                    if (Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                    {
                        // ActivatorUtilities matches the four supplied arguments to constructor
                        // parameters and resolves the rest from _serviceProvider.
                        ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider,
                            new object[] { Item, false, ItemName, Item.Head.TransactionType });
                    }
                    else if (Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                    {
                        ETVM = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.Tables.Edit.EditTransactionMandiViewModel>(_serviceProvider,
                            new object[] { Item, false, ItemName, Item.Head.TransactionType });
                    }
                    else
                    {
                        ETVM = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(_serviceProvider,
                            new object[] { Item, false, ItemName, Item.Head.TransactionType });
                    }
                }
                else
                {
                    ETVM = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.EditPartyPaymentTransactionViewModel>(_serviceProvider,
                        new object[] { Item, false, ItemName, Item.Head.TransactionType });
                    ETVM.WindowState = System.Windows.WindowState.Normal;
                }
                EditItemView(parameter, Item, ETVM);
            }
            catch (Exception ex)
            {
                var st = new StackTrace(ex, true);
                // Get the top stack frame
                var frame = st.GetFrame(0);
                // Get the line number from the stack frame
                var line = frame.GetFileLineNumber();
                // The exception is logged and the user is asked to restart; the edit window is not
                // shown.
                log.Error("TransactionsViewModel-EditItem", ex);
                NotificationProvider.Error("Error", "Please restart the application.");
            }
        }
        /// <summary>
        /// Binds the editor to a new window and subscribes ETVM_OnSave. Show, unlike the ShowDialog
        /// used in OpenSetting, returns without waiting for the window to close. Saves made later
        /// in the window therefore reach this class through the OnSave event.
        /// </summary>
        private void EditItemView(object parameter, TransactionHeadListEntity Item, EditItemModel<TransactionHeadListEntity> ETVM)
        {
            EditItemWindow ETView = new EditItemWindow();
            ETView.DataContext = ETVM;
            ETVM.OnSave += ETVM_OnSave;
            ETView.Show();
            // When SaveEdit is already set, the list is reloaded and the row with the same Head.Id
            // is selected again.
            if (ETVM.SaveEdit)
            {
                Item = ETVM.Item;
                NotificationProvider.Info("Transaction saved", string.Format("Id: {0}\nDate: {1}\nPartner name: {2}", Item.Head.Id, Item.Head.Date.ToString("d"), Item.Partner?.Name));
                RefreshList(parameter);
                foreach (var item in List)
                {
                    if (Item.Head.Id == item.Head.Id)
                    {
                        SelectedItem = item;
                    }
                }
            }
        }
        /// <summary>
        /// Raised after an editor save with the transaction type stored by Details.
        /// </summary>
        public event SaveDlg OnSave;
        public delegate void SaveDlg(TransactionType transactionType);
        /// <summary>
        /// Handles a save from the editor. It shows the receipt number, date and amount, reselects
        /// the matching row by Head.Id if the current List already holds it, and then raises
        /// OnSave. List is not reloaded here.
        /// </summary>
        private void ETVM_OnSave(TransactionHeadListEntity Item)
        {
            // The "#.##" format drops trailing zeros and shows at most two decimals: 1234.567
            // becomes "1234.57", and 0 becomes an empty string.
            NotificationProvider.Info("Transaction added", string.Format("Invoice Number: {0}\nDate: {1}\nAmount: {2}", Item.Head.ReceiptNumber, Item.Head.Date.ToString("d"), Item.Head.TotalPrice.ToString("#.##")));
            if (List != null)
            {
                foreach (var item in List)
                {
                    if (Item.Head.Id == item.Head.Id)
                    {
                        SelectedItem = item;
                    }
                }
            }
            if (OnSave != null)
            {
                OnSave(_transactionType);
            }
        }

        /// <summary>
        /// Net outstanding amount, stored as an absolute value after each refresh. Its direction is
        /// carried by TotalTransactionsText and the returned ReceivePayType.
        /// </summary>
        public decimal TotalTransactions
        {
            get { return _totalTransactions; }
            set
            {
                SetProperty(ref _totalTransactions, value, nameof(TotalTransactions));
            }
        }
        /// <summary>
        /// Signed and rounded to two decimals: positive for a receivable opening balance, negative
        /// for a payable one.
        /// </summary>
        public decimal? OpeningBalance
        {
            get { return _openingBalance; }
            set
            {
                SetProperty(ref _openingBalance, value, nameof(OpeningBalance));
            }
        }
        /// <summary>
        /// Holds the ReceivePay description in brackets. It is only assigned when the opening
        /// balance is non-zero.
        /// </summary>
        public string OpeningBalanceText
        {
            get { return _openingBalanceText; }
            set
            {
                SetProperty(ref _openingBalanceText, value, nameof(OpeningBalanceText));
            }
        }
        /// <summary>
        /// Sum of absolute row values that GetPartyTransactionDetail classifies as debit, including
        /// the opening row when the partner is Receive.
        /// </summary>
        public decimal TotalDebit
        {
            get { return _totalDebit; }
            set
            {
                SetProperty(ref _totalDebit, value, nameof(TotalDebit));
            }
        }
        /// <summary>
        /// Sum of absolute row values classified as credit, including the opening row when the
        /// partner is Pay.
        /// </summary>
        public decimal TotalCredit
        {
            get { return _totalCredit; }
            set
            {
                SetProperty(ref _totalCredit, value, nameof(TotalCredit));
            }
        }
        public string PartyName
        {
            get { return _partyName; }
            set
            {
                SetProperty(ref _partyName, value, nameof(PartyName));
            }
        }
        public string MobileNumber
        {
            get { return _mobileNumber; }
            set
            {
                SetProperty(ref _mobileNumber, value, nameof(MobileNumber));
            }
        }
        /// <summary>
        /// Ignores the parameter and reloads the whole ledger for _partnerId.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            GetPartyTransactionDetail(_partnerId);
        }
        /// <summary>
        /// Reloads the list, then fills the partner header, net total and debit/credit totals. It
        /// returns the absolute net total with its direction. The partner must exist; if lookups
        /// return nothing, the resulting exception is caught, logged, and (0, Receive) is returned
        /// with the properties left partly updated.
        /// </summary>
        public (decimal totalTransactions, ReceivePayType receivePayType) GetPartyTransactionDetail(string partyId)
        {
            try
            {
                var receivePayType = ReceivePayType.Receive;
                log.Debug("Refresh list: Partner transaction summary details");
                _previousPayment = 0;
                // Rebuilds List, with the opening row first, before any totals are summed from it.
                GetList();
                var partnerDetail = new List<PartnerEntity>();
                if (_isCustomer)
                {
                    partnerDetail = _managePartner.GetCustomer(_partnerId);
                }
                else
                {
                    partnerDetail = _managePartner.GetParty(_partnerId);
                }
                // Sign for the stored opening balance. Pay gives -1 and Receive gives +1; with no
                // ReceivePay, customers get +1 and others -1. For example, 500 with Pay becomes
                // -500.00.
                var operator1 = 1;
                if ((partnerDetail.FirstOrDefault()).ReceivePay != null)
                {
                    if ((partnerDetail.FirstOrDefault()).ReceivePay == ReceivePayType.Pay) operator1 = -1;
                    else operator1 = 1;

                }
                else if ((partnerDetail.FirstOrDefault()).Customer) operator1 = 1;
                else operator1 = -1;
                OpeningBalance = Math.Round(operator1 * ((partnerDetail.FirstOrDefault()).OpeningBalance ?? 0), 2);
                if (Math.Abs(OpeningBalance ?? 0) > 0)
                {
                    if ((partnerDetail.FirstOrDefault()).ReceivePay != null)
                    {
                        OpeningBalanceText = "(" + CommonFunc.GetEnumDescription((partnerDetail.FirstOrDefault()).ReceivePay) + ")";
                    }
                    else if ((partnerDetail.FirstOrDefault()).Customer) OpeningBalanceText = "(" + CommonFunc.GetEnumDescription(ReceivePayType.Receive) + ")";
                    else OpeningBalanceText = "(" + CommonFunc.GetEnumDescription(ReceivePayType.Pay) + ")";
                }
                PartyName = (partnerDetail.FirstOrDefault()).Name;
                MobileNumber = (partnerDetail.FirstOrDefault()).Phone;
                TotalTransactions = 0;
                // Net total: credit invoices of the listed types add ListVariable and payments add
                // Payment. Cash invoices and other types are skipped. For example, a credit Sale
                // with ListVariable 1000 and a Payment with Payment -400 give 600.
                foreach (var item in List)
                {
                    if (item.Head.TransactionType == TransactionType.Sale
                        || item.Head.TransactionType == TransactionType.Purchase
                        || item.Head.TransactionType == TransactionType.Expense
                        || item.Head.TransactionType == TransactionType.CreditNote
                        || item.Head.TransactionType == TransactionType.DebitNote
                        || item.Head.TransactionType == TransactionType.DeliveryChallan
                        || item.Head.TransactionType == TransactionType.SaleReturn
                        || item.Head.TransactionType == TransactionType.PurchaseReturn
                        || item.Head.TransactionType == TransactionType.Income)
                    {
                        if (item.Head.InvoiceType == InvoiceType.Credit)
                        {
                            TotalTransactions += item.ListVariable;
                        }
                    }
                    else if (item.Head.TransactionType == TransactionType.Payment)
                    {
                        TotalTransactions += item.Payment ?? 0;
                    }
                }

                // A negative net total means paying and a non-negative one means receiving. Client
                // partners get Dr/Cr wording and others get Paid/Received wording.
                if (TotalTransactions < 0)
                {
                    if (PeopleType == PeopleType.Client)
                    {
                        TotalTransactionsText = "Need to Pay (Cr).";
                        receivePayType = ReceivePayType.Pay;
                    }
                    else
                    {
                        TotalTransactionsText = "Total Paid.";
                        receivePayType = ReceivePayType.Pay;
                    }
                }
                else
                {
                    if (PeopleType == PeopleType.Client)
                    {
                        TotalTransactionsText = "Need to Receive (Dr).";
                        receivePayType = ReceivePayType.Receive;
                    }
                    else
                    {
                        TotalTransactionsText = "Total Received.";
                        receivePayType = ReceivePayType.Receive;
                    }
                }
                // The opening row goes to debit for Receive partners and to credit for Pay
                // partners. Otherwise it falls through to the ordinary rules. Under Client, a row
                // that IsDebit and IsCredit both reject adds to neither total.
                TotalDebit = 0; TotalCredit = 0;
                foreach (var item in List)
                {
                    if (item.Head.Description == OPENING_BALANCE) 
                    {
                        if((partnerDetail.FirstOrDefault()).ReceivePay ==  ReceivePayType.Receive)
                        {
                            TotalDebit += Math.Abs(item.ListVariable);
                            continue;
                        }
                    }
                    if (item.Head.Description == OPENING_BALANCE)
                    {
                        if ((partnerDetail.FirstOrDefault()).ReceivePay == ReceivePayType.Pay)
                        {
                            TotalCredit += Math.Abs(item.ListVariable);
                            continue;
                        }
                    }
                    if (PeopleType == PeopleType.Client)
                    {
                        if (IsDebit(item))  TotalDebit += Math.Abs(item.ListVariable);
                        if (IsCredit(item))  TotalCredit += Math.Abs(item.ListVariable);
                    }
                    else
                    {
                        // For non-client partners, only Income counts as debit. Every other row,
                        // including an opening row without ReceivePay, counts as credit.
                        if (item.Head.TransactionType == TransactionType.Income)
                            TotalDebit += Math.Abs(item.ListVariable);
                        else
                            TotalCredit += Math.Abs(item.ListVariable);
                    }
                }
                
                // The sign is dropped here; receivePayType already records the direction.
                TotalTransactions = Math.Abs(TotalTransactions);
                return (TotalTransactions, receivePayType);
            }
            catch (Exception ex)
            {
                log.Error("PartnerTransactionsDetailsViewModel-RefreshList", ex);
                return (0, ReceivePayType.Receive);
            }
        }

        /// <summary>
        /// Grid rows built by GetTransactionItemModel, replaced on every GetList.
        /// </summary>
        public List<TransactionItemModel> TransactionItemModels
        {
            get { return _transactionItemModels; }
            set
            {
                SetProperty(ref _transactionItemModels, value, nameof(TransactionItemModels));
            }
        }

        /// <summary>
        /// Loads the heads in the window, computes the carried-forward total from before FromDate,
        /// sorts by date and inserts the opening row at index 0. It then assigns List and rebuilds
        /// the grid rows. The insert comes after sorting so the opening row stays first whatever
        /// its date.
        /// </summary>
        private void GetList()
        {
            _previousPayment = 0;
            var list = new List<TransactionHeadListEntity>();
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
            {
                list = _manageTransactions.ListHead(_partnerId, _isCustomer, _isDealer, _accountType, _sortData);
            }
            else
            {
                list = _manageTransactions.ListHead(_partnerId, _isCustomer, _isDealer, _accountType, _sortData);
            }
            List<TransactionHeadListEntity> prePendinglist = null;
            prePendinglist = GetPreviousPendingAmount();
            // Returns 0 when GetPreviousPendingAmount returns null, that is, when nothing lies
            // before the window.
            decimal previousAmount = GetTotalTransactionSum(prePendinglist);
            var partnerDetail = _managePartner.GetCustomer(_partnerId);
            decimal openingBalance = 0;
            // Only Receive keeps the balance positive; Pay and a missing ReceivePay both negate
            // it. For example, an opening balance of 300 with Pay and a previous amount of 1000
            // give the opening row ListVariable 700.
            if ((partnerDetail.FirstOrDefault()).ReceivePay == ReceivePayType.Receive)
            {
                openingBalance = Math.Round((partnerDetail.FirstOrDefault()).OpeningBalance ?? 0, 2);
            }
            else
            {
                openingBalance = Math.Round(-((partnerDetail.FirstOrDefault()).OpeningBalance ?? 0), 2);
            }
            // OrderBy is stable, so rows with the same date keep the order ListHead returned.
            list = (list.OrderBy(x => x.Head.Date)).ToList();
            var items = list;
            var tranHeadListEntity = new TransactionHeadListEntity
            {
                Head = new TransactionHeadEntity { Date = partnerDetail.FirstOrDefault().CreatedTime ?? Common.CommonInfo.FirstTransactionDate.GetValueOrDefault(), Description = OPENING_BALANCE },
                Partner = partnerDetail.FirstOrDefault(),
                ListVariable = openingBalance + previousAmount
            };
            // items and list refer to the same List object, so this insert is what List receives
            // below.
            items.Insert(0, tranHeadListEntity);
            List = list;
            TransactionItemModels = GetTransactionItemModel();
        }
        /// <summary>
        /// Same rule as the net total in GetPartyTransactionDetail, except that Income is not
        /// counted. A null list gives 0.
        /// </summary>
        private decimal GetTotalTransactionSum(List<TransactionHeadListEntity> list)
        {
            if (list == null) return 0;
            decimal amount = 0;
            foreach (var item in list)
            {
                if (item.Head.TransactionType == TransactionType.Sale
                    || item.Head.TransactionType == TransactionType.Purchase
                    || item.Head.TransactionType == TransactionType.Expense
                    || item.Head.TransactionType == TransactionType.CreditNote
                    || item.Head.TransactionType == TransactionType.DebitNote
                    || item.Head.TransactionType == TransactionType.DeliveryChallan
                    || item.Head.TransactionType == TransactionType.SaleReturn
                    || item.Head.TransactionType == TransactionType.PurchaseReturn)
                {
                    if (item.Head.InvoiceType == InvoiceType.Credit)
                    {
                        amount += item.ListVariable;
                    }
                }
                else if (item.Head.TransactionType == TransactionType.Payment)
                {
                    amount += item.Payment ?? 0;
                }
            }
            return amount;
        }

        /// <summary>
        /// Lists the partner's heads from DateTime.MinValue up to the window's FromDate. It returns
        /// null when the window already starts at the first transaction date, or when FromDate is
        /// itself MinValue.
        /// </summary>
        private List<TransactionHeadListEntity> GetPreviousPendingAmount()
        {
            if (_sortData.FromDate == Common.CommonInfo.FirstTransactionDate)
            {
                return null;
            }
            // The sort order does not affect the result, because the caller only sums these rows.
            SortData preSortData = new SortData("Name", System.ComponentModel.ListSortDirection.Ascending);
            preSortData.ToDate = _sortData.FromDate;
            preSortData.FromDate = DateTime.MinValue;
            if (preSortData.FromDate == preSortData.ToDate)
            {
                return null;
            }
            List<TransactionHeadListEntity> list;
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
            {
                list = _manageTransactions.ListHead(_partnerId, _isCustomer, _isDealer, _accountType, preSortData);
            }
            else
            {
                list = _manageTransactions.ListHead(_partnerId, _isCustomer, _isDealer, _accountType, preSortData);
            }
            return list;
        }

        /// <summary>
        /// Setting this reloads the ledger on every set, after the change notification.
        /// </summary>
        public bool IsFullRecords
        {
            get { return _isFullRecords; }
            set
            {
                SetProperty(ref _isFullRecords, value, nameof(IsFullRecords));
                GetList();
            }
        }
        /// <summary>
        /// Setting this reloads the ledger so FilterTransactions applies the new choice.
        /// </summary>
        public bool IsLast20Transactions
        {
            get { return _isLast20Transactions; }
            set
            {
                SetProperty(ref _isLast20Transactions, value, nameof(IsLast20Transactions));
                GetList();
            }
        }
        /// <summary>
        /// Setting this reloads the ledger after the change notification.
        /// </summary>
        public bool FilterRecords
        {
            get { return _filterRecords; }
            set
            {
                SetProperty(ref _filterRecords, value, nameof(FilterRecords));
                GetList();
            }
        }
        public bool VisiblePrintButton
        {
            get { return _visiblePrintButton; }
            set
            {
                SetProperty(ref _visiblePrintButton, value, nameof(VisiblePrintButton));
            }
        }
        public string TotalTransactionsText
        {
            get { return _totalTransactionsText; }
            set
            {
                SetProperty(ref _totalTransactionsText, value, nameof(TotalTransactionsText));
            }
        }
        /// <summary>
        /// Column captions read by DefaultText from the Sale node of the settings file and passed
        /// into the receipt model.
        /// </summary>
        public string WorkOrderNumberText { get; private set; }
        public string ReferenceText { get; private set; }
        public string ShipToNameText { get; private set; }
        public string ShipToAddressText { get; private set; }
        public string VehicleNumberText { get; private set; }
        /// <summary>
        /// Visibility flags read by ReadVisibilityForPrint from the Payment node.
        /// </summary>
        public bool ShowWorkOrderNumber { get; private set; }
        public bool ShowReference { get; private set; }
        public bool ShowShipToName { get; private set; }
        public bool ShowShipToAddress { get; private set; }
        /// <summary>
        /// Window size used by FilterTransactions.
        /// </summary>
        private const int NumberOfLastTransactions = 20;
        /// <summary>
        /// Returns without change when the store's settings file does not exist.
        /// </summary>
        private void ReadVisibility()
        {
            var str = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);

            if (!System.IO.File.Exists(str))
            {
                return;
            }
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(str);
            var node = xmlDoc.SelectSingleNode("//PartyPaymentEdit");
            _commonFuncDI.ReadeAttr(node, "ShowAccountType");
            var attribute = _commonFuncDI.ReadeAttrAsStr(node, "ShowAccountType", "value");
            if (attribute == null) attribute = AccountType.NonGST.ToString();
        }
        /// <summary>
        /// Opens the print settings for Payment as a modal, topmost dialog. Print rereads the
        /// settings, so changes take effect on the next Print.
        /// </summary>
        protected override void OpenSetting(object parameter)
        {
            SettingPartyPrintViewModel SPPVM = ActivatorUtilities.CreateInstance<SettingPartyPrintViewModel>(_serviceProvider,
                        new object[] { true, "PrintSetting", TransactionType.Payment });
            SPPVM.WindowState = System.Windows.WindowState.Normal;
            EditItemWindow SView = new EditItemWindow();
            SView.DataContext = SPPVM;
            Aldavel.ViewModel.CommonAldavel.TopMostWindow(SView);
            SView.ShowDialog();
        }
        /// <summary>
        /// Rereads the print settings, renders the ledger HTML and converts it. It opens the PDF on
        /// success and otherwise opens the HTML file.
        /// </summary>
        protected override void Print(object parameter)
        {
            UiServices.SetBusyState();
            var filename = _commonFuncDI.ReplaceInvalidCharForFileName(List?.FirstOrDefault()?.Partner.Name) + "_Ledger";
            ReadVisibilityForPrint();
            filename = filename.Replace(":", "");
            filename = filename.Replace(" ", "");
            string htmlPath = GenerateTransactionReceipt(filename);
            if (GeneratePDF(htmlPath))
            {
                GetGenerateHtmlObject().OpenFile(System.IO.Path.ChangeExtension(htmlPath, ".pdf"));
            }
            else
            {
                GetGenerateHtmlObject().OpenFile(htmlPath);
            }
        }
        /// <summary>
        /// A new generator is built on each call from the injected services.
        /// </summary>
        private Aldavel.ViewModel.GenerateHtml GetGenerateHtmlObject()
        {
            return new Aldavel.ViewModel.GenerateHtml(_commonFuncDI, _manageTransactions, _managePartner, _manageTransactionSetting);
        }
        /// <summary>
        /// Writes the PDF beside the HTML with the same base name and returns the converter's
        /// success flag.
        /// </summary>
        private bool GeneratePDF(string htmlPath)
        {
            HtmlToPDFUsingChromeHeadLess htmlToPDFUsingChromeHeadLess = new HtmlToPDFUsingChromeHeadLess();
            return htmlToPDFUsingChromeHeadLess.ConvertHtmlToPDF(htmlPath, System.IO.Path.ChangeExtension(htmlPath, ".pdf"));
        }
        /// <summary>
        /// Reads the template name and visibility flags from the Payment node of the settings file,
        /// then the captions through DefaultText. When the file is missing, the earlier values
        /// stay. "Sample3" is passed as the default template name.
        /// </summary>
        private void ReadVisibilityForPrint()
        {
            var str = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);

            if (!System.IO.File.Exists(str))
            {
                return;
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(str);
            var nodeName = _commonFuncDI.GetNodeName(TransactionType.Payment);
            var node = xmlDoc.SelectSingleNode("//" + nodeName);

            var defaultTemplate = "Sample3";
            string TemplateFolderName = null;
            TemplateFolderName = _commonFuncDI.GetTemplateFolderName(TransactionType.Payment);

            _selectedTemplate = _commonFuncDI.ReadeAttrAsStr(node, TemplateFolderName, "value", defaultTemplate);
            ShowReference = _commonFuncDI.ReadAttr<bool>(node, "ShowReferenceNumber", "visibility");
            ShowWorkOrderNumber = _commonFuncDI.ReadAttr<bool>(node, "ShowWorkOrderNumber", "visibility");
            ShowShipToName = _commonFuncDI.ReadAttr<bool>(node, "ShowShippedToName", "visibility");
            ShowShipToAddress = _commonFuncDI.ReadAttr<bool>(node, "ShowShippedToAddress", "visibility");
            DefaultText();
        }
        /// <summary>
        /// Reads caption texts from the Sale node, passing built-in defaults such as "Reference".
        /// The vehicle caption is always fixed.
        /// </summary>
        private void DefaultText()
        {
            var str = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);

            if (!System.IO.File.Exists(str))
            {
                return;
            }

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(str);
            var nodeName = _commonFuncDI.GetNodeName(TransactionType.Sale);
            var node = xmlDoc.SelectSingleNode("//" + nodeName);
            WorkOrderNumberText = _commonFuncDI.ReadeAttrAsStr(node, "ShowWorkOrderNumber", "value", "Work Order Number");
            ReferenceText = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "value", "Reference");
            ShipToNameText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToName", "value", "Ship to Name");
            ShipToAddressText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToAddress", "value", "Ship to Address");
            VehicleNumberText = "Vehicle Number";
        }
        /// <summary>
        /// Builds the rows fresh instead of reusing TransactionItemModels, fills the template into
        /// an HTML file under SystemFilePath\Temp and copies the sample1 template files next to it.
        /// It returns the HTML path, or null when no template is selected. The Temp folder is
        /// created before the template check.
        /// </summary>
        private string GenerateTransactionReceipt(string fileName)
        {
            var products = GetTransactionItemModel();
            var TransactionReceiptGenerator = new TransactionReceiptGenerator();
            var transactionPaymentDetail = GetPaymetItemModel(products);
            var receiptPath = Common.CommonInfo.SystemFilePath;
            receiptPath = System.IO.Path.Combine(receiptPath, "Temp");
            if (!System.IO.Directory.Exists(receiptPath))
            {
                System.IO.Directory.CreateDirectory(receiptPath);
            }
            if (string.IsNullOrEmpty(_selectedTemplate))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please select template first.");
                return null;
            }

            // For example, fileName "Partner_Ledger" gives Temp\Partner_Ledger.html under
            // SystemFilePath.
            receiptPath = receiptPath + "\\" + fileName + ".html";
            var htmlTemplateName = System.AppDomain.CurrentDomain.BaseDirectory + @"Templates//TransactionTemplates//" + _selectedTemplate + "//invoice.html";
            TransactionReceiptGenerator.GenerateTransactionReceipt(htmlTemplateName, receiptPath, transactionPaymentDetail);
            CommonLib.CommonFunc.CopyTemplateFiles(receiptPath, @"Templates//TransactionTemplates//sample1");
            return receiptPath;
        }
        /// <summary>
        /// Fills the receipt model from the first row's partner, which must be non-null, the store
        /// settings and the current totals. DueText says "will Receive" for a positive rounded
        /// total and "will Pay" otherwise.
        /// </summary>
        private PartnerTransactionDetailModel GetPaymetItemModel(List<TransactionItemModel> products)
        {
            var partner = List?.FirstOrDefault()?.Partner;
            var partnerTransactionDetailModel = new PartnerTransactionDetailModel()
            {
                ClientName = _commonFuncDI.ReplaceInvalidCharForXml(partner.Name),
                ClientMobile = partner.Phone,
                ReceiptDate = System.DateTime.Now.ToString("dd/MM/yyyy"),
                StoreAddressLine1 = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreAddress),
                ClientAddress = _commonFuncDI.ReplaceInvalidCharForXml(List?.FirstOrDefault()?.Partner.Address),
                StoreEmail = Common.CommonInfo.StoreEmail,
                StoreName = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreName),
                StoreWebsite = Common.CommonInfo.StoreWebsite,
                StoreMobileNumber = Common.CommonInfo.StoreMobileNumber,
                Transactions = products,
                Total = Math.Round(_totalTransactions, 2),
                DueText = Math.Round(_totalTransactions, 2) > 0 ? _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreName) + " will Receive" : _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreName) + " will Pay",
                ReferenceText = ReferenceText,
                WorkOrderNumberText = WorkOrderNumberText,
                ShipToNameText = ShipToNameText,
                ShipToAddressText = ShipToAddressText,
                VehicleNumberText = VehicleNumberText,
                WeightText = "Weight",
                QuantityText = "Quantity",
                GSTText = "GST",
                DescriptionText = "RemitanceNumber",
                NameText = "Name",
                TotalDebit = Math.Round(TotalDebit, 2),
                TotalCredit = Math.Round(TotalCredit, 2),
            };
            return partnerTransactionDetailModel;
        }
        /// <summary>
        /// Builds one display row per ledger entry with a running balance. The opening row sets the
        /// balance to its ListVariable, and each later row adds its Amount and Payment. A positive
        /// balance is shown as "Dr" and zero or negative as "Cr". For example, 700 followed by
        /// Amount 300 gives "1000 Dr". Each row also costs one FirstBody query for its first line
        /// item.
        /// </summary>
        private List<TransactionItemModel> GetTransactionItemModel()
        {
            _previousPayment = 0;
            decimal PreviousBillAMount = 0;
            int count = 1;
            var transactionItemModels = new List<TransactionItemModel>();
            foreach (var item in List)
            {
                if (item.Head.Description == OPENING_BALANCE)
                {
                    PreviousBillAMount = item.ListVariable;
                }
                else
                {
                    PreviousBillAMount = PreviousBillAMount + (item.Amount ?? 0) + (item.Payment ?? 0);
                }
                var tmp = _manageTransactions.FirstBody(item.Head.Id);
                transactionItemModels.Add(new TransactionItemModel()
                {
                    HeadId = item.Head.Id,
                    SNumber = (count++).ToString(),
                    TransactionDate = item.Head.Date.ToShortDateString(),
                    ReceiptNumber = item.Head.ReceiptNumber,
                    Billdate = item.Head.InvoiceDate.ToShortDateString(),
                    Amount = IsDebit(item) ? (Convert.ToString(Math.Abs(item.ListVariable))) : "",
                    Payment = IsCredit(item) ? Convert.ToString(Math.Abs(item.ListVariable)) : "",
                    Description = item.Head.Description,
                    Balance = (PreviousBillAMount > 0) ? (Math.Abs(PreviousBillAMount).ToString() + " Dr") : (Math.Abs(PreviousBillAMount).ToString() + " Cr"),
                    Voucher = GetVoucherDetail(item.Head.ReferenceTransactionType, item.Head.TransactionType, item.Head),
                    InvoiceType = item.Head.InvoiceType,
                    WorkOrderNumber = item.Head.WorkOrderNumber,
                    Reference = item.Head.ReferenceNumber,
                    ShipToName = item.Head.ShippedToName,
                    ShipToAddress = item.Head.ShippedToAddress,
                    VehicleNumber = item.Head.VehicleNumber,
                    Weight = tmp?.Weight,
                    GST = CommonFunc.GetEnumDescription(tmp?.GSTTaxSlab),
                    Quantity = tmp != null ? tmp.Quantity.ToString() : null,
                    Name = tmp?.ProductName
                });
                // When the running balance reaches exactly zero on a real row and full records are
                // off, every row so far is dropped. count is not reset, so if row 5 settles the
                // account the first row shown is numbered "6".
                if (PreviousBillAMount == 0 && !_isFullRecords && item.Head.Description != OPENING_BALANCE)
                {
                    transactionItemModels.Clear();
                }
            }
            transactionItemModels = FilterTransactions(transactionItemModels);

            return transactionItemModels;
        }

        /// <summary>
        /// With last-20 off, or with fewer than 20 rows, the list is returned unchanged. Otherwise
        /// the last 19 rows are kept, and the first of them is relabelled as the carried balance
        /// with Amount and Payment blanked. For example, 25 rows skip 6 and leave 19, and exactly
        /// 20 rows skip 1.
        /// </summary>
        private List<TransactionItemModel> FilterTransactions(List<TransactionItemModel> transactionItemModels)
        {
            if (!_isLast20Transactions)
            {
                return transactionItemModels;
            }
            if (transactionItemModels.Count < NumberOfLastTransactions) 
            {
                return transactionItemModels;
            }
            int skipCount = transactionItemModels.Count - NumberOfLastTransactions + 1;
            transactionItemModels = transactionItemModels.Skip(skipCount).ToList();

            transactionItemModels[0].Description = "Outstaninding Balance";
            transactionItemModels[0].Voucher = "Outstaninding Balance";
            transactionItemModels[0].Amount = "";
            transactionItemModels[0].Payment = "";
            return transactionItemModels;
        }

        /// <summary>
        /// The opening row counts as debit when the partner, fetched again with GetCustomer on each
        /// call, is Receive. Other debit rows are Sale, DebitNote, DeliveryChallan, PurchaseReturn
        /// and Payments that reference a Purchase.
        /// </summary>
        private bool IsDebit(TransactionHeadListEntity item)
        {
            if (item.Head.Description == OPENING_BALANCE) 
            {
                var partnerDetail = _managePartner.GetCustomer(_partnerId);
                if((partnerDetail.FirstOrDefault()).ReceivePay == ReceivePayType.Receive )
                {
                    return true;
                }
                return false;
            }
            if (item.Head.TransactionType == TransactionType.Sale
                || item.Head.TransactionType == TransactionType.DebitNote
                || (item.Head.TransactionType == TransactionType.Payment && item.Head.ReferenceTransactionType == TransactionType.Purchase)
                || item.Head.TransactionType == TransactionType.DeliveryChallan
                || item.Head.TransactionType == TransactionType.PurchaseReturn
                )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Mirror of IsDebit. The opening row is credit for Pay partners. Payments that reference a
        /// Sale, plus CreditNote, Purchase, Expense, SaleReturn and Income, are credit. A Payment
        /// referencing any other type is neither.
        /// </summary>
        private bool IsCredit(TransactionHeadListEntity item)
        {
            if (item.Head.Description == OPENING_BALANCE)
            {
                var partnerDetail = _managePartner.GetCustomer(_partnerId);
                if ((partnerDetail.FirstOrDefault()).ReceivePay == ReceivePayType.Pay)
                {
                    return true;
                }
                return false;
            }
            if ((item.Head.TransactionType == TransactionType.Payment && item.Head.ReferenceTransactionType == TransactionType.Sale)
                || item.Head.TransactionType == TransactionType.CreditNote
                || item.Head.TransactionType == TransactionType.Purchase
                || item.Head.TransactionType == TransactionType.Expense
                || item.Head.TransactionType == TransactionType.SaleReturn
                || item.Head.TransactionType == TransactionType.Income)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The opening row shows its own label. Payments join the two enum names, so a Payment
        /// referencing a Sale becomes "Sale Payment". All other types use the enum description.
        /// </summary>
        private string GetVoucherDetail(TransactionType refTransactionType, TransactionType transactionType, TransactionHeadEntity head)
        {
            if(head.Description == OPENING_BALANCE)
            {
                return OPENING_BALANCE;
            }
            if (transactionType == TransactionType.Payment)
            {
                return refTransactionType.ToString() + " " + transactionType.ToString();
            }
            return CommonFunc.GetEnumDescription(transactionType);
        }
    }
}
