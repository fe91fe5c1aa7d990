/*
 * Runs the window for entering or editing one party payment, in or out, which can be tied to a
 * specific invoice. The constructor reads display settings from the store's XML setting file. It
 * then either copies a stored head into the properties through OnEdit or prepares a new head with
 * a fresh receipt number. Choosing a party loads its running totals, and choosing an invoice
 * computes that invoice's unpaid balance and proposes it as the deposit. Save fills Item.Head from
 * the bound fields and writes it through IManageTransactions, possibly together with the invoice's
 * new paid status. Most setters raise the edited flag that Close checks.
 */
namespace Aldavel.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;
    using BusinessLayer;
    using BusinessLayer.Interface;
    using CommonLib;
    using DataLayer;
    using EntityLayer;
    using EntityLayer.ListEntity;
    using ExtractPDFTextLib;
    using GSTRAPI;
    using Html2Pdf;
    using ImageManagerApp.Services;
    using log4net;
    using Microsoft.Extensions.DependencyInjection;
    using Model;
    using Model.ViewModelBase;
    using Red_Inventory_Management.Model;
    using Red_Inventory_Management.Notifications;
    using Red_Inventory_Management.ViewModel;
    using Red_Inventory_Management.Views;
    using Service;
    using UnitOfWorkDemo.Core.Models.SaleSetting;
    using Utility;
    using ViewModel.Lists;
    using ViewModel.Tables.Search;
    using Views.DocumentViewer;
    using Views.Tables.Edit;

    /// <summary>
    /// Item, ItemName, SaveCommand, CloseWindowFlag and WindowState come from EditItemModel. Save,
    /// Print, Close and OpenSetting override its hooks.
    /// </summary>
    public  class EditPartyPaymentTransactionViewModel
        : EditItemModel<TransactionHeadListEntity>
    {
        IFileConfigGst _fileConfigGst;
        IFileConfig _fileConfig;
        ICommonFuncDI _commonFuncDI;
        IManagePartners _managePartner;
        IManageCompanyInformation _manageCompanyInformation;
        IManageProducts _manageProducts;
        IManageTransactions _manageTransactions;
        IManageLogin _manageLogin;
        IManageTransactionSetting _manageTransactionSetting;
        IManageBatchNumbers _manageBatchNumbers;
        TransactionType _transactionType;
        IServiceProvider _serviceProvider;
        /// <summary>
        /// When true, the SelRefReceiptType and SelAccountType setters skip reloading partners and
        /// party totals.
        /// </summary>
        private bool _fromTransaction;
        /// <summary>
        /// True only while OnEdit copies a stored head into the properties, so the setters it
        /// touches skip the same reloads.
        /// </summary>
        private bool _isEditingStart;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Raw ShowAccountType flag from the setting file. Only admins get the account type
        /// selector, both here and in ReadVisibility.
        /// </summary>
        private bool ShowAccountTypeValueInSettingFile;
        /// <summary>
        /// Unfiltered partner list saved by FillRefReceiptNumbers. FilterItems narrows Partners
        /// from it.
        /// </summary>
        private List<PartnerEntity> _fullPartnerList;
        private bool _isEditMode;
        private bool _showBillAmount;
        private bool _showPartyTotalAmount;
        ICommand _documentCommand;
        /// <summary>
        /// Images handed back by the document viewer when it closes.
        /// </summary>
        List<ImageModel> _documents;

        /// <summary>
        /// Static, so the last number handed out is shared by every instance in the process. Read
        /// and advanced by GetReceiptNumberForPayment.
        /// </summary>
        private static string currentReceiptNumberForPayment = null;

        public EditPartyPaymentTransactionViewModel(TransactionHeadListEntity item, bool newRecord, string itemName, TransactionType transactionType,
             GSTRAPI.IFileConfigGst fileConfigGst,
            IFileConfig fileConfig,
            IManagePartners managePartner,
            IManageCompanyInformation manageCompanyInformation,
            IManageProducts manageProducts,
            IManageTransactions manageTransactions,
            IManageLogin manageLogin,
            IManageBatchNumbers manageBatchNumbers,
            IManageTransactionSetting manageTransactionSetting,
            IServiceProvider serviceProvider, bool fromTransaction = false)
            : base(item, newRecord, itemName, transactionType)
        {
            try
            {
                // The setters used below mark the form edited. The SetIsEditedValue(false) call
                // near the end of the constructor clears that, so a freshly opened window does not
                // prompt on Close.
                TransactionDate = Item.Head.Date;
                // The head's own transaction type. Body rows, deposit queries and transaction
                // settings use it, while the In/Out choices use
                // Item.Head.ReferenceTransactionType.
                _transactionTypes = Item.Head.TransactionType;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageBatchNumbers = manageBatchNumbers;
                _manageTransactionSetting = manageTransactionSetting;
                IsReceiptNumberReadOnly = true;
                PaymentTypeList = CommonLib.CommonFunc.GetEnumValues(typeof(PaymentType));
                _fileConfigGst = fileConfigGst;
                _fileConfig = fileConfig;
                // _commonFuncDI and the manager services must be assigned before ReadVisibility.
                // It reads settings through _commonFuncDI and calls the transaction-setting
                // manager.
                _commonFuncDI = new CommonFuncDI();
                _manageLogin = manageLogin;
                _serviceProvider = serviceProvider;
                _fromTransaction = fromTransaction;
                // Applies the visibility flags, the default account type and possibly a
                // preselected invoice from the setting file.
                ReadVisibility();

                VehicleNumber = Item?.Head?.VehicleNumber ?? string.Empty;
         
                // Stored-record path: newRecord false and a non-empty Id load the existing values.
                if (!newRecord && IsEdit())
                {
                    _isNew = false;
                    OnEdit();
                }
                else
                {
                    _isNew = true;
                    // New-record defaults: no bank, and the first name in PaymentTypeList.
                    SelBankName = new CustomList<string, string> { DisplayName = IndianBank.None.GetEnumDescription(), Value = 0.ToString() };
                    SelectedPaymentType = PaymentTypeList[0];
                    if (newRecord || Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
                    {
                        bool isSale = Item.Head.ReferenceTransactionType == TransactionType.Sale;
                        // IsMultiUser is a string setting. In single-user mode the next number is
                        // derived locally from the highest stored payment number. Otherwise the
                        // data layer issues it.
                        if (_fileConfig.IsMultiUser == "false")
                        {
                            string maxReceiptNumber = _manageTransactions.MaxPaymentNumber(isSale);
                            ReceiptNumber = CommonFunc.IncreamentReceiptNumberForPayment(maxReceiptNumber, isSale);
                        }
                        else
                        {
                            ReceiptNumber = _manageTransactions.NextPaymentNumber(isSale);
                        }
                    }

                    // Mandi stores hide the type and cheque fields and take the receipt type
                    // straight from the reference type. Only the purchase side shows the reference
                    // receipt number. Assigning SelRefReceiptType reloads partners and clears
                    // amounts and partner.
                    if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                    {
                        ShowTransactionType = false;
                        ShowChequeInfo = false;
                        if (Item.Head.ReferenceTransactionType == TransactionType.Purchase)
                        {
                            SelRefReceiptType = "Purchase";
                            ShowRefPayamentReceiptNumber = true;
                        }
                        else
                        {
                            SelRefReceiptType = "Sale";
                            ShowRefPayamentReceiptNumber = false;
                        }
                    }
                    else
                    {
                        ShowTransactionType = false;
                        // With no partner chosen yet, SetSelRefReceiptType yields Purchase or Sale
                        // here.
                        SetSelRefReceiptType();
                    }
                }

                // Title ends in Out for payments against purchases and In for every other
                // reference type.
                if (Item.Head.ReferenceTransactionType == TransactionType.Purchase)
                {
                    ScreenName = GetScreenName(transactionType) + " Out";
                }
                else
                {
                    ScreenName = GetScreenName(transactionType) + " In";
                }

                IsReceiptNumberFocused = true;
                EnableButtons = true;
                SetIsEditedValue(false);

                //Min max close button are proper only on page else not working properly
                HasMinimizeButton = false;
                // Same admin rule that ReadVisibility already applied.
                if (Common.CommonInfo.UserRole == RoleEnum.Admin)
                {
                    ShowAccountType = ShowAccountTypeValueInSettingFile;
                }
                else
                {
                    ShowAccountType = false;
                }

                // If the cheque template folder does not exist, GetDirectories throws. The catch
                // below logs it and BanksClc stays empty.
                var path = AppDomain.CurrentDomain.BaseDirectory + "Templates//PaymentTemplates//cheque//";
                var directories = Directory.GetDirectories(path);
                BanksClc = new List<CustomList<string, string>>();

                // One entry per IndianBank value. The description is shown, and the enum's integer
                // as text is the value that SaveAsync parses back into Item.Head.BankName.
                foreach (var indianBank in CommonLib.CommonFunc.GetEnumValues(typeof(IndianBank)))
                {
                    IndianBank indianBankEnum = (IndianBank)Enum.Parse(typeof(IndianBank), indianBank);
                    BanksClc.Add(new CustomList<string, string>()
                    {
                        DisplayName = indianBankEnum.GetEnumDescription(),
                        Value = ((int)indianBankEnum).ToString()
                    });
                }


            }
            catch (Exception ex)
            {
                // Only the stack trace is logged. Any later constructor steps are skipped and
                // their properties keep default values.
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Picks Purchase or Sale for client partners, or when no partner is chosen, and Expense or
        /// Income for other people types. Assigning SelRefReceiptType first runs
        /// FillRefReceiptNumbers, which sets PartnerText to "Dealer Name" on the dealer side; the
        /// comparisons here then see that value.
        /// </summary>
        void SetSelRefReceiptType()
        {
            if (Item.Head.ReferenceTransactionType == TransactionType.Purchase)
            {
                if (_selectedPartner?.PeopleType == CommonLib.PeopleType.Client || _selectedPartner?.PeopleType == null)
                {
                    SelRefReceiptType = "Purchase";
                    ShowRefPayamentReceiptNumber = PartnerText == "Dealer Name";
                }
                else
                {
                    SelRefReceiptType = "Expense";
                    ShowRefPayamentReceiptNumber = PartnerText == "Dealer Name";
                }

            }
            else
            {
                if (_selectedPartner?.PeopleType == CommonLib.PeopleType.Client || _selectedPartner?.PeopleType == null)
                {
                    SelRefReceiptType = "Sale";
                    ShowRefPayamentReceiptNumber = PartnerText == "Customer Name";

                }
                else
                {
                    SelRefReceiptType = "Income";
                    ShowRefPayamentReceiptNumber = PartnerText == "Customer Name";

                }
            }
        }

        /// <summary>
        /// Copies a stored head into the bindable properties. The receipt type is assigned first
        /// because its setter clears deposit, body and partner, which would otherwise wipe the
        /// values set below. _isEditingStart keeps the setters from reloading partners and totals
        /// meanwhile.
        /// </summary>
        void OnEdit()
        {
            _isEditingStart = true;
            IsEditMode = true;
            SelRefReceiptType = Item.Head.ReferenceTransactionType.ToString();
            Deposit = Item.Head.TotalPrice;
            ReceiptNumber = Item.Head.ReceiptNumber;
            SearchText = Item.Partner.Name;
            SelectedPartner = Item.Partner;
            SelectedPaymentType = Item.Head.PaymentType.ToString();
            DescriptionValue = Item.Head.Description;
            VehicleNumber = Item?.Head?.VehicleNumber ?? string.Empty;
            SetDescription();
            // The stored reference number fills both fields. A head saved without an invoice holds
            // "None", which recreates the None sentinel that SaveAsync and GetTotalPrice test.
            SelectedInvoice = new InvoiceListEntity() { ReceiptNumber = Item.Head.ReferenceReceiptNumber, InvoiceNumber = Item.Head.ReferenceReceiptNumber };
            // Loads the payment's own body rows by head Id.
            FillTransactionBody(Item.Head.Id);
            // Fetches no party totals, because _isEditingStart is still true.
            SelAccountType = Item.Head.AccountType.ToString();

            var indianBank = Item.Head.BankName;

            SelBankName = new CustomList<string, string> { DisplayName = indianBank.GetEnumDescription(), Value = ((int)indianBank).ToString() };
            BankNameText = SelBankName.DisplayName;

            // Reads the linked discount record and remembers its Id, so a later save updates that
            // record instead of adding another.
            if (_showAvancePaymentDiscount)
            {
                AdvancePaymentDiscount = GetAdvancePaymentDiscount();
            }
            _isEditingStart = false;
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set
            {
                SetProperty(ref _isEditMode, value, nameof(IsEditMode));
            }
        }

        public bool ShowBillAmount
        {
            get
            {
                return _showBillAmount;
            }

            set
            {
                SetProperty(ref _showBillAmount, value, nameof(ShowBillAmount));
            }
        }

        public bool ShowPartyTotalAmount
        {
            get
            {
                return _showPartyTotalAmount;
            }

            set
            {
                SetProperty(ref _showPartyTotalAmount, value, nameof(ShowPartyTotalAmount));
            }
        }


        public ICommand DocumentCommand
        {
            get
            {
                if (_documentCommand == null)
                {
                    _documentCommand = new RelayCommand(ExecuteDocumentCommand);
                }

                return _documentCommand;
            }
        }

        /// <summary>
        /// Opens a maximised, non-modal viewer for documents attached to this head's Id. The
        /// viewer's image list is kept in _documents when it closes.
        /// </summary>
        void ExecuteDocumentCommand(object obj)
        {
            UiServices.SetBusyState();
            DocumentViewerViewer.DocumentViewerViewModel vm = new DocumentViewerViewer.DocumentViewerViewModel(DocumentType.Transaction, Item.Head.Id);

            var win = new DocumentViewer();

            win.DataContext = vm;
            vm.RefrenceId = Item.Head.Id;
            vm.DocumentType = DocumentType.Transaction;
            vm.OnClose += ViewModel_OnClose;
            win.WindowState = WindowState.Maximized;
            win.Show();
        }
        private void ViewModel_OnClose(List<ImageModel> images)
        {
            _documents = images;
        }
        /// <summary>
        /// Replaces TransactionBody with wrappers built through the service provider, each given a
        /// stored row and the head's own transaction type.
        /// </summary>
        void FillTransactionBody(string headId)
        {
            var trasanctionBodyList = _manageTransactions.ListBody(headId);

            TransactionBody.Clear();
            foreach (var x in trasanctionBodyList)
            {
                TransactionBody.Add(ActivatorUtilities.CreateInstance<BindableTransactionBodyListEntity>(_serviceProvider, x, _transactionTypes));
            }

        }

        /// <summary>
        /// A stored head has a non-empty Id. InitPaymnetScreen nulls it, so the next save inserts a
        /// record.
        /// </summary>
        bool IsEdit()
        {
            return !string.IsNullOrEmpty(Item.Head.Id);
        }
        DateTime _transactionDate;
        public DateTime TransactionDate
        {
            get { return _transactionDate; }
            set
            {
                SetProperty(ref _transactionDate, value, nameof(TransactionDate));
                SetIsEditedValue(true);
            }
        }

        ObservableCollection<PartnerEntity> _partners;
        /// <summary>
        /// Source of the party dropdown. FillRefReceiptNumbers fills it and FilterItems replaces it
        /// with matches.
        /// </summary>
        public ObservableCollection<PartnerEntity> Partners
        {
            get { return _partners; }
            set
            {
                SetProperty(ref _partners, value, nameof(Partners));
                SetIsEditedValue(true);

            }
        }

        PartnerEntity _selectedPartner;
        public PartnerEntity SelectedPartner
        {
            get { return _selectedPartner; }
            set
            {
                SetProperty(ref _selectedPartner, value, nameof(SelectedPartner));
                SetIsEditedValue(true);
            }
        }
        private PeopleType _peopleType;

        public PeopleType PeopleType
        {
            get { return _peopleType; }
            set { _peopleType = value; }
        }

        InvoiceListEntity _selectedInvoice;
        public InvoiceListEntity SelectedInvoice
        {
            get { return _selectedInvoice; }
            set
            {
                SetProperty(ref _selectedInvoice, value, nameof(SelectedInvoice));
                SetIsEditedValue(true);

            }
        }

        /// <summary>
        /// Sets exactly one of the two flags. "Sale" marks a customer, and every other receipt type
        /// (Purchase, Expense, Income) marks a dealer. Callers start both as false.
        /// </summary>
        void IsCustomer(ref bool isCustomer, ref bool isDealer)
        {
            if (SelRefReceiptType == TransactionType.Sale.ToString())
            {
                isCustomer = true;
            }
            else
            {
                isDealer = true;
            }
        }

        public ICommand OpenPartyListCommand
        {
            get
            {
                if (_openPartyListCommand == null)
                {
                    _openPartyListCommand = new RelayCommand(OpenPartyList, x => { return true; });

                }
                return _openPartyListCommand;
            }
        }
    

        public ICommand PrintChequeCommand
        {
            get
            {
                if (_printChequeCommand == null)
                {
                    _printChequeCommand = new RelayCommand(PrintCheque, x => { return true; });
                }
                return _printChequeCommand;
            }
        }

        /// <summary>
        /// Requires a partner and a bank and rejects the placeholder bank entry. It then renders
        /// the cheque template for the chosen bank with the deposit as the amount.
        /// Item.Head.TotalPrice is overwritten with the deposit before the HTML is built.
        /// </summary>
        void PrintCheque(object obj)
        {
            if (!IsValid())
            {
                return;
            }

            if (SelBankName.DisplayName == "Select Bank")
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Select bank first.");
                return;
            }

            GenerateHtml generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
            generateHtml.TotalPrice = _deposit;
            generateHtml.TransactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
            generateHtml.Item = this.Item;
            generateHtml.SelectedPartner = this.SelectedPartner;
            Item.Head.TotalPrice = _deposit;
            // The template subfolder under PaymentTemplates\cheque is named by the ToString result
            // of SelBankName.
            var result = generateHtml.GetHtml("PaymentTemplates", @"cheque\" + SelBankName?.ToString(), true, false, "Original");
            generateHtml.OpenFile(result);
        }

        /// <summary>
        /// Runs every check, so each missing field gets its own error, then reports whether all of
        /// them passed.
        /// </summary>
        bool IsValid()
        {
            bool isValid = true;
            if (SelectedPartner == null)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, $@"Please select Partner.");
                isValid = false;
            }

            if (SelBankName == null)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, $@"Please select Bank.");
                isValid = false;
            }
            return isValid;
        }

        public ICommand OpenInvoiceListCommand
        {
            get
            {
                if (_openInvoiceListCommand == null)
                {
                    _openInvoiceListCommand = new RelayCommand(OpenInvoiceList, x => { return true; });
                }
                return _openInvoiceListCommand;
            }
        }


        public ICommand OpenInvoiceListFromDepositCommand
        {
            get
            {
                if (_openInvoiceListFromDepositCommand == null)
                {
                    _openInvoiceListFromDepositCommand = new RelayCommand(DoOpenInvoiceList, x => { return true; });
                }
                return _openInvoiceListFromDepositCommand;
            }
        }

        /// <summary>
        /// Set true just before the partial save in DoOpenInvoiceList and passed to Save, so
        /// GetTotalPrice caps the amount at the invoice balance.
        /// </summary>
        private bool _isAdjustAmountInNextReceipt;
        /// <summary>
        /// Task of the last save started by Save. DoOpenInvoiceList awaits it before resetting the
        /// head.
        /// </summary>
        private Task<bool> _saving;
        /// <summary>
        /// Handles picking an invoice from the deposit field. A null argument means the deposit
        /// must already be positive. For a new payment it first settles what it can: with the None
        /// invoice it saves outright; if the open balance covers a non-zero deposit it saves and
        /// closes. Otherwise it saves the part that fits any open balance, resets the head as a
        /// fresh payment when the deposit exceeds the balance, and opens the invoice search.
        /// </summary>
        async void DoOpenInvoiceList(object obj)
        {
            if (obj == null)
            {
                if (!IsDepositValid())
                {
                    return;
                }
            }

            if (SelectedPartner == null)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, $@"Please select Party first.");
                return;
            }

            if (!IsEdit())
            {
                if (_selectedInvoice?.InvoiceNumber == "None")
                {
                    InvoiceNumber = "None";
                    this.SaveCommand.Execute(null);
                    return;
                }
                else
                {
                    // Example: balance 600 with deposit 400 saves 400 against the invoice and
                    // closes. Balance 600 with deposit 0 falls through to the next branch.
                    if (_remainingBalance >= _deposit && _deposit != 0)
                    {
                        this.SaveCommand.Execute(null);
                        CloseWindowFlag = true;
                        return;
                    }
                    else
                    {
                        // Example: balance 300 with deposit 500. Save with the adjust flag stores
                        // 300, because GetTotalPrice caps it, and after the await the head is
                        // reset before the search opens.
                        if (_remainingBalance > 0)
                        {
                            _isAdjustAmountInNextReceipt = true;
                            Save(_isAdjustAmountInNextReceipt);
                            // The save is awaited, so the head is reset below only once it is stored.
                            await _saving;
                            NotificationProvider.Info("Transaction added", $"Id: {Item.Head.Id}\nDate: {Item.Head.Date.ToString("d")}\nAmount: {Item.Head.TotalPrice.ToString("#.##")}");
                        }

                        // A deposit above the balance needs a fresh head for the next receipt.
                        // This also runs without any save when the balance was zero or negative.
                        if (_deposit > _remainingBalance)
                        {
                            InitPaymnetScreen(null);
                        }
                    }
                }
            }
            log.Debug("New " + ItemName + " button");
            var foundItem = new InvoiceListEntity();
            var invoiceTypes = SelRefReceiptType == "Sale" ? TransactionType.Sale : TransactionType.Purchase;

            // SelectedPartner was checked above, as in OpenInvoiceList.
            InvoiceSearchViewModel vm = ActivatorUtilities.CreateInstance<InvoiceSearchViewModel>(_serviceProvider, SelectedPartner.Id, SelRefReceiptType, SelAccountType == AccountType.GST.ToString());

            // The search dialog is modal and kept on top. A selection loads that invoice's balance
            // into the deposit through GetBillAmount.
            SearchableItemWindow win = new SearchableItemWindow();
            win.DataContext = vm;
            CommonAldavel.TopMostWindow(win);
            win.ShowDialog();

            if (vm.SelectedItem != null)
            {
                SelectedInvoice = vm.SelectedItem;
                GetBillAmount();
            }

        }

        /// <summary>
        /// Zero and negative deposits are refused with a message.
        /// </summary>
        private bool IsDepositValid()
        {
            if (_deposit <= 0)
            {
                NotificationProvider.Error("Deposit", "Deposit amount should be more than zero");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as DoOpenInvoiceList but synchronous. The immediate-save shortcuts run only
        /// when a command parameter other than "FromInvoiceText" is given. A deposit above the open
        /// balance resets the head for a new payment without saving first. An exception is logged
        /// and the rest is skipped.
        /// </summary>
        void OpenInvoiceList(object obj)
        {
            try
            {
                if (obj == null)
                {
                    if (!IsDepositValid())
                    {
                        return;
                    }
                }

                if (SelectedPartner == null)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, $@"Please select Party first.");
                    return;
                }

                if (!IsEdit())
                {
                    if (obj != null && obj.ToString() != "FromInvoiceText")
                    {
                        if (_selectedInvoice?.InvoiceNumber == "None")
                        {
                            InvoiceNumber = "None";
                            this.SaveCommand.Execute(null);
                            return;
                        }
                        else
                        {
                            if (_remainingBalance >= _deposit && _deposit != 0)
                            {
                                this.SaveCommand.Execute(null);
                                CloseWindowFlag = true;
                                return;
                            }
                        }
                    }
                    if (_deposit > _remainingBalance)
                    {
                        InitPaymnetScreen(null);
                    }
                }
                log.Debug("New " + ItemName + " button");
                var foundItem = new InvoiceListEntity();
                var invoiceTypes = SelRefReceiptType == "Sale" ? TransactionType.Sale : TransactionType.Purchase;

                InvoiceSearchViewModel vm = ActivatorUtilities.CreateInstance<InvoiceSearchViewModel>(_serviceProvider, SelectedPartner.Id, SelRefReceiptType, SelAccountType == AccountType.GST.ToString());

                SearchableItemWindow win = new SearchableItemWindow();
                win.DataContext = vm;
                CommonAldavel.TopMostWindow(win);
                win.ShowDialog();

                if (vm.SelectedItem != null)
                {
                    SelectedInvoice = vm.SelectedItem;
                    GetBillAmount();
                }
            }
            catch (Exception ex)
            {
                log.Error("EditPartyViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Opens the modal party search, on the sale side for "Sale" and the purchase side for
        /// every other type. A pick sets the partner and loads its totals for the selected account
        /// type. Enum.Parse throws when no account type is set, and the catch logs it. Mandi stores
        /// then default the invoice to None.
        /// </summary>
        void OpenPartyList(object obj)
        {
            try
            {
                log.Debug("New " + ItemName + " button");
                PartnerEntity foundItem = new PartnerEntity();

                PartySearchViewModel vm = new PartySearchViewModel(_selRefReceiptType == "Sale" ? TransactionType.Sale : TransactionType.Purchase, _manageProducts, _managePartner);

                SearchableItemWindow win = new SearchableItemWindow();
                win.DataContext = vm;
                CommonAldavel.TopMostWindow(win);
                win.ShowDialog();

                if (vm.SelectedItem != null)
                {
                    SelectedPartner = vm.SelectedItem;
                    ShowPartyTotalAmount = true;
                    AccountType accountType = (AccountType)Enum.Parse(typeof(AccountType), _selAccountType);
                    GetPartyTotalAmount(SelectedPartner.Id, accountType);

                    if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                    {
                        SelectedInvoice = GetNone();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Sentinel for paying without a specific invoice. Code tests InvoiceNumber == "None" to
        /// treat a payment as unallocated.
        /// </summary>
        private InvoiceListEntity GetNone()
        {
            return new InvoiceListEntity()
            {
                InvoiceNumber = "None",
                ReceiptNumber = "0",
                BillAmount = 0M
            };
        }

        bool _isReceiptNumberFocused;
        public bool IsReceiptNumberFocused
        {
            get { return _isReceiptNumberFocused; }
            set { SetProperty(ref _isReceiptNumberFocused, value, nameof(IsReceiptNumberFocused)); }
        }

        bool _isFocustNextItem;
        public bool IsFocustNextItem
        {
            get { return _isFocustNextItem; }
            set { SetProperty(ref _isFocustNextItem, value, nameof(IsFocustNextItem)); }
        }

        /// <summary>
        /// Set true by GetBillAmount once an invoice's balance has been loaded.
        /// </summary>
        bool _isDepositFocused;
        public bool IsDepositFocused
        {
            get { return _isDepositFocused; }
            set { SetProperty(ref _isDepositFocused, value, nameof(IsDepositFocused)); }
        }

        /// <summary>
        /// Starts true in the constructor; receipt numbers here come from MaxPaymentNumber or
        /// NextPaymentNumber.
        /// </summary>
        bool _isReceiptNumberReadOnly;
        public bool IsReceiptNumberReadOnly
        {
            get { return _isReceiptNumberReadOnly; }
            set { SetProperty(ref _isReceiptNumberReadOnly, value, nameof(IsReceiptNumberReadOnly)); }
        }

        string _receiptNumber;
        public string ReceiptNumber
        {
            get { return _receiptNumber; }
            set { SetProperty(ref _receiptNumber, value, nameof(ReceiptNumber)); }
        }

        /// <summary>
        /// Set to "None" when saving with the None invoice. SaveAsync copies it to
        /// Item.Head.InvoiceNumber.
        /// </summary>
        string _invoiceNumber;
        public string InvoiceNumber
        {
            get { return _invoiceNumber; }
            set { SetProperty(ref _invoiceNumber, value, nameof(InvoiceNumber)); }
        }
        ObservableCollection<BindableTransactionBodyListEntity> _transactionBody;
        /// <summary>
        /// Created on first read, so callers can Clear and Add without a null check.
        /// </summary>
        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody
        {
            get
            {
                if (_transactionBody == null)
                    _transactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
                return _transactionBody;
            }
            set
            {
                SetProperty(ref _transactionBody, value, nameof(TransactionBody));
            }
        }

        /// <summary>
        /// Loads the three party figures. FetchPartyTotalDue repeats the first two lookups and
        /// subtracts them, e.g. total 8500 and deposits 4000 give a due of 4500.
        /// </summary>
        void GetPartyTotalAmount(string partnerId, AccountType accountType)
        {
            TotalPartyAmount = FetchPartyTotalAmount(partnerId, accountType);
            TotalPartyDepositAmount = FetchPreviousDepositSum(partnerId, accountType);
            TotalPartyDueAmount = FetchPartyTotalDue(partnerId, accountType);
        }

        /// <summary>
        /// Setting any of the three party totals also marks the form edited, so a party lookup
        /// alone makes Close ask before discarding.
        /// </summary>
        decimal _totalPartyDueAmount;
        public decimal TotalPartyDueAmount
        {
            get
            {
                return _totalPartyDueAmount;
            }

            set
            {
                SetProperty(ref _totalPartyDueAmount, value, nameof(TotalPartyDueAmount));
                SetIsEditedValue(true);
            }
        }

        decimal _totalPartyDepositAmount;
        public decimal TotalPartyDepositAmount
        {
            get
            {
                return _totalPartyDepositAmount;
            }

            set
            {
                SetProperty(ref _totalPartyDepositAmount, value, nameof(TotalPartyDepositAmount));
                SetIsEditedValue(true);
            }
        }

        decimal _totalPartyAmount;
        public decimal TotalPartyAmount
        {
            get
            {
                return _totalPartyAmount;
            }

            set
            {
                SetProperty(ref _totalPartyAmount, value, nameof(TotalPartyAmount));
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// In this class only ClearValues assigns it. The Deposit setter derives Remaining from it.
        /// </summary>
        decimal _totalPrice;
        public decimal TotalPrice
        {
            get
            {
                return _totalPrice;
            }

            set
            {
                SetProperty(ref _totalPrice, value, nameof(TotalPrice));
                SetIsEditedValue(true);
            }
        }

        decimal _deposit;
        /// <summary>
        /// Each change recomputes Remaining as TotalPrice minus the deposit, e.g. 1000 and 400 give
        /// 600.
        /// </summary>
        public decimal Deposit
        {
            get
            {
                return _deposit;
            }

            set
            {
                SetProperty(ref _deposit, value, nameof(Deposit));
                Remaining = TotalPrice - Deposit;
                SetIsEditedValue(true);
            }
        }

        decimal _totalDepositAmount;
        /// <summary>
        /// Sum of payments already recorded against the selected invoice, set by GetBillAmount.
        /// </summary>
        public decimal TotalDepositAmount
        {
            get
            {
                return _totalDepositAmount;
            }

            set
            {
                SetProperty(ref _totalDepositAmount, value, nameof(TotalDepositAmount));
            }
        }

        decimal _remainingBalance;
        /// <summary>
        /// Unpaid part of the selected invoice: bill amount minus TotalDepositAmount.
        /// GetTotalPrice, the invoice status chosen in SaveAsync and the invoice-list shortcuts all
        /// compare the deposit with it.
        /// </summary>
        public decimal RemainingBalance
        {
            get
            {
                return _remainingBalance;
            }

            set
            {
                SetProperty(ref _remainingBalance, value, nameof(RemainingBalance));
            }
        }

        decimal _totalQuantity;
        public decimal TotalQunatity
        {
            get { return _totalQuantity; }
            set { SetProperty(ref _totalQuantity, value, nameof(TotalQunatity)); }
        }


        /// <summary>
        /// Saves first so the receipt shows the entered values. Unless validation refuses,
        /// SaveAsync fills Item.Head before its first await, so those fields are set by the time
        /// Save returns even while the write runs. The file name joins the date (yyyy-MM-dd) and
        /// the long time text with spaces and colons removed. The PDF is written beside the HTML.
        /// </summary>
        protected override void Print(object parameter)
        {
            UiServices.SetBusyState();

            Save("");
            String newFileName = System.DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToLongTimeString().Replace(" ", "");

            newFileName = newFileName.Replace(":", "");
            string path = GeneratePaymentReceipt(newFileName);
            GeneratePdf generator = new GeneratePdf();
            var pdfPath = Path.ChangeExtension(path, ".pdf");
            generator.GenerateToPdf(path, pdfPath);
            GenerateHtml generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
            generateHtml.OpenFile(pdfPath);
        }

        /// <summary>
        /// Loads the body of the first head that matches a reference receipt number and type. When
        /// nothing matches, TransactionBody is left unchanged.
        /// </summary>
        void FillTransactionBody(string referenceReceiptNumber, TransactionType referenceTransactionType)
        {
            List<TransactionHeadListEntity> headList = _manageTransactions.ListHead(referenceReceiptNumber, referenceTransactionType);
            if (headList.Count > 0)
            {
                List<TransactionBodyListEntity> trasanctionBodyList =
                _manageTransactions.ListBody(headList.FirstOrDefault().Head.Id);


                TransactionBody.Clear();
                foreach (TransactionBodyListEntity x in trasanctionBodyList)
                {
                    TransactionBody.Add(ActivatorUtilities.CreateInstance<BindableTransactionBodyListEntity>(_serviceProvider, x));
                }
            }
        }

        /// <summary>
        /// Cerate a new file temp in Temp folder and return html path
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        internal string GeneratePaymentReceipt(string fileName)
        {
            var products = GetPaymentItemModel();
            PaymentReceiptGenerator paymentReceipt = new PaymentReceiptGenerator();
            PaymentReceiptModel PaymentReceiptModel = GetPaymetItemModel(products);
            // Output goes to a Temp folder under SystemFilePath, created when absent. The HTML is
            // built from the sample1 payment template.
            string hFileName = _fileConfig.SystemFilePath;
            hFileName = Path.Combine(hFileName, "Temp");
            if (!Directory.Exists(hFileName))
            {
                Directory.CreateDirectory(hFileName);
            }
            hFileName = hFileName + "\\" + fileName + ".html";
            string receiptTemplatePath = AppDomain.CurrentDomain.BaseDirectory + "Templates//PaymentTemplates//sample1//payment.html";
            paymentReceipt.GeneratePaymentReceipt(receiptTemplatePath, hFileName, PaymentReceiptModel);
            // Copies files from the sample1 template folder for the generated HTML.
            CommonLib.CommonFunc.CopyTemplateFiles(hFileName, @"Templates//PaymentTemplates//sample1");
            return hFileName;
        }

        /// <summary>
        /// Prefers the head's partner and falls back to SelectedPartner. The date is formatted
        /// dd/MM/yyyy, and the receipt number falls back to the view model's. Total and amount in
        /// words come from Item.Head.TotalPrice, so this reads what Save wrote. Purchase references
        /// get the paid-out wording.
        /// </summary>
        PaymentReceiptModel GetPaymetItemModel(List<PaymentItemModel> products)
        {
            return new PaymentReceiptModel()
            {
                ClientName = Item.Partner != null ? Item.Partner.Name : SelectedPartner.Name,
                ClientAddress = Item.Partner != null ? Item.Partner.Address : SelectedPartner.Address,
                PaymentDate = Item.Head != null ? Item.Head.Date.ToString("dd/MM/yyyy") : System.DateTime.Now.ToString("dd/MM/yyyy"),
                PaymentReceiptNumber = Item.Head != null ? Item.Head.ReceiptNumber != null ? Item.Head.ReceiptNumber : ReceiptNumber : "0",
                StoreAddressLine1 = Common.CommonInfo.StoreAddress,
                StoreEmail = Common.CommonInfo.StoreEmail,
                StoreName = Common.CommonInfo.StoreName,
                StoreWebsite = Common.CommonInfo.StoreWebsite, 
                StoreMobileNumber=Common.CommonInfo.StoreMobileNumber,
                PaymentItem = products,
                Total = Item.Head.TotalPrice,
                AmountInWords = CommonLib.NumberToWords.ConvertAmount(Convert.ToDouble(Item.Head.TotalPrice)),
                Description = Item.Head.Description,
                SlipType = Item.Head.ReferenceTransactionType == TransactionType.Purchase ? "Payment Out Receipt" : "Payment In Receipt",
                ReceivedOrPaidTo = Item.Head.ReferenceTransactionType == TransactionType.Purchase ? "Paid To" : "Received From",
                DescriptionText = _descriptionText
            };
        }

        /// <summary>
        /// Produces one Deposit line per body row, each carrying the full head total, or a single
        /// such line when there are no rows. For example, two rows and a total of 500 give two
        /// lines of 500.
        /// </summary>
        List<PaymentItemModel> GetPaymentItemModel()
        {
            List<PaymentItemModel> productsItemModels = new List<PaymentItemModel>();
            if (TransactionBody.Count > 0)
            {
                foreach (BindableTransactionBodyListEntity bindTransactionBody in TransactionBody)
                {
                    productsItemModels.Add(new PaymentItemModel()
                    {

                        Description = "Deposit",

                        DepositAmount = this.Item.Head.TotalPrice
                    });
                }
            }
            else
            {
                productsItemModels.Add(new PaymentItemModel()
                {

                    Description = "Deposit",
                    DepositAmount = this.Item.Head.TotalPrice

                });
            }
            return productsItemModels;
        }

        public decimal Remaining
        {
            get
            {
                return _remaining;
            }

            set
            {
                SetProperty(ref _remaining, value, nameof(Remaining));
            }
        }

        decimal _remaining;

        string _selRefReceiptType;
        /// <summary>
        /// A new receipt type reloads the partner list, unless loading from a transaction or an
        /// edit. It then clears amounts, body and partner and relabels the invoice field; only
        /// "Purchase" gets the purchase caption.
        /// </summary>
        public string SelRefReceiptType
        {
            get
            {
                return _selRefReceiptType;
            }

            set
            {
                SetProperty(ref _selRefReceiptType, value, nameof(SelRefReceiptType));
                if (!(_fromTransaction || _isEditingStart))
                {
                    FillRefReceiptNumbers();
                }
                ClearValues();
                SetIsEditedValue(true);
                InvoiceNumberText = SelRefReceiptType == TransactionType.Purchase.ToString() ? "Purchase Invoice Number" : "Sale Receipt Number";
            }
        }

        string _partnerText;
        public string PartnerText
        {
            get
            {
                return _partnerText;
            }

            set
            {
                SetProperty(ref _partnerText, value, nameof(PartnerText));
            }
        }

        /// <summary>
        /// Resets amounts, body and partner. The deposit reset goes through the Deposit setter,
        /// which recomputes Remaining from the zeroed total.
        /// </summary>
        private void ClearValues()
        {
            TotalPrice = 0M;
            Deposit = 0M;
            Remaining = 0M;
            TransactionBody.Clear();
            SelectedPartner = null;
        }

        CustomList<string, string> _selBankName;

        /// <summary>
        /// Chosen bank entry. SaveAsync parses its Value into the IndianBank enum.
        /// </summary>
        public CustomList<string, string> SelBankName
        {
            get { return _selBankName; }
            set
            {
                SetProperty(ref _selBankName, value, nameof(SelBankName));
            }
        }

        /// <summary>
        /// Display text of the bank, set from SelBankName in OnEdit.
        /// </summary>
        public string BankNameText
        {
            get { return _bankNameText; }
            set
            {
                SetProperty(ref _bankNameText, value, nameof(BankNameText));
            }
        }

        string _bankNameText;

        List<CustomList<string, string>> _banksClc;

        public List<CustomList<string, string>> BanksClc
        {
            get
            {
                if (_banksClc == null)
                    _banksClc = new List<CustomList<string, string>>();
                return _banksClc;
            }
            set
            {
                SetProperty(ref _banksClc, value, nameof(BanksClc));
            }
        }


        List<string> _transactionTypeClc;
        /// <summary>
        /// Built on first read with the two selectable reference types, Sale and Purchase.
        /// </summary>
        public List<string> TransactionTypeClc
        {
            get
            {
                if (_transactionTypeClc == null)
                    _transactionTypeClc = new List<string>() { TransactionType.Sale.ToString(), TransactionType.Purchase.ToString() };
                return _transactionTypeClc;
            }
            set
            {
                SetProperty(ref _transactionTypeClc, value, nameof(TransactionTypeClc));
            }
        }

        private List<string> _accountTypesClc;
        /// <summary>
        /// All account type names except Both. GetBillAmount uses Both to query across account
        /// types.
        /// </summary>
        public List<string> AccountTypesClc
        {
            get
            {
                if (_accountTypesClc == null)
                {
                    var accounttypes = CommonLib.CommonFunc.GetEnumValues(typeof(AccountType));
                    accounttypes.Remove(AccountType.Both.ToString());
                    _accountTypesClc = accounttypes;
                }
                return _accountTypesClc;
            }
            set
            {
                SetProperty(ref _accountTypesClc, value, nameof(AccountTypesClc));
            }
        }

        public bool ShowAccountType
        {
            get
            {
                return _showAccountType;
            }

            set
            {
                SetProperty(ref _showAccountType, value, nameof(ShowAccountType));
            }
        }

        bool _showAccountType;
        bool _showTransactionType;
        bool _showChequeInfo;
        bool _showPrintChequeButton;
        bool _showRefPayamentReceiptNumber;
        PaymentType _paymentType;

        public bool ShowTransactionType
        {
            get
            {
                return _showTransactionType;
            }

            set
            {
                SetProperty(ref _showTransactionType, value, nameof(ShowTransactionType));
            }
        }

        public bool ShowChequeInfo
        {
            get
            {
                return _showChequeInfo;
            }

            set
            {
                SetProperty(ref _showChequeInfo, value, nameof(ShowChequeInfo));
            }
        }

        public bool ShowPrintChequeButton
        {
            get
            {
                return _showPrintChequeButton;
            }

            set
            {
                SetProperty(ref _showPrintChequeButton, value, nameof(ShowPrintChequeButton));
            }
        }

        public bool ShowRefPayamentReceiptNumber
        {
            get
            {
                return _showRefPayamentReceiptNumber;
            }

            set
            {
                SetProperty(ref _showRefPayamentReceiptNumber, value, nameof(ShowRefPayamentReceiptNumber));
            }
        }

        string _selAccountType;
        /// <summary>
        /// Enum.Parse throws on null or an unknown name. With a partner selected and nothing
        /// loading, a change refreshes the party totals for the new account type.
        /// </summary>
        public string SelAccountType
        {
            get
            {
                return _selAccountType;
            }

            set
            {
                SetProperty(ref _selAccountType, value, nameof(SelAccountType));
                AccountType accountType = (AccountType)Enum.Parse(typeof(AccountType), _selAccountType);
                if(SelectedPartner!=null)
                {
                    if (!(_fromTransaction || _isEditingStart))
                    {
                        GetPartyTotalAmount(SelectedPartner.Id, accountType);
                    }
                }
            }
        }

        List<string> _refReceiptNumClc;
        public List<string> RefReceiptNumClc
        {
            get
            {
                if (_refReceiptNumClc == null)
                    FillRefReceiptNumbers();
                return _refReceiptNumClc;
            }
            set
            {
                SetProperty(ref _refReceiptNumClc, value, nameof(RefReceiptNumClc));
            }
        }

        List<TransactionHeadListEntity> _transactionHeadList;

        string _vehicleNumber = string.Empty;
        /// <summary>
        /// The property turns null into an empty string, while the value is also written through to
        /// Item.Head.VehicleNumber as given.
        /// </summary>
        public string VehicleNumber
        {
            get => _vehicleNumber;
            set
            {
                SetProperty(ref _vehicleNumber, value == null ? string.Empty : value, nameof(VehicleNumber));
                Item.Head.VehicleNumber = value;
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// Starts true. ReadVisibility replaces it from the setting file, and AddTransactionSetting
        /// reads it.
        /// </summary>
        bool _showVehicleNumber = true;
        public bool ShowVehicleNumber
        {
            get => _showVehicleNumber;
            set
            {
                SetProperty(ref _showVehicleNumber, value, nameof(ShowVehicleNumber));
            }
        }

        /// <summary>
        /// Fills Partners for the current receipt type: customers for Sale, and for Income, which
        /// GetRefTransactionType maps to Sale; dealers otherwise. PartnerText is set to "Dealer
        /// Name" only on the dealer side. Nothing happens while the type is null.
        /// </summary>
        void FillRefReceiptNumbers()
        {
            if (SelRefReceiptType == null)
                return;
            var transactionType = GetRefTransactionType();
            if (transactionType == TransactionType.Sale)
            {
                Partners = _managePartner.ListCustomers().ConvertListToObservableCollection();
                _fullPartnerList = Partners.ConvertObservablecollectionToList();
            }
            else
            {
                Partners = _managePartner.ListDealers().ConvertListToObservableCollection();
                PartnerText = "Dealer Name";
                _fullPartnerList = Partners.ConvertObservablecollectionToList();
            }

        }

        public string _selectedPaymentType = PaymentType.Cash.ToString();
        /// <summary>
        /// A change updates the description caption and the cheque field visibility through
        /// SetDescription.
        /// </summary>
        public string SelectedPaymentType
        {
            get
            {
                return _selectedPaymentType;
            }

            set
            {
                SetProperty(ref _selectedPaymentType, value, nameof(SelectedPaymentType));
                SetDescription();
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// Loads the selected invoice's balance and proposes it as the deposit. For the None
        /// invoice there is no bill, and the deposit becomes what is left over the previous
        /// balance: deposit 500 and balance 300 give 200, and a deposit of 0 gives 0. Otherwise it
        /// finds the invoice among the partner's heads, sums the payments already referencing it
        /// and sets the deposit to the bill minus those payments.
        /// </summary>
        void GetBillAmount()
        {
            decimal remaining = 0;
            if (_selectedInvoice.InvoiceNumber == "None")
            {
                if (_deposit != 0)
                {
                    remaining = _deposit - _remainingBalance;
                }

                BillAmount = 0m;
                RemainingBalance = 0m;
                ShowBillAmount = false;
                Deposit = remaining;
                return;
            }

            ShowBillAmount = true;
            bool isCustomer = false, isDealer = false;
            IsCustomer(ref isCustomer, ref isDealer);

            // Open date range and both account types, so any invoice of the partner can match by
            // receipt number.
            PagingControlProject.SortData sortData = new PagingControlProject.SortData("Date", ListSortDirection.Ascending, "");
            sortData.FromDate = DateTime.MinValue;
            sortData.ToDate = DateTime.MaxValue;
            sortData.ColumnName = "Date";
            sortData.CompanyId = Common.CommonInfo.SelectedCompanyId;
            var partnerTransactions = _manageTransactions.ListHead(SelectedPartner.Id, isCustomer, isDealer, AccountType.Both, sortData, false);

            partnerTransactions = partnerTransactions.Where(x => x.Head.ReceiptNumber == _selectedInvoice.ReceiptNumber).ToList();
            BillAmount = partnerTransactions.Where(x => x.Head.ReceiptNumber == _selectedInvoice.ReceiptNumber).FirstOrDefault().Head.TotalPrice;

            if (_deposit != 0)
            {
                remaining = _deposit - _remainingBalance;
            }


            // Example: bill 1000 with 400 already paid gives a balance, and so a proposed deposit,
            // of 600.
            var totalDepositList = _manageTransactions.ListHeadByReferenceReceipt(_selectedInvoice.ReceiptNumber);
            TotalDepositAmount = totalDepositList.Sum(x => x.Head.TotalPrice);
            RemainingBalance = _billAmount - _totalDepositAmount;
            IsDepositFocused = true;
            this.Deposit = RemainingBalance;

        }

        decimal _billAmount;

        public decimal BillAmount
        {
            get
            {
                return _billAmount;
            }

            set
            {
                SetProperty(ref _billAmount, value, nameof(BillAmount));
            }
        }

        /// <summary>
        /// Cash, UPI and bank transfer use the caption from the setting file and hide the cheque
        /// fields. Any other payment type is captioned "Cheque No" and shows the cheque fields when
        /// the reference is a sale or purchase.
        /// </summary>
        private void SetDescription()
        {
            if (_selectedPaymentType == PaymentType.Cash.ToString() || _selectedPaymentType == PaymentType.UPI.ToString() || _selectedPaymentType == PaymentType.BankTransfer.ToString())
            {
                DescriptionText = _descriptionTextInSettingFile;
                ShowChequeInfo = false;
            }
            else
            {
                DescriptionText = "Cheque No";

                if (Item.Head.ReferenceTransactionType == TransactionType.Purchase || Item.Head.ReferenceTransactionType == TransactionType.Sale)
                {
                    ShowChequeInfo = true;
                    ShowPrintChequeButton = ShowChequeInfo ? false : false;
                }
            }
        }

        string _descriptionText;
        /// <summary>
        /// Caption of the description field. The entered text itself is DescriptionValue, which
        /// SaveAsync stores.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }

            set
            {
                SetProperty(ref _descriptionText, value, nameof(DescriptionText));
            }
        }

        /// <summary>
        /// Names of all PaymentType values. The constructor selects the first one for new payments.
        /// </summary>
        public List<string> PaymentTypeList { get; set; }

        TransactionType _transactionTypes;
        ObservableCollection<string> _receiptNumberList;
        public ObservableCollection<string> ReceiptNumberList
        {
            get
            {
                return _receiptNumberList;
            }

            set
            {
                SetProperty(ref _receiptNumberList, value, nameof(ReceiptNumberList));
            }
        }

        string _descriptionValue;
        public string DescriptionValue
        {
            get { return _descriptionValue; }
            set
            {
                SetProperty(ref _descriptionValue, value, nameof(DescriptionValue));
                SetIsEditedValue(true);
            }
        }

        decimal _advancePaymentDiscount;
        public decimal AdvancePaymentDiscount
        {
            get
            {
                return _advancePaymentDiscount;
            }

            set
            {
                SetProperty(ref _advancePaymentDiscount, value, nameof(AdvancePaymentDiscount));
                SetIsEditedValue(true);
            }
        }

        string _invoiceNumberText;
        public string InvoiceNumberText
        {
            get { return _invoiceNumberText; }
            set
            {
                SetProperty(ref _invoiceNumberText, value, nameof(InvoiceNumberText));
                SetIsEditedValue(true);
            }
        }

        private decimal _windowHeight = 550;
        public decimal WindowHeight
        {
            get
            {
                return _windowHeight;
            }

            set
            {
                SetProperty(ref _windowHeight, value, nameof(WindowHeight));
            }
        }

        /// <summary>
        /// Net payments for the party on the current side. For the sale side it is payments tied to
        /// the reference type minus those tied to its opposite; for other sides it is the reverse.
        /// The result is rounded to two decimals. E.g. sale side 5000 and opposite 1000 give 4000;
        /// purchase side 3000 and opposite 500 give -2500. Errors are logged and give 0.
        /// </summary>
        decimal FetchPreviousDepositSum(string partnerId, AccountType accountType)
        {
            try
            {

                var transactionType = GetRefTransactionType();
                var depositSum = _manageTransactions.ListHeadByPartnerId(partnerId, accountType, _transactionTypes, transactionType);
                var totalDepositSum = depositSum.Select(x => x.Head.TotalPrice).Sum();
                var paymentOpp = _manageTransactions.ListHeadByPaymentOpp(partnerId, accountType, _transactionTypes, GetRefOppositeTransactionType());
                var totalPaymentOppSum = paymentOpp.Select(x => x.Head.TotalPrice).Sum();

                if (transactionType == TransactionType.Sale)
                {
                    totalDepositSum -= totalPaymentOppSum;
                }
                else
                {
                    totalDepositSum = totalPaymentOppSum - totalDepositSum;
                }

                return Math.Round(totalDepositSum, 2);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Net invoiced amount: invoices of the reference type minus the opposite type for sales,
        /// the reverse otherwise. For GST accounts the opening balance of the first matched head's
        /// partner is added for Receive parties and subtracted for Pay parties. With no matching
        /// heads it is not applied. Example, GST sale side: 10000 sales, 2000 opposite and a
        /// Receive opening balance of 500 give 8500.
        /// </summary>
        decimal FetchPartyTotalAmount(string partnerId, AccountType accountType)
        {
            try
            {
                bool isMarkgforGST = accountType == AccountType.GST;
                var heads = _manageTransactions.ListHeadByInvoiceType(partnerId, accountType, GetRefTransactionType(), isMarkgforGST);
                var opposite = _manageTransactions.ListHeadByOppositeInvoiceType(partnerId, accountType, GetRefOppositeTransactionType(), isMarkgforGST);

                var headTotalSum = heads.Select(x => x.Head.TotalPrice).Sum();
                var oppositeTotalSum = opposite.Select(x => x.Head.TotalPrice).Sum();
                if (GetRefTransactionType() == TransactionType.Sale)
                {
                    headTotalSum -= oppositeTotalSum;
                }
                else
                {
                    headTotalSum = oppositeTotalSum - headTotalSum;
                }

                var party = heads.FirstOrDefault()?.Partner;
                if (party != null)
                {
                    if (party.ReceivePay == ReceivePayType.Receive && accountType == AccountType.GST)
                    {
                        headTotalSum += party.OpeningBalance == null ? 0 : party.OpeningBalance.Value;
                    }

                    if (party.ReceivePay == ReceivePayType.Pay && accountType == AccountType.GST)
                    {
                        headTotalSum -= party.OpeningBalance == null ? 0 : party.OpeningBalance.Value;
                    }
                }

                return Math.Round(headTotalSum, 2);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Due is the net invoiced amount minus net payments, rounded, e.g. 8500 and 4000 give
        /// 4500.
        /// </summary>
        decimal FetchPartyTotalDue(string partnerId, AccountType accountType)
        {
            var totalSum = FetchPartyTotalAmount(partnerId, accountType);
            var previousDeposit = FetchPreviousDepositSum(partnerId, accountType);
            return Math.Round(totalSum - previousDeposit, 2);
        }

        /// <summary>
        /// Maps the receipt type text to the reference type. Income and anything unrecognised, null
        /// included, fall back to Sale.
        /// </summary>
        TransactionType GetRefTransactionType()
        {
            if (SelRefReceiptType == "Purchase")
                return TransactionType.Purchase;
            else if (SelRefReceiptType == "Sale")
                return TransactionType.Sale;
            else if (SelRefReceiptType == "Expense")
                return TransactionType.Expense;

            return TransactionType.Sale;
        }

        /// <summary>
        /// Opposite side used when netting totals. An unrecognised type falls back to Sale.
        /// </summary>
        TransactionType GetRefOppositeTransactionType()
        {
            if (SelRefReceiptType == "Purchase")
                return TransactionType.Sale;
            else if (SelRefReceiptType == "Sale")
                return TransactionType.Purchase;
            else if (SelRefReceiptType == "Expense")
                return TransactionType.Income;
            else if (SelRefReceiptType == "Income")
                return TransactionType.Expense;

            return TransactionType.Sale;
        }

        /// <summary>
        /// Turns the current head into a new, unsaved advance payment. A null Id makes the next
        /// save insert a record. The receipt number is taken from the local maximum in single-user
        /// mode and issued by the data layer otherwise, as in the constructor.
        /// </summary>
        private void InitPaymnetScreen(object parameter)
        {
            log.Debug("New " + ItemName + " button");
            // Partner, reference type, account type and bank stay on the head, so the new payment
            // continues with the same party.
            Item.Head.Id = null;
            Item.Head.TransactionType = TransactionType.Payment;
            Item.Head.TransactionStatus = TransactionStatus.Unpaid;
            Item.Head.Date = DateTime.Now;
            Item.Head.InvoiceDate = DateTime.Now;
            bool isSale = Item.Head.ReferenceTransactionType == TransactionType.Sale;
            string maxReceiptNumber = _manageTransactions.MaxPaymentNumber(isSale);
            ReceiptNumber = _fileConfig.IsMultiUser == "false" ? CommonLib.CommonFunc.IncreamentReceiptNumberForPayment(maxReceiptNumber, isSale) : _manageTransactions.NextPaymentNumber(isSale);
            // Hands the new number to CommonFunc's shared receipt-number state.
            CommonLib.CommonFunc.SetCurrentReceiptNumberForPayment(_receiptNumber);

        }

        /// <summary>
        /// Hands out consecutive payment numbers across instances. The first call only records the
        /// given model's number. Later calls increment from the last number handed out, assign it
        /// to the model and store it, so successive calls get successive numbers.
        /// </summary>
        private void GetReceiptNumberForPayment(EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel)
        {
            if (currentReceiptNumberForPayment == null)
            {
                currentReceiptNumberForPayment = editPartyPaymentTransactionViewModel.ReceiptNumber;
                return;
            }

            bool isSale = Item.Head.ReferenceTransactionType == TransactionType.Sale;
            editPartyPaymentTransactionViewModel.ReceiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumberForPayment(currentReceiptNumberForPayment, isSale);
            currentReceiptNumberForPayment = editPartyPaymentTransactionViewModel.ReceiptNumber;
        }

        /// <summary>
        /// Builds a new payment model through the service provider, which supplies the constructor
        /// arguments not passed here, with newRecord true and type Payment. It is returned through
        /// both out parameters with a normal window state.
        /// </summary>
        private void GetPartyPaymentTransactionViewObject(out EditItemModel<TransactionHeadListEntity> ETVM, TransactionHeadListEntity Item, out EditPartyPaymentTransactionViewModel editPartyPaymentTransactionViewModel)
        {
            var transactionTypr = TransactionType.Payment;
            editPartyPaymentTransactionViewModel = ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(_serviceProvider, Item, true, ItemName, transactionTypr);
            ETVM = editPartyPaymentTransactionViewModel;
            ETVM.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Set by DoSave. It lets a zero deposit through and skips the branch that updates a
        /// referenced invoice.
        /// </summary>
        private bool _savingFromInvoice;
        string _transactionHeadId;
        /// <summary>
        /// Chooses AddTransactionAsync over ModifyTransactionAsync in SaveAsync. Set by the
        /// constructor and DoSave.
        /// </summary>
        bool _isNew;
        /// <summary>
        /// Id of the existing advance-discount record found by GetAdvancePaymentDiscount. Null
        /// means none exists yet.
        /// </summary>
        string _advancePaymentDiscountHeadId;
        /// <summary>
        /// Save entry used from an invoice screen. isNew picks insert or modify. The head Id is
        /// copied out only when non-empty; otherwise the caller's value is kept.
        /// </summary>
        public void DoSave(ref string transactionHeadId, bool isNew)
        {
            _savingFromInvoice = true;
            _isNew = isNew;
            Save("");
            if (!string.IsNullOrEmpty(_transactionHeadId))
            {
                transactionHeadId = _transactionHeadId;
            }
        }

        public delegate void SaveDlg(Entity Item);
        public event SaveDlg OnSave;
        /// <summary>
        /// Starts the save. Its checks run before its first wait, so a refusal has already ended it
        /// with false and Save returns false; otherwise Save returns true straight away, the OnSave
        /// event comes later on the UI thread, and the edited flag is cleared even if the save then
        /// fails; that failure is shown as an error.
        /// </summary>
        protected override bool Save(object isAdjustAmountInNextReceipt)
        {
            // The task is kept in _saving so DoOpenInvoiceList can await it. The continuation runs
            // on the captured UI context.
            var saving = _saving = SaveAsync(isAdjustAmountInNextReceipt);
            saving.ContinueWith((t) =>
            {
                if (t.Exception != null)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, t.Exception.Message);
                }

                if (t.Result == true)
                {
                    if (OnSave != null)
                    {
                        OnSave(null);
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

           
            // A refusing check returns before any await, so the task has already finished with
            // false here.
            if (saving.IsCompleted && !saving.Result)
                return false;

            SetIsEditedValue(false);
            return true;
        }
        async Task<bool> SaveAsync(object isAdjustAmountInNextReceipt)
        {
            try
            {
                log.Debug("Save " + ItemName);
                // The checks run in this order, each stopping the save with its own message:
                // partner, then a positive deposit (unless saving from an invoice screen), then
                // account type.
                if (SelectedPartner == null)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please select Party");
                    return false;
                }
                if (_deposit <= 0 && !_savingFromInvoice)
                {
                    NotificationProvider.Error("deposit", "deposit amount should be more than zero");
                    return false;
                }
                if (string.IsNullOrEmpty(_selAccountType))
                {
                    NotificationProvider.Error(Common.CommonInfo.MESSAGE_BOX_CAPTION, $@"Please select account type.");
                    return false;
                }


                // Only a boxed true counts. The empty string passed by Print and DoSave means no
                // adjustment.
                var isAdjustTotalAmount = isAdjustAmountInNextReceipt is bool && (bool)isAdjustAmountInNextReceipt;

                Item.Head.PartnerId = SelectedPartner.Id;
                // GetTotalPrice decides how much of the deposit this payment records.
                Item.Head.TotalPrice = GetTotalPrice(isAdjustTotalAmount);
                Item.Head.Date = this.TransactionDate;
                Item.Partner = SelectedPartner;
                Item.Head.ReceiptNumber = _receiptNumber;
                Item.Head.InvoiceNumber = _invoiceNumber;
                Item.Head.AccountType = (AccountType)System.Enum.Parse(typeof(AccountType), _selAccountType);
                Item.Head.MarkForGST = Item.Head.AccountType == AccountType.GST;
                Item.Head.VehicleNumber = VehicleNumber;
                // Without a real invoice the reference is stored as "None", which OnEdit turns
                // back into the None sentinel.
                if (_selectedInvoice != null && _selectedInvoice.InvoiceNumber != "None")
                {
                    Item.Head.ReferenceReceiptNumber = _selectedInvoice.ReceiptNumber;
                }
                else
                {
                    Item.Head.ReferenceReceiptNumber = "None";
                }

                Item.Head.ReferenceTransactionType = GetRefTransactionType();
                Item.Head.PaymentType = (PaymentType)Enum.Parse(typeof(PaymentType), SelectedPaymentType);
                Item.Head.Description = DescriptionValue;


                // Runs after the receipt number and account type are on the head, because the
                // discount record copies both.
                AddAdvancePaymentDiscount(_advancePaymentDiscount);

                object indianBank;
                // The bank value is the enum's number as text. A null value leaves the head's bank
                // unchanged.
                System.Enum.TryParse(typeof(IndianBank), _selBankName?.Value, out indianBank);

                if (indianBank != null)
                {
                    Item.Head.BankName = (IndianBank)indianBank;
                }

                // Payments carry no products, so a single empty body row is sent.
                List<TransactionBodyListEntity> tmpBody = new List<TransactionBodyListEntity>();
                tmpBody.Add(new TransactionBodyListEntity()
                {
                    Body = new TransactionBodyEntity(),
                    Product = new ProductEntity()
                });

                bool result = false;
                string transactionHeadId = null;
                // Paying against a real invoice writes the payment and the invoice's new paid
                // status together.
                if (_selectedInvoice != null && _selectedInvoice.InvoiceNumber != "None" && !_savingFromInvoice)
                {
                    // Example: balance 600 with a deposit of 600 or more marks the invoice Paid,
                    // and a deposit of 400 marks it Partial_Paid.
                    var refTransaction = await _manageTransactions.GetHeadAsync(Item.Head.ReferenceReceiptNumber, Item.Head.ReferenceTransactionType);
                    refTransaction.TransactionStatus = GetTransactionStatus(_deposit, _remainingBalance);
                    result = _manageTransactions.AddOrModifyTransaction(Item.Head, tmpBody, refTransaction);
                }
                else
                {
                    if (_isNew)
                        result = await _manageTransactions.AddTransactionAsync(Item.Head, tmpBody, null);
                    else
                        result = await _manageTransactions.ModifyTransactionAsync(Item.Head, tmpBody, null);
                }

                _transactionHeadId = transactionHeadId;

                if (result)
                {
                    SetIsEditedValue(false);
                }

                // In single-user mode a database sync starts in the background and is not awaited.
                // Its outcome does not affect the returned result.
                if (_fileConfig.IsMultiUser == "false")
                {
                    SyncHelper syncHelper = new SyncHelper(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
                    Task.Run(async () => { await syncHelper.SyncDatabaseAsync(); });
                }

                return result;

            }
            catch (Exception ex)
            {
                // Exceptions end here, so callers get false rather than a faulted task.
                log.Error(ex);
                NotificationProvider.Error(Common.CommonInfo.Caption, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Looks up the discount record for this receipt, inward for sales and outward otherwise.
        /// It remembers the record's Id and returns its amount, or returns 0 when none exists.
        /// </summary>
        private decimal GetAdvancePaymentDiscount()
        {
            TransactionType _referenceTransactionType = Item.Head.ReferenceTransactionType == TransactionType.Sale ?
                TransactionType.AdvancePaymentInDiscount : TransactionType.AdvancePaymentOutDiscount;

            var discountAdvancePaymentTransaction = _manageTransactions.ListHeadByTypeAndRef(_referenceTransactionType, Item.Head.ReceiptNumber);
            if (discountAdvancePaymentTransaction != null)
            {
                _advancePaymentDiscountHeadId = discountAdvancePaymentTransaction.Head.Id;
                return discountAdvancePaymentTransaction.Head.TotalPrice;
            }
            return 0;
        }

        /// <summary>
        /// Writes the discount as its own transaction. Nothing happens when no record exists and
        /// the amount is 0, but an existing record is rewritten even with 0. A stored Id makes this
        /// an update. Its receipt number is "AD_" plus the payment's, e.g. 15 becomes AD_15, and it
        /// references the payment's receipt number.
        /// </summary>
        private void AddAdvancePaymentDiscount(decimal advanceCashDiscount)
        {

            if (_advancePaymentDiscountHeadId == null && advanceCashDiscount == 0)
                return;

            TransactionHeadListEntity transactionHeadListEntity = new TransactionHeadListEntity();
            TransactionHeadEntity transactionHeadEntity = new TransactionHeadEntity();
            transactionHeadListEntity.Head = transactionHeadEntity;
            transactionHeadListEntity.Head.Id = _advancePaymentDiscountHeadId;
            transactionHeadListEntity.Head.PartnerId = SelectedPartner.Id;
            transactionHeadListEntity.Head.TotalPrice = advanceCashDiscount;
            transactionHeadListEntity.Head.Date = this.TransactionDate;
            transactionHeadListEntity.Partner = SelectedPartner;
            transactionHeadListEntity.Head.ReceiptNumber = "AD_" + _receiptNumber;
            transactionHeadListEntity.Head.AccountType = (AccountType)System.Enum.Parse(typeof(AccountType), _selAccountType);
            // Reads the account type that SaveAsync has already set on the payment head.
            transactionHeadListEntity.Head.MarkForGST = Item.Head.AccountType == AccountType.GST;
            transactionHeadListEntity.Head.ReferenceReceiptNumber = Item.Head.ReceiptNumber;
            transactionHeadListEntity.Head.ReferenceTransactionType = TransactionType.Payment;
            transactionHeadListEntity.Head.TransactionType = Item.Head.ReferenceTransactionType == TransactionType.Sale ?
                TransactionType.AdvancePaymentInDiscount : TransactionType.AdvancePaymentOutDiscount;
            transactionHeadListEntity.Head.PaymentType = (PaymentType)Enum.Parse(typeof(PaymentType), SelectedPaymentType);
            transactionHeadListEntity.Head.Description = "Advance Payment Discount";

            List<TransactionBodyListEntity> tmpBody = new List<TransactionBodyListEntity>();
            tmpBody.Add(new TransactionBodyListEntity()
            {
                Body = new TransactionBodyEntity(),
                Product = new ProductEntity()
            });

            _manageTransactions.AddOrModifyTransaction(transactionHeadListEntity.Head, tmpBody, (List<ImageModel>)null);
        }

        /// <summary>
        /// Amount this payment records. Without a real invoice, or when the invoice balance is 0,
        /// it is the full deposit. With a balance, the adjust flag caps it at that balance: balance
        /// 300 and deposit 500 give 300 with the flag and 500 without it.
        /// </summary>
        decimal GetTotalPrice(bool isAdjustAmountInNextReceipt)
        {
            if (_selectedInvoice == null || _selectedInvoice.InvoiceNumber == "None")
            {
                return _deposit;
            }
            else
            {
                if (_remainingBalance == 0)
                {
                    return _deposit;
                }
                else
                {
                    if (isAdjustAmountInNextReceipt)
                    {
                        if (_deposit > _remainingBalance)
                        {
                            return _remainingBalance;
                        }
                        else
                        {
                            return _deposit;
                        }
                    }
                    else
                    {
                        return _deposit;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the deposit with the amount still open on the invoice. A deposit of at least
        /// that amount gives Paid, and a smaller one gives Partial_Paid.
        /// </summary>
        TransactionStatus GetTransactionStatus(decimal deposit, decimal billAmount)
        {
            if (deposit >= billAmount)
            {
                return TransactionStatus.Paid;
            }
            else if (deposit < billAmount)
            {
                return TransactionStatus.Partial_Paid;
            }
            else if (deposit == 0)
            {
                return TransactionStatus.Unpaid;
            }

            return TransactionStatus.Unpaid;
        }

        /// <summary>
        /// First head whose Id differs from the current head's, or null.
        /// </summary>
        TransactionHeadListEntity ExceptCurrentTransaction(List<TransactionHeadListEntity> transaction)
        {
            return transaction.Where(x => x.Head.Id != Item.Head.Id).FirstOrDefault();
        }

        public bool ComboOpen
        {
            get { return _comboOpen; }
            set
            {
                SetProperty(ref _comboOpen, value, nameof(ComboOpen));
            }
        }


        public string SearchText
        {
            get { return _searchText; }
            set
            {
                SetProperty(ref _searchText, value, nameof(SearchText));
            }
        }

        public ICommand FilterCommand
        {
            get
            {
                if (_filterCommand == null)
                {
                    _filterCommand = new RelayCommand(FilterItems, (object p) => { return true; });
                }

                return _filterCommand;
            }

            set
            {
                SetProperty(ref _filterCommand, value, nameof(FilterCommand));
            }
        }

        /// <summary>
        /// Opens the dropdown and shows partners whose name contains the search text, ignoring
        /// case. An empty search shows an empty list rather than every partner.
        /// </summary>
        protected void FilterItems(object paramter)
        {
            ComboOpen = true;
            if (!string.IsNullOrEmpty(SearchText))
            {
                Partners = _fullPartnerList.Where(s => s.Name.ToLower().Contains(SearchText.ToLower())).ConvertListToObservableCollection();
            }
            else
            {
                Partners = new ObservableCollection<PartnerEntity>();

            }
        }
        bool _comboOpen;
        public string _searchText;
        ICommand _filterCommand;
        private IEnumerable<CustomList> _list;
        private ICommand _openPartyListCommand;
        private ICommand _printChequeCommand;
        private ICommand _openInvoiceListCommand;
        private ICommand _openInvoiceListFromDepositCommand;

        /// <summary>
        /// Only records the flag. Close reads it to decide whether to ask before discarding.
        /// </summary>
        private void SetIsEditedValue(bool value)
        {
            this._isEdited = value;
        }
        public bool _isEdited;

        /// <summary>
        /// With unsaved edits the user is asked first. Answering No keeps the window open and
        /// returns false.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (_isEdited)
            {
                if (MessageBox.Show("Exit Without Save?", Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    return CloseFinally(parameter);
                }
                else
                {
                    return false;
                }
            }

            return CloseFinally(parameter);
        }

        /// <summary>
        /// A Window parameter is closed directly. Without a parameter, CloseWindowFlag is raised
        /// for the hosting view. Any other parameter closes nothing but still returns true.
        /// </summary>
        bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window)
                {
                    (parameter as Window).Close();
                }
            }
            else
            {
                this.CloseWindowFlag = true;
            }

            return true;
        }

        /// <summary>
        /// Opens the modal settings window for the sale or purchase side, then re-reads the setting
        /// file. That re-read resets the account type and may replace the selected invoice. The
        /// edited flag is cleared afterwards.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            bool isSale = Item.Head.ReferenceTransactionType == TransactionType.Sale ? true : false;
            CommonFuncDI commonFuncDI = new CommonFuncDI();
            SettingEditPartyPaymentTransactionViewModel settingEditItemModel = ActivatorUtilities.CreateInstance<SettingEditPartyPaymentTransactionViewModel>(_serviceProvider, true, "", isSale);

            settingEditItemModel.WindowState = WindowState.Normal;
            EditItemWindow settingItemWindow = new EditItemWindow();
            settingItemWindow.DataContext = settingEditItemModel;
            settingItemWindow.ShowDialog();
            ReadVisibility();
            SetIsEditedValue(false);
            return true;
        }

        /// <summary>
        /// When true, OnEdit loads the linked advance payment discount.
        /// </summary>
        public bool ShowAdvancePaymentDiscount
        {
            get
            {
                return _showAvancePaymentDiscount;
            }

            set
            {
                SetProperty(ref _showAvancePaymentDiscount, value, nameof(ShowAdvancePaymentDiscount));
            }
        }

        bool _showAvancePaymentDiscount;

        public bool ShowReceiptNumber
        {
            get
            {
                return _showReceiptNumber;
            }

            set
            {
                SetProperty(ref _showReceiptNumber, value, nameof(ShowReceiptNumber));
            }
        }
        public bool ShowTransaction
        {
            get
            {
                return _showTransaction;
            }

            set
            {
                SetProperty(ref _showTransaction, value, nameof(ShowTransaction));
            }
        }

        public bool ShowPaymentType
        {
            get
            {
                return _showPaymentType;
            }

            set
            {
                SetProperty(ref _showPaymentType, value, nameof(ShowPaymentType));
            }
        }

        public bool ShowPurchaseInvoiceNumber
        {
            get
            {
                return _showPurchaseInvoiceNumber;
            }

            set
            {
                SetProperty(ref _showPurchaseInvoiceNumber, value, nameof(ShowPurchaseInvoiceNumber));
            }
        }

        public bool ShowDescriptionText
        {
            get
            {
                return _showDescriptionText;
            }

            set
            {
                SetProperty(ref _showDescriptionText, value, nameof(ShowDescriptionText));
            }
        }
        string _descriptionTextInSettingFile;


        public bool ShowInvoiceNumber
        {
            get
            {
                return _showInvoiceNumber;
            }

            set
            {
                SetProperty(ref _showInvoiceNumber, value, nameof(ShowInvoiceNumber));
            }
        }

        public bool _showReceiptNumber;
        bool _showTransaction;
        bool _showPaymentType;


        public bool _showPurchaseInvoiceNumber;

        public bool _showDescriptionText;
        public bool _showInvoiceNumber;

        /// <summary>
        /// Loads display settings from the store-type setting file. When the file does not exist,
        /// every flag keeps its current value. Sale payments read the PartyPaymentEdit node and all
        /// others PartyPaymentOutEdit, with the default given in each call.
        /// </summary>
        private void ReadVisibility()
        {

            string path = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(path))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            bool isSale = Item.Head.ReferenceTransactionType == TransactionType.Sale;
            string SettingsName = "PartyPaymentEdit";
            if (!isSale)
            {
                SettingsName = "PartyPaymentOutEdit";
            }
            var nod = doc.SelectSingleNode("//" + SettingsName);
            ShowReceiptNumber = _commonFuncDI.ReadeAttr(nod, "ShowReceiptNumber", true);
            ShowTransaction = _commonFuncDI.ReadeAttr(nod, "ShowTransaction", true);
            ShowPaymentType = _commonFuncDI.ReadeAttr(nod, "ShowPaymentType", true);
            ShowPurchaseInvoiceNumber = _commonFuncDI.ReadeAttr(nod, "ShowPurchaseInvoiceNumber", false);
            ShowDescriptionText = _commonFuncDI.ReadeAttr(nod, "ShowDescriptionText", true);
            ShowAccountTypeValueInSettingFile = _commonFuncDI.ReadeAttr(nod, "ShowAccountType", false);
            ShowAdvancePaymentDiscount = _commonFuncDI.ReadeAttr(nod, "ShowAdvancePaymentDiscount", false);
            ShowVehicleNumber = _commonFuncDI.ReadeAttr(nod, "ShowVehicleNumber", false);
            // Admins get the account type selector only when the setting allows it. Other users
            // never get it.
            if (Common.CommonInfo.UserRole == RoleEnum.Admin)
            {
                if (ShowAccountTypeValueInSettingFile)
                {
                    ShowAccountType = true;
                }
                else
                {
                    ShowAccountType = false;
                }

            }
            else
            {
                ShowAccountType = false;
            }

           
            // Caption that SetDescription uses for cash, UPI and bank transfer payments.
            _descriptionTextInSettingFile = _commonFuncDI.ReadeAttrAsStr(nod, "DescriptionText", "value", "Desciption");

            // Default account type. For admins it comes from the setting's value attribute: "GST"
            // gives GST, and anything else, empty included, gives NonGST. Every other user gets
            // GST.
            string _selAccountTypeFormSetting = null;
            if (Common.CommonInfo.UserRole == RoleEnum.Admin)
            {
                _selAccountTypeFormSetting = _commonFuncDI.ReadeAttrAsStr(nod, "ShowAccountType", "value", "");
              

                if (!string.IsNullOrEmpty(_selAccountTypeFormSetting))
                {
                    if (_selAccountTypeFormSetting == "GST")
                    {
                        _selAccountTypeFormSetting = Enum.GetName(typeof(AccountType), AccountType.GST);
                    }
                    else
                    {
                        _selAccountTypeFormSetting = Enum.GetName(typeof(AccountType), AccountType.NonGST);
                    }
                }
                else
                {
                    _selAccountTypeFormSetting = Enum.GetName(typeof(AccountType), AccountType.NonGST);
                }
            }
            else
            {
                _selAccountTypeFormSetting = Enum.GetName(typeof(AccountType), AccountType.GST);
            }


            // Goes through the setter, which refreshes party totals when a partner is already
            // chosen and nothing is loading.
            SelAccountType = _selAccountTypeFormSetting;

            // Mandi stores preselect an invoice by receipt number, defaulting to "None". Other
            // stores preselect by invoice number only when the setting names one; "Both" means no
            // preselection.
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
            {
                ShowInvoiceNumber = _commonFuncDI.ReadeAttr(nod, "ShowReferenceInvoiceNumber", false);
                ShowInvoiceNumber = _commonFuncDI.ReadeAttr(nod, "ShowReferenceInvoiceNumber", false);
                String _defaultReceiptno = _commonFuncDI.ReadeAttrAsStr(nod, "ShowReferenceInvoiceNumber", "value", "None");
                if (_defaultReceiptno != "Both")
                {
                    SelectedInvoice = new InvoiceListEntity()
                    {
                        ReceiptNumber = _defaultReceiptno,

                    };
                }
            }
            else
            {
                ShowInvoiceNumber = _commonFuncDI.ReadeAttr(nod, "ShowReferenceInvoiceNumber", true);
                String _defaultReceiptno = _commonFuncDI.ReadeAttrAsStr(nod, "ShowReferenceInvoiceNumber", "value", "Both");
                if (_defaultReceiptno != "Both")
                {
                    SelectedInvoice = new InvoiceListEntity()
                    {
                        InvoiceNumber = _defaultReceiptno,

                    };
                }
            }

            // Pushes the transaction setting for this type and keeps the stored template.
            AddTransactionSetting(null);
        }

        /// <summary>
        /// Add the default transaction settting as per transaction type
        /// </summary>
        /// <param name="templateName">It indicate the default setting setted from Default Setting Master, so it required to overwrite setting</param>
        private void AddTransactionSetting(string templateName)
        {
            try
            {
                // Acts only when the web database is in use.
                if (!CommonBusniess.useWebDatabase)
                {
                    return;
                }
                TransactionSettingDetail transactionSetting = _manageTransactionSetting.GetTransactionSetting(Common.CommonInfo.SelectedCompanyId, _transactionTypes, null);
                // A setting that is absent, or has an empty Id, is added as new, copying the
                // fetched values when there are any. Otherwise the stored setting is updated. A
                // null template name keeps the stored template.
                if (transactionSetting == null || transactionSetting.Id == Guid.Empty)
                {
                    TransactionSettingPost transactionSettingPost = transactionSetting == null ? new TransactionSettingPost() : _commonFuncDI.Map<TransactionSettingPost>(transactionSetting);
                    transactionSettingPost.ClientId = Common.CommonInfo.ClientId;
                    transactionSettingPost.CompanyId = Common.CommonInfo.SelectedCompanyId;
                    transactionSettingPost.Template = templateName == null ? transactionSetting?.Template : templateName;
                    transactionSettingPost.TransactionType = _transactionTypes;
                    if (transactionSetting != null) transactionSetting.ShowVehicleNumber = _showVehicleNumber;
                    _manageTransactionSetting.AddTransactionSetting(transactionSettingPost);

                }
                else
                {
                    TransactionSettingUpdate transactionSettingUpdate = _commonFuncDI.Map<TransactionSettingUpdate>(transactionSetting);
                    transactionSettingUpdate.Id = transactionSettingUpdate.Id;
                    transactionSettingUpdate.ClientId = Common.CommonInfo.ClientId;
                    transactionSettingUpdate.CompanyId = Common.CommonInfo.SelectedCompanyId;
                    transactionSettingUpdate.Template = templateName == null ? transactionSetting.Template : templateName;
                    transactionSettingUpdate.TransactionType = _transactionTypes;
                    transactionSetting.ShowVehicleNumber = _showVehicleNumber;
                    _manageTransactionSetting.UpdateTransactionSetting(transactionSettingUpdate);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged by message only and do not reach the caller.
                log.Error(ex.Message);
            }
        }
    }
}
