/*
 * Edits a payment transaction that settles part or all of an earlier Sale or Purchase bill. The
 * constructor loads the current values from Item.Head; for a new record it also computes the next
 * payment receipt number. Choosing a reference type reloads the list of bills and clears the
 * fields that depend on a bill. Choosing a bill number queries earlier payments on that bill to
 * derive the outstanding amount, the amount already deposited, the partner and the bill's rows.
 * Save validates the Deposit text, writes the payment head, marks the referenced bill Paid or
 * Unpaid and starts a database sync in the background. Setters raise an edited flag that Close
 * checks before it discards changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using EntityLayer;
using BusinessLayer.Interface;
using Red_Inventory_Management.Notifications;
using CommonLib;
using Red_Inventory_Management.Model;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;
using BusinessLayer;
using Common;
using Html2Pdf;
using System.IO;
using Aldavel.Model.ViewModelBase;
using Aldavel.ViewModel.Lists;
using System.Threading.Tasks;
using Aldavel.ViewModel;
using Aldavel.Utility;

namespace Red_Inventory_Management.ViewModel
{
    public class EditPaymentTransactionViewModel : EditItemModel<TransactionHeadListEntity>
    {
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageBatchNumbers _manageBatchNumbers;
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// Set to true by most property setters and read by Close to decide whether to ask before
        /// discarding; Save and the end of the constructor reset it to false.
        /// </summary>
        public bool _isEdited = false;

        private string _selBankName;
        private List<string> _banksClc;
        private bool _showChequeInfo;
        private ICommand _printChequeCommand;

        private bool _isEditMode;
        private DateTime _transactionDate;
        private List<PartnerEntity> _partners;
        private PartnerEntity _selectedPartner;
        private bool _isReceiptNumberReadOnly;
        private string _receiptNumber;
        private ObservableCollection<BindableTransactionBodyListEntity> _transactionBody;
        private decimal _totalPrice;
        private string _invoiceNumber;
        private decimal _deposited;
        private decimal _billAmount;
        /// <summary>
        /// Numeric form of the Deposit text. The Deposit setter fills it through an out parameter,
        /// and the constructor fills it in edit mode. Save stores it as the payment amount.
        /// </summary>
        private decimal depositValue;
        private string _deposit;
        private decimal _remaining;
        /// <summary>
        /// The transaction type of this payment record, taken from Item.Head. It scopes the
        /// duplicate receipt-number check in Save and the lookup of earlier payments.
        /// </summary>
        private TransactionType _transactionTypes;
        private string _selRefReceiptType;
        private string _partnerText;
        private string _selRefReceiptNumber;
        private List<string> _transactionTypeClc;
        private List<string> _refReceiptNumClc;
        private bool _isDepositFocused;
        /// <summary>
        /// Bills of the selected reference type, cached by FillRefReceiptNumbers;
        /// SelRefReceiptNumber reads totals and partners from this list.
        /// </summary>
        private List<TransactionHeadListEntity> _transactionHeadList;
        private ICommand _filterTextChangedCommand;

        /// <summary>
        /// The order of assignments matters because several setters have side effects. Setting
        /// SelRefReceiptType reloads bills and clears values, Deposit must hold depositValue before
        /// SelRefReceiptNumber runs its edit-mode arithmetic, and SelectedPartner is assigned last
        /// so it overrides the partner found from the bill list.
        /// </summary>
        public EditPaymentTransactionViewModel(TransactionHeadListEntity item, bool newRecord, string itemName, TransactionType transactionType, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin, IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider)
           : base(item, newRecord, itemName, transactionType)
        {
            TransactionDate = Item.Head.Date;
            _transactionTypes = Item.Head.TransactionType;
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageLogin = manageLogin;
            _manageBatchNumbers = manageBatchNumbers;
            _serviceProvider = serviceProvider;

            // A non-empty Head.Id means an existing payment is being edited.
            if (IsEdit())
            {
                IsEditMode = true;
                SelRefReceiptType = Item.Head.ReferenceTransactionType.ToString();
                // Assigned here before Deposit and SelRefReceiptNumber, so the stored payment
                // amount enters the outstanding-amount calculation.
                this.depositValue = Item.Head.TotalPrice;
                Deposit = this.depositValue.ToString();
                SelRefReceiptNumber = Item.Head.ReferenceReceiptNumber;
                // Overrides the partner that the SelRefReceiptNumber setter just looked up,
                // keeping the partner saved on the payment.
                SelectedPartner = Item.Partner;
                ReceiptNumber = Item.Head.ReceiptNumber;
                IsReceiptNumberReadOnly = true;
                InvoiceNumber = Item.Head.InvoiceNumber;
            }
            else
            {
                // New payment: loads the partner list, then numbers the receipt when there is no
                // Id yet.
                Partners = _managePartner.GetCustomer(Item.Head.PartnerId);
                if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
                {
                    // A payment against a Sale counts as incoming and one against a Purchase as
                    // outgoing; each direction has its own receipt-number sequence.
                    bool isPaymentIn = Item.Head.ReferenceTransactionType == TransactionType.Sale ? true : false;
                    var maxValue = _manageTransactions.MaxPaymentNumber(isPaymentIn);
                    this.ReceiptNumber = CommonFunc.IncreamentReceiptNumberForPayment(maxValue, isPaymentIn);
                }
                SelRefReceiptType = Item.Head.ReferenceTransactionType.ToString();
                SelRefReceiptNumber = Item.Head.ReferenceReceiptNumber;
                IsDepositFocused = true;
            }
            // The setters called above all raised the edited flag. Resetting it here means merely
            // opening the window does not trigger the "Exit Without Save?" prompt.
            SetIsEditedValue(false);

            // Cheque fields are shown only for payments against a Purchase. The first list entry,
            // "Select Bank", starts out selected.
            if (Item.Head.ReferenceTransactionType == TransactionType.Purchase)
            {
                BanksClc = new List<string>() { "Select Bank", "Yes Bank" };
                ShowChequeInfo = true;
                SelBankName = BanksClc.FirstOrDefault();
            }
            else
            {
                ShowChequeInfo = false;
            }
        }

        public string SelBankName
        {
            get
            {
                return _selBankName;
            }
            set
            {
                SetProperty(ref this._selBankName, value);
            }
        }

        /// <summary>
        /// When nothing has been assigned, the getter lazily creates a one-item list.
        /// </summary>
        public List<string> BanksClc
        {
            get
            {
                if (_banksClc == null)
                {
                    _banksClc = new List<string>();
                    _banksClc.Add("Yes Bank");
                }

                return _banksClc;
            }
            set
            {
                SetProperty(ref this._banksClc, value);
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
                SetProperty(ref this._showChequeInfo, value);
            }
        }

        public ICommand PrintChequeCommand
        {
            get
            {
                if (_printChequeCommand == null)
                {
                    _printChequeCommand = new RelayCommand(param => this.PrintCheque(param),
                                      param => this.CanPrintCheque());
                }
                return _printChequeCommand;
            }
        }


        /// <summary>
        /// Builds the cheque from the "cheque" template in PaymentTemplates, using the parsed
        /// Deposit as the amount and an empty row list, then opens the result. Invalid Deposit text
        /// shows an error and stops before any HTML is produced.
        /// </summary>
        private void PrintCheque(object obj)
        {
            CommonFuncDI commFunc = new CommonFuncDI();
            Aldavel.ViewModel.GenerateHtml generateHtml = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.GenerateHtml>(_serviceProvider);
            decimal chequeAmount;
            if (!decimal.TryParse(Deposit, out chequeAmount))
            {
                NotificationProvider.Error(CommonInfo.Caption, "Deposit value is not valid.");
                return;
            }
            generateHtml.TotalPrice = chequeAmount;
            generateHtml.TransactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
            generateHtml.Item = this.Item;
            generateHtml.SelectedPartner = this.SelectedPartner;
            var htmlText = generateHtml.GetHtml("PaymentTemplates", "cheque", true,false, "Original");
            generateHtml.OpenFile(htmlText);
        }

        private bool CanPrintCheque()
        {
            return true;
        }

        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                SetProperty(ref this._isEditMode, value);
            }
        }

        /// <summary>
        /// Replaces the contents of TransactionBody with the rows of the first head that matches
        /// the bill number and type. When no head matches, the existing rows stay as they are.
        /// </summary>
        private void FillTransactionBody(string referenceReceiptNumber, TransactionType referenceTransactionType)
        {
            var x = _manageTransactions.ListHead(referenceReceiptNumber, referenceTransactionType);
            if (x.Count > 0)
            {
                var transactionBodyEntity = _manageTransactions.ListBody(x.FirstOrDefault().Head.Id);
                this.TransactionBody.Clear();
                foreach (var item in transactionBodyEntity)
                {
                    // Each row is wrapped through the service provider, so the bindable entity can
                    // receive its dependencies along with the raw row.
                    this.TransactionBody.Add(ActivatorUtilities.CreateInstance<BindableTransactionBodyListEntity>(_serviceProvider, item));
                }
            }
        }

        private bool IsEdit()
        {
            return !string.IsNullOrEmpty(Item.Head.Id);
        }

        public DateTime TransactionDate
        {
            get
            {
                return _transactionDate;
            }
            set
            {
                // Like most setters here, this raises the edited flag whatever SetProperty did, so
                // even assigning an unchanged value counts as an edit.
                SetProperty(ref this._transactionDate, value);
                SetIsEditedValue(true);
            }
        }
        public List<PartnerEntity> Partners
        {
            get { return _partners; }
            set
            {
                SetProperty(ref this._partners, value);
                SetIsEditedValue(true);
            }
        }

        public PartnerEntity SelectedPartner
        {
            get
            {
                return _selectedPartner;
            }
            set
            {
                SetProperty(ref this._selectedPartner, value);
                SetIsEditedValue(true);
            }
        }

        public bool IsReceiptNumberReadOnly
        {
            get
            {
                return _isReceiptNumberReadOnly;
            }
            set
            {
                SetProperty(ref this._isReceiptNumberReadOnly, value);
                SetIsEditedValue(true);
            }
        }

        public string ReceiptNumber
        {
            get { return _receiptNumber; }
            set
            {
                // Does not raise the edited flag, unlike most setters.
                SetProperty(ref this._receiptNumber, value);
            }
        }

        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody
        {
            get
            {
                // Lazily created, so Clear and Add can be called on it without null checks.
                if (_transactionBody == null)
                    _transactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
                return _transactionBody;
            }
            set
            {
                SetProperty(ref this._transactionBody, value);
            }
        }

        public decimal TotalPrice
        {
            get { return _totalPrice; }
            set
            {
                SetProperty(ref this._totalPrice, value);
                SetIsEditedValue(true);
            }
        }

        public string InvoiceNumber
        {
            get
            {
                return _invoiceNumber;
            }
            set
            {
                SetProperty(ref this._invoiceNumber, value);
                SetIsEditedValue(true);
            }
        }

        public decimal Deposited
        {
            get
            {
                return _deposited;
            }
            set
            {
                SetProperty(ref this._deposited, value);
                SetIsEditedValue(true);
            }
        }

        public decimal BillAmount
        {
            get
            {
                return _billAmount;
            }
            set
            {
                SetProperty(ref this._billAmount, value);
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// Holds the raw text entered by the user; the numeric value lives in depositValue.
        /// </summary>
        public string Deposit
        {
            get
            {
                return this._deposit;
            }
            set
            {
                SetProperty(ref this._deposit, value);
                // Only valid decimal text updates Remaining. TotalPrice is rounded to 2 places
                // first. For example, TotalPrice 150.456 becomes 150.46: a deposit of "100" leaves
                // Remaining 50.46, while "200" gives -49.54, which is clamped to 0.
                if (CommonFunc.IsValidDecimal(value, out depositValue))
                {
                    TotalPrice = Math.Round(TotalPrice, 2);
                    this.Remaining = TotalPrice - depositValue;
                    if (this.Remaining < 0)
                        this.Remaining = 0;
                }
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// Printing saves first and produces nothing if Save fails. The receipt is written as HTML,
        /// converted to a PDF with the same name, and the PDF is opened.
        /// </summary>
        protected override void Print(object parameter)
        {
            Aldavel.Service.UiServices.SetBusyState();
            if (!Save(""))
                return;
            // The file name is the date in yyyy-MM-dd followed by the long time string with spaces
            // and colons removed, so each print gets its own file name.
            var date = DateTime.Now.ToString("yyyy-MM-dd");
            string dateTime = date + DateTime.Now.ToLongTimeString().Replace(" ", "");
            dateTime = dateTime.Replace(":", "");
            var filePath = GeneratePaymentReceipt(dateTime);
            GeneratePdf generatePdf = new GeneratePdf();
            string fileNamePDF = Path.ChangeExtension(filePath, ".pdf");
            generatePdf.GenerateToPdf(filePath, fileNamePDF);//Html to PDF converter
            CommonFuncDI commFunc = new CommonFuncDI();
            var generateHtml = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.GenerateHtml>(_serviceProvider);
            generateHtml.OpenFile(fileNamePDF);
        }

        /// <summary>
        /// Writes the receipt HTML into a Temp folder under CommonInfo.SystemFilePath, creating the
        /// folder when it is missing. The template is payment.html from
        /// Templates/PaymentTemplates/sample1 under the application directory, and that template
        /// folder's files are copied alongside the output.
        /// </summary>
        private string GeneratePaymentReceipt(string fileName)
        {
            var products = GetPaymentItemModel();
            PaymentReceiptGenerator invoice = new PaymentReceiptGenerator();

            PaymentReceiptModel receiptModel = GetPaymetItemModel(products);

            string filePath = CommonInfo.SystemFilePath;
            filePath = System.IO.Path.Combine(filePath, "Temp");
            if (!System.IO.Directory.Exists(filePath))
                System.IO.Directory.CreateDirectory(filePath);
            filePath = filePath + @"\" + fileName + ".html";

            string inputFileName = AppDomain.CurrentDomain.BaseDirectory + @"Templates//PaymentTemplates//sample1//payment.html";

            invoice.GeneratePaymentReceipt(inputFileName, filePath, receiptModel);
            CommonFunc.CopyTemplateFiles(filePath, @"Templates//PaymentTemplates//sample1");
            // Raises the edited flag again after Save cleared it, so closing after a print asks
            // for confirmation.
            SetIsEditedValue(true);
            return filePath;
        }

        /// <summary>
        /// Client details come from Item.Partner, falling back to SelectedPartner. The receipt
        /// number comes from Item.Head, falling back to the view model's own number. The total is
        /// Item.Head.TotalPrice, which Save has just set to the deposit, rounded to 2 places.
        /// </summary>
        private PaymentReceiptModel GetPaymetItemModel(List<PaymentItemModel> products)
        {
            var receiptModel = new PaymentReceiptModel()
            {
                ClientName = Item.Partner != null ? Item.Partner.Name : SelectedPartner.Name,
                ClientAddress = Item.Partner != null ? Item.Partner.Address : SelectedPartner.Address,
                PaymentDate = Item.Head != null ? Item.Head.Date.ToString("dd/MM/yyyy") : DateTime.Now.ToString("dd/MM/yyyy"),
                PaymentReceiptNumber = Item.Head != null ? Item.Head.ReceiptNumber != null ? Item.Head.ReceiptNumber : this._receiptNumber : "0",
                StoreAddressLine1 = CommonInfo.StoreAddress,
                StoreEmail = CommonInfo.StoreEmail,
                StoreName = CommonInfo.StoreName,
                StoreWebsite = CommonInfo.StoreWebsite,
                StoreMobileNumber = CommonInfo.StoreMobileNumber,
                PaymentItem = products,
                Total = Math.Round(Item.Head.TotalPrice, 2)
            };
            return receiptModel;
        }

        /// <summary>
        /// Adds one "Deposit" line for each row in TransactionBody, and every line carries the same
        /// amount, Item.Head.TotalPrice. Three bill rows give three identical lines, and an empty
        /// body gives none.
        /// </summary>
        private List<PaymentItemModel> GetPaymentItemModel()
        {
            var paymentItemModels = new List<PaymentItemModel>();
            foreach (var item in this.TransactionBody)
            {
                var paymentItemModel = new PaymentItemModel()
                {
                    Description = "Deposit",
                    DepositAmount = Item.Head.TotalPrice
                };
                paymentItemModels.Add(paymentItemModel);
            }
            SetIsEditedValue(true);
            return paymentItemModels;
        }

        public decimal Remaining
        {
            get { return _remaining; }
            set
            {
                SetProperty(ref this._remaining, value);
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// Changing the reference type reloads the bill numbers and then clears everything that
        /// depended on the previous bill.
        /// </summary>
        public string SelRefReceiptType
        {
            get
            {
                return _selRefReceiptType;
            }
            set
            {
                SetProperty(ref this._selRefReceiptType, value);
                FillRefReceiptNumbers();
                ClearValues();
				SetIsEditedValue(true);
            }
        }

        public string PartnerText
        {
            get
            {
                return _partnerText;
            }
            set
            {
                SetProperty(ref this._partnerText, value);
            }
        }

        /// <summary>
        /// Setting SelRefReceiptNumber to null first makes its setter skip the bill calculations.
        /// The remaining fields are then reset to zero or empty.
        /// </summary>
        private void ClearValues()
        {
            this.SelRefReceiptNumber = null;
            this.TotalPrice = 0;
            this.Deposit = "";
            this.Remaining = 0;
            this.TransactionBody.Clear();
            this.SelectedPartner = null;
        }

        public string SelRefReceiptNumber
        {
            get
            {
                return _selRefReceiptNumber;
            }
            set
            {
                SetProperty(ref this._selRefReceiptNumber, value);
                
                // Runs only when a bill list has been loaded and a bill number is chosen, as in a
                // null assignment from ClearValues.
                if (_transactionHeadList != null && _selRefReceiptNumber != null)
                {
                    // The bill's full total, or 0 when the number is not in the cached list.
                    this.TotalPrice = _transactionHeadList.Where(x => x.Head.ReceiptNumber == this._selRefReceiptNumber)
                        .Select(x => x.Head.TotalPrice).FirstOrDefault();
                    FillTransactionBody(this._selRefReceiptNumber, GetRefTransactionType());
                    // BillAmount keeps the bill's full total before TotalPrice is reduced to the
                    // outstanding amount.
                    this.BillAmount = TotalPrice;
                    if (IsEditMode)
                    {
                        // In edit mode the sum of earlier payments already includes this payment,
                        // so it is added back. Example: bill 1000, payments summing to 300 of
                        // which this one is 200, gives TotalPrice 900 and Remaining 700.
                        TotalPrice = (TotalPrice - FetchPreviousDepositSum()) + depositValue;
                        this.Remaining = TotalPrice - depositValue;
                    }
                    else
                    {
                        // For a new payment, TotalPrice becomes what is still owed. With a bill of
                        // 1000 and earlier payments of 300, it is 700. Remaining is not
                        // recalculated here.
                        TotalPrice = TotalPrice - FetchPreviousDepositSum();
                    }
                    // Deposited excludes the current payment, so in edit mode depositValue is
                    // taken off the sum.
                    this.Deposited = IsEditMode ? FetchPreviousDepositSum() - depositValue : FetchPreviousDepositSum();
                    // Takes the partner of the first cached bill with this number.
                    SelectedPartner = _transactionHeadList.Where(x => x.Head.ReceiptNumber == value)
                        .Select(x => x.Partner).FirstOrDefault();
                }
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// The entries match the enum names, which SelRefReceiptType receives through ToString and
        /// which GetRefTransactionType compares against.
        /// </summary>
        public List<string> TransactionTypeClc
        {
            get
            {
                if (_transactionTypeClc == null)
                {
                    _transactionTypeClc = new List<string>();
                    _transactionTypeClc.Add("Sale");
                    _transactionTypeClc.Add("Purchase");
                }
                return _transactionTypeClc;
            }
            set
            {
                SetProperty(ref this._transactionTypeClc, value);
            }
        }

        public List<string> RefReceiptNumClc
        {
            get
            {
                // Fills the list on first read. While no reference type is selected,
                // FillRefReceiptNumbers does nothing and the getter returns null.
                if (_refReceiptNumClc == null)
                {
                    FillRefReceiptNumbers();
                }
                return _refReceiptNumClc;
            }
            set
            {
                SetProperty(ref this._refReceiptNumClc, value);
            }
        }

        public bool IsDepositFocused
        {
            get
            {
                return _isDepositFocused;
            }
            set
            {
                SetProperty(ref this._isDepositFocused, value);
                SetIsEditedValue(true);
            }
        }

        /// <summary>
        /// Queries every head of the selected reference type and caches it for SelRefReceiptNumber.
        /// It also sets the partner label to match the bill type.
        /// </summary>
        private void FillRefReceiptNumbers()
        {
            if (SelRefReceiptType != null)
            {
                TransactionType transactionType = GetRefTransactionType();
                _transactionHeadList = _manageTransactions.ListHead(transactionType);

                RefReceiptNumClc = _transactionHeadList.Select(x => x.Head.ReceiptNumber).ToList();
                if (transactionType == TransactionType.Sale)
                    PartnerText = "Customer Name";
                else
                    PartnerText = "Dealer Name";
            }
        }

        private decimal FetchPreviousDepositSum()
        {
            // Queries heads of this payment's own type, then keeps only those that reference the
            // currently selected bill number and reference type.
            var data = _manageTransactions.ListHead(_transactionTypes)
                .Where(x => x.Head.ReferenceReceiptNumber == _selRefReceiptNumber && x.Head.ReferenceTransactionType == GetRefTransactionType());
            // Sums TotalPrice over every payment head that references the selected bill number and
            // reference type. Each call queries again.
            var value = data.Select(x => x.Head.TotalPrice).Sum();
            return value;
        }

        /// <summary>
        /// Any value other than "Purchase", including null, maps to Sale.
        /// </summary>
        private TransactionType GetRefTransactionType()
        {
            return SelRefReceiptType == "Purchase" ? TransactionType.Purchase : TransactionType.Sale;
        }

        public ICommand FilterTextChangedCommand
        {
            get
            {
                if (_filterTextChangedCommand == null)
                {
                    _filterTextChangedCommand = new RelayCommand(
                    (object param) =>
                    {
                        OnRequestFilterTextChanged();
                    });
                }
                return _filterTextChangedCommand;
            }
        }

        private void OnRequestFilterTextChanged()
        {

        }

        /// <summary>
        /// Checks run in this order: Deposit must parse, Deposit must be above zero, the receipt
        /// number must not belong to another record of the same type, and a partner, which comes
        /// from the chosen bill, must be set. The first check that fails shows a message and
        /// returns false without writing anything.
        /// </summary>
        protected override bool Save(object parameter)
        {
            decimal depositDecimalValue;
            if (!decimal.TryParse(_deposit, out depositDecimalValue))
            {
                NotificationProvider.Error(CommonInfo.Caption, "Deposit value is not valid.");
                return false;
            }
            if (depositDecimalValue <= 0)
            {
                NotificationProvider.Error(CommonInfo.Caption, "Deposit value should be more than zero.");
                return false;
            }
            log.Debug("Save " + ItemName);

            var existingTransaction =
                _manageTransactions.ListHead(_receiptNumber, _transactionTypes);

            if (ExceptCurrentTransaction(existingTransaction) != null)
            {
                NotificationProvider.Error("Save transaction error", "Duplicate Receipt Number");
                return false;
            }

            if (this.SelectedPartner == null)
            {
                NotificationProvider.Error(CommonInfo.Caption, "Please select a bill.");
                return false;
            }
            Item.Head.PartnerId = this.SelectedPartner.Id;

            // The stored amount is depositValue, which the Deposit setter parsed from the same
            // text.
            Item.Head.TotalPrice = this.depositValue;
            Item.Head.Date = TransactionDate;
            Item.Partner = this.SelectedPartner;
            Item.Head.ReceiptNumber = this._receiptNumber;
            Item.Head.ReferenceReceiptNumber = this.SelRefReceiptNumber;
            Item.Head.ReferenceTransactionType = GetRefTransactionType();
            Item.Head.InvoiceNumber = this._invoiceNumber;
            var batchNumbers = new List<TransactionBodyListEntity>();
            // The flag is cleared before the write, so it stays cleared even if the write fails.
            SetIsEditedValue(false);
            // An empty row list is passed, so only the head is saved.
            if (_manageTransactions.AddOrModifyTransaction(Item.Head, batchNumbers))
            {
                // Compares the deposit with TotalPrice, the outstanding amount, to decide the
                // referenced bill's status. With 700 outstanding, a deposit of 700 gives Paid and
                // 500 gives Unpaid.
                var status = GetTransactionStatus(depositValue, this.TotalPrice);
                ChangeStatus(this.SelRefReceiptNumber, Item.Head.ReferenceTransactionType, status);
                CommonLib.FileConfig fileConfig = new CommonLib.FileConfig();
                SyncHelper helper = new SyncHelper(fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
                // The sync is started without being awaited, so Save returns true before the sync
                // finishes.
                Task.Run(async () => await helper.SyncDatabaseAsync());
                return true;
            }
            else
            {
                Red_Inventory_Management.Notifications.NotificationProvider.Error("Error", "Some issue in Payment, Please try again.");
                return false;
            }
        }

        /// <summary>
        /// Returns Paid when the deposit covers the total, equal or more, and Unpaid otherwise.
        /// </summary>
        private TransactionStatus GetTransactionStatus(decimal deposit, decimal totalPrice)
        {
            if (deposit - totalPrice >= 0)
                return TransactionStatus.Paid;
            else
            {
                if (totalPrice > deposit)
                {
                    return TransactionStatus.Unpaid;
                }
            }
            SetIsEditedValue(true);
            return TransactionStatus.Unpaid;
        }

        /// <summary>
        /// Loads the referenced bill's head by number and type, sets its status and writes it back
        /// through the single-argument overload. The result of that write is not checked.
        /// </summary>
        private void ChangeStatus(string selRefReceiptNumber, TransactionType referenceTransactionType, TransactionStatus transactionStatus)
        {
            var transactionHeadEntity = _manageTransactions.GetHead(selRefReceiptNumber, referenceTransactionType);
            transactionHeadEntity.TransactionStatus = transactionStatus;

            _manageTransactions.AddOrModifyTransaction(transactionHeadEntity);
        }

        /// <summary>
        /// Returns the first head whose Id differs from the current record's, or null when the list
        /// holds only this record or is empty. For a new record with an empty Id, any match counts
        /// as a duplicate.
        /// </summary>
        private TransactionHeadListEntity ExceptCurrentTransaction(List<TransactionHeadListEntity> transaction)
        {
            return transaction.Where(x => x.Head.Id != Item.Head.Id).FirstOrDefault();
        }

        private void SetIsEditedValue(bool value)
        {
            this._isEdited = value;
        }

        /// <summary>
        /// Unsaved changes prompt a Yes/No question. Answering No returns false and leaves the
        /// window open.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (this._isEdited == false)
            {
                return this.CloseFinally(parameter);
            }
            else
            {
                if (System.Windows.MessageBox.Show("Exit Without Save?", CommonInfo.MESSAGE_BOX_CAPTION, System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    return this.CloseFinally(parameter);
                }
            }
            return false;
        }

        /// <summary>
        /// A Window parameter is closed directly. A null parameter sets CloseWindowFlag instead. A
        /// non-null parameter that is not a Window closes nothing, yet the method still returns
        /// true.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is System.Windows.Window)
                {
                    (parameter as System.Windows.Window).Close();
                }
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        /// <summary>
        /// A log4net logger named after the declaring type. Save writes a debug entry through it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
