/*
 * View model for editing one expense transaction. On construction it fills in the receipt number,
 * the amount text and the party name from the transaction head. A new record gets the number after
 * the stored maximum; an existing record keeps its own number. Each change to the party text
 * queries matching employee partners to refill the suggestion list. Save copies the receipt number
 * and party onto the head and starts an asynchronous save without waiting for it, and the edited
 * flag clears only when that save reports success. Print saves, renders an HTML receipt from a
 * template, converts it to PDF and opens it.
 */
using EntityLayer;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using Red_Inventory_Management;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel.Lists;
using PaymentItemModel = Aldavel.Model.ViewModelBase.PaymentItemModel;
using PaymentReceiptModel = Aldavel.Model.ViewModelBase.PaymentReceiptModel;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class EditExpenseViewModel : EditTransactionBaseViewModel
    {
        private BusinessLayer.Interface.IManageTransactions _manageTransactions;
        private BusinessLayer.Interface.IManagePartners _managePartner;
        private CommonLib.IFileConfig _fileConfig;
        /// <summary>
        /// Used only in Print, to build GenerateHtml with its dependencies resolved.
        /// </summary>
        private IServiceProvider _serviceProvider;

        private ObservableCollection<string> _suppliers;
        /// <summary>
        /// Raw amount text as typed, kept apart from Item.Head.TotalPrice so that text which fails
        /// to parse can stay on screen while the head keeps its last valid total.
        /// </summary>
        private string _amount;
        public bool _isEdited;
        public CustomList<string, string> _selectedParty;
        public string _partyText;
        public ObservableCollection<CustomList<string, string>> _partyList;
        #region Constructor

        public EditExpenseViewModel(TransactionHeadListEntity item, bool newRecord, string itemName, CommonLib.TransactionType transactionType, CommonLib.ICommonFuncDI commonFuncDI, GSTRAPI.IFileConfigGst fileConfigGst, CommonLib.IFileConfig fileConfig, BusinessLayer.Interface.IManageTransactions manageTransactions, BusinessLayer.Interface.IManagePartners managePartner, IServiceProvider serviceProvider) : base(item, newRecord, itemName, transactionType, commonFuncDI, fileConfigGst)
        {
            _manageTransactions = manageTransactions;
            _managePartner = managePartner;
            _fileConfig = fileConfig;
            _serviceProvider = serviceProvider;
            // Must run after _manageTransactions is assigned, because a new record asks it for the
            // highest stored expense number.
            ReceiptNumber = GenerateReceiptNumber();
            // Goes through the Amount setter, which parses the text and writes it straight back to
            // Item.Head.TotalPrice.
            Amount = Convert.ToString(Item.Head.TotalPrice);
            HasMinimizeButton = false;
            // Setting PartyText also starts FillPartyList, so the suggestion list loads as soon as
            // the view model is built.
            OnEdit();
        }
        #endregion
        private void OnEdit()
        {
            PartyText = Item.Head.PartyName;
        }
        /// <summary>
        /// Yields null unless the head is already typed as Expense; the caller stores that null as
        /// ReceiptNumber.
        /// </summary>
        private string GenerateReceiptNumber()
        {
            string ReceiptNumber = null;
            if (Item.Head.TransactionType == CommonLib.TransactionType.Expense)
            {
                ReceiptNumber = GenerateReceiptForExpense();
            }
            return ReceiptNumber;
        }
        private string GenerateReceiptForExpense()
        {
            string max_invoice_number = "0";

            // An Id of "0", null or empty marks an unsaved record, which gets the next number; a
            // saved record keeps its stored receipt number.
            if (Item.Head.Id == "0" || string.IsNullOrEmpty(Item.Head.Id))
            {
                max_invoice_number = _manageTransactions.MaxExpenseNumber();
                max_invoice_number = CommonLib.CommonFunc.IncreamentReceiptNumber(CommonLib.TransactionType.Expense, max_invoice_number);
            }
            else
            {
                max_invoice_number = Item.Head.ReceiptNumber;
            }
            // Writes the base backing field directly, so no TransactionType change notification is
            // raised here.
            _transactionTypes = CommonLib.TransactionType.Expense;
            return max_invoice_number;
        }
        public ObservableCollection<string> Suppliers
        {
            get { return _suppliers; }
            set
            {
                SetProperty(ref _suppliers, value);
            }
        }
        public string Amount
        {
            get { return _amount; }
            set
            {
                // The text is stored and shown whatever it holds. Only text that parses as a
                // decimal reaches the head, so "12.50" sets TotalPrice to 12.50, while "12x"
                // raises an error notification and leaves TotalPrice unchanged.
                SetProperty(ref _amount, value);
                if (CommonLib.CommonFunc.IsValidDecimal(value, out decimal result))
                    Item.Head.TotalPrice = result;
                else
                    Red_Inventory_Management.Notifications.NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter valid decimal value for amount");
            }
        }
        /// <summary>
        /// Checking if settings can be done or not
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool OpenSetting(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Update the _isEdited flag
        /// </summary>
        /// <param name="value"></param>
        protected void SetIsEditedValue(bool value)
        {
            _isEdited = value;
        }
        /// <summary>
        /// Saving the expense item
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool Save(object parameter)
        {
            UiServices.SetBusyState();

            // The multi-user setting is compared as the literal string "true"; only in that mode
            // does a missing network connection stop the save.
            if (_fileConfig.IsMultiUser == "true" && !CommonLib.CommonFunc.CheckNet())
            {
                MessageBox.Show("Internet is required to run this application.", Common.CommonInfo.Caption, MessageBoxButton.OK);
                return false;
            }
            // The head takes the value shown in ReceiptNumber, which was generated in the
            // constructor.
            Item.Head.ReceiptNumber = _receiptNumber;
            Item.Head.TransactionType = CommonLib.TransactionType.Expense;
            // An expense is saved as a head with no body rows, so this list stays empty.
            List<TransactionBodyListEntity> records = new List<TransactionBodyListEntity>();
            Item.Head.PartyName = _partyText;
            Item.Head.PaidTo = _partyText;
            // The first partner whose name matches the typed text supplies PartnerId; with no
            // match PartnerId becomes null and the free text stays as PartyName and PaidTo.
            PartnerEntity partnerEntity = _managePartner.GetPartyByName(_partyText).FirstOrDefault();
            Item.Head.PartnerId = partnerEntity?.Id;
            // The call is not awaited, so Save returns true before the write finishes. Success
            // clears the edited flag; failure only shows a notification and leaves the flag set.
            _manageTransactions.AddOrModifyTransactionAsync(Item.Head, records, null).FireAndForget(
                (sucess) =>
                {
                    SetIsEditedValue(false);
                },
                (error) =>
                {
                    NotificationProvider.Error("Saving Error", "Not saved. Please click on Save button to save it.");
                });
            return true;
        }
        public CustomList<string, string> SelectedParty
        {
            get => _selectedParty;
            set
            {
                SetProperty(ref _selectedParty, value);
            }
        }
        public string PartyText
        {
            get => _partyText;
            set
            {
                SetProperty(ref _partyText, value);
                // The returned task is not awaited, so PartyList is replaced later, after the
                // query completes.
                FillPartyList(_partyText);
            }
        }
        public ObservableCollection<CustomList<string, string>> PartyList
        {
            get { return _partyList; }
            set
            {
                SetProperty(ref _partyList, value);
            }
        }

        private SortData GetSortData()
        {
            // Turns a null party text into "" so that the sort/search object never receives null.
            _partyText = _partyText == null ? "" : _partyText;
            // Suggestions are limited to partners of type Employee and sorted by name, ascending.
            SortData sortData = new SortData("Name", ListSortDirection.Ascending, _partyText)
            {
                PeopleType = CommonLib.PeopleType.Employee,
            };
            return sortData;
        }

        /// <summary>
        /// Builds display/value pairs from partner name and Id for the suggestion box.
        /// </summary>
        private async Task FillPartyList(string searchText = "")
        {
            SortData sortData = GetSortData();
            sortData.SearchText = searchText;
            // Passes 0 and 10 as the paging arguments, together with the current party text.
            List<PartnerEntity> items = await _managePartner.ListPartners(_partyText, 0, 10,sortData);
            ObservableCollection<CustomList<string, string>> partyList = new ObservableCollection<CustomList<string, string>>();
            foreach (PartnerEntity item in items)
            {
                partyList.Add(new CustomList<string, string>() { DisplayName = item.Name, Value = item.Id });
            }
            // A new collection is assigned rather than the old one being changed, so the bound
            // list swaps in a single property notification.
            PartyList = partyList;
        }
        #region Printing
        /// <summary>
        /// Printing the expense payment receipt
        /// </summary>
        /// <param name="parameter"></param>
        protected override void Print(object parameter)
        {
            // Save starts a save that is not awaited. The receipt below is built from the
            // in-memory head, so its content does not wait on that save.
            UiServices.SetBusyState();
            Save("");
            // Builds the file name from the current date and time; spaces are dropped here and
            // colons just after, because colons are not allowed in Windows file names.
            string startupPath = DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToLongTimeString().Replace(" ", "");
            startupPath = startupPath.Replace(":", "");
            string filePath = GeneratePaymentReceipt(startupPath);

            Html2Pdf.GeneratePdf _generatePDF = new Html2Pdf.GeneratePdf();
            // The PDF gets the same path and name as the HTML file, with a .pdf extension.
            string pdfFilePath = System.IO.Path.ChangeExtension(filePath, ".pdf");

            _generatePDF.GenerateToPdf(filePath, pdfFilePath);


            var instance = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider, new object[] { });

            instance.OpenFile(pdfFilePath);
        }
        /// <summary>
        /// Writes the filled template to a Temp folder under SystemFilePath, creating that folder
        /// if needed, and returns the path to the HTML file. fileName is passed without an
        /// extension.
        /// </summary>
        internal string GeneratePaymentReceipt(string fileName)
        {
            List<PaymentItemModel> paymentItems = GetPaymentItemModel();
            PaymentReceiptGenerator paymentReceiptGenerator = new PaymentReceiptGenerator();
            PaymentReceiptModel paymentReceiptModel = GetPaymetItemModel(paymentItems);

            string startupPath = _fileConfig.SystemFilePath;
            startupPath = System.IO.Path.Combine(startupPath, "Temp");
            if (!System.IO.Directory.Exists(startupPath))
            {
                System.IO.Directory.CreateDirectory(startupPath);
            }
            startupPath = startupPath + "\\" + fileName + ".html";
            // The template is read from a path relative to the application's base directory.
            string startupPathTemplate = System.AppDomain.CurrentDomain.BaseDirectory + "Templates//PaymentTemplates//sample1//payment.html";
            paymentReceiptGenerator.GeneratePaymentReceipt(startupPathTemplate, startupPath, paymentReceiptModel);
            // Copies the template's supporting files next to the generated HTML so that its
            // relative references resolve.
            CommonLib.CommonFunc.CopyTemplateFiles(startupPath, "Templates//PaymentTemplates//sample1");
            return startupPath;
        }
        /// <summary>
        /// Maps the head onto the receipt model, with the date formatted dd/MM/yyyy. An Expense
        /// head is labelled "Paid To" and any other type "Received From".
        /// </summary>
        private PaymentReceiptModel GetPaymetItemModel(List<PaymentItemModel> products)
        {
            return new PaymentReceiptModel
            {
                ClientName = _partyText,
                PaymentDate = Item.Head != null ? Item.Head.Date.ToString("dd/MM/yyyy") : DateTime.Now.ToString("dd/MM/yyyy"),
                StoreAddressLine1 = Common.CommonInfo.StoreAddress,
                StoreEmail = Common.CommonInfo.StoreEmail,
                StoreName = Common.CommonInfo.StoreName,
                StoreWebsite = Common.CommonInfo.StoreWebsite,
                StoreMobileNumber = Common.CommonInfo.StoreMobileNumber,
                PaymentItem = products,
                Total = Item.Head.TotalPrice,
                ReceivedOrPaidTo = Item.Head.TransactionType == CommonLib.TransactionType.Expense ? "Paid To" : "Received From",
            };
        }
        /// <summary>
        /// An expense receipt has exactly one line, "Payment", whose deposit amount is the whole
        /// total.
        /// </summary>
        private List<PaymentItemModel> GetPaymentItemModel()
        {
            return new List<PaymentItemModel>()
            {
                new PaymentItemModel{Description ="Payment", DepositAmount= Item.Head.TotalPrice}
            };
        }
        #endregion

    }
}
