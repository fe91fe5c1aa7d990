/*
 * Backs the window that creates or edits one inventory transaction (sale, purchase, order,
 * quotation and similar types): it holds the header fields, the item grid rows, the display
 * switches and the commands the view binds to. The constructor stores the injected services and
 * reads the visibility settings. For an existing record it calls OnEdit; for a new one it sets
 * defaults. It then pads the grid with blank rows and hooks every row so that the per-unit
 * quantity summary stays current. InitializeAsync is a separate step to run after construction,
 * because it may await the receipt-number generator. Grid column layouts are saved to and loaded
 * from a JSON file, one file per transaction type.
 */
using CommonLib;
using EntityLayer;
using GSTRAPI;
using GSTRAPI.Interface;
using Newtonsoft.Json;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using BusinessLayer.Interface;
using BusinessLayer;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Aldavel.Model;
using Aldavel.ViewModel.CommonControls;
using UnitOfWorkDemo.Core.Models.Transaction;
using Microsoft.Extensions.Caching.Memory;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
    {
        private ICommand _command;
        public ICommonFuncDI _commonFuncDI;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTrasactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;
        private IManageProductCategory _manageProductCategory;
        private ObservableCollection<BindableTransactionBodyListEntity> _transactionBodyOriginal;
        private IManageProductCodes _manageProductCodes;
        private IManageInvoiceAPI _manageInvoiceAPI;
        private bool _isNewRecord;
        private IServiceProvider _serviceProvider;
        private IWaitService _waitService;
        private IManageEWayBillAPI _manageEWayBillAPI;
        private BindableTransactionBodyListEntity _selectedTransaction;
        #region COMMANDS
        private ICommand _openAddWindowCommand;

        private ICommand _aliasCommand;
        #region Column Settings
        private ObservableCollection<ColumnSetting> _columnSettings;
        private ICommand _saveColumnSettingsCommand;
        private ICommand _loadColumnSettingsCommand;

        /// <summary>
        /// Filled from the per-type JSON file by LoadColumnSettings, which replaces the whole
        /// collection. SaveColumnSettings writes it back sorted by DisplayIndex. The constructor
        /// starts it empty.
        /// </summary>
        public ObservableCollection<ColumnSetting> ColumnSettings
        {
            get { return _columnSettings; }
            set { SetProperty(ref _columnSettings, value); }
        }
        #endregion
        /// <summary>
        /// Placeholder put at index 0 of StateListCustom. For a new record of most types it is also
        /// the initial SelectedState, so no real state is preselected.
        /// </summary>
        private const string SELECT_TEXT = "Select State";
        public bool _showPaymentType;
        private string _selectedState;
        private List<string> _stateListCustom;
        private string _secondPaymentAmount;
        private string _receivedAmount;
        private decimal _remainingBalance;
        private string _totalQuantity;
        /// <summary>
        /// Every assignment through this setter marks the transaction as edited, including
        /// assignments made from code. The constructor clears the edited flag as its last setup
        /// step, so changes made during setup do not count.
        /// </summary>
        public DateTime DueDate { get => _dueDate; set { SetProperty(ref _dueDate, value); SetIsEditedValue(true); } }
        private DateTime _dueDate = DateTime.Now;
        /// <summary>
        /// Joined with the transaction type name to give one settings file per type, e.g. Sale
        /// gives "DataGridColumnSettingsSale.json".
        /// </summary>
        private readonly string _settingsKey = "DataGridColumnSettings";

        public string _CESS1;
        public string _cess3_Text;
        public string _cess1_Text;
        public string _descriptionText;
        public string _adCess_Text;
        
        public string _cess2_Text;
        public string _insurance_Text;
        /// <summary>
        /// Payment and discount defaults are kept as enum names, not enum values, because the
        /// selection properties they feed are strings.
        /// </summary>
        public string _selectedPaymentType = PaymentType.Cash.ToString();
        public string _selectedPaymentTypeSecond = PaymentType.BankTransfer.ToString();
        public string _defaultPaymentType = PaymentType.Cash.ToString();
        public string _defaultHeaderDiscountType = DiscountTypeEnum.Amount.ToString();
        private bool _showDueDate = true;
        #region Transport detail
        private string _workOrderNumberText = "Work Order Number";
        private string _shipToNameText = "Ship to Name";
        private string _shipToAddressText = "Ship to Address";
        private string _referenceNumberText = "Reference Number";
        private string _vehicleNumberNumberText = "Vehicle Number";
        private string _dispatchFromText = "Dispatch From";
        private bool _sameAsBillTo;
        /* For Service and Labour Invoice */
        public string _insurance;
        public decimal _insuranceAmount;
        public string _CESS2;
        /* Transport Information*/
        public string _transporter;
        public string _placeOfSupply;
        public DateTime _dateAndTimeOfSupply;
        public DateTime _orderDate;
        public string _nameOfReceiver;
        public bool _showMessage;
        /// <summary>
        /// Stays true while the constructor runs and is set back to false just before AddGST.
        /// </summary>
        public bool EditingStart;
        #endregion
        #endregion
        #region "Special Methods"
        private bool _partyTextPreFilled;
        private bool _partyListPreFilled;
        private string _receivedText;
        public string _lastPriceText;
        private string _averagePurchasePriceText;
        public bool _showComponentsOf;
        public bool _showUnitOfManufacture;
        public bool EditedValue;
        private bool _updateAveragePrice;

        private string _defaultValueForQuantity;
        public bool _isSalePurchase = false;
        #region VersionA
        private List<string> _priceCategoryList;
        #endregion
        private string _partyType;
        public string _selectPriceCategory;
        private bool _showPriceCategory;
        private bool _showReceiptNumber;
        private bool _showDispatchFrom;
        private string _dispatchFrom;
        #region VersionA
        private string _gstIncluded;
        #endregion
        private List<string> _discountTypeList;
        public string _selectedHeaderDiscountType;
        public bool _showHeaderDiscountType;
        public bool _isDiscountReadOnly;
        private int _showColumnForMedicalOnly;
        private Visibility _showcolumnforPurchaseonly;
        private Visibility _showColumnForSaleOnly;
        private bool _showFieldForSaleOnly;
        private bool _showFieldForMedicalOnly;
        private Visibility _showProductList;
        private DateTime _invoiceDate;
        private bool _isReceiptNumberReadOnly;
        private string _totalPriceText;
        private string _discountOnTotal;
        private List<string> _PaymentMode;
        private string _shippedToName;
        private CustomList<string, string> _selectedShipperParty;
        private CustomList<string, string> _selectedDispatchParty;
        private string _shippedToAddress;
        private bool _showShippedToName;
        private bool _showShippedToAddress;
        private bool _showUnit;
        public string _selectPaymentMode;
        private EntityLayer.CompanyInformationEntity _companyInformation;
        private Visibility _cessVisibility;
        private decimal _sgst;
        private decimal _cgst;
        private decimal _CESS;
        private decimal _gst;
        private PartnerEntity _selectedPartner;
        private string _invoiceNumber;
        private string _vehicleNumber;
        private string _eWayBillNumber;
        private string _description;
        private bool _isFocusGrid;
        private ObservableCollection<BindableTransactionBodyListEntity> _transactionBody;
        private BindableTransactionBodyListEntity _selectedBody;
        #region Reports-Only
        private string _lastDiscount;
        private decimal _servicesTotal;
        private decimal _gstOnServices;
        private decimal _productsTotal;
        private decimal _gstOnProducts;
        private bool _roundOffTotal;
        private bool _useFirstProductDiscountForAll;
        private string _adhaarNumber;
        private string _gstNumber;
        private string _phoneNumber;
        private bool? _showPhoneNumber;
        private bool? _showGSTNumber;
        private bool? _showAdhaarNumber;
        private bool? _showFooter;
        private bool? _showRoundOff;
        private string _roundOff;
        #endregion
        private decimal _finalPrice;
        private decimal _nonTaxableAmountTotal;
        private bool _isMarkNShowGST;
        private bool _showAuthentication;
        private ICommand _addPartnerCommand;
        private ICommand _showGridSettingCommand;
        private ICommand _showFooterSettingCommand;
        private ICommand _mouseDoubleClickedCommand;
        private ICommand _keyDowndCommand;
        private ICommand _deleteRowCommand;
        private ICommand _renameCommand;
        private ICommand _openPropertyCommand;
        private bool _useBarCodeReader;
        private ICommand _openPartyListCommand;

        private ICommand _openProductListCommand;

        public ObservableCollection<CustomList<string, string>> _partyList;
        public string _partyText;
        private Visibility _showSearchProductTextBox;
        #region State/Address
        /// <summary>
        /// It just tells the 2 digit state code of the party.
        /// </summary>
        private string _partyStatecode;
        private bool _showState;
        private bool _showAddress;
        #endregion
        private string _partyName;
        #region VersionA
        private List<string> _authenticationList;
        private string _selectedAuthentication;
        private string _productName;
        private string _productId;
        private bool _isInvoiceNumberFocused;
        private bool _isPartyReadOnly;
        private bool _isPartyListFocused;
        private string _unitOfManufacture;
        #endregion
        private bool _convertHtmlToPDF;
        private bool _sendToPrintDirect;
        private bool _isCancelledInvoice;
        private bool _alreadyAskedStateForSelection;
        private ICommand _documentCommand;
        private ICommand _eWayBillCommand;
        private bool alreadyAsked;
        private TransactionHeadNBodyReturnDTONew _transactionHeadNBodyReturn;
        #region Invoice Header Part
        private bool _isDropDownOpen;
        private ICommand _focusNewRowCommandOnGSTCheckBox;
        private ICommand _focusNewRowCommand;
        private ICommand _focusNewRowCommandOnGSTTextBox;
        public bool _isEdited;

        /// <summary>
        /// Whether EWay Bill is Genearated.
        /// </summary>
        private bool _isEWayBillGenerated;

        private bool _showLastSoldPrice;
        private bool _showAveragePurchasePrice;

        #region eWayBillCallDirectly
        private ICommand _testeWayBillAuthenticationCommand;

        /// <summary>
        /// For EWay Bill Authentication
        /// </summary>
        private IAuthenticationAPIMaster _authenticationAPI;
        #endregion
        #endregion
        private bool _showCESS1;
        private bool _showCESS3;
        private bool _showCESS2;
        private bool _showTotalDiscount;
        private bool _showTotalDiscountOnBottom;
        private bool _showInsurance;
        private int _WidthBatch;
        private int _WidthGstPerItem;
        private int _WidthExpiry;
        private int _WidthPacking;
        private int _WidthDiscount;
        private int _WidthFree;
        private int _WidthGst;
        private int _WidthDescription;
        private bool _showBillWithGST;
        private bool _showAdCess;
        private bool _showAmountAfterDiscount;
        public bool _showDescription;
        public bool _showDocument;
        public bool _showSecondPayment;
        private bool _useLastPrice;
        private bool _showGSTTaxSlabColumnDefaultValue;
        private bool _showGSTPerItemXmlDefaultValue;
        private bool _showReferenceNumber;
        private string _referenceNumber;
        private bool _showPartyName;
        private bool _newProductWithTax;
        private bool _allowDuplicate;
        public bool? _useWeightForMultiplicationPerTransaction;
        /// <summary>
        /// Set to true only around the constructor's assignment of
        /// UseWeightForMultiplicationPerTransaction, and reset to false right after it.
        /// </summary>
        private bool _isInternalChange;
        public bool _showUseWeightForMultiplication;
        private bool _showHSNCodeColumn;
        private bool _showQuantityColumn;
        private bool _showWeightColumn;
        private bool _showReferenceForPrint;
        private string _selectedTemplate;
        private bool _useNewFormat;
        private List<ImageModel> _documents;
        private bool _disposed;

        /// <summary>
        /// Options for a yes/no GST choice.
        /// </summary>
        private List<string> _gstList = new List<string>() { "Yes", "No" };
        public string _selectDiscountType = DiscountTypeEnum.Amount.ToString();
        private Visibility _totalNonTaxableAmountVisibility = Visibility.Collapsed;
        private Visibility _gstVisibility = Visibility.Collapsed;
        private Visibility _cgstVisibility = Visibility.Collapsed;
        private Visibility _sgstVisibility = Visibility.Collapsed;
        private bool _useWeightForMultiplication = true;
        private string _referenceText = "Reference:";
        private bool _showWorkOrderNumber = true;
        private string _workOrderNumber = "";
        private string _address = "";
        /// <summary>
        /// Holds validation messages for INotifyDataErrorInfo, keyed by property name, with a list
        /// of messages for each property.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errorsByPropertyName = new Dictionary<string, List<string>>();
        private bool _showBatch = true;
        private bool _showRequestedQuantityColumn = true;
        private string _nameColumnHeaderText = "Name";
        private bool _nameColumnIsReadOnly = true;
        private string _rateColumnHeaderText = "Price";
        private string _nonTaxableRateColumnHeaderText = "Non Taxable Rate";
        private string _nonTaxableAmountColumnHeaderText = "Non Taxable Amount";
        private string _quantityColumnHeaderText = "Quantity";
        private string _weightColumnHeaderText = "Weight";
        private string _discountText = "Discount %";
        private bool _showGstPerItem = true;
        private bool _showMRP = true;
        private bool _showNetRate = true;
        private bool _showRate = true;
        private bool _showNonTaxableRateColumn = true;
        private bool _showNonTaxableAmount = true;
        private bool _showProductCode = true;
        private bool _showAmount = true;
        private bool _showAmount5 = true;
        private bool _showAmount12 = true;
        private bool _showAmount18 = true;
        private bool _showSrNumber = true;
        private bool _isPlaceOfSupplyVisible = true;
        private bool _isTransporterVisible = true;
        private bool _isDateOfSupplyVisible = true;
        private bool _isOrderDateVisible = true;
        private bool _showEWayBillNumber = true;
        private bool _showExpiry = true;
        private bool _showMFGDateColumn = true;
        private bool _showPacking = true;
        private bool _showDiscount = true;
        private bool _showFree = true;
        private bool _showAmountWithTax = true;
        private bool _showGstGstTaxSlabColumn = true;
        private bool _showCESS = true;
        private bool _defaultValueForBillWithGst = true;
        private bool _showVehicleNumber = true;
        private string _transporterText = "";
        public int AllWidth = 30;
        public List<bool> bools = new List<bool>() { true, false };
        private string _defaultValueForDivideBy = "";
        private bool _showAmountInQRCode = true;

        public event dlgChangeGSTNonGST OnChangeGSTNonGST;

        /// <summary>
        /// Setup order matters here. The base constructor runs first. Services are stored before
        /// anything that uses them, and _showShippedToName is tested only after the three
        /// visibility reads have run. The new-or-edit branch decides the header defaults. Blank
        /// grid rows are added before the rows are hooked for change notification, and the edited
        /// flag is cleared last.
        /// </summary>
        public EditTransactionViewModel(TransactionHeadListEntity item, bool newRecord, string itemName, TransactionType transactionType, ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst, IFileConfig fileConfig, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting, IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider, IManageProductCodes manageProductCodes, IManageProductCategory manageProductCategory, IManageInvoiceAPI manageInvoiceAPI, IWaitService waitService, IManageEWayBillAPI manageEWayBillAPI)
            : base(item, newRecord, itemName, transactionType, commonFuncDI, fileConfigGst)
        {
            // Any exception during setup is logged and swallowed, so the caller still gets an
            // instance, but steps after the failing one will not have run.
            try
            {
                _isNewRecord = newRecord;
                EditingStart = true;
                var stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();
                // The header date also seeds OrderDate and DateAndTimeOfSupply further down, so
                // all three start out equal for both new and edited records.
                TransactionDate = Item.Head.Date;
                stopwatch.Stop();
                var elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
                InvoiceDate = Item.Head.InvoiceDate;
                // The payment mode choices are the names of the InvoiceType enum values.
                PaymentMode = CommonFunc.GetEnumValues(typeof(InvoiceType));

                _transactionTypes = transactionType;
                _commonFuncDI = commonFuncDI;
                _fileConfigGst = fileConfigGst;
                _fileConfig = fileConfig;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageLogin = manageLogin;
                _manageTrasactionSetting = manageTransactionSetting;
                _manageBatchNumbers = manageBatchNumbers;
                _serviceProvider = serviceProvider;
                // This service is looked up from the provider, not injected. GetService returns
                // null when the type is not registered, and the cast then leaves
                // _authenticationAPI null.
                _authenticationAPI = (IAuthenticationAPIMaster)serviceProvider.GetService(typeof(IAuthenticationAPIMaster));
                _manageProductCodes = manageProductCodes;
                _manageProductCategory = manageProductCategory;
                _manageInvoiceAPI = manageInvoiceAPI;
                _manageEWayBillAPI = manageEWayBillAPI;
                OrderDate = Item.Head.Date;
                DateAndTimeOfSupply = Item.Head.Date;
                DiscountTypeList = CommonFunc.GetEnumValues(typeof(DiscountTypeEnum));
                // The placeholder is inserted at the front, so the state picker shows "Select
                // State" first and the real states after it.
                StateListCustom = StateList;
                StateListCustom.Insert(0, SELECT_TEXT);
                // The requested-quantity column shows only for PerformaInvoice.
                ShowRequestedQuantityColumn = _transactionTypes == TransactionType.PerformaInvoice;
                // Hidden, unlike Collapsed, still keeps the column's layout space for non-purchase
                // types.
                ShowColumnForPurchaseonly = _transactionTypes == TransactionType.Purchase ? Visibility.Visible : Visibility.Hidden;
                ReadVisibility(true);
                ReadVisibilityForPrint();
                ReadVisibilityForApplication();
                _waitService = waitService;
                // A ship-to name needs a party list to choose from, so the list is filled with an
                // empty filter when that field is shown.
                if (_showShippedToName)
                {
                    FillPartyList("");
                }
                #region "Editing Invoice"
                // An existing record loads its saved header through OnEdit. A new record instead
                // gets the defaults set in the else branch.
                if (IsEdit())
                {
                    OnEdit();
                }
                else
                {
                    CancellContent = "Cancel";
                    ShowState = false;
                    ShowAddress = false;
                    // Purchase orders, performa invoices and quotations skip the payment mode,
                    // header discount type, price category and state defaults, so those selections
                    // keep whatever value they already had.
                    if (_transactionTypes != TransactionType.PurchaseOrder && _transactionTypes != TransactionType.PerformaInvoice && _transactionTypes != TransactionType.Quotation)
                    {
                        SelectPaymentMode = _defaultPaymentType;
                        SelectedHeaderDiscountType = _defaultHeaderDiscountType;
                        SelectPriceCategory = PriceCategoryEnum.PriceA.ToString();
                        SelectedHeaderDiscountType = _defaultHeaderDiscountType;
                        SelectedState = StateListCustom.FirstOrDefault(x => x == SELECT_TEXT);
                    }
                    IsPartyReadOnly = false;
                    ShowAuthentication = false;
                    SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
                    // The per-transaction weight setting starts from the global
                    // _useWeightForMultiplication value, and this assignment is bracketed by
                    // _isInternalChange.
                    _isInternalChange = true;
                    UseWeightForMultiplicationPerTransaction = _useWeightForMultiplication;
                    _isInternalChange = false;
                }
                #endregion
                // The store type string is compared with the description text of Medical_Store,
                // not with the enum name. The medical-only column is then given a width of 180 or
                // 0, and a width of 0 hides it.
                ShowFiledForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store);
                ShowColumnForMedicalOnly = ShowFiledForMedicalOnly ? 180 : 0;
                // The sale-only column appears for Sale, DeliveryChallan and SaleOrder. The
                // sale-only field appears only for Sale.
                ShowColumnForSaleOnly = _transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.DeliveryChallan || _transactionTypes == TransactionType.SaleOrder ? Visibility.Visible : Visibility.Hidden;
                ShowFieldForSaleOnly = _transactionTypes == TransactionType.Sale;
                #region VersionA
                PriceCategoryList = CommonFunc.GetEnumValues(typeof(PriceCategoryEnum));
                #endregion
                // New records get TOTAL_BLANK_ROWS empty rows. Edited records first strip their
                // blank rows and then top up by TOTAL_BLANK_ROWS minus the number removed. For
                // example, with TOTAL_BLANK_ROWS = 5 and 3 blanks removed, 2 rows are added. When
                // the removed count is at least TOTAL_BLANK_ROWS, exactly 2 rows are added.
                if (!IsEdit())
                {
                    GenerateBlankRowForGrid(TOTAL_BLANK_ROWS);
                }
                else
                {
                    var blanksRemoved = RemoveBlankFromTransactionBody();
                    if (blanksRemoved.Count() < TOTAL_BLANK_ROWS)
                    {
                        int blankRowsCalculated = TOTAL_BLANK_ROWS - blanksRemoved.Count();
                        GenerateBlankRowForGrid(blankRowsCalculated);
                    }
                    else
                    {
                        GenerateBlankRowForGrid(2);
                    }
                }
                ShowProductList = Visibility.Collapsed;
                ShowSearchProductTextBox = Visibility.Visible;
                IsEntryDateFocused = true;
                IsSalePurchase = _transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.Purchase;
                ChangeText();
                PaymentTypeList = CommonFunc.GetEnumValues(typeof(PaymentType));
                AuthenticationList = CommonFunc.GetEnumValues(typeof(AuthenticationEnum));
                ColumnSettings = new ObservableCollection<ColumnSetting>();
                // Rows added later are hooked by TransactionBody_CollectionChanged. The rows
                // already present, including the blank ones generated above, are hooked in the
                // loop below, since they were added before this subscription existed.
                TransactionBody.CollectionChanged += TransactionBody_CollectionChanged;
                foreach (var bodyItem in TransactionBody)
                {
                    bodyItem.PropertyChanged += TransactionItem_PropertyChanged;
                }
                // Builds the quantity summary once for the loaded rows. After this, only the
                // change handlers refresh it.
                RecalculateTotalQuantity();
                // Clears the edited flag that setters such as DueDate raise while setup assigns
                // values, so a freshly opened transaction starts out unedited.
                SetIsEditedValue(false);
                EditingStart = false;
                AddGST();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Must be awaited after the constructor. A receipt number is generated for every type
        /// except Sale, and for Sale only when IsSamePrefix returns true. IsMultiUser is compared
        /// as the exact string "true", so "True" takes the synchronous branch. The multi-user path
        /// awaits the asynchronous generator, and the single-user path calls the overload that
        /// takes the transaction type.
        /// </summary>
        public async System.Threading.Tasks.Task InitializeAsync()
        {
            var flag = IsSamePrefix();
            if (Item.Head.TransactionType != TransactionType.Sale || flag)
            {
                if (_fileConfig.IsMultiUser == "true")
                {
                    ReceiptNumber = await GenerateReceiptNumber();
                }
                else
                {
                    ReceiptNumber = GenerateReceiptNumber(Item.Head.TransactionType);
                }
            }
        }

        /// <summary>
        /// New rows are hooked and removed rows are unhooked, so a removed row cannot keep
        /// refreshing the total and a row is not hooked twice. The total is rebuilt after any
        /// change, because an add or a removal changes the sums even when no quantity was edited.
        /// </summary>
        private void TransactionBody_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    item.PropertyChanged += TransactionItem_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    item.PropertyChanged -= TransactionItem_PropertyChanged;
                }
            }
            RecalculateTotalQuantity();
        }
        /// <summary>
        /// Only a change to Quantity triggers a rebuild. Changes to other row properties are
        /// ignored by this handler.
        /// </summary>
        private void TransactionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BindableTransactionBodyListEntity.Quantity))
            {
                RecalculateTotalQuantity();
            }
        }
        /// <summary>
        /// Builds a text summary of quantities per unit. Rows with a null Unit are skipped, and an
        /// empty-string Unit forms its own group. A blank or unparseable Quantity counts as 0. Unit
        /// names are compared exactly, so "kg" and "Kg" sum separately. Example: rows ("2.0", Kg),
        /// ("3.50", Kg) and ("1", Pcs) give "5.50 Kg, 1 Pcs", because decimal addition keeps the
        /// larger scale. An empty body gives an empty string.
        /// </summary>
        private void RecalculateTotalQuantity()
        {
            var groupedValues = TransactionBody.Where(x => x.Unit != null)
                .GroupBy(x => x.Unit)
                .ToDictionary(g => g.Key, g => g.Sum(row =>
                {
                    decimal quantity;
                    // decimal.TryParse uses the current culture, so the decimal separator the user
                    // types must match that culture or the value counts as 0.
                    return row != null && !string.IsNullOrWhiteSpace(row.Quantity) ?
                        decimal.TryParse(row.Quantity, out quantity) ? quantity : 0 : 0;
                }));
            Dictionary<string, decimal> quantityValues = new Dictionary<string, decimal>();
            foreach (var item in groupedValues)
            {
                quantityValues.Add(item.Key, item.Value);
            }

            // Each entry is written as value, a space and unit, and entries are joined with a
            // comma and a space.
            TotalQuantity = string.Join(", ", quantityValues.Select(kv => $"{kv.Value} {kv.Key}"));
        }
        #endregion
        #region NONGENERICMETHODS
        /// <summary>
        /// Selecting a different grid row triggers a last-price lookup for that row's product.
        /// Setting the same row again does nothing.
        /// </summary>
        public BindableTransactionBodyListEntity SelectedTransaction
        {
            get => _selectedTransaction;
            set
            {
                if (_selectedTransaction != value)
                {
                    _selectedTransaction = value;
                    SetProperty(ref _selectedTransaction, value);
                    OnSelectedTransactionChanged(value);
                }
            }
        }
        /// <summary>
        /// A null selection, such as a cleared grid, skips the lookup. Errors from the lookup are
        /// logged rather than thrown, so changing the selection never fails because of pricing.
        /// </summary>
        private void OnSelectedTransactionChanged(BindableTransactionBodyListEntity value)
        {
            try
            {
                if (value != null)
                {
                    BindableList_GetLastPriceDlg(value.SelectedProductId, value.ProductName);
                }
            }
            catch (Exception err)
            {
                log.Error(err);

            }
        }

        /// <summary>
        /// Set from common_setting.xml by ReadVisibilityForApplication and always the opposite of
        /// IsMouseBased once that file has been read. When the file is missing, both keep their
        /// default of false.
        /// </summary>
        public bool IsKeyboardBased { get; set; }

        public bool IsMouseBased { get; set; }
        /// <summary>
        /// Returns early when common_setting.xml does not exist. Otherwise it takes the first
        /// Application element anywhere in the document and reads its KeyboardBased "value"
        /// attribute, with "False" as the default. Convert.ToBoolean accepts "true" or "false" in
        /// any letter case and throws on other text. When called from the constructor, that
        /// exception is caught by the constructor's handler.
        /// </summary>
        private void ReadVisibilityForApplication()
        {
            string commonFilePath = Common.CommonInfo.SystemFilePath + "//common_setting.xml";
            if (!File.Exists(commonFilePath))
            {
                return;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(commonFilePath);
            XmlNode node = xmlDocument.SelectSingleNode("//Application");
            string keyboardBased = _commonFuncDI.ReadeAttrAsStr(node,
                "KeyboardBased", "value", false.ToString());
            IsKeyboardBased = Convert.ToBoolean(keyboardBased);
            IsMouseBased = !IsKeyboardBased;
        }

        #region Commands
        /// <summary>
        /// The command is created lazily on first read, and it can always execute. The setter lets
        /// the view model swap in a different command and notify bindings.
        /// </summary>
        public ICommand OpenAddWindowCommand
        {
            get
            {
                if (_openAddWindowCommand == null)
                {
                    _openAddWindowCommand = new RelayCommand(OpenAddWindow, s => true);
                }

                return _openAddWindowCommand;
            }
            set { SetProperty(ref _openAddWindowCommand, value); }
        }

        public ICommand AliasCommand
        {
            get
            {
                if (_aliasCommand == null)
                {
                    _aliasCommand = new RelayCommand(AliasAction, s => true);
                }

                return _aliasCommand;
            }
            set { SetProperty(ref _aliasCommand, value); }
        }
        #region Misc Methods
        /// <summary>
        /// Expects the grid row as the command parameter; any other parameter is ignored. The text
        /// typed into the row's product name is looked up as a product alias. If a product matches,
        /// it is assigned to the row; otherwise the row is left as it is.
        /// </summary>
        private void AliasAction(object obj)
        {
            BindableTransactionBodyListEntity actionBindableTransactionBodyListEntity
                = obj as BindableTransactionBodyListEntity;

            if (actionBindableTransactionBodyListEntity != null)
            {
                ProductListEntity productByAlias =
                _manageProducts.GetProductByAlias(actionBindableTransactionBodyListEntity.ProductName);
                if (productByAlias != null)
                {
                    actionBindableTransactionBodyListEntity
                        .AssignProduct("0", productByAlias.Id, false, null, null);
                }
            }
        }

        /// <summary>
        /// Opens the partner editor as a modal dialog. For Purchase the new partner is pre-marked
        /// as a supplier, for Sale as a customer, and for other types neither flag is set. Only
        /// when the dialog reports SaveEdit is the saved partner copied into the party fields and a
        /// notification shown. Closing without saving changes nothing here.
        /// </summary>
        private void OpenAddWindow(object obj)
        {
            PartnerEntity entity = new PartnerEntity();

            if (_transactionTypes == TransactionType.Purchase)
            {
                entity.Supplier = true;
            }
            else if (_transactionTypes == TransactionType.Sale)
            {
                entity.Customer = true;
            }

            EditPartnerViewModel addPartnerViewModel = new EditPartnerViewModel(entity, true, "Partner",
                _commonFuncDI, _managePartner);
            addPartnerViewModel.WindowState = WindowState.Normal;
            EditItemWindow eww = new EditItemWindow
            {
                DataContext = addPartnerViewModel
            };
            // The window is raised to the top before ShowDialog, because ShowDialog blocks until
            // the window closes.
            CommonAldavel.TopMostWindow(eww, null);
            eww.ShowDialog();
            if (addPartnerViewModel.SaveEdit)
            {
                // Takes the dialog's Item rather than the local entity, so the party fields
                // reflect whatever the editor saved.
                entity = addPartnerViewModel.Item;
                PartyName = entity.Name;
                SelectedPartner = entity;
                PartyText = entity.Name;
                NotificationProvider.Info("New Party Added", string.Format("Party name:{0}",
                    entity.Name));
            }
        }
        #endregion

        #endregion
        #endregion
        #region "Column Settings"
        /// <summary>
        /// Read-only and lazily created, like LoadColumnSettingsCommand below. Both commands can
        /// always execute.
        /// </summary>
        public ICommand SaveColumnSettingsCommand
        {
            get
            {
                if (_saveColumnSettingsCommand == null)
                {
                    _saveColumnSettingsCommand = new RelayCommand(SaveColumnSettings, s => true);
                }

                return _saveColumnSettingsCommand;
            }
        }

        public ICommand LoadColumnSettingsCommand
        {
            get
            {
                if (_loadColumnSettingsCommand == null)
                {
                    _loadColumnSettingsCommand = new RelayCommand(LoadColumnSettings, s => true);
                }

                return _loadColumnSettingsCommand;
            }
        }

        /// <summary>
        /// Writes the columns in display order, overwriting the file for the current transaction
        /// type. A failure logs only the stack trace, and the settings in memory are left
        /// untouched.
        /// </summary>
        private void SaveColumnSettings(object param)
        {
            try
            {
                // Serialize to JSON
                var json = JsonConvert.SerializeObject(ColumnSettings.OrderBy(s => s.DisplayIndex).ToList());
                File.WriteAllText(GetSettingFilePath(), json);
            }
            catch (Exception err)
            {
                log.Error(err.StackTrace);
            }
        }
        /// <summary>
        /// Creates the settings folder under SystemFilePath if it does not exist. Both save and
        /// load call this, so even a load creates the folder. Example: Purchase maps to
        /// "&lt;SystemFilePath&gt;/ColumngSetting/DataGridColumnSettingsPurchase.json".
        /// </summary>
        private string GetSettingFilePath()
        {
            string directory = Path.Combine(_fileConfig.SystemFilePath, "ColumngSetting");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return Path.Combine(directory, _settingsKey + this._transactionTypes.ToString() + ".json");
        }

        /// <summary>
        /// Public so it can be called directly as well as through LoadColumnSettingsCommand. With
        /// no file, or when the JSON deserializes to null (for example, the literal null), the
        /// current ColumnSettings stay as they are. Reading the file happens before the try, so
        /// only deserialization errors are logged here. A successful load replaces the whole
        /// collection through SetProperty, so bindings see a new instance.
        /// </summary>
        public void LoadColumnSettings(object param)
        {
            var filePath = GetSettingFilePath();
            if (!File.Exists(filePath))
            {
                return;
            }
            // Read the JSON data from the file
            var json = File.ReadAllText(filePath);
            if (json == null)
            {
                return;
            }
            try
            {
                // Deserialize the JSON to a list of ColumnSetting
                var settings = JsonConvert.DeserializeObject<List<ColumnSetting>>(json);
                if(settings !=null)
                    ColumnSettings = new ObservableCollection<ColumnSetting>(settings);
            }
            catch (Exception e)
            {
                log.Error("Error loading column settings: " + e.Message);
            }
        }
        #endregion
    }
}
