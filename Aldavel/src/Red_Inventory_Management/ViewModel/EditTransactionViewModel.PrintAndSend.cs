/*
 * Backs a transaction editing screen: grid row and column commands, party search and selection,
 * party and product header fields, and printing or sending the finished document. A column rename
 * goes from RenameColumn through a non-modal FieldPropertiesViewModel window back to
 * FieldPropertiesViewModel_OnSaveGrid. That handler then writes the column JSON file, the store's
 * XML setting file and the stored transaction setting. Print and SendInvoice each save the
 * transaction when it has no e-way bill number, then fill a GenerateHtml object from the current
 * totals and rows. They choose a template folder by transaction type and then open, print, convert
 * or send the HTML. Typing in PartyText starts a partner search unless _partyTextPreFilled is set,
 * which OpenPartyList does before it writes the chosen name.
 */
using AutoMapper;
using CommonLib;
using DataLayer;
using EntityLayer.ListEntity;
using GoogleDriveHelper;
using Html2Pdf;
using iTextSharp.text.pdf;
using log4net;
using Newtonsoft.Json;
using QRCoder;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Speech.Synthesis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using WhatsappSender;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.ViewModel.Tables.Search;
using Aldavel.Views.Tables.Edit;
using static Aldavel.ViewModel.Tables.Edit.EditTransactionBaseViewModel;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
    {
        #region Commands

        /// <summary>
        /// Each command here is created on first read and cached in its backing field, and its
        /// predicate allows execution at all times.
        /// </summary>
        public ICommand KeyDowndCommand
        {
            get { return _keyDowndCommand ?? (_keyDowndCommand = new RelayCommand(KeyDown, s => true)); }
        }
        public ICommand DeleteRowCommand
        {
            get { return _deleteRowCommand ?? (_deleteRowCommand = new RelayCommand(DeleteRow, s => true)); }
        }
        /// <summary>
        /// Removes a grid row only after a Yes answer. It then calls OnCollectionChanged directly
        /// with a null sender and null arguments, so that handler must accept nulls.
        /// </summary>
        void DeleteRow(object obj)
        {
            if (obj is BindableTransactionBodyListEntity)
            {
                BindableTransactionBodyListEntity body = obj as BindableTransactionBodyListEntity;
                if (body == null) return;
                var msgResult = System.Windows.MessageBox.Show("Do You Want to Delete Selected Row?", Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo);

                if (msgResult == MessageBoxResult.Yes)
                {
                    TransactionBody.Remove(body);
                    OnCollectionChanged(null, null);
                }
            }
        }
        /// <summary>
        /// Only a parameter whose string form is exactly "Delete" re-runs OnCollectionChanged.
        /// Convert.ToString turns null into an empty string, so a null key does nothing.
        /// </summary>
        void KeyDown(object obj)
        {
            if (Convert.ToString(obj) == "Delete")
            {
                OnCollectionChanged(null, null);
            }
        }
        public ICommand RenameCommand
        {
            get { return _renameCommand ?? (_renameCommand = new RelayCommand(RenameColumn, x => true)); }
            set { SetProperty(ref _renameCommand, value, "RenameCommand"); }
        }
        /// <summary>
        /// The parameter must be a DataGridColumn with a header, because DisplayIndex and Header
        /// are read without a null check. The window is shown non-modally, so this method returns
        /// before the user saves.
        /// </summary>
        void RenameColumn(object column)
        {
            DataGridColumn dataGridColumn = column as DataGridColumn;

            FieldPropertiesViewModel fieldPropertiesViewModel = new FieldPropertiesViewModel();
            fieldPropertiesViewModel.IsGridSetting = true;
            fieldPropertiesViewModel.DisplayIndex = dataGridColumn.DisplayIndex;
            fieldPropertiesViewModel.Name = dataGridColumn.Header.ToString();
            fieldPropertiesViewModel.IsVisible = true;
            // SortMemberPath seeds OriginalName, but FieldPropertiesViewModel_OnSaveGrid replaces
            // it with a Show-prefixed key before the XML is written.
            fieldPropertiesViewModel.OriginalName = dataGridColumn.SortMemberPath;
            fieldPropertiesViewModel.WindowState = WindowState.Normal;
            
            // DisplayIndex is read again when the user saves rather than when the window opens,
            // because the grid columns can be reordered while the window is open. The setting is
            // then looked up by that index.
            fieldPropertiesViewModel.OnSaveGrid += vm =>
            {
                vm.DisplayIndex = dataGridColumn.DisplayIndex;
                FieldPropertiesViewModel_OnSaveGrid(vm);
            };
            EditItemWindow window = new EditItemWindow
            {
                DataContext = fieldPropertiesViewModel
            };
            window.Show();
        }

        private void FieldPropertiesViewModel_OnSaveGrid(FieldPropertiesViewModel fieldPropertiesViewModel)
        {
            // The column setting is matched by the column's DisplayIndex when the rename is
            // saved. No match leaves nothing to rename.
            ColumnSetting columnSetting = ColumnSettings.Where(x => x.DisplayIndex == fieldPropertiesViewModel.DisplayIndex).FirstOrDefault();
            if (columnSetting == null) return;
            columnSetting.Name = fieldPropertiesViewModel.Name;
            columnSetting.Visibility = fieldPropertiesViewModel.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            // The whole settings list is written back in DisplayIndex order, replacing the file at
            // GetSettingFilePath.
            string json = JsonConvert.SerializeObject(ColumnSettings.OrderBy(s => s.DisplayIndex).ToList());

            File.WriteAllText(GetSettingFilePath(), json);

            // Builds the XML key from the stored column name. For example, "Price" gives
            // "ShowPrice", any name containing "hsn" gives "ShowHsnCode", and any name containing
            // "SumPrice" gives "ShowAmount". The SumPrice test runs last, so it wins when both
            // match.
            var originalName = "Show" + columnSetting.OrigianalName;
            if (originalName.ToLower().Contains("hsn"))
            {
                originalName += "Code";
                originalName = "ShowHsnCode";
            }
            if (columnSetting.OrigianalName.ToLower().Contains("SumPrice".ToLower()))
            {
                originalName = "ShowAmount";
            }
            // UpdateXml keys its attributes by OriginalName, so the Show-prefixed key has to be
            // stored here first.
            fieldPropertiesViewModel.OriginalName = originalName;
            UpdateXml(fieldPropertiesViewModel);

            // Only keys containing "showprice" or "showamount" map to a transaction setting
            // property. For any other column, GetColumnName returns an empty name and the
            // reflection setter throws. ChangeColumnNameInTransactionSetting catches and logs that
            // exception, so the rename still finishes.
            ChangeColumnNameInTransactionSetting(originalName, fieldPropertiesViewModel.Name);
            NotificationProvider.Info(Common.CommonInfo.Caption, "Open again this window to see the changes.");
        }

        /// <summary>
        /// Loads the transaction setting for the selected company and this transaction type, maps
        /// it to the update model and writes the new text into one named property by reflection. It
        /// then saves the setting. On failure only the stack trace is logged.
        /// </summary>
        private void ChangeColumnNameInTransactionSetting(string originameName, string value)
        {
            try
            {
                var setting = _manageTrasactionSetting.GetTransactionSetting(Common.CommonInfo.SelectedCompanyId, TransactionType);
                var config = _commonFuncDI.Map< TransactionSettingUpdate>(setting);
                string originalColumnName = GetColumnName(originameName);
                SetProperty(config, originalColumnName, value);

                _manageTrasactionSetting.UpdateTransactionSetting(config);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Matches case-insensitively by substring. For example, "ShowPrice" gives
        /// "Unit_Price_Text" and "ShowAmount" gives "Amount_Text". The amount test runs second, so
        /// it overrides the price test, and anything else gives an empty string.
        /// </summary>
        private string GetColumnName(string originalName)
        {
            string name = "";
            if (originalName.ToLower().Contains("showprice")) { name = "Unit_Price_Text"; }
            if (originalName.ToLower().Contains("ShowAmount".ToLower())) { name = "Amount_Text"; }
            return name;
        }
        /// <summary>
        /// Looks up a public property by its exact name through reflection. It throws
        /// ArgumentException when the property is missing or has no setter. PropertyInfo.SetValue
        /// also throws when the value's type cannot be assigned to the property.
        /// </summary>
        public static void SetProperty<T>(object model, string propertyName, T value)
        {
            var property = model.GetType().GetProperty(propertyName);

            if (property == null)
            {
                throw new ArgumentException($"Property '{propertyName}' not found.");
            }

            if (!property.CanWrite)
            {
                throw new ArgumentException($"Property '{propertyName}' is read-only.");
            }
            property.SetValue(model, value);
        }
        public ICommand OpenPropertyCommand
        {
            get { return _openPropertyCommand ?? (_openPropertyCommand = new RelayCommand(OpenPropertyDialogue, x => true)); }
        }
        private void OpenPropertyDialogue(object parameter)
        {
        }

        public string ReferenceText
        {
            get { return _referenceText; }
            set { SetProperty(ref _referenceText, value, "ReferenceText"); }
        }
        private void FieldPropertiesViewModel_OnSave(FieldPropertiesViewModel fieldPropertiesViewModel)
        {
            UpdateXml(fieldPropertiesViewModel);
        }
        /// <summary>
        /// Does nothing when the store-type XML setting file is absent. Otherwise it finds the
        /// first node named for this transaction type anywhere in the document. On the entry keyed
        /// by OriginalName it sets the display name, the visibility flag as "True" or "False", and
        /// the key without "Show" (for example "ShowAmount" becomes "Amount"). It then saves the
        /// file and calls ReadVisibility(false) so the view picks up the new values.
        /// </summary>
        private void UpdateXml(FieldPropertiesViewModel fieldPropertiesViewModel)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                string path = Path.Combine(_fileConfig.SystemFilePath, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));
                if (File.Exists(path))
                {
                    doc.Load(path);

                    string nodeName = _commonFuncDI.GetNodeName(_transactionTypes);
                    XmlNode node = doc.SelectSingleNode("//" + nodeName);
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
        /// <summary>
        /// Moves to the next row when the parameter is not a body row or is a row with no product
        /// name. A row that already has a product stays selected.
        /// </summary>
        private void SelectRow(object parameter)
        {
            if (parameter is BindableTransactionBodyListEntity)
            {
                if (string.IsNullOrEmpty((parameter as BindableTransactionBodyListEntity).ProductName))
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
        /// Stores the barcode-reader flag for other members to read, then selects the row that
        /// GetNextRow returns after the last filled row.
        /// </summary>
        private void NextRow(bool useBarCodeReader)
        {
            _useBarCodeReader = useBarCodeReader;
            var row = GetLastFilledRow();
            BindableTransactionBodyListEntity item = GetNextRow(row);
            SelectedBody = item;
        }


        public ICommand OpenPartyListCommand
        {
            get { return _openPartyListCommand ?? (_openPartyListCommand = new RelayCommand(OpenPartyList, x => true)); }
            set { SetProperty(ref _openPartyListCommand, value, "OpenPartyListCommand"); }
        }
        public ICommand OpenProductListCommand
        {
            get { return _openProductListCommand ?? (_openProductListCommand = new RelayCommand(OpenProductList, x => true)); }
        }
        void OpenProductList(object obj)
        {
            OpenProductList(null, null);
        }
        /// <summary>
        /// Shows a modal, topmost partner search. The selection is applied only when the dialog
        /// returns true and an item is selected, so cancelling leaves the party fields unchanged.
        /// </summary>
        void OpenPartyList(object obj)
        {
            try
            {
                UiServices.SetBusyState();
                log.Debug("New " + ItemName + " button");
                PartySearchViewModel partySearchViewModel = new PartySearchViewModel(_transactionTypes, _manageProducts, _managePartner);
                SearchableItemWindow dailog = new SearchableItemWindow
                {
                    DataContext = partySearchViewModel
                };

                Aldavel.ViewModel.CommonAldavel.TopMostWindow(dailog);
                var result = dailog.ShowDialog();
                if (partySearchViewModel.SelectedItem != null && result == true)
                {
                    // MarkNShowGST is only ever switched on here, never off. Choosing a partner
                    // without a GST number keeps whatever value it already had.
                    if (!string.IsNullOrEmpty(partySearchViewModel.SelectedItem.GSTNumber))
                    {
                        MarkNShowGST = true;
                    }
                    SelectedPartner = partySearchViewModel.SelectedItem;
                    PartyName = partySearchViewModel.SelectedItem.Name;
                    PartyStatecode = partySearchViewModel.SelectedItem.StateCode;
                    // Set before PartyText is assigned, so the PartyText setter does not start a
                    // partner search for the name just chosen.
                    _partyTextPreFilled = true;

                    PartyText = partySearchViewModel.SelectedItem.Name;

                    // The state code is compared with the company's state only when GST display is
                    // marked.
                    if (MarkNShowGST)
                    {
                        IsClientHasSameStateAsCompany(PartyStatecode);
                    }
                    // A chosen partner supplies its own details, so the party box is locked and
                    // the manual-entry fields are hidden.
                    IsPartyReadOnly = true;
                    ShowPhoneNumber = false;
                    ShowGSTNumber = false;
                    ShowState = false;
                    ShowAddress = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }
        }

        public ObservableCollection<CustomList<string, string>> PartyList
        {
            get { return _partyList; }
            set { SetProperty(ref _partyList, value, "PartyList"); }
        }
        /// <summary>
        /// While _partyTextPreFilled is false, each change starts FillPartyList without awaiting
        /// it. The list is replaced later, when the search returns.
        /// </summary>
        public string PartyText
        {
            get { return _partyText; }
            set
            {
                SetProperty(ref _partyText, value, "PartyText");
                if (!_partyTextPreFilled)
                    FillPartyList(_partyText);
            }
        }
        /// <summary>
        /// Requests at most 10 partners from offset 0 that match the text, sorted by name, and
        /// turns them into display-name and id pairs. The new collection replaces PartyList rather
        /// than being merged into it.
        /// </summary>
        private async System.Threading.Tasks.Task FillPartyList(string searchText = "")
        {
            var sortData = GetSortData();
            sortData.SearchText = searchText;
            var partyList = await _managePartner.ListPartners(searchText, 0, 10,sortData);
            ObservableCollection<CustomList<string, string>> names = new ObservableCollection<CustomList<string, string>>();
            foreach (var p in partyList)
            {
                names.Add(new CustomList<string, string>() { DisplayName = p.Name, Value = p.Id });
            }
            PartyList = names;
            _partyListPreFilled = true;
        }

        /// <summary>
        /// Replaces a null _partyText with an empty string in the field itself. It then builds a
        /// sort by Name ascending, limited to the Client people type. FillPartyList overwrites
        /// SearchText with its own argument afterwards.
        /// </summary>
        private PagingControlProject.SortData GetSortData()
        {
            _partyText = _partyText == null ? "" : _partyText;
            var sortData = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, _partyText)
            {
                PeopleType = CommonLib.PeopleType.Client
            };
            return sortData;
        }

        public Visibility ShowSearchProductTextBox
        {
            get { return _showSearchProductTextBox; }
            set { SetProperty(ref _showSearchProductTextBox, value, "ShowSearchProductTextBox"); }
        }

        public string PartyStatecode
        {
            get { return _partyStatecode; }
            set
            {
                SetProperty(ref _partyStatecode, value, "PartyStatecode");
                SetIsEditedValue(true);
            }
        }
        public bool ShowState
        {
            get { return _showState; }
            set { SetProperty(ref _showState, value, "ShowState"); }
        }
        public bool ShowAddress
        {
            get { return _showAddress; }
            set { SetProperty(ref _showAddress, value, "ShowAddress"); }
        }
        /// <summary>
        /// When the typed name matches no partner on the saved item and none is selected, and GST
        /// is included ("Yes"), the manual-entry fields are shown. The phone field appears only
        /// when the purchase-only columns are not visible. Item must already be set, because
        /// Item.Partner is read here.
        /// </summary>
        public string PartyName
        {
            get { return _partyName; }
            set
            {
                SetProperty(ref _partyName, value, "PartyName");
                SetIsEditedValue(true);
                if (Item.Partner == null && SelectedPartner == null && _gstIncluded == "Yes")
                {
                    ShowState = true;
                    ShowAddress = true;
                    ShowGSTNumber = true;
                    ShowPhoneNumber = (ShowColumnForPurchaseonly != Visibility.Visible);
                    ShowAuthentication = true;
                }
            }
        }

        public List<string> AuthenticationList
        {
            get { return _authenticationList; }
            set { SetProperty(ref _authenticationList, value, "AuthenticationList"); }
        }
        /// <summary>
        /// The value "GSTNumber" shows the GST field. Any other value, including null, shows the
        /// Adhaar field instead.
        /// </summary>
        public string SelectedAuthentication
        {
            get { return _selectedAuthentication; }
            set
            {
                SetProperty(ref _selectedAuthentication, value, "SelectedAuthentication");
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

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref _productName, value, "ProductName");
                SetIsEditedValue(true);

            }
        }
        public string ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                SetProperty(ref _productId, value, "ProductId");
                SetIsEditedValue(true);

            }
        }
        public bool InvoiceNumberFocused
        {
            get { return _isInvoiceNumberFocused; }
            set { SetProperty(ref _isInvoiceNumberFocused, value, "InvoiceNumberFocused"); }
        }
        public bool IsPartyReadOnly
        {
            get { return _isPartyReadOnly; }
            set { SetProperty(ref _isPartyReadOnly, value, "IsPartyReadOnly"); }
        }
        /// <summary>
        /// Every assignment, true or false, shows the product list and hides the product search box
        /// before the flag is stored.
        /// </summary>
        public bool IsPartyListFocused
        {
            get { return _isPartyListFocused; }
            set
            {
                ShowProductList = Visibility.Visible;
                ShowSearchProductTextBox = Visibility.Hidden;
                SetProperty(ref _isPartyListFocused, value, "IsPartyListFocused");
            }
        }

        /// <summary>
        /// An invalid value is still stored and raised to the view. The only result of the check is
        /// an error notification.
        /// </summary>
        public string UnitOfManufacture
        {
            get { return _unitOfManufacture; }
            set
            {
                SetProperty(ref _unitOfManufacture, value, "UnitOfManufacture");
                decimal data;
                if (!CommonFunc.IsValidDecimal(_unitOfManufacture, out data))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Only decimal value allowed.");
                }
            }
        }
        /// <summary>
        /// Neither this flag nor SendToPrintDirect raises change notifications, so the view does
        /// not see updates to them.
        /// </summary>
        public bool ConvertHtmlToPDF
        {
            get { return _convertHtmlToPDF; }
            set { _convertHtmlToPDF = value; }
        }
        public bool SendToPrintDirect 
        {
            get { return _sendToPrintDirect; }
            set { _sendToPrintDirect = value; }
        }
        public bool IsCancelledInvoice
        {
            get { return _isCancelledInvoice; }
            set { SetProperty(ref _isCancelledInvoice, value, "IsCancelledInvoice"); }
        }
        /// <summary>
        /// A null cancellation flag counts as not cancelled. The flag is set on both the view model
        /// and Item.Head before Save, so the saved record carries the new state. The button text
        /// then switches for the next toggle.
        /// </summary>
        protected override void CancelAction(object parameter)
        {
            if (Item.Head.IsCancelledInvoice == null || Item.Head.IsCancelledInvoice == false)
            {
                IsCancelledInvoice = true;
                Item.Head.IsCancelledInvoice = true;
                Save("");
                CancellContent = "Undo Cancell";
            }
            else
            {
                IsCancelledInvoice = false;
                Item.Head.IsCancelledInvoice = false;
                Save("");
                CancellContent = "Cancell";
            }
        }

        /// <summary>
        /// A template must be chosen first. The transaction is saved only when it has no e-way bill
        /// number, and a failed save stops printing.
        /// </summary>
        protected override void Print(object parameter)
        {
            try
            {
                var stampLogo = Common.CommonInfo.StampLogo;
                if (string.IsNullOrEmpty(_selectedTemplate))
                {
                    NotificationProvider.Alert(Common.CommonInfo.Caption, "Please select template first from setting.");
                    return;
                }
                UiServices.SetBusyState();
                if (string.IsNullOrEmpty(Item.Head.EWayBillNumber))
                {
                    if(!Save(null)) { return; }
                }
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                var generateHtml = GetGenerateHtmlObject();
                string filePath = null;
                // Choosing the POS template clears _convertHtmlToPDF in the field itself. Later
                // prints from this view model then skip the PDF step even after another template
                // is chosen.
                if(_selectedTemplate == "POS")
                {
                    _convertHtmlToPDF = false;
                }
                
                generateHtml.TotalQuantity = TotalQuantity;
                generateHtml.ShowAmountInQRCode = _showAmountInQRCode;
                // Picks the template folder by transaction type. Only sale-type documents pass
                // _useNewFormat and the command parameter's text. Every other type uses
                // "Original".
                if (IsSaleTemplateApply(_transactionTypes))
                {
                    filePath = generateHtml.GetHtml("InvoiceTemplates", _selectedTemplate, true, _useNewFormat, parameter == null ? null : parameter.ToString());
                }
                else if (IsPurchaseTemplateApply(_transactionTypes))
                {
                    filePath = generateHtml.GetHtml("PurchaseTemplates", _selectedTemplate, true, false, "Original");
                }
                else if(IsDeliveryChallanTemplateApply(_transactionTypes))
                {
                    filePath = generateHtml.GetHtml("DeliveryChallanTemplates", _selectedTemplate, true, false, "Original");
                }
                else
                {
                    filePath = generateHtml.GetHtml(_transactionTypes.ToString() + "Templates", _selectedTemplate, true, false, "Original");
                }
                stopWatch.Stop();
                log.Info("Time taken for creating html " + stopWatch.ElapsedMilliseconds);
                // The stopwatch restarts without a reset, so the logged PDF time includes the HTML
                // time.
                stopWatch.Start();
                // The PDF is opened only when conversion is on, direct printing is off and
                // conversion succeeds. If conversion fails while direct printing is off, the HTML
                // file is opened instead, provided a path was produced.
                if (_convertHtmlToPDF && !_sendToPrintDirect && GeneratePDF(filePath))
                {
                    stopWatch.Stop();
                    log.Info("Time taken for creating pdf " + stopWatch.ElapsedMilliseconds);
                    generateHtml.OpenFile(Path.ChangeExtension(filePath, ".pdf"));
                }
                else if(_sendToPrintDirect)
                {               
                    PrintHtmlPages("Default",filePath);                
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
        /// The printer argument is replaced by the dialog's choice, and cancelling returns false.
        /// The file path is repeated once per copy, so a copy count of 2 gives two paths. A ticket
        /// with no copy count gives 0, so no paths are added. Any exception returns false.
        /// </summary>
        public bool PrintHtmlPages(string printer, string filePath)
        {
            int copies = 0;
            try
            {
                PrintDialog dialog = new PrintDialog();
                if (dialog.ShowDialog() == true)
                {
                    printer = dialog.PrintQueue.FullName;
                    copies = dialog.PrintTicket.CopyCount.GetValueOrDefault();
                }
                else
                {
                    return false;
                }
                List<string> paths = new List<string>();

                for (int i = 0; i < copies; i++)
                {
                    paths.Add(filePath);
                }
                SendForPrint(printer, paths);

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Runs PrintHtml.exe from the PrintHtml-window-x86 folder beside the running assembly,
        /// passing "-p", the printer and each file path as separate arguments. It blocks the
        /// calling thread, checking every 10 ms, until the process exits.
        /// </summary>
        private void SendForPrint(string printer, List<string> filePath)
        {
            ProcessStartInfo pi;
            pi = new ProcessStartInfo();
            pi.ArgumentList.Add("-p");
            pi.ArgumentList.Add(printer);
            foreach (var path in filePath)
            {
                pi.ArgumentList.Add(path);
            }
            string dirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            dirPath = Path.Combine(dirPath, "PrintHtml-window-x86");
            pi.FileName = Path.Combine(dirPath, "PrintHtml.exe");
            using (Process p = Process.Start(pi))
            {
                while (!p.HasExited)
                {
                    Thread.Sleep(10);
                }
            }
        }
        private void PrintWithDialogue()
        {
            PrintDialog printDialog = new PrintDialog();
            PrintDocument printDocument = new PrintDocument();
            printDocument.DocumentName = "Print Document";
        }

        public bool IsDeliveryChallanTemplateApply(TransactionType transactionTypes)
        {
            return transactionTypes == TransactionType.DeliveryChallan;
        }
        /// <summary>
        /// Sale, sale return, quotation and performa invoice documents share the InvoiceTemplates
        /// folder.
        /// </summary>
        public bool IsSaleTemplateApply(TransactionType transactionTypes)
        {
            return (transactionTypes == TransactionType.Sale ||
                transactionTypes == TransactionType.SaleReturn ||
                transactionTypes == TransactionType.Quotation ||
                transactionTypes == TransactionType.PerformaInvoice);
        }
        /// <summary>
        /// Purchase, purchase order, debit note and purchase return documents share the
        /// PurchaseTemplates folder.
        /// </summary>
        public bool IsPurchaseTemplateApply(TransactionType transactionTypes)
        {
            return (transactionTypes == TransactionType.Purchase ||
                transactionTypes == TransactionType.PurchaseOrder ||
                transactionTypes == TransactionType.DebitNote ||
                transactionTypes == TransactionType.PurchaseReturn);
        }

        /// <summary>
        /// Copies the current totals and flags into a new GenerateHtml. GrossSale is FinalPrice
        /// plus NonTaxableAmountTotal only when the non-taxable total is positive: 1000 plus 200
        /// gives 1200, and a non-taxable total of 0 gives 0. TransactionBody and Item are passed as
        /// the same instances, while the column settings go in as a new list.
        /// </summary>
        GenerateHtml GetGenerateHtmlObject()
        {
            var generateHtml = new GenerateHtml(_commonFuncDI, _manageTransactions, _managePartner, _manageTrasactionSetting);
            generateHtml.ColumnSettings = _columnSettings.ToList();
            generateHtml.CESS = CESS;
            generateHtml.CESSVisibility = CESSVisibility;
            generateHtml.CgstVisibility = CgstVisibility;
            generateHtml.FinalPrice = FinalPrice;
            generateHtml.GrossSale = NonTaxableAmountTotal > 0 ? FinalPrice + NonTaxableAmountTotal : 0;
            generateHtml.NonTaxableAmountTotal = NonTaxableAmountTotal;
            generateHtml.GST = GST;
            generateHtml.GstVisibility = GstVisibility;
            generateHtml.Item = Item;
            generateHtml.ReceiptNumber = ReceiptNumber;
            generateHtml.PInvoiceNumber = InvoiceNumber;
            generateHtml.SelectedPartner = SelectedPartner;
            generateHtml.SgstVisibility = SgstVisibility;
            generateHtml.ShowGstTaxSlabColumnAndBottomTax = ShowGstTaxSlabColumn;
            generateHtml.TotalDiscount = TotalDiscount;
            // The percentage is passed only for a percentage-type discount with non-empty text.
            // Convert.ToDecimal throws when that text is not a number, and the caller's catch then
            // logs it.
            generateHtml.TotalDiscountInPercentage = (SelectDiscountType == DiscountTypeEnum.Percentage.ToString() &&
                        !string.IsNullOrEmpty(_discountOnTotal)) ? Convert.ToDecimal(_discountOnTotal) : 0;
            generateHtml.TotalPrice = TotalPrice;
            generateHtml.TransactionBody = TransactionBody;
            generateHtml.TransactionType = TransactionType;
            generateHtml._isMarkNShowGST = _isMarkNShowGST;
            generateHtml.DefaultValueDecimalPlaces = _defaultValueForDecimalPlaces;
            generateHtml.ServicesTotal = _servicesTotal;
            generateHtml.ProductsTotal = _productsTotal;
            generateHtml.GSTOnServices = _gstOnServices;
            generateHtml.GSTOnProducts = _gstOnProducts;
            return generateHtml;
        }

        /// <summary>
        /// Writes the PDF beside the HTML file with the same name and a .pdf extension, and returns
        /// the converter's success flag.
        /// </summary>
        private bool GeneratePDF(string htmlPath)
        {
            HtmlToPDFUsingChromeHeadLess htmlToPDF = new HtmlToPDFUsingChromeHeadLess();
            return htmlToPDF.ConvertHtmlToPDF(htmlPath, Path.ChangeExtension(htmlPath, ".pdf"));
        }
        /// <summary>
        /// Opens the file with the shell's default application for its type.
        /// </summary>
        public void Print(string filePath)
        {
            Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
        }
        /// <summary>
        /// Needs either a selected partner or a typed party name, plus a template. The save step
        /// runs only when EWayBillNumber is null, so an empty string skips it here, unlike in
        /// Print. Every document type is built as "Original" without the new format.
        /// </summary>
        public override void SendInvoice(object parameter)
        {
            try
            {
                if (SelectedPartner == null && string.IsNullOrEmpty(PartyName))
                {
                    NotificationProvider.Alert(Common.CommonInfo.Caption, "Please select a Party.");
                    return;
                }
                if (string.IsNullOrEmpty(_selectedTemplate))
                {
                    NotificationProvider.Alert(Common.CommonInfo.Caption, "Please select template first from setting.");
                    return;
                }
                UiServices.SetBusyState();
                if (Item.Head.EWayBillNumber == null)
                {
                    if (!Save(null)) { return; }
                }
                var stopWatch = new Stopwatch();
                stopWatch.Start();
                var generateHtml = GetGenerateHtmlObject();                
                string filePath = null;
                if (IsSaleTemplateApply(_transactionTypes))
                {
                    filePath = generateHtml.GetHtml("InvoiceTemplates", _selectedTemplate, true, false, "Original");
                }
                else if (IsPurchaseTemplateApply(_transactionTypes))
                {
                    filePath = generateHtml.GetHtml("PurchaseTemplates", _selectedTemplate, true, false, "Original");
                }
                else if (IsDeliveryChallanTemplateApply(_transactionTypes))
                {
                    filePath = generateHtml.GetHtml("DeliveryChallanTemplates", _selectedTemplate, true, false, "Original");
                }
                else
                {
                    filePath = generateHtml.GetHtml(_transactionTypes.ToString() + "Templates", _selectedTemplate, true, false, "Original");
                }
                // The stopwatch keeps running, so the conversion time logged below also includes
                // the HTML time.
                log.Info("Time taken for creating html - " + stopWatch.ElapsedMilliseconds);

                HtmlToPDFUsingChromeHeadLess htmlToPDF = new HtmlToPDFUsingChromeHeadLess();
                string pdfPath = Path.ChangeExtension(filePath, ".pdf");
                stopWatch.Start();
                // Nothing is sent when the PDF could not be written.
                if (!htmlToPDF.ConvertHtmlToPDF(filePath,pdfPath))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Unable to create PDF of this invoice.");
                    return;
                }
                log.Info("Time taken for converting pdf from html - " + stopWatch.ElapsedMilliseconds);

                // The template parameters go in this order: the amount as "INR.<total>/-" (a total
                // of 1500 gives "INR.1500/-"), then the store name and address joined by a comma,
                // then the invoice text with the receipt number.
                List<string> bodyParameters = new List<string>()
                {
                    "INR."+Item.Head.TotalPrice.ToString()+"/-",Common.CommonInfo.StoreName+","+Common.CommonInfo.StoreAddress,
                   "Invoice (With Receipt Number: "+Item.Head.ReceiptNumber+") ",
                };
                // The name and phone come from the selected partner when there is one. Otherwise
                // they come from the manually entered fields.
                var partyName = (SelectedPartner != null) ? SelectedPartner.Name : _partyName;
                var phoneNumber = (SelectedPartner != null) ?SelectedPartner.Phone : _phoneNumber;
                WhatsAppServiceUsingMeta whatsAppServiceUsingMeta = new WhatsAppServiceUsingMeta();
                if (string.IsNullOrEmpty(phoneNumber))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Mobile number is blank of this party.");
                    return;
                }
                // The send runs in the background. The notice is shown once it completes, and a
                // failure is logged and reported instead.
                Task.Run(async () =>
                {
                    return await whatsAppServiceUsingMeta.SendWhatsAppDocumentTemplateAsync(phoneNumber, pdfPath, bodyParameters);
                }).ContinueWith(t =>
                {
                    // Result is read only after IsFaulted is checked, so a faulted send is logged
                    // rather than rethrown. The continuation runs on the captured synchronization
                    // context, so the notifications are raised on the thread that started the
                    // send.
                    if (t.IsFaulted || !t.Result)
                    {
                        log.Error("Invoice not sent to " + phoneNumber, t.Exception);
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Invoice could not be sent to " + partyName + "(" + phoneNumber + ")");
                    }
                    else
                    {
                        NotificationProvider.Info(Common.CommonInfo.Caption, "Invoice sent to " + partyName + "(" + phoneNumber + ")");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " , Stack Track : " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Always writes under the Sale node, whatever this view model's transaction type. The date
        /// is written with DateTime.ToString in the current culture. Nothing happens when the
        /// setting file is absent, and errors are only logged.
        /// </summary>
        private void ChangeFirstTransactionDate(DateTime value)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                string path = Path.Combine(_fileConfig.SystemFilePath, _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));
                if (File.Exists(path))
                {
                    doc.Load(path);

                    string nodeName = _commonFuncDI.GetNodeName(TransactionType.Sale);
                    XmlNode node = doc.SelectSingleNode("//" + nodeName);
                    _commonFuncDI.SetAttributeValue(doc, node, "FirtTransactionDate", value.ToString(), "value");

                    doc.Save(path);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Runs only when GST is marked; otherwise an empty list, meaning no errors, is returned.
        /// Rows with an empty unit are skipped. Each unit missing from the unit list adds one
        /// message naming the product.
        /// </summary>
        private List<string> ValidUQC()
        {
            if (_isMarkNShowGST == false)
            {
                return new List<string>();
            }
            List<string> errors = new List<string>();
            foreach (var item in TransactionBody)
            {
                if (string.IsNullOrEmpty(item.Unit) == false && IsValidUnit(item.Unit) == false)
                {
                    errors.Add("Invalid unit " + item.Unit + " For  Product Name " + item.ProductName);
                }
            }
            return errors;
        }
        /// <summary>
        /// Uses exact, case-sensitive string equality against each Value in
        /// CommonFunc.GetUnitList(), so "kgs" does not match "KGS".
        /// </summary>
        private bool IsValidUnit(string unit)
        {
            if (CommonFunc.GetUnitList().Any(x => x.Value.Equals(unit)))
            {
                return true;
            }
            return false;
        }
    }
    #endregion
}
