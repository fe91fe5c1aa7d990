/*
 * Backs a settings dialog that edits one transaction type's invoice layout in one of three modes:
 * grid columns, header fields or footer totals, chosen by the item name passed to the constructor.
 * The constructor loads that transaction's section of an XML settings file into bindable
 * properties. For header and footer it can then overlay numbering and cess labels from a web-side
 * transaction setting record. Save writes the same section back to the XML file; grid mode also
 * rewrites a JSON column list, and header and footer modes create or update the web record.
 * Several XML elements are shared between modes, each mode touching only its own attributes.
 */
using CommonLib;
using EntityLayer;
using GoogleDriveHelper;
using log4net;
using log4net.Core;
using Newtonsoft.Json;
using Red_Inventory_Management;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using QuaraLix;
using Aldavel.Service;
using Aldavel.Model;
using Aldavel.ViewModel;
using System.Windows.Input;
using BusinessLayer.Interface;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Edits a ProductListEntity through the base edit model, but its real state is the Show*
    /// flags, label texts, default values and numbering fields below, each exposed through
    /// SetProperty except ShowQuantityColumn.
    /// </summary>
    public class SettingEditTransactionViewModel : EditItemModel<ProductListEntity>
    {
        /// <summary>
        /// Shared logger used by the SelectDiscountType setter, AddTransactionSetting and Save to
        /// record swallowed exceptions.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Fixed at construction; it picks the XML node name, the JSON column file, the default
        /// prefix, the template folder and the web record, so every read and write in one instance
        /// targets the same transaction type.
        /// </summary>
        private TransactionType _transactionType;
        /// <summary>
        /// Consulted only when BusinessLayer.CommonBusniess.useWebDatabase is true, both for the
        /// overlay at load and for the post or update after saving header or footer.
        /// </summary>
        private IManageTransactionSetting _manageTransactionSetting;

        #region Properties
        #region Grid Settings
        /// <summary>
        /// Field initializers are the values shown and later saved when the settings file does not
        /// exist, because every read method returns before assigning anything then. When the file
        /// exists but an element is missing, the default passed to ReadeAttr wins instead, and it
        /// can differ: ShowUnit starts true here but reads back as false.
        /// </summary>
        public bool ShowBatch { get { return _showBatch; } set { SetProperty(ref _showBatch, value); } }
        private bool _showBatch = true;
        public bool ShowBottomAD { get { return _showBottomAD; } set { SetProperty(ref _showBottomAD, value); } }
        private bool _showBottomAD = true;
        public bool ShowWorkOrderNumber { get { return _showWorkOrderNumber; } set { SetProperty(ref _showWorkOrderNumber, value); } }
        private bool _showWorkOrderNumber = true;
        public string SearchKeyword { get { return _searchKeyword; } set { SetProperty(ref _searchKeyword, value); } }
        private string _searchKeyword;
        public bool ShowDueDate { get { return _showDueDate; } set { SetProperty(ref _showDueDate, value); } }
        private bool _showDueDate = true;
        public bool ShowGstPerItem { get { return _showGstPerItem; } set { SetProperty(ref _showGstPerItem, value); } }
        private bool _showGstPerItem = true;
        public bool ShowRate { get { return _showRate; } set { SetProperty(ref _showRate, value); } }
        private bool _showRate = true;
        public bool ShowAmount { get { return _showAmount; } set { SetProperty(ref _showAmount, value); } }
        private bool _showAmount = true;
        public bool ShowAmountWithTax { get { return _showAmountWithTax; } set { SetProperty(ref _showAmountWithTax, value); } }
        private bool _showAmountWithTax = true;
        public bool ShowProductCode { get { return _showProductCode; } set { SetProperty(ref _showProductCode, value); } }
        private bool _showProductCode = true;
        public bool ShowGridSetting { get { return _showGridSetting; } set { SetProperty(ref _showGridSetting, value); } }
        private bool _showGridSetting = true;
        public bool ShowHeaderSetting { get { return _showHeaderSetting; } set { SetProperty(ref _showHeaderSetting, value); } }
        private bool _showHeaderSetting = true;
        public bool ShowFooterSetting { get { return _showFooterSetting; } set { SetProperty(ref _showFooterSetting, value); } }
        private bool _showFooterSetting = true;
        public bool ShowExpiry { get { return _showExpiry; } set { SetProperty(ref _showExpiry, value); } }
        private bool _showExpiry = true;
        public bool ShowMFGDateColumn { get { return _showMFGDateColumn; } set { SetProperty(ref _showMFGDateColumn, value); } }
        private bool _showMFGDateColumn = true;
        public bool ShowPacking { get { return _showPacking; } set { SetProperty(ref _showPacking, value); } }
        private bool _showPacking = true;
        public bool ShowMRPColumn { get { return _showMRPColumn; } set { SetProperty(ref _showMRPColumn, value); } }
        private bool _showMRPColumn = true;
        public bool ShowHSNCodeColumn { get { return _showHSNCodeColumn; } set { SetProperty(ref _showHSNCodeColumn, value); } }
        private bool _showHSNCodeColumn = true;
        /// <summary>
        /// Header-mode flag stored in the "value" attribute of its own element rather than in
        /// "visibility", both when read and when written.
        /// </summary>
        public bool ShowUseWeightForMultiplication { 
            get 
            {
                return _showUseWeightForMultiplication;
            } 
            set 
            { 
                SetProperty(ref _showUseWeightForMultiplication, value); 
            } 
        }
        private bool _showUseWeightForMultiplication;

        public bool ShowWeightColumn { get { return _showWeightColumn; } set { SetProperty(ref _showWeightColumn, value); } }
        private bool _showWeightColumn;
        public bool ShowUnit { get { return _showUnit; } set { SetProperty(ref _showUnit, value); } }
        private bool _showUnit = true;
        public bool ShowFooter { get { return _showFooter; } set { SetProperty(ref _showFooter, value); } }
        private bool _showFooter = true;
        public bool ShowDiscount { get { return _showDiscount; } set { SetProperty(ref _showDiscount, value); } }
        private bool _showDiscount = true;
        public bool ShowHeaderDiscount { get { return _showHeaderDiscount; } set { SetProperty(ref _showHeaderDiscount, value); } }
        private bool _showHeaderDiscount = true;
        /// <summary>
        /// Grid-mode flag stored in the "value" attribute of the UseWeightForMultiplication
        /// element; the initializer true is replaced by the read default "False" whenever the file
        /// exists.
        /// </summary>
        public bool UseWeightForMultiplication { get { return _useWeightForMultiplication; } set { SetProperty(ref _useWeightForMultiplication, value); } }
        private bool _useWeightForMultiplication = true;
        /// <summary>
        /// Stored in the "IsReadOnly" attribute of the ShowProductName element, so the element name
        /// and the attribute it uses differ from the property name.
        /// </summary>
        public bool IsNameReadOnly { get { return _isNameReadOnly; } set { SetProperty(ref _isNameReadOnly, value); } }
        private bool _isNameReadOnly = true;
        public bool ShowCESS1 { get { return _showCESS1; } set { SetProperty(ref _showCESS1, value); } }
        private bool _showCESS1 = true;
        /// <summary>
        /// Footer label read from CESS1_Text; in multi-user mode a non-empty label from the web
        /// record replaces it after the file read.
        /// </summary>
        public string CESS1Text { get { return _cess1Text; } set { SetProperty(ref _cess1Text, value); } }
        private string _cess1Text = "CESS1";

        public bool ShowCESS3 { get { return _showCESS3; } set { SetProperty(ref _showCESS3, value); } }
        private bool _showCESS3 = true;
        public string CESS3Text { get { return _cess3Text; } set { SetProperty(ref _cess3Text, value); } }
        private string _cess3Text = "CESS3";
        /// <summary>
        /// The initializer text only survives when the settings file is missing; otherwise the read
        /// default "ADCESS" or the stored value is used.
        /// </summary>
        public string ADCESSText { get { return _adCessText; } set { SetProperty(ref _adCessText, value); } }
        private string _adCessText = "ADCESSText";

        public string CESS2Text { get { return _cess2Text; } set { SetProperty(ref _cess2Text, value); } }
        private string _cess2Text = "CESS2Text";
        public string InsuranceText { get { return _insuranceText; } set { SetProperty(ref _insuranceText, value); } }
        private string _insuranceText = "InsuranceText";

        public string WorkOrderNumberText { get { return _workOrderNumberText; } set { SetProperty(ref _workOrderNumberText, value); } }
        private string _workOrderNumberText = "Work Order Number Text";

        public string ReferenceNumberText { get { return _referenceNumberText; } set { SetProperty(ref _referenceNumberText, value); } }
        private string _referenceNumberText = "Reference Number Text";
        public string VehicleNumberText { get { return _vehicleNumberNumberText; } set { SetProperty(ref _vehicleNumberNumberText, value); } }
        private string _vehicleNumberNumberText = "Vehicle Number Text";
        public string DispatchFromText { get { return _dispatchFromText; } set { SetProperty(ref _dispatchFromText, value); } }
        private string _dispatchFromText = "Dispatch From Text";

        public string ShipToAddressText { get { return _shipToAddressText; } set { SetProperty(ref _shipToAddressText, value); } }
        private string _shipToAddressText = "Ship to Address";

        public string ShipToNameText { get { return _shipToNameText; } set { SetProperty(ref _shipToNameText, value); } }
        private string _shipToNameText = "Ship to Name";

        public bool ShowCESS2 { get { return _showCESS2; } set { SetProperty(ref _showCESS2, value); } }
        private bool _showCESS2 = true;
        public bool ShowTotalDiscount { get { return _showTotalDiscount; } set { SetProperty(ref _showTotalDiscount, value); } }
        private bool _showTotalDiscount = true;
        public bool ShowInsurance { get { return _showInsurance; } set { SetProperty(ref _showInsurance, value); } }
        private bool _showInsurance = true;
        public bool ShowPriceCategory { get { return _showPriceCategory; } set { SetProperty(ref _showPriceCategory, value); } }
        private bool _showPriceCategory = true;
        public bool ShowReceiptNumber { get { return _showReceiptNumber; } set { SetProperty(ref _showReceiptNumber, value); } }
        private bool _showReceiptNumber = true;
        public bool ShowPaymentType { get { return _showPaymentType; } set { SetProperty(ref _showPaymentType, value); } }
        private bool _showPaymentType = true;
        /// <summary>
        /// Held in the "value" attribute of the ShowPaymentType element next to its visibility; an
        /// empty stored value is turned into Cash on read.
        /// </summary>
        public string DefaultValueForPaymentType { get { return _defaultValueForPaymentType; } set { SetProperty(ref _defaultValueForPaymentType, value); } }
        private string _defaultValueForPaymentType = "";
        /// <summary>
        /// Grid and header modes both fill this from the "value" attribute of the
        /// ShowHeaderDiscount element, falling back to Percentage when the text is empty.
        /// </summary>
        public string DefaultValueForDiscountType { get { return _defaultValueForDiscountType; } set { SetProperty(ref _defaultValueForDiscountType, value); } }
        private string _defaultValueForDiscountType = "";
        /// <summary>
        /// Kept as text in the DefaultValueForQuantity attribute of the ShowQuantity element, which
        /// also carries the quantity column's visibility; read default is "1".
        /// </summary>
        public string DefaultValueForQuantity { get { return _defaultValueForQuantity; } set { SetProperty(ref _defaultValueForQuantity, value); } }
        private string _defaultValueForQuantity = "";
        /// <summary>
        /// Kept in the Amount_Divide_By attribute of the ShowAmount element, alongside that
        /// column's visibility; read default is "1".
        /// </summary>
        public string DefaultValueForDivideBy { get { return _defaultValueForDivideBy; } set { SetProperty(ref _defaultValueForDivideBy, value); } }
        private string _defaultValueForDivideBy = "";
        /// <summary>
        /// Kept in the "value" attribute of the DefaultValueForDecimalPlaces element; read default
        /// is "2".
        /// </summary>
        public string DefaultValueForDecimalPlaces { get { return _defaultValueForDecimalPlaces; } set { SetProperty(ref _defaultValueForDecimalPlaces, value); } }
        private string _defaultValueForDecimalPlaces = "";
        public bool ShowFree { get { return _showFree; } set { SetProperty(ref _showFree, value); } }
        private bool _showFree = true;
        public bool ShowReferenceNumber { get { return _showReferenceNumber; } set { SetProperty(ref _showReferenceNumber, value); } }
        private bool _showReferenceNumber = true;
        public bool ShowGstTaxSlabcolumn { get { return _showGstTaxSlabcolumn; } set { SetProperty(ref _showGstTaxSlabcolumn, value); } }
        private bool _showGstTaxSlabcolumn = true;

        /// <summary>
        /// Stored under the element named ShowGsttext, whose name does not follow the property
        /// name.
        /// </summary>
        public bool ShowBillWithGST { get { return _showBillWithGST; } set { SetProperty(ref _showBillWithGST, value); } }
        private bool _showBillWithGST;
        public bool DefaultValueForBillWithGst { get { return _defaultValueForBillWithGst; } set { SetProperty(ref _defaultValueForBillWithGst, value); } }
        private bool _defaultValueForBillWithGst;
        public bool ShowAdCESS { get { return _showAdCess; } set { SetProperty(ref _showAdCess, value); } }
        private bool _showAdCess;
        public bool ShowEWayBillNumber { get { return _showEWayBillNumber; } set { SetProperty(ref _showEWayBillNumber, value); } }
        private bool _showEWayBillNumber;

        public bool ShowDescription { get { return _showDescription; } set { SetProperty(ref _showDescription, value); } }
        private bool _showDescription = true;

        public bool ShowDocument { get { return _showDocument; } set { SetProperty(ref _showDocument, value); } }
        private bool _showDocument;
        public bool ShowSecondPayment { get { return _showSecondPayment; } set { SetProperty(ref _showSecondPayment, value); } }
        private bool _showSecondPayment;

        public bool ShowTransporter { get { return _showTransporter; } set { SetProperty(ref _showTransporter, value); } }
        private bool _showTransporter = true;

        public string TransporterText { get { return _transporterText; } set { SetProperty(ref _transporterText, value); } }
        private string _transporterText = "";

        /// <summary>
        /// The setter stores a value only when PrefixValidation accepts it, so "INV" is kept while
        /// "123" shows an error and leaves the previous prefix. This also applies at load, so a
        /// numeric prefix in the file or web record is refused and the field stays at its prior
        /// value.
        /// </summary>
        public string InvoicePrefix { get { return _invoicePrefix; }

            set 
            {
                if (PrefixValidation(value, nameof(InvoicePrefix))) 
                {
                    SetProperty(ref _invoicePrefix, value);
                }
            } 
        }
        private string _invoicePrefix = "";

        /// <summary>
        /// Read in every header-mode instance but written back only when the transaction type is
        /// DebitNote.
        /// </summary>
        public string DebitNotePrefix
        {
            get
            {
                return _debitNotePrefix;
            }

            set
            {
                if (PrefixValidation(value, nameof(DebitNotePrefix)))
                {
                    SetProperty(ref _debitNotePrefix, value);
                }
            }
        }
        private string _debitNotePrefix = "";

        /// <summary>
        /// Read in every header-mode instance but written back only when the transaction type is
        /// CreditNote.
        /// </summary>
        public string CreditNotePrefix
        {
            get
            {
                return _creditNotePrefix;
            }

            set
            {
                if (PrefixValidation(value, nameof(CreditNotePrefix)))
                {
                    SetProperty(ref _creditNotePrefix, value);
                }
            }
        }
        private string _creditNotePrefix = "";

        /// <summary>
        /// Read from the invoiceCounterStart attribute of ShowReceiptNumber with default "1"; an
        /// empty stored value leaves it at 0, and a web record value replaces it unconditionally.
        /// </summary>
        public int InvoiceCounterStart { get { return _invoiceCounterStart; } set { SetProperty(ref _invoiceCounterStart, value); } }
        private int _invoiceCounterStart;
        /// <summary>
        /// Read from the invoiceNumberPadding attribute of ShowReceiptNumber with default "4"; the
        /// web record overwrites it in multi-user mode.
        /// </summary>
        public int InvoiceNumberPadding
        {
            get
            {
                return _invoiceNumberPadding;
            }

            set
            {
                SetProperty(ref _invoiceNumberPadding, value);
            }
        }
        private int _invoiceNumberPadding;
        public bool ShowVehicleNumber { get { return _showVehicleNumber; } set { SetProperty(ref _showVehicleNumber, value); } }
        private bool _showVehicleNumber = true;

        public bool ShowPartyName { get { return _showPartyName; } set { SetProperty(ref _showPartyName, value); } }
        private bool _showPartyName = true;
        public bool ShowComponentsOf { get { return _showComponentsOf; } set { SetProperty(ref _showComponentsOf, value); } }
        private bool _showComponentsOf = true;
        public bool ShowUnitOfManufacture { get { return _showUnitOfManufacture; } set { SetProperty(ref _showUnitOfManufacture, value); } }
        private bool _showUnitOfManufacture = true;

        #endregion Grid Settings

        /// <summary>
        /// Nullable so the first load can be told apart from user edits. The field starts null, so
        /// the grid read's assignment shows no notice; a later change such as false to true shows
        /// the restart notice before storing.
        /// </summary>
        public bool? UseLastSoldPrice
        {
            get { return _useLastSoldPrice; }
            set
            {
                if (_useLastSoldPrice != value && _useLastSoldPrice != null)
                {
                    NotificationProvider.Info("Last Price ", "Plesae restart application to use Last Price.");
                }
                SetProperty(ref _useLastSoldPrice, value);
            }
        }
        private bool? _useLastSoldPrice;

        /// <summary>
        /// Bound choice lists: a plain true/false list and label-to-bool pairs for Show/Hide and
        /// Yes/No selectors.
        /// </summary>
        public List<bool> Bools { get { return bools; } set { SetProperty(ref bools, value); } }

        public List<CustomList<string, bool>> CustomListShowHide { get { return _customListShowHide; } set { SetProperty(ref _customListShowHide, value); } }

        public List<CustomList<string, bool>> CustomListYesNo { get { return _customListYesNo; } set { SetProperty(ref _customListYesNo, value); } }
        public List<bool> bools = new List<bool> { true, false };

        public List<CustomList<string, bool>> _customListShowHide = new()
        {
            new CustomList<string, bool>("Show",true),
            new CustomList<string, bool>("Hide",false),
        };

        public List<CustomList<string, bool>> _customListYesNo = new()
        {
            new CustomList<string, bool>("Yes",true),
            new CustomList<string, bool>("No",false),
        };

        /// <summary>
        /// Hides an inherited member of the same name; only grid mode fills it, from the names of
        /// DiscountTypeEnum, so header and footer leave it null.
        /// </summary>
        public new List<string> DiscountTypeList { get { return _discountTypeList; } set { SetProperty(ref _discountTypeList, value); } }
        private List<string> _discountTypeList;

        /// <summary>
        /// The discount type chosen in grid mode; saving writes it to the ShowHeaderDiscount
        /// "value" attribute and uses it to pick the discount column's display name.
        /// </summary>
        public string SelectDiscountType
        {
            get
            {
                return _selectDiscountType;
            }

            set
            {
                // Any exception from SetProperty here is logged by stack trace and not rethrown,
                // so the binding never sees it.
                try
                {
                    SetProperty(ref _selectDiscountType, value);
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Footer flag read through bool.TryParse with default "True"; stored text that is not a
        /// boolean yields false instead of throwing.
        /// </summary>
        public bool RoundOffTotal { get { return _roundOffTotal; } set { SetProperty(ref _roundOffTotal, value); } }
        private bool _roundOffTotal;
        /// <summary>
        /// Grid flag read through bool.TryParse with default "False", so unparsable text also
        /// yields false.
        /// </summary>
        public bool UseFirstProductDiscountForAll { get { return _useFirstProductDiscountForAll; } set { SetProperty(ref _useFirstProductDiscountForAll, value); } }
        private bool _useFirstProductDiscountForAll = false;
        public string _selectDiscountType;
        /// <summary>
        /// Read with Convert.ToBoolean in header mode, so stored text other than a boolean throws
        /// during construction.
        /// </summary>
        public bool IsPrefixSameForGSTNonGSTInvoice { get { return _isPrefixSameForGSTNonGSTInvoice; } set { SetProperty(ref _isPrefixSameForGSTNonGSTInvoice, value); } }
        private bool _isPrefixSameForGSTNonGSTInvoice = true;


        public ObservableCollection<string> SamplesClc { get { return _samplesClc; } set { SetProperty(ref _samplesClc, value); } }
        public ObservableCollection<string> _samplesClc = new();
        public ICommand ShowSampleSelector { get; set; }

        public bool ShowAmountAfterDiscount { get { return _showAmountAfterDiscount; } set { SetProperty(ref _showAmountAfterDiscount, value); } }
        private bool _showAmountAfterDiscount;
        public bool ShowNetRateColumn { get { return _showNetRateColumn; } set { SetProperty(ref _showNetRateColumn, value); } }
        private bool _showNetRateColumn;
        public bool ShowDispatchFrom { get { return _showDispatchFrom; } set { SetProperty(ref _showDispatchFrom, value); } }
        private bool _showDispatchFrom;
        public bool ShowShippedToName { get { return _showShippedToName; } set { SetProperty(ref _showShippedToName, value); } }
        private bool _showShippedToName;
        public bool ShowShipToAddress { get { return _showShipToAddress; } set { SetProperty(ref _showShipToAddress, value); } }
        private bool _showShipToAddress;

        /// <summary>
        /// Shares the prefix validation, so "A1" is stored while "01" is refused with an error and
        /// the old postfix kept.
        /// </summary>
        public string InvoicePostfix
        {
            get
            {
                return _invoicePostfix;
            }

            set
            {
                if (PrefixValidation(value, nameof(InvoicePostfix)))
                {
                    SetProperty(ref _invoicePostfix, value);
                }
            }
        }
        private string _invoicePostfix;

        /// <summary>
        /// Names of the InvoiceType values, filled in every mode as the choices for the default
        /// payment type.
        /// </summary>
        public List<string> PaymentMode { get; private set; }

        #endregion Properties

        /// <summary>
        /// itemName selects the mode: exactly "GridSetting" gives grid, exactly "FooterSetting"
        /// gives footer, and any other value, including null, gives header. The three Show*Setting
        /// flags set here are what Save branches on. serviceProvider is accepted but not kept.
        /// </summary>
        public SettingEditTransactionViewModel(ProductListEntity item, bool newRecord, string itemName, TransactionType transactionType, IServiceProvider serviceProvider, ICommonFuncDI commonFuncDI, IManageTransactionSetting manageTransactionSetting) : base(item, newRecord, itemName, null, null)
        {
            _transactionType = transactionType;
            _commonFuncDI = commonFuncDI;
            // Collapsed while the dialog is open; CloseFinally sets it back to Visible.
            SettingVisibility = Visibility.Collapsed;
            _manageTransactionSetting = manageTransactionSetting;
            FileConfig fileConfig = new FileConfig();
            if (itemName == "GridSetting")
            {
                ShowFooterSetting = false;
                ShowGridSetting = true;
                ShowHeaderSetting = false;

                // The discount type list is filled before the grid read, which then sets
                // SelectDiscountType from the file.
                DiscountTypeList = CommonFunc.GetEnumValues(typeof(DiscountTypeEnum));
                ReadVisibilityForGrid();
            }
            else if (itemName == "FooterSetting")
            {
                ShowFooterSetting = true;
                ShowGridSetting = false;
                ShowHeaderSetting = false;
                ReadVisibilityForFooter();
            }
            else
            {
                ShowFooterSetting = false;
                ShowGridSetting = false;
                ShowHeaderSetting = true;
                ReadVisibilityForHeader();

                // Only header mode decides these: DebitNote turns on ShowDebitNote, CreditNote
                // turns on ShowCreditNote, and any other type turns both off; grid and footer
                // leave both at false.
                if (_transactionType == TransactionType.DebitNote || _transactionType == TransactionType.CreditNote)
                {
                    if (_transactionType == TransactionType.DebitNote)
                    {
                        ShowDebitNote =true;
                    }             
                    else
                    {
                        ShowCreditNote = true;
                    }
                }
                else
                {
                    ShowDebitNote = false;
                    ShowCreditNote = false;
                }
            }
            if (transactionType == TransactionType.Purchase)
            {
                transactionType = TransactionType.Purchase;
            }
            // Filled in every mode after the mode-specific read.
            PaymentMode = CommonFunc.GetEnumValues(typeof(InvoiceType));
            HasMinimizeButton = false;
            // Other transaction types keep the file value only in grid mode; in header or footer
            // mode they end up false, since ShowGridSetting is false there.
            switch (transactionType)
            {
                case TransactionType.Purchase:
                case TransactionType.PurchaseReturn:
                case TransactionType.CreditNote:
                    // The grid read sets ShowLastSoldPrice from the file, so this
                    // type-based value stands only for the header and footer.
                    ShowLastSoldPrice = ShowGridSetting ? ShowLastSoldPrice : true;
                    break;
                default:
                    ShowLastSoldPrice = ShowGridSetting && ShowLastSoldPrice;
                    break;
            }
            // Stores the enum name as text for display.
            TransactionTypes = transactionType.ToString();
        }

        /// <summary>
        /// Parameterless form passes null to the base and sets none of the services or the
        /// transaction type; only the field initializers apply.
        /// </summary>
        public SettingEditTransactionViewModel() : base(null)
        {
        }

        public bool ShowQuantityColumn { get { return _showQuantityColumn; } set { _showQuantityColumn = value; } }
        private bool _showQuantityColumn;
        /// <summary>
        /// Stored in the "value" attribute of the ShowLastSoldPrice element, separate from
        /// UseLastSoldPrice, which uses the visibility attribute of its own element.
        /// </summary>
        public bool ShowLastSoldPrice { get { return _showLastSoldPrice; } set { SetProperty(ref _showLastSoldPrice, value); } }
        private bool _showLastSoldPrice;
        /// <summary>
        /// Stored in the "value" attribute of the ShowAveragePrice element in grid mode.
        /// </summary>
        public bool ShowAveragePurchasePrice { get { return _showAveragePurchasePrice; } set { SetProperty(ref _showAveragePurchasePrice, value); } }
        private bool _showAveragePurchasePrice;
        /// <summary>
        /// Holds the transaction type name set at the end of the constructor.
        /// </summary>
        public string TransactionTypes { get { return _transactionTypes; } set { SetProperty(ref _transactionTypes, value); } }
        public string _transactionTypes;

        /// <summary>
        /// Reads the grid-column section for this transaction type. It returns before any
        /// assignment when the file is missing, so the initializers stand, and unlike header and
        /// footer no web overlay is read. The node is found with a descendant XPath, so the first
        /// element of that name anywhere in the file wins; if none exists the node is null and
        /// every ReadeAttr call returns its default.
        /// </summary>
        private void ReadVisibilityForGrid()
        {
            // The same path, system folder plus "//" plus the store-type file name, is built in
            // every read and write method, so all three modes share one XML file.
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(fileName))
            {
                return;
            }
            var xDoc = new XmlDocument();
            xDoc.Load(fileName);
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            var xnProduct = xDoc.SelectSingleNode("//" + nName);
            // The bool ReadeAttr reads the "visibility" attribute; an element that exists without
            // that attribute yields false, not the default given here.
            ShowBatch = ReadeAttr(xnProduct, "ShowBatchNumber", true);
            ShowUnit = ReadeAttr(xnProduct, "Unit", false);
            ShowPacking = ReadeAttr(xnProduct, "ShowPacking", true);
            ShowFree = ReadeAttr(xnProduct, "ShowFree", true);
            ShowDiscount = ReadeAttr(xnProduct, "ShowDiscount", true);
            ShowGstTaxSlabcolumn = ReadeAttr(xnProduct, "ShowGstTaxSlabColumn", true);
            ShowGstPerItem = ReadeAttr(xnProduct, "ShowGstPerItem", true);
            ShowRate = ReadeAttr(xnProduct, "Rate", true);
            ShowAmount = ReadeAttr(xnProduct, "ShowAmount", true);
            ShowAmountWithTax = ReadeAttr(xnProduct, "ShowAmountWithTax", false);
            ShowProductCode = ReadeAttr(xnProduct, "ShowProductCode", false);
            ShowExpiry = ReadeAttr(xnProduct, "ShowExpiryDate", true);
            ShowMFGDateColumn = ReadeAttr(xnProduct, "ShowMFGDate", false);
            // Assigned from null on first load, so the restart notice in the setter does not fire
            // here.
            UseLastSoldPrice = ReadeAttr(xnProduct, "UseLastSoldPrice", false);
            ShowAmountAfterDiscount = ReadeAttr(xnProduct, "ShowAmountAfterDiscount", false);
            ShowNetRateColumn = ReadeAttr(xnProduct, "ShowNetRate", false);
            // The ShowQuantity element carries both this default quantity and, via
            // ShowQuantityColumn below, the column's visibility.
            DefaultValueForQuantity = _commonFuncDI.ReadeAttrAsStr(xnProduct, "ShowQuantity", "DefaultValueForQuantity", "1");
            DefaultValueForDivideBy = _commonFuncDI.ReadeAttrAsStr(xnProduct, "ShowAmount", "Amount_Divide_By", "1");
            DefaultValueForDecimalPlaces = _commonFuncDI.ReadeAttrAsStr(xnProduct, "DefaultValueForDecimalPlaces", "value", "2");
            ShowMRPColumn = ReadeAttr(xnProduct, "ShowMRP", true);
            ShowHSNCodeColumn = ReadeAttr(xnProduct, "ShowHsnCode", true);
            ShowWeightColumn = ReadeAttr(xnProduct, "ShowWeight", false);
            ShowQuantityColumn = ReadeAttr(xnProduct, "ShowQuantity", true);
            // bool.TryParse accepts "True" or "false" in any case; any other text leaves parse
            // false.
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(xnProduct, "UseFirstProductDiscountForAll", "value", false.ToString()), out bool parse);
            UseFirstProductDiscountForAll = parse;

            // The ShowHeaderDiscount element is shared with header mode: grid mode edits its
            // "value" attribute (the discount type), header mode edits its visibility.
            DefaultValueForDiscountType = _commonFuncDI.ReadeAttrAsStr(xnProduct, "ShowHeaderDiscount", "value",
                    DiscountTypeEnum.Percentage.ToString());
            if (string.IsNullOrEmpty(DefaultValueForDiscountType))
            {
                DefaultValueForDiscountType = DiscountTypeEnum.Percentage.ToString();
            }
            // Copying the default into the selection means an unchanged dialog writes the same
            // discount type back on save.
            SelectDiscountType = DefaultValueForDiscountType;

            // With a string third argument this resolves to the string overload, returning "False"
            // when the element or attribute is missing; Convert.ToBoolean then throws
            // FormatException on any non-boolean text.
            var useWeightForMultiplication = ReadeAttr(xnProduct, "UseWeightForMultiplication", "value", false);
            UseWeightForMultiplication = Convert.ToBoolean(useWeightForMultiplication);

            var isNameReadOnly = ReadeAttr(xnProduct, "ShowProductName", "IsReadOnly", false);
            IsNameReadOnly = Convert.ToBoolean(isNameReadOnly);

            // The same string-overload path as above, so a missing element gives false.
            var useLastSoldPrice = ReadeAttr(xnProduct, "ShowLastSoldPrice", "value", false);
            ShowLastSoldPrice = Convert.ToBoolean(useLastSoldPrice);

            var useAveragePrice = ReadeAttr(xnProduct, "ShowAveragePrice", "value", false);
            ShowAveragePurchasePrice = Convert.ToBoolean(useAveragePrice);
            ShowNonTaxableRate = ReadeAttr(xnProduct, "ShowNonTaxableRate", false);
            ShowNonTaxableAmount = ReadeAttr(xnProduct, "ShowNonTaxableAmount", false);

              
            // If the stored text is not a boolean, TryParse fails and NewProductWithTax keeps its
            // previous value, false on first load.
            if (bool.TryParse(ReadeAttr(xnProduct, CommonLib.Constant.NEW_PRODUCT_WITH_TAX, "value", false), out bool newProductWithTax))
                NewProductWithTax = newProductWithTax;
        }

        /// <summary>
        /// Reads the footer section; unlike the grid read, a missing file still runs the web
        /// overlay before returning, so multi-user settings load even without a local file.
        /// </summary>
        private void ReadVisibilityForFooter()
        {
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(fileName))
            {
                ReadSettingForMultiUser();
                return;
            }
            var xDoc = new XmlDocument();
            xDoc.Load(fileName);
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            var xnProduct = xDoc.SelectSingleNode("//" + nName);

            // Footer read defaults differ from several field initializers, for example
            // ShowTotalDiscount starts true but reads false when its element is absent.
            ShowFooter = ReadeAttr(xnProduct, "ShowFooter", true);
            ShowTotalDiscount = ReadeAttr(xnProduct, "ShowTotalDiscount", false);

            ShowAdCESS = ReadeAttr(xnProduct, "ShowAdCess", false);
            ShowCESS1 = ReadeAttr(xnProduct, "ShowCess1", false);
            ShowCESS2 = ReadeAttr(xnProduct, "ShowCess2", false);
            ShowCESS3 = ReadeAttr(xnProduct, "ShowCess3", false);
            // Label texts come from the "value" attribute through the string overload, falling
            // back to "CESS1", "CESS3", "ADCESS", "CESS2" and "Insurance".
            CESS1Text = ReadeAttr(xnProduct, "CESS1_Text", "value", "CESS1");
            CESS3Text = ReadeAttr(xnProduct, "CESS3_Text", "value", "CESS3");
            ADCESSText = ReadeAttr(xnProduct, "ADCESS_Text", "value", "ADCESS");
            CESS2Text = ReadeAttr(xnProduct, "CESS2_Text", "value", "CESS2");
            InsuranceText = ReadeAttr(xnProduct, "Insurance_Text", "value", "Insurance");
            ShowInsurance = ReadeAttr(xnProduct, "ShowInsurance", false);
            // The ShowDescription element is shared with header mode; the footer read defaults to
            // false while the header read defaults to true.
            ShowDescription = ReadeAttr(xnProduct, "ShowDescription", false);
            ShowDocument = ReadeAttr(xnProduct, "ShowDocument", false);
            // Default "True" means a file without RoundOffTotal turns rounding on; unparsable text
            // turns it off.
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(xnProduct, "RoundOffTotal", "value", true.ToString()), out bool parse);
            RoundOffTotal = parse;
            ShowBottomAD = ReadeAttr(xnProduct, "ShowBottomAD", true);
            ShowSecondPayment = ReadeAttr(xnProduct, "ShowSecondPayment", false);
            DescriptionText = _commonFuncDI.ReadeAttrAsStr(xnProduct, "DescriptionText", "value", "Desciption");
            // Runs last so non-empty web CESS labels override those just read from the file.
            ReadSettingForMultiUser();
        }

        public bool ShowNonTaxableRate { get { return _showNonTaxableRate; } set { SetProperty(ref _showNonTaxableRate, value); } }
        private bool _showNonTaxableRate;
        public bool ShowNonTaxableAmount { get { return _showNonTaxableAmount; } set { SetProperty(ref _showNonTaxableAmount, value); } }
        private bool _showNonTaxableAmount;
        public bool NewProductWithTax { get { return _newProductWithTax; } set { SetProperty(ref _newProductWithTax, value); } }
        private bool _newProductWithTax;

        /// <summary>
        /// Reads the header section, including the numbering fields, then overlays web data.
        /// Property setters run here, so prefix validation applies to stored values too.
        /// </summary>
        private void ReadVisibilityForHeader()
        {
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(fileName))
            {
                ReadSettingForMultiUser();
                return;
            }
            var xmlDocText = new XmlDocument();
            xmlDocText.Load(fileName);
            var nodeName = _commonFuncDI.GetNodeName(_transactionType, false);
            var xmlNodeText = xmlDocText.SelectSingleNode("//" + nodeName);

            // Read defaults here decide what an element-less file shows, for example
            // ShowBillWithGST true although its field starts false.
            ShowBillWithGST = ReadeAttr(xmlNodeText, "ShowGsttext", true);
            DefaultValueForBillWithGst = ReadeAttr(xmlNodeText, "DefaultValueForBillWithGst", true);
            ShowEWayBillNumber = ReadeAttr(xmlNodeText, "EWayBill", false);
            // Shares the ShowDescription element with footer mode but defaults to true.
            ShowDescription = ReadeAttr(xmlNodeText, "ShowDescription", true);
            ShowTransporter = ReadeAttr(xmlNodeText, "ShowTransporter", false);
            ShowVehicleNumber = ReadeAttr(xmlNodeText, "ShowVehicleNumber", false);
            // The ShowReceiptNumber element holds visibility plus the prefix, postfix, counter
            // start, padding and isPrefixSameForGSTNonGSTInvoice attributes.
            var isPrefixSameForGSTNonGSTInvoice = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowReceiptNumber", "isPrefixSameForGSTNonGSTInvoice", "true");
            IsPrefixSameForGSTNonGSTInvoice = Convert.ToBoolean(isPrefixSameForGSTNonGSTInvoice);
            TransporterText = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowTransporter", "value", "Transporter");
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            // The default prefix depends on the transaction type and is used only when the
            // invoicePrefix attribute is missing.
            var invoicePrefixDefault = CommonFunc.GetPrefix(_transactionType);
            // Goes through the validating setter, so a stored numeric prefix is refused with an
            // error and the field keeps its initial empty string.
            InvoicePrefix = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowReceiptNumber", "invoicePrefix", invoicePrefixDefault);
            InvoicePostfix = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowReceiptNumber", "InvoicePostfix", "");
            var counterStartValue = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowReceiptNumber", "invoiceCounterStart", "1");
            // An empty attribute skips the assignment and leaves 0; non-numeric text makes
            // Convert.ToInt32 throw out of the constructor.
            if (!string.IsNullOrEmpty(counterStartValue))
            {
                InvoiceCounterStart = Convert.ToInt32(counterStartValue);
            }
            var invoiceNumberPaddingValue = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowReceiptNumber", "invoiceNumberPadding", "4");
            if (!string.IsNullOrEmpty(invoiceNumberPaddingValue))
            {
                InvoiceNumberPadding = Convert.ToInt32(invoiceNumberPaddingValue);
            }
            // Both note prefixes are read for every type, defaulting to the common constants, but
            // saving writes only the one matching the transaction type.
            DebitNotePrefix = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "DebitNotePrefix", "value", Common.CommonInfo.DEBIT_NOTE_PREFIX);
            CreditNotePrefix = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "CreditNotePrefix", "value", Common.CommonInfo.CREDIT_NOTE_PREFIX);
            ShowPriceCategory = ReadeAttr(xmlNodeText, "ShowPriceCategory", false);
            ShowReceiptNumber = ReadeAttr(xmlNodeText, "ShowReceiptNumber", true);
            ShowDispatchFrom = ReadeAttr(xmlNodeText, "ShowDispatchFrom", false);
            ShowShippedToName = ReadeAttr(xmlNodeText, "ShowShippedToName", false);
            ShowShipToAddress = ReadeAttr(xmlNodeText, "ShowShippedToAddress", false);
            ShowReferenceNumber = ReadeAttr(xmlNodeText, "ShowReferenceNumber", false);
            ShowPartyName = ReadeAttr(xmlNodeText, "ShowPartyName", true);
            ShowComponentsOf = ReadeAttr(xmlNodeText, "ShowComponentsOf", false);
            ShowUnitOfManufacture = ReadeAttr(xmlNodeText, "ShowUnitOfManufacture", false);
            ShowPaymentType = ReadeAttr(xmlNodeText, "ShowPaymentType", true);
            ShowWorkOrderNumber = ReadeAttr(xmlNodeText, "ShowWorkOrderNumber", false);
            ShowDueDate = ReadeAttr(xmlNodeText, "ShowDueDate", false);
            ShowDueDate = ReadeAttr(xmlNodeText, "ShowDueDate", false);
            // Payment type default is Cash both when the attribute is missing and, below, when it
            // is stored empty.
            DefaultValueForPaymentType = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowPaymentType", "value",
                    InvoiceType.Cash.ToString());
            if (string.IsNullOrEmpty(DefaultValueForPaymentType))
            {
                DefaultValueForPaymentType = InvoiceType.Cash.ToString();
            }

            // Same discount-type handling as the grid read, on the same shared element.
            DefaultValueForDiscountType = _commonFuncDI.ReadeAttrAsStr(xmlNodeText, "ShowHeaderDiscount", "value",
                    DiscountTypeEnum.Percentage.ToString());
            if (string.IsNullOrEmpty(DefaultValueForDiscountType))
            {
                DefaultValueForDiscountType = DiscountTypeEnum.Percentage.ToString();
            }
            SelectDiscountType = DefaultValueForDiscountType;

            // Each label text lives in the "value" attribute of the element whose "visibility"
            // controls the same field, so one element carries both.
            ReferenceNumberText = ReadeAttr(xmlNodeText, "ShowReferenceNumber", "value", "Reference");
            WorkOrderNumberText = ReadeAttr(xmlNodeText, "ShowWorkOrderNumber", "value", "Work Order Number");
            VehicleNumberText = ReadeAttr(xmlNodeText, "ShowVehicleNumber", "value", "Vehicle Number");
            DispatchFromText = ReadeAttr(xmlNodeText, "ShowDispatchFrom", "value", "Dispatch From");

            ShipToNameText = ReadeAttr(xmlNodeText, "ShowShippedToName", "value", "Ship To");
            ShipToAddressText = ReadeAttr(xmlNodeText, "ShowShippedToAddress", "value", "Ship To Address");
            ShowHeaderDiscount = ReadeAttr(xmlNodeText, "ShowHeaderDiscount", false);
            // Uses the bool overload with attribute name "value", matching how the header save
            // writes this flag.
            ShowUseWeightForMultiplication = ReadeAttr(xmlNodeText, "ShowUseWeightForMultiplication", false, "value");
            // Runs last so web numbering wins: a file prefix of "INV" with a web prefix of "SAL"
            // ends as "SAL", and a null web prefix ends as "".
            ReadSettingForMultiUser();
        }

        /// <summary>
        /// Overlays numbering and cess labels from the web transaction setting, only when the web
        /// database is in use and a record exists for this company and transaction type.
        /// </summary>
        private void ReadSettingForMultiUser()
        {
            if (!BusinessLayer.CommonBusniess.useWebDatabase)
            {
                return;
            }
            var companyId = _commonFuncDI.GetSelectedCompanyId();
            // The company id comes from _commonFuncDI here, while AddTransactionSetting uses
            // Common.CommonInfo.SelectedCompanyId.
            var transactionData = _manageTransactionSetting.GetTransactionSetting(_commonFuncDI.GetSelectedCompanyId(), _transactionType, null);
            if (transactionData == null)
            {
                return;
            }
            // Null web values become empty strings, which also pass prefix validation.
            InvoicePrefix = transactionData.InvoicePrefix == null ? "" : transactionData.InvoicePrefix;
            InvoicePostfix = transactionData.InvoicePostfix == null ? "" : transactionData.InvoicePostfix;
            // Counter start and padding are copied even when zero, so a web record's 0 replaces
            // the file value.
            InvoiceCounterStart = transactionData.InvoiceCounterStart;
            InvoiceNumberPadding = transactionData.InvoiceNumberPadding;
            // Labels are replaced only when the web value is non-empty, keeping the file or
            // default text otherwise.
            if(!string.IsNullOrEmpty(transactionData.CESS1_Text))
            {
                CESS1Text = transactionData.CESS1_Text;
            }
            if (!string.IsNullOrEmpty(transactionData.CESS2_Text))
            {
                CESS2Text = transactionData.CESS2_Text;
            }
        }

        /// <summary>
        /// Returns the default only when the parent node is null or the named child is missing. If
        /// the child exists it returns the attribute parsed as a boolean, or false when the
        /// attribute is absent. Example: a ShowFree element with visibility="False" gives false,
        /// and no ShowFree element with default true gives true.
        /// </summary>
        private bool ReadeAttr(XmlNode xnProductEdit, string name,
                    bool defaultValue = true, string attributeName = "visibility")
        {
            var xnRateVisibility = xnProductEdit?.SelectSingleNode(name);
            if (xnRateVisibility == null)
            {
                return defaultValue;
            }
            var atTrn = false;
            // Convert.ToBoolean accepts "True" or "false" in any case; any other text throws
            // FormatException to the caller.
            if (xnRateVisibility.Attributes[attributeName] != null) atTrn = Convert.ToBoolean(xnRateVisibility.Attributes[attributeName].Value);
            return atTrn;
        }

        /// <summary>
        /// String form: returns the default's text when the node, the child or the attribute is
        /// missing, otherwise the attribute's raw text. A bool default false comes back as "False".
        /// </summary>
        private string ReadeAttr(XmlNode xnProductEdit, string name,
                    string attributeName, object defaultValue)
        {
            var xnRateVisibility = xnProductEdit?.SelectSingleNode(name);
            if (xnRateVisibility == null)
            {
                return defaultValue.ToString();
            }

            var atTrn = "";
            if (xnRateVisibility.Attributes[attributeName] != null)
            {
                atTrn = xnRateVisibility.Attributes[attributeName].Value.ToString();
            }
            else
            {
                return defaultValue.ToString();
            }
            return atTrn;
        }

        /// <summary>
        /// Writes the grid section into the XML file, creating the file content and the transaction
        /// element if needed, then pushes visibility into the JSON column list. Because the loaded
        /// document is saved whole, other transactions' sections and this section's header and
        /// footer attributes are kept.
        /// </summary>
        private void SetVisibilityForGrid()
        {
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            XmlDocument xDocRateVisibility = null;
            xDocRateVisibility = new XmlDocument();
            if (!File.Exists(fileName))
            {
                // Seeds an empty root so DocumentElement is non-null when the transaction element
                // is appended below.
                xDocRateVisibility.LoadXml("<Document></Document>");
            }
            else
            {
                xDocRateVisibility.Load(fileName);
            }
            XmlNode xnProductEdit = null;
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            // The descendant XPath finds an existing element anywhere; a new one is created
            // directly under the root.
            xnProductEdit = xDocRateVisibility.SelectSingleNode("//" + nName);
            if (xnProductEdit == null)
            {
                xnProductEdit = xDocRateVisibility.CreateElement(nName);
                xDocRateVisibility.DocumentElement.AppendChild(xnProductEdit);
            }

            // The local SetAttributeValue always writes "visibility"; the _commonFuncDI calls
            // without a fourth argument rely on that helper's own default attribute.
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowBatchNumber", _showBatch.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "Unit", _showUnit.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowPacking", _showPacking.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowFree", _showFree.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDiscount", _showDiscount.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowGstTaxSlabColumn", _showGstTaxSlabcolumn.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowGstPerItem", _showGstPerItem.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "Rate", _showRate.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowAmount", _showAmount.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowAmountWithTax", _showAmountWithTax.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowProductCode", _showProductCode.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowExpiryDate", _showExpiry.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowMFGDate", _showMFGDateColumn.ToString());
            // IMPORTANT :UseLastSoldPrice IS NEEDED WHILE EDIT INVOICE
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "UseLastSoldPrice", (_useLastSoldPrice ?? false).ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowAmountAfterDiscount", _showAmountAfterDiscount.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowNetRate", _showNetRateColumn.ToString());
            // These calls write extra attributes onto elements that also hold visibility, so the
            // quantity and amount elements each carry two values.
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowQuantity", _defaultValueForQuantity.ToString(), "DefaultValueForQuantity");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowAmount", _defaultValueForDivideBy.ToString(), "Amount_Divide_By");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "DefaultValueForDecimalPlaces", _defaultValueForDecimalPlaces.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowMRP",
                                                _showMRPColumn.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowHsnCode", _showHSNCodeColumn.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowQuantity", _showQuantityColumn.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowWeight", _showWeightColumn.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "UseFirstProductDiscountForAll", _useFirstProductDiscountForAll.ToString(), "value");

            // ReadVisibilityForGrid sets _selectDiscountType, but if the settings file was missing
            // at load it is null and Percentage is written instead.
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowHeaderDiscount", _selectDiscountType ?? DiscountTypeEnum.Percentage.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "UseWeightForMultiplication", _useWeightForMultiplication.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowProductName", _isNameReadOnly.ToString(), "IsReadOnly");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowLastSoldPrice", _showLastSoldPrice.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowAveragePrice", _showAveragePurchasePrice.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowNonTaxableRate", _showNonTaxableRate.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowNonTaxableAmount", _showNonTaxableAmount.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, CommonLib.Constant.NEW_PRODUCT_WITH_TAX, _newProductWithTax.ToString(), "value");
            if (string.IsNullOrEmpty(DefaultValueForDiscountType))
            {
                DefaultValueForDiscountType = DiscountTypeEnum.Percentage.ToString();
            }

            // The XML save completes before the JSON update, so a later JSON failure does not undo
            // it.
            xDocRateVisibility.Save(fileName);

            UpdateGridAllColumnSetting();
        }

        /// <summary>
        /// Read gridsetting file for invoice transaction
        /// Save Visibility property in file for invoice grid columns
        /// </summary>
        private void UpdateGridAllColumnSetting()
        {
            // Each call rereads and rewrites the whole JSON file for one key, mapping the XML key
            // to a column name inside UpdateGridColumnSetting.
            UpdateGridColumnSetting("ShowPacking", ShowPacking);
            UpdateGridColumnSetting("ShowHsnCode", ShowHSNCodeColumn);
            UpdateGridColumnSetting("ShowProductCode", ShowProductCode);
            UpdateGridColumnSetting("ShowAmountWithTax", ShowAmountWithTax);
            UpdateGridColumnSetting("ShowHsnCode", ShowHSNCodeColumn);
            UpdateGridColumnSetting("ShowMRP", ShowMRPColumn);
            UpdateGridColumnSetting("ShowQuantity", ShowQuantityColumn);
            UpdateGridColumnSetting("ShowWeight", ShowWeightColumn);
            UpdateGridColumnSetting("Rate", ShowRate);
            UpdateGridColumnSetting("ShowGstTaxSlabColumn", ShowGstTaxSlabcolumn);
            UpdateGridColumnSetting("ShowGstPerItem", ShowGstPerItem);
            UpdateGridColumnSetting("ShowAmount", ShowAmount);
            UpdateGridColumnSetting("ShowFree", ShowFree);
            // Only Amount gives the header "Discount"; Percentage, or any other text, gives
            // "Discount%".
            if (SelectDiscountType == DiscountTypeEnum.Amount.ToString())
            {
                UpdateGridColumnSetting("ShowDiscount", ShowDiscount, "Discount");
            }
            else
            {
                UpdateGridColumnSetting("ShowDiscount", ShowDiscount, "Discount%");
            }
            UpdateGridColumnSetting("ShowExpiryDate", ShowExpiry);
            UpdateGridColumnSetting("ShowNetRate", ShowNetRateColumn);
            UpdateGridColumnSetting("ShowMFGDate", ShowMFGDateColumn);
            UpdateGridColumnSetting("Unit", ShowUnit);
            UpdateGridColumnSetting("ShowBatchNumber", ShowBatch);
            UpdateGridColumnSetting("ShowNonTaxableRate", ShowNonTaxableRate);
            UpdateGridColumnSetting("ShowNonTaxableAmount", ShowNonTaxableAmount);
            // The grid window has to be reopened to pick up the rewritten JSON.
            NotificationProvider.Info(Common.CommonInfo.Caption, "Please reopen this window to see the changes.");
        }


        /// <summary>
        /// Update settings file for transaction
        /// </summary>
        /// <param name="orignalCoulmnNameParam"></param>
        /// <param name="isVisible"></param>
        /// <param name="newName"></param>
        private void UpdateGridColumnSetting(string orignalCoulmnNameParam, bool isVisible, string newName = null)
        {
            //Read file
            var fileName = CommonFunc.GetSettingFilePath(Common.CommonInfo.SystemFilePath, _transactionType);
            // A missing JSON column file means no column update at all for this key.
            if (!File.Exists(fileName))
            {
                return;
            }
            var jsonString = File.ReadAllText(fileName);
            if (jsonString == null)
            {
                return;
            }
            // Deserialize
            try
            {
                // Setting keys map to column names by dropping "Show", then "Column" and
                // "PerItem": "ShowGstTaxSlabColumn" becomes "GstTaxSlab" and "ShowGstPerItem"
                // becomes "Gst".
                var orignalCoulmnName = orignalCoulmnNameParam.Replace("Show", "");
                var config = JsonConvert.DeserializeObject<List<ColumnSetting>>(jsonString);
                // "Rate" has no "Show" prefix, so it is matched on the raw key and mapped to the
                // grid's "Price" column.
                if (orignalCoulmnNameParam == "Rate")
                {
                    orignalCoulmnName = "Price";
                }
                // Only the exact "Amount" maps to "SumPrice"; "ShowAmountWithTax" stays
                // "AmountWithTax".
                if (orignalCoulmnName == "Amount")
                {
                    orignalCoulmnName = "SumPrice";
                }
                // "ShowNetRate" becomes "NetRate" and is mapped to "N.Rate".
                if (orignalCoulmnName == "NetRate")
                {
                    orignalCoulmnName = "N.Rate";
                }
                if (orignalCoulmnName.Contains("Column"))
                {
                    orignalCoulmnName = orignalCoulmnName.Replace("Column", "");
                }

                if (orignalCoulmnName.Contains("PerItem"))
                {
                    orignalCoulmnName = orignalCoulmnName.Replace("PerItem", "");
                }

                // Comparison lowercases and removes spaces from the stored name but only
                // lowercases the candidate, so stored "Batch Number" matches "BatchNumber"; the
                // first match wins.
                var gridColumn = config.Where(x => x.OrigianalName.ToLower().Replace(" ", "") == orignalCoulmnName.ToLower()).FirstOrDefault();
                if (gridColumn == null)
                {
                    // Second attempt: "HsnCode" is shortened to "Hsn"; for any other name the same
                    // lookup simply runs again.
                    if(orignalCoulmnName.ToLower().Contains("hsn"))
                    {
                        orignalCoulmnName = orignalCoulmnName.Replace("Code", "");
                    }
                //try again with hsn removed
                gridColumn = config.Where(x => x.OrigianalName.ToLower().Replace(" ", "") == orignalCoulmnName.ToLower()).FirstOrDefault(); 
                }

                //try again with original name
                if (gridColumn == null)
                {
                    // Third attempt uses the full key, for example "showmrp", for columns named
                    // after the setting itself.
                    gridColumn = config.Where(x => x.OrigianalName.ToLower().Replace(" ", "") == orignalCoulmnNameParam.ToLower()).FirstOrDefault();
                }

                //Add column in setting
                if (gridColumn == null)
                {
                    // When no attempt matches, a column named with the mapped name is appended and
                    // looked up again, so an unknown key still gets an entry.
                    AddColumn(config, orignalCoulmnName, isVisible);
                    gridColumn = config.Where(x => x.OrigianalName.ToLower().Replace(" ", "").Equals(orignalCoulmnName.ToLower())).FirstOrDefault();
                    if(gridColumn == null)
                    {
                        return;
                    }
                }

                // A new display name is applied only for the discount column; the stored original
                // name stays as the lookup key.
                if (!string.IsNullOrEmpty(newName))
                {
                    gridColumn.Name = newName;
                }
                gridColumn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                //write file
                var updatedJsonString = JsonConvert.SerializeObject(config);
                File.WriteAllText(fileName, updatedJsonString);
            }
            catch (Exception)
            {

            }           
        }

        /// <summary>
        /// Appends a column whose display and original names are both the mapped name, width 50 in
        /// Auto mode. DisplayIndex is the visible-column count minus 2, so 10 visible columns give
        /// index 8.
        /// </summary>
        private void AddColumn(List<ColumnSetting> settings, string orignalCoulmnName, bool isVisible)
        {
            settings.Add(new ColumnSetting()
            {
                Name = orignalCoulmnName,
                OrigianalName = orignalCoulmnName,
                DisplayIndex = settings.Where(x => x.Visibility == Visibility.Visible).ToList().Count - 2,
                Width = 50,
                WidthUnitType = DataGridLengthUnitType.Auto,
                Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed
            });
        }

        /// <summary>
        /// Writes the footer section with the same load, find-or-create and save steps as the grid
        /// save, then creates or updates the web record with no template.
        /// </summary>
        private void SetVisibilityForFooter()
        {
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            XmlDocument xDocRateVisibility = null;
            xDocRateVisibility = new XmlDocument();
            if (!File.Exists(fileName))
            {
                xDocRateVisibility.LoadXml("<Document></Document>");
            }
            else
            {
                xDocRateVisibility.Load(fileName);
            }
            XmlNode xnProductEdit = null;
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            xnProductEdit = xDocRateVisibility.SelectSingleNode("//" + nName);
            if (xnProductEdit == null)
            {
                xnProductEdit = xDocRateVisibility.CreateElement(nName);
                xDocRateVisibility.DocumentElement.AppendChild(xnProductEdit);
            }

            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowFooter", _showFooter.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowTotalDiscount", _showTotalDiscount.ToString());

            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowAdCess", _showAdCess.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowCess1", _showCESS1.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "CESS1_Text", _cess1Text.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowCess3", _showCESS3.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "CESS3_Text", _cess3Text.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ADCESS_Text", _adCessText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "CESS2_Text", _cess2Text.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "Insurance_Text", _insuranceText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowCess2", _showCESS2.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowInsurance", _showInsurance.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDescription", _showDescription.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "RoundOffTotal", _roundOffTotal.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDocument", _showDocument.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowBottomAD", _showBottomAD.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowSecondPayment", _showSecondPayment.ToString());
            // A null description is written as an empty string.
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "DescriptionText", _descriptionText ?? "", "value");
            xDocRateVisibility.Save(fileName);
            // Passing null keeps the web record's existing template when it is updated.
            AddTransactionSetting(null);
        }

        /// <summary>
        /// Footer description label, read from the "value" attribute of DescriptionText with
        /// default "Desciption".
        /// </summary>
        public string DescriptionText { get { return _descriptionText; } set { SetProperty(ref _descriptionText, value); } }
        private string _descriptionText;

        /// <summary>
        /// Set only in header mode from the transaction type, presumably controlling which note
        /// prefix field is shown.
        /// </summary>
        public bool ShowDebitNote { get { return _showDebitNote; } set { SetProperty(ref _showDebitNote, value); } }
        private bool _showDebitNote;
        public bool ShowCreditNote { get { return _showCreditNote; } set { SetProperty(ref _showCreditNote, value); } }
        private bool _showCreditNote;

        /// <summary>
        /// Writes the header section, including numbering attributes on ShowReceiptNumber and label
        /// texts in "value" attributes, then creates or updates the web record with the template
        /// read from the same document.
        /// </summary>
        private void SetVisibilityForHeader()
        {
            var fileName = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            XmlDocument xDocRateVisibility = null;
            xDocRateVisibility = new XmlDocument();
            if (!File.Exists(fileName))
            {
                xDocRateVisibility.LoadXml("<Document></Document>");
            }
            else
            {
                xDocRateVisibility.Load(fileName);
            }
            XmlNode xnProductEdit = null;
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            xnProductEdit = xDocRateVisibility.SelectSingleNode("//" + nName);
            if (xnProductEdit == null)
            {
                xnProductEdit = xDocRateVisibility.CreateElement(nName);
                xDocRateVisibility.DocumentElement.AppendChild(xnProductEdit);
            }
            // The four local calls write "visibility"; the rest rely on the _commonFuncDI helper
            // and an explicit attribute name where one is given.
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowGsttext", _showBillWithGST.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "DefaultValueForBillWithGst", _defaultValueForBillWithGst.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "EWayBill", _showEWayBillNumber.ToString());
            SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDescription", _showDescription.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowTransporter", _showTransporter.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowVehicleNumber", _showVehicleNumber.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowPriceCategory", _showPriceCategory.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReceiptNumber", _showReceiptNumber.ToString());
            // Numbering values all go on the ShowReceiptNumber element, matching the attributes
            // the header read takes them from.
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReceiptNumber", _invoicePrefix.ToString(), "invoicePrefix");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReceiptNumber", _invoicePostfix?.ToString(), "InvoicePostfix");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReceiptNumber",
                                                _invoiceCounterStart.ToString(), "invoiceCounterStart");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReceiptNumber",
                                                _invoiceNumberPadding.ToString(), "invoiceNumberPadding");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReceiptNumber",
                                                _isPrefixSameForGSTNonGSTInvoice.ToString(), "isPrefixSameForGSTNonGSTInvoice");

            // Only the prefix matching this transaction type is written, so the other note prefix
            // in the file is left unchanged.
            if (_transactionType == TransactionType.DebitNote)
            {
                _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "DebitNotePrefix", _debitNotePrefix.ToString(), "value");
            }

            if (_transactionType == TransactionType.CreditNote)
            {
                _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "CreditNotePrefix", _creditNotePrefix.ToString(), "value");
            }

            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "InvoicePostfix", _showAmountAfterDiscount.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDispatchFrom", _showDispatchFrom.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowShippedToName", _showShippedToName.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowShippedToAddress", _showShipToAddress.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReferenceNumber", _showReferenceNumber.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowPartyName", _showPartyName.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowComponentsOf", _showComponentsOf.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowUnitOfManufacture", _showUnitOfManufacture.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowPaymentType", _showPaymentType.ToString());
            // The default payment type sits in the "value" attribute beside the ShowPaymentType
            // visibility.
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowPaymentType", _defaultValueForPaymentType, "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowHeaderDiscount", _showHeaderDiscount.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowWorkOrderNumber", _showWorkOrderNumber.ToString());
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDueDate", _showDueDate.ToString());
            // Label texts go in "value" attributes of the elements whose visibility was written
            // above.
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowReferenceNumber", _referenceNumberText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowWorkOrderNumber", _workOrderNumberText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowVehicleNumber", _vehicleNumberNumberText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowTransporter", _transporterText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowShippedToName", _shipToNameText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowDispatchFrom", _dispatchFromText.ToString(), "value");
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowShippedToAddress", _shipToAddressText.ToString(), "value");
            
            _commonFuncDI.SetAttributeValue(xDocRateVisibility, xnProductEdit, "ShowUseWeightForMultiplication", _showUseWeightForMultiplication.ToString(), "value");
            xDocRateVisibility.Save(fileName);

            // The template is read from the document just saved, so it reflects that file's
            // current template setting.
            var templateName = GetTemplateName(xDocRateVisibility);
            AddTransactionSetting(templateName);
        }

        /// <summary>
        /// Picks the template name for the web record: the stored "value" of this transaction's
        /// template-folder element, or "Medical-2" for a medical store type and "Other-2" otherwise
        /// when nothing is stored.
        /// </summary>
        private string GetTemplateName(XmlDocument xdDoc)
        {
            var templateName = "Other-2";
            // The store type is held as text, so it is compared to the enum's description string.
            if (Common.CommonInfo.StoreType == CommonLib.CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
            {
                templateName = "Medical-2";
            }
            var nName = _commonFuncDI.GetNodeName(_transactionType, false);
            var xnProductEdit = xdDoc.SelectSingleNode("//" + nName);
            var templateFolder = _commonFuncDI.GetTemplateFolderName(_transactionType);
            return _commonFuncDI.ReadeAttrAsStr(xnProductEdit, templateFolder, "value", templateName);
        }

        /// <summary>
        /// Sends numbering, template and cess labels to the web transaction setting, only when the
        /// web database is in use. A missing record, or one whose Id is Guid.Empty, leads to a
        /// create; otherwise the record is updated.
        /// </summary>
        private void AddTransactionSetting(string templateName)
        {
            try
            {
                if (!BusinessLayer.CommonBusniess.useWebDatabase)
                {
                    return;
                }
                var transactionData = _manageTransactionSetting.GetTransactionSetting(Common.CommonInfo.SelectedCompanyId, _transactionType, null);
                if (transactionData == null || transactionData.Id == Guid.Empty)
                {
                    // transactionData may be null on this branch, so a new record is built then.
                    var data = transactionData == null ? new TransactionSettingPost() : _commonFuncDI.Map<TransactionSettingPost>(transactionData);
                    data.ClientId = Common.CommonInfo.ClientId;
                    data.CompanyId = Common.CommonInfo.SelectedCompanyId;
                    data.InvoiceCounterStart = _invoiceCounterStart;
                    data.InvoiceNumberPadding = _invoiceNumberPadding;
                    data.InvoicePostfix = _invoicePostfix;
                    data.InvoicePrefix = _invoicePrefix;
                    // A null template keeps the fetched record's template, and stays null when
                    // there was no record.
                    data.Template = templateName == null ? transactionData?.Template : templateName;
                    data.TransactionType = _transactionType;
                    data.CESS1_Text = _cess1Text;
                    data.CESS2_Text = _cess2Text;
                    if (transactionData != null) transactionData.ShowVehicleNumber = _showVehicleNumber;
                    _manageTransactionSetting.AddTransactionSetting(data);
                }
                else
                {
                    // The update starts from a mapped copy of the fetched record, so fields not
                    // set below keep their server values.
                    var data = _commonFuncDI.Map<TransactionSettingUpdate>(transactionData);
                    data.Id = data.Id;
                    data.ClientId = Common.CommonInfo.ClientId;
                    data.CompanyId = Common.CommonInfo.SelectedCompanyId;
                    data.InvoiceCounterStart = _invoiceCounterStart;
                    data.InvoiceNumberPadding = _invoiceNumberPadding;
                    data.InvoicePostfix = _invoicePostfix;
                    data.InvoicePrefix = _invoicePrefix;
                    // A null template keeps the record's current template.
                    data.Template = templateName == null ? transactionData.Template : templateName;
                    data.TransactionType = _transactionType;
                    data.CESS1_Text = _cess1Text;
                    data.CESS2_Text = _cess2Text;
                    transactionData.ShowVehicleNumber = _showVehicleNumber;
                    _manageTransactionSetting.UpdateTransactionSetting(data);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged by message only; the XML file has already been saved, so
                // local and web settings can differ afterwards.
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Finds the named child of the transaction element with a relative XPath, creates it if
        /// missing, and always writes the value to its "visibility" attribute.
        /// </summary>
        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnTransactionEdit, string nodeName, string attributeValue)
        {
            var xnTransactionAttribute = xnTransactionEdit.SelectSingleNode(nodeName);
            if (xnTransactionAttribute == null)
            {
                xnTransactionAttribute = xdDoc.CreateElement(nodeName);
                xnTransactionEdit.AppendChild(xnTransactionAttribute);
            }
            ((XmlElement)xnTransactionAttribute).SetAttribute("visibility", attributeValue);
        }

        #region Save cancel
        /// <summary>
        /// All closes, after save or otherwise, go through CloseFinally.
        /// </summary>
        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// Restores SettingVisibility, closes the window directly when one is passed, otherwise
        /// sets CloseWindowFlag, and then raises the save event in either case.
        /// </summary>
        private bool CloseFinally(object parameter)
        {

            SettingVisibility = Visibility.Visible;
            if (parameter is not null && parameter is Window)
            {
                ((Window)parameter).Close();
            }
            else
            {
                CloseWindowFlag = true;
            }
            TriggerSaveEvent();
            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                // The parameter is cast to Window, so any other non-null object throws; the dialog
                // result is not acted on and the method always returns true.
                var window = (Window)parameter;
                CommonAldavel.TopMostWindow(window);
               var value = window.ShowDialog();
            }
            return true;
        }
        /// <summary>
        /// Writes the settings for the one mode chosen at construction, then closes. Header is
        /// checked first, so if several flags were true only the header save would run.
        /// </summary>
        protected override bool Save(object parameter)
        {
            try
            {
                UiServices.SetBusyState();
                if (_showHeaderSetting)
                {
                    SetVisibilityForHeader();
                }
                else if (_showGridSetting)
                {
                    SetVisibilityForGrid();
                }
                else if (_showFooterSetting)
                {
                    SetVisibilityForFooter();
                }
                // Close runs only after the write succeeds; an exception skips it.
                Close(parameter);
                return true;
            }
            catch (Exception ex)
            {
                // On failure the stack trace is logged, false is returned and the dialog stays
                // open; JSON column errors are handled inside UpdateGridColumnSetting and never
                // reach here.
                log.Error(ex.StackTrace);
                return false;
            }
        }
        #endregion Save cancel

        /// <summary>
        /// Refuses a value only when the whole string parses as a decimal in the current culture:
        /// "100" and "1.5" are refused, "A100" and "1A" are accepted, and empty or null values
        /// pass. Being marked Obsolete, every use here raises a compiler warning.
        /// </summary>
        [Obsolete("Use function defined in CommonFunc.cs")]
        private bool PrefixValidation(string value, string name)
        {
            if (decimal.TryParse(value, out _))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, name + " can't be start with a number.");
                return false;
            }
            return true;
        }
    }
}
