/*
 * Binds the party/employee table screen to the partner manager: it lists partners page by page,
 * exports them to Excel, and imports them back from Excel. It also opens editor windows for adding
 * and editing partners, and handles deletes and reminders. The paging control calls GetRecordsBy,
 * which stores the page window in _startingIndex and _numberOfRecords. RefreshList later reuses
 * that window, so reloads after an edit, delete or import stay on the same page. Every list load
 * is asynchronous: results reach the table only when the manager's task completes and assigns
 * List. Export writes an Action column of "MODIFY" on every row, so an exported file can be edited
 * and imported again to update partners by Id.
 */
using BusinessLayer.Interface;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel;
using System.Linq;
using TelveVex.Tables.Interfaces;
using Aldavel.Service;

namespace Red_Inventory_Management.ViewModel
{
    public class PartnersViewModel : TableModel<PartnerEntity>, PagingControlProject.Custom_Control.IPageControlContract
    {
        /// <summary>
        /// One logger is shared by all instances; it is named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IManagePartners _managePartner;
        private readonly IPartnersViewModelHelper _partnersViewModelHelper;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// The people type this screen shows. It is passed into every sort object and stamped on
        /// new entities.
        /// </summary>
        PeopleType _peopleType;
        /// <summary>
        /// Page start and size from the last GetRecordsBy call. Both stay at their default of 0
        /// until the paging control asks for a page.
        /// </summary>
        int _startingIndex;
        int _numberOfRecords;
        string _searchText;

        /// <summary>
        /// Initial sort handed to the paging control: Name ascending, with a null search text.
        /// </summary>
        object filter = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, null);
        public TransactionType _transactionTypes;



        /// <summary>
        /// The labels are set to the client wording here without assigning _peopleType. Setting
        /// PeopleType afterwards switches them to match.
        /// </summary>
        public PartnersViewModel(IServiceProvider serviceProvider, IManagePartners managePartner)
        {
            ItemName = "Party";
            TableName = "Party";
            _serviceProvider = serviceProvider;
            _managePartner = managePartner;
            // Exposes the view model to itself as Service, so bindings can reach its commands
            // through that property.
            Service = this;
            PartyEditCommand = new RelayCommand(EditItem);
            PartyDeleteCommand = new RelayCommand(DeleteItem);
            ShowReminderButton = true;
            ShowImportButton = true;
            ExportButtonText = "Export Party";
        }
        public PeopleType PeopleType
        {
            get
            {
                return _peopleType;
            }
            set
            {
                _peopleType = value;
                // Only Client gets the "Party" wording. Every other people type is labelled
                // "Employee".
                if (_peopleType == CommonLib.PeopleType.Client)
                {
                    ItemName = "Party";
                    TableName = "Party";
                    ExportButtonText = "Export Party";
                }
                else
                {
                    ItemName = "Employee";
                    TableName = "Employee";
                    ExportButtonText = "Export Employee";
                }

            }
        }

        /// <summary>
        /// Copies the bundled import template from the application's base directory into the report
        /// folder, overwriting any earlier copy.
        /// </summary>
        protected override void DownloadSample(object parameter)
        {
            string downloadPath = null;
            try
            {
                string sourcePath = AppDomain.CurrentDomain.BaseDirectory + @"Templates//ImportExcelTemplates////ImportPartyTemplate.xlsx";
                downloadPath = Path.Combine(Common.CommonInfo.ReportFolderPath, Path.GetFileName(sourcePath));
                // Creates the report folder first, because File.Copy fails when the target
                // directory is missing.
                if (!Directory.Exists(Common.CommonInfo.ReportFolderPath))
                {
                    Directory.CreateDirectory(Common.CommonInfo.ReportFolderPath);
                }
                File.Copy(sourcePath, downloadPath, true);
                NotificationProvider.Info(Common.CommonInfo.Caption, "Import Template downloaded at " + downloadPath);

            }
            catch (Exception ex)
            {
                // Any failure here, such as a missing template, is reported with the same message
                // about closing the Excel file.
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please close the this excel file -->" + downloadPath);
            }
        }



        public PartnersViewModel Service { get; set; }
        public ICommand PartyEditCommand { get; }
        public ICommand PartyDeleteCommand { get; }

        public object Filter
        {
            get { return filter; }
            set
            {
                SetProperty(ref filter, value, "Filter");
            }
        }
        /// <summary>
        /// Sorts by Name ascending and carries the current people type. A null search text is
        /// turned into an empty string before it goes into the sort object.
        /// </summary>
        PagingControlProject.SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            return new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, _searchText) { PeopleType = _peopleType };
        }

        /// <summary>
        /// Loads up to 20000 partners from index 0 with no search text. The spreadsheet is then
        /// written inside the task's success callback, so it happens after this method returns.
        /// </summary>
        protected override void ExportProducts(object parameter)
        {
            string downloadPath = null;
            try
            {
                UiServices.SetBusyState();
                var sortData = GetSortData();

                // Errors raised inside the task go to the empty error callback. The catch below
                // only sees exceptions thrown while the call is being started.
                _managePartner.ListPartners(null, 0, 20000, sortData).FireAndForget(
                      result =>
                      {
                          downloadPath = SaveFile(result);
                      },
                      error =>
                      {

                      });
            }
            catch (Exception ex)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please close the this excel file -->" + downloadPath);
            }
        }

        /// <summary>
        /// Builds one line per partner, cells joined by COMMA, ending in "\r". The field order must match the
        /// columns list below, because CreateFormattedExcel gets the headers and the rows
        /// separately.
        /// </summary>
        string SaveFile(List<PartnerEntity> list)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (PartnerEntity detail in list)
            {
                string Id = detail.Id;
                string name = detail.Name;
                stringBuilder.Append(Id);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(name);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.LicenseNumber);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.Phone);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.Email);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.Address);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.Pincode);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.GSTNumber);
                stringBuilder.Append(COMMA);
                // A partner with no opening balance is written as 0. Values are rounded to 2
                // places, so 1500.456 becomes 1500.46.
                stringBuilder.Append(Math.Round(detail.OpeningBalance ?? 0, 2));
                stringBuilder.Append(COMMA);
                // Builds a transactions view model for each partner to get its balance, so export
                // time grows with the partner count. Item1 is the balance and Item2 its
                // receive/pay type.
                var parttnerBalance = ActivatorUtilities.CreateInstance<PartnerTransactionsDetailsViewModel>(_serviceProvider, detail.Id, true, true, GetSortDataForReceivable(), AccountType.Both).GetPartyTransactionDetail(detail.Id);
                // Only the absolute value is written, for example -250.005 becomes 250. The
                // direction is carried separately in the ReceivePayType column.
                stringBuilder.Append(Math.Abs(Math.Round(parttnerBalance.Item1, 2)));
                stringBuilder.Append(COMMA);
                stringBuilder.Append(parttnerBalance.Item2.ToString());
                stringBuilder.Append(COMMA);
                // Every exported row is marked MODIFY, so importing the file unchanged updates
                // partners by Id instead of adding copies.
                stringBuilder.Append("MODIFY");
                var stateName = detail.State;
                // When a state name is stored, it is replaced by the key of the state table entry
                // whose value equals StateCode. First throws if no entry matches; that exception
                // is not caught inside this method.
                if (!string.IsNullOrEmpty(stateName))
                {
                    stateName = (from x in CommonFunc.GetAllStates()
                                 where x.Value == detail.StateCode
                                 select x.Key
                                     ).First();
                }
                stringBuilder.Append(COMMA);
                stringBuilder.Append(stateName);
                stringBuilder.Append(COMMA);
                stringBuilder.Append(detail.StateCode);
                stringBuilder.Append(COMMA);
                // Each row ends with a separator followed by "\r", which marks the end of the row.
                stringBuilder.Append("\r");
            }

            string file = Path.Combine(Common.CommonInfo.ReportFolderPath, "ExportPartnerList.xlsx");
            // Fourteen headers, in the same order as the fields appended above.
            var columns = new List<string>() { "Id", "Name", "LicenseNumber", "Phone", "Email", "Address", "Pincode", "GSTNumber", "OpeningBalance", "Closing Balance", "ReceivePayType", "Action", "State", "StateCode" };
            var writeExcel = new WriteExcel.WriteExcelUsingNPOI();
            if (!Directory.Exists(Common.CommonInfo.ReportFolderPath))
            {
                Directory.CreateDirectory(Common.CommonInfo.ReportFolderPath);
            }
            writeExcel.CreateFormattedExcel(file, columns, stringBuilder);
            NotificationProvider.Info(Common.CommonInfo.Caption, "Partner Exported at : " + file);
            return file;
        }
        /// <summary>
        /// Builds the sort used for balance lookups: all dates from DateTime.MinValue to MaxValue
        /// and the "Receivable" column.
        /// </summary>
        PagingControlProject.SortData GetSortDataForReceivable()
        {
            PagingControlProject.SortData sortData = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, string.Empty)
            {
                SearchText = "",
                FromDate = DateTime.MinValue,
                ToDate = DateTime.MaxValue,
                ColumnName = "Receivable"
            };
            // With the default "All", InvoiceType.All is set. A name that is not an InvoiceType
            // leaves the filter null.
            if (Enum.TryParse(typeof(InvoiceType), _selPaymentMode, true, out object? invoiceType))
            {
                sortData.InvoiceType = (InvoiceType)Enum.Parse(typeof(InvoiceType), _selPaymentMode);
            }
            else
            {
                sortData.InvoiceType = null;
            }
            return sortData;
        }
        string _selPaymentMode = InvoiceType.All.ToString();
        /// <summary>
        /// A row button passes its partner as the parameter, which becomes the selection. A menu
        /// command passes null and acts on the current selection.
        /// </summary>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if (parameter != null) SelectedItem = (PartnerEntity)parameter;
                if (SelectedItem != null)
                {
                    var name = SelectedItem.Name;
                    if (MessageBox.Show("Do You Want to Delete " + name + "?", "Confirm Delete",
                               MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        log.Debug("Delete " + ItemName + " button");

                        var result = _managePartner.DeletePartner(SelectedItem);
                        // A false result is reported as the partner still being used by
                        // transactions.
                        if (result)
                        {
                            RefreshList(parameter);
                            NotificationProvider.Info("Party deleted", $"Party name:{name}");
                        }
                        else
                        {
                            NotificationProvider.Error(Common.CommonInfo.Caption, "This party is set to one or more transactions.");
                        }
                    }
                }
                else
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "No party selected.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the user sees no message.
                log.Error("PartnerViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Edits a copy made by EntityCloner, so the row in the list changes only after a save
        /// reloads the list.
        /// </summary>
        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter != null) SelectedItem = (PartnerEntity)parameter;
                log.Debug("Edit " + ItemName + " button");
                CommonLib.ICommonFuncDI comdi = new CommonFuncDI();
                var Item = new PartnerEntity();
                if (Item.Supplier == true || Item.Customer == true)
                    SupplierAndCustomerVisibility = Visibility.Collapsed;
                EntityLayer.EntityCloner.CloneProperties(SelectedItem, Item);
                var epVm = new EditPartnerViewModel(Item, false, this.ItemName, comdi, _managePartner)
                {
                    WindowState = WindowState.Normal
                };
                // The save path for edits is this event: EPVM_OnSave shows the notice, reloads the
                // page and reselects the saved partner by Id.
                epVm.OnSave += EPVM_OnSave;

                var window = new EditItemWindow { DataContext = epVm };
                CommonAldavel.TopMostWindow(window);
                window.Show();

                if (epVm.SaveEdit)
                {
                    Item = epVm.Item;
                    NotificationProvider.Info("Party saved", $"Party name:{Item.Name}");
                    RefreshList(parameter);
                    foreach (var item in List)
                    {
                        if (Item.Id == item.Id) SelectedItem = item;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("PartnerViewModel-EditItem", ex);
            }
        }
        /// <summary>
        /// RefreshList only starts an asynchronous load. The loop matches Id against whatever List
        /// holds when it runs.
        /// </summary>
        private void EPVM_OnSave(PartnerEntity Item)
        {
            NotificationProvider.Info("Party saved", $"Party name:{Item.Name}");
            RefreshList("");
            foreach (var item in List)
            {
                if (Item.Id == item.Id) SelectedItem = item;
            }
        }
        public void NewParty()
        {
            NewItem("");
        }
        /// <summary>
        /// Opens the editor in add mode on a new entity that carries the current people type. The
        /// minimize button is hidden for this window.
        /// </summary>
        protected override void NewItem(object parameter)
        {
            try
            {
                ICommonFuncDI comdi = new CommonFuncDI();
                log.Debug("New " + ItemName + " button");
                var epVm = new EditPartnerViewModel(new PartnerEntity() { PeopleType = _peopleType }, true, ItemName, comdi, _managePartner)
                {
                    WindowState = WindowState.Normal,
                    HasMinimizeButton = false
                };

                var window = new EditItemWindow { DataContext = epVm };
                epVm.OnSave += EPVM_OnSave1;

                CommonAldavel.TopMostWindow(window);
                window.Show();
            }
            catch (Exception ex)
            {
                log.Error("PartnerViewModel-NewItem", ex);
            }
        }
        /// <summary>
        /// Same as EPVM_OnSave, but titled "Party Added" for new partners.
        /// </summary>
        private void EPVM_OnSave1(PartnerEntity Item)
        {
            NotificationProvider.Info("Party Added", $"Party name:{Item.Name}");
            RefreshList("");
            foreach (var item in List)
            {
                if (Item.Id == item.Id) SelectedItem = item;
            }
        }

        private Visibility _supplierAndCustomerVisibility;
        public Visibility SupplierAndCustomerVisibility
        {
            get => _supplierAndCustomerVisibility;
            set
            {
                SetProperty(ref _supplierAndCustomerVisibility, value);
            }
        }

        /// <summary>
        /// Reloads the page last requested through GetRecordsBy, using the base SearchText. Load
        /// errors are passed to an empty callback, so the table simply keeps its old rows.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                log.Debug("Refresh " + ItemName + " list");

                var result = _managePartner.ListPartners(SearchText, _startingIndex, _numberOfRecords, GetSortData());
                result.FireAndForget(result =>
                {
                    List = result;
                }, err => { });


            }
            catch (Exception ex)
            {
                log.Error("PartnerViewModel-RefreshList", ex);
            }
        }
        /// <summary>
        /// Loads synchronously, with only the search text and no paging or sort arguments.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            string searchText = parameter?.ToString();
            List = _managePartner.ListPartners(searchText);
        }

        /// <summary>
        /// The one-millisecond delay makes the method awaitable. The count itself comes from a
        /// synchronous call to the manager.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            await Task.Delay(1);
            return _managePartner.ListPartnersCount();
        }

        /// <summary>
        /// The cell separator of SaveFile, the one CreateFormattedExcel splits on. Import turns the
        /// token back into commas for Name, LicenseNumber, Phone, Email and Address.
        /// </summary>
        const string COMMA = "[~COMMA~]";

        /// <summary>
        /// Returns an empty collection at once; the real page reaches the table later through List.
        /// The arguments are stored so that RefreshList reloads this page. sortData must be a
        /// SortData, or the cast throws.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            _startingIndex = startingIndex;
            _numberOfRecords = numberOfRecords;
            ((PagingControlProject.SortData)sortData).PeopleType = _peopleType;
            var result = _managePartner.ListPartners(SearchText, startingIndex, numberOfRecords, sortData);

            result.FireAndForget(result =>
            {
                List = result;
            }, err => { });

            return new List<object>();
        }

        /// <summary>
        /// Opens the birthday and anniversary reminders, the screen the main window's Reminder menu
        /// shows, in a window of its own.
        /// </summary>
        protected override void Reminder(object parameter)
        {
            // ShowDialog keeps the reminder window modal until it is closed.
            var window = new ListDetailsWindow { DataContext = new Aldavel.ViewModel.Tables.Edit.ReminderViewModel(_managePartner) };
            CommonAldavel.TopMostWindow(window);
            window.ShowDialog();
        }
        /// <summary>
        /// Imports an .xlsx file one row at a time. Each row's Action decides what happens: MODIFY
        /// updates by Id, ADD inserts with a fresh Id, and an empty Action skips the row. A failing
        /// row is recorded and the loop moves on.
        /// </summary>
        protected override void Import(object parameter)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            try
            {
                var result = openFileDialog.ShowDialog();
                if (!result.GetValueOrDefault()) return;
                var filePath = openFileDialog.FileName;
                // Validate file extension
                if (Path.GetExtension(filePath)?.ToLower() != ".xlsx")
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Only .xlsx files are allowed.");
                    return;
                }
                // The question is asked before the busy state is set. Yes makes every row take its
                // opening balance from the Closing Balance column.
                var res = MessageBox.Show("Do you want to add closing Balance into Opening Balance?", Common.CommonInfo.Caption, MessageBoxButton.YesNo);
                var addClosingBalanceToOpBalance = false;
                if (res == MessageBoxResult.Yes) addClosingBalanceToOpBalance = true;
                UiServices.SetBusyState();

                DataTable dt;
                try
                {
                    dt = ExcelReader.ReadExcel.ReadExcelFiles(filePath);
                }
                catch (Exception ex)
                {
                    log.Error("Import - ReadExcelFiles", ex);
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Failed to read Excel file. Make sure the file is not open and has headers.");
                    return;
                }

                // A sheet with only a header row produces no rows and ends the import here.
                if (dt == null || dt.Rows.Count == 0)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Excel contains no data.");
                    return;
                }

                int modifiedCount = 0;
                int addedCount = 0;
                int totalProcessed = 0;
                var failedRows = new List<string>();
                int rowIndex = 1; // keep track starting at header sample

                foreach (DataRow row in dt.Rows)
                {
                    // Returns null only when the column is absent. An empty cell gives "" rather
                    // than null, so the ?? fallbacks below apply only to files that lack the
                    // primary column.
                    string GetVal(string col)
                    {
                        if (dt.Columns.Contains(col) && row[col] != null) return row[col].ToString().Trim();
                        return null;
                    }

                    // Counting starts at 1 for the header, so the first data row is reported as
                    // Row 2, which matches its spreadsheet row number.
                    rowIndex++;
                    try
                    {
                        var actionRaw = GetVal("Action") ?? string.Empty;
                        // Action is matched without regard to case, so "modify" and "Modify" both
                        // work.
                        var action = actionRaw.ToUpperInvariant();
                        if (string.IsNullOrEmpty(action)) continue; // skip rows without action

                        var name = GetVal("Name");
                        var item = new PartnerEntity();
                        // Converts the export's separator token back into commas. If the Name
                        // column is missing, name is null, Replace throws, and the row is recorded
                        // as failed.
                        item.Name = name.Replace(COMMA, ",");
                        item.LicenseNumber = GetVal("LicenseNumber")?.Replace(COMMA, ",") ?? GetVal("License No") ?? GetVal("License");
                        item.Phone = GetVal("Phone")?.Replace(COMMA, ",") ?? GetVal("Mobile");
                        item.Email = GetVal("Email")?.Replace(COMMA, ",");
                        item.Address = GetVal("Address")?.Replace(COMMA, ",");
                        item.Pincode = GetVal("Pincode") ?? GetVal("Pin");
                        item.GSTNumber = GetVal("GSTNumber") ?? GetVal("GST No") ?? GetVal("GST");
                        // Every imported partner is marked as a customer, whatever the file says.
                        item.Customer = true;
                        item.State = GetVal("State");
                        item.StateCode = GetVal("StateCode");

                        var openingStr = GetVal("OpeningBalance") ?? GetVal("Opening Balance");
                        // ReceivePay is set only on this path; without it the OpeningBalance column
                        // is read as it stands.
                        if (addClosingBalanceToOpBalance)
                        {
                            // On this path an empty or unparsable Closing Balance leaves
                            // OpeningBalance unset; it does not fall back to the OpeningBalance
                            // column.
                            openingStr = GetVal("Closing Balance") ?? GetVal("ClosingBalance");
                            if (!string.IsNullOrEmpty(openingStr)
                                && decimal.TryParse(openingStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var d))
                            {
                                // NumberStyles.Any with the invariant culture accepts input such
                                // as "1,234.567", which is then rounded to 1234.57. Math.Round
                                // uses banker's rounding, so 2.345 becomes 2.34.
                                item.OpeningBalance = Math.Round(d, 2);
                            }
                            // An unparsable or empty ReceivePayType leaves rpt at the enum's
                            // default value.
                            Enum.TryParse<ReceivePayType>(GetVal("ReceivePayType"), true, out ReceivePayType rpt);
                            item.ReceivePay = rpt;
                        }
                        else if (!string.IsNullOrEmpty(openingStr)
                            && decimal.TryParse(openingStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var opening))
                        {
                            item.OpeningBalance = Math.Round(opening, 2);
                        }

                        var id = GetVal("Id");
                        // Only MODIFY rows rely on this Id. ADD rows are given a new GUID below.
                        if (!string.IsNullOrEmpty(id)) item.Id = id;

                        bool doModify = false;
                        if (!string.IsNullOrEmpty(action) && action == "MODIFY") doModify = true;
                        // Company and client come from the current session, not from the file.
                        item.CompanyId = Common.CommonInfo.SelectedCompanyId;
                        item.ClientId = Common.CommonInfo.ClientId.GetValueOrDefault();

                        if (doModify)
                        {
                            // A false result from the manager is neither counted nor recorded as a
                            // failed row.
                            if (_managePartner.ModifyPartner(item)) modifiedCount++;
                        }
                        else if (!string.IsNullOrEmpty(action) && action == "ADD")
                        {
                            item.Id = Guid.NewGuid().ToString();
                            if (_managePartner.NewPartner(item)) addedCount++;
                        }

                        totalProcessed++;
                    }
                    catch (Exception ex)
                    {
                        log.Error($"Import - Row {rowIndex} error", ex);
                        failedRows.Add($"Row {rowIndex}: {ex.Message}");
                    }
                }
                // Also shown when every MODIFY or ADD call returned false, not only when no row
                // had an action.
                if (modifiedCount == 0 && addedCount == 0)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please define action.");
                }



                // Reloads the page last shown by the paging control, so imported rows appear there
                // if they fall on it.
                RefreshList(null);

                if (modifiedCount > 0)
                    NotificationProvider.Info(Common.CommonInfo.Caption, $" {modifiedCount}  partners data modified.");
                if (addedCount > 0)
                    NotificationProvider.Info(Common.CommonInfo.Caption, $"Imported {addedCount} partners.");

                if (failedRows.Count > 0)
                {
                    // Only the first ten row errors are listed, each on its own line.
                    var msg = string.Join("\n", failedRows.Take(10));
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Some rows failed to import. Showing first 10 errors:\n" + msg);
                }
            }
            catch (Exception ex)
            {
                log.Error("Import partners", ex);
                NotificationProvider.Error(Common.CommonInfo.Caption, "Import failed: " + ex.Message);
            }

        }
    }
}
