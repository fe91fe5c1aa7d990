using Autofac;
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using ExtractPDFTextLib;
using ImageManagerApp.Services;
using Microsoft.Extensions.DependencyInjection;
using QRCoder;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.DocumentViewerViewer;
using Aldavel.ViewModel.Tables.Search;
using Aldavel.Views.DocumentViewer;
using Aldavel.Views.Tables.Edit;
using Aldavel.Views.Tables.Search;
using Color = System.Windows.Media.Color;
using DateTime = System.DateTime;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : Aldavel.ViewModel.Tables.Edit.EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
    {
        #region param Service

        /// <summary>
        /// The relay command is created on first access and cached in _documentCommand, so every
        /// binding shares one instance.
        /// </summary>
        public ICommand DocumentCommand => _documentCommand ?? (_documentCommand = new RelayCommand(ExecuteDocumentCommand));

        /// <summary>
        /// Opens a non-modal, maximized viewer for the current head id. Images the viewer reports
        /// on close land in _documents, which Save later passes to the write.
        /// </summary>
        private void ExecuteDocumentCommand(object obj)
        {
            Aldavel.Service.UiServices.SetBusyState();
            var viewModel = new DocumentViewerViewModel(DocumentType.Transaction, Item.Head.Id);
            var viewer = new DocumentViewer()
            {
                DataContext = viewModel
            };
            viewModel.RefrenceId = Item.Head.Id;
            viewModel.DocumentType = DocumentType.Transaction;
            viewModel.OnClose += ViewModel_OnClose;
            viewer.WindowState = WindowState.Maximized;
            // Unhooking OnClose when the window closes removes the viewer model's reference to
            // this view model, so later closes no longer write into _documents.
            viewer.Closed += (s, e) =>
            {
                viewModel.OnClose -= ViewModel_OnClose;
                viewer.DataContext = null;
            };
            viewer.Show();
        }

        /// <summary>
        /// The whole list is replaced rather than merged, so the most recent close decides which
        /// documents are saved.
        /// </summary>
        private void ViewModel_OnClose(List<ImageModel> images)
        {
            _documents = images;
        }

        #endregion

        #region Method

        /// <summary>
        /// Returns false on any validation failure, on any exception (whose stack trace is logged)
        /// and for "SaveNNew". Otherwise it returns true as soon as the write has been started,
        /// before its result is known. Param may be a command string such as "CreateCopy" or
        /// "SaveNNew", a bool, or null.
        /// </summary>
        protected override bool Save(object param)
        {

            try
            {
                Aldavel.Service.UiServices.SetBusyState();

                SetVisibility(false);

                // The setting is compared as an exact, case-sensitive string, so a value such as
                // "True" does not count as multi-user.
                if (_fileConfig.IsMultiUser == "true")
                {
                    if (!CommonLib.CommonFunc.CheckNet())
                    {
                        MessageBox.Show("Internet is required to run this application.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                        return false;
                    }
                }

                // When no partner with an id is selected, looks the party up by the typed text,
                // falling back to _partyName. It takes the first match only if that match has an
                // id. Bills of material skip this step.
                if (_transactionTypes != TransactionType.BillOfMaterial)
                {
                    if (SelectedPartner == null || SelectedPartner.Id == null)
                    {
                        var partyName = _partyText ?? _partyName;

                        if(partyName!=null)
                        {
                            var partners = _managePartner.GetPartyByName(partyName);

                            if (partners != null && partners.Count > 0)
                            {
                                if (partners[0].Id != null)
                                {
                                    SelectedPartner = partners[0];
                                }
                            }
                        }
                    }
                }

                
                TransactionBody.ForEach(x => x.IsReceiptNumberFocused = true);

                // Any message from ValidUQC stops the save. The messages are shown joined by
                // commas and Unit.pdf is opened from the application folder.
                var validationList = ValidUQC();

                if (validationList.Count > 0)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, string.Join(',', validationList));

                    ActivatorUtilities.CreateInstance<Aldavel.ViewModel.GenerateHtml>(_serviceProvider).OpenFile(AppDomain.CurrentDomain.BaseDirectory + "Unit.pdf");
                    return false;
                }

                log.Debug("Save " + ItemName);

                // CreateCopy clears the head and body ids, so the write inserts new rows instead
                // of updating the source. The new receipt number is generated on a background task
                // and awaited before the fields below are copied into the head.
                if (Convert.ToString(param) == "CreateCopy")
                {
                    Item.Head.Id = null;
                    TransactionDate = System.DateTime.Now;
                    TransactionBody.ForEach(x => x.Item.Body.Id = null);
                    // The generator runs on a pool thread while this thread blocks on GetResult,
                    // so Save stays synchronous.
                    ReceiptNumber = Task.Run(async () => await GenerateReceiptNumber()).GetAwaiter().GetResult();
                }

                // A transaction dated earlier than the stored first transaction date moves that
                // date back. If no first date is stored, nothing changes.
                if (Common.CommonInfo.FirstTransactionDate != null
                 && TransactionDate < Common.CommonInfo.FirstTransactionDate.Value)
                {
                    ChangeFirstTransactionDate(TransactionDate);
                }

                if (!PartyValidation(param))
                {
                    return false;
                }
                // Text that does not parse leaves receivedAmount at 0, so it counts as nothing
                // received.
                decimal.TryParse(_receivedAmount, out decimal receivedAmount);

                // With FinalPrice 1000, Credit gives Partial_Paid for 400 received, Paid for 1000
                // or 1200, and Unpaid for 0 or less. Cash is always Paid, and other modes keep the
                // status they had.
                if (SelectPaymentMode == InvoiceType.Cash.ToString())
                {
                    Item.Head.TransactionStatus = TransactionStatus.Paid;
                }
                if (SelectPaymentMode == InvoiceType.Credit.ToString())
                {
                    if (Convert.ToDecimal(receivedAmount) > decimal.Zero && Convert.ToDecimal(receivedAmount) < FinalPrice)
                        Item.Head.TransactionStatus = TransactionStatus.Partial_Paid;
                    else if (Convert.ToDecimal(receivedAmount) > decimal.Zero && Convert.ToDecimal(receivedAmount) >= FinalPrice)
                    {
                        Item.Head.TransactionStatus = TransactionStatus.Paid;
                    }
                    else
                    {
                        Item.Head.TransactionStatus = TransactionStatus.Unpaid;
                    }
                };

                Item.Head.UseWeightForMultiplication = _useWeightForMultiplicationPerTransaction;
                Item.Head.IsCancelledInvoice = _isCancelledInvoice;
                Item.Head.DueDate = _dueDate;
                Item.Head.ReceivedAmount = receivedAmount;
                // Runs when money was received, or when the head already links a payment
                // transaction, so an edit that drops the amount to 0 still reaches SavePayment.
                if (Item.Head.ReceivedAmount > 0 || !string.IsNullOrEmpty(Item.Head.PaymentTransactionId))
                {
                    SavePayment();
                }

                // Enum.Parse throws on a null or unknown name. The outer catch then logs it and
                // Save returns false.
                PaymentType paymentTypeSecond = (PaymentType)Enum.Parse(typeof(PaymentType), SelectedPaymentTypeSecond);
                SaveSecondPayment(paymentTypeSecond, _secondPaymentAmount);

                Item.Head.PaymentType = (PaymentType)Enum.Parse(typeof(PaymentType), _selectedPaymentType);
                Item.Head.SecondPaymentType = (PaymentType)Enum.Parse(typeof(PaymentType), _selectedPaymentTypeSecond);
                // Only single-user mode checks for duplicates: heads with the same receipt number
                // and type are listed, and a non-null result from ExceptCurrentTransaction rejects
                // the save.
                if (_fileConfig.IsMultiUser == "false")
                {
                    var transactionHeadList = _manageTransactions.ListHead(_receiptNumber, _transactionTypes);

                    if (ExceptCurrentTransaction(transactionHeadList) != null)
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Duplicate Receipt Number");
                        return false;
                    }
                }

                // A state must be chosen only for Sale or Purchase with GST marked, when there is
                // neither a stored nor a selected partner and the state is still the SELECT_TEXT
                // placeholder.
                if (Item.Partner == null && SelectedPartner == null)
                {
                    if (_transactionTypes == TransactionType.Sale || _transactionTypes == TransactionType.Purchase)
                    {
                        if (_selectedState == SELECT_TEXT && _isMarkNShowGST)
                        {
                            NotificationProvider.Error(Common.CommonInfo.Caption, "Please select state of Party.");
                            return false;
                        }
                    }
                }

                if (SelectedPartner != null)
                {
                    // Without a selected partner, PartnerId keeps whatever value the head already
                    // had.
                    Item.Head.PartnerId = SelectedPartner.Id;
                }

                Item.Head.TotalPrice = FinalPrice;
                // The party's state is preferred over the state picked on screen. IsIGSTVisible
                // compares it with the store's state to choose between IGST and the CGST/SGST halves.
                var shippedToIGST = SelectedPartner != null ? SelectedPartner.StateCode : CommonFunc.GetStateCodeByName(_selectedState);
                var isIGSTVisble = _commonFuncDI.IsIGSTVisible(shippedToIGST, Common.CommonInfo.StoreStateCode);
                // When GST is not marked, this 0 makes the IGST, CGST and SGST written below 0 as
                // well.
                Item.Head.GST = _isMarkNShowGST ? GST : 0;

                if (isIGSTVisble)
                {
                    Item.Head.IGST = _isMarkNShowGST ? Item.Head.GST : 0.00M;
                    Item.Head.CGST = Item.Head.SGST = 0.00M;
                }
                else
                {
                    // Intrastate tax is split evenly, so a GST of 18 gives CGST 9 and SGST 9. The
                    // other branch's fields are cleared, so a party that changes state keeps no
                    // stale tax.
                    Item.Head.CGST = _isMarkNShowGST ? Item.Head.GST / 2 : 0.00M;
                    Item.Head.SGST = _isMarkNShowGST ? Item.Head.GST / 2 : 0.00M;
                    Item.Head.IGST = 0.00M;
                }

                Item.Head.Date = TransactionDate;
                Item.Head.InvoiceDate = InvoiceDate;
                Item.Partner = SelectedPartner;
                // A registered partner clears the free-text party name to an empty string; only
                // unregistered parties keep it.
                Item.Head.PartyName = SelectedPartner != null ? "" : _partyName;
                Item.Head.WorkOrderNumber = _workOrderNumber;
                Item.Head.Address = _address;

                // The head still holds the stored number here, so a head "R10" edited to "R11" is
                // rejected when a payment references R10. This check has to come before the
                // assignment on the next step.
                if (!string.IsNullOrEmpty(Item.Head.ReceiptNumber)
                    && Item.Head.ReceiptNumber != _receiptNumber
                    && _manageTransactions.ListHeadPaymentByReference(Item.Head.ReceiptNumber).Count > 0)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Can't update receipt number cause it is already paid/partial paid.Please delete payment first to change receipt number.");
                    return false;
                }

                Item.Head.ReceiptNumber = _receiptNumber;
                Item.Head.InvoiceNumber = _invoiceNumber;
                Item.Head.MarkForGST = _isMarkNShowGST;
                Item.Head.PlaceOfSupply = GetPlaceOfSupply();
                Item.Head.DateAndTimeOfSupply = _dateAndTimeOfSupply;
                // CESS and round-off text that does not parse is stored as 0.
                decimal.TryParse(_CESS1, out decimal parsedResult);
                Item.Head.CESS1 = parsedResult;
                decimal.TryParse(_CESS2, out decimal parsedResult2);
                Item.Head.CESS2 = parsedResult2;
                Item.Head.OrderDate = _orderDate;
                Item.Head.Transporter = _transporter;
                Item.Head.NameOfReceiver = _nameOfReceiver;
                Item.Head.ShippedToName = _shippedToName;
                Item.Head.ShippedToAddress = _shippedToAddress;
                Item.Head.DispatchFrom = _dispatchFrom;
                Item.Head.InsuranceAmount = _insuranceAmount;
                Item.Head.PhoneNumber = _phoneNumber;
                Item.Head.GSTNumber = _gstNumber?.Trim() ?? "";
                Item.Head.AdhaarNumber = _adhaarNumber?.Trim() ?? "";
                Item.Head.StateCode = CommonFunc.GetStateCodeByName(_selectedState);
                decimal.TryParse(_roundOff, out var parsedRoundOff);
                Item.Head.RoundOff = parsedRoundOff;
                // Empty or null discount text becomes 0, because TryParse fails but the empty test
                // passes. Text such as "abc" is rejected.
                var cast = decimal.TryParse(_discountOnTotal, out var result1);

                if (cast || string.IsNullOrEmpty(_discountOnTotal))
                {
                    Item.Head.DiscountOnTotal = result1;
                }
                else if (_discountOnTotal != null)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Discount should be in decimal.");
                    return false;
                }

                // A discount type is required only when the discount is above 0. An unknown type
                // name makes Enum.Parse throw into the outer catch.
                if (!string.IsNullOrEmpty(_selectDiscountType))
                {
                    Item.Head.DiscountType = (DiscountTypeEnum)Enum.Parse(typeof(DiscountTypeEnum), _selectDiscountType);
                }
                else if (result1 > 0)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please select discount type.");
                    return false;
                }

                // The parsed output is stored whatever IsValidDecimal returns.
                CommonFunc.IsValidDecimal(_insurance, out decimal InsurancePercent);
                Item.Head.InsurancePercent = InsurancePercent;
                CommonFunc.IsValidDecimal(_unitOfManufacture, out decimal UnitOfManufacture);
                Item.Head.UnitofManufacture = UnitOfManufacture;

                Item.Head.ProductName = _productName;
                Item.Head.ProductId = _productId;
                Item.Head.ReferenceNumber = _referenceNumber;
                Item.Head.CompanyId = Common.CommonInfo.SelectedCompanyId;
                var bValid = true;
                var list = new List<TransactionBodyListEntity>();
                var transactions = RemoveBlankFromTransactionBody();
                var listProductCodes = new List<TransactionProductCodeEntity>();

                // Every remaining row is added to list before its checks run, and all row errors
                // are shown before the save is stopped.
                bValid = AddInList(bValid, list, transactions, listProductCodes);

                if (!bValid)
                    return false;

                // Products are added only when IsAllProductsUpdateValid passes. For purchases, the
                // average cost is recalculated whatever that check returned.
                if (_transactionTypes == TransactionType.Purchase || _transactionTypes == TransactionType.Sale)
                {
                    var isUpdateValid = true;
                    isUpdateValid = IsAllProductsUpdateValid(list, isUpdateValid);

                    if (isUpdateValid)
                    {
                        AddProducts(list);
                    }

                    if (_transactionTypes == TransactionType.Purchase)
                    {
                        UpdateAveragePurchaseCost(list);
                        _updateAveragePrice = false;
                    }
                }
                else
                {
                    SetIsEditedValue(false);
                }

                // The write is asynchronous. The continuation runs on the captured UI context, so
                // notifications, ResetNOpenNew and TriggerSaveEvent run on the dispatcher thread.
                // A false result shows the manager's ErrorMessage.
                _manageTransactions.AddOrModifyTransactionAsync(Item.Head, list, _documents)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Save error: " + t.Exception?.InnerException?.Message);
                    }

                    if (t.Result)
                    {
                        if (Convert.ToString(param) == "SaveNNew")
                        {
                            Aldavel.Service.UiServices.SetBusyState();
                            ResetNOpenNew();
                        }

                        TriggerSaveEvent();
                    }
                    else
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Save error: " + _manageTransactions.ErrorMessage);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

                // The edited flag is cleared at once, before the asynchronous write has finished.
                SetIsEditedValue(false);

                // In single-user mode a background sync starts unless param is a bool. The task is
                // not awaited, so Save never sees its failures.
                if (_fileConfig.IsMultiUser == "false")
                {
                    SyncHelper syncHelper = new(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);

                    if (!(param is bool))
                    {
                        Task.Run(async () => { await syncHelper.SyncDatabaseAsync(); });
                    }
                }

                // "SaveNNew" returns false even though the write has been started; the form is
                // reset by the continuation above.
                if (Convert.ToString(param) == "SaveNNew")
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Empties the grid to TOTAL_BLANK_ROWS blank rows and clears the party, tax and free-text
        /// fields. It clears the head id so the next save inserts a new row, and fetches a new
        /// receipt number on a pool thread, assigning ReceiptNumber from that thread when it
        /// arrives.
        /// </summary>
        private void ResetNOpenNew()
        {
            TransactionBody.Clear();
            GenerateBlankRowForGrid(TOTAL_BLANK_ROWS);
            _partyTextPreFilled = true;
            CGST = 0;
            SGST = 0;
            TotalPrice = 0;
            FinalPrice = 0;
            SelectedPartner = null;
            PartyName = null;
            PartyStatecode = null;
            _partyTextPreFilled = true;
            RemainingBalance = 0;
            WorkOrderNumber = "";
            ReferenceNumber = "";
            VehicleNumber = "";
            ShippedToAddress = "";
            ShippedToName = "";
            Transporter = "";
            Address = "";
            PartyText = "";
            Item.Partner = null;
            Item.Head.Id = null;
            TransactionDate = System.DateTime.Now;
            Task.Run(async () => { ReceiptNumber = await GenerateReceiptNumber(); });
        }

        /// <summary>
        /// The state comes first from the shipped-to party, then from the selected partner, then
        /// from the state chosen on screen. It is formatted as code, hyphen, name, so code "07" and
        /// state "Delhi" give "07-Delhi".
        /// </summary>
        private string GetPlaceOfSupply()
        {
            if (!string.IsNullOrEmpty(Item.Head.ShippedToId))
            {
                // Only the first party returned for ShippedToId is used.
                PartnerEntity partner = _managePartner.GetParty(Item.Head.ShippedToId).FirstOrDefault();
                return $"{partner.StateCode}-{partner.State}";
            }
            else if (_selectedPartner != null)
            {
                return $"{_selectedPartner.StateCode}-{_selectedPartner.State}";
            }
            else
            {
                return $"{CommonFunc.GetStateCodeByName(_selectedState)}-{_selectedState}";
            }
        }

        public bool ShowWorkOrderNumber
        {
            get
            {
                return _showWorkOrderNumber;
            }

            set
            {
                SetProperty(ref _showWorkOrderNumber, value);
            }
        }

        /// <summary>
        /// WorkOrderNumber and Address back the fields that Save copies into the head.
        /// </summary>
        public string WorkOrderNumber
        {
            get
            {
                return _workOrderNumber;
            }

            set
            {
                SetProperty(ref _workOrderNumber, value);
            }
        }
        public string Address
        {
            get
            {
                return _address;
            }

            set
            {
                SetProperty(ref _address, value);
            }
        }

        /// <summary>
        /// Rows with a price or quantity of 0 or less, or with no product, are skipped. Each
        /// qualifying product is written back through ModifyProduct on its own.
        /// </summary>
        private void UpdateAveragePurchaseCost(List<TransactionBodyListEntity> list)
        {
            foreach (var tbe in list)
            {
                if (!(tbe.Body.Price <= decimal.Zero)
                 && !(tbe.Body.Quantity <= decimal.Zero)
                 && tbe.Product != null)
                {
                    var remainingQuantity = _manageTransactions.GetRemainingQuantity(tbe.Product.Id, _receiptNumber);
                    decimal? result = tbe.Product.AverageCostPrice;

                    // When no stock remains, the row price becomes the average cost, so an average
                    // of 10 with 10 bought at 16 gives 16.
                    if (remainingQuantity > decimal.Zero)
                    {
                        decimal? avgCalculation = null;
                        decimal cal = 0;

                        // On a row's first save this is a weighted average: an average of 10 over
                        // 20 remaining plus 10 bought at 16 gives (200 + 160) / 30 = 12. The flag
                        // set here sends later saves of the same row to the other branch.
                        if (tbe.Body.IsAvergateCostCalculated == null || tbe.Body.IsAvergateCostCalculated == false)
                        {
                            var sum = result * remainingQuantity;
                            var multiple = tbe.Body.Price * tbe.Body.Quantity;
                            var sum2 = sum + multiple;
                            cal = remainingQuantity + tbe.Body.Quantity;
                            avgCalculation = sum2 / cal;
                            tbe.Body.IsAvergateCostCalculated = true;
                        }
                        else
                        {
                            // Re-edit: the stored row is backed out of the current average, then
                            // the edited row is blended in. With an average of 12 and 20
                            // remaining, removing a stored 10 at 16 gives (30 × 12 − 160) / 20 =
                            // 10. An edited 10 at 19 then gives (200 + 190) / 30 = 13.
                            var filteredValue = _manageTransactions.ListBodyById(tbe.Body.Id).FirstOrDefault();
                            var sum = (remainingQuantity + filteredValue.Body.Quantity) * tbe.Product.AverageCostPrice;
                            var multiple = filteredValue.Body.Price * filteredValue.Body.Quantity;
                            decimal? minus = sum - multiple;
                            cal = remainingQuantity;
                            var avg = minus / cal;
                            var sum2 = avg * remainingQuantity;
                            var multiple2 = tbe.Body.Price * tbe.Body.Quantity;
                            var sum3 = sum2 + multiple2;
                            cal = remainingQuantity + tbe.Body.Quantity;
                            avgCalculation = sum3 / cal;
                        }

                        tbe.Product.AverageCostPrice = avgCalculation.GetValueOrDefault();
                    }
                    else
                    {
                        tbe.Product.AverageCostPrice = tbe.Body.Price;
                    }

                    _manageProducts.ModifyProduct(tbe.Product);
                }
            }
        }

        /// <summary>
        /// Bills of material and work order entries always pass. Other types are checked only for a
        /// new, non-cash sale with no partner and a party name other than "Cash".
        /// </summary>
        private bool PartyValidation(object param)
        {
            if (_transactionTypes == TransactionType.BillOfMaterial || _transactionTypes == TransactionType.WorkOrderEntry)
            {
                return true;
            }

            if (SelectedPartner == null
                && PartyName != InvoiceType.Cash.ToString()
                && _selectPaymentMode != InvoiceType.Cash.ToString()
                && !IsEdit())
            {
                // AddNewParty is tried first; the messages below cover the case where it adds
                // nothing.
                var isPartyAdded = AddNewParty();

                if (!isPartyAdded && string.IsNullOrEmpty(_partyName))
                {
                    var isSilentSave = false;

                    // A param of "True" or true counts as a silent save and skips the missing-name
                    // alert, so the credit message is shown instead. A null param also falls
                    // through to that message.
                    if (param != null)
                    {
                        bool.TryParse(param.ToString(), out isSilentSave);
                    }

                    if (param != null && !isSilentSave)
                    {
                        NotificationProvider.Alert(Common.CommonInfo.Caption, "Can't save without a customer name. Please select or type.");
                        return false;
                    }

                    NotificationProvider.Error(Common.CommonInfo.Caption, "You can't sale in credit to new customer. This customer must be added.");
                    return false;
                }

                if (!isPartyAdded && !string.IsNullOrEmpty(_partyName))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "You can't sale in credit to new customer. This customer must be added.");
                    return false;
                }

                // A new record with a typed name but the placeholder state passes when GST is not
                // marked. Otherwise it always fails, and the message is suppressed only when this
                // is a silent save and the user has already been asked once.
                if (_selectedState == SELECT_TEXT
                    && (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
                    && SelectedPartner == null
                    && !string.IsNullOrEmpty(_partyName))
                {
                    if (!MarkNShowGST)
                    {
                        return true;
                    }

                    var isSilentSave = false;

                    if (param != null)
                    {
                        bool.TryParse(param.ToString(), out isSilentSave);
                    }

                    if (!_alreadyAskedStateForSelection || !isSilentSave)
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Please select state.");
                    }

                    _alreadyAskedStateForSelection = true;
                    return false;
                }
            }

            return true;
        }

        #region Issue Bill of Material

        /// <summary>
        /// The flag is set on the head before the synchronous write, and an already-issued head
        /// returns early with a notice.
        /// </summary>
        public override void IssueBillOfMaterial(object obj)
        {
            if (Item.Head.IsBillOfMaterrialIssued.GetValueOrDefault())
            {
                NotificationProvider.Info("Aldavel", "Bill of Material Already Issued.");
                return;
            }

            Item.Head.IsBillOfMaterrialIssued = true;

            if (_manageTransactions.AddOrModifyTransaction(Item.Head))
            {
                NotificationProvider.Info("Aldavel", "Bill of Material Issued Successfully.");
            }
            else
            {
                NotificationProvider.Error("Aldavel", "Some Issue in Conversion.Please Restart the Application.");
            }
        }

        #endregion

        #endregion

        #region Item List Operation

        /// <summary>
        /// With an entity given, its product is assigned directly and null is returned. Otherwise a
        /// modal search dialog opens. On multi-selection the first item is assigned and the rest
        /// are returned for the caller to handle; cancelling or an exception returns null.
        /// </summary>
        public List<ProductBatchNumberListEntity> OpenProductList(object lastDiscount, ProductBatchNumberListEntity productBatchNumberListEntity = null)
        {

            try
            {
                SearchableItemWindow dialog = null;
                ProductsSearchViewModel viewModel = null;

                if (productBatchNumberListEntity != null)
                {
                    AssignProduct(lastDiscount, productBatchNumberListEntity.ProductId);
                    return null;
                }

                if (productBatchNumberListEntity == null)
                {
                    viewModel = ActivatorUtilities.CreateInstance<ProductsSearchViewModel>(_serviceProvider);

                    dialog = new SearchableItemWindow
                    {
                        DataContext = viewModel

                    };
                }
                CommonAldavel.TopMostWindow(dialog);
                var result = dialog?.ShowDialog();

                if (result == true && viewModel?.SelectedItems?.Count > 0)
                {
                    if (result == true)
                    {
                        AssignProduct(lastDiscount, viewModel.SelectedItems.FirstOrDefault().ProductId);
                    }

                    // RemoveAt changes the view model's own SelectedItems, and that same list is
                    // returned.
                    viewModel.SelectedItems.RemoveAt(0);

                    return viewModel.SelectedItems;
                }

                // On a single pick, SelectedProductId is preferred over the selected item's
                // ProductId.
                var selectedProductId = !string.IsNullOrEmpty(viewModel.SelectedProductId) ? viewModel.SelectedProductId : viewModel.SelectedItem?.ProductId;

                if (result == true)
                {
                    if (viewModel.SelectedItem != null || !string.IsNullOrEmpty(viewModel.SelectedProductId))
                    {
                        AssignProduct(lastDiscount, selectedProductId);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }

            return null;
        }

        /// <summary>
        /// Takes the first product found for the id and sets ProductName and ProductId, which Save
        /// copies into the head.
        /// </summary>
        private void AssignProduct(object lastDiscount, string productId)
        {
            ProductListEntity productListEntity = _manageProducts.GetProductById(productId).FirstOrDefault();

            ProductName = productListEntity.Name;
            ProductId = productListEntity.Id;
        }

        /// <summary>
        /// Stamps each row body with the selected company and its grid index, then adds the row to
        /// list. The bValid passed in is returned, turned false by any failed expiry check.
        /// </summary>
        private bool AddInList(bool bValid, List<TransactionBodyListEntity> list,
           IEnumerable<BindableTransactionBodyListEntity> transactions, List<TransactionProductCodeEntity> listProductCodes)
        {
            foreach (var tran in transactions)
            {
                tran.Item.Body.CompanyId = Common.CommonInfo.SelectedCompanyId;
                tran.Item.Body.Index = tran.Index;
                list.Add(tran.Item);

                // Expiry dates are checked only for product rows in a medical store.
                if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType) && IsItProduct(tran))
                {
                    // default(DateTime) is 1 January of year 1 at midnight, so this skips unset
                    // dates. The inner test catches every other date that falls in year 1.
                    if (tran.Item.Body.ExpiryDate != default(DateTime))
                    {
                        if (tran.Item.Body.ExpiryDate.Year == 1)
                        {
                            NotificationProvider.Error("Error", $"Expiry date is not valid for item {tran.Item.Product.Name}. It should be in this format MM/yyyy");
                            bValid = false;
                        }

                        if (!CommonFunc.ValidateExpiryDate(tran.Item.Body.ExpiryDate, out string message))
                        {
                            NotificationProvider.Error("Error", $"{message} For product {tran.Item.Product.Name}");
                            bValid = false;
                        }
                    }
                }
            }

            return bValid;
        }

        #endregion
    }
}
