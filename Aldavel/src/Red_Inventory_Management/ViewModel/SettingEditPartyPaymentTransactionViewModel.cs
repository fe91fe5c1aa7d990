/*
 * Edits the payment-in or payment-out settings: which fields are visible, the default payment
 * type, the reference invoice mode, the account type, the description label, and the receipt
 * prefix, counter start and padding. The isPaymentIn flag given at construction picks the screen
 * title and the XML element, PartyPaymentEdit or PartyPaymentOutEdit, inside the store-type
 * settings file. The constructor sets defaults and calls ReadVisibility, which overlays values
 * from that element and then from the transaction setting returned by IManageTransactionSetting.
 * Save runs SetVisibility, which writes the element back to the file and then creates or updates
 * the transaction setting through AddTransactionSetting before closing the window.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml;
using Aldavel.Model;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The base receives null as its item, so no entity is edited here; all screen state lives in
    /// the fields of this class.
    /// </summary>
    public class SettingEditPartyPaymentTransactionViewModel : EditItemModel<ProductListEntity>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Private Member

        // Business Logic Layer object for ICommonFunc Interface
        private ICommonFuncDI _commonFuncDI;

        /// <summary>
        /// Filled in the constructor with the names of the PaymentType enum values.
        /// </summary>
        private List<string> _paymentTypeList;

        /// <summary>
        /// Stays empty when no settings file exists, because ReadVisibility returns before any
        /// prefix is assigned.
        /// </summary>
        private string _paymentPrefix = "";
        /// <summary>
        /// Also serves as the fallback passed when ReadVisibility reads the DescriptionText value.
        /// </summary>
        private string _descriptionText = "Description";

        /// <summary>
        /// Used in ReadVisibility to fetch the current transaction setting, and in
        /// AddTransactionSetting to add or update it.
        /// </summary>
        private IManageTransactionSetting _manageTransactionSetting;
        /// <summary>
        /// Fixed for the life of the screen; it picks the XML element name and is passed to every
        /// transaction setting call.
        /// </summary>
        private bool _isPaymentIn;

        // for avance payment check box
        private bool _selAvancePaymentDiscount = true;

        #endregion
        /// <summary>
        /// Two label/value choices, "Show" paired with true and "Hide" with false, exposed through
        /// CustomListShowHide.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>
        {
            new CustomList<string, bool>("Show",true),
            new CustomList<string, bool>("Hide",false)
        };

        #region Public Property

        public List<string> PaymentTypeList
        {
            get { return this._paymentTypeList; }
            set { this.SetProperty(ref this._paymentTypeList, value, nameof(PaymentTypeList)); }
        }

        /// <summary>
        /// Two-item list, true then false, exposed through Bools.
        /// </summary>
        public List<bool> bools = new List<bool>()
        {
            true,
            false,
        };

        #endregion

        #region List

        /// <summary>
        /// The whole body runs in one try block: an exception is logged and the constructor still
        /// returns, leaving every step after the failing one undone.
        /// </summary>
        public SettingEditPartyPaymentTransactionViewModel(bool newRecord, string itemName,bool isPaymentIn,ICommonFuncDI commonFuncDI,
            IManageTransactionSetting manageTransactionSetting)
            : base(null, newRecord, itemName)
        {
            try
            {
                this._isPaymentIn = isPaymentIn;
                if (isPaymentIn)
                {
                    // The screen title follows the payment direction.
                    this.ScreenName = "Payment In Setting";
                }
                else
                {
                    this.ScreenName = "Payment Out Setting";
                }
                // ReadVisibility below uses both services and PaymentTypeList, so these
                // assignments must come before it.
                this._manageTransactionSetting = manageTransactionSetting;
                this._commonFuncDI = commonFuncDI;
                this.PaymentTypeList = CommonFunc.GetEnumValues(typeof(PaymentType));
                // The three reference invoice modes. The constructor starts on "None", while
                // ReadVisibility passes "Both" as its default.
                this.InvoiceNumberList = new List<string>() { "None", "InvoiceNumber", "Both" };

                // Medical stores start with the GST account type and all others with NonGST. The
                // field is set without notification, and ReadVisibility replaces it whenever the
                // settings file exists.
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    this._selAccountType = AccountType.GST.ToString();
                }
                else
                {
                    this._selAccountType = AccountType.NonGST.ToString();
                }

                // These start values are written to fields directly; ReadVisibility later sets
                // them through the properties.
                this._selectedInvoiceNumber = "None";
                this._selectedPaymentType = this.PaymentTypeList.FirstOrDefault();
                // Collapsed while this screen is open; CloseFinally sets it back to Visible.
                SettingVisibility = Visibility.Collapsed;
                // If loading the file throws, for example on malformed XML, the catch below skips
                // the role check and HasMinimizeButton, so IsAccountTypeVisible stays false.
                this.ReadVisibility();

                // Only the Admin role sees the account type selector.
                if (Common.CommonInfo.UserRole == RoleEnum.Admin)
                {
                    this.IsAccountTypeVisible = true;
                } 
                else
                {
                    this.IsAccountTypeVisible = false;
                }

                HasMinimizeButton = false;
            }
            catch (Exception ex)
            {
                // Only the message is logged; the exception is not rethrown, so the screen still
                // opens.
                log.Error(ex.Message + "EditProductMedicalViewModel construtor");
            }
        }

        // User Interface Properties
        public List<string> TransactionList
        {
            get { return this._transactionList; }
            set { this.SetProperty(ref this._transactionList, value, nameof(TransactionList)); }
        }

        public List<string> InvoiceNumberList
        {
            get { return this._invoiceNumberList; }
            set { this.SetProperty(ref this._invoiceNumberList, value, nameof(this.InvoiceNumberList)); }
        }

        public string SelectedInvoiceNumber
        {
            get { return this._selectedInvoiceNumber; }
            set { this.SetProperty(ref this._selectedInvoiceNumber, value, nameof(this.SelectedInvoiceNumber)); }
        }

        public string SelectedPaymentType
        {
            get { return this._selectedPaymentType; }
            set { this.SetProperty(ref this._selectedPaymentType, value, nameof(this.SelectedPaymentType)); }
        }

        /// <summary>
        /// Created on first read with "Sale" and "Purchase"; if it is later set to null, the next
        /// read builds the list again.
        /// </summary>
        public List<string> TransactionTypeList
        {
            get
            {
                if (this._transactionTypeList == null)
                {
                    this._transactionTypeList = new List<string>() { "Sale", "Purchase" };
                }
                return this._transactionTypeList;
            }
            set
            {
                this.SetProperty(ref this._transactionTypeList, value, nameof(this.TransactionTypeList));
            }
        }

        /// <summary>
        /// Set only by the role check in the constructor.
        /// </summary>
        public bool IsAccountTypeVisible
        {
            get { return this._isAccountTypeVisible; }
            set { this.SetProperty(ref this._isAccountTypeVisible, value, nameof(this.IsAccountTypeVisible)); }
        }

        public string SearchKeyword
        {
            get { return this._searchKeyword; }
            set { SetProperty(ref this._searchKeyword, value, nameof(SearchKeyword)); }
        }

        public List<string> RefReceiptNumClc
        {
            get
            {
                return this._refReceiptNumClc;
            }
            set { SetProperty(ref this._refReceiptNumClc, value, nameof(RefReceiptNumClc)); }
        }

        public List<CustomList<string,bool>> CustomListShowHide
        {
            get
            {
                return this._customListShowHide;
            }
            set
            {
                SetProperty(ref this._customListShowHide, value, nameof(CustomListShowHide));
            }
        }

        /// <summary>
        /// The value is checked by PrefixValidation before it is stored. On an error message, the
        /// old prefix is kept and an error notification is shown; this also applies to the prefixes
        /// ReadVisibility assigns.
        /// </summary>
        public string PaymentPrefix
        {
            get { return this._paymentPrefix; }
            set
            {
                string err = CommonFunc.PrefixValidation(value, "PaymentPrefix");
                if (string.IsNullOrEmpty(err))
                {
                    this.SetProperty(ref this._paymentPrefix, value, nameof(this.PaymentPrefix));
                }
                else
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, err);
                }
            }
        }

        public string DescriptionText
        {
            get { return this._descriptionText; }
            set { this.SetProperty(ref this._descriptionText, value, nameof(this.DescriptionText)); }
        }

        /// <summary>
        /// Loaded from the transaction setting, written to the file as counter attributes, and sent
        /// when an existing setting is updated.
        /// </summary>
        public int PaymentCounterStart
        {
            get { return this._paymentCounterStart; }
            set { this.SetProperty(ref this._paymentCounterStart, value, nameof(PaymentCounterStart)); }
        }

        public bool SelAvancePaymentDiscount
        {
            get { return this._selAvancePaymentDiscount; }
            set { SetProperty(ref this._selAvancePaymentDiscount, value, nameof(SelAvancePaymentDiscount)); }
        }

        /// <summary>
        /// Follows the same path as PaymentCounterStart: read from the server setting, saved to the
        /// file, sent on update.
        /// </summary>
        public int PaymentNumberPadding
        {
            get { return this._paymentNumberPadding; }
            set { this.SetProperty(ref this._paymentNumberPadding, value, nameof(PaymentNumberPadding)); }
        }

        private List<string> _transactionList;
        private List<string> _invoiceNumberList;
        private string _selectedInvoiceNumber;
        private string _selectedPaymentType;
        private List<string> _transactionTypeList;
        private bool _isAccountTypeVisible;
        private string _searchKeyword;
        private List<string> _refReceiptNumClc;
        private List<TransactionHeadListEntity> _transactionHeadList;
        private int _paymentCounterStart;
        private int _paymentNumberPadding;

        public List<bool> Bools
        {
            get { return this.bools; }
            set { this.SetProperty(ref this.bools, value, nameof(Bools)); }
        }

        /// <summary>
        /// These visibility fields start false and stay false when the settings file is missing,
        /// because ReadVisibility returns before assigning them.
        /// </summary>
        public bool _showReceiptNumber;
        public bool _showCheckInfo;
        public bool _showAccountTypeValueInSettingFile;
        private bool _showTransaction;
        private bool _showPaymentType;
        public bool _showPurchaseInvoiceNumber;
        public bool _showDescriptionText;
        public bool _showInvoiceNumber;

        // added for showing vehicle number
        private bool _showVehicleNumber;

        private List<string> _accountTypesClc;
        private string _selAccountType;

        public bool ShowReceiptNumber
        {
            get { return this._showReceiptNumber; }
            set { SetProperty(ref this._showReceiptNumber, value, nameof(this.ShowReceiptNumber)); }
        }

        public bool ShowCheckInfo
        {
            get { return this._showCheckInfo; }
            set { SetProperty(ref this._showCheckInfo, value, nameof(this.ShowCheckInfo)); }
        }

        /// <summary>
        /// Holds the visibility attribute of the ShowAccountType element; the account type itself
        /// is kept separately in _selAccountType.
        /// </summary>
        public bool ShowAccountTypeValueInSettingFile
        {
            get { return this._showAccountTypeValueInSettingFile; }
            set { SetProperty(ref this._showAccountTypeValueInSettingFile, value, nameof(this.ShowAccountTypeValueInSettingFile)); }
        }

        public bool ShowTransaction
        {
            get { return this._showTransaction; }
            set { SetProperty(ref this._showTransaction, value, nameof(this.ShowTransaction)); }
        }

        public bool ShowPaymentType
        {
            get { return this._showPaymentType; }
            set { this.SetProperty(ref this._showPaymentType, value, nameof(this.ShowPaymentType)); }
        }

        public bool ShowPurchaseInvoiceNumber
        {
            get { return this._showPurchaseInvoiceNumber; }
            set { this.SetProperty(ref this._showPurchaseInvoiceNumber, value, nameof(this.ShowPurchaseInvoiceNumber)); }
        }

        public bool ShowDescriptionText
        {
            get { return this._showDescriptionText; }
            set { this.SetProperty(ref this._showDescriptionText, value, nameof(this.ShowDescriptionText)); }
        }

        public bool ShowInvoiceNumber
        {
            get { return this._showInvoiceNumber; }
            set { this.SetProperty(ref this._showInvoiceNumber, value, nameof(this.ShowInvoiceNumber)); }
        }
        
        public bool ShowVehicleNumber
        {
            get { return this._showVehicleNumber; }
            set { this.SetProperty(ref this._showVehicleNumber, value, nameof(ShowVehicleNumber)); }
        }

        #endregion

        #region Function

        // reading Visibility from xml document
        // If file does not exists then all are visible
        private void ReadVisibility()
        {
            // Built the same way as in SetVisibility, so reading and saving use one file per store
            // type.
            string filePath = Common.CommonInfo.SystemFilePath + "//" + this._commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if (!File.Exists(filePath))
            {
                return;
            }
            XmlDocument? xdDoc = new XmlDocument();
            xdDoc.Load(filePath);
            // Payment in and payment out keep separate elements in the same file.
            string nodeName = "PartyPaymentEdit";
            if (!this._isPaymentIn)
            {
                nodeName = "PartyPaymentOutEdit";
            }
            // The "//" XPath matches the first such element anywhere in the file and gives null if
            // there is none; that result is passed to every read below.
            XmlNode xnPartyPaymentIn = xdDoc.SelectSingleNode("//" + nodeName);

            this.ShowReceiptNumber = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowReceiptNumber");
            this.ShowTransaction = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowTransaction");
            this.ShowPaymentType = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowPaymentType");
            this.ShowPurchaseInvoiceNumber = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowPurchaseInvoiceNumber");
            this.ShowDescriptionText = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowDescriptionText");

            // Newly Added
            this.ShowAccountTypeValueInSettingFile = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowAccountType", false);
            // The ShowAccountType element carries both a visibility flag and a "value" attribute
            // holding the account type name, with NonGST passed as the default.
            string accountTypeValue = this._commonFuncDI.ReadeAttrAsStr(xnPartyPaymentIn, "ShowAccountType", "value", AccountType.NonGST.ToString());
            // Replaces the constructor's store-type default whenever the settings file exists.
            this.SelAccountType = accountTypeValue;

            this.ShowInvoiceNumber = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowReferenceInvoiceNumber");
            // The reference invoice element holds its visibility and, in its value attribute, one
            // of the InvoiceNumberList modes.
            this.SelectedInvoiceNumber = this._commonFuncDI.ReadeAttrAsStr(xnPartyPaymentIn, "ShowReferenceInvoiceNumber", "value", "Both");
            // The payment type element likewise pairs visibility with the selected type, with the
            // first PaymentType name as the default.
            this.SelectedPaymentType = this._commonFuncDI.ReadeAttrAsStr(xnPartyPaymentIn, "ShowPaymentType", "value", this.PaymentTypeList.FirstOrDefault());

            this.ShowVehicleNumber = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowVehicleNumber", false);
            // Falls back to the current text, which is "Description" unless already changed.
            this.DescriptionText = this._commonFuncDI.ReadeAttrAsStr(xnPartyPaymentIn, "DescriptionText", "value", this._descriptionText);

            // Begin
            TransactionType transactionType = TransactionType.Sale;

            // Payment in starts from PAYMENT_IN_PREFIX and payment out from PAYMENT_OUT_PREFIX.
            string prefix = Common.CommonInfo.PAYMENT_IN_PREFIX;
            // The transaction type stays Sale for both directions; the two directions differ only
            // through the isPaymentIn argument.
            if (!this._isPaymentIn)
            {
                prefix = Common.CommonInfo.PAYMENT_OUT_PREFIX;
                transactionType = TransactionType.Sale;
            }
            // Goes through the validating setter, so a rejected prefix leaves the earlier value in
            // place.
            this.PaymentPrefix = prefix;

            // Looks the setting up by company, transaction type and direction. This runs only when
            // the settings file exists, so without a file the prefix, counter and padding stay "",
            // 0 and 0.
            var transactionSetting = this._manageTransactionSetting.GetTransactionSetting(this._commonFuncDI.GetSelectedCompanyId(), transactionType, isPaymentIn: this._isPaymentIn);
            if (transactionSetting != null)
            {
                // A null server prefix falls back to PAYMENT_IN_PREFIX; otherwise the server's
                // prefix replaces the one chosen above.
                prefix = transactionSetting.InvoicePrefix != null ? transactionSetting.InvoicePrefix : Common.CommonInfo.PAYMENT_IN_PREFIX;
                this.PaymentPrefix = prefix;
                // Counter start and padding are copied from the server setting as they are.
                this.PaymentCounterStart = transactionSetting.InvoiceCounterStart;
                this.PaymentNumberPadding = transactionSetting.InvoiceNumberPadding;
            }
            // End

            // For Avance payment-
            this.SelAvancePaymentDiscount = this._commonFuncDI.ReadeAttr(xnPartyPaymentIn, "ShowAdvancePaymentDiscount",false);
        }

        private bool ReadeAttr(XmlNode xnProductEdit, string name)
        {
            if (xnProductEdit == null)
            {
                return true;
            }

            XmlNode xnCheck = xnProductEdit.SelectSingleNode(name);
            if (xnCheck == null)
            {
                return true;
            }
            else
            {
                return Convert.ToBoolean(xnCheck.Attributes["visibility"].Value);
            }
        }

        // reading Visibility from xml document
        // If file does not exists then create an xml document with all attribute value as True - visible.
        private void SetVisibility()
        {
            // Loads the existing file, or an empty Document root when it is absent, so other
            // content in the file is carried over when it is saved back.
            string filePath = Common.CommonInfo.SystemFilePath + "//" + this._commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            XmlDocument? xdDoc = null;
            xdDoc = new XmlDocument();

            if (!File.Exists(filePath))
            {
                xdDoc.LoadXml("<Document></Document>");
            }
            else
            {
                xdDoc.Load(filePath);
            }

            // Writes to the same element that ReadVisibility reads for this direction.
            string nodeName = "PartyPaymentEdit";
            if (!this._isPaymentIn)
            {
                nodeName = "PartyPaymentOutEdit";
            }
            XmlNode xnPartyPaymentIn = xdDoc.SelectSingleNode("//" + nodeName);
            // A missing element is created under the root before any attributes are written into
            // it.
            if (xnPartyPaymentIn == null)
            {
                xnPartyPaymentIn = xdDoc.CreateElement(nodeName);
                xdDoc.DocumentElement.AppendChild(xnPartyPaymentIn);
            }

            // The local SetAttributeValue sets only the visibility attribute. The calls that
            // follow add more attributes to the same ShowReceiptNumber element.
            this.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._showReceiptNumber.ToString());
            // The prefix, counter start and padding are stored here under invoice* names and again
            // below under payment* names. With prefix "R", counter 1 and padding 4, the element
            // carries invoicePrefix="R" and paymentPrefix="R", and likewise for the other two
            // values.
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._paymentPrefix.ToString(),"invoicePrefix");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._paymentCounterStart.ToString(), "invoiceCounterStart");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._paymentNumberPadding.ToString(), "invoiceNumberPadding");
            this.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowDescriptionText", this._showDescriptionText.ToString());
            this.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowPaymentType", this._showPaymentType.ToString());
            this.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowPurchaseInvoiceNumber", this._showPurchaseInvoiceNumber.ToString());
            this.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowTransaction", this._showTransaction.ToString());

            // The account type element gets its visibility here and the selected type name as its
            // value on the next line.
            this.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowAccountType", this._showAccountTypeValueInSettingFile.ToString());
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowAccountType", _selAccountType, "value");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "DescriptionText", this._descriptionText, "value");
            // Here the attribute name is given explicitly as "visibility", in the same element
            // that also stores the chosen mode.
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReferenceInvoiceNumber", this._showInvoiceNumber.ToString(), "visibility");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReferenceInvoiceNumber", this._selectedInvoiceNumber, "value");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowPaymentType", this._selectedPaymentType,"value");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._paymentPrefix, "paymentPrefix");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._paymentCounterStart.ToString(), "paymentCounterStart");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowReceiptNumber", this._paymentNumberPadding.ToString(), "paymentNumberPadding");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowAdvancePaymentDiscount", this._selAvancePaymentDiscount.ToString(), "visibility");
            this._commonFuncDI.SetAttributeValue(xdDoc, xnPartyPaymentIn, "ShowVehicleNumber", this._showVehicleNumber.ToString());
            // The file is saved before the server call, so a failure in AddTransactionSetting,
            // which is only logged, leaves the file already written.
            xdDoc.Save(filePath);

            // Passes an empty template name and the Sale type, matching the type ReadVisibility
            // looks up.
            this.AddTransactionSetting("", TransactionType.Sale, this._paymentPrefix, this._isPaymentIn);
        }

        /// <summary>
        /// Creates the online transaction setting when none exists (null or empty Id), otherwise
        /// updates it. A new setting is sent with counter start 1 and padding 4; an update sends the
        /// counter start and padding shown on screen.
        /// </summary>
        private void AddTransactionSetting(string templateName, TransactionType transactionType, string prefix,
            bool isPaymentIn)
        {
            try
            {
                // Transaction setting is used only for web database
                if (!BusinessLayer.CommonBusniess.useWebDatabase)
                {
                    // Without the web database nothing is sent, and only the XML file holds these
                    // settings.
                    return;
                }

                // This lookup passes isPaymentIn, like the one in ReadVisibility.
                var transactionSetting = this._manageTransactionSetting.GetTransactionSetting(
                    Common.CommonInfo.SelectedCompanyId, transactionType, isPaymentIn: isPaymentIn);

                // A missing setting, or one whose Id is Guid.Empty, takes the create branch; any
                // other result is updated by its Id.
                if (transactionSetting == null || transactionSetting.Id == Guid.Empty)
                {
                    UnitOfWorkDemo.Core.Models.SaleSetting.TransactionSettingPost postTransactionSetting =
                            new UnitOfWorkDemo.Core.Models.SaleSetting.TransactionSettingPost()
                            {
                                ClientId = Common.CommonInfo.ClientId,
                                CompanyId = Common.CommonInfo.SelectedCompanyId,
                                InvoiceCounterStart = 1,
                                InvoiceNumberPadding = 4,
                                InvoicePostfix = "",
                                InvoicePrefix = prefix,
                                Template = templateName,
                                TransactionType = transactionType,
                                IsPaymentIn = isPaymentIn
                            };

                    // Sends the new setting, with the fixed counter start and padding, to the
                    // service.
                    this._manageTransactionSetting.AddTransactionSetting(postTransactionSetting);
                }
                else
                {
                    UnitOfWorkDemo.Core.Models.SaleSetting.TransactionSettingUpdate updateTransactionSetting =
                         new UnitOfWorkDemo.Core.Models.SaleSetting.TransactionSettingUpdate()
                         {
                             Id = transactionSetting.Id,
                             ClientId = Common.CommonInfo.ClientId,
                             CompanyId = Common.CommonInfo.SelectedCompanyId,
                             InvoiceCounterStart = this._paymentCounterStart,
                             InvoiceNumberPadding = this._paymentNumberPadding,
                             InvoicePostfix = "",
                             InvoicePrefix = prefix,
                             Template = templateName,
                             TransactionType = transactionType,
                             IsPaymentIn = isPaymentIn
                         };

                    // Sends the update carrying the on-screen counter start and padding.
                    this._manageTransactionSetting.UpdateTransactionSetting(updateTransactionSetting);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, so Save still goes on to close the window.
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Searches only the direct children of the given element, through the relative XPath, for
        /// a child named nodeName. It creates that child if missing, then sets its visibility
        /// attribute; for example "ShowTransaction" with "False" yields &lt;ShowTransaction
        /// visibility="False"/&gt;.
        /// </summary>
        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnProductEdit, string nodeName, string attributeValue)
        {
            XmlNode xn = xnProductEdit.SelectSingleNode(nodeName);
            if (xn == null)
            {
                xn = xdDoc.CreateElement(nodeName);
                xnProductEdit.AppendChild(xn);
            }

            ((XmlElement)xn).SetAttribute("visibility", attributeValue);
        }

        /// <summary>
        /// Any exception thrown while writing the file propagates out of SetVisibility, so Close is
        /// skipped and the window stays open.
        /// </summary>
        protected override bool Save(object parameter)
        {
            log.Debug("Save " + this.ItemName);
            this.SetVisibility();
            Close(parameter);
            return true;
        }

        /// <summary>
        /// Built on first read from every AccountType name except Both.
        /// </summary>
        public List<string> AccountTypesClc
        {
            get
            {
                if (this._accountTypesClc==null)
                {
                    var aT = CommonFunc.GetEnumValues(typeof(AccountType));
                    aT.Remove(AccountType.Both.ToString());
                    this._accountTypesClc = aT;
                }
                return this._accountTypesClc;
            }
            set
            {
                SetProperty(ref this._accountTypesClc, value, nameof(AccountTypesClc));
            }
        }

        /// <summary>
        /// Set in the constructor and by ReadVisibility; SetVisibility writes it as the
        /// ShowAccountType value attribute.
        /// </summary>
        public string SelAccountType
        {
            get
            {
                if (this._selAccountType == null)
                {
                    this._selAccountType = null;
                }
                return this._selAccountType;
            }
            set
            {
                SetProperty(ref this._selAccountType, value, nameof(SelAccountType));
            }
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// A Window parameter is closed directly and null raises CloseWindowFlag; any other
        /// non-null object leaves both untouched. SettingVisibility is restored in every case.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            SettingVisibility = Visibility.Visible;
            if (parameter != null)
            {
                if (parameter is Window)
                {
                    ((Window)parameter).Close();
                }
            }
            else
            {
                CloseWindowFlag = true;
            }

            return true;
        }
        /// <summary>
        /// The parameter must be a Window, or the cast throws. The popup is made topmost and shown
        /// modally, so this call returns only after it closes.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window winPopup = (Window)parameter;
                CommonAldavel.TopMostWindow(winPopup);
                winPopup.ShowDialog();
            }
            return true;
        }

        #endregion
    }
}
