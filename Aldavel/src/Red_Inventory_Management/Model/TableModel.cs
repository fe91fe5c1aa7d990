/*
 * Base view model for table screens, holding what the shared toolbar and list bind to while
 * derived screens fill in the behaviour. Each toolbar command is built on first read and calls a
 * virtual method that is empty here, so a screen overrides only the buttons it uses. Search text
 * reaches FilterItems after a one-second pause, and each date change calls FilterDateRange with
 * both dates. The Refresh and Reset flags are toggled to signal the paging control.
 */
using CommonLib;
using System;
using System.Threading;
using System.Windows.Input;

namespace Red_Inventory_Management.Model
{
    /// <summary>
    /// Base view model of the table screens: the toolbar commands (new, edit, delete, pay, import,
    /// export, sample download, reminder, page refresh, settings), the delayed search text, the
    /// date range and the switches that show the toolbar's optional buttons.
    /// </summary>
    public abstract class TableModel<Entity> : ListModel<Entity>
    {
        /// <summary>
        /// The dates keep their field starting values: FromDate one month back and ToDate one day
        /// ahead, both at the current time of day and not moved to the start or end of the day.
        /// </summary>
        public TableModel()
        {
        }

        /// <summary>
        /// Sale and purchase lists show only the items sold or bought, as in SearchModel.
        /// </summary>
        public TableModel(TransactionType transactionType)
        {
            ShowItemsSalePurchaseOnly = transactionType == TransactionType.Sale || transactionType == TransactionType.Purchase;
        }

        /// <summary>
        /// Writes _isDateEnable directly, so no change notification is raised while constructing.
        /// ShowItemsSalePurchaseOnly stays false.
        /// </summary>
        public TableModel(bool isDateEnable, string itemName)
        {
            _isDateEnable = isDateEnable;
            ItemName = itemName;
        }

        #region Commands

        private ICommand _newItemCommand;
        /// <summary>
        /// The getter builds the command once with ??= and returns that same instance afterwards.
        /// The setter lets a screen put its own command in place and notifies bindings. The same
        /// pattern holds for every command below except ShowSettingUCCommand.
        /// </summary>
        public ICommand NewItemCommand
        {
            get { return _newItemCommand ??= new RelayCommand(NewItem); }
            set { SetProperty(ref _newItemCommand, value); }
        }

        private ICommand _editItemCommand;
        public ICommand EditItemCommand
        {
            get { return _editItemCommand ??= new RelayCommand(EditItem); }
            set { SetProperty(ref _editItemCommand, value); }
        }

        private ICommand _deleteItemCommand;
        public ICommand DeleteItemCommand
        {
            get { return _deleteItemCommand ??= new RelayCommand(DeleteItem); }
            set { SetProperty(ref _deleteItemCommand, value); }
        }

        private ICommand _payItemCommand;
        public ICommand PayItemCommand
        {
            get { return _payItemCommand ??= new RelayCommand(PayItem); }
            set { SetProperty(ref _payItemCommand, value); }
        }

        private ICommand _refreshPageCommand;
        public ICommand RefreshPageCommand
        {
            get { return _refreshPageCommand ??= new RelayCommand(RefreshPage); }
            set { SetProperty(ref _refreshPageCommand, value); }
        }

        private ICommand _importCommand;
        public ICommand ImportCommand
        {
            get { return _importCommand ??= new RelayCommand(Import); }
            set { SetProperty(ref _importCommand, value); }
        }

        private ICommand _exportCommand;
        public ICommand ExportCommand
        {
            get { return _exportCommand ??= new RelayCommand(ExportProducts); }
            set { SetProperty(ref _exportCommand, value); }
        }

        private ICommand _downloadSampleCommand;
        public ICommand DownloadSampleCommand
        {
            get { return _downloadSampleCommand ??= new RelayCommand(DownloadSample); }
            set { SetProperty(ref _downloadSampleCommand, value); }
        }

        private ICommand _reminderCommand;
        public ICommand ReminderCommand
        {
            get { return _reminderCommand ??= new RelayCommand(Reminder); }
            set { SetProperty(ref _reminderCommand, value); }
        }

        private ICommand _showSettingUCCommand;
        /// <summary>
        /// Read-only, unlike the other commands, so it cannot be replaced from outside.
        /// </summary>
        public ICommand ShowSettingUCCommand
        {
            get { return _showSettingUCCommand ??= new RelayCommand(OpenSetting); }
        }

        /// <summary>
        /// These handlers are all empty, so a bound button whose handler a screen has not
        /// overridden runs without effect.
        /// </summary>
        protected virtual void NewItem(object parameter)
        {
        }

        protected virtual void EditItem(object parameter)
        {
        }

        protected virtual void DeleteItem(object parameter)
        {
        }

        protected virtual void PayItem(object parameter)
        {
        }

        protected virtual void RefreshPage(object parameter)
        {
        }

        protected virtual void Import(object parameter)
        {
        }

        protected virtual void ExportProducts(object parameter)
        {
        }

        protected virtual void DownloadSample(object parameter)
        {
        }

        protected virtual void Reminder(object parameter)
        {
        }

        public virtual void OpenSetting(object parameter)
        {
        }

        #endregion

        #region Paging

        private bool _refresh;

        /// <summary>
        /// Flipped to make the paging control load the current page again.
        /// </summary>
        public bool Refresh
        {
            get { return _refresh; }
            set { SetProperty(ref _refresh, value); }
        }

        private bool _reset;

        /// <summary>
        /// Flipped to make the paging control count the rows again and go back to the first page.
        /// </summary>
        public bool Reset
        {
            get { return _reset; }
            set { SetProperty(ref _reset, value); }
        }

        /// <summary>
        /// Toggles Refresh, so each call is a change of value and is noticed every time. Reset has
        /// no such helper, so a screen flips it itself.
        /// </summary>
        public void RefreshUserControlList()
        {
            Refresh = !Refresh;
        }

        #endregion

        #region Search and dates

        // Delays the filtering until the typing stops, as in SearchModel.
        private System.Threading.Timer _timerSearch;
        private string _searchText;

        /// <summary>
        /// FilterItems runs with the text once no key has been typed for a second, on a
        /// thread-pool thread.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // A callback that is already running when the text changes again is not stopped by
                // Dispose, so two FilterItems calls may overlap.
                _timerSearch?.Dispose();
                // Created stopped and started on the next line, so the field holds the new timer
                // before its callback can run.
                _timerSearch = new System.Threading.Timer(FilterItems, value, Timeout.Infinite, Timeout.Infinite);
                _timerSearch.Change(1000, Timeout.Infinite);
                SetProperty(ref _searchText, value);
            }
        }

        /// <summary>
        /// Receives the search text as its parameter, on a thread-pool thread rather than the UI
        /// thread.
        /// </summary>
        protected virtual void FilterItems(object parameter)
        {
        }

        /// <summary>
        /// A public field: writing it directly skips both the change notification and
        /// FilterDateRange.
        /// </summary>
        public DateTime _fromDate = DateTime.Now.AddMonths(-1);

        /// <summary>
        /// Each change filters the list by the new range.
        /// </summary>
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                SetProperty(ref _fromDate, value);
                // Passes the fields after storing, so the handler sees the new FromDate together
                // with the current ToDate. Example: with ToDate on day 10, setting FromDate to day
                // 1 calls FilterDateRange(day 1, day 10). Nothing keeps FromDate before ToDate.
                FilterDateRange(_fromDate, _toDate);
            }
        }

        public DateTime _toDate = DateTime.Now.AddDays(1);

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                SetProperty(ref _toDate, value);
                // As with FromDate, the filter runs on every assignment, with the stored FromDate
                // and the new ToDate.
                FilterDateRange(_fromDate, _toDate);
            }
        }

        /// <summary>
        /// Called from both date setters; it is empty unless overridden.
        /// </summary>
        protected virtual void FilterDateRange(DateTime fromDate, DateTime toDate)
        {
        }

        protected bool _isDateEnable;

        /// <summary>
        /// Whether the list is limited to the date range.
        /// </summary>
        public bool IsDateEnable
        {
            get { return _isDateEnable; }
            set { SetProperty(ref _isDateEnable, value); }
        }

        private string _selectdColumnName;

        /// <summary>
        /// The column the list is sorted by.
        /// </summary>
        public string SelectdColumnName
        {
            get { return _selectdColumnName; }
            set { SetProperty(ref _selectdColumnName, value); }
        }

        #endregion

        #region Toolbar

        /// <summary>
        /// These toolbar switches and texts start as false or null, and a derived screen sets them
        /// to show its optional buttons and labels.
        /// </summary>
        private bool _showImportButton;
        public bool ShowImportButton
        {
            get { return _showImportButton; }
            set { SetProperty(ref _showImportButton, value); }
        }

        private string _exportButtonText;
        public string ExportButtonText
        {
            get { return _exportButtonText; }
            set { SetProperty(ref _exportButtonText, value); }
        }

        private bool _showReminderButton;
        public bool ShowReminderButton
        {
            get { return _showReminderButton; }
            set { SetProperty(ref _showReminderButton, value); }
        }

        private bool _showItemsSalePurchaseOnly;
        /// <summary>
        /// Set only by the transaction-type constructor in this class, true for Sale and Purchase.
        /// </summary>
        public bool ShowItemsSalePurchaseOnly
        {
            get { return _showItemsSalePurchaseOnly; }
            set { SetProperty(ref _showItemsSalePurchaseOnly, value); }
        }

        private bool _showProductCategory;
        public bool ShowProductCategory
        {
            get { return _showProductCategory; }
            set { SetProperty(ref _showProductCategory, value); }
        }

        private string _downloadText;
        public string DownloadText
        {
            get { return _downloadText; }
            set { SetProperty(ref _downloadText, value); }
        }

        #endregion
    }
}
