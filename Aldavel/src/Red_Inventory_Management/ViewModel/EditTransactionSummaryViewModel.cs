using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using DevExpress.Mvvm.Native;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using ExtractPDFTextLib;
using GSTRAPI;
using GSTRAPI.GSTIN;
using GSTRAPI.Interface;
using GSTRAPI.Models;
using Html2Pdf;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.ViewModel.Tables.Search;
using Aldavel.Views.Tables.Edit;
using GSTRReader = Aldavel.ViewModel.Tables.Edit.GSTRReader;
using MessageBox = System.Windows.MessageBox;

namespace  Red_Inventory_Management.ViewModel
{

    /// <summary>
    /// View model for the summary screen of GST sale and purchase invoices. Each grid row is one
    /// invoice. The header holds party, tax, cess, insurance, discount, round-off and payment
    /// totals.
    /// </summary>
    public class EditTransactionSummaryViewModel : EditTransactionSummaryBaseViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Construction happens with EditingStart set, so property setters that would recalculate
        /// totals do nothing until loading is done.
        /// </summary>
        public EditTransactionSummaryViewModel(TransactionSummaryHeadListEntity item,
            bool newRecord, string itemName, TransactionSummaryType transactionType,

            ICommonFuncDI commonFuncDI,
            IFileConfigGst fileConfigGst,
        IFileConfig fileConfig,
            IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation,
            IManageProducts manageProducts, IManageTransactionsSummary manageTransactions,
            IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting,
            IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider,
            IManageProductCodes manageProductCodes, IManageProductCategory manageProductCategory) :
            base(item, newRecord, itemName, transactionType, commonFuncDI, fileConfigGst)
        {
            try
            {
                _isNewRecord = newRecord;
                // Suppresses AddGST and OnCollectionChanged while fields are being filled in.
                EditingStart = true;
                TransactionDate = Item.Head.Date;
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
                _authenticationAPI = (IAuthenticationAPIMaster)serviceProvider.GetService(typeof(IAuthenticationAPIMaster));
                _manageProductCodes = manageProductCodes;
                _manageProductCategory = manageProductCategory;
                OrderDate = Item.Head.Date;
                DateAndTimeOfSupply = Item.Head.Date;
                DiscountTypeList = CommonFunc.GetEnumValues(typeof(DiscountTypeEnum));
                StateListCustom = StateList;
                // StateListCustom is the same list instance as StateList, so the placeholder is
                // inserted into StateList as well.
                StateListCustom.Insert(0, SELECT_TEXT);


                // Settings are read before OnEdit and before the blank rows are made. The rows use
                // the quantity default, divide-by value and decimal places read here.
                ReadVisibility(true);
                ReadVisibilityForPrint();
                ReadVisibilityForApplication();
                if (_transactionTypes == TransactionSummaryType.B2B)
                {
                    ShowGSTIN = true;
                    ShowReceiptNumber = true;

                }
                if (IsEdit())
                {
                    OnEdit();
                }
                else
                {
                    ShowState = false;
                    IsPartyReadOnly = false;
                    ShowAuthentication = false;
                    SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
                }

                ShowFiledForMedicalOnly = CommonInfo.StoreType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Medical_Store);
                // The extra column gets a width of 180 only for medical stores and is hidden
                // otherwise.
                ShowColumnForMedicalOnly = ShowFiledForMedicalOnly ? 180 : 0;

                PriceCategoryList = CommonFunc.GetEnumValues(typeof(PriceCategoryEnum));
                if (!IsEdit())
                {
                    // A new record starts with 15 blank rows.
                    GenerateBlankRowForGrid(TOTAL_BLANK_ROWS);
                }
                else
                {
                    // An existing record is padded to 15 rows. With 15 or more invoices, 2 blank
                    // rows are added. For example, 9 invoices get 6 blank rows.
                    var transactions = RemoveBlankFromTransactionBody();
                    if (transactions.Count() < TOTAL_BLANK_ROWS)
                    {
                        int rows = TOTAL_BLANK_ROWS - transactions.Count();


                        GenerateBlankRowForGrid(rows);
                    }
                    else
                    {
                        GenerateBlankRowForGrid(2);

                    }
                }
                ShowProductList = Visibility.Collapsed;
                ShowSearchProductTextBox = Visibility.Visible;
                IsEntryDateFocused = true;
                ChangeText();
                PaymentTypeList = CommonFunc.GetEnumValues(typeof(PaymentType));
                this.AuthenticationList = CommonFunc.GetEnumValues(typeof(AuthenticationEnum));
                ColumnSettings = new ObservableCollection<ColumnSetting>();
                // The collection handler is attached after the rows exist. The loop below covers
                // rows that were already added.
                TransactionBody.CollectionChanged += TransactionBody_CollectionChanged;
                foreach (BindableTransactionSummaryBodyListEntity transaction in TransactionBody)
                {
                    transaction.PropertyChanged += TransactionItem_PropertyChanged;
                }

                RecalculateTotalQuantity();
                // Loading set many properties, so the edited flag is cleared before the screen is
                // shown as unchanged.
                SetIsEditedValue(false);
                // EditingStart must be cleared before AddGST, or AddGST would return without
                // computing anything.
                EditingStart = false;


                AddGST();

            }
            catch (Exception ex)
            {

                log.Error(ex);
            }

        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Instance variables

        private ICommand _command;
        public ICommonFuncDI _commonFuncDI;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactionsSummary _manageTransactions;
        private IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTrasactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;
        private IManageProductCategory _manageProductCategory;
        private ObservableCollection<BindableTransactionSummaryBodyListEntity> _transactionBodyOriginal;
        private IManageProductCodes _manageProductCodes;
        private bool _isNewRecord;
        private IServiceProvider _serviceProvider;
        public ICommand _importCommand;
        private ICommand _openAddWindowCommand;
        private ICommand _aliasCommand;
        private ICommand _saveColumnSettingsCommand;
        public bool EditedValue;
        private bool _updateAveragePrice;
        private string _defaultValueForQuantity;
        private decimal _gstOnServices;
        private decimal _gstOnProducts;
        private ICommand _showGridSettingCommand;
        private ICommand _showFooterSettingCommand;
        private bool _useBarCodeReader;
        private bool _alreadyAskedStateForSelection;
        private ICommand _eWayBillCommand;
        private bool alreadyAsked;
        public bool _isEdited;
        private bool _showLastSoldPrice;
        private bool _showAveragePurchasePrice;
        private ICommand _testeWayBillAuthenticationCommand;
        private IAuthenticationAPIMaster _authenticationAPI;
        private bool _useLastPrice;
        private bool _showReferenceNumber;
        private string _referenceNumber;
        private bool _showPartyName;
        private bool _defaultValueForBillWithGst = true;
        private string _transporterText = "";
        private string _defaultValueForDivideBy = "";

        #endregion

        public ICommand ImportCommand
        {
            get
            {
                if (_importCommand == null)
                {
                    _importCommand = new RelayCommand(ImportFile,
                                (s) => true);
                }
                return _importCommand;
            }
        }

        /// <summary>
        /// Adds one grid row per B2B entry read from the chosen Excel file, after the rows already
        /// there, with the row Index its place in the grid. Only IOException is caught and logged here.
        /// </summary>
        private void ImportFile(object obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Text files (*.xls)|*.xlsx|All files (*.*)|*.*",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };


            if (openFileDialog.ShowDialog() == true)
            {

                string filePath = openFileDialog.FileName;

                try
                {

                    var reader = new GSTRReader.GstrExcelReader();
                    GSTRReader.GstrData gstrData = reader.Read(filePath);

                    for (int Index = 0; Index < gstrData.B2BList.Count; Index++)
                    {

                        GSTRReader.B2B b2BReader1 = gstrData.B2BList[Index];

                        TransactionSummaryBodyListEntity body = new TransactionSummaryBodyListEntity(new TransactionSummaryBodyEntity());
                        BindableTransactionSummaryBodyListEntity transaction = ActivatorUtilities.CreateInstance<BindableTransactionSummaryBodyListEntity>(_serviceProvider, body, _transactionTypes, MarkNShowGST, _defaultValueForDecimalPlaces);

                        TransactionBody.Add(transaction);

                        transaction.Index = TransactionBody.Count;

                        transaction.GSTIN = b2BReader1.GSTIN;
                        transaction.ReceiverName = b2BReader1.ReceiverName;
                        transaction.InvoiceNumber = b2BReader1.InvoiceNumber;
                        // A missing invoice date becomes DateTime.MinValue.
                        transaction.InvoiceDate = b2BReader1.InvoiceDate.GetValueOrDefault();
                        transaction.TotalPrice = b2BReader1.InvoiceValue;
                        transaction.PlaceofSupply = b2BReader1.PlaceOfSupply;
                        transaction.InvoiceType = b2BReader1.InvoiceType;
                        transaction.SumPrice = b2BReader1.Rate;
                        transaction.TaxableValue = b2BReader1.TaxableValue;

                    }

                }
                catch (IOException ex)
                {
                    log.Error("Error reading file: " + ex.Message);
                }


            }
        }

        public async Task InitializeAsync()
        {
            bool isSamePrefix = IsSamePrefix();
            // A receipt number is fetched only in multi-user mode. For sales, it is fetched only
            // when GST and non-GST invoices share a prefix.
            if ((Item.Head.TransactionType != TransactionSummaryType.B2B || isSamePrefix) && _fileConfig.IsMultiUser == "true")
            {
                ReceiptNumber = await GenerateReceiptNumber();
            }
        }

        /// <summary>
        /// Hooks rows added to the grid and unhooks removed ones, so removed rows no longer trigger
        /// quantity totals.
        /// </summary>
        private void TransactionBody_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    ((INotifyPropertyChanged)newItem).PropertyChanged += TransactionItem_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    ((INotifyPropertyChanged)oldItem).PropertyChanged -= TransactionItem_PropertyChanged;
                }
            }
            RecalculateTotalQuantity();
        }

        private void TransactionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Quantity")
            {
                RecalculateTotalQuantity();
            }
        }

        /// <summary>
        /// Builds the quantity text per unit, for example "5 kg, 3 pcs". Rows without a unit are
        /// left out. A quantity that is empty or not numeric counts as 0.
        /// </summary>
        private void RecalculateTotalQuantity()
        {
            var groups = TransactionBody.Where(x => x.Unit != null).GroupBy(x => x.Unit);
            Dictionary<string, decimal> totals = new Dictionary<string, decimal>();
            foreach (var group in groups)
            {
                decimal total = group.Sum(row => row != null && !string.IsNullOrWhiteSpace(row.Quantity) && decimal.TryParse(row.Quantity, out var quantity) ? quantity : 0m);
                totals.Add(group.Key, total);
            }
            TotalQuantity = string.Join(", ", totals.Select(kv => $"{kv.Value} {kv.Key}"));
        }

        public bool IsKeyboardBased { get; set; }
        public bool IsMouseBased { get; set; }
        /// <summary>
        /// Reads the input mode from common_setting.xml. A missing file leaves both flags false. A
        /// missing attribute means mouse-based.
        /// </summary>
        private void ReadVisibilityForApplication()
        {
            var systemFilePath = CommonInfo.SystemFilePath + "//" + "common_setting.xml";
            if (!File.Exists(systemFilePath))
            {
                return;
            }
            XmlDocument doc = new();
            doc.Load(systemFilePath);

            // Select node where attribute name is equal to value
            var xpathSelectNode = "//Application";
            var xnNodeSel = doc.SelectSingleNode(xpathSelectNode);
            var keyboardBased = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "KeyboardBased", "value", false.ToString());

            // Convert.ToBoolean throws on any text other than true or false.
            this.IsKeyboardBased = Convert.ToBoolean(keyboardBased);
            this.IsMouseBased = !this.IsKeyboardBased;
        }



        #region ICommands Properties

        public ICommand OpenAddWindowCommand
        {
            get
            {
                if (_openAddWindowCommand == null)
                {
                    _openAddWindowCommand = new RelayCommand(OpenAddWindow,
        (s) => true);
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
                    _aliasCommand = new RelayCommand(AliasAction,
        (s) => true);
                }
                return _aliasCommand;
            }
            set { SetProperty(ref _aliasCommand, value); }
        }
        private void AliasAction(object obj)
        {
        }
        private void OpenAddWindow(object obj)
        {
            PartnerEntity partner = new PartnerEntity();
            EditPartnerViewModel EPVM = new EditPartnerViewModel(partner, true, "Partner", _commonFuncDI, _managePartner);
            EPVM.WindowState = System.Windows.WindowState.Normal;
            EditItemWindow EIW = new EditItemWindow { DataContext = EPVM };
            Aldavel.ViewModel.CommonAldavel.TopMostWindow(EIW, null);
            EIW.ShowDialog();
            if (EPVM.SaveEdit)
            {
                partner = EPVM.Item;
                this.PartyName = partner.Name;
                this.SelectedPartner = partner;
                PartyText = partner.Name;
                NotificationProvider.Info("New Party Added", string.Format("Party name:{0}", partner.Name));

            }
        }

        public ObservableCollection<ColumnSetting> ColumnSettings
        {
            get => _columnSettings;
            set => SetProperty(ref _columnSettings, value);
        }

        public ICommand SaveColumnSettingsCommand
        {
            get
            {
                if (_saveColumnSettingsCommand == null)
                {
                    _saveColumnSettingsCommand = new RelayCommand(SaveColumnSettings,
        (s) => true);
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
                    _loadColumnSettingsCommand = new RelayCommand(LoadColumnSettings,
        (s) => true);
                }
                return _loadColumnSettingsCommand;
            }
        }
        #endregion

        /// <summary>
        /// Writes the column settings sorted by display index, so a reload gets them in grid order.
        /// Errors are logged only.
        /// </summary>
        private void SaveColumnSettings(object param)
        {
            try
            {
                var filePath = GetSettingFilePath();
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(this.ColumnSettings.OrderBy(s => s.DisplayIndex).ToList());
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// There is one file per transaction type, for example DataGridColumnSettingsSALE.json, in
        /// a folder that is created when missing.
        /// </summary>
        private string GetSettingFilePath()
        {
            var settingFilePath = Path.Combine(_fileConfig.SystemFilePath, "ColumngSetting");
            if (!Directory.Exists(settingFilePath))
            {
                Directory.CreateDirectory(settingFilePath);
            }
            var filePath = Path.Combine(settingFilePath, _settingsKey + _transactionTypes.ToString() + ".json");
            return filePath;
        }

        /// <summary>
        /// A missing file or JSON that cannot be parsed leaves the current column settings
        /// unchanged.
        /// </summary>
        public void LoadColumnSettings(object param)
        {
            var settingFilePath = GetSettingFilePath();
            if (!File.Exists(settingFilePath))
            {
                return;
            }
            var json = File.ReadAllText(settingFilePath);
            if (json == null)
            {
                return;
            }
            try
            {
                List<ColumnSetting> settings = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ColumnSetting>>(json);
                if (settings != null)
                {
                    ColumnSettings = new ObservableCollection<ColumnSetting>(settings);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error loading column settings: " + ex.Message);
            }
        }

        private void ChangeText()
        {

            ReceivedText = "Received";
            ScreenName = _transactionTypes.ToString();

        }

        // Add a property to track selected payment type
        public string _selectedPaymentType = PaymentType.Cash.ToString();

        public string SelectedPaymentType
        {
            get { return _selectedPaymentType; }
            set
            {
                SetProperty(ref _selectedPaymentType, value);

                SetIsEditedValue(true);
            }
        }
        public string _selectedPaymentTypeSecond = PaymentType.BankTransfer.ToString();

        public string SelectedPaymentTypeSecond
        {
            get { return _selectedPaymentTypeSecond; }
            set
            {
                SetProperty(ref _selectedPaymentTypeSecond, value);

                SetIsEditedValue(true);
            }
        }


        public string _defaultPaymentType = PaymentType.Cash.ToString();

        public string DefaultPaymentType
        {
            get
            {
                return _defaultPaymentType;
            }
            set
            {
                SetProperty(ref _defaultPaymentType, value);
                SetIsEditedValue(true);
            }
        }


        public string _defaultHeaderDiscountType = DiscountTypeEnum.Percentage.ToString();
        public string DefaultHeaderDiscountType
        {
            get
            {
                return _defaultHeaderDiscountType;
            }
            set
            {
                SetProperty(ref _defaultHeaderDiscountType, value);
                SetIsEditedValue(true);
            }
        }
        public bool _showPaymentType = false;
        public bool ShowPaymentType
        {
            get
            {
                return _showPaymentType;
            }
            set
            {
                SetProperty(ref _showPaymentType, value);
                SetIsEditedValue(true);
            }
        }


        private string _selectedState;
        public string SelectedState
        {
            get { return this._selectedState; }
            set
            {
                try
                {


                    SetProperty(ref this._selectedState, value);

                    if (CommonFunc.GetAllStates().Keys.Contains(value))
                    {
                        this.PartyStatecode = CommonFunc.GetStateCodeByName(value);
                        this.IsClientHasSameStateAsCompany(this._partyStatecode);
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }

            }
        }
        private const string SELECT_TEXT = "Select State";
        private List<string> _stateListCustom;
        public List<string> StateListCustom
        {
            get
            {
                return this._stateListCustom;
            }
            set
            {
                SetProperty(ref _stateListCustom, value);
            }
        }
        private DateTime _dueDate = DateTime.Now;
        public DateTime DueDate
        {
            get
            {
                return _dueDate;
            }
            set
            {
                SetProperty(ref _dueDate, value);

                SetIsEditedValue(true);
            }
        }
        private bool _showDueDate = true;
        public bool ShowDueDate
        {
            get { return _showDueDate; }
            set { SetProperty(ref _showDueDate, value); }
        }
        /// <summary>
        /// Keeps the remaining balance in step with the second payment. An invalid value is still
        /// stored after the error is shown.
        /// </summary>
        private string _secondPaymentAmount;

        public string SecondPaymentAmount
        {
            get { return this._secondPaymentAmount; }
            set
            {
                try
                {
                    SetProperty(ref this._secondPaymentAmount, value);
                    decimal numericResult;
                    if (!CommonFunc.IsValidDecimal(_secondPaymentAmount, out numericResult))
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Only decimal value allowed.");
                    }
                    else
                    {
                        decimal.TryParse(_secondPaymentAmount, out decimal secondPayment);
                        decimal.TryParse(_receivedAmount, out decimal firstPayment);
                        RemainingBalance = FinalPrice - firstPayment - secondPayment;
                    }


                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace, ex);
                }

            }
        }
        private string _receivedAmount;

        /// <summary>
        /// The same as the second payment, but for the first payment.
        /// </summary>
        public string ReceivedAmount
        {
            get { return this._receivedAmount; }
            set
            {
                try
                {
                    SetProperty(ref this._receivedAmount, value);
                    decimal numericResult;
                    if (!CommonFunc.IsValidDecimal(_receivedAmount, out numericResult))
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Only decimal value allowed.");
                    }
                    else
                    {
                        decimal.TryParse(_secondPaymentAmount, out decimal secondPayment);
                        RemainingBalance = FinalPrice - numericResult - secondPayment;
                    }


                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace, ex);
                }

            }
        }


        private decimal _remainingBalance;

        public decimal RemainingBalance
        {
            get { return this._remainingBalance; }
            set { SetProperty(ref this._remainingBalance, value); }
        }

        private string _totalQuantity;
        public string TotalQuantity
        {
            get
            {
                return _totalQuantity;
            }
            set
            {
                SetProperty(ref _totalQuantity, value);
            }
        }
        public List<string> PaymentTypeList { get; set; }

        /// <summary>
        /// A record counts as existing once its head has a non-empty id.
        /// </summary>
        private bool IsEdit()
        {
            return Item.Head.Id != Guid.Empty;
        }


        public string _CESS1;

        /// <summary>
        /// An invalid value is rejected and never stored. A valid one recalculates totals.
        /// </summary>
        public string CESS1
        {
            get
            {
                return _CESS1;

            }
            set
            {
                try
                {
                    decimal numericResult;
                    if (CommonFunc.IsValidDecimal(value, out numericResult))
                    {
                        SetProperty(ref this._CESS1, value);
                        AddGST();
                    }
                    else
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Please enter vaild decimal value.");
                    }

                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace, ex);
                }

            }
        }
        public string _cess1_Text;
        public string CESS1_Text
        {
            get { return _cess1_Text; }
            set { SetProperty(ref _cess1_Text, value); }
        }
        private string _workOrderNumberText = "Work Order Number";

        public string WorkOrderNumberText
        {
            get
            {
                return _workOrderNumberText;
            }
            set
            {
                SetProperty(ref _workOrderNumberText, value);
            }
        }
        private string _shipToNameText = "Ship to Name";

        public string ShipToNameText
        {
            get
            {
                return _shipToNameText;
            }
            set
            {
                SetProperty(ref _shipToNameText, value);
            }
        }
        private string _shipToAddressText = "Ship to Address";
        public string ShipToAddressText
        {
            get
            {
                return _shipToAddressText;
            }
            set
            {
                SetProperty(ref _shipToAddressText, value);
            }
        }
        /// <summary>
        /// Checking the box copies the party's address. Unchecking it clears the address.
        /// </summary>
        private bool _sameAsBillTo;
        public bool SameAsBillTo
        {
            get
            {
                return _sameAsBillTo;
            }
            set
            {
                SetProperty(ref _sameAsBillTo, value);
                if (value)
                {
                    ShippedToAddress = SelectedPartner?.Address;
                }
                else
                {
                    ShippedToAddress = "";
                }
            }
        }
        private string _referenceNumberText = "Reference Number";

        public string ReferenceNumberText
        {
            get
            {
                return _referenceNumberText;
            }
            set
            {
                SetProperty(ref _referenceNumberText, value);
            }
        }
        private string _vehicleNumberNumberText = "Vehicle Number";

        public string VehicleNumberNumber
        {
            get
            {
                return _vehicleNumberNumberText;
            }
            set
            {
                SetProperty(ref _vehicleNumberNumberText, value);
            }
        }
        private string _dispatchFromText = "Dispatch From";

        public string DispatchFromText
        {
            get
            {
                return _dispatchFromText;
            }
            set
            {
                SetProperty(ref _dispatchFromText, value);
            }
        }

        public string _insurance;

        /// <summary>
        /// A valid value starting with "." is stored with a leading zero, for example ".5" becomes
        /// "0.5". Listeners are notified before that change is made.
        /// </summary>
        public string Insurance
        {
            get { return this._insurance; }
            set
            {
                try
                {
                    decimal numericResult;
                    if (CommonFunc.IsValidDecimal(value, out numericResult))
                    {
                        SetProperty(ref this._insurance, value);
                        if (_insurance.StartsWith("."))
                        {
                            _insurance = "0" + _insurance;
                        }
                        AddGST();

                    }
                    else
                    {
                        NotificationProvider.Error("Aldavel", "Please enter vaild decimal value.");
                    }

                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace, ex);
                }

            }

        }
        public decimal _insuranceAmount;

        public decimal InsuranceAmount
        {
            get { return this._insuranceAmount; }
            set { SetProperty(ref this._insuranceAmount, value); }
        }

        public decimal _CESS2;

        public decimal CESS2
        {
            get { return this._CESS2; }
            set
            {
                SetProperty(ref this._CESS2, value);
                AddGST();
            }
        }

        public string _transporter;

        public string Transporter
        {

            get { return this._transporter; }
            set { SetProperty(ref this._transporter, value); }
        }

        public string _placeOfSupply;

        public string PlaceOfSupply
        {
            get { return this._placeOfSupply; }
            set { SetProperty(ref this._placeOfSupply, value); }
        }

        public DateTime _dateAndTimeOfSupply;

        public DateTime DateAndTimeOfSupply
        {
            get { return this._dateAndTimeOfSupply; }
            set { SetProperty(ref this._dateAndTimeOfSupply, value); }
        }


        public DateTime _orderDate;

        public DateTime OrderDate
        {
            get { return this._orderDate; }
            set { SetProperty(ref this._orderDate, value); }
        }


        public string _nameOfReceiver;

        public string NameOfReceiver
        {
            get { return this._nameOfReceiver; }
            set { SetProperty(ref this._nameOfReceiver, value); }
        }


        public bool _showMessage;

        public bool EditingStart;

        /// <summary>
        /// Loads the stored rows and header of an existing record. EditingStart stays set
        /// throughout, so none of the setters recalculate totals.
        /// </summary>
        private void OnEdit()
        {
            EditedValue = true;
            EditingStart = true;
            this._showMessage = false;
            _showMessage = true;
            var transactions = _manageTransactions.ListBody(Item.Head.Id);

            if (ShowRateColumn)
            {
                SGST = Item.Head.TotalSGST.GetValueOrDefault();
                CGST = Item.Head.TotalCGST.GetValueOrDefault();
                GST = Item.Head.TotalIGST.GetValueOrDefault();
            }
            if (GST > 0)
            {
                MarkNShowGST = true;
                EditedValue = true;
            }
            var counter = 0;


            // Rows are taken in stored order and numbered again from 0.
            foreach (var transaction in transactions.OrderBy(x => x.Body.Index).ToList())
            {

                switch (Item.Head.TransactionType)
                {
                    default:

                        BindableTransactionSummaryBodyListEntity bindableList = ActivatorUtilities.CreateInstance<BindableTransactionSummaryBodyListEntity>(_serviceProvider, transaction, _transactionTypes, _defaultValueForDecimalPlaces);
                        bindableList.Index = counter++;
                        bindableList.ShowAmountAfterDiscount = _showAmountAfterDiscount;
                        bindableList.OnSave += BindableList_OnSave;
                        bindableList.OnDelete += BindableList_OnDelete;
                        bindableList.DefaultValueForQuantity = this._defaultValueForQuantity;
                        bindableList.DefaultValueForDivide = _defaultValueForDivideBy;
                        bindableList.OnMoveToNextRow += BindableList_OnMoveToNextRow;
                        bindableList.UseFirstProductDiscountForAll = this._useFirstProductDiscountForAll;
                        TransactionBody.Add(bindableList);
                        bindableList.OnUpdateQuantity += BindableList_OnUpdateQuantity;
                        bindableList.UseWeightForMultiplication = this._useWeightForMultiplication;
                        break;
                }


            }
            IsReceiptNumberReadOnly = true;
            GSTNumber = GetGSTNumber();
            AdhaarNumber = GetAadhaarNumber();
            VehicleNumber = Item.Head.VehicleNumber;
            Description = Item.Head.Description;
            ReceiptNumber = Item.Head.ReceiptNumber;
            // A null CESS1 becomes "0". The value is kept to 2 places.
            CESS1 = Math.Round(Item.Head.CESS1 == null ? 0 : (decimal)Item.Head.CESS1, 2).ToString();
            CESS2 = Math.Round(Item.Head.CESS2.GetValueOrDefault(), 2);
            Transporter = Item.Head.Transporter;
            // The flag stops a party search from starting while the stored DispatchFrom is filled
            // in.
            _partyListPreFilled = true;


            DispatchFrom = Item.Head.DispatchFrom;
            _partyListPreFilled = false;
            if (MarkNShowGST)
            {
                GstIncluded = "Yes";

            }
            else
            {
                GstIncluded = "No";
            }


            // The same guard is used around ShippedToName.
            _partyListPreFilled = true;


            ShippedToName = Item.Head.ShippedToName;
            _partyListPreFilled = false;
            SelectedShipperParty = new CustomList<string, string> { DisplayName = ShippedToName };
            SelectedDispatchParty = new CustomList<string, string> { DisplayName = DispatchFrom };

            if (MarkNShowGST)
            {
                IsClientHasSameStateAsCompany(PartyStatecode);
            }
            IsPartyReadOnly = true;

            SelectedBody = this.TransactionBody.FirstOrDefault();

            ShippedToAddress = Item.Head.ShippedToAddress;
            // The second payment arrives later. Errors from it are ignored.
            GetSecondPaymentAmount().FireAndForget(result =>
            {
                SecondPaymentAmount = result;
            }, ex =>
            {
            });
            ReferenceNumber = Item.Head.ReferenceNumber;
            // A stored zero round-off leaves RoundOff null, so AddGST may compute one later.
            if (Math.Abs(Item.Head.RoundOff.GetValueOrDefault()) > 0)
            {
                RoundOff = Item.Head.RoundOff.ToString();
            }


            WorkOrderNumber = Item.Head.WorkOrderNumber;
            _partyListPreFilled = true;

            _partyListPreFilled = false;

            WorkOrderNumber = Item.Head.WorkOrderNumber;

            SetIsEditedValue(false);

            EditingStart = false;
            CancellContent = IsCancelledInvoice ? "Undo Cancell" : "Cancell";
        }

        private async Task<string> GetSecondPaymentAmount()
        {
            return "";
        }

        private string GetAadhaarNumber()
        {
            return "";
        }

        private string GetGSTNumber()
        {
            return "";
        }

        private string _receivedText;

        public string ReceivedText
        {
            get { return this._receivedText; }
            set { _receivedText = value; }
        }
        private void BindableList_OnDelete(BindableTransactionSummaryBodyBaseListEntity row)
        {
            try
            {
                DeleteRow(row);
             }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }

        }

        public string _lastPriceText;
        public string LastPriceText
        {
            get { return this._lastPriceText; }
            set { SetProperty(ref this._lastPriceText, value); }
        }
        private string _averagePurchasePriceText;
        public string AveragePurchasePriceText
        {
            get { return this._averagePurchasePriceText; }
            set { SetProperty(ref this._averagePurchasePriceText, value); }
        }

        public bool _showComponentsOf;

        public bool ShowComponentsOf
        {
            get { return this._showComponentsOf; }
            set { SetProperty(ref this._showComponentsOf, value); }
        }

        public bool _showUnitOfManufacture;

        public bool ShowUnitOfManufacture
        {
            get { return this._showUnitOfManufacture; }
            set { SetProperty(ref this._showUnitOfManufacture, value); }
        }
        /// <summary>
        /// Appends blank rows whose Index continues from the current row count. Init runs before
        /// each row is added. OnUpdateQuantity is attached after the add, so the add itself does
        /// not raise it.
        /// </summary>
        private void GenerateBlankRowForGrid(int rows)
        {
            var counter = 0;

            counter = TransactionBody.Count;
            for (int i = 0; i < rows; i++)
            {
                TransactionBodyListEntity transaction = new TransactionBodyListEntity()
                {
                    Product = new ProductEntity { GSTTaxSlab = GSTTaxSlabEnum.NoTax },
                    Body = new TransactionBodyEntity { GSTTaxSlab = GSTTaxSlabEnum.NoTax }
                };

                BindableTransactionSummaryBodyListEntity bindableList = ActivatorUtilities.CreateInstance<BindableTransactionSummaryBodyListEntity>(_serviceProvider, transaction, _transactionTypes, MarkNShowGST, _defaultValueForDecimalPlaces);
                bindableList.Index = counter++;
                bindableList.ShowAmountAfterDiscount = _showAmountAfterDiscount;
                bindableList.GetLastPriceDlg += BindableList_GetLastPriceDlg;
                bindableList.OnSave += BindableList_OnSave;
                bindableList.OnDelete += BindableList_OnDelete;
                bindableList.DefaultValueForQuantity = this._defaultValueForQuantity;
                bindableList.DefaultValueForDivide = _defaultValueForDivideBy;
                bindableList.OnMoveToNextRow += BindableList_OnMoveToNextRow;
                bindableList.UseFirstProductDiscountForAll = _useFirstProductDiscountForAll;
                bindableList.OnUpdatePrice += BindableList_OnUpdatePrice;
                bindableList.OnUpdateOnlyQuantity += BindableList_OnUpdateOnlyQuantity;
                bindableList.IsKeyboardBased = this.IsKeyboardBased;
                bindableList.IsMouseBased = this.IsMouseBased;
                bindableList.UseWeightForMultiplication = this._useWeightForMultiplication;
                bindableList.Init();
                TransactionBody.Add(bindableList);
                bindableList.OnUpdateQuantity += BindableList_OnUpdateQuantity;
            }
        }

        private void BindableList_OnUpdateOnlyQuantity()
        {
            _updateAveragePrice = true;

        }

        private void BindableList_OnUpdatePrice()
        {
            _updateAveragePrice = true;
        }

        private void BindableList_OnMoveToNextRow()
        {
            try
            {
                NextRow(true);

            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }

        }

        private void BindableList_OnSave()
        {

            try
            {
                Save(true);
               
            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }

        }

        private void BindableList_GetLastPriceDlg(string productId, string productName)
        {
        }

        /// <summary>
        /// Returns null outside multi-user mode. An existing record keeps its own number, and only
        /// new records ask the store for the next number of their transaction type.
        /// </summary>
        private async Task<string> GenerateReceiptNumber()
        {


            if ( _fileConfig.IsMultiUser == "true" )
            {
                if (Item.Head.Id == Guid.Empty)
                {
                   return await _manageTransactions.NextReceiptNumberAsync(Item.Head.TransactionType);
                }
                else
                {
                    return Item.Head.ReceiptNumber;
                }
            }

            return null;
           
         }


        public bool _isSalePurchase;

        public bool IsSalePurchase
        {
            get { return this._isSalePurchase; }
            set { SetProperty(ref this._isSalePurchase, value); }
        }

        private void ReadSettingForMultiUser()
        {
            if (!CommonBusniess.useWebDatabase)
            {
                return;
            }
            _commonFuncDI.GetSelectedCompanyId();
        }

        /// <summary>
        /// Quantity changes recalculate totals only when at least one row is filled.
        /// </summary>
        private void BindableList_OnUpdateQuantity()
        {
            try
            {
                var transactions = RemoveBlankFromTransactionBody();

                if (transactions.Count() == 0)
                {
                    return;
                }
                OnCollectionChanged(null, null);
            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }

        }

        private List<string> _priceCategoryList;
        public List<string> PriceCategoryList { get => _priceCategoryList; set => SetProperty(ref _priceCategoryList, value); }


        private string _partyType;
        public string PartyType
        {
            get { return _partyType; }
            set
            {
                SetProperty(ref _partyType, value);

                SetIsEditedValue(true);
            }
        }

        public string _selectPriceCategory;
        public string SelectPriceCategory
        {
            get
            {
                return _selectPriceCategory;
            }
            set
            {
                try
                {
                    SetProperty(ref _selectPriceCategory, value);
                    var priceCateogory = (PriceCategoryEnum)Enum.Parse(typeof(PriceCategoryEnum), value);

                    SetIsEditedValue(true);

                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }

            }
        }

        private bool _showPriceCategory;
        public bool ShowPriceCategory
        {
            get { return _showPriceCategory; }
            set { SetProperty(ref _showPriceCategory, value); }
        }

        private bool _showReceiptNumber;
        public bool ShowReceiptNumber
        {
            get { return _showReceiptNumber; }
            set { SetProperty(ref _showReceiptNumber, value); }
        }
        private bool _showDispatchFrom;
        public bool ShowDispatchFrom
        {
            get { return _showDispatchFrom; }
            set { SetProperty(ref _showDispatchFrom, value); }
        }

        private string _dispatchFrom;
        public string DispatchFrom
        {
            get { return _dispatchFrom; }
            set
            {
                SetProperty(ref _dispatchFrom, value);
                if (!_partyListPreFilled)
                {
                    // FillPartyList runs without being awaited. PartyList is replaced when the
                    // search finishes.
                    FillPartyList(_dispatchFrom);
                }
            }
        }


        private string _gstIncluded;
        public string GstIncluded
        {
            get { return _gstIncluded; }
            set
            {
                try
                {
                    SetProperty(ref _gstIncluded, value);
                    ActionOnGSTChanged(value);
                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Applies the Yes/No GST choice to the columns and identity fields. Only "YES" and "NO"
        /// are acted on, in any case. Any other value changes no visibility, though the later steps
        /// still run.
        /// </summary>
        private void ActionOnGSTChanged(string value)
        {
            try
            {
                // While an existing record is loading, the stored GST state stands and the choice
                // is not applied.
                if (EditingStart && !_isNewRecord)
                {
                    return;
                }
                if (value.ToUpper() == "YES")
                {
                    MarkNShowGST = true;
                    ShowTaxableValue = _showGSTPerItemXmlDefaultValue;
                    ShowRateColumn = _showGSTTaxSlabColumnDefaultValue;
                    IsClientHasSameStateAsCompany(PartyStatecode);
                    if (SelectPaymentMode == InvoiceType.Credit.ToString())
                    {
                        ShowGSTNumber = true;
                        ShowAuthentication = true;
                    }
                    else if (SelectedPartner != null)
                    {
                        ShowAuthentication = false;
                        ShowGSTNumber = false;
                        ShowPhoneNumber = false;
                        ShowState = false;
                    }
                    else if (string.IsNullOrEmpty(_partyName))
                    {
                        ShowGSTNumber = false;
                        ShowAuthentication = false;
                    }
                    else
                    {
                        ShowAuthentication = true;
                        ShowGSTNumber = true;
                    }
                }
                if (value.ToUpper() == "NO")
                {
                    MarkNShowGST = false;
                    ShowRateColumn = false;
                    ShowTaxableValue = false;
                    GstVisibility = Visibility.Collapsed;
                    SgstVisibility = Visibility.Collapsed;
                    CgstVisibility = Visibility.Collapsed;
                    ShowGSTNumber = false;
                }
                // Loaded records that show the rate column are forced back to GST mode.
                if (EditedValue && ShowRateColumn)
                {
                    MarkNShowGST = true;
                    IsClientHasSameStateAsCompany(PartyStatecode);
                }
                bool isSamePrefix = IsSamePrefix();
                // In multi-user mode, sale invoices with separate GST and non-GST prefixes need a
                // new receipt number when the choice changes. The number is fetched in the
                // background, and ReceiptNumber is set when it arrives.
                if (Item.Head.TransactionType == TransactionSummaryType.B2B && !isSamePrefix && _fileConfig.IsMultiUser == "true")
                {
                    Task.Run(async () =>
                    {
                        ReceiptNumber = await GenerateReceiptNumber();
                    });
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        ~EditTransactionSummaryViewModel()
        {
        }

        /// <summary>
        /// Reads the shared-prefix setting. It is true when the attribute is missing.
        /// </summary>
        private static bool IsSamePrefix()
        {
            return Convert.ToBoolean(CommonFunc.ReadAttribute("ShowReceiptNumber", "isPrefixSameForGSTNonGSTInvoice", "true"));
        }

        private List<string> _gstList = new List<string> { "Yes", "No" };


        public List<string> GstList
        {
            get { return _gstList; }
            set { SetProperty(ref _gstList, value); }
        }

        private List<string> _discountTypeList;
        public List<string> DiscountTypeList
        {
            get { return _discountTypeList; }
            set { SetProperty(ref _discountTypeList, value); }
        }
        public string _selectDiscountType;
        public string SelectDiscountType
        {
            get { return _selectDiscountType; }
            set
            {
                try
                {
                    SetProperty(ref _selectDiscountType, value);
                    ChangeTransactionBody();


                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }

            }
        }

        public string _selectedHeaderDiscountType;
        public string SelectedHeaderDiscountType
        {
            get { return _selectedHeaderDiscountType; }
            set
            {
                try
                {
                    SetProperty(ref _selectedHeaderDiscountType, value);
                    if (_selectedHeaderDiscountType == DiscountTypeEnum.Amount.ToString())
                    {
                        DiscountText = "Discount";
                    }
                    else
                    {
                        DiscountText = "Discount %";
                    }

                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }

            }
        }

        public bool _showHeaderDiscountType;
        public bool ShowHeaderDiscountType
        {
            get { return _showHeaderDiscountType; }
            set
            {
                try
                {
                    SetProperty(ref _showHeaderDiscountType, value);
                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }

            }
        }


        /// <summary>
        /// Recomputes the total discount after the discount type changes. A per-row discount is
        /// dropped when amounts are already after discount.
        /// </summary>
        private void ChangeTransactionBody()
        {
            try
            {
                this.GetDiscountSum(out var sum, out var discountSum);

                if (_showAmountAfterDiscount)
                {
                    discountSum = 0;
                }
                decimal.TryParse(_discountOnTotal, out var discountOnTotal);
                this.TotalDiscount = discountSum + GetValueOfDiscountOnTotal(sum, discountOnTotal);

                OnCollectionChanged(null, null);
            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }
        }


        public bool _isDiscountReadOnly;
        public bool IsDiscountReadOnly
        {
            get
            {
                return _isDiscountReadOnly;
            }
            set
            {
                SetProperty(ref _isDiscountReadOnly, value);
            }
        }
        private int _showColumnForMedicalOnly;
        public int ShowColumnForMedicalOnly
        {
            get { return _showColumnForMedicalOnly; }
            set { SetProperty(ref _showColumnForMedicalOnly, value); }
        }

        private Visibility _showcolumnforPurchaseonly;
        public Visibility ShowColumnForPurchaseonly
        {
            get { return _showcolumnforPurchaseonly; }
            set { SetProperty(ref _showcolumnforPurchaseonly, value); }
        }
        private Visibility _showColumnForSaleOnly;
        public Visibility ShowColumnForSaleOnly
        {
            get { return _showColumnForSaleOnly; }
            set { SetProperty(ref _showColumnForSaleOnly, value); }
        }

        private bool _showFieldForSaleOnly;
        public bool ShowFieldForSaleOnly
        {
            get { return _showFieldForSaleOnly; }
            set { SetProperty(ref _showFieldForSaleOnly, value); }
        }

        private bool _showFieldForMedicalOnly;
        public bool ShowFiledForMedicalOnly
        {
            get { return _showFieldForMedicalOnly; }
            set { SetProperty(ref _showFieldForMedicalOnly, value); }
        }

        private Visibility _showProductList;
        public Visibility ShowProductList
        {
            get { return _showProductList; }
            set { SetProperty(ref _showProductList, value); }
        }
        private DateTime _invoiceDate;
        public DateTime InvoiceDate
        {
            get
            {
                return _invoiceDate;
            }
            set
            {
                SetProperty(ref _invoiceDate, value);
                SetIsEditedValue(true);
            }
        }
        private bool _isReceiptNumberReadOnly;
        public bool IsReceiptNumberReadOnly
        {
            get { return _isReceiptNumberReadOnly; }
            set { SetProperty(ref _isReceiptNumberReadOnly, value); }
        }
        private string _totalPriceText;
        public string TotalPriceText
        {
            get { return _totalPriceText; }
            set { SetProperty(ref _totalPriceText, value); }
        }
        /// <summary>
        /// An invalid value shows an alert but is still stored, and its parsed value of 0 is used.
        /// Null becomes "".
        /// </summary>
        private string _discountOnTotal;
        public string DiscountOnTotal
        {
            get
            {
                return _discountOnTotal;
            }
            set
            {
                try
                {
                    decimal numericResult;
                    if (!CommonFunc.IsValidDecimal(value, out numericResult))
                    {
                        NotificationProvider.Alert("DiscountOnTotal", "Please enter valid discount on total.");

                    }
                    if (String.IsNullOrEmpty(value))
                    {
                        value = "";
                    }
                    SetProperty(ref _discountOnTotal, value);
                    this.GetDiscountSum(out var sum, out var discountSum);
                    TotalDiscount = discountSum + GetValueOfDiscountOnTotal(sum, numericResult);
                    OnCollectionChanged(null, null);
                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }

            }
        }
        private List<string> _PaymentMode;
        public List<string> PaymentMode
        {
            get { return _PaymentMode; }
            set { SetProperty(ref _PaymentMode, value); }
        }


        private string _shippedToName;
        public string ShippedToName
        {
            get
            {
                return _shippedToName;
            }
            set
            {

                // FillPartyList is started with the previous name, before the new value is set.
                if (!_partyListPreFilled || _shippedToName != value)
                {
                    FillPartyList(_shippedToName);
                }
                SetProperty(ref _shippedToName, value);

                if (!String.IsNullOrEmpty(value))
                {
                    var partner = _managePartner.GetPartyByName(value).FirstOrDefault();
                    if (partner != null && partner.Id != null)
                    {
                        this.IsClientHasSameStateAsCompany("0");
                        ShippedToAddress = partner.Address;
                    }
                }
            }
        }


        private CustomList<string, string> _selectedShipperParty;
        public CustomList<string, string> SelectedShipperParty
        {
            get
            {
                return _selectedShipperParty;
            }
            set
            {
                SetProperty(ref _selectedShipperParty, value);
                if (_selectedShipperParty != null && _selectedShipperParty.Value != null)
                {
                    IsClientHasSameStateAsCompany("0");
                }
            }
        }

        private CustomList<string, string> _selectedDispatchParty;
        public CustomList<string, string> SelectedDispatchParty
        {
            get
            {
                return _selectedDispatchParty;
            }
            set
            {
                SetProperty(ref _selectedDispatchParty, value);
                var partner = _selectedDispatchParty;
            }
        }

        private string _shippedToAddress;
        public string ShippedToAddress
        {
            get
            {
                return _shippedToAddress;
            }
            set
            {
                SetProperty(ref _shippedToAddress, value);
            }
        }
        private bool _showShippedToName;
        public bool ShowShippedToName
        {
            get { return _showShippedToName; }
            set { SetProperty(ref _showShippedToName, value); }
        }

        private bool _showShippedToAddress;
        public bool ShowShippedToAddress
        {
            get { return _showShippedToAddress; }
            set { SetProperty(ref _showShippedToAddress, value); }
        }

        private bool _showInvoiceDate;
        public bool ShowInvoiceDate
        {
            get { return _showInvoiceDate; }
            set { SetProperty(ref _showInvoiceDate, value); }
        }

        public string _selectPaymentMode;
        public string SelectPaymentMode
        {
            get
            {
                return _selectPaymentMode;
            }
            set
            {
                try
                {
                    SetProperty(ref _selectPaymentMode, value);

                    SetIsEditedValue(true);

                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }

            }
        }


        /// <summary>
        /// The same state as the company shows the CGST and SGST columns. A different state shows
        /// the single GST column. When no company record is found, the columns keep their current
        /// visibility.
        /// </summary>
        public void IsClientHasSameStateAsCompany(string clientStateCode)
        {
            var companyId = _commonFuncDI.GetSelectedCompanyId();
            var comapanyEntity = this._manageCompanyInformation.GetCompanyById(companyId);
            if (comapanyEntity == null)
            {
                return;
            }
            if (comapanyEntity.StateCode == clientStateCode)
            {
                GstVisibility = Visibility.Collapsed;
                SgstVisibility = Visibility.Visible;
                CgstVisibility = Visibility.Visible;


            }
            else
            {
                GstVisibility = Visibility.Visible;
                SgstVisibility = Visibility.Collapsed;
                CgstVisibility = Visibility.Collapsed;
            }
        }

        private Visibility _gstVisibility = Visibility.Collapsed;
        public Visibility GstVisibility
        {
            get { return _gstVisibility; }
            set { SetProperty(ref _gstVisibility, value); }
        }

        private Visibility _cgstVisibility = Visibility.Collapsed;
        public Visibility CgstVisibility
        {
            get { return _cgstVisibility; }
            set { SetProperty(ref _cgstVisibility, value); }
        }

        private Visibility _cessVisibility;
        public Visibility CESSVisibility
        {
            get { return _cessVisibility; }
            set { SetProperty(ref _cessVisibility, value); }
        }

        private Visibility _sgstVisibility = Visibility.Collapsed;
        public Visibility SgstVisibility
        {
            get { return _sgstVisibility; }
            set { SetProperty(ref _sgstVisibility, value); }
        }

        private decimal _sgst;
        public decimal SGST
        {
            get { return _sgst; }
            set { SetProperty(ref this._sgst, value); }
        }
        private decimal _cgst;
        public decimal CGST
        {
            get { return _cgst; }
            set { SetProperty(ref this._cgst, value); }
        }
        private decimal _CESS;
        public decimal CESS
        {
            get { return _CESS; }
            set { SetProperty(ref this._CESS, value); }
        }
        private decimal _gst;
        public decimal GST
        {
            get { return _gst; }
            set { SetProperty(ref this._gst, value); }
        }

        private PartnerEntity _selectedPartner;

        public PartnerEntity SelectedPartner
        {
            get { return this._selectedPartner; }
            set
            {
                try
                {
                    SetProperty(ref this._selectedPartner, value);
                    AddGST();
                    SetIsEditedValue(true);


                }
                catch (Exception ex)
                {

                    log.Error(ex.StackTrace);
                }
            }
        }

        private string _invoiceNumber;
        public string InvoiceNumber
        {
            get
            {
                return _invoiceNumber;
            }
            set
            {


                SetProperty(ref _invoiceNumber, value);
                SetIsEditedValue(true);
            }
        }


        private string _vehicleNumber;

        public string VehicleNumber
        {
            get { return _vehicleNumber; }
            set
            {
                SetProperty(ref _vehicleNumber, value);

                Item.Head.VehicleNumber = value;

                SetIsEditedValue(true);
            }
        }

        private bool _showBillWithGST;
        
        public bool ShowBillWithGST
        {
            get { return _showBillWithGST; }
            set { SetProperty(ref _showBillWithGST, value); }
        }
        private string _eWayBillNumber;
        public string EWayBillNumber
        {
            get
            {
                return _eWayBillNumber;
            }
            set
            {
                SetProperty(ref _eWayBillNumber, value);

                SetIsEditedValue(true);
            }
        }


        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                SetProperty(ref _description, value);
                Item.Head.Description = value;
                SetIsEditedValue(true);
            }
        }



        private bool _isFocusGrid;
        public bool IsFocusGrid
        {
            get
            {
                return _isFocusGrid;
            }
            set
            {
                SetProperty(ref _isFocusGrid, value);

            }
        }

        private ObservableCollection<BindableTransactionSummaryBodyListEntity> _transactionBody;

        public ObservableCollection<BindableTransactionSummaryBodyListEntity> TransactionBody
        {
            get
            {
                if (_transactionBody == null)
                {
                    _transactionBody = new ObservableCollection<BindableTransactionSummaryBodyListEntity>();
                }
                return _transactionBody;

            }
            set
            {
                SetProperty(ref _transactionBody, value); ;
            }
        }

        private BindableTransactionSummaryBodyListEntity _selectedBody;

        public BindableTransactionSummaryBodyListEntity SelectedBody
        {
            get { return this._selectedBody; }
            set
            {
                try
                {
                    SelectBody(value);
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }

            }
        }

        private bool _useWeightForMultiplication = true;
        public bool UseWeightForMultiplication
        {
            get { return this._useWeightForMultiplication; }
            set { SetProperty(ref this._useWeightForMultiplication, value); }
        }

        private string _lastDiscount;

        /// <summary>
        /// Moves the selection. Selecting a blank row opens the product picker on the next free row
        /// unless a bar-code reader is in use. Each extra product picked fills a further free row.
        /// </summary>
        private void SelectBody(BindableTransactionSummaryBodyListEntity value)
        {
            _alreadyAskedStateForSelection = false;
            if (value != null && string.IsNullOrEmpty(value.InvoiceNumber))
            {
                var index = GetLastFilledRow();
                var lastBody = GetNextRow(index);

                if (lastBody != null)
                {
                    List<ProductBatchNumberListEntity> productMedicalEntities = null;
                    if (!_useBarCodeReader)
                        productMedicalEntities = lastBody.OpenProductList(_lastDiscount, null, false);

                    // The selection stays on the chosen row when the free row is still blank.
                    if (!String.IsNullOrEmpty(lastBody.InvoiceNumber))
                    {
                        SetProperty(ref this._selectedBody, lastBody);
                    }
                    else
                    {
                        lastBody = value;
                        SetProperty(ref this._selectedBody, lastBody);
                    }

                    if (productMedicalEntities != null)
                    {
                        foreach (var medical in productMedicalEntities)
                        {
                            index = GetLastFilledRow();
                            lastBody = GetNextRow(index);
                            lastBody.OpenProductList(_lastDiscount, medical, true);
                            if (!String.IsNullOrEmpty(lastBody.InvoiceNumber))
                            {
                                SetProperty(ref this._selectedBody, lastBody);
                            }
                            else
                            {
                                lastBody = value;
                                SetProperty(ref this._selectedBody, lastBody);
                            }
                        }
                    }
                }

            }
            else
            {

                if (value != null)
                {

                    var selectedBody = this.TransactionBody.Where(x => x.Index == value.Index).FirstOrDefault();
                    SetProperty(ref this._selectedBody, selectedBody);
                }
                else
                {

                    // With nothing filled, the row with Index 0 is selected.
                    var index = GetLastFilledRow();
                    if (index < 0)
                    {
                        index = 0;
                    }
                    var selectedBody = this.TransactionBody.Where(x => x.Index == index).FirstOrDefault();
                    SetProperty(ref this._selectedBody, selectedBody);
                }
            }
        }

        /// <summary>
        /// Returns the Index of the last filled row, or -1 when none is filled.
        /// </summary>
        private int GetLastFilledRow()
        {
            var index = -1;
            var lastBody = TransactionBody.Where(x => !string.IsNullOrEmpty(x.InvoiceNumber)).LastOrDefault();
            if (lastBody != null)
            {
                index = TransactionBody.Where(x => !string.IsNullOrEmpty(x.InvoiceNumber)).LastOrDefault().Index;
            }
            return index;
        }

        /// <summary>
        /// Looks for a blank row at Index+1. Otherwise it scans from Index upward for at most 100
        /// steps. Returns null when none is found.
        /// </summary>
        private BindableTransactionSummaryBodyListEntity GetNextRow(int index)
        {
            int nextCounter = 0;
            var lastBody = this.TransactionBody.Where(x => x.Index == index + 1 && string.IsNullOrEmpty(x.InvoiceNumber)).FirstOrDefault();
            while (lastBody == null && nextCounter < 100)
            {
                lastBody = this.TransactionBody.Where(x => x.Index == (index + nextCounter) && string.IsNullOrEmpty(x.InvoiceNumber)).FirstOrDefault();
                nextCounter++;
            }
            return lastBody;
        }

        /// <summary>
        /// Central recalculation after any row change. It is skipped while a record is loading. It
        /// tops up blank rows, sets TotalPrice and TotalDiscount, runs AddGST, and marks the screen
        /// as edited.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (EditingStart)
                {
                    return;
                }


                var transactions = RemoveBlankFromTransactionBody();
                // Keeps at least two blank rows below the data. For example, with 30 rows of which
                // 29 are filled only one blank row is left, so 15 more are added.
                if ((this.TransactionBody.Count - transactions.Count() < 2) && !EditingStart)
                {
                    this.GenerateBlankRowForGrid(15);
                }
                GetDiscountSum(out var sum, out var discountSum);

                // Without GST the total is rounded to a whole number, with halves away from zero.
                // For example, 1234.5 becomes 1235. With GST the exact sum is kept.
                if (!_isMarkNShowGST)
                {
                    TotalPrice = Math.Round(sum, MidpointRounding.AwayFromZero);
                }
                else
                {
                    TotalPrice = sum;
                }
                _ = decimal.TryParse(_discountOnTotal, out var discount);
                // When row amounts are already after discount, per-row discount is not added
                // again. Only the discount on the total remains.
                if (_showAmountAfterDiscount)
                {
                    discountSum = 0;
                }
                TotalDiscount = discountSum + GetValueOfDiscountOnTotal(sum, discount);
                // The bottom discount line is shown only while some discount applies.
                if (TotalDiscount == 0)
                {
                    ShowTotalDiscountOnBottom = false;
                }
                else
                {
                    ShowTotalDiscountOnBottom = true;
                }
                AddGST();

                SetIsEditedValue(true);
                RecalculateTotalQuantity();
            }
            catch (Exception ex)
            {

                log.Error(ex.StackTrace);
            }

        }

        /// <summary>
        /// For percentage discounts the result is rounded to 2 places. For example, a total of 2500
        /// with 10 gives 250.00. Any other SelectDiscountType, null included, treats the value as a
        /// fixed amount.
        /// </summary>
        private decimal GetValueOfDiscountOnTotal(decimal totalPrice, decimal discountOnTotal)
        {
            if (this.SelectDiscountType == DiscountTypeEnum.Percentage.ToString())
            {
                return Math.Round(totalPrice * discountOnTotal / 100, 2);
            }
            else
            {
                return discountOnTotal;
            }
        }

        /// <summary>
        /// Only the row sum is gathered here. discountSum always comes back 0, and the services and
        /// products totals and their GST are reset to 0 on every call.
        /// </summary>
        private void GetDiscountSum(out decimal sum, out decimal discountSum)
        {
            sum = 0;
            discountSum = 0;

            var transactions = RemoveBlankFromTransactionBody();
            ServicesTotal = 0;
            ProductsTotal = 0;
            _gstOnServices = 0;
            _gstOnProducts = 0;
            foreach (var transaction in transactions)
            {
                sum = sum + transaction.SumPrice;

            }


        }

        private bool _roundOffTotal;
        public bool RoundOffTotal
        {
            get { return _roundOffTotal; }
            set
            {
                _roundOffTotal = value;
                AddGST();
            }
        }

        private bool _useFirstProductDiscountForAll;
        public bool UseFirstProductDiscountForAll
        {
            get { return _useFirstProductDiscountForAll; }
            set { _useFirstProductDiscountForAll = value; }
        }

        /// <summary>
        /// Recomputes tax, cess, insurance, final price, round-off and remaining balance from the
        /// filled rows. It returns at once while EditingStart is set, so loading a record in the
        /// constructor or OnEdit keeps the stored totals. The order matters: GST and CESS are set
        /// first, then TotalPrice, then FinalPrice is built from them, then round-off, and the
        /// balance last.
        /// </summary>
        private void AddGST()
        {

            if (EditingStart)
            {
                return;
            }
          
            // Only rows with an invoice number count. The blank padding rows at the bottom of the
            // grid never add to any total.
            var transactions = this.TransactionBody.Where((x) => !string.IsNullOrEmpty(x.InvoiceNumber));
            decimal sum = 0;
           
            if (MarkNShowGST)
            {
                sum = transactions.Sum(x => x.SumPrice);
               
                // An empty or non-numeric insurance value leaves numericResult at 0. In that case
                // InsuranceAmount keeps whatever it held before.
                CommonFunc.IsValidDecimal(_insurance, out var numericResult);
                if (numericResult != 0)
                {
                    // Insurance is a percentage of the row sum, rounded to 2 places. For example,
                    // a sum of 10000 with insurance "2" gives 200.00.
                    InsuranceAmount = Math.Round(((sum * numericResult / 100)), 2);
                }

                decimal insuranceGST = 0m;
                if (transactions.FirstOrDefault() != null)
                {
                    // Tax on insurance uses the first filled row's tax slab only. For example,
                    // 200.00 at slab 18 adds 36 to GST.
                    insuranceGST = _insuranceAmount * Convert.ToDecimal(transactions.FirstOrDefault().GSTTaxSlab) / 100;
                }
                // GST is the per-row GST plus the tax on insurance.
                GST = transactions.Sum(x => x.GSTPerItem) + insuranceGST;
                // The total GST is split evenly into the two halves. For example, GST 36 gives
                // CGST 18 and SGST 18.
                CGST = GST / 2;
                SGST = GST / 2;
                //if we have service only then FinalPrice and total should be same

                if (_servicesTotal == 0)
                {
                    TotalPrice = sum;
                }
                if (SelectedPartner != null)
                {
                    if (GSTNumber != SelectedPartner?.GSTNumber)
                    {
                        GSTNumber = SelectedPartner != null
                            ? SelectedPartner?.GSTNumber
                            : _gstNumber;
                    }
                }
                TotalPriceText = "Total Amount";
                CESS = transactions.Sum(x => Convert.ToDecimal(x.CESS));
            }
            else
            {
                GST = 0;
                TotalPriceText = "Total Amount";
                GSTNumber = "";
            }
            // The sum is taken again here so that the non-GST branch also has it.
            sum= transactions.Sum(x => x.SumPrice);
            // A zero services total means TotalPrice equals the plain row sum and the single total
            // is shown. Otherwise the services total is shown instead.
            if (_servicesTotal == 0)
            {


                TotalPrice = _isMarkNShowGST ? sum : Math.Round(sum, MidpointRounding.AwayFromZero);
                ShowTotal = true;
                ShowServicesTotal = false;
            }
            else
            {
                ShowTotal = false;
                ShowServicesTotal = true;
            }

            decimal.TryParse(_CESS1, out decimal CESS1);
            // This is the bill before round-off, built from the row sum, GST, CESS, both extra
            // cess values, the total discount and insurance, at the configured decimal places.
            FinalPrice = CommonFunc.GetFinalPriceWithOutRoundOff(sum, GST, CESS, CESS1, this._CESS2,
                                TotalDiscount, this._insuranceAmount, _defaultValueForDecimalPlaces);
            // A round-off is computed only when the round-off option is on. With the option off
            // and no value yet, RoundOff keeps its null.
            if (this._finalPrice > 0 && this._roundOff == null)
            {
                string roundOff = "0";
                if (this._roundOffTotal)
                {
                    roundOff = (CommonFunc.GetRoundOff(CommonFunc.GetFinalPriceWithOutRoundOff(sum, GST, CESS, CESS1, this._CESS2, TotalDiscount, this._insuranceAmount,
                     _defaultValueForDecimalPlaces)) ).ToString();

                    RoundOff = roundOff;
                }
            }
            else if (this._roundOffTotal)
            {
                // The round-off is worked out from the same un-rounded final price, so FinalPrice
                // becomes that price plus the round-off through the RoundOff setter.
                string roundOff = (CommonFunc.GetRoundOff(CommonFunc.GetFinalPriceWithOutRoundOff(sum, GST, CESS, CESS1, this._CESS2, TotalDiscount, this._insuranceAmount,
                    _defaultValueForDecimalPlaces)) ).ToString();

                RoundOff = roundOff;
            }
            else
            {
                // With rounding off, RoundOff "0" makes the RoundOff setter set FinalPrice back to
                // the un-rounded bill.
                RoundOff = "0";
            }

            decimal.TryParse(_receivedAmount, out var firstPayment);
            decimal.TryParse(_secondPaymentAmount, out var secondPayment);


            // Payments that are empty or not numeric count as 0. For example, 1180 − 1000 − 100 =
            // 80.
            RemainingBalance = FinalPrice - firstPayment - secondPayment;

        }

        private string _adhaarNumber;

        public string AdhaarNumber
        {
            get
            {
                return _adhaarNumber;
            }
            set
            {
                SetProperty(ref _adhaarNumber, value);
            }
        }

        private string _gstNumber;

        public string GSTNumber
        {
            get
            {
                return _gstNumber;
            }
            set
            {
                SetProperty(ref _gstNumber, value);
                ActionOnChangeGSTNumber(value);
            }
        }

        /// <summary>
        /// Only shows an error. The invalid number is still kept.
        /// </summary>
        private void ActionOnChangeGSTNumber(string value)
        {
            if (!string.IsNullOrEmpty(value) && !GSTINValidator.validGSTIN(value.Trim()))
            {
                NotificationProvider.Error("Error", "Not a valid GST number");
            }
        }

        /// <summary>
        /// Looks up the GSTIN online and returns the state name. Without internet, or for an
        /// invalid number, it returns empty. When the state code is unknown it returns null.
        /// </summary>
        private string GetStateCode(string gSTNumber)
        {
            try
            {
                if (string.IsNullOrEmpty(gSTNumber))
                {
                    return "";
                }
                if (!CommonFunc.CheckNet())
                {
                    return string.Empty;
                }
                if (!string.IsNullOrEmpty(gSTNumber) && !GSTINValidator.validGSTIN(gSTNumber.Trim()))
                {
                    NotificationProvider.Error("Error", "Not a valid GST  number");
                    return "";
                }
                log.Info("Get user detail for " + this._gstNumber);
                UiServices.SetBusyState();

                var GSTINSearch = new GSTINSearch(new FileConfigGst());
                var user = GSTINSearch.GetGSTUserDetail(gSTNumber);
                var gstStateCode = user.PRADR.addr.stcd;
                var dicStates = CommonFunc.GetAllStates();
                var stateCode = dicStates.Keys;
                string StateName = null;
                if (stateCode.Contains(gstStateCode))
                {
                    StateName = CommonFunc.GetAllStates()[gstStateCode];
                }
                return StateName;


            }
            catch (Exception ex)
            {
                log.Error("GetUserDetail--" + ex.Message);
                return string.Empty;
            }

        }

        private string _phoneNumber;

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                SetProperty(ref _phoneNumber, value);
            }
        }

        private bool? _showPhoneNumber;

        public bool? ShowPhoneNumber
        {
            get
            {
                return _showPhoneNumber;
            }
            set
            {
                SetProperty(ref _showPhoneNumber, value);
            }
        }

        private bool? _showGSTNumber;

        public bool? ShowGSTNumber
        {
            get
            {
                return _showGSTNumber;
            }
            set
            {
                SetProperty(ref _showGSTNumber, value);
            }
        }

        private bool? _showAdhaarNumber;
        public bool? ShowAdhaarNumber
        {
            get
            {
                return _showAdhaarNumber;
            }
            set
            {
                SetProperty(ref _showAdhaarNumber, value);
            }
        }

        private bool? _showFooter;

        public bool? ShowFooter
        {
            get
            {
                return _showFooter;
            }
            set
            {
                SetProperty(ref _showFooter, value);
            }
        }

        private bool? _showRoundOff;

        public bool? ShowRoundOff
        {
            get
            {
                return _showRoundOff;
            }
            set
            {
                SetProperty(ref _showRoundOff, value);
            }
        }

        /// <summary>
        /// The round-off may carry a sign. The "+" and "-" signs are removed only for the decimal
        /// check, and the original text is parsed afterwards. For example, a bill of 1234.56 with
        /// "-0.56" gives a FinalPrice of 1234.00. An invalid value shows an error and leaves
        /// FinalPrice as it was.
        /// </summary>
        private string _roundOff;

        public string RoundOff
        {
            get
            {
                
                return _roundOff;
            }
            set
            {
                SetProperty(ref _roundOff, value);

                decimal numericResult;
                string value1 = "";
                if (_roundOff != null)
                {
                     value1=_roundOff.Replace("-","").Replace("+","");
                }
                if (!CommonFunc.IsValidDecimal(value1, out numericResult))
                {
                    NotificationProvider.Error(CommonInfo.Caption, "Only decimal value allowed for round off.");
                    return;
                }
                decimal.TryParse(CESS1, out decimal cess1);
                // This sums SumPrice over every row in the grid, not only the filled ones.
                var sumPrice = TransactionBody.Sum(x => x.SumPrice);
                if (_servicesTotal == 0)
                {
                    TotalPrice = sumPrice;
                }
                var totalbill=CommonFunc.GetFinalPriceWithOutRoundOff(sumPrice, GST, CESS, cess1, _CESS2, TotalDiscount, _insuranceAmount,
                    _defaultValueForDecimalPlaces);
                // Text that cannot be parsed as a decimal falls through to the un-rounded bill.
                if (decimal.TryParse(_roundOff, out var roundOffValue))
                {
                    FinalPrice = totalbill + roundOffValue;
                    return;
                }
                FinalPrice = totalbill;
            }
        }

        private decimal _finalPrice;

        /// <summary>
        /// FinalPrice is always rounded to the configured number of decimal places, on read and on
        /// write. With 2 places, 99.456 is stored as 99.46.
        /// </summary>
        public decimal FinalPrice
        {
            get
            {
                _finalPrice = Math.Round(_finalPrice, _defaultValueForDecimalPlaces);
                return _finalPrice;
            }
            set
            {
                value = Math.Round(value, _defaultValueForDecimalPlaces);
                SetProperty(ref _finalPrice, value);
            }
        }

        private bool _isMarkNShowGST;

        /// <summary>
        /// Turning GST on or off recalculates totals first. It then pushes the flag to the filled
        /// rows only. Blank rows get the flag when they are created.
        /// </summary>
        public bool MarkNShowGST
        {
            get
            {
                return _isMarkNShowGST;
            }
            set
            {

                SetProperty(ref _isMarkNShowGST, value);

                AddGST();
                foreach (var gstEntry in this.TransactionBody.Where(x => !string.IsNullOrEmpty(x.InvoiceNumber)))
                {
                    gstEntry.ShowGST = value;
                }

                // State and authentication inputs show only with GST on and no party chosen.
                if (!value)
                {
                    ShowState = false;
                    ShowAuthentication = false;
                }
                else
                {
                    if (SelectedPartner == null)
                    {
                        ShowState = true;
                        ShowAuthentication = true;
                    }
                }

            }
        }
        private bool _showAuthentication;
        public bool ShowAuthentication
        {
            get
            {
                return _showAuthentication;
            }
            set
            {
                SetProperty(ref _showAuthentication, value);
                // Picks which identity field to show when authentication is turned on. GSTIN is
                // used whenever neither check finds a number.
                if (value)
                {
                    if (IsGSTNumberAvailable())
                    {
                        SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
                        ShowGSTNumber = true;
                        ShowAdhaarNumber = false;
                    }
                    else if (IsAdhaarNumberAvailable())
                    {
                        SelectedAuthentication = AuthenticationEnum.AadhaarNumber.ToString();
                        ShowGSTNumber = false;
                        ShowAdhaarNumber = true;
                    }
                    else
                    {
                        SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
                        ShowGSTNumber = true;
                        ShowAdhaarNumber = false;
                    }
                }
            }
        }
        private bool IsGSTNumberAvailable()
        {
            return false;
        }
        private bool IsAdhaarNumberAvailable()
        {
            return false;
        }
        private void AddNewPartner(object paramtere)
        {
            ICommonFuncDI CommonService = new CommonFuncDI();
          
            if (!String.IsNullOrEmpty(_partyName)) // specify party name then only we should add quickly...
            {
                var stateCode = "";
                stateCode = CommonFunc.GetStateCodeByName(_selectedState);
                PartnerEntity partnerEntity = new()
                {
                    Name = _partyName,
                    Supplier = true,
                    Customer = true,
                    Address = this._address,
                    StateCode = string.IsNullOrEmpty(stateCode) ? CommonInfo.StoreStateCode : stateCode,
                    Id=Guid.NewGuid().ToString(),
                };
                partnerEntity.State = CommonFunc.GetStateNameByValue(partnerEntity.StateCode);

                _managePartner.NewPartner(partnerEntity);
                PartyName = partnerEntity.Name;

            }
            else
            {
                var partnerEntity = new PartnerEntity() ;
                var EP = new EditPartnerViewModel(partnerEntity, true, "Partner", CommonService, _managePartner);
                EP.WindowState = WindowState.Normal;
                EP.OnSave += EPVM_OnSave;
                EditItemWindow EIW = new EditItemWindow { DataContext = EP };
                Aldavel.ViewModel.CommonAldavel.TopMostWindow(EIW, null);
                EIW.Show();
            }
        }

        private void EPVM_OnSave(PartnerEntity Item)
        {
            Item = Item;
            PartyName = Item.Name;
            SelectedPartner = Item;
            NotificationProvider.Info("New Party Added", string.Format("Party name:{0}", Item.Name));
        }

        ICommand _addPartnerCommand;

        public ICommand AddPartnerCommand
        {
            get
            {
                if (_addPartnerCommand == null)
                {
                    _addPartnerCommand = new RelayCommand(AddNewPartner,
        (s) => true);
                }
                return _addPartnerCommand;
            }
            set
            {
                SetProperty(ref _addPartnerCommand, value);
            }
        }

        public ICommand ShowGridSettingCommand
        {
            get
            {
                if (_showGridSettingCommand == null)
                {
                    _showGridSettingCommand = new RelayCommand(OpenGridSetting,
        (s) => true);
                }
                return _showGridSettingCommand;
            }
        }

        private void OpenGridSetting(object obj)
        {
        }

        private void EPVM_OnClose()
        {
            ReadVisibility(false);
            SetIsEditedValue(false);
        }

        private void EPVM_OnSave1(ProductListEntity Item)
        {
            ReadVisibility(false);
            SetIsEditedValue(false);
        }


        public ICommand ShowFooterSettingCommand
        {
            get
            {
                if (_showFooterSettingCommand == null)
                {
                    _showFooterSettingCommand = new RelayCommand(OpenFooterSetting,
        (s) => true);
                }
                return _showFooterSettingCommand;
            }
        }

        private void OpenFooterSetting(object obj)
        {
        }


        ICommand _mouseDoubleClickedCommand;
        public ICommand MouseDoubleClickedCommand
        {
            get
            {
                if (_mouseDoubleClickedCommand == null)
                {
                    _mouseDoubleClickedCommand = new RelayCommand(SelectRow,
        (s) => true);
                }
                return _mouseDoubleClickedCommand;
            }
            set
            {
                SetProperty(ref _mouseDoubleClickedCommand, value);
            }
        }
        ICommand _keyDowndCommand;
        public ICommand KeyDowndCommand
        {
            get
            {
                if (_keyDowndCommand == null)
                {
                    _keyDowndCommand = new RelayCommand(KeyDown,
        (s) => true);
                }
                return _keyDowndCommand;
            }
        }

        private ICommand _deleteRowCommand;

        public ICommand DeleteRowCommand
        {
            get
            {
                if (_deleteRowCommand == null)
                {
                    _deleteRowCommand = new RelayCommand(DeleteRow,
        (s) => true);
                }
                return _deleteRowCommand;
            }
        }
        /// <summary>
        /// A row is removed only for a row object and only after the user confirms. Totals are then
        /// recalculated.
        /// </summary>
        private void DeleteRow(object obj)
        {
            if (obj is BindableTransactionSummaryBodyListEntity)
            {
                var body = obj as BindableTransactionSummaryBodyListEntity;
                if ((body != null) && MessageBox.Show("Do You Want to Delete Selected Row?", CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    TransactionBody.Remove(body);
                    OnCollectionChanged(null, null);
                }

            }
        }
        private void KeyDown(object obj)
        {
            if (Convert.ToString(obj) == "Delete")
            {
                OnCollectionChanged(null, null);
            }
        }


        ICommand _renameCommand;
        public ICommand RenameCommand
        {
            get
            {
                if (_renameCommand == null)
                {
                    _renameCommand = new RelayCommand(RenameColumn,
        (x) => true);
                }
                return _renameCommand;
            }
            set { SetProperty(ref _renameCommand, value); }
        }


        private ICommand _loadColumnSettingsCommand;

        private ObservableCollection<ColumnSetting> _columnSettings;
        private readonly string _settingsKey = "DataGridColumnSettings";

        private void RenameColumn(object column)
        {
            DataGridColumn dataGridColumn = column as DataGridColumn;
            var fieldPropertiesViewModel = new FieldPropertiesViewModel();

            fieldPropertiesViewModel.IsGridSetting = true;
            fieldPropertiesViewModel.DisplayIndex = dataGridColumn.DisplayIndex;
            fieldPropertiesViewModel.Name = dataGridColumn.Header.ToString();
            fieldPropertiesViewModel.IsVisible = true;
            fieldPropertiesViewModel.OriginalName = dataGridColumn.SortMemberPath;
            fieldPropertiesViewModel.WindowState = WindowState.Normal;
            fieldPropertiesViewModel.OnSaveGrid += this.FieldPropertiesViewModel_OnSaveGrid;
            EditItemWindow w = new EditItemWindow { DataContext = fieldPropertiesViewModel };
            w.Show();
        }

        /// <summary>
        /// The setting is matched by display index, saved at once, and mapped to a Show… property
        /// name. Any HSN column maps to ShowHsnCode.
        /// </summary>
        private void FieldPropertiesViewModel_OnSaveGrid(FieldPropertiesViewModel fieldPropertiesViewModel)
        {
            ColumnSetting setting = ColumnSettings.Where(x => x.DisplayIndex == fieldPropertiesViewModel.DisplayIndex).FirstOrDefault();
            if (setting == null) return;
            setting.Name = fieldPropertiesViewModel.Name;
            setting.Visibility = fieldPropertiesViewModel.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            var filePath = GetSettingFilePath();
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(this.ColumnSettings.OrderBy(s => s.DisplayIndex).ToList());
            File.WriteAllText(filePath, json);
            string propertyName = "Show" + setting.OrigianalName;
            if (propertyName.ToLower().Contains("hsn"))
            {
                propertyName = propertyName + "Code";
                propertyName = "ShowHsnCode";
            }
            fieldPropertiesViewModel.OriginalName = propertyName;
            UpdateXml(fieldPropertiesViewModel);
            NotificationProvider.Info(CommonInfo.Caption, "Open again this window to see the changes.");
        }

        private ICommand _openPropertyCommand;
        public ICommand OpenPropertyCommand
        {
            get
            {
                if (_openPropertyCommand == null)
                {
                    _openPropertyCommand = new RelayCommand(OpenPropertyDialogue,
        (x) => true);
                }
                return _openPropertyCommand;
            }
        }

        private void OpenPropertyDialogue(object parameter)
        {
        }


        private string _referenceText = "Reference:";
        public string ReferenceText
        {
            get { return _referenceText; }
            set { SetProperty(ref _referenceText, value); }
        }
        private void FieldPropertiesViewModel_OnSave(FieldPropertiesViewModel fieldPropertiesViewModel)
        {

            UpdateXml(fieldPropertiesViewModel);

        }

        /// <summary>
        /// Writes the field's name and visibility into this screen's settings element and reads
        /// the visibility again.
        /// </summary>
        private void UpdateXml(FieldPropertiesViewModel fieldPropertiesViewModel)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string path = Path.Combine(_fileConfig.SystemFilePath, _commonFuncDI.GetSettingFileName(CommonInfo.StoreType));
                if (File.Exists(path))
                {
                    doc.Load(path);
                    XmlNode node = doc.SelectSingleNode("//" + _commonFuncDI.GetNodeName(_transactionTypes));
                    _commonFuncDI.SetAttributeValue(doc, node, fieldPropertiesViewModel.OriginalName, fieldPropertiesViewModel.Name, "value");
                    _commonFuncDI.SetAttributeValue(doc, node, fieldPropertiesViewModel.OriginalName, fieldPropertiesViewModel.IsVisible.ToString(), "visibility");
                    _commonFuncDI.SetAttributeValue(doc, node, fieldPropertiesViewModel.OriginalName, fieldPropertiesViewModel.OriginalName.Replace("Show", ""), "OriginalValue");
                    doc.Save(path);
                    ReadVisibility(false);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        private void SelectRow(object parameter)
        {
            if (parameter is BindableTransactionSummaryBodyListEntity)
            {
                if (String.IsNullOrEmpty((parameter as BindableTransactionSummaryBodyListEntity).InvoiceNumber))
                {
                    NextRow(false);
                }
            }
            else
            {
                NextRow(false);
            }

        }

        /// <summary>
        /// Selects the first blank row after the last filled one.
        /// </summary>
        private void NextRow(bool useBarCodeReader)
        {
            _useBarCodeReader = useBarCodeReader;
            int LastFilledRow = GetLastFilledRow();
            var nextRow = GetNextRow(LastFilledRow);
            SelectedBody = nextRow;
        }

        private ICommand _openPartyListCommand;

        public ICommand OpenPartyListCommand
        {
            get
            {
                if (_openPartyListCommand == null)
                {
                    _openPartyListCommand = new RelayCommand(OpenPartyList,
        (x) => true);
                }
                return _openPartyListCommand;
            }
            set { SetProperty(ref _openPartyListCommand, value); }
        }

        private ICommand _openProductListCommand;

        public ICommand OpenProductListCommand
        {
            get
            {
                if (_openProductListCommand == null)
                {
                    _openProductListCommand = new RelayCommand(OpenProductList,
        (x) => true);
                }
                return _openProductListCommand;
            }
        }

        private void OpenProductList(object obj)
        {
            OpenProductList(null, null);
        }

        /// <summary>
        /// Opens the party picker; a chosen party fills the party fields, and one with a GST
        /// number marks the document for GST.
        /// </summary>
        private void OpenPartyList(object obj)
        {
            try
            {
                UiServices.SetBusyState();
                // Summary documents list parties as the sale screens do.
                PartySearchViewModel partySearchViewModel = new PartySearchViewModel(CommonLib.TransactionType.Sale, _manageProducts, _managePartner);
                SearchableItemWindow dailog = new SearchableItemWindow
                {
                    DataContext = partySearchViewModel
                };
                Aldavel.ViewModel.CommonAldavel.TopMostWindow(dailog);
                var result = dailog.ShowDialog();
                if (partySearchViewModel.SelectedItem != null && result == true)
                {
                    if (!string.IsNullOrEmpty(partySearchViewModel.SelectedItem.GSTNumber))
                    {
                        MarkNShowGST = true;
                    }
                    SelectedPartner = partySearchViewModel.SelectedItem;
                    PartyName = partySearchViewModel.SelectedItem.Name;
                    PartyStatecode = partySearchViewModel.SelectedItem.StateCode;
                    // Set first, so the PartyText setter does not search again.
                    _partyTextPreFilled = true;
                    PartyText = partySearchViewModel.SelectedItem.Name;
                    if (MarkNShowGST)
                    {
                        IsClientHasSameStateAsCompany(PartyStatecode);
                    }
                    IsPartyReadOnly = true;
                    ShowPhoneNumber = false;
                    ShowGSTNumber = false;
                    ShowState = false;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        public ObservableCollection<CustomList<string, string>> _partyList;
        public ObservableCollection<CustomList<string, string>> PartyList
        {
            get
            {
                return _partyList;
            }
            set
            {
                SetProperty(ref _partyList, value);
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
                SetProperty(ref _partyText, value);
                if (!_partyTextPreFilled)
                {
                    FillPartyList(_partyText);
                }
            }
        }

        /// <summary>
        /// Loads the first 10 parties matching the text, sorted by name.
        /// </summary>
        private async Task FillPartyList(string searchText = "")
        {

            SortData sortData = GetSortData();
            sortData.SearchText = searchText;
            var partnerList = await _managePartner.ListPartners(searchText, 0, 10, sortData);
            ObservableCollection<CustomList<string, string>> list = new();
            foreach (var partner in partnerList)
            {
                list.Add(new CustomList<string, string>
                {
                    DisplayName = partner.Name,
                    Value = partner.Id
                });
            }
            PartyList = list;
            _partyListPreFilled = true;
        }

        /// <summary>
        /// Turns a null search text into "".
        /// </summary>
        private SortData GetSortData()
        {
            _partyText = _partyText == null ? "" : _partyText;
            return new SortData("Name", ListSortDirection.Ascending, _partyText);
        }

        private Visibility _showSearchProductTextBox;
        public Visibility ShowSearchProductTextBox
        {
            get { return _showSearchProductTextBox; }
            set { SetProperty(ref _showSearchProductTextBox, value); }
        }

        private string _partyStatecode;
        public string PartyStatecode
        {
            get
            {
                return _partyStatecode;
            }
            set
            {
                SetProperty(ref _partyStatecode, value);
                SetIsEditedValue(true);
            }
        }

        private bool _showState;

        public bool ShowState
        {
            get { return _showState; }
            set { SetProperty(ref _showState, value); }
        }



        private string _partyName;
        public string PartyName
        {
            get
            {
                return _partyName;
            }
            set
            {
                SetProperty(ref _partyName, value);
                SetIsEditedValue(true);
            }
        }

        private List<string> _authenticationList;

        public List<string> AuthenticationList
        {
            get { return _authenticationList; }
            set { SetProperty(ref _authenticationList, value); }
        }

        private string _selectedAuthentication;
        public string SelectedAuthentication
        {
            get { return _selectedAuthentication; }
            set
            {
                SetProperty(ref _selectedAuthentication, value);
                if (_selectedAuthentication == AuthenticationEnum.GSTNumber.ToString())
                {
                    ShowGSTNumber = true;
                    ShowAdhaarNumber = false;
                }
                else
                {
                    ShowAdhaarNumber = true;
                    ShowGSTNumber = false;
                }
            }
        }

        private string _productName;
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref _productName, value);
                SetIsEditedValue(true);
            }
        }

        private string _productId;
        public string ProductId
        {
            get { return _productId; }
            set
            {
                SetProperty(ref _productId, value);
                SetIsEditedValue(true);
            }
        }

        private bool _isInvoiceNumberFocused;
        public bool InvoiceNumberFocused
        {
            get { return _isInvoiceNumberFocused; }
            set { SetProperty(ref _isInvoiceNumberFocused, value); }
        }


        private bool _isPartyReadOnly;
        public bool IsPartyReadOnly
        {
            get { return _isPartyReadOnly; }
            set { SetProperty(ref _isPartyReadOnly, value); }
        }
        private bool _isPartyListFocused;
        public bool IsPartyListFocused
        {
            get
            {
                return _isPartyListFocused;
            }
            set
            {
                ShowProductList = Visibility.Visible;
                ShowSearchProductTextBox = Visibility.Hidden;
                SetProperty(ref _isPartyListFocused, value);

            }
        }



        private string _unitOfManufacture;
        public string UnitOfManufacture
        {
            get { return _unitOfManufacture; }
            set
            {
                SetProperty(ref _unitOfManufacture, value);
                decimal numericResult;
                if (!CommonFunc.IsValidDecimal(_unitOfManufacture, out numericResult))
                {
                    NotificationProvider.Error(CommonInfo.Caption, "Only decimal value allowed.");
                }
            }
        }


        private bool _convertHtmlToPDF;
        public bool ConvertHtmlToPDF
        {
            get
            {
                return _convertHtmlToPDF;
            }
            set
            {

                _convertHtmlToPDF = value;

            }
        }

        private bool _sendToPrintDirect;

        public bool SendToPrintDirect
        {
            get { return _sendToPrintDirect; }
            set
            {
                _sendToPrintDirect = value;
            }
        }

        private bool _isCancelledInvoice;
        public bool IsCancelledInvoice
        {
            set { SetProperty(ref _isCancelledInvoice, value); }
            get { return _isCancelledInvoice; }
        }

        protected override void CancelAction(object parameter)
        {
        }

        /// <summary>
        /// Saves the document, writes its page from the invoice template and opens it (as a PDF
        /// when conversion is on), or sends it to the printer when direct printing is on.
        /// </summary>
        protected override void Print(object parameter)
        {
            try
            {
                if (string.IsNullOrEmpty(_selectedTemplate))
                {
                    NotificationProvider.Alert(CommonInfo.Caption, "Please select template first from setting.");
                    return;
                }
                UiServices.SetBusyState();
                if (!Save(null)) { return; }
                var (filePath, generateHtml) = GetHtmlPath(true);
                if (_convertHtmlToPDF && !_sendToPrintDirect && GeneratePDF(filePath))
                {
                    generateHtml.OpenFile(Path.ChangeExtension(filePath, ".pdf"));
                }
                else if (_sendToPrintDirect)
                {
                    PrintHtmlPages("Default", filePath);
                }
                else if (!string.IsNullOrEmpty(filePath))
                {
                    generateHtml.OpenFile(filePath);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds the file path once per copy chosen in the dialog. A missing copy count means 0
        /// copies. Returns false on cancel or error.
        /// </summary>
        public bool PrintHtmlPages(string printer, string filePath)
        {

            int copies = 0;
            try
            {
                PrintDialog dialog = new PrintDialog(); //show the print dialog;
                if (dialog.ShowDialog() == true)
                {
                    printer = dialog.PrintQueue.FullName;


                    copies = dialog.PrintTicket.CopyCount ?? 0;
                }
                else
                {
                    return false;
                }

                var filesToPrint = new List<string>();
                for (var i = 0; i < copies; i++)
                {
                    filesToPrint.Add(filePath);
                }

                SendForPrint(printer, filesToPrint);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs PrintHtml.exe from the PrintHtml-window-x86 folder beside this assembly and waits
        /// for it to exit, checking every 10 ms.
        /// </summary>
        private void SendForPrint(string printer, List<string> filePath)
        {
            var info = new ProcessStartInfo();

            info.ArgumentList.Add("-p");
            info.ArgumentList.Add(printer);
            foreach (var file in filePath)
            {
                info.ArgumentList.Add(file);
            }
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            path = Path.Combine(path, "PrintHtml-window-x86");
            info.FileName = Path.Combine(path, "PrintHtml.exe");

            using Process process = Process.Start(info);
            //and wait until the process will stop printing and close...
            while (!process.HasExited)
            {
                System.Threading.Thread.Sleep(10);
            }
        }


        private void PrintWithDialogue()
        {
            PrintDialog printDialog = new PrintDialog();
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = "Print Document";
        }

        public bool IsDeliveryChallanTemplateApply(TransactionType transactionTypes)
        {
            return true;
        }

        public bool IsSaleTemplateApply(TransactionType transactionTypes)
        {
            return true;
        }

        public bool IsPurchaseTemplateApply(TransactionType transactionTypes)
        {
            return true;
        }

        /// <summary>
        /// Writes this document's page from the invoice template this screen prints with; the
        /// summary list prints its rows through it too.
        /// </summary>
        public (string htmlPath, Aldavel.ViewModel.GenerateHtml generateHtml) GetHtmlPath(bool isClearTemp)
        {
            var generateHtml = GetGenerateHtmlObject();
            return (generateHtml.GetHtml("InvoiceTemplates", _selectedTemplate, isClearTemp, _useNewFormat, "Original"), generateHtml);
        }

        /// <summary>
        /// The page generator filled from this document: its number, date, party and totals.
        /// </summary>
        private Aldavel.ViewModel.GenerateHtml GetGenerateHtmlObject()
        {
            var generateHtml = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.GenerateHtml>(_serviceProvider);
            generateHtml.Item = new TransactionHeadListEntity
            {
                Head = new TransactionHeadEntity
                {
                    ReceiptNumber = ReceiptNumber,
                    Date = TransactionDate,
                    PartyName = PartyName,
                    TotalPrice = FinalPrice,
                    CompanyId = CommonInfo.SelectedCompanyId
                }
            };
            generateHtml.SelectedPartner = SelectedPartner;
            generateHtml.ReceiptNumber = ReceiptNumber;
            generateHtml.PInvoiceNumber = InvoiceNumber;
            generateHtml.TotalPrice = TotalPrice;
            generateHtml.FinalPrice = FinalPrice;
            generateHtml.GST = GST;
            generateHtml.CESS = CESS;
            generateHtml.TotalDiscount = TotalDiscount;
            generateHtml.TotalQuantity = TotalQuantity;
            generateHtml.DefaultValueDecimalPlaces = _defaultValueForDecimalPlaces;
            generateHtml.TransactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
            return generateHtml;
        }

        /// <summary>
        /// The PDF is written next to the HTML file with a .pdf extension.
        /// </summary>
        private bool GeneratePDF(string htmlPath)
        {
            var htmlToPdfConvertor = new HtmlToPDFUsingChromeHeadLess();
            var isConvertToPDF = htmlToPdfConvertor.ConvertHtmlToPDF(htmlPath, Path.ChangeExtension(htmlPath, ".pdf"));
            return isConvertToPDF;
        }

        public void Print(string filePath)
        {

            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });


        }


        public override void SendInvoice(object parameter)
        {
        }

        private void ChangeFirstTransactionDate(DateTime value)
        {
        }

        private List<string> ValidUQC()
        {
            if (!_isMarkNShowGST)
            {
                return new List<string>();

            }

            List<string> listErrorProducts = new List<string>();
            foreach (var t in TransactionBody)
            {
                if (!string.IsNullOrEmpty(t.Unit))
                {
                    if (!IsValidUnit(t.Unit))
                    {
                        listErrorProducts.Add("Invalid unit " + t.Unit + " For  Invoice Number " + t.InvoiceNumber);
                    }
                }
            }
            return listErrorProducts;
        }

        private bool IsValidUnit(string unit)
        {
            if (CommonFunc.GetUnitList().Any(x => x.Value.Equals(unit)))
            {
                return true;
            }
            return false;
        }


        public bool _showSecondPayment;
        public bool ShowSecondPayment
        {
            get
            {
                return _showSecondPayment;
            }
            set
            {
                SetProperty(ref _showSecondPayment, value);
            }
        }



        /// <summary>
        /// Checks the online requirement, copies the header fields, collects the filled rows and
        /// starts the save without waiting for it. The return value does not show whether the save
        /// succeeded. "SaveNNew" returns false, and the screen is reset after a successful save.
        /// </summary>
        protected override bool Save(object param)
        {
            try
            {
                UiServices.SetBusyState();
                if (_commonFuncDI.ReadAttribute<bool>("common_setting.xml", "//Application/Online", "value", false)
               && !CommonFunc.CheckNet())
                {

                    MessageBox.Show("Internet is required to run this application.", CommonInfo.Caption,
                        MessageBoxButton.OK);

                    return false;
                }
                TransactionBody.ForEach(x => x.IsReceiptNumberFocused = true);
                var validationList = ValidUQC();
                if (validationList.Count > 0)
                {
                    NotificationProvider.Error(CommonInfo.Caption, string.Join(',', validationList));
                    return false;
                }

                log.Debug("Save " + this.ItemName);

                // Clearing the head and row ids makes the store save everything as a new record.
                if (Convert.ToString(param) == "CreateCopy")
                {
                    Item.Head.Id = Guid.Empty;
                    TransactionDate = DateTime.Now;
                    TransactionBody.ForEach(x => x.Item.Body.Id = Guid.Empty);
                    ReceiptNumber = Task.Run(async () => await GenerateReceiptNumber()).GetAwaiter().GetResult();
                }
                decimal.TryParse(_receivedAmount, out var firstPayment);
                Item.Head.Date = TransactionDate;
                Item.Head.WorkOrderNumber = _workOrderNumber;
                Item.Head.ReceiptNumber = _receiptNumber;


                decimal.TryParse(_CESS1, out var CESS1);
                Item.Head.CESS1 = CESS1;
                Item.Head.CESS2 = this._CESS2;
                Item.Head.Transporter = _transporter;
                Item.Head.ShippedToName = _shippedToName ;
                Item.Head.ShippedToAddress = _shippedToAddress;
                Item.Head.DispatchFrom = _dispatchFrom;
                decimal.TryParse(_roundOff, out var roundOff);
                Item.Head.RoundOff = roundOff;
                Item.Head.ReferenceNumber = _referenceNumber;
                Item.Head.CompanyId = CommonInfo.SelectedCompanyId;
                bool bValid = true;
                List<TransactionSummaryBodyListEntity> list = new List<TransactionSummaryBodyListEntity>();
                var transactions = RemoveBlankFromTransactionBody();
                List<TransactionProductCodeEntity> listProductCodes = new List<TransactionProductCodeEntity>();
                bValid = AddInList(bValid, list, transactions, listProductCodes);
                if (!bValid)
                {
                    return false;
                }


                var currenct = _manageTransactions.AddOrModifyTransactionAsync(Item.Head, list, this._documents);
                // Runs on the UI context, so the notification and the reset can touch bound
                // properties.
                currenct.ContinueWith(t =>
                {
                    if (t.IsFaulted && t.Exception != null)
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "Save error: " + t.Exception.InnerException?.Message);
                        return;
                    }
                    if (t.Result)
                    {
                        if (Convert.ToString(param) == "SaveNNew")
                        {
                            UiServices.SetBusyState();
                            TriggerSaveEvent();
                            ResetNOpenNew();

                        }
                    }
                    return;

                }, TaskScheduler.FromCurrentSynchronizationContext());
                

                // The screen is marked unchanged as soon as the save starts.
                SetIsEditedValue(false);

                if (Convert.ToString(param) == "SaveNNew")
                {
                    return false;
                }
               
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return false;
            }

        }

        /// <summary>
        /// Clears the grid and the header for the next entry. It then fetches a new receipt number
        /// in the background.
        /// </summary>
        private void ResetNOpenNew()
        {
            TransactionBody.Clear();
            GenerateBlankRowForGrid(15);
            _partyTextPreFilled = true;
            CGST = 0;
            SGST = 0;
            TotalPrice = 0;
            FinalPrice = 0;
            SelectedPartner = null;
            PartyName = null;
            PartyStatecode = null; ;
            _partyTextPreFilled = true;
            RemainingBalance = 0;
            this.WorkOrderNumber = "";
            this.ReferenceNumber = "";
            this.VehicleNumber = "";
            this.ShippedToAddress = "";
            this.ShippedToName = "";
            this.Transporter = "";
            this.Address = "";
            this.PartyText = "";
            _partyTextPreFilled = false;
            this.TransactionDate = DateTime.Now;
            _ = Task.Run(async () =>
            {
                string receiptNumber = await this.GenerateReceiptNumber();
                ReceiptNumber = receiptNumber;
            });


        }

        private string GetPlaceOfSupply()
        {
            return "";
        }

        private bool _showWorkOrderNumber = true;
        public bool ShowWorkOrderNumber
        {
            get { return _showWorkOrderNumber; }
            set { SetProperty(ref _showWorkOrderNumber, value); }
        }

        private string _workOrderNumber = "";
        public string WorkOrderNumber
        {
            get { return _workOrderNumber; }
            set { SetProperty(ref _workOrderNumber, value); }
        }

        private string _address = "";
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        private readonly Dictionary<string, List<string>> _errorsByPropertyName = new();

        private void UpdateAveragePurchaseCost(List<TransactionBodyListEntity> list)
        {
        }

        private ICommand _documentCommand;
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
        /// Opens the documents attached to this summary. Images returned on close replace
        /// _documents and are saved with the next Save.
        /// </summary>
        private void ExecuteDocumentCommand(object obj)
        {
            UiServices.SetBusyState();
            var viewModel = new Aldavel.ViewModel.DocumentViewerViewer.DocumentViewerViewModel(ImageManagerApp.Services.DocumentType.Transaction, Item.Head.Id.ToString());
            var viewer = new Aldavel.Views.DocumentViewer.DocumentViewer()
            {
                DataContext = viewModel
            };
            viewModel.OnClose += ViewModel_OnClose;
            viewer.WindowState = WindowState.Maximized;
            viewer.Closed += (s, e) =>
            {
                viewModel.OnClose -= ViewModel_OnClose;
                viewer.DataContext = null;
            };
            viewer.Show();
        }

        private void ViewModel_OnClose(List<ImageModel> images)
        {
            _documents = images;
        }

        private bool PartyValidation(object param)
        {
            return true;
        }

        public override void IssueBillOfMaterial(object obj)
        {
            if (_manageTransactions.AddOrModifyTransaction(Item.Head))
            {
                NotificationProvider.Info("Aldavel", "Bill of Material Issued Successfully.");
                return;
            }
            NotificationProvider.Error("Aldavel", "Some Issue in Conversion.Please Restart the Application.");
        }

        /// <summary>
        /// A given batch entry is assigned directly. With several products picked, the first is
        /// assigned and the rest are returned for the caller to put in later rows.
        /// </summary>
        public List<ProductBatchNumberListEntity> OpenProductList(object lastDiscount, ProductBatchNumberListEntity productBatchNumberListEntity = null)
        {
            try
            {
                SearchableItemWindow SIW = null;
                ProductsSearchViewModel viewModel = null;
                if (productBatchNumberListEntity != null)
                {
                    AssignProduct(lastDiscount, productBatchNumberListEntity.ProductId);

                    return null;
                }
                if (productBatchNumberListEntity == null)
                {
                    viewModel = ActivatorUtilities.CreateInstance<ProductsSearchViewModel>(_serviceProvider);
                    SIW = new SearchableItemWindow { DataContext = viewModel };
                }
                Aldavel.ViewModel.CommonAldavel.TopMostWindow(SIW, null);
                bool? showDialog = SIW?.ShowDialog();

                if (viewModel?.SelectedItems?.Count > 0)
                {
                    if (showDialog == true)
                    {
                        AssignProduct(lastDiscount, viewModel.SelectedItems.FirstOrDefault().ProductId);
                    }
                    viewModel.SelectedItems.RemoveAt(0);
                    return viewModel.SelectedItems;

                }
                string selectedProduct = !string.IsNullOrEmpty(viewModel.SelectedProductId) ? viewModel.SelectedProductId
                                     : viewModel.SelectedItem?.ProductId;

                if (showDialog == true)
                {
                    if (viewModel.SelectedItem != null || !string.IsNullOrEmpty(viewModel.SelectedProductId))
                    {
                        AssignProduct(lastDiscount, selectedProduct);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }
            return null;
        }

        private void AssignProduct(object lastDiscount, string productId)
        {
            var productEntity = _manageProducts.GetProductById(productId).FirstOrDefault();
            ProductName = productEntity.Name;
            ProductId = productEntity.Id;
        }

        /// <summary>
        /// Stamps each row with the company and its grid Index, so the stored order matches the
        /// grid. bValid is returned as it was passed in.
        /// </summary>
        private bool AddInList(bool bValid, List<TransactionSummaryBodyListEntity> list, IEnumerable<BindableTransactionSummaryBodyListEntity> transactions,
                        List<TransactionProductCodeEntity> listProductCodes)
        {
            foreach (var transaction in transactions)
            {
                transaction.Item.Body.CompanyId = CommonInfo.SelectedCompanyId;
                transaction.Item.Body.Index = transaction.Index;
                list.Add(transaction.Item);
            }
            return bValid;
        }


        private void SavePayment()
        {
        }

        private void SaveSecondPayment(PaymentType paymentType, string amount)
        {
        }

        /// <summary>
        /// Any deposit below the bill, zero included, gives PartlyPaid.
        /// </summary>
        private TransactionStatus GetTransactionStatus(decimal deposit, decimal billAmount)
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

        public ICommand EWayBillCommand
        {
            get
            {
                if (_eWayBillCommand == null)
                {
                    _eWayBillCommand = new RelayCommand(GenerateEwayBill);
                }
                return _eWayBillCommand;
            }
            set { SetProperty(ref _eWayBillCommand, value); }
        }

        private void GenerateEwayBill(object obj)
        {
        }

        /// <summary>
        /// The result reflects only the last record checked.
        /// </summary>
        private bool IsAllProductsUpdateValid(IEnumerable<TransactionBodyListEntity> transactions, bool isProductUpdateValid)
        {
            foreach (var record in transactions)
            {
                if (record.Product == null)
                {
                    isProductUpdateValid = true;
                    continue;
                }
                if (!string.IsNullOrEmpty(record.Body.ProductId))
                {
                    isProductUpdateValid = false;
                    continue;
                }
                isProductUpdateValid = true;

                var entity = ProductProvider.ConvertToProduct(GetProductListEntity(record.Body, record.Product));
                if (!record.Product.Equals(entity) && !IsUpdateValidForProduct(record))
                {
                    isProductUpdateValid = false;
                }
            }

            return isProductUpdateValid;
        }

        private bool AddProducts(IEnumerable<TransactionBodyListEntity> transactions)
        {
            bool productUpdated = false;
            foreach (var record in transactions)
            {
                ProductListEntity newProductListEntity = GetProductListEntity(record.Body, record.Product);
                if (record.Product?.Id == null)
                {
                    if (true)
                    {
                        if (string.IsNullOrEmpty(record.Body.ProductCode))
                        {
                            newProductListEntity.Id = Guid.NewGuid().ToString();
                            _manageProducts.NewProduct(newProductListEntity);
                        }
                        else
                        {
                            var productCode = record.Body.ProductCode;
                            AddProductWithProductCode(record, newProductListEntity, productCode);
                        }
                        record.Body.ProductId = newProductListEntity.Id;
                        record.Product = ProductProvider.ConvertToProduct(newProductListEntity);
                    }
                    else
                    {
                        productUpdated = true;
                        newProductListEntity.Id = record.Product.Id;
                        _manageProducts.ModifyProduct(newProductListEntity);
                    }
                }
            }
            return productUpdated;
        }

        /// <summary>
        /// The code is added to a new product, or joined to the product's existing codes.
        /// </summary>
        private void AddProductWithProductCode(TransactionBodyListEntity record, ProductListEntity newProductListEntity, string productCode)
        {
            var productCodes = new List<ProductCodeEntity>();
            productCodes.Add(new ProductCodeEntity()
            { ProductId = record.Product.Id, Code = productCode, Id = Guid.NewGuid().ToString() });
            if (string.IsNullOrEmpty(record.Product.Id))
            {
                newProductListEntity.Id = Guid.NewGuid().ToString();
                _manageProducts.NewProduct(newProductListEntity, productCodes);
            }
            else
            {

                var listProductCodes = _manageProductCodes.GetProductCodeByProductId(record.Product.Id);
                productCodes.AddRange(listProductCodes);
                _manageProducts.ModifyProduct(new ProductListEntity(record.Product), productCodes);
            }
        }

        /// <summary>
        /// The expiry is in MMYYYY form and is turned into a date.
        /// </summary>
        private void AddProductWithBatchNumber(TransactionBodyListEntity record, ProductListEntity newProductListEntity, string batchNumber, string expiry)
        {
            var batchNumbers = new List<BatchNumberEntity>();
            batchNumbers.Add(new BatchNumberEntity()
            { ProductId = record.Product.Id, BatchNo = batchNumber, Id = Guid.NewGuid().ToString(), ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(expiry) });
            if (string.IsNullOrEmpty(record.Product.Id))
            {
                newProductListEntity.Id = Guid.NewGuid().ToString();
                _manageProducts.NewProduct(newProductListEntity, null, batchNumbers);
            }
            else
            {
                _manageProducts.ModifyProduct(new ProductListEntity(record.Product), null, batchNumbers);
            }
        }

        private bool IsUpdateValidForProduct(TransactionBodyListEntity record)
        {
            if (IsNewProduct(_manageProducts.GetProductByBatchNumber(record.Product.Id, record.Body.BatchNumber)))
            {
                var tempProduct = GetProductListEntity(record.Body, record.Product);
                if (CommonFunc.IsMedicalStore(CommonInfo.StoreType))
                {
                    return true;
                }
                if (_manageProducts.IsProductAlreadyExistByName(record.Product.Id, record.Body.ProductName).Count > 0)
                {
                    return false;
                }
                return true;
            }

            var newProductListEntity = GetProductListEntity(record.Body, record.Product);
            var entity = ProductProvider.ConvertToProduct(newProductListEntity);
            if (!record.Product.Equals(entity))
            {
                newProductListEntity.Id = record.Product.Id;
                if (CommonFunc.IsMedicalStore(CommonInfo.StoreType))
                {
                    return true;
                }
                if (_manageProducts.IsProductAlreadyExistByName(record.Product.Id, record.Body.ProductName).Count > 0)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// A null list or an empty list both mean the product is new.
        /// </summary>
        private static bool IsNewProduct(List<ProductListEntity> product)
        {
            if (product == null)
            {
                return true;
            }
            return product.Count == 0;
        }

        private ProductListEntity GetProductListEntity(TransactionBodyEntity transactionBodyEntity, ProductEntity oldProductEntity)
        {
            return null;
        }

        bool _partyTextPreFilled = false, _partyListPreFilled = false;
        private bool AddNewParty()
        {
            return false;
        }

        /// <summary>
        /// This query is deferred, so each enumeration reads the current grid again.
        /// </summary>
        private IEnumerable<BindableTransactionSummaryBodyListEntity> RemoveBlankFromTransactionBody()
        {
            return this.TransactionBody.Where(x => !string.IsNullOrEmpty(x.Item.Body.InvoiceNumber));
        }

        private TransactionSummaryHeadListEntity ExceptCurrentTransaction(List<TransactionSummaryHeadListEntity> transaction)
        {
            var id = Item.Head.Id;
            return transaction.Where(x => x.Head.Id != id).FirstOrDefault();
        }

        public override async Task ImportPDF(CancellationToken token)
        {
            await Task.Delay(100, token);
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select a File";
            openFileDialog.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;



            // Show the OpenFileDialog and check if a file was selected
            if (openFileDialog.ShowDialog() == true)
            {

                ExtractPDF extractPDF = new ExtractPDF();
                // Qualified: GSTRAPI, imported too, has an Invoice of its own.
                ExtractPDFTextLib.Invoice invoice = extractPDF.DoExtractText(openFileDialog.FileName);
                this.PartyName = invoice.SellerName;
                this.InvoiceDate = invoice.InvoiceDate;
                this.InvoiceNumber = invoice.InvoiceNumber;
                var transactionBodyLists = new List<TransactionSummaryBodyListEntity>();
                foreach (var productEntity in invoice.Products)
                {

                    // A summary row holds the invoice it came from: its number, date and seller, and the
                    // row's value: cost price times quantity less the discount (a percentage).
                    decimal value = productEntity.CostPrice * productEntity.Quantity * (100 - productEntity.Discount) / 100;
                    var transactionBody = new TransactionSummaryBodyListEntity(new TransactionSummaryBodyEntity()
                    {
                        InvoiceNumber = invoice.InvoiceNumber,
                        InvoiceDate = invoice.InvoiceDate,
                        PartyName = invoice.SellerName,
                        HSN = productEntity.HSNCode,
                        Quantity = productEntity.Quantity,
                        TaxableValue = value,
                        TotalValue = value,
                        GSTTaxSlab = productEntity.GSTTaxSlab,
                    });
                    transactionBodyLists.Add(transactionBody);
                }


                int counter = 1;
                foreach (var transactionBodyLis in transactionBodyLists)
                {
                    var transaction = Item.Head.TransactionType;
                    BindableTransactionSummaryBodyListEntity bindableList = ActivatorUtilities.CreateInstance<BindableTransactionSummaryBodyListEntity>(_serviceProvider, transactionBodyLis, _transactionTypes, _defaultValueForDecimalPlaces);
                    bindableList.Index = counter++;
                    bindableList.ShowAmountAfterDiscount = _showAmountAfterDiscount;
                    bindableList.OnSave += BindableList_OnSave;
                    bindableList.OnDelete += BindableList_OnDelete;
                    bindableList.DefaultValueForQuantity = this._defaultValueForQuantity;
                    bindableList.DefaultValueForDivide = _defaultValueForDivideBy;
                    bindableList.OnMoveToNextRow += BindableList_OnMoveToNextRow;
                    bindableList.UseFirstProductDiscountForAll = this._useFirstProductDiscountForAll;
                    TransactionBody.Add(bindableList);
                    bindableList.OnUpdateQuantity += BindableList_OnUpdateQuantity;
                    bindableList.UseWeightForMultiplication = this._useWeightForMultiplication;
                }
            }
        }

        public bool HasErrors => _errorsByPropertyName.Any();

        private bool _isDropDownOpen;

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set { SetProperty(ref _isDropDownOpen, value); }
        }

        private ICommand _focusNewRowCommandOnGSTCheckBox;
        public ICommand FocusNewRowCommandOnGSTCheckBox
        {
            get
            {
#pragma warning disable CS0612 // Type or member is obsolete
                _focusNewRowCommandOnGSTCheckBox = new RelayCommand(param => FocusNewRowGSTCheckBox());
#pragma warning restore CS0612 // Type or member is obsolete
                return _focusNewRowCommandOnGSTCheckBox;
            }
        }
        private ICommand _focusNewRowCommand;
        public ICommand FocusNewRowCommand
        {
            get
            {
#pragma warning disable CS0612 // Type or member is obsolete
                _focusNewRowCommand = new RelayCommand(param => FocusNewRowOnGSTTextBox());
#pragma warning restore CS0612 // Type or member is obsolete
                return _focusNewRowCommand;
            }
        }

        /// <summary>
        /// These steps assume a row's Index equals its position in TransactionBody.
        /// </summary>
        private void FocusNewRowGSTCheckBox()
        {
            if (!_isMarkNShowGST)
            {
                if (SelectedBody == null)
                {
                    SelectedBody = TransactionBody[0];
                }
                else
                {
                    SelectedBody = TransactionBody[SelectedBody.Index + 1];
                }
            }
        }


        private ICommand _focusNewRowCommandOnGSTTextBox;
        public ICommand FocusNewRowCommandOnGSTTextBox
        {
            get
            {
#pragma warning disable CS0612 // Type or member is obsolete
                _focusNewRowCommandOnGSTTextBox = new RelayCommand(param => FocusNewRowOnGSTTextBox());
#pragma warning restore CS0612 // Type or member is obsolete
                return _focusNewRowCommandOnGSTTextBox;
            }
        }

        private void FocusNewRowOnGSTTextBox()
        {
            if (SelectedBody == null)
            {
                SelectedBody = TransactionBody[0];
            }
            else
            {
                SelectedBody = TransactionBody[SelectedBody.Index + 1];
            }
        }
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Returns null for an empty or unknown property name.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;

            if (!_errorsByPropertyName.ContainsKey(propertyName))
                return null;

            return _errorsByPropertyName[propertyName];
        }

        private void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The same message is stored only once per property.
        /// </summary>
        private void AddError(string propertyName, string error)
        {
            if (!_errorsByPropertyName.ContainsKey(propertyName))
                _errorsByPropertyName[propertyName] = new List<string>();

            if (!_errorsByPropertyName[propertyName].Contains(error))
            {
                _errorsByPropertyName[propertyName].Add(error);
                OnErrorsChanged(propertyName);
            }
        }

        private void ClearErrors(string propertyName)
        {
            if (_errorsByPropertyName.ContainsKey(propertyName))
            {
                _errorsByPropertyName.Remove(propertyName);
                OnErrorsChanged(propertyName);
            }
        }
        private bool _showPlaceOfSupply = true;

        public bool ShowPlaceOfSupply
        {
            get { return _showPlaceOfSupply; }
            set { SetProperty(ref _showPlaceOfSupply, value); }
        }

        private bool _showInvoiceValue = true;

        public bool ShowInvoiceValue
        {
            get { return _showInvoiceValue; }
            set { SetProperty(ref _showInvoiceValue, value); }
        }


        private bool _showRequestedQuantityColumn = true;

        public bool ShowRequestedQuantityColumn
        {
            get { return _showRequestedQuantityColumn; }
            set { SetProperty(ref _showRequestedQuantityColumn, value); }
        }

        private string _nameColumnHeaderText = "Name";

        public string NameColumnHeaderText
        {
            get { return _nameColumnHeaderText; }
            set { SetProperty(ref _nameColumnHeaderText, value); }
        }
        private bool _nameColumnIsReadOnly=true;

        public bool NameColumnIsReadOnly
        {
            get { return _nameColumnIsReadOnly; }
            set { SetProperty(ref _nameColumnIsReadOnly, value); }
        }
        private string _rateColumnHeaderText = "Rate";

        public string RateColumnHeaderText
        {
            get { return _rateColumnHeaderText; }
            set { SetProperty(ref _rateColumnHeaderText, value); }
        }

        private string _quantityColumnHeaderText = "Quantity";

        public string QuantityColumnHeaderText
        {
            get { return _quantityColumnHeaderText; }
            set { SetProperty(ref _quantityColumnHeaderText, value); }
        }
        private string _weightColumnHeaderText = "Weight";

        public string WeightColumnHeaderText
        {
            get { return _weightColumnHeaderText; }
            set { SetProperty(ref _weightColumnHeaderText, value); }
        }
        private string _discountText = "Discount %";

        public string DiscountText
        {
            get { return _discountText; }
            set { SetProperty(ref _discountText, value); }
        }

        private bool _showTaxableValue = true;

        public bool ShowTaxableValue
        {
            get { return _showTaxableValue; }
            set { SetProperty(ref _showTaxableValue, value); }
        }

        private bool _showMRP = true;

        public bool ShowMRP
        {
            get { return _showMRP; }
            set { SetProperty(ref _showMRP, value); }
        }

        private bool _showNetRate = true;

        public bool ShowNetRate
        {
            get { return _showNetRate; }
            set { SetProperty(ref _showNetRate, value); }
        }

        private bool _showRate = true;

        public bool ShowRate
        {
            get { return _showRate; }
            set { SetProperty(ref _showRate, value); }
        }
        private bool _showReceiverName = true;

        public bool ShowReceiverName
        {
            get { return _showReceiverName; }
            set { SetProperty(ref _showReceiverName, value); }
        }
        private bool _showAmount = true;

        public bool ShowAmount
        {
            get { return _showAmount; }
            set { SetProperty(ref _showAmount, value); }
        }

        private bool _showAmount5 = true;


        public bool ShowAmount5
        {
            get { return _showAmount5; }
            set { SetProperty(ref _showAmount5, value); }
        }

        private bool _showAmount12 = true;

        public bool ShowAmount12
        {
            get { return _showAmount12; }
            set { SetProperty(ref _showAmount12, value); }
        }

        private bool _showAmount18 = true;

        public bool ShowAmount18
        {
            get { return _showAmount18; }
            set { SetProperty(ref _showAmount18, value); }
        }
        private bool _showSrNumber = true;

        public bool ShowSrNumber
        {
            get { return _showSrNumber; }
            set { SetProperty(ref _showSrNumber, value); }
        }

        public bool ShowLastSoldPrice
        {
            get { return _showLastSoldPrice; }
            set { SetProperty(ref _showLastSoldPrice, value); }
        }

        public bool ShowAveragePurchasePrice
        {
            get { return _showAveragePurchasePrice; }
            set { SetProperty(ref _showAveragePurchasePrice, value); }
        }

        public ICommand TesteWayBillAuthenticationCommand
        {
            get
            {
                if (_testeWayBillAuthenticationCommand == null)
                {
                    _testeWayBillAuthenticationCommand = new RelayCommand(DoeWayBillAuthenticate,
        (b) => true);
                }
                return _testeWayBillAuthenticationCommand;
            }
            set { SetProperty(ref _testeWayBillAuthenticationCommand, value); }
        }

        private void DoeWayBillAuthenticate(object obj)
        {
            EWayBillResponse response = null;
            AuthenticationEWayBillModelMaster authentication = _authenticationAPI.Authenticate();
            if (authentication == null)
            {
                NotificationProvider.Error(CommonInfo.Caption, "EWayBillAuthentication failed.");
                return;
            }
            if (authentication?.status_cd == "0")
            {
                response = new EWayBillResponse();
                response.Error = authentication.Error;
                response.status_cd = "0";
                new ErrorCodes().GetErrorDescription(response.Error.Message);
                NotificationProvider.Error(CommonInfo.Caption, "EWayBillAuthentication failed.");
                return;
            }
            NotificationProvider.Info(CommonInfo.Caption, "EWayBillAuthentication successfull.");
        }

        private bool _isPlaceOfSupplyVisible = true;

        public bool IsPlaceOfSupplyVisible
        {
            get { return _isPlaceOfSupplyVisible; }
            set { SetProperty(ref _isPlaceOfSupplyVisible, value); }
        }

        private bool _isTransporterVisible = true;

        public bool IsTransporterVisible
        {
            get { return _isTransporterVisible; }
            set { SetProperty(ref _isTransporterVisible, value); }
        }

        private bool _isDateOfSupplyVisible = true;

        public bool IsDateOfSupplyVisible
        {
            get { return _isDateOfSupplyVisible; }
            set { SetProperty(ref _isDateOfSupplyVisible, value); }
        }

        private bool _isOrderDateVisible = true;

        public bool IsOrderDateVisible
        {
            get { return _isOrderDateVisible; }
            set { SetProperty(ref _isOrderDateVisible, value); }
        }

        private bool _showEWayBillNumber = true;

        public bool ShowEWayBillNumber
        {
            get { return _showEWayBillNumber; }
            set { SetProperty(ref _showEWayBillNumber, value); }
        }

        private bool _showExpiry = true;

        public bool ShowExpiry
        {
            get { return _showExpiry; }
            set { SetProperty(ref _showExpiry, value); }
        }
        private bool _showInvoiceTypeColumn = true;

        public bool ShowInvoiceTypeColumn
        {
            get { return _showInvoiceTypeColumn; }
            set { SetProperty(ref _showInvoiceTypeColumn, value); }
        }

        private bool _showGSTIN = true;

        public bool ShowGSTIN
        {
            get { return _showGSTIN; }
            set { SetProperty(ref _showGSTIN, value); }
        }
        private bool _showDiscount = true;

        public bool ShowDiscount
        {
            get { return _showDiscount; }
            set { SetProperty(ref _showDiscount, value); }
        }

        private bool _showFree = true;

        public bool ShowFree
        {
            get { return _showFree; }
            set { SetProperty(ref _showFree, value); }
        }

        private bool _showAmountWithTax = true;

        public bool ShowAmountWithTax
        {
            get { return _showAmountWithTax; }
            set { SetProperty(ref _showAmountWithTax, value); }
        }

        private bool _showRateColumn = true;

        public bool ShowRateColumn
        {
            get { return _showRateColumn; }
            set { SetProperty(ref _showRateColumn, value); }
        }

        private bool _showCESS = true;

        public bool ShowCESS
        {
            get { return _showCESS; }
            set { SetProperty(ref _showCESS, value); }
        }
        private bool _showCESS1;

        public bool ShowCESS1
        {
            get { return this._showCESS1; }
            set { SetProperty(ref this._showCESS1, value); }
        }
        private bool _showCESS2;

        public bool ShowCESS2
        {
            get { return this._showCESS2; }
            set { SetProperty(ref this._showCESS2, value); }
        }
        private bool _showTotalDiscount = false;

        public bool ShowTotalDiscount
        {
            get { return _showTotalDiscount; }
            set { SetProperty(ref _showTotalDiscount, value); }
        }

        private bool _showTotalDiscountOnBottom = false;

        public bool ShowTotalDiscountOnBottom
        {
            get { return _showTotalDiscountOnBottom; }
            set { SetProperty(ref _showTotalDiscountOnBottom, value); }
        }
        private bool _showInsurance;

        public bool ShowInsurance
        {
            get { return this._showInsurance; }
            set { SetProperty(ref this._showInsurance, value); }
        }

        public int AllWidth = 30;

        public List<bool> bools = new List<bool>
        {
            true,
            false
        };

        public List<bool> Bools
        {
            get { return bools; }
            set { SetProperty(ref bools, value); }
        }

        private int _WidthBatch;
        public int WidthBatch
        {
            get
            {
                return this._WidthBatch;
            }
            set
            {
                SetProperty(ref this._WidthBatch, value);
            }
        }
        private int _WidthGstPerItem;
        public int WidthGstPerItem
        {
            get
            {
                return this._WidthGstPerItem;
            }
            set
            {
                SetProperty(ref this._WidthGstPerItem, value);
            }
        }
        private int _WidthExpiry;
        public int WidthExpiry
        {
            get
            {
                return this._WidthExpiry;
            }
            set
            {
                SetProperty(ref this._WidthExpiry, value);
            }
        }
        private int _WidthPacking;
        public int WidthPacking
        {
            get
            {
                return this._WidthPacking;
            }
            set
            {
                SetProperty(ref this._WidthPacking, value);
            }
        }
        private int _WidthDiscount;
        public int WidthDiscount
        {
            get
            {
                return this._WidthDiscount;
            }
            set
            {
                SetProperty(ref this._WidthDiscount, value);
            }
        }
        private int _WidthFree;
        public int WidthFree
        {
            get
            {
                return this._WidthFree;
            }
            set
            {
                SetProperty(ref this._WidthFree, value);
            }
        }
        private int _WidthGst;
        public int WidthGst
        {
            get
            {
                return this._WidthGst;
            }
            set
            {
                SetProperty(ref this._WidthGst, value);
            }
        }
        private int _WidthDescription;
        public int WidthDescription
        {
            get { return this._WidthDescription; }
            set { SetProperty(ref this._WidthDescription, value); }
        }
        public int WithDesciption { get; private set; }
        /// <summary>
        /// A shown column gets AllWidth (30) and a hidden one gets 0. The description width works
        /// the other way round.
        /// </summary>
        public void WidthRefresh()
        {
            if (ShowPlaceOfSupply)
            {
                WidthBatch = AllWidth;
            }
            else
                WidthBatch = 0;

            if (ShowExpiry)
            {
                WidthExpiry = AllWidth;
            }
            else
                WidthExpiry = 0;

            if (ShowRateColumn)
            {
                WidthGst = AllWidth;
            }
            else
                WidthGst = 0;

            if (ShowFree)
            {
                WidthFree = AllWidth;
            }
            else
                WidthFree = 0;

            if (ShowDiscount)
            {
                WidthDiscount = AllWidth;
            }
            else
                WidthDiscount = 0;

            if (ShowTaxableValue)
            {
                WidthGstPerItem = AllWidth;
            }
            else
                WidthGstPerItem = 0;

            if (ShowGSTIN)
            {
                WidthPacking = AllWidth;
            }
            else
                WidthPacking = 0;


            if (ShowDescription)
            {
                WithDesciption = AllWidth;
            }
            else
            {
                WithDesciption = 0;
            }

        }

        /// <summary>
        /// Setting the default also sets GstIncluded, which applies the GST choice.
        /// </summary>
        public bool DefaultValueForBillWithGst
        {
            get { return _defaultValueForBillWithGst; }
            set
            {
                SetProperty(ref _defaultValueForBillWithGst, value);
                if (value)
                {
                    GstIncluded = "Yes";
                }
                else
                {
                    GstIncluded = "No";
                }
            }
        }

        private bool _showAdCess;

        public bool ShowAdCess
        {
            get { return this._showAdCess; }
            set { SetProperty(ref this._showAdCess, value); }
        }

        private bool _showVehicleNumber = true;

        public bool ShowVehicleNumber
        {
            get { return this._showVehicleNumber; }
            set { SetProperty(ref this._showVehicleNumber, value); }
        }

        public string TransporterText
        {
            get { return _transporterText; }
            set { SetProperty(ref _transporterText, value); }
        }

        private bool _showAmountAfterDiscount;

        public bool ShowAmountAfterDiscount
        {
            get { return this._showAmountAfterDiscount; }
            set { this._showAmountAfterDiscount = value; }
        }

        public bool _showDescription;

        public bool ShowDescription
        {
            get
            {
                return _showDescription;
            }
            set
            {
                SetProperty(ref _showDescription, value);
            }
        }

        public bool _showDocument;

        public bool ShowDocument
        {
            get { return _showDocument; }
            set { SetProperty(ref _showDocument, value); }
        }

        public bool ShowReferenceNumber
        {
            get { return _showReferenceNumber; }
            set { SetProperty(ref _showReferenceNumber, value); }
        }

        public string ReferenceNumber
        {
            get { return _referenceNumber; }
            set { SetProperty(ref _referenceNumber, value); }
        }

        public bool ShowPartyName
        {
            get { return _showPartyName; }
            set { SetProperty(ref _showPartyName, value); }
        }


        private bool _showGSTTaxSlabColumnDefaultValue = true;

        private bool _showGSTPerItemXmlDefaultValue = true;
        /// <summary>
        /// Reads this transaction type's screen settings. A missing file keeps every default.
        /// ShowShippedToName is read twice, and the later read wins.
        /// </summary>
        private void ReadVisibility(bool fromContrutor)
        {

            var settingFilePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(settingFilePath))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(settingFilePath);

            // Select node where attribute name is equal to value
            var name = _commonFuncDI.GetNodeName(_transactionTypes);
            var xpathSelectNode = "//" + name;
            var xnNodeSel = doc.SelectSingleNode(xpathSelectNode);

            ShowPlaceOfSupply = true;


            ShowExpiry = ReadeAttr(xnNodeSel, "ShowExpiryDate", false);

            ShowInvoiceTypeColumn = true;

            _showGSTTaxSlabColumnDefaultValue = ReadeAttr(xnNodeSel, "ShowGstTaxSlabColumn");
            _showGSTPerItemXmlDefaultValue = ReadeAttr(xnNodeSel, "ShowGstPerItem");

            ShowFree = ReadeAttr(xnNodeSel, "ShowFree", false);

            ShowAmountWithTax = ReadeAttr(xnNodeSel, "ShowAmountWithTax", false);

            ShowDiscount = ReadeAttr(xnNodeSel, "ShowDiscount", false);



            ShowAdCess = ReadeAttr(xnNodeSel, "ShowAdCess", false);

            ShowDescription = ReadeAttr(xnNodeSel, "ShowDescription", false);

            ShowDocument = ReadeAttr(xnNodeSel, "ShowDocument", false);

            ShowHeaderDiscountType = ReadeAttr(xnNodeSel, "ShowHeaderDiscount", false);

            ShowMRP = ReadeAttr(xnNodeSel, "ShowMRP");

            ShowNetRate = ReadeAttr(xnNodeSel, "ShowNetRate", false);

            ShowRate = ReadeAttr(xnNodeSel, "Rate");

            ShowAmount = ReadeAttr(xnNodeSel, "ShowAmount");
            ShowAmount5 = ReadeAttr(xnNodeSel, "ShowAmount5", false);
            ShowAmount12 = ReadeAttr(xnNodeSel, "ShowAmount12", false);
            ShowAmount18 = ReadeAttr(xnNodeSel, "ShowAmount18", false);
            ShowSrNumber = ReadeAttr(xnNodeSel, "ShowSrNumber");

            var isImperialScreen = CommonFunc.IsImperialScreen();
            ShowShippedToName = ReadeAttr(xnNodeSel, "ShowShippedToName", isImperialScreen);
            ShowShippedToAddress = ReadeAttr(xnNodeSel, "ShowShippedToAddress", isImperialScreen);
            IsPlaceOfSupplyVisible = ReadeAttr(xnNodeSel, "ShowPlaceOfSupplyVisible", false);

            IsTransporterVisible = ReadeAttr(xnNodeSel, "ShowTransporter", false);

            IsOrderDateVisible = ReadeAttr(xnNodeSel, "ShowOrderDate", false);

            IsDateOfSupplyVisible = ReadeAttr(xnNodeSel, "ShowDateOfSupply", false);

            _useLastPrice = ReadeAttr(xnNodeSel, "UseLastSoldPrice", false);
            bool.TryParse(ReadeAttr(xnNodeSel, "ShowLastSoldPrice", "false", "value"), out _showLastSoldPrice);
            bool.TryParse(ReadeAttr(xnNodeSel, "ShowAveragePrice", "false", "value"), out _showAveragePurchasePrice);

            NameColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowProductName", "value", "Name");
            var value = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowProductName", "IsReadOnly", false.ToString());
           
            #region Form Visibility

            if (value != null)
            {
                if ((value.ToLower() == "true" || value.ToLower() == "false"))
                {
                    NameColumnIsReadOnly = Convert.ToBoolean(value);
                }
            }

            QuantityColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowQuantity", "value", "Quantity");
            WeightColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowWeight", "value", "Weight");
            RateColumnHeaderText = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowPrice", "value", "Price");
            ShowInvoiceDate = true;

            TransporterText = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowTransporter", "value", "Transporter");

            ShowVehicleNumber = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowVehicleNumber", false);

            ShowWorkOrderNumber = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowWorkOrderNumber", false);

            ShowDueDate = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowDueDate", false);

            ShowCESS1 = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowCess1", false);
            CESS1_Text = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "CESS1_Text", "value", "CESS1");
            ShowCESS2 = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowCess2", false);

            ShowTotalDiscount = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowTotalDiscount", false);
            ShowAmountAfterDiscount = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowAmountAfterDiscount", false);
            ShowTotalDiscountOnBottom = ShowTotalDiscount || ShowDiscount;
            ShowInsurance = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowInsurance", false);
            ShowPriceCategory = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowPriceCategory", false);
            ShowReceiptNumber = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowReceiptNumber", true);
            ShowShippedToName = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowShippedToName", false);
            ShowDispatchFrom = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowDispatchFrom", false);
            ShowReferenceNumber = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowReferenceNumber", false);
            ReferenceText = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowReferenceNumber", "value", "Reference");

            ShowFooter = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowFooter", true);
            ShowPartyName = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowPartyName", true);
            ShowComponentsOf = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowComponentsOf", false);
            ShowUnitOfManufacture = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowUnitOfManufacture", false);
            DefaultPaymentType = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowPaymentType", "value", InvoiceType.Cash.ToString());
            if (string.IsNullOrEmpty(DefaultPaymentType))
            {
                DefaultPaymentType = InvoiceType.Cash.ToString();
            }
            DefaultHeaderDiscountType = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowHeaderDiscount", "value", DiscountTypeEnum.Percentage.ToString());

            if (string.IsNullOrEmpty(DefaultHeaderDiscountType))
            {
                DefaultHeaderDiscountType = DiscountTypeEnum.Percentage.ToString();
            }
            if (_defaultHeaderDiscountType == DiscountTypeEnum.Amount.ToString())
            {
                DiscountText = "Discount";
            }
            else
            {
                DiscountText = "Discount %";
            }

            ShowPaymentType = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowPaymentType", true);


            _defaultValueForQuantity = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowQuantity", "DefaultValueForQuantity", "1");

            ShowHSNCodeColumn = _commonFuncDI.ReadeAttr(xnNodeSel, "ShowHsnCode", true);

            ShowQuantityColumn = ReadeAttr(xnNodeSel, "ShowQuantity");

            ShowWeightColumn = ReadeAttr(xnNodeSel, "ShowWeight", false);
            ShowEWayBillNumber = ReadeAttr(xnNodeSel, "EWayBill", false);

            // Convert.ToBoolean throws for any text other than true or false.
            string doRoundOffTotal = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "RoundOffTotal", "value", true.ToString());
            RoundOffTotal = Convert.ToBoolean(doRoundOffTotal);
            string strUseFirstProductDiscountForAll = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "UseFirstProductDiscountForAll", "value", true.ToString());
            UseFirstProductDiscountForAll = Convert.ToBoolean(strUseFirstProductDiscountForAll);
            ShowRoundOff = true;
            ShowSecondPayment = ReadeAttr(xnNodeSel, "ShowSecondPayment", false);
            ReferenceNumberText = ReadeAttr(xnNodeSel, "ShowReferenceNumber", "Refrence", "value");
            WorkOrderNumberText = ReadeAttr(xnNodeSel, "ShowWorkOrderNumber", "Work Order Number", "value");
            VehicleNumberNumber = ReadeAttr(xnNodeSel, "ShowVehicleNumber", "Vehicle Number", "value");
            DispatchFromText = ReadeAttr(xnNodeSel, "ShowDispatchFrom", "Dispatch From", "value");
            ShipToNameText = ReadeAttr(xnNodeSel, "ShowShippedToName", "Ship To Name", "value");
            ShipToAddressText = ReadeAttr(xnNodeSel, "ShowShippedToAddress", "Ship To Address", "value");
            UseWeightForMultiplication = _commonFuncDI.ReadAttr<bool>(xnNodeSel, "UseWeightForMultiplication", "value", false);
            _defaultValueForDivideBy = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowAmount", "Amount_Divide_By", "1");
            // The decimal places default to 2. A value that cannot be parsed gives 0.
            _ = int.TryParse(_commonFuncDI.ReadeAttrAsStr(xnNodeSel, "DefaultValueForDecimalPlaces", "value", "2"), out _defaultValueForDecimalPlaces);
            #endregion

        }

        private bool _showHSNCodeColumn;

        public bool ShowHSNCodeColumn
        {
            get { return _showHSNCodeColumn; }
            set { _showHSNCodeColumn = value; }
        }

        private bool _showQuantityColumn;

        public bool ShowQuantityColumn
        {
            get { return _showQuantityColumn; }
            set { _showQuantityColumn = value; }
        }

        private bool _showWeightColumn;

        public bool ShowWeightColumn
        {
            get { return _showWeightColumn; }
            set { _showWeightColumn = value; }
        }

        private decimal _servicesTotal;

        public decimal ServicesTotal
        {
            get { return _servicesTotal; }
            set { SetProperty(ref _servicesTotal, value); }
        }

        private decimal _productsTotal;

        public decimal ProductsTotal
        {
            get { return _productsTotal; }
            set { SetProperty(ref _productsTotal, value); }
        }

        /// <summary>
        /// Reads the print options. Medical stores default to the "Medical-2" template.
        /// </summary>
        private void ReadVisibilityForPrint()
        {

            var settingFilePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(settingFilePath))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(settingFilePath);

            // Select node where attribute name is equal to value
            var name = _commonFuncDI.GetNodeName(_transactionTypes);
            var xpathSelectNode = "//" + name;
            var xnNodeSel = doc.SelectSingleNode(xpathSelectNode);
            var defaultPrintTemplate = "Other-2";
            if (CommonInfo.StoreType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Medical_Store))
            {
                defaultPrintTemplate = "Medical-2";
            }

            string templateNodeName = null;
            if (_selectedTemplate == null)
            {
                _selectedTemplate = defaultPrintTemplate;

            }
            var newFormat = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, templateNodeName, "NewFormat", "false");
            _useNewFormat = Convert.ToBoolean(newFormat);
            string convert = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ConvertHtmlToPDF", "value", "true");
            ConvertHtmlToPDF = convert.ToLower() == "true" ? true : false;
            string print = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "SendToPrintDirect", "value", "false");
            SendToPrintDirect = print.ToLower() == "true" ? true : false;
            string referenceInVisibility = _commonFuncDI.ReadeAttrAsStr(xnNodeSel, "ShowReferenceNumber", "visibilityForPrint", "true");
            ShowReferenceForPrint = referenceInVisibility.ToLower() == "true" ? true : false;
        }

        private List<ImageModel> _documents;

        private bool _useNewFormat;
        private string _selectedTemplate;

        private bool _showReferenceForPrint;
        public bool ShowReferenceForPrint
        {
            get { return _showReferenceForPrint; }
            set { _showReferenceForPrint = value; }
        }

        /// <summary>
        /// A missing node or a missing visibility attribute gives the default. Any text other than
        /// true or false makes Convert.ToBoolean throw.
        /// </summary>
        private bool ReadeAttr(XmlNode xnNodeSel, string name, bool defaultValue = true)
        {
            var selectSingleNode = xnNodeSel?.SelectSingleNode(name);
            if (selectSingleNode == null)
            {
                return defaultValue;
            }
            var isVisble = defaultValue;
            if (selectSingleNode.Attributes["visibility"] != null)
            {
                isVisble = Convert.ToBoolean(selectSingleNode.Attributes["visibility"].Value);
            }
            return isVisble;
        }

        /// <summary>
        /// Returns the named attribute's text, or the default when the node or attribute is
        /// missing.
        /// </summary>
        private string ReadeAttr(XmlNode xnNodeSel, string name, string defaultValue, string defaultAttributeName)
        {
            var selectSingleNode = xnNodeSel?.SelectSingleNode(name);
            if (selectSingleNode == null)
            {
                return defaultValue;
            }
            string isVisble = defaultValue;
            if (selectSingleNode.Attributes[defaultAttributeName] != null)
            {
                isVisble = selectSingleNode.Attributes[defaultAttributeName].Value;
            }
            return isVisble;
        }

        public event dlgChangeGSTNonGST OnChangeGSTNonGST;

        public delegate void dlgChangeGSTNonGST(bool isVal);

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        protected override bool OpenPrintSetting(object parameter)
        {
            var viewModel = ActivatorUtilities.CreateInstance<SettingPrintViewModel>(_serviceProvider, true, "PrintSetting", _transactionTypes);

            viewModel.WindowState = WindowState.Normal;
            EditItemWindow epw = new() { DataContext = viewModel };
            Aldavel.ViewModel.CommonAldavel.TopMostWindow(epw, null);
            epw.ShowDialog();
            ReadVisibilityForPrint();
            SetIsEditedValue(false);
            return true;
        }
    }

}
