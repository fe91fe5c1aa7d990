/*
 * Presents the B2CL part of a GSTR1 view as a drill-down from invoice groups keyed by pos, to
 * their invoices, then items, then item details. ShowGridData loads a page of sale transaction
 * heads through IManageTransactions and converts them with _upoadGSTR1API.GetB2CLInvoices into
 * B2CLInvoices. It then shows the top grid. Each command finds the clicked row again in the
 * current collection, by pos, inum or num, and fills the next level's collection before switching
 * grids with SetVisibleGrid. GetRecordsBy only stores paging values for the next load, and
 * GetTotalCount counts with the same filter used for loading.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;

using GSTRAPI;
using GSTRAPI.Interface;

using log4net;
using PagingControlProject.Custom_Control;

using Red_Inventory_Management.Model;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using QuaraLix;

using MessageBox = System.Windows.MessageBox;
using Item = GSTRAPI.Item;
using PagingControlProject;

namespace Aldavel.ViewModel.GST
{
    /// <summary>
    /// List, FromDate, ToDate, SearchText, TableName and SetProperty are used here without being
    /// declared, so they come from TableGSTModel; FilterItems and RefreshList override its hooks.
    /// </summary>
    public class GSTR1B2CLViewModel : TableGSTModel<TransactionHeadListEntity>, IPageControlContract, IGSTR1ViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Last grid passed to SetVisibleGrid, written there directly without change notification.
        /// </summary>
        GridType _gridType;
        IGSTR1API _gstr1API;
        IUploadGSTR1Service _upoadGSTR1API;
        IFileGSTR1Service _fileGSTR1Service;
        int _startingIndex;
        ObservableCollection<B2CLInvoice> _b2clInvoices;        
        private IManageTransactions _manageTransactions;
        ICommand _invoicesCommand;
        ObservableCollection<InvoiceBase> _invoicesBase;
        ICommand _itemCommand;        
        ObservableCollection<Item> _items;
        ICommand _itemDetailCommand;
        ObservableCollection<ItemDetail> _itemDetail;
        /// <summary>
        /// One flag per grid; SetVisibleGrid sets one of them and clears the other three for each
        /// of the four handled levels.
        /// </summary>
        private bool _isInvoiceBaseDetailGridVisible;
        private bool _isB2CLInvoiceVisible;
        private bool _isItemsGridVisible;
        private bool _isItemDetailGridVisible;

        public object Filter
        {
            get
            {
                return this.filter;
            }
            set
            {
                SetProperty(ref filter, value);
            }
        }

        public GridType GridType
        {
            get { return _gridType; }
            set
            {
                SetProperty(ref _gridType, value);
            }
        }

        public GSTR1B2CLViewModel Service
        {
            get; set;
        }

        /// <summary>
        /// Builds the filter shared by loading and counting: newest date first, every status,
        /// SearchText and the date range, so the count matches the rows.
        /// </summary>
        private SortData GetSortData()
        {
            return new SortData("Date", ListSortDirection.Descending, SearchText)
            {
                FromDate = FromDate,
                ToDate = ToDate,
                TransactionStatus = TransactionStatus.All,
            };
        }

        public ObservableCollection<B2CLInvoice> B2CLInvoices
        { 
            get { return _b2clInvoices; }
            set
            {
                SetProperty(ref _b2clInvoices, value);
            }
        }

        
        /// <summary>
        /// Initial filter with no search text or dates; ShowGridData replaces it before the first
        /// query.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending, null);
        /// <summary>
        /// Page size is 10 here until GetRecordsBy changes it; _startingIndex starts at 0.
        /// </summary>
        private int _numberOfRecords = 10;
        public GSTR1B2CLViewModel(IGSTR1API gstr1API, DateTime fromDate, DateTime toDate,IUploadGSTR1Service uploadGSTR1Service,IFileGSTR1Service fileGSTR1Service,IManageTransactions manageTransactions)
        {
            _gstr1API = gstr1API;
            _upoadGSTR1API = uploadGSTR1Service;
            _fileGSTR1Service = fileGSTR1Service;
            _manageTransactions = manageTransactions;
            // Runs the first load in the constructor, so all services must be assigned before this
            // line.
            ShowGridData(fromDate, toDate);
        }

        public void ShowGridData(DateTime fromDate, DateTime toDate)
        {
            // Service is assigned on every load rather than once in the constructor.
            Service = this;
            FromDate = fromDate;
            ToDate = toDate;
            // The dates are set just above because GetSortData copies FromDate, ToDate and
            // SearchText into the filter.
            Filter = GetSortData();
            // Requests only the current window, e.g. index 0 and 10 rows before any paging call,
            // so the groups cover that page only.
            List = _manageTransactions.ListHead(_startingIndex,_numberOfRecords,Filter,TransactionType.Sale);
            IEnumerable<B2CLInvoice> b2CLInvoice = _upoadGSTR1API.GetB2CLInvoices(List);
            B2CLInvoices = CommonFunc.ConvertListToObservableCollection<B2CLInvoice>(b2CLInvoice);
            // The top grid is shown after the data loads. The lower-level collections keep their
            // earlier contents until the next drill-down replaces them.
            SetVisibleGrid(GridType.B2CLInvoices);            
        }

        /// <summary>
        /// CTINDetail and other unhandled values fall to default: the flags stay as they are, while
        /// TableName and _gridType still change.
        /// </summary>
        public void SetVisibleGrid(GridType gridType)
        {
            switch (gridType)
            {
                case GridType.B2CLInvoices:
                    IsB2CLInvoiceVisible = true;
                    IsItemsGridVisible = false;
                    IsItemDetailGridVisible = false;
                    IsInvoiceBaseDetailGridVisible = false;
                    break;
                case GridType.InvoiceDetail:
                    IsInvoiceBaseDetailGridVisible = true;
                    IsItemsGridVisible = false;
                    IsItemDetailGridVisible = false;
                    IsB2CLInvoiceVisible = false;
                    break;
                case GridType.Items:
                    IsInvoiceBaseDetailGridVisible = false;
                    IsItemsGridVisible = true;
                    IsItemDetailGridVisible = false;
                    IsB2CLInvoiceVisible = false;
                    break;
                case GridType.ItemDetail:
                    IsInvoiceBaseDetailGridVisible = false;
                    IsItemsGridVisible = false;
                    IsItemDetailGridVisible = true;
                    IsB2CLInvoiceVisible = false;
                    break;
                default:
                    break;
            }
            TableName = gridType.ToString();
            _gridType = gridType;
        }
        /// <summary>
        /// Maps ItemDetail to Items, Items to InvoiceDetail and InvoiceDetail to B2CLInvoices.
        /// B2CLInvoices, B2CSInvoices and any other value keep CTINDetail; passing that to
        /// SetVisibleGrid here hits its default branch.
        /// </summary>
        internal GridType GetPreviousGrid(GridType currentGridType)
        {
            var gridType = GridType.CTINDetail;
            switch (currentGridType)
            {
                case GridType.InvoiceDetail:
                    gridType = GridType.B2CLInvoices;
                    break;
                case GridType.Items:
                    gridType = GridType.InvoiceDetail;
                    break;
                case GridType.ItemDetail:
                    gridType = GridType.Items;
                    break;
                case GridType.B2CLInvoices:
                case GridType.B2CSInvoices:
                default:
                    break;
            }

            return gridType;
        }

        public ICommand InvoiceCommand
        {
            get
            {
                if (_invoicesCommand == null)
                {
                    // Built once on first read and reused; CanExecute is always true. The
                    // parameter must be a B2CLInvoice, or the cast in InvoiceDetail throws.
                    _invoicesCommand = new RelayCommand(param => this.InvoiceDetail(param), p => true);
                }
                return _invoicesCommand;
            }

            set
            {
                SetProperty(ref _invoicesCommand, value);
            }
        }

        private void InvoiceDetail(object parameter)
        {
            var b2CLInv = (B2CLInvoice)parameter;
            // Finds the group again by pos in B2CLInvoices. When pos repeats, the first group
            // supplies the invoices; with no match, invDetail is null.
            var invDetail = B2CLInvoices.Where(x => x.pos == b2CLInv.pos)?.FirstOrDefault()?.b2cl;
            InvoicesBase = CommonFunc.ConvertListToObservableCollection<InvoiceBase>(invDetail);
            SetVisibleGrid(GridType.InvoiceDetail);
        }

        public ObservableCollection<InvoiceBase> InvoicesBase
        {
            get { return _invoicesBase; }
            set
            {
                SetProperty(ref _invoicesBase, value);
            }
        }

        public ICommand ItemCommand
        {
            get
            {
                if (_itemCommand == null)
                {
                    _itemCommand = new RelayCommand(param => this.ShowItems(param), p => true);
                }
                return _itemCommand;
            }

            set
            {
                SetProperty(ref _itemCommand, value);
            }

        }

        private void ShowItems(object parameter)
        {
            var invoice = (InvoiceBase)parameter;
            // Looks the invoice up by inum in the current InvoicesBase and takes the first match's
            // items.
            var item = InvoicesBase.Where(x => x.inum == invoice.inum)?.FirstOrDefault()?.items;
            Items = CommonFunc.ConvertListToObservableCollection<Item>(item);
            SetVisibleGrid(GridType.Items);
        }

        public ObservableCollection<Item> Items
        {
            get { return _items; }
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public ICommand ItemDetailCommand
        {
            get
            {
                if (_itemDetailCommand == null)
                {
                    _itemDetailCommand = new RelayCommand(param => this.ShowItemDetail(param), p => true);
                }
                return _itemDetailCommand;
            }

            set
            {
                SetProperty(ref _itemDetailCommand, value);
            }

        }

        private void ShowItemDetail(object parameter)
        {
            var item = (Item)parameter;
            // Matches on num within the current Items and shows the first match's itm_det.
            var itemDetail = Items.Where(x => x.num == item.num)?.FirstOrDefault()?.itm_det;
            ItemDetail = CommonFunc.ConvertListToObservableCollection<ItemDetail>(itemDetail);
            SetVisibleGrid(GridType.ItemDetail);
        }

        public ObservableCollection<ItemDetail> ItemDetail
        {
            get { return _itemDetail; }
            set
            {
                SetProperty(ref _itemDetail, value);
            }
        }

        public bool IsInvoiceBaseDetailGridVisible
        {
            get { return _isInvoiceBaseDetailGridVisible; }
            set
            {
                SetProperty(ref _isInvoiceBaseDetailGridVisible, value);
            }
        }

        public bool IsB2CLInvoiceVisible
        {
            get { return _isB2CLInvoiceVisible; }
            set
            {
                SetProperty(ref _isB2CLInvoiceVisible, value);
            }
        }

        public bool IsItemsGridVisible
        {
            get { return _isItemsGridVisible; }
            set
            {
                SetProperty(ref _isItemsGridVisible, value);
            }
        }

        public bool IsItemDetailGridVisible
        {
            get { return _isItemDetailGridVisible; }
            set
            {
                SetProperty(ref _isItemDetailGridVisible, value);
            }
        }

        /// <summary>
        /// Stores the requested window for the next ShowGridData and always returns an empty list.
        /// For example, 20 and 10 make the next load fetch 10 rows from index 20.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            _startingIndex = startingIndex;
            _numberOfRecords = numberOfRecords;
            return new List<object>();
        }

        /// <summary>
        /// Counts sale heads with the same filter as the loaded rows; any exception is logged and
        /// turns into 0.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                var sortData = GetSortData();
                return await this._manageTransactions.ListHeadCountAsync(sortData,TransactionType.Sale);
            }
            catch (System.Exception ex)
            {
                log.Error("TransactionsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// Runs when typing in SearchText stops; GetSortData carries the text into the sales query.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            ShowGridData(FromDate, ToDate);
        }
        /// <summary>
        /// Reloads with the current dates, rebuilding the filter from SearchText and showing the
        /// top grid again.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            ShowGridData(FromDate, ToDate);
        }
    }

}
