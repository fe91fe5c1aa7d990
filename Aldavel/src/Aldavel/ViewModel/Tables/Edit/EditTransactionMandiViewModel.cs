/*
 * Edits a mandi purchase or sale as a grid of row view models, where each row may name its own
 * partner, keeps running totals, saves, and prints an invoice. The constructor reads the keyboard
 * mode, picks a receipt number, loads stored rows when the head has an Id, then appends 15 blank
 * rows and forces every row to the percentage discount type. Row events for quantity changes and
 * deletion call back into OnCollectionChanged, which recomputes the totals. Save groups the filled
 * rows by PartnerId and writes one head per partner, reusing the edited head for the first group
 * and the heads kept in _partyHeads for later groups. Print fills an InvoiceModel into an HTML
 * template in the temp folder and opens it as a PDF, or as HTML when conversion fails.
 */
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DevExpress.Mvvm.Native;
using EntityLayer;
using EntityLayer.ListEntity;
using GSTRAPI;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Aldavel.GenerateHtml;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Model.ViewModelBase;
using Aldavel.Views.Tables.Edit;
using Aldavel.ViewModel.Tables.Search;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class EditTransactionMandiViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo
    {
        /// <summary>
        /// Logger named after the declaring type and shared by every instance; Print,
        /// ChangeTransactionBody and OpenProductList report caught exceptions through it.
        /// </summary>
        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Services arrive through the constructor, and the partner, product and transaction
        /// services are passed on to every row it creates.
        /// </summary>
        IManagePartners _managePartner = null;
        IManageProducts _manageProducts = null;
        IManageCompanyInformation _manageCompanyInformation = null;
        IManageTransactions _manageTransactions = null;
        /// <summary>
        /// Lets OpenProductList build the product search view model with ActivatorUtilities, which
        /// takes the constructor arguments from this provider.
        /// </summary>
        private IServiceProvider _serviceProvider;

        PartnerEntity _selectedPartner = null;

        #region Skip logic
        /// <summary>
        /// Copied onto every row when it is created; when true, SelectRow ignores double clicks.
        /// </summary>
        public bool IsKeyboardBased { get; set; }
        public bool IsMouseBased { get; set; }
        /// <summary>
        /// Sets the input mode from the KeyboardBased attribute of the first Application element in
        /// common_setting.xml, defaulting to "False". If the file is missing, both flags stay
        /// false. Text other than True or False, in any case, makes Convert.ToBoolean throw, and
        /// that exception leaves the constructor.
        /// </summary>
        private void ReadVisibilityForApplication()
        {
            var fileName = CommonInfo.SystemFilePath + "//common_setting.xml";

            if (!File.Exists(fileName))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);

            var node = doc.SelectSingleNode("//Application");
            var value = _commonFuncDI.ReadeAttrAsStr(node, "KeyboardBased", "value", false.ToString());
            IsKeyboardBased = Convert.ToBoolean(value);
            // The two flags are always opposites once the file has been read.
            IsMouseBased = !IsKeyboardBased;
        }
        #endregion

        #region Print
        /// <summary>
        /// Shows the busy state, then renders the invoice with the current template. Any failure is
        /// logged by its stack trace only, so the user sees no message.
        /// </summary>
        protected override void Print(object parameter)
        {
            try
            {
                UiServices.SetBusyState();
                PrintInvoice("InvoiceTemplates", _selectedTemplate);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the invoice as a PDF written beside it, or the HTML itself when the PDF cannot be
        /// made.
        /// </summary>
        private void PrintHelpPage(string filePath)
        {
            // The PDF takes the HTML path with its extension swapped, so "inv.html" becomes
            // "inv.pdf" in the same folder.
            var pdfPath = Path.ChangeExtension(filePath, ".pdf");
            var generateHtml = new GenerateHtml();
            if (new Html2Pdf.HtmlToPDFUsingChromeHeadLess().ConvertHtmlToPDF(filePath, pdfPath))
            {
                generateHtml.OpenFile(pdfPath);
            }
            else
            {
                generateHtml.OpenFile(filePath);
            }
        }
        /// <summary>
        /// Names the template subfolder under Templates/InvoiceTemplates. This class only sets it
        /// here, so Print always uses this template.
        /// </summary>
        private string _selectedTemplate = "sample1";
        /// <summary>
        /// Builds a file name from the current time, empties the temp folder, writes the invoice
        /// HTML there and opens it.
        /// </summary>
        private void PrintInvoice(string folderName, string type)
        {
            // Date in yyyy-MM-dd followed by the culture's long time string. After colons and
            // spaces are stripped below, a time of "10:15:30 AM" adds "101530AM" after the date.
            var fileName = $"{DateTime.Now.ToString("yyyy-MM-dd")}{DateTime.Now.ToLongTimeString()}";
            var tempPath = _commonFuncDI.GetTempPath();

            // The whole temp folder is deleted before GenerateInvoice writes into it, so files
            // from earlier prints do not pile up. Deletion errors are ignored.
            ClearDirectory(tempPath);
            fileName = fileName.Replace(":", "").Replace(" ", "");

            var path = GenerateInvoice(fileName, folderName, type);

            PrintHelpPage(path);
        }

        /// <summary>
        /// Reads invoice.html from Templates/&lt;folderName&gt;/&lt;type&gt; under the application
        /// base folder and renders the model into &lt;temp&gt;\&lt;fileName&gt;.html. It then calls
        /// CopyTemplateFiles with that output path and the relative template folder, and returns
        /// the output path.
        /// </summary>
        private string GenerateInvoice(string fileName, string folderName = "InvoiceTemplates", string type = "sample1")
        {
            var products = GetProducts();
            InvoiceGenerator invoiceGenerator = new InvoiceGenerator();
            InvoiceModel invoiceModel = GetInvoiceModel(products);

            var tempPath = _commonFuncDI.GetTempPath();
            // With tempPath "T" and fileName "N", the output path is "T\N.html".
            tempPath = tempPath + @"\" + fileName + ".html";

            var modifiedPath = AppDomain.CurrentDomain.BaseDirectory + "Templates//" + folderName + "//" + type + "//invoice.html";
            invoiceGenerator.GenerateInvoice<InvoiceModel>(modifiedPath, tempPath, invoiceModel);

            CommonFunc.CopyTemplateFiles(tempPath, "Templates//" + folderName + "//" + type);
            return tempPath;
        }

        /// <summary>
        /// Builds the invoice data from Item.Head, from Item.Partner or, when that is null, from
        /// SelectedPartner, and from the store settings in CommonInfo. Monetary text is formatted
        /// with CommonInfo.CurrencyType to two decimals.
        /// </summary>
        private InvoiceModel GetInvoiceModel(List<Product> products)
        {
            // Two QR images: one encodes the store mobile number and is used as the UPI payment
            // image. The other joins the e-way bill number, the store GST number and the e-way
            // bill date with "/".
            var qrCodeMobileImagePath = _commonFuncDI.GenerateQRCode(CommonInfo.StoreMobileNumber);
            var qrCodeInvoiceImagePath = _commonFuncDI.GenerateQRCode(Item.Head.EWayBillNumber + "/" + CommonInfo.GstNumber + "/" + Item.Head.EwayBillDate.ToString());
            // With MarkNShowGST on, the grand total is FinalPrice, otherwise TotalPrice, both
            // rounded to 2 places.
            var totalValue = Item.Head != null ? (_isMarkNShowGST ? Math.Round(FinalPrice, 2) : Math.Round(TotalPrice, 2)) : _finalPrice;
            decimal deposit = 0;
            if (Item.Head != null)
            {
                // Payment is all or nothing. A Paid head of total 1500 gives Deposited 1500 and
                // Balance 0, and an Unpaid head gives Deposited 0 and Balance 1500.
                deposit = Item.Head.TransactionStatus == CommonLib.TransactionStatus.Paid ? totalValue : 0;
            }
            var dueAmount = totalValue - deposit;
            // The partner's state name is converted to its state code.
            var clientStateCode = Item.Partner != null ? CommonFunc.GetStateCodeByName(Item.Partner.State) : CommonFunc.GetStateCodeByName(this.SelectedPartner.State);
            // Sums Quantity over every grid row, the blank padding rows included, while
            // GetProducts lists only filled rows.
            decimal quantity = TransactionBody.Sum(x => Convert.ToDecimal(x.Quantity));
            InvoiceModel invoiceModel = new InvoiceModel
            {
                ClientName = Item.Partner != null ? Item.Partner.Name : this.SelectedPartner.Name,
                ClientState = Item.Partner != null ? Item.Partner.State : this.SelectedPartner.State,
                ClientStateCode = clientStateCode,
                ClientGST = Item.Partner != null ? Item.Partner.GSTNumber : this.SelectedPartner.GSTNumber,
                ClientMobile = Item.Partner != null ? Item.Partner.Phone : this.SelectedPartner.Phone,
                ClientAddress = Item.Partner != null ? _commonFuncDI.ReplaceInvalidCharForXml(Item.Partner.Address) : _commonFuncDI.ReplaceInvalidCharForXml(this.SelectedPartner.Address),
                ClientPincode = Item.Partner != null ? Item.Partner.Pincode : this.SelectedPartner.Pincode,
                ClientLicenseNumber = Item.Partner != null ? Item.Partner.LicenseNumber : this.SelectedPartner.LicenseNumber,
                BankName = CommonInfo.BankName,
                PanCardNumber = CommonInfo.StorePanCard,
                BankAccountNumber = CommonInfo.BankAccountNumber,
                BankIFSCCode = CommonInfo.BankIFSCCode,
                BankBranch = CommonInfo.BankBranch,
                AccountHolderName = CommonInfo.AccountHolderName,
                ValueOfGoods = System.Convert.ToString(Item.Head.TotalPrice - Item.Head.GST),
                InvoiceDate = Item.Head != null ? Item.Head.Date.ToString("dd/MM/yyyy") : DateTime.Now.ToString("dd/MM/yyyy"),
                InvoiceNumber = Item.Head != null ? (Item.Head.ReceiptNumber != null ? Item.Head.ReceiptNumber : _receiptNumber) : "0",
                StoreAddressLine1 = _commonFuncDI.ReplaceInvalidCharForXml(CommonInfo.StoreAddress),
                StoreEmail = CommonInfo.StoreEmail,
                StoreName = CommonInfo.StoreName,
                StoreWebsite = CommonInfo.StoreWebsite,
                StoreGST = CommonInfo.GstNumber,
                StoreState = CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode),
                StoreStateCode = CommonInfo.StoreStateCode,
                StoreMobileNumber = CommonInfo.StoreMobileNumber,
                StoreLicenseNumber = CommonInfo.StoreLicenseNumber,
                PlaceOfDispatch = CommonInfo.StoreAddress + ", " + CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode) + "-" + CommonInfo.StorePincode,
                DueDate = DateTime.Now.ToString("dd/MM/yyyy"),
                Products = products,
                Total = _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.TotalPrice, 2), CommonInfo.CurrencyType, 2),
                TotalDiscount = _commonFuncDI.ConvertNumberToCurrency(Math.Round(this.TotalDiscount, 2), CommonInfo.CurrencyType, 2),
                TotalDiscountInPercentage = "0",
                GrandTotal = _commonFuncDI.ConvertNumberToCurrency(totalValue, CommonInfo.CurrencyType, 2),
                Deposited = _commonFuncDI.ConvertNumberToCurrency(deposit, CommonInfo.CurrencyType, 2),
                Balance = _commonFuncDI.ConvertNumberToCurrency(dueAmount, CommonInfo.CurrencyType, 2),
                VehicleNumber = Item.Head.VehicleNumber,
                EWayBillNumber = Item.Head.EWayBillNumber,
                EWayBillDate = Item.Head.EwayBillDate.ToString(),
                ValidUpto = Item.Head.ValidUpto.HasValue ? Item.Head.ValidUpto.Value.ToString("dd/MM/yyyy") : "",
                DocumentDate = Item.Head.EwayBillDate.ToString(),
                AmountInWords = CommonLib.NumberToWords.ConvertAmount(Convert.ToDouble(Item.Head.TotalPrice)),
                Distance = Item.Head.Distance.HasValue ? Item.Head.Distance.ToString() + "Kms" : "",
                QRCodeImagePath = qrCodeInvoiceImagePath,
                QRCodeUPIPayment = qrCodeMobileImagePath,
                Description = _commonFuncDI.ReplaceInvalidCharForXml(Item.Head.Description),
                TotalQuantity = Convert.ToString(quantity)
            };
            return invoiceModel;
        }

        /// <summary>
        /// Turns the filled rows into invoice line items in grid order, and only the purchase and
        /// sale types produce lines. Quantity is shown as quantity plus free, so 10 and 2 give
        /// "10+2". Prices and GST are rounded to 2 places, so 12.346 becomes "12.35".
        /// </summary>
        private List<Product> GetProducts()
        {
            int snumber = 1;
            List<Product> products = new List<Product>();
            foreach (var item in RemoveBlankFromTransactionBody())
            {
                // For a purchase, each filled row gives one line with the next serial number from
                // 1, plus HSN, batch, two-digit expiry year, packing, discount and CESS.
                if (TransactionType == TransactionType.Purchase)
                {
                    products.Add(new Product
                    {
                        SNumber = (snumber++).ToString(),
                        Name = item.ProductName,
                        Quantity = Convert.ToString(item.Quantity) + "+" + Convert.ToString(item.Free),
                        UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2)),
                        GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                        Price = Convert.ToString(Math.Round(item.SumPrice, 2)),
                        ShowGST = item.ShowGST,
                        HSNCode = item.HSNCode,
                        BatchNumber = item.BatchNumber,
                        ExpiryDate = _commonFuncDI.ConvertYearToTwoDigit(item.ExpiryDate),
                        Packing = item.Packing,
                        Discount = item.Discount,
                        AdCESS = item.CESS
                    });
                }
                if (TransactionType == TransactionType.Sale)
                {
                    products.Add(new Product
                    {
                        SNumber = (snumber++).ToString(),
                        Name = item.ProductName,
                        Quantity = Convert.ToString(item.Quantity) + "+" + Convert.ToString(item.Free),
                        UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2)),
                        GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                        Price = Convert.ToString(Math.Round(item.SumPrice, 2)),
                        ShowGST = item.ShowGST,
                        HSNCode = item.HSNCode,
                        BatchNumber = item.BatchNumber,
                        ExpiryDate = _commonFuncDI.ConvertYearToTwoDigit(item.ExpiryDate),
                        Packing = item.Packing,
                        Discount = item.Discount,
                        AdCESS = item.CESS
                    });
                }
                if (TransactionType == TransactionType.Sale)
                {
                    products.Add(new Product
                    {
                        Name = item.ProductName,
                        Quantity = Convert.ToString(item.Quantity) + "+" + Convert.ToString(item.Free),
                        UnitPrice = Convert.ToString(Math.Round(Convert.ToDecimal(item.Price), 2)),
                        GST = Convert.ToString(Math.Round(item.GSTPerItem, 2)),
                        Price = Convert.ToString(Math.Round(item.SumPrice, 2)),
                        ShowGST = item.ShowGST,
                        AdCESS = item.CESS
                    });
                }
            }
            return products;
        }

        /// <summary>
        /// Deletes the folder and everything in it. Any exception, such as a missing folder or a
        /// locked file, is swallowed so printing goes on.
        /// </summary>
        private void ClearDirectory(string tempPath)
        {
            try
            {
                Directory.Delete(tempPath, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GetInvoiceModel reads the client details from this partner when Item.Partner is null.
        /// </summary>
        public EntityLayer.PartnerEntity SelectedPartner { get; set; }

        /// <summary>
        /// The base constructor has to supply Item with a non-null Head, because the first line
        /// reads Item.Head.Date.
        /// </summary>
        public EditTransactionMandiViewModel(TransactionHeadListEntity item, IManagePartners managePartner, IManageProducts manageProducts, IManageCompanyInformation manageCompanyInformation, bool newRecord, string itemName, CommonLib.TransactionType transactionType, CommonLib.ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst, IManageTransactions manageTransactions, IServiceProvider serviceProvider) : base(item, newRecord, itemName, transactionType, commonFuncDI, fileConfigGst)
        {
            // The entry date starts as the stored head date; Save writes it back to every head.
            this.TransactionDate = this.Item.Head.Date;

            this._transactionTypes = transactionType;
            this._commonFuncDI = commonFuncDI;
            this._managePartner = managePartner;
            this._manageProducts = manageProducts;
            this._manageCompanyInformation = manageCompanyInformation;
            this._manageTransactions = manageTransactions;
            this._fileConfigGst = fileConfigGst;

            IsEntryDateFocused = true;
            this._serviceProvider = serviceProvider;
            // The keyboard mode is read before the rows are made, as each row takes it.
            ReadVisibilityForApplication();

            // The receipt number is chosen before rows are loaded, and Save later stamps it on the
            // first head.
            GenerateReceiptNumber();
            // Stored rows are loaded only for a head that already has an Id.
            if (!string.IsNullOrEmpty(this.Item.Head.Id))
            {
                OnEdit();
            }
            // Blank rows come after the loaded ones, so their Index values continue from the
            // loaded count.
            GenerateBlankRowForGrid();
            // Runs after the blank rows exist, so stored and blank rows alike get the discount
            // type.
            ChangeTransactionBody();
            this.SettingVisibility = Visibility.Collapsed;
            this._manageTransactions = manageTransactions;
        }

        /// <summary>
        /// Sets the DiscountType of every row, as the text "Percentage". Errors are logged only.
        /// </summary>
        private void ChangeTransactionBody()
        {
            try
            {
                TransactionBody.ForEach(x =>
                {
                    x.DiscountType = DiscountTypeEnum.Percentage.ToString();
                });
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        #endregion

        #region Delete selected Row
        /// <summary>
        /// Created on first read. The command can always execute, and DeleteRow decides what it
        /// acts on.
        /// </summary>
        ICommand _deleteRowCommand;
        public ICommand DeleteRowCommand
        {
            get
            {
                if (_deleteRowCommand == null)
                {
                    _deleteRowCommand = new RelayCommand(DeleteRow,
                        s => true);
                }
                return _deleteRowCommand;
            }
        }

        /// <summary>
        /// Acts only on a mandi row and only after the user confirms. It then removes the row and
        /// recomputes the totals. The remaining rows keep their Index values, so indexes can have
        /// gaps that GetNextRow has to step over.
        /// </summary>
        void DeleteRow(object obj)
        {
            if (obj is BindableTransactionMandiBodyListEntity)
            {
                BindableTransactionMandiBodyListEntity item = obj as BindableTransactionMandiBodyListEntity;
                if (item != null)
                {
                    if (MessageBox.Show("Do you want to Delete selected row?",
                        Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo)
                        == MessageBoxResult.Yes)
                    {
                        TransactionBody.Remove(item);
                        OnCollectionChanged(null, null);
                    }
                }
            }
        }
        #endregion


        #region SelectRow
        /// <summary>
        /// Created on first read and bound to SelectRow; the setter lets a binding replace it.
        /// </summary>
        ICommand _mouseDoubleClickedCommand;
        public ICommand MouseDoubleClickedCommand
        {
            get
            {
                if (_mouseDoubleClickedCommand == null)
                {
                    _mouseDoubleClickedCommand = new RelayCommand(SelectRow,
                        s => true);
                }
                return _mouseDoubleClickedCommand;
            }
            set
            {
                SetProperty(ref _mouseDoubleClickedCommand, value);
            }
        }

        /// <summary>
        /// In mouse mode, a double click on a row with no product moves the selection to the first
        /// blank row after the last filled one. Assigning SelectedBody runs its setter, which opens
        /// the party list for a blank row.
        /// </summary>
        void SelectRow(object parameter)
        {
            if (IsKeyboardBased)
                return;

            if (parameter is BindableTransactionBodyListEntity &&
                (string.IsNullOrEmpty((parameter as BindableTransactionBodyListEntity).ProductName)))
            {
                // With filled rows at Index 0 to 2, this gives 2, and GetNextRow then returns the
                // blank row with Index 3.
                int rowIndex = GetLastFilledRow();
                BindableTransactionMandiBodyListEntity selectedItem = GetNextRow(rowIndex);
                SelectedBody = selectedItem;
            }
        }
        #endregion


        /// <summary>
        /// Wraps each stored body row of the head in a row view model. Indexes run from 0 in stored
        /// order, the row events are wired as for blank rows, and the keyboard flag is copied. The
        /// edited flag is then cleared, so loading alone does not mark the transaction changed.
        /// </summary>
        private void OnEdit()
        {
            List<TransactionMandiBodyListEntity> transctionBody = BusinessLayer.ManageTransactionsMandi.ListBody(this.Item.Head.Id);
            int index = 0;
            foreach (TransactionMandiBodyListEntity item in transctionBody)
            {
                BindableTransactionMandiBodyListEntity bindableItem = new BindableTransactionMandiBodyListEntity(item, _managePartner, _manageProducts, _manageTransactions, this._transactionTypes);

                bindableItem.Index = index++;
                bindableItem.OnUpdateQuantity += new BindableTransactionMandiBodyListEntity.UpdateQuantityDlg(BindableList_OnUpdateQuantity);
                bindableItem.OnSave += new BindableTransactionMandiBodyListEntity.SaveDelg(BindableList_OnSave);
                bindableItem.OnDelete += new BindableTransactionMandiBodyListEntity.DeleteRowDlg(BindableList_OnDelete);
                // Every loaded row takes the head's partner, because Save writes each partner's
                // rows under a head of its own.
                bindableItem.PartnerId = this.Item.Head.PartnerId;
                bindableItem.IsKeyboardBased = IsKeyboardBased;
                TransactionBody.Add(bindableItem);
            }
            SetIsEditedValue(false);
        }

        /// <summary>
        /// Only Sale and Purchase heads get a number here. For any other type, _receiptNumber and
        /// _transactionTypes keep their earlier values.
        /// </summary>
        private void GenerateReceiptNumber()
        {
            if (Item.Head.TransactionType == TransactionType.Sale)
            {
                GenerateReceiptForSale();
            }
            else if (Item.Head.TransactionType == TransactionType.Purchase)
            {
                GenerateReceiptForPurchase();
            }
        }

        /// <summary>
        /// An Id of "0" or empty counts as new, and such a head gets the number after
        /// MaxBillNumber; an existing head keeps its own number. Either way, _transactionTypes is
        /// switched to Purchase, replacing the value passed to the constructor.
        /// </summary>
        private string GenerateReceiptForPurchase()
        {
            if (this.Item.Head.Id is "0" || string.IsNullOrEmpty(this.Item.Head.Id))
            {
                var maxReceiptNumber = _manageTransactions.MaxBillNumber();
                _receiptNumber = CommonFunc.IncreamentReceiptNumberForPurchase(maxReceiptNumber);
            }
            else
                _receiptNumber = this.Item.Head.ReceiptNumber;
            _transactionTypes = TransactionType.Purchase;

            return _receiptNumber;
        }

        /// <summary>
        /// Same rule for sales, but the new number comes from MaxInvoiceNumber and
        /// IncreamentReceiptNumberForSale. _transactionTypes becomes Sale.
        /// </summary>
        private void GenerateReceiptForSale()
        {
            if (this.Item.Head.Id is "0" || string.IsNullOrEmpty(this.Item.Head.Id))
            {
                var maxReceiptNumber = _manageTransactions.MaxInvoiceNumber(false);
                _receiptNumber = CommonFunc.IncreamentReceiptNumberForSale(maxReceiptNumber, true);
            }
            else
                _receiptNumber = this.Item.Head.ReceiptNumber;

            _transactionTypes = TransactionType.Sale;
        }

        #region ParnetGrid
        /// <summary>
        /// This view model reports no validation errors: HasErrors is always false and GetErrors is
        /// always empty.
        /// </summary>
        public bool HasErrors { get { return false; } }
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public IEnumerable GetErrors(string propertyName)
        {
            return Enumerable.Empty<object>();
        }
        #endregion

        /// <summary>
        /// Appends 15 empty rows, each with new empty ProductEntity and TransactionBodyEntity
        /// objects and the same event wiring as loaded rows. With 4 loaded rows at Index 0 to 3,
        /// the blank rows get Index 4 to 18.
        /// </summary>
        private void GenerateBlankRowForGrid()
        {
            var noOfBlankRows = 15;
            int k = 0;
            k = TransactionBody.Count;

            for (int i = 0; i < noOfBlankRows; i++)
            {
                BindableTransactionMandiBodyListEntity bindableItem = new BindableTransactionMandiBodyListEntity(new TransactionMandiBodyListEntity
                {
                    Product = new ProductEntity(),
                    Body = new TransactionBodyEntity()
                }, _managePartner, _manageProducts, _manageTransactions, this._transactionTypes);

                bindableItem.Index = k++;

                bindableItem.OnUpdateQuantity += new BindableTransactionMandiBodyListEntity.UpdateQuantityDlg(BindableList_OnUpdateQuantity);
                bindableItem.OnSave += new BindableTransactionMandiBodyListEntity.SaveDelg(BindableList_OnSave);
                bindableItem.OnDelete += new BindableTransactionMandiBodyListEntity.DeleteRowDlg(BindableList_OnDelete);
                // PartnerId is null when the head is null.
                bindableItem.PartnerId = Item.Head?.PartnerId;
                bindableItem.IsKeyboardBased = IsKeyboardBased;

                TransactionBody.Add(bindableItem);
            }
        }

        /// <summary>
        /// A row asking to be deleted goes through the same confirmation as the delete command, and
        /// DeleteRow acts only on a mandi row.
        /// </summary>
        private void BindableList_OnDelete(BindableTransactionBodyBaseListEntity row)
        {
            DeleteRow(row);
        }

        private void BindableList_OnSave()
        {
        }

        /// <summary>
        /// A quantity change in any row recomputes all totals.
        /// </summary>
        private void BindableList_OnUpdateQuantity()
        {
            OnCollectionChanged(null, null);
        }

        /// <summary>
        /// Has the collection-changed handler signature, but is called directly with nulls. It
        /// recomputes discount, commission and quantity totals from the filled rows, then calls
        /// AddGST for the price totals and marks the transaction edited.
        /// </summary>
        private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs? e)
        {
            GetDiscountSum(out var priceSum, out var discountSum);
            var commissionSum = GetCommissionSum();

            // Rounds to a whole number, away from zero on a half: 1500.50 becomes 1501 and 1500.49
            // becomes 1500.
            TotalPrice = Math.Round(priceSum, MidpointRounding.AwayFromZero);

            var labourSum = GetLabourSum();
            TotalPrice += labourSum;

            decimal sum = 0;

            TotalDiscount = discountSum + sum;

            TotalCommission = commissionSum;

            // Each filled row's Quantity is parsed from its text. Text that does not parse adds 0,
            // so "12.5" adds 12.5 and "" adds 0.
            TotalQuantity = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).Sum(x => { decimal sum = 0; decimal.TryParse(x.Quantity?.ToString(), out sum); return sum; });

            AddGST();
            // Every recompute, a row deletion included, marks the transaction as edited.
            SetIsEditedValue(true);
        }

        /// <summary>
        /// Sets TotalPrice to the unrounded SumPrice total over every grid row, replacing the value
        /// OnCollectionChanged set. It then derives FinalPrice from TotalPrice, the discount, the
        /// commission and the labour.
        /// </summary>
        private void AddGST()
        {
            decimal val = 0;
            if (MarkNShowGST)
            {
                TotalPrice = TransactionBody.Select(x => x.SumPrice).Sum();
                TotalPriceText = "Total Amount";
            }
            else
            {
                TotalPriceText = "Total Amount";
            }
            val = TotalPrice = TransactionBody.Select(x => x.SumPrice).Sum();

            // Example: a row total of 1500.50, discount 0, commission 30 and labour 30 give
            // Round(1500.50) = 1501, plus 30 and 30, so FinalPrice is 1561. The setter then rounds
            // the result to 2 places.
            FinalPrice = Math.Round(val - TotalDiscount, MidpointRounding.AwayFromZero) + GetCommissionSum() + GetLabourSum();
        }

        private bool _isMarkNShowGST = false;
        /// <summary>
        /// The setter stores the flag, recomputes the totals, and pushes ShowGST to every row. The
        /// flag is also saved as the head's MarkForGST, and it decides whether the invoice total
        /// uses FinalPrice or TotalPrice.
        /// </summary>
        public bool MarkNShowGST
        {
            get { return _isMarkNShowGST; }
            set
            {
                SetProperty(ref _isMarkNShowGST, value);
                AddGST();

                TransactionBody.ForEach(x =>
                {
                    x.ShowGST = value;
                });
            }
        }

        /// <summary>
        /// The getter re-rounds the stored value to 2 places on each read, and the setter rounds
        /// before storing, so 10.555 is stored as 10.56.
        /// </summary>
        public decimal _finalPrice = 0;
        public decimal FinalPrice
        {
            get
            {
                _finalPrice = Math.Round(_finalPrice, 2);
                return _finalPrice;
            }
            set
            {
                value = Math.Round(value, 2);
                SetProperty(ref _finalPrice, value);
            }
        }

        private string _totalPriceText;
        public string TotalPriceText
        {
            get
            {
                return _totalPriceText;
            }
            set
            {
                SetProperty(ref _totalPriceText, value);
            }
        }


        private decimal _totalQuantity;
        public decimal TotalQuantity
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

        /// <summary>
        /// Goes over the filled rows only. Each row's discount is computed by the row from its own
        /// SumPrice, and the sums come back through the out parameters.
        /// </summary>
        private void GetDiscountSum(out decimal sum, out decimal discountSum)
        {
            sum = 0;
            discountSum = 0;

            foreach (BindableTransactionMandiBodyListEntity item in RemoveBlankFromTransactionBody())
            {
                sum += item.SumPrice;
                discountSum += item.GetDiscountAmount(item.SumPrice);
            }
        }

        /// <summary>
        /// Only rows whose NetRate converts to 0 add commission. The base for a row's commission is
        /// SumPrice minus its CommissionAmount and its Labour, so SumPrice 1000, CommissionAmount
        /// 50 and Labour 20 pass 930 to GetCommissionAmount.
        /// </summary>
        private decimal GetCommissionSum()
        {
            decimal sum = 0;
            foreach (BindableTransactionMandiBodyListEntity item in RemoveBlankFromTransactionBody())
            {
                if (Convert.ToDecimal(item.NetRate) == 0)
                {
                    sum += item.GetCommissionAmount(item.SumPrice - item.CommissionAmount - Convert.ToDecimal(item.Labour));
                }
            }
            return sum;
        }

        /// <summary>
        /// Total labour over the filled rows. Each value goes through Convert.ToDecimal, so it must
        /// be numeric.
        /// </summary>
        private decimal GetLabourSum()
        {
            decimal sum = 0;

            foreach (BindableTransactionMandiBodyListEntity item in RemoveBlankFromTransactionBody())
            {
                sum += Convert.ToDecimal(item.Labour);
            }
            return sum;
        }

        decimal _totalCommission;
        public decimal TotalCommission
        {
            get
            {
                return _totalCommission;
            }
            set
            {
                SetProperty(ref _totalCommission, value);
            }
        }

        /// <summary>
        /// The grid's rows, blank padding rows included, created on first read. Totals, save and
        /// printing filter it through RemoveBlankFromTransactionBody.
        /// </summary>
        private ObservableCollection<BindableTransactionMandiBodyListEntity> _transactionBody;
        public ObservableCollection<BindableTransactionMandiBodyListEntity> TransactionBody
        {
            get
            {
                if (_transactionBody == null)
                {
                    _transactionBody = new ObservableCollection<BindableTransactionMandiBodyListEntity>();
                }
                return _transactionBody;
            }
            set
            {
                SetProperty(ref _transactionBody, value);
            }
        }

        /// <summary>
        /// A row counts as filled when it has a product name. The Where query is lazy, so each
        /// enumeration sees the rows as they are at that moment.
        /// </summary>
        protected IEnumerable<BindableTransactionMandiBodyListEntity> RemoveBlankFromTransactionBody()
        {
            return TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName));
        }

        /// <summary>
        /// The settings action is not handled by this view model and always returns false.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            return false;
        }

        /// <summary>
        /// Saves the filled rows as one head per partner, through
        /// ManageTransactionsMandi.AddOrModifyTransaction, then clears the edited flag. The result
        /// is the outcome of the last group written.
        /// </summary>
        protected override bool Save(object parameter)
        {
            bool isSaved = false;

            TransactionBody.ForEach(x =>
            {
                // Every row is flagged as having the receipt number focused before anything is
                // written.
                x.IsReceiptNumberFocused = true;
            });

            log.Debug("Save " + ItemName);

            // Only the first grid row is checked for a product before saving.
            if (TransactionBody.FirstOrDefault().Item.Product == null)
            {
                NotificationProvider.Error("Save transaction error", "Pleace select a product.");
                return false;
            }

            // Every save marks the edited head Unpaid; heads for further partners are made Unpaid
            // in GetObject.
            Item.Head.TransactionStatus = CommonLib.TransactionStatus.Unpaid;

            _manageTransactions.ListHead(_receiptNumber, _transactionTypes);
            var sta = true;

            // GroupBy keeps groups in the order each PartnerId first appears in the grid, and that
            // order decides which group gets the edited head and which get the stored extra heads.
            var groupedListbyPartnerId = RemoveBlankFromTransactionBody().GroupBy(x => x.PartnerId);
            int count = 0;
            // Item is swapped per group below and put back after the loop, so the view keeps the
            // edited head.
            var firstItem = Item;
            foreach (IGrouping<string, BindableTransactionMandiBodyListEntity> item in groupedListbyPartnerId)
            {
                List<TransactionMandiBodyListEntity> entity = new List<TransactionMandiBodyListEntity>();
                // The first group reuses the head being edited, so it keeps its Id and the receipt
                // number chosen in the constructor. Every later group reuses the head it was
                // saved in before, else gets a fresh head from GetObject with the number after
                // the previous group's.
                if (count > 0)
                    Item = count <= _partyHeads.Count ? _partyHeads[count - 1] : GetObject();
                else
                {
                    Item.Head.Date = TransactionDate;
                    Item.Head.CompanyId = CommonInfo.SelectedCompanyId;
                    Item.Head.ReceiptNumber = _receiptNumber;
                    Item.Head.TransactionType = _transactionTypes;
                    Item.Head.MarkForGST = _isMarkNShowGST;
                }
                count++;
                decimal totalPrice = 0;

                foreach (BindableTransactionMandiBodyListEntity bodyEntity in item)
                {
                    // All rows in a group share this PartnerId, so the partner looked up below is
                    // the same for every row of the group.
                    Item.Head.PartnerId = bodyEntity.PartnerId;
                    totalPrice += bodyEntity.SumPrice;

                    //set estimate date, same as transaction date
                    Item.Head.Date = TransactionDate;
                    Item.Head.TransactionType = _transactionTypes;
                    Item.Partner = _managePartner.GetCustomer(bodyEntity.PartnerId).FirstOrDefault();

                    entity.Add(bodyEntity.Item);
                }

                // The head total is the plain sum of the group's SumPrice, without discount,
                // commission or labour: rows of 1000 and 500 give 1500.
                Item.Head.TotalPrice = totalPrice;
                // Each group overwrites isSaved, so an earlier failure is not reported if the last
                // group succeeds.
                isSaved = BusinessLayer.ManageTransactionsMandi.AddOrModifyTransaction(Item.Head, entity);
                // Keeps each new extra-party head the first time it is saved. With partners A, B
                // and C, the first save creates heads for B and C at _partyHeads[0] and [1], and
                // later saves reuse them.
                if (count > 1 && _partyHeads.Count < count - 1)
                    _partyHeads.Add(Item);
            }
            Item = firstItem;

            if (!sta)
            {
                return false;
            }

            // Cleared only after every group has been written.
            SetIsEditedValue(false);
            return isSaved;
        }

        /// <summary>
        /// Lives as long as the view model and grows to one head per extra partner seen across
        /// saves.
        /// </summary>
        private readonly List<TransactionHeadListEntity> _partyHeads = new List<TransactionHeadListEntity>();

        /// <summary>
        /// Makes an Unpaid head for an extra partner, dated with TransactionDate, with InvoiceDate
        /// set to now and the current GST flag. It uses the TransactionType property rather than
        /// _transactionTypes.
        /// </summary>
        private TransactionHeadListEntity GetObject()
        {
            TransactionHeadListEntity item = new TransactionHeadListEntity();
            item.Head = new TransactionHeadEntity();

            item.Head.TransactionType = TransactionType;
            item.Head.TransactionStatus = CommonLib.TransactionStatus.Unpaid;
            item.Head.Date = TransactionDate;
            item.Head.InvoiceDate = DateTime.Now;
            item.Head.MarkForGST = _isMarkNShowGST;
            // Heads created for additional parties take the number after the head before them
            // (Item, still the previous party's).
            item.Head.ReceiptNumber = CommonFunc.IncreamentReceiptNumber(TransactionType, Item.Head.ReceiptNumber);

            return item;
        }

        private string _productName;
        /// <summary>
        /// Set by OpenProductList to the name of the product last chosen.
        /// </summary>
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref _productName, value);
            }
        }

        ICommand _openProductListCommand;

        /// <summary>
        /// Created on first read; it always runs OpenProductList.
        /// </summary>
        public ICommand OpenProductListCommand
        {
            get
            {
                if (_openProductListCommand == null)
                {
                    _openProductListCommand = new RelayCommand(OpenProductList,
                        x => true);
                }
                return _openProductListCommand;
            }
            set
            {
                SetProperty(ref _openProductListCommand, value);
            }
        }

        BindableTransactionMandiBodyListEntity _selectedBody;
        /// <summary>
        /// The grid's current row. The setter routes a blank row to the next free row and opens the
        /// party list for it, and it maps any other row to the grid row with the same Index.
        /// </summary>
        public BindableTransactionMandiBodyListEntity SelectedBody
        {
            get
            {
                return _selectedBody;
            }
            set
            {
                if (value != null && string.IsNullOrEmpty(value.ProductName))
                {
                    //if an empty row is selected, take the next empty row after the last filled row,
                    //then open the party list for it
                    int rowIndex = GetLastFilledRow();
                    BindableTransactionMandiBodyListEntity selectedItem = GetNextRow(rowIndex);
                    if (selectedItem != null)
                    {
                        // Passes the product last chosen in OpenProductList, or null if none has
                        // been chosen.
                        selectedItem.OpenPartyList(_productId);
                        //if product is select get the product name and focus the bodyEntity to the last index.
                        //set this as selected row
                        if (!string.IsNullOrEmpty(selectedItem.ProductName))
                        {
                            SetProperty(ref _selectedBody, selectedItem);
                        }//if product is not selected focus on the last object
                        else
                        {
                            selectedItem = value;
                            SetProperty(ref _selectedBody, selectedItem);
                        }
                    }
                }
                else
                {
                    if (value != null)
                    {
                        // Looks up the row in the current collection by Index, so a row object
                        // from elsewhere with a matching Index selects the grid's own row; with no
                        // match, the selection becomes null.
                        var item = TransactionBody.Where(x => x.Index is var index && index == value.Index).FirstOrDefault();
                        SetProperty(ref _selectedBody, item);
                    }
                    else
                    {
                        // With no filled rows, the -1 from GetLastFilledRow is clamped to 0, so
                        // the row with Index 0 is selected.
                        var lastFilledRowIndex = GetLastFilledRow();
                        if (lastFilledRowIndex < 0)
                            lastFilledRowIndex = 0;
                        var item = TransactionBody.Where(x => x.Index is var index && index == lastFilledRowIndex).FirstOrDefault();
                        SetProperty(ref _selectedBody, item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Index of the last row with a product name, in collection order, or -1 if
        /// there is none.
        /// </summary>
        private int GetLastFilledRow()
        {
            int __filledIndex = -1;
            var lastFilledRow = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).LastOrDefault();
            if (lastFilledRow != null)
            {
                __filledIndex = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).LastOrDefault().Index;
            }
            return __filledIndex;
        }

        /// <summary>
        /// Tries the blank row at index + 1 first. If it is missing, tries index + 0, then index +
        /// 1 and up to index + 99, and returns null when none is blank. Example: last filled 2 and
        /// row 3 deleted, so 3 fails, 2 is filled, 3 fails again, and the row with Index 4 is
        /// returned.
        /// </summary>
        private BindableTransactionMandiBodyListEntity GetNextRow(int index)
        {
            var firstOrDefault = TransactionBody.Where(x => x.Index == index + 1 && string.IsNullOrEmpty(x.ProductName))
                                        .FirstOrDefault();

            int nextCounter = 0;
            while (firstOrDefault == null && nextCounter < 100)
            {
                firstOrDefault = TransactionBody.Where(x => x.Index == index + nextCounter && string.IsNullOrEmpty(x.ProductName))
                                        .FirstOrDefault();
                nextCounter++;
            }
            return firstOrDefault;
        }

        /// <summary>
        /// Id of the product last chosen; SelectedBody passes it to OpenPartyList.
        /// </summary>
        private string _productId;
        /// <summary>
        ///     Open product list
        /// </summary>
        public void OpenProductList(object obj)
        {
            try
            {
                // Shows the product search as a modal window. Only a confirmed dialog with a
                // selected item updates the stored product: it is fetched again by id, and its
                // name and id are kept. Any exception is logged.
                var productBatchNumberListEntity = new ProductBatchNumberListEntity();
                var productSearchViewModel = ActivatorUtilities.CreateInstance<ProductsSearchViewModel>(_serviceProvider);
                var singleSearchWindow = new SearchableItemWindow
                {
                    DataContext = productSearchViewModel
                };
                CommonAldavel.TopMostWindow(singleSearchWindow);
                var dialogResult = singleSearchWindow.ShowDialog();
                if (dialogResult == true && productSearchViewModel.SelectedItem != null)
                {
                    var selectedProduct = _manageProducts.GetProductById(productSearchViewModel.SelectedItem.ProductId).FirstOrDefault();
                    ProductName = selectedProduct.Name;
                    _productId = selectedProduct.Id;
                }
            }
            catch (Exception ex)
            {
                log.Error("EditTransactionMandiViewModel-OpenProductList", ex);
            }
        }
    }
}
