/*
 * Works out receipt numbers for each kind of transaction and holds the bindable header, GST,
 * discount, payment and shipping properties of the transaction editor. GenerateReceiptNumber hands
 * off to one generator per type. Each generator takes the next number after the stored maximum for
 * an unsaved record, keeps the saved number for an existing one, and records the type in
 * _transactionTypes. Property setters copy edits into Item.Head and mark the form edited through
 * SetIsEditedValue. They also rerun totals through OnCollectionChanged or switch GST columns
 * through ActionOnGSTChanged. Changing GST inclusion on a sale or purchase regenerates the receipt
 * number on a background task.
 */
using Autofac;
using BusinessLayer;
using CommonLib;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using EntityLayer;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Aldavel.Model;
using Aldavel.Utility;
using Aldavel.ViewModel.Tables.Edit;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Forms.VisualStyles;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
    {
        #region Fields

        /// <summary>
        /// Fixed key strings, one per transaction type; being readonly, each keeps its initialiser
        /// value for the life of the view model.
        /// </summary>
        private readonly string _receiptForSale = "Invoice_Number_For_Sale";
        private readonly string _receiptForSaleReturn = "Receipt_Number_For_Sale_Return";
        private readonly string _receiptForQuotation = "Receipt_Number_For_Quotation";
        private readonly string _receiptForPurchase = "Receipt_Number_For_Purchase";
        private readonly string _receiptForPurchaseReturn = "Receipt_Number_For_Purchase_Return";
        private readonly string _receiptForDebitNote = "DebitNote_Number_For_Debit_Note";
        private readonly string _receiptForCreditNote = "CreditNote_Number_For_Credit_Note";
        private readonly string _receiptForDeliveryChallan = "Receipt_Number_For_Delivery_Challan";
        private readonly string _receiptForWorkOrderEntry = "Receipt_Number_For_Work_Order_Entry";
        private readonly string _receiptForPurchaseOrder = "Receipt_Number_For_Purchase_Order";
        private readonly string _receiptForBillOfMaterial = "Receipt_Number_For_Bill_Of_Material";
        private string _receiptPrefix;

        private string _clientStateCode;
        /// <summary>
        /// Backing field of ShowColumnForPurchaseonly, which SelectPaymentMode reads to decide
        /// whether the phone number is shown.
        /// </summary>
        private Visibility _showColumnForPurchaseOnly;

        #endregion

        #region Commands

        #endregion

        /// <summary>
        /// Picks the generator for the current transaction type and returns its number, or null
        /// when no branch matches. Only the first test uses the transactionType argument; every
        /// later test reads Item.Head.TransactionType instead. So a non-Sale argument is routed by
        /// the header's type, not by the value passed in.
        /// </summary>
        private string GenerateReceiptNumber(CommonLib.TransactionType transactionType)
        {
            // This local shadows the _receiptNumber field that the generators write to; only the
            // returned value reaches the caller.
            string _receiptNumber = null;

            if (transactionType == CommonLib.TransactionType.Sale)
            {
                _receiptNumber = GenerateReceiptForSale();
            }
            else if (Item.Head.TransactionType == TransactionType.SaleReturn)
            {
                _receiptNumber = GenerateReceiptForSaleReturn();
            }
            else if (Item.Head.TransactionType == TransactionType.Quotation)
            {
                _receiptNumber = GenerateReceiptForQuotation();
            }
            else if (Item.Head.TransactionType == TransactionType.Purchase)
            {
                _receiptNumber = GenerateReceiptForPurchase();
            }
            else if (Item.Head.TransactionType == TransactionType.PurchaseReturn)
            {
                _receiptNumber = GenerateReceiptForPurchaseReturn();
            }
            else if (Item.Head.TransactionType == TransactionType.DebitNote)
            {
                _receiptNumber = GenerateReceiptForDebitNote();
            }
            else if (Item.Head.TransactionType == TransactionType.CreditNote)
            {
                _receiptNumber = GenerateReceiptForCreditNote();
            }
            else if (Item.Head.TransactionType == TransactionType.DeliveryChallan)
            {
                _receiptNumber = GenerateReceiptForDeliveryChallan();
            }
            else if (Item.Head.TransactionType == TransactionType.WorkOrderEntry)
            {
                _receiptNumber = GenerateReceiptForWorkOrderEntry();
            }
            else if (Item.Head.TransactionType == TransactionType.PurchaseOrder)
            {
                _receiptNumber = GenerateReceiptForPurchaseOrder();
            }
            else if (Item.Head.TransactionType == TransactionType.BillOfMaterial)
            {
                _receiptNumber = GenerateReceiptForBillOfMaterial();
            }


            return _receiptNumber;
        }

        public bool IsSalePurchase
        {
            get => _isSalePurchase;
            set => SetProperty(ref _isSalePurchase, value);
        }

        /// <summary>
        /// A record whose Id is null, empty or "0" is treated as unsaved and gets a fresh number
        /// from the stored maximum. Any other Id reuses Item.Head.ReceiptNumber so a saved document
        /// keeps its number. The same rule is repeated in every generator below.
        /// </summary>
        private string GenerateReceiptForSaleReturn()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxSaleReturnNumber();
                // The increment call receives the value _transactionTypes holds at this moment;
                // the assignment just below sets it to SaleReturn only after the number is built.
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(_transactionTypes, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            // Stored so that later steps, such as ReadSettingForMultiUser, look up settings for
            // this transaction type.
            _transactionTypes = CommonLib.TransactionType.SaleReturn;

            return _receiptNumber;
        }
        /// <summary>
        /// Runs only when the web database is in use. It loads the transaction setting for the
        /// selected company and for the type in _transactionTypes, so it depends on a generator
        /// having set that field first.
        /// </summary>
        private void ReadSettingForMultiUser()
        {
            if (!CommonBusniess.useWebDatabase) return;
            _commonFuncDI.GetSelectedCompanyId();

            var txnSetting = _manageTrasactionSetting.GetTransactionSetting
                (_commonFuncDI.GetSelectedCompanyId(), _transactionTypes);
            // With no setting stored, the global invoice prefix keeps whatever value it already
            // had.
            if (txnSetting == null) return;

            // A null prefix is stored as an empty string so later code that joins the prefix to a
            // number never sees null.
            Common.CommonInfo.INVOICE_PREFIX = txnSetting.InvoicePrefix != null ? txnSetting.InvoicePrefix : "";
        }

        private string GenerateReceiptForPurchaseReturn()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxPurchaseReturnNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(_transactionTypes, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.PurchaseReturn;

            return _receiptNumber;
        }

        private string GenerateReceiptForQuotation()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxQuotationNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(_transactionTypes, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.Quotation;

            return _receiptNumber;
        }

        private string GenerateReceiptForPurchase()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                // Purchases take the maximum bill number and use a purchase-specific increment
                // that takes no transaction type.
                var maxBillNumber = _manageTransactions.MaxBillNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumberForPurchase(maxBillNumber);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.Purchase;

            return _receiptNumber;

        }

        private string GenerateReceiptForDebitNote()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxDebitNoteNumber();
                // From debit notes onward the type is passed explicitly to the increment call
                // rather than read from _transactionTypes.
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(TransactionType.DebitNote, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.DebitNote;

            return _receiptNumber;
        }

        private string GenerateReceiptForCreditNote()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxCreditNoteNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(TransactionType.CreditNote, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.CreditNote;

            return _receiptNumber;
        }

        private string GenerateReceiptForDeliveryChallan()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxDeliveryChallanNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(TransactionType.DeliveryChallan, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.DeliveryChallan;

            return _receiptNumber;
        }
        private string GenerateReceiptForWorkOrderEntry()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                string num = _manageTransactions.MaxWorkOrderEntryNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(TransactionType.WorkOrderEntry, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.WorkOrderEntry;
            return _receiptNumber;
        }
        private string GenerateReceiptForPurchaseOrder()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {

                string num = _manageTransactions.MaxPurchaseOrderNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(TransactionType.PurchaseOrder, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.PurchaseOrder;
            return _receiptNumber;
        }

        private string GenerateReceiptForBillOfMaterial()
        {
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {

                string num = _manageTransactions.MaxBillOfMaterialNumber();
                _receiptNumber = CommonLib.CommonFunc.IncreamentReceiptNumber(TransactionType.BillOfMaterial, num);
            }
            else
            {
                _receiptNumber = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.BillOfMaterial;
            return _receiptNumber;
        }

        /// <summary>
        /// Starts at "0" but is always overwritten by one of the two branches before it is
        /// returned.
        /// </summary>
        private string GenerateReceiptForSale()
        {
            var receiptForSale = "0";
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                // The maximum is looked up separately for GST and non-GST invoices, and the
                // increment uses the same flag. This test compares with "Yes" case-sensitively,
                // whereas ActionOnGSTChanged upper-cases the value first, so "yes" counts as GST
                // there but not here.
                receiptForSale = _manageTransactions.MaxInvoiceNumber(GstIncluded == "Yes");
                receiptForSale = CommonLib.CommonFunc
                    .IncreamentReceiptNumberForSale(receiptForSale, GstIncluded == "Yes");
            }
            else
            {
                receiptForSale = Item.Head.ReceiptNumber;
            }
            _transactionTypes = CommonLib.TransactionType.Sale;
            return receiptForSale;
        }

        /// <summary>
        /// Reruns the collection-changed handler only when the body still has non-blank rows after
        /// RemoveBlankFromTransactionBody. Any exception is logged by stack trace only, so quantity
        /// updates never throw to the caller.
        /// </summary>
        private void BindableList_OnUpdateQuantity()
        {
            try
            {
                var noOfItem = RemoveBlankFromTransactionBody().Count();
                // Zero real rows means there is nothing to recompute, so the handler is skipped.
                if (noOfItem == 0) return;
                OnCollectionChanged(null, null);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }


        #region Properties

        public List<string> PriceCategoryList
        {
            get => _priceCategoryList;
            set => SetProperty(ref _priceCategoryList, value);
        }

        public string PartyType
        {
            get => _partyType;
            set
            {
                SetProperty(ref _partyType, value);
                // Any change of party type marks the transaction as edited.
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// The value is stored before it is parsed. A null or unrecognised name makes Enum.Parse
        /// throw after storage, so the property holds text that no row received, and the error is
        /// only logged.
        /// </summary>
        public string SelectPriceCategory
        {
            get => _selectPriceCategory;
            set
            {
                try
                {
                    SetProperty(ref _selectPriceCategory, value);
                    var priceCategory = (PriceCategoryEnum)Enum.Parse(typeof(PriceCategoryEnum), value);
                    // Rows without a product name are skipped, so blank entry rows keep their own
                    // category.
                    TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName))
                        .ForEach(x => x.PriceCategory = priceCategory);
                    // Reached only when parsing succeeded, so a failed parse does not mark the
                    // form edited.
                    SetIsEditedValue(true);
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }

        public bool ShowPriceCategory
        {
            get => _showPriceCategory;
            set => SetProperty(ref _showPriceCategory, value);
        }

        public bool ShowReceiptNumber
        {
            get => _showReceiptNumber;
            set => SetProperty(ref _showReceiptNumber, value);
        }

        public bool ShowDispatchFrom
        {
            get => _showDispatchFrom;
            set => SetProperty(ref _showDispatchFrom, value);
        }

        public string DispatchFrom
        {
            get => _dispatchFrom;
            set
            {
                SetProperty(ref _dispatchFrom, value);
                // The party list is refilled from the dispatch text unless it was already filled
                // beforehand.
                if (!_partyListPreFilled) FillPartyList(_dispatchFrom);
            }
        }

        public string GstIncluded
        {
            get => _gstIncluded;
            set
            {
                try
                {
                    SetProperty(ref _gstIncluded, value);
                    // The value is stored before the GST display is updated, so handlers see the
                    // new GstIncluded when ActionOnGSTChanged runs.
                    ActionOnGSTChanged(value);

                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Switches the GST columns and party fields to match the GST choice, then may regenerate
        /// the receipt number. A null value throws at ToUpper, and that exception is caught and
        /// logged. Values other than "YES" and "NO" in any case change neither column set.
        /// </summary>
        private void ActionOnGSTChanged(string value)
        {
            try
            {

                // Runs before the early return, so choosing a partner hides the state field even
                // when an existing record is being edited.
                if (Item.Partner != null || SelectedPartner != null) ShowState = false;
                // An existing record that is already being edited keeps its stored GST layout;
                // only new records, or edits not yet started, are reset below.
                if (EditingStart && !_isNewRecord) return;

                if (value.ToUpper() == "YES")
                {

                    MarkNShowGST = true;
                    ShowGstPerItem = _showGSTPerItemXmlDefaultValue;
                    ShowGstTaxSlabColumn = _showGSTTaxSlabColumnDefaultValue;
                    // Decides between the combined GST column and the SGST/CGST pair by comparing
                    // the party's state code with the company's.
                    IsClientHasSameStateAsCompany(PartyStatecode);
                    // Cash sales always show the GST number and authentication fields. A selected
                    // partner hides them, because the partner record supplies those details. With
                    // no party name they are hidden, and a typed name shows them.
                    if (SelectPaymentMode == CommonLib.InvoiceType.Cash.ToString())
                    {
                        ShowGSTNumber = true;
                        ShowAuthentication = true;
                    }
                    else if (Item.Partner != null || SelectedPartner != null)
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
                    ShowGstTaxSlabColumn = false;
                    ShowGstPerItem = false;
                    GstVisibility = Visibility.Collapsed;
                    SgstVisibility = Visibility.Collapsed;
                    CgstVisibility = Visibility.Collapsed;
                    ShowGSTNumber = false;
                }

                // After an edit with the tax slab column on, GST marking and the state check are
                // applied again, including after the "NO" branch if the column was already
                // visible.
                if (EditedValue && ShowGstTaxSlabColumn)
                {
                    MarkNShowGST = true;
                    IsClientHasSameStateAsCompany(PartyStatecode);
                }

                IsSamePrefix();
                // Only sales and purchases have receipt numbers that depend on the GST flag, so
                // only they are regenerated here.
                if (Item.Head.TransactionType == TransactionType.Sale
                    || Item.Head.TransactionType == TransactionType.Purchase)
                {
                    // The task is not awaited: ReceiptNumber is set later from a thread-pool
                    // thread, and exceptions inside it are not seen by the catch below.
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

        ~EditTransactionViewModel()
        {
        }

        /// <summary>
        /// Reads the isPrefixSameForGSTNonGSTInvoice setting, defaulting to "true" when missing.
        /// Convert.ToBoolean throws FormatException if the stored text is not a boolean.
        /// </summary>
        private static bool IsSamePrefix()
        {
            return Convert.ToBoolean(CommonLib.CommonFunc.ReadAttribute("ShowReceiptNumber",
                "isPrefixSameForGSTNonGSTInvoice", "true"));
        }

        public List<string> GstList
        {
            get => _gstList;
            set => SetProperty(ref _gstList, value);
        }

        public List<string> DiscountTypeList
        {
            get => _discountTypeList;
            set => SetProperty(ref _discountTypeList, value);
        }

        public string SelectDiscountType
        {
            get => _selectDiscountType;
            set
            {
                try
                {
                    SetProperty(ref _selectDiscountType, value);
                    // A change of discount type recalculates the total discount and reruns the
                    // collection-changed handler.
                    ChangeTransactionBody();
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }

        public string SelectedHeaderDiscountType
        {
            get => _selectedHeaderDiscountType;
            set
            {
                try
                {
                    SetProperty(ref _selectedHeaderDiscountType, value);

                    // Only the Amount type gives the plain "Discount" label; any other value,
                    // including null, gives the percentage label.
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
        public bool ShowHeaderDiscountType
        {
            get => _showHeaderDiscountType;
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
        /// Recomputes TotalDiscount as the row discount sum plus the discount on the whole total.
        /// For example, rows discounting 10 and a total discount worth 5 give 15. When amounts are
        /// shown after discount, the row part is taken as 0, giving 5.
        /// </summary>
        private void ChangeTransactionBody()
        {
            try
            {
                GetDiscountSum(out var amount, out var discount);
                if (_showAmountAfterDiscount) discount = 0;
                // Unparsable or empty text leaves discountOnTotal at 0, so only the row discounts
                // count.
                decimal.TryParse(_discountOnTotal, out var discountOnTotal);
                TotalDiscount = discount + GetValueOfDiscountOnTotal(amount, discountOnTotal);
                // Passing nulls reruns the body-changed handler as if the collection had changed,
                // refreshing dependent totals.
                OnCollectionChanged(null, null);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        public bool IsDiscountReadOnly
        {
            get => _isDiscountReadOnly;
            set => SetProperty(ref _isDiscountReadOnly, value);
        }
        public int ShowColumnForMedicalOnly
        {
            get => _showColumnForMedicalOnly;
            set => SetProperty(ref _showColumnForMedicalOnly, value);
        }
        public Visibility ShowColumnForPurchaseonly
        {
            get => _showColumnForPurchaseOnly;
            set => SetProperty(ref _showColumnForPurchaseOnly, value);
        }
        public Visibility ShowColumnForSaleOnly
        {
            get => _showColumnForSaleOnly;
            set => SetProperty(ref _showColumnForSaleOnly, value);
        }

        public bool ShowFieldForSaleOnly
        {
            get => _showFieldForSaleOnly;
            set => SetProperty(ref _showFieldForSaleOnly, value);
        }

        public Visibility TotalNonTaxableAmountVisibility
        {
            get => _totalNonTaxableAmountVisibility;
            set => SetProperty(ref _totalNonTaxableAmountVisibility, value);
        }

        public bool ShowFiledForMedicalOnly
        {
            get => _showFieldForMedicalOnly;
            set => SetProperty(ref _showFieldForMedicalOnly, value);
        }

        public Visibility ShowProductList
        {
            get => _showProductList;
            set => SetProperty(ref _showProductList, value);
        }

        public DateTime InvoiceDate
        {
            get => _invoiceDate;
            set
            {
                SetProperty(ref _invoiceDate, value);
                SetIsEditedValue(true);
            }
        }

        public bool IsReceiptNumberReadOnly
        {
            get => _isReceiptNumberReadOnly;
            set => SetProperty(ref _isReceiptNumberReadOnly, value);
        }

        public string TotalPriceText
        {
            get => _totalPriceText;
            set => SetProperty(ref _totalPriceText, value);
        }

        /// <summary>
        /// Invalid text raises an alert but is still stored; discountOnDecimal from the failed
        /// check is used in the total. Null is stored as an empty string. The total discount is
        /// rebuilt from the row discounts plus GetValueOfDiscountOnTotal, then the body handler
        /// reruns.
        /// </summary>
        public string DiscountOnTotal
        {
            get => _discountOnTotal;
            set
            {
                try
                {
                    if (!CommonLib.CommonFunc.IsValidDecimal(value, out var discountOnDecimal))
                        NotificationProvider.Alert(nameof(DiscountOnTotal), "Please enter valid discount on total.");
                    if (string.IsNullOrEmpty(value)) value = "";
                    SetProperty(ref _discountOnTotal, value);
                    GetDiscountSum(out var bodyAmount, out var discount);
                    TotalDiscount = discount + GetValueOfDiscountOnTotal(bodyAmount, discountOnDecimal);
                    OnCollectionChanged(null, null);
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }

        public List<string> PaymentMode
        {
            get => _PaymentMode;
            set => SetProperty(ref _PaymentMode, value);
        }

        /// <summary>
        /// The party list is refilled when it was not pre-filled or the name really changed, but
        /// never for null. The party lookup runs only for non-empty names during an internal
        /// change. The first match sets ShippedToId and the address. A match without Id is ignored,
        /// and the empty error callback leaves both values as they were on failure.
        /// </summary>
        public string ShippedToName
        {
            get => _shippedToName;
            set
            {
                if (!_partyListPreFilled || _shippedToName != value)
                    if (value != null)
                        FillPartyList(value);
                SetProperty(ref _shippedToName, value);
                if (!string.IsNullOrEmpty(value) && _isInternalChange)
                    _managePartner.GetPartyByNameAsync(value).FireAndForget(result =>
                    {
                        var firstOrDefault = result.FirstOrDefault();
                        if (firstOrDefault?.Id == null) return;
                        Item.Head.ShippedToId = firstOrDefault.Id;
                        ShippedToAddress = firstOrDefault.Address;
                    }, error =>
                    {
                    });
            }
        }

        /// <summary>
        /// Storing a null party, or one with a null Value, stops after the assignment, so
        /// Item.Head.ShippedToId keeps its previous value. Otherwise the ID is set at once and the
        /// address follows asynchronously. It becomes null if no party comes back, and stays
        /// unchanged on error.
        /// </summary>
        public CustomList<string, string> SelectedShipperParty
        {
            get => _selectedShipperParty;
            set
            {
                SetProperty(ref _selectedShipperParty, value);
                if (_selectedShipperParty == null || _selectedShipperParty.Value == null) return;
                Item.Head.ShippedToId = _selectedShipperParty.Value;
                _managePartner.GetPartyByIdAsync(_selectedShipperParty.Value).FireAndForget(result =>
                {
                    ShippedToAddress = result.FirstOrDefault()?.Address;
                }, error =>
                {
                });
            }
        }

        public CustomList<string, string> SelectedDispatchParty
        {
            get => _selectedDispatchParty;
            set
            {
                SetProperty(ref _selectedDispatchParty, value);
                // A selection whose Value is null still overwrites DispatcherId with null; only a
                // null selection leaves it alone.
                if (_selectedDispatchParty != null) Item.Head.DispatcherId = _selectedDispatchParty.Value;
            }
        }

        public string ShippedToAddress
        {
            get => _shippedToAddress;
            set => SetProperty(ref _shippedToAddress, value);
        }

        public bool ShowShippedToName
        {
            get => _showShippedToName;
            set => SetProperty(ref _showShippedToName, value);
        }

        public bool ShowShippedToAddress
        {
            get => _showShippedToAddress;
            set => SetProperty(ref _showShippedToAddress, value);
        }

        public bool ShowUnit
        {
            get => _showUnit;
            set => SetProperty(ref _showUnit, value);
        }

        /// <summary>
        /// A partly paid invoice with _showMessage set shows an error and returns without storing
        /// the new mode. Without the flag it falls through and stores the mode while leaving the
        /// invoice type unchanged. Otherwise the text is matched to InvoiceType ignoring case. An
        /// unmatched value keeps the old type, and the Cash or Credit branch still runs for it.
        /// </summary>
        public string SelectPaymentMode
        {
            get => _selectPaymentMode;
            set
            {
                try
                {
                    if (Item.Head.TransactionStatus == TransactionStatus.Partial_Paid)
                    {
                        if (_showMessage)
                        {
                            NotificationProvider.Error(Common.CommonInfo.Caption,
                                "Invoice already partial paid. Can't be converted to Credt/Cash.Please make the payment from payment.");
                            return;
                        }
                    }
                    else
                    {
                        if (Enum.TryParse(typeof(InvoiceType), value, true, out var invoiceType))
                            Item.Head.InvoiceType = (InvoiceType)
                                Enum.Parse(typeof(InvoiceType), invoiceType.ToString());
                        if (Item.Head.InvoiceType == InvoiceType.Cash)
                        {
                            // Cash settles at once, so the status becomes Paid, and an empty party
                            // name is filled with "Cash".
                            Item.Head.TransactionStatus = TransactionStatus.Paid;
                            if (string.IsNullOrEmpty(PartyName)) PartyName = InvoiceType.Cash.ToString();
                            // The phone number is shown unless purchase-only columns are visible;
                            // the GST number follows whether GST is included.
                            ShowPhoneNumber = ShowColumnForPurchaseonly != Visibility.Visible;
                            ShowGSTNumber = GstIncluded == "Yes";
                        }
                        else if (Item.Head.InvoiceType == InvoiceType.Credit)
                        {
                            Item.Head.TransactionStatus = TransactionStatus.Unpaid;
                            ShowPhoneNumber = ShowColumnForPurchaseonly != Visibility.Visible;
                            ShowGSTNumber = GstIncluded == "Yes";
                            // The "Cash" placeholder name is cleared on switching to credit, so an
                            // unpaid invoice must name a real party.
                            if (PartyName == InvoiceType.Cash.ToString()) PartyName = "";
                        }
                    }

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
        /// Loads the company once and caches it in _companyInformation for later calls. If no
        /// company is found, visibility is left as is. Equal state codes show SGST and CGST and
        /// hide GST; different codes do the reverse. For example, company "27" with client "27"
        /// shows the SGST/CGST pair, and with client "29" shows GST.
        /// </summary>
        public void IsClientHasSameStateAsCompany(string clientStateCode)
        {
            var sCompanyId = _commonFuncDI.GetSelectedCompanyId();
            _companyInformation ??= _manageCompanyInformation.GetCompanyById(sCompanyId);
            if (_companyInformation == null) return;
            if (_companyInformation.StateCode == clientStateCode)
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
        public Visibility GstVisibility
        {
            get => _gstVisibility;
            set => SetProperty(ref _gstVisibility, value);
        }
        public Visibility CgstVisibility
        {
            get => _cgstVisibility;
            set => SetProperty(ref _cgstVisibility, value);
        }
        public Visibility CESSVisibility
        {
            get => _cessVisibility;
            set => SetProperty(ref _cessVisibility, value);
        }
        public Visibility SgstVisibility
        {
            get => _sgstVisibility;
            set => SetProperty(ref _sgstVisibility, value);
        }
        public decimal SGST
        {
            get => _sgst;
            set => SetProperty(ref _sgst, value);
        }

        public decimal CGST
        {
            get => _cgst;
            set => SetProperty(ref _cgst, value);
        }
        public decimal CESS
        {
            get => _CESS;
            set => SetProperty(ref _CESS, value);
        }
        public decimal GST
        {
            get => _gst;
            set => SetProperty(ref _gst, value);
        }

        /// <summary>
        /// Stores the partner, applies GST through AddGST and marks the form edited. It then stamps
        /// the partner's Id and the _useLastPrice flag on every body row, blank rows included.
        /// Clearing the partner leaves the rows' old PartnerId in place.
        /// </summary>
        public PartnerEntity SelectedPartner
        {
            get => _selectedPartner;
            set
            {
                try
                {
                    SetProperty(ref _selectedPartner, value);
                    AddGST();
                    SetIsEditedValue(true);
                    if (_selectedPartner != null)
                        TransactionBody.ForEach(x =>
                        {
                            x.PartnerId = _selectedPartner.Id;
                            x.UseLastPrice = _useLastPrice;
                        });
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Also copied into Item.Head, so the header that is saved matches the bound value; the
        /// next three properties follow the same pattern.
        /// </summary>
        public string InvoiceNumber
        {
            get => _invoiceNumber;
            set
            {
                SetProperty(ref _invoiceNumber, value);
                Item.Head.InvoiceNumber = value;
                SetIsEditedValue(true);
            }
        }

        public string VehicleNumber
        {
            get => _vehicleNumber;
            set
            {
                SetProperty(ref _vehicleNumber, value);
                Item.Head.VehicleNumber = value;
                SetIsEditedValue(true);
            }
        }

        public string EWayBillNumber
        {
            get => _eWayBillNumber;
            set
            {
                SetProperty(ref _eWayBillNumber, value);
                Item.Head.EWayBillNumber = value;
                SetIsEditedValue(true);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                SetProperty(ref _description, value);
                Item.Head.Description = value;
                SetIsEditedValue(true);
            }
        }

        public bool IsFocusGrid
        {
            get => _isFocusGrid;
            set => SetProperty(ref _isFocusGrid, value);
        }

        /// <summary>
        /// The getter creates an empty collection whenever the field is null, including after the
        /// setter was given null, so bindings never receive null.
        /// </summary>
        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody
        {
            get
            {
                if (_transactionBody == null) _transactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
                return _transactionBody;
            }
            set => SetProperty(ref _transactionBody, value);
        }
        /// <summary>
        /// The setter does not store the value itself; SelectBody decides what _selectedBody
        /// becomes, and exceptions from it are only logged.
        /// </summary>
        public BindableTransactionBodyListEntity SelectedBody
        {
            get => _selectedBody;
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

        public bool UseWeightForMultiplication
        {
            get => _useWeightForMultiplication;
            set => SetProperty(ref _useWeightForMultiplication, value);
        }

        #endregion



    }
}
