/*
 * Shows the ledger for one vehicle number, or for a date range, with a running balance, totals and
 * print and send actions. The constructor loads the raw entities into List, builds display rows in
 * TransactionItemModels, and computes totals from List. It then reads print flags and labels from
 * the store's XML settings file. Details opens a modal editor for one row and reloads the list
 * after a save. Print and Send follow the same path: ReadVisibilityForPrint sets
 * _selectedTemplate, GenerateTransactionReceipt writes the HTML, and GeneratePDF writes a PDF with
 * the same name beside it.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using Html2Pdf;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Aldavel.Model.ViewModelBase;
using Aldavel.Service;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Lists;
using Path = System.IO.Path;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The rows shown in the grid are TransactionItemModel objects derived from List, not the
    /// TransactionHeadListEntity items themselves.
    /// </summary>
    public class VehicleTransactionsDetailsViewModel : ListDetailModel<TransactionHeadListEntity>
    {

        private readonly IManageTransactions _manageTransactions;
        /// <summary>
        /// Used for the detail query, the ledger file name, the client name on the printout and the
        /// search header.
        /// </summary>
        private readonly string _vehicleNumber;
        private readonly AccountType _accountType;
        private readonly PagingControlProject.SortData _sortData;
        private readonly IManagePartners _managePartner;
        private readonly IServiceProvider _serviceProvider;
        private readonly ICommonFuncDI _commonFuncDI;
        private readonly IManageTransactionSetting _manageTransactionSetting;
        /// <summary>
        /// Folder name under Templates/TransactionTemplates, set only by ReadVisibilityForPrint. It
        /// stays null until a settings file is read, and GenerateTransactionReceipt refuses to
        /// render while it is blank.
        /// </summary>
        private string _selectedTemplate;

        private bool _showReference;
        private bool _showWorkOrderNumber;
        private bool _showShipToName;
        private bool _showShipToAddress;
        private ICommand _detailsCommand;
        private ICommand _sendCommand;
        private TransactionType _transactionType;
        private readonly DateTime? _fromDate;
        private readonly DateTime? _toDate;
        private List<TransactionItemModel> _transactionItemModels = new List<TransactionItemModel>();
        private decimal _totalDebit;
        private decimal _totalCredit;
        private decimal _totalTransactions;
        /// <summary>
        /// Starts with the same text CalculateTotals uses when the net total is zero or positive.
        /// </summary>
        private string _totalTransactionsText = "Need to Receive (Dr).";
        private const string OPENING_BALANCE = "Opening Balance";
        public string SearchHeader { get; set; }
        private string _referenceText = "Reference";
        private string _workOrderNumberText = "Work Order Number";
        private string _shipToNameText = "Ship to Name";
        private string _shipToAddressText = "Ship to Address";
        private bool _visiblePrintButton = true;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public VehicleTransactionsDetailsViewModel(IManageTransactions manageTransactions, string vehicleNumber, AccountType accountType, PagingControlProject.SortData sortData,
            DateTime? fromDate = null, DateTime? toDate = null, IManagePartners managePartner = null, IServiceProvider serviceProvider = null, IManageTransactionSetting manageTransactionSetting = null)
        {
            // Only manageTransactions is required. Details checks for a null partner service or
            // service provider, and OpenSetting checks for a null service provider, before using
            // them.
            _manageTransactions = manageTransactions ?? throw new ArgumentNullException("manageTransactions");
            _vehicleNumber = vehicleNumber;
            _accountType = accountType;
            _sortData = sortData;
            _fromDate = fromDate;
            // A null toDate reaches GetDateTime1159PM as default(DateTime), because
            // GetValueOrDefault is used.
            _toDate = CommonFunc.GetDateTime1159PM(toDate.GetValueOrDefault());
            _managePartner = managePartner;
            _serviceProvider = serviceProvider;
            _manageTransactionSetting = manageTransactionSetting;
            // Created here rather than taken from the service provider, so it is available even
            // when no provider is passed.
            _commonFuncDI = new CommonFuncDI();

            // The date-range query is used only when both dates have values. Otherwise the
            // vehicle-number query loads the list.
            if (_fromDate.HasValue && _toDate.HasValue)
            {
                ReloadVehicleTransactionsByDateRange();
            }
            else
            {
                ReloadVehicleTransactions();
            }

            // Runs after loading, so the print flags, template and column labels come from the
            // settings file rather than the field defaults.
            ReadVisibilityForPrint();
            DefaultText();
            SetSearchHeader();
        }

        /// <summary>
        /// Each reload assigns a new list, so SetProperty sees a new reference and raises a change
        /// notification. Adding to the existing list in place would not notify the view.
        /// </summary>
        public List<TransactionItemModel> TransactionItemModels
        {
            get => _transactionItemModels;
            set => SetProperty(ref _transactionItemModels, value);
        }

        public decimal TotalDebit
        {
            get => _totalDebit;
            set => SetProperty(ref _totalDebit, value);
        }

        public decimal TotalCredit
        {
            get => _totalCredit;
            set => SetProperty(ref _totalCredit, value);
        }

        /// <summary>
        /// After CalculateTotals this always holds the absolute value. Whether the amount is owed
        /// or due is carried only by TotalTransactionsText.
        /// </summary>
        public decimal TotalTransactions
        {
            get => _totalTransactions;
            set => SetProperty(ref _totalTransactions, value);
        }

        public string TotalTransactionsText
        {
            get => _totalTransactionsText;
            set => SetProperty(ref _totalTransactionsText, value);
        }

        public string VehicleNumber => _vehicleNumber;

        public bool VisiblePrintButton
        {
            get => _visiblePrintButton;
            set => SetProperty(ref _visiblePrintButton, value);
        }

        /// <summary>
        /// The four Show flags can be set only from the settings file, in ReadVisibilityForPrint.
        /// </summary>
        public bool ShowReference
        {
            get => _showReference;
            private set => SetProperty(ref _showReference, value);
        }
        public bool ShowWorkOrderNumber
        {
            get => _showWorkOrderNumber;
            private set => SetProperty(ref _showWorkOrderNumber, value);
        }
        public bool ShowShipToName
        {
            get => _showShipToName;
            private set => SetProperty(ref _showShipToName, value);
        }
        public bool ShowShipToAddress
        {
            get => _showShipToAddress;
            private set => SetProperty(ref _showShipToAddress, value);
        }

        /// <summary>
        /// Column captions for the printout. DefaultText replaces them from the settings file, and
        /// they fall back to these defaults.
        /// </summary>
        public string ReferenceText
        {
            get => _referenceText;
            private set => SetProperty(ref _referenceText, value);
        }
        public string WorkOrderNumberText
        {
            get => _workOrderNumberText;
            private set => SetProperty(ref _workOrderNumberText, value);
        }
        public string ShipToNameText
        {
            get => _shipToNameText;
            private set => SetProperty(ref _shipToNameText, value);
        }
        public string ShipToAddressText
        {
            get => _shipToAddressText;
            private set => SetProperty(ref _shipToAddressText, value);
        }

        /// <summary>
        /// Both commands are created lazily on first access and can always execute. The row, or the
        /// state check, is validated inside Details and Send.
        /// </summary>
        public ICommand DetailsCommand => _detailsCommand ?? (_detailsCommand = new RelayCommand(Details, _ => true));

        public ICommand SendCommand => _sendCommand ?? (_sendCommand = new RelayCommand(Send, _ => true));

        /// <summary>
        /// A refresh always uses the vehicle-number query, even when the view was opened with a
        /// date range.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            ReloadVehicleTransactions();
        }

        /// <summary>
        /// Loads by vehicle number, then builds the rows, applies the last-10 filter and computes
        /// the totals. On any exception it logs the error and clears everything, so the view shows
        /// an empty ledger and zero totals instead of stale data.
        /// </summary>
        private void ReloadVehicleTransactions()
        {
            try
            {
                UiServices.SetBusyState();
                var result = _manageTransactions.GetVehicleDetail(
                    _vehicleNumber,
                    true, true,
                    _accountType, _sortData, false);

                // A null result from the service is treated as an empty ledger.
                List = result ?? new List<TransactionHeadListEntity>();
                // Rows are built and filtered first. The totals are computed from the full List,
                // so the last-10 option trims the rows but not the totals.
                TransactionItemModels = GetVehicleTransactionItemModels(List);
                ApplyTransactionFilter();
                CalculateTotals(List);
            }
            catch (Exception ex)
            {
                log.Error("Vehicle transactions load error.", ex);
                List = new List<TransactionHeadListEntity>();
                TransactionItemModels = new List<TransactionItemModel>();
                CalculateTotals(List);
            }
        }

        /// <summary>
        /// Builds the display rows with a serial number and a running balance. The balance is the
        /// cumulative sum of Amount plus Payment, with nulls taken as 0.
        /// </summary>
        private List<TransactionItemModel> GetVehicleTransactionItemModels(List<TransactionHeadListEntity> transactionHeads)
        {
            var transactionItemModels = new List<TransactionItemModel>();
            var sNumber = 1;
            decimal balance = 0;

            foreach (var item in transactionHeads ?? new List<TransactionHeadListEntity>())
            {
                // A row without a Head uses no serial number and does not change the balance.
                if (item?.Head == null)
                {
                    continue;
                }

                // Example: Amount 100 with Payment -40 gives a balance of 60, shown as "60 Dr". A
                // next row with Amount 0 and Payment -80 gives -20, shown as "20 Cr". A balance of
                // exactly 0 is shown as "0 Cr", because only positive values get "Dr".
                balance += (item.Amount ?? 0) + (item.Payment ?? 0);
                // HeadId links the row back to its transaction head. Details uses it to find the
                // row for the selected entity.
                transactionItemModels.Add(new TransactionItemModel
                {
                    HeadId = item.Head.Id,
                    SNumber = sNumber++.ToString(),
                    TransactionDate = item.Head.Date.ToShortDateString(),
                    ReceiptNumber = item.Head.ReceiptNumber,
                    Amount = (item.Amount ?? 0).ToString(),
                    Payment = (item.Payment ?? 0).ToString(),
                    Balance = balance > 0 ? Math.Abs(balance) + " Dr" : Math.Abs(balance) + " Cr",
                    Description = item.Head.Description,
                    Voucher = item.Head.TransactionType.ToString(),
                    InvoiceType = item.Head.InvoiceType,
                    WorkOrderNumber = item.Head.WorkOrderNumber,
                    Reference = item.Head.ReferenceNumber,
                    ShipToName = item.Head.ShippedToName,
                    ShipToAddress = item.Head.ShippedToAddress,
                    VehicleNumber = item.Head.VehicleNumber
                });
            }

            return transactionItemModels;
        }

        /// <summary>
        /// TotalDebit sums the absolute Amount values and TotalCredit sums the absolute Payment
        /// values. TotalTransactions is a signed net: invoice-type transactions add their
        /// ListVariable only when their InvoiceType is Credit, Payment transactions add their
        /// Payment, and every other type is ignored.
        /// </summary>
        private void CalculateTotals(List<TransactionHeadListEntity> transactionHeads)
        {
            TotalDebit = 0;
            TotalCredit = 0;
            TotalTransactions = 0;

            // The totals are reset first so that repeated reloads do not add up. A row without a
            // Head is skipped.
            foreach (var item in transactionHeads ?? new List<TransactionHeadListEntity>())
            {
                if (item?.Head == null)
                {
                    continue;
                }
                TotalDebit += Math.Abs(item.Amount ?? 0);
                TotalCredit += Math.Abs(item.Payment ?? 0);
                if (item.Head.TransactionType == TransactionType.Sale || item.Head.TransactionType == TransactionType.SaleReturn || item.Head.TransactionType == TransactionType.Purchase || 
                    item.Head.TransactionType == TransactionType.PurchaseReturn || item.Head.TransactionType == TransactionType.DebitNote || item.Head.TransactionType == TransactionType.CreditNote 
                    || item.Head.TransactionType == TransactionType.DebitNote || item.Head.TransactionType == TransactionType.CreditNote || item.Head.TransactionType == TransactionType.Sale)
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

            // Example: a net of -250 sets "Need to Pay (Cr)." and stores 250. A net of 0 or more
            // keeps "Need to Receive (Dr).".
            if (TotalTransactions < 0)
                TotalTransactionsText = "Need to Pay (Cr).";
            else
                TotalTransactionsText = "Need to Receive (Dr).";
            TotalTransactions = Math.Abs(TotalTransactions);
        }

        /// <summary>
        /// Chooses the editor. Listed item-based types open EditTransactionViewModel, and any other
        /// type opens EditPartyPaymentTransactionViewModel. An item with a null Head returns false.
        /// </summary>
        private static bool IsGridMode(TransactionHeadListEntity item)
        {
            if (item?.Head == null)
            {
                return false;
            }

            return item.Head.TransactionType == TransactionType.Sale ||
                item.Head.TransactionType == TransactionType.WorkOrderEntry ||
                item.Head.TransactionType == TransactionType.SaleReturn ||
                item.Head.TransactionType == TransactionType.Quotation ||
                item.Head.TransactionType == TransactionType.CreditNote ||
                item.Head.TransactionType == TransactionType.DebitNote ||
                item.Head.TransactionType == TransactionType.BillOfMaterial ||
                item.Head.TransactionType == TransactionType.PurchaseOrder ||
                item.Head.TransactionType == TransactionType.Purchase ||
                item.Head.TransactionType == TransactionType.PurchaseReturn ||
                item.Head.TransactionType == TransactionType.DeliveryChallan;
        }

        /// <summary>
        /// Accepts a row passed as the command parameter. Otherwise it finds the row whose HeadId
        /// matches the currently selected entity's Head.
        /// </summary>
        private void Details(object parameter)
        {
            try
            {
                UiServices.SetBusyState();

                if (!(parameter is TransactionItemModel transactionItem))
                {
                    transactionItem = SelectedItem?.Head == null ?
                        null : TransactionItemModels?.FirstOrDefault(x => x.HeadId == SelectedItem.Head.Id);
                }

                if (transactionItem == null)
                {
                    NotificationProvider.Error("Transaction", "Please select a transaction first.");
                    return;
                }

                if (_managePartner == null || _serviceProvider == null)
                {
                    NotificationProvider.Error("Transaction", "Double-click editing needs IManagePartners and IServiceProvider. Pass both to VehicleTransactionsDetailsViewModel.");
                    return;
                }

                // The head is fetched again by id, so the editor works on stored data rather than
                // on the list entity.
                var entityData = _manageTransactions.GetHeadWithId(transactionItem.HeadId);
                if (entityData == null)
                {
                    NotificationProvider.Error("Transaction", "Transaction details could not be found.");
                    return;
                }

                // GetParty yields a collection, and its first element is used. A null or empty
                // result leaves Partner null.
                var partner = _managePartner.GetParty(entityData.PartnerId)?.FirstOrDefault();
                // Amount and Payment are both filled from the head's TotalPrice.
                var vehicleTransactionDetail = new TransactionHeadListEntity
                {
                    Head = entityData,
                    Partner = partner,
                    PartyName = entityData.PartyName,
                    Amount = entityData.TotalPrice,
                    Payment = entityData.TotalPrice
                };

                // SelectedItem is replaced with this freshly built entity before the editor opens.
                SelectedItem = vehicleTransactionDetail;
                _transactionType = vehicleTransactionDetail.Head.TransactionType;

                // The editor receives a separate entity object, filled by
                // EntityCloner.CloneProperties from the one just built.
                var item = new TransactionHeadListEntity();
                EntityLayer.EntityCloner.CloneProperties(vehicleTransactionDetail, item);

                EditItemModel<TransactionHeadListEntity> editViewModel;
                if (IsGridMode(item))
                {
                    editViewModel = ActivatorUtilities.CreateInstance<EditTransactionViewModel>(
                        _serviceProvider,
                        item,
                        false,
                        ItemName,
                        item.Head.TransactionType);
                }
                else
                {
                    editViewModel = ActivatorUtilities.CreateInstance<EditPartyPaymentTransactionViewModel>(
                        _serviceProvider,
                        item,
                        false,
                        ItemName,
                        item.Head.TransactionType);
                    // Only the payment-style editor has its window state forced to Normal.
                    editViewModel.WindowState = WindowState.Normal;
                }

                EditItemView(item, editViewModel);
            }
            catch (Exception ex)
            {
                log.Error("VehicleTransactionsDetailsViewModel - Details", ex);
                NotificationProvider.Error("Error", "Unable to open this transaction. Please check the application log.");
            }
        }

        /// <summary>
        /// Shows the editor modally. When the user saves, it reloads the ledger by vehicle number
        /// and reselects the saved transaction by head id. The reload replaces List with new
        /// objects, so the old reference would no longer match any row.
        /// </summary>
        private void EditItemView(TransactionHeadListEntity item, EditItemModel<TransactionHeadListEntity> editViewModel)
        {
            var editItemWindow = new EditItemWindow
            {
                DataContext = editViewModel
            };

            CommonAldavel.TopMostWindow(editItemWindow);
            editItemWindow.ShowDialog();

            if (editViewModel.SaveEdit)
            {
                item = editViewModel.Item;
                ReloadVehicleTransactions();

                if (List != null && item?.Head != null)
                {
                    var updatedItem = List.FirstOrDefault(x => x?.Head?.Id == item.Head.Id);
                    if (updatedItem != null)
                    {
                        SelectedItem = updatedItem;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the Payment print settings in a modal window. Afterwards it re-reads the flags,
        /// template and labels, so changes apply to the next print without reopening the view.
        /// </summary>
        protected override void OpenSetting(object parameter)
        {
            if (_serviceProvider == null)
            {
                NotificationProvider.Error("Settings", "Print settings need IServiceProvider. Pass it to VehicleTransactionsDetailsViewModel.");
                return;
            }

            try
            {
                var editViewModel = ActivatorUtilities.CreateInstance<SettingPartyPrintViewModel>(
                    _serviceProvider,
                    true,
                    "PrintSetting",
                    TransactionType.Payment);
                editViewModel.WindowState = WindowState.Normal;

                var editItemWindow = new EditItemWindow
                {
                    DataContext = editViewModel
                };

                CommonAldavel.TopMostWindow(editItemWindow);
                editItemWindow.ShowDialog();
                ReadVisibilityForPrint();
                DefaultText();
            }
            catch (Exception ex)
            {
                log.Error("VehicleTransactionsDetailsViewModel - OpenSetting", ex);
                NotificationProvider.Error("Settings", "Unable to open print settings.");
            }
        }

        /// <summary>
        /// Builds the ledger as HTML and opens the PDF. If PDF conversion fails, the HTML file is
        /// opened instead. An empty ledger is rejected before any file is written.
        /// </summary>
        protected override void Print(object parameter)
        {
            try
            {
                UiServices.SetBusyState();

                if (List == null || List.Count == 0)
                {
                    NotificationProvider.Error("Print", "There are no transactions to print.");
                    return;
                }

                // Re-read on each print, because the template or the flags may have changed in the
                // settings file since the view opened.
                ReadVisibilityForPrint();
                var fileName = _commonFuncDI.ReplaceInvalidCharForFileName(_vehicleNumber) + "_VehicleLedger";
                // Colons and spaces are removed after ReplaceInvalidCharForFileName.
                fileName = fileName.Replace(":", "").Replace(" ", "");
                var htmlPath = GenerateTransactionReceipt(fileName);

                // A null path means GenerateTransactionReceipt has already shown the reason to the
                // user.
                if (string.IsNullOrWhiteSpace(htmlPath))
                {
                    return;
                }

                if (GeneratePDF(htmlPath))
                {
                    // This matches the output path GeneratePDF writes: the same folder and name as
                    // the HTML, with a .pdf extension.
                    var pdfPath = Path.ChangeExtension(htmlPath, ".pdf");
                    GetGenerateHtmlObject().OpenFile(pdfPath);
                }
                else
                {
                    GetGenerateHtmlObject().OpenFile(htmlPath);
                }
            }
            catch (Exception ex)
            {
                log.Error("VehicleTransactionsDetailsViewModel - Print", ex);
                NotificationProvider.Error("Print", "Unable to generate the vehicle transaction report.");
            }
        }

        /// <summary>
        /// Creates the same PDF as Print and sends it over WhatsApp to the partner's phone. Unlike
        /// Print, it has no HTML fallback and stops if conversion fails. The success message
        /// appears once the awaited send returns without throwing.
        /// </summary>
        private async void Send(object parameter)
        {
            try
            {
                UiServices.SetBusyState();

                if (List == null || List.Count == 0)
                {
                    NotificationProvider.Error("Send", "There are no transactions to send.");
                    return;
                }

                // The phone number comes from the Partner of the first row that has a Head. If
                // that row has no Partner, the send stops with the blank-number error.
                var firstItem = List.FirstOrDefault(x => x?.Head != null);
                var phoneNumber = firstItem?.Partner?.Phone;
                var partyName = firstItem?.Partner?.Name ?? _vehicleNumber;

                if (string.IsNullOrWhiteSpace(phoneNumber))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Mobile number is blank for the associated party.");
                    return;
                }

                ReadVisibilityForPrint();
                var fileName = _commonFuncDI.ReplaceInvalidCharForFileName(_vehicleNumber) + "_VehicleLedger";
                fileName = fileName.Replace(":", "").Replace(" ", "");
                var htmlPath = GenerateTransactionReceipt(fileName);

                if (string.IsNullOrWhiteSpace(htmlPath))
                {
                    return;
                }

                var pdfPath = Path.ChangeExtension(htmlPath, ".pdf");
                if (!GeneratePDF(htmlPath))
                {
                    NotificationProvider.Error("Send", "PDF generation failed. Please try again.");
                    return;
                }

                // Template variables passed with the "report" WhatsApp template. The third value
                // names the document as a vehicle ledger.
                var virybles = new List<string> { "ALDAVEL", "Device", $"Vehicle Ledger" };
                var whatsappSender = new WhatsappSender.WhatsAppServiceUsingMeta();
                await whatsappSender.SendWhatsAppDocumentTemplateAsync(phoneNumber, pdfPath, virybles, "report");
                NotificationProvider.Info(Common.CommonInfo.Caption, $"Vehicle ledger send request completed for {partyName} ({phoneNumber}).");
            }
            catch (Exception ex)
            {
                log.Error("VehicleTransactionsDetailsViewModel - Send", ex);
                NotificationProvider.Error("Send", "Unable to send the vehicle ledger.");
            }
        }

        /// <summary>
        /// A new GenerateHtml instance is built on each call. Here it is used only to open the
        /// generated file.
        /// </summary>
        private GenerateHtml GetGenerateHtmlObject()
        {
            return new GenerateHtml(_commonFuncDI, _manageTransactions, _managePartner, _manageTransactionSetting);
        }

        /// <summary>
        /// Returns false without converting when the path is blank or the HTML file does not exist.
        /// Otherwise it returns the result of the headless Chrome converter.
        /// </summary>
        private bool GeneratePDF(string htmlPath)
        {
            if (string.IsNullOrWhiteSpace(htmlPath) || !File.Exists(htmlPath))
            {
                return false;
            }

            var htmlToPdf = new HtmlToPDFUsingChromeHeadLess();
            return htmlToPdf.ConvertHtmlToPDF(htmlPath, Path.ChangeExtension(htmlPath, ".pdf"));
        }

        /// <summary>
        /// Fills the printout model and renders it with the selected template into
        /// SystemFilePath/Temp/&lt;fileName&gt;.html. It returns that path, or null after showing
        /// an error. The vehicle number stands in as the client name, and address and phone come
        /// from the first row that has a Partner. Transactions are the possibly filtered rows,
        /// while the totals cover the whole list and are rounded to 2 places.
        /// </summary>
        private string GenerateTransactionReceipt(string fileName)
        {
            var transactionItemModels = TransactionItemModels ?? new List<TransactionItemModel>();
            var partnerTransactionDetailModel = new PartnerTransactionDetailModel
            {
                ClientName = _commonFuncDI.ReplaceInvalidCharForXml(_vehicleNumber ?? "Vehicle"),
                ClientMobile = List?.FirstOrDefault(x => x?.Partner != null)?.Partner?.Phone,
                ReceiptDate = DateTime.Now.ToString("dd/MM/yyyy"),
                StoreAddressLine1 = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreAddress),
                ClientAddress = _commonFuncDI.ReplaceInvalidCharForXml(List?.FirstOrDefault(x => x?.Partner != null)?.Partner?.Address ?? string.Empty),
                StoreEmail = Common.CommonInfo.StoreEmail,
                StoreName = _commonFuncDI.ReplaceInvalidCharForXml(Common.CommonInfo.StoreName),
                StoreWebsite = Common.CommonInfo.StoreWebsite,
                StoreMobileNumber = Common.CommonInfo.StoreMobileNumber,
                Transactions = transactionItemModels,
                Total = Math.Round(TotalTransactions, 2),
                ReferenceText = ReferenceText,
                WorkOrderNumberText = WorkOrderNumberText,
                ShipToNameText = ShipToNameText,
                ShipToAddressText = ShipToAddressText,
                WeightText = "Weight",
                QuantityText = "Quantity",
                GSTText = "GST",
                DescriptionText = "Description",
                NameText = "Name",
                TotalDebit = Math.Round(TotalDebit, 2),
                TotalCredit = Math.Round(TotalCredit, 2)
            };

            var exportPath = Path.Combine(Common.CommonInfo.SystemFilePath, "Temp");
            // Creating an existing directory does nothing, so this is safe on every print.
            Directory.CreateDirectory(exportPath);

            if (string.IsNullOrWhiteSpace(_selectedTemplate))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please select a transaction print template first.");
                return null;
            }

            var htmlPath = Path.Combine(exportPath, fileName + ".html");
            // For example, with the default template name this resolves to <app
            // folder>/Templates/TransactionTemplates/Sample3/invoice.html.
            var templatePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "TransactionTemplates", _selectedTemplate, "invoice.html");
            if (!File.Exists(templatePath))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Print template not found: " + templatePath);
                return null;
            }

            var transactionReceiptGenerator = new TransactionReceiptGenerator();
            transactionReceiptGenerator.GenerateTransactionReceipt(templatePath, htmlPath, partnerTransactionDetailModel);
            CommonLib.CommonFunc.CopyTemplateFiles(htmlPath, "Templates//TransactionTemplates//sample1");
            return htmlPath;
        }

        /// <summary>
        /// Reads the Payment node of the store-type settings file. It sets the template folder
        /// (default "Sample3") and the four column flags (default false). A missing file leaves
        /// earlier values in place. An exception is logged and swallowed, so values set before the
        /// failing read are kept.
        /// </summary>
        private void ReadVisibilityForPrint()
        {
            try
            {
                var filePath = Path.Combine(Common.CommonInfo.SystemFilePath, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));
                if (!File.Exists(filePath))
                {
                    return;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);

                // The node is located anywhere in the document by the tag name returned for
                // Payment transactions.
                var tagName = _commonFuncDI.GetNodeName(TransactionType.Payment, false);
                var node = xmlDoc.SelectSingleNode("//" + tagName);
                var templateFolderName = _commonFuncDI.GetTemplateFolderName(TransactionType.Payment, false);
                _selectedTemplate = _commonFuncDI.ReadeAttrAsStr(node, templateFolderName, "value", "Sample3");

                ShowReference = _commonFuncDI.ReadAttr(node, "ShowReferenceNumber", "visibility", false);
                ShowWorkOrderNumber = _commonFuncDI.ReadAttr(node, "ShowWorkOrderNumber", "visibility", false);
                ShowShipToName = _commonFuncDI.ReadAttr(node, "ShowShippedToName", "visibility", false);
                ShowShipToAddress = _commonFuncDI.ReadAttr(node, "ShowShippedToAddress", "visibility", false);
            }
            catch (Exception ex)
            {
                log.Error("VehicleTransactionsDetailsViewModel - ReadVisibilityForPrint", ex);
            }
        }

        /// <summary>
        /// Reads the column captions from the Sale node, not the Payment node used for the flags.
        /// Each attribute falls back to the same default as the field initializer, and errors are
        /// only logged.
        /// </summary>
        private void DefaultText()
        {
            try
            {
                var filePath = Path.Combine(Common.CommonInfo.SystemFilePath, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));

                if (!File.Exists(filePath))
                {
                    return;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);

                var tagName = _commonFuncDI.GetNodeName(TransactionType.Sale, false);
                var node = xmlDoc.SelectSingleNode("//" + tagName);
                WorkOrderNumberText = _commonFuncDI.ReadeAttrAsStr(node, "ShowWorkOrderNumber", "value", "Work Order Number");
                ReferenceText = _commonFuncDI.ReadeAttrAsStr(node, "ShowReferenceNumber", "value", "Reference");
                ShipToNameText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToName", "value", "Ship to Name");
                ShipToAddressText = _commonFuncDI.ReadeAttrAsStr(node, "ShowShippedToAddress", "value", "Ship to Address");
            }
            catch (Exception ex)
            {
                log.Error("VehicleTransactionsDetailsViewModel - DefaultText", ex);
            }
        }

        private bool _isFullRecords;
        private bool _isLast10Transactions;

        /// <summary>
        /// The setter reloads by vehicle number on every assignment, even when the value does not
        /// change. ApplyTransactionFilter does not read this flag.
        /// </summary>
        public bool IsFullRecords
        {
            get => _isFullRecords;
            set
            {
                SetProperty(ref _isFullRecords, value);
                ReloadVehicleTransactions();
            }
        }

        /// <summary>
        /// Setting this reloads the ledger, and the reload applies the last-10 trim through
        /// ApplyTransactionFilter.
        /// </summary>
        public bool IsLast10Transactions
        {
            get => _isLast10Transactions;
            set
            {
                SetProperty(ref _isLast10Transactions, value);
                ReloadVehicleTransactions();
            }
        }

        /// <summary>
        /// Keeps only the last 10 rows. Example: with 15 rows, 5 are skipped, and rows with serial
        /// numbers 6 to 15 remain, because the numbers were assigned before the trim.
        /// </summary>
        private void ApplyTransactionFilter()
        {
            if (_isLast10Transactions && TransactionItemModels != null && TransactionItemModels.Count > 10)
            {
                TransactionItemModels = TransactionItemModels.Skip(TransactionItemModels.Count - 10).ToList();
            }
        }

        /// <summary>
        /// Called only when both dates have values, so the Value accesses cannot throw. The query
        /// is given only the two dates. Error handling matches ReloadVehicleTransactions.
        /// </summary>
        private void ReloadVehicleTransactionsByDateRange()
        {
            try
            {
                UiServices.SetBusyState();
                var result = _manageTransactions.VehicleDetailsSearchByDateRange(_fromDate.Value, _toDate.Value);

                List = result ?? new List<TransactionHeadListEntity>();
                TransactionItemModels = GetVehicleTransactionItemModels(List);
                ApplyTransactionFilter();
                CalculateTotals(List);
            }
            catch (Exception ex)
            {
                log.Error("Vehicle transactions date range load error.", ex);
                List = new List<TransactionHeadListEntity>();
                TransactionItemModels = new List<TransactionItemModel>();
                CalculateTotals(List);
            }
        }

        /// <summary>
        /// SearchHeader is a plain auto-property with no change notification. It is set once here,
        /// and the dates are formatted as dd-MM-yyyy.
        /// </summary>
        private void SetSearchHeader()
        {
            if (_fromDate.HasValue && _toDate.HasValue)
            {
                SearchHeader = $"Date: {_fromDate.Value:dd-MM-yyyy} To {_toDate.Value:dd-MM-yyyy}";
            }
            else
            {
                SearchHeader = "Vehicle Number: " + _vehicleNumber;
            }
        }
    }
}
