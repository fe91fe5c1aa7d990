/*
 * Presents the B2B part of a GSTR1 view as a four-level drill-down over sales transactions: groups
 * keyed by ctin, then their invoices, then items, then item details. ShowGridData loads one page
 * of sale transaction heads through IManageTransactions, filtered by the date range and search
 * text. It passes them to IUploadGSTR1Service.GetB2BInvoices and publishes the groups as
 * B2BInvoices. Each command takes the row clicked at one level, finds that row again in the
 * current collection and fills the next level's collection. SetVisibleGrid then switches the
 * visible grid, and GetPreviousGrid gives the level to return to.
 */
using BusinessLayer.Interface;

using CommonLib;

using EntityLayer;


using GSTRAPI;
using GSTRAPI.Interface;

using log4net;
using PagingControlProject.Custom_Control;
using PagingControlProject;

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

namespace Aldavel.ViewModel.GST
{
    /// <summary>
    /// List, FromDate, ToDate, SearchText and SetProperty are used below without being declared
    /// here, so they come from TableGSTModel; FilterItems and RefreshList override its hooks.
    /// </summary>
    public class GSTR1B2BViewModel : TableGSTModel<TransactionHeadListEntity>, IPageControlContract, IGSTR1ViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IGSTR1API _gstr1API;
        private IUploadGSTR1Service _uploadGSTR1Service;
        private IFileGSTR1Service _fileGSTR1Service;
        private IManagePartners _managePartner;
        private IManageTransactions _manageTransactions;

        private string _tableName;
        private ObservableCollection<B2BInvoice> _b2BInvoices;
        private ObservableCollection<Invoice> _invoices;
        private ObservableCollection<Item> _items;
        private ObservableCollection<ItemDetail> _itemDetail;
        private bool _isCTINDetailGridVisible;
        private bool _isInvoiceDetailGridVisible;
        private bool _isItemDetailGridVisible;
        private bool _isItemsGridVisible;
        private ICommand _invoicesCommand;
        private ICommand _itemCommand;
        private ICommand _itemDetailCommand;
        private GridType _gridType;
        private int _startingIndex;
        /// <summary>
        /// Starting filter has no search text or dates; ShowGridData replaces it with GetSortData's
        /// result before the first query is sent.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending, null);
        /// <summary>
        /// Page size passed to ListHead, 100 until GetRecordsBy changes it; _startingIndex starts
        /// at 0.
        /// </summary>
        private int _numberOfRecords = 100;


        public GSTR1B2BViewModel(IGSTR1API gstr1API, DateTime fromDate, DateTime toDate,IUploadGSTR1Service uploadGSTR1Service,IFileGSTR1Service fileGSTR1Service,IManagePartners managePartner,IManageTransactions manageTransactions)
        {
            _gstr1API = gstr1API;
            Service = this;
            _uploadGSTR1Service = uploadGSTR1Service;
            _fileGSTR1Service = fileGSTR1Service;
            _managePartner = managePartner;
            _manageTransactions = manageTransactions;
            // Loads data at once, so the services must already be assigned, since ShowGridData
            // calls _manageTransactions and _uploadGSTR1Service.
            ShowGridData(fromDate, toDate);
        }

        public void ShowGridData(DateTime fromDate, DateTime toDate)
        {            
            // Switches to the top grid first, so a reload from any drill-down level lands on the
            // ctin grid. Invoices, Items and ItemDetail keep their old contents until the next
            // drill-down replaces them.
            SetVisibleGrid(GridType.CTINDetail);
            FromDate = fromDate;
            ToDate = toDate;   
            // The dates must be set before this line, because GetSortData copies FromDate, ToDate
            // and SearchText into the new SortData.
            Filter = GetSortData();
            // Fetches only the window from _startingIndex and _numberOfRecords, e.g. 0 and 100
            // before any paging call, so the groups built from it cover that page only.
            List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType.Sale);
            IEnumerable<B2BInvoice> b2bInvoices = _uploadGSTR1Service.GetB2BInvoices(List);
            B2BInvoices =  CommonFunc.ConvertListToObservableCollection<B2BInvoice>(b2bInvoices);
        }

        /// <summary>
        /// Maps a level to the one above it: ItemDetail to Items, Items to InvoiceDetail,
        /// InvoiceDetail to CTINDetail. CTINDetail, the B2CL and B2CS values and any other value
        /// keep the initial CTINDetail.
        /// </summary>
        internal GridType GetPreviousGrid(GridType currentGridType)
        {
            var gridType = GridType.CTINDetail;
            switch (currentGridType)
            {
                case GridType.InvoiceDetail:
                    gridType = GridType.CTINDetail;
                    break;
                case GridType.Items:
                    gridType = GridType.InvoiceDetail;
                    break;
                case GridType.ItemDetail:
                    gridType = GridType.Items;
                    break;
                case GridType.CTINDetail:
                case GridType.B2CLInvoices:
                case GridType.B2CSInvoices:
                default:
                    break;
            }

            return gridType;
        }

        public string TableName
        {
            get { return _tableName; }
            set
            {
                SetProperty(ref _tableName, value);
            }
        }

        public ObservableCollection<B2BInvoice> B2BInvoices
        {
            get { return _b2BInvoices; }
            set
            {
                SetProperty(ref _b2BInvoices, value);
            }
        }

        public ObservableCollection<Invoice> Invoices
        {
            get { return _invoices; }
            set
            {
                SetProperty(ref _invoices, value);
            }
        }

        public ObservableCollection<Item> Items
        {
            get { return _items; }
            set
            {
                SetProperty(ref _items, value);
            }
        }

        public ObservableCollection<ItemDetail> ItemDetail
        {
            get { return _itemDetail; }
            set
            {
                SetProperty(ref _itemDetail, value);
            }
        }

        public bool IsCTINDetailGridVisible
        {
            get { return _isCTINDetailGridVisible; }
            set
            {
                SetProperty(ref _isCTINDetailGridVisible, value);
            }
        }

        public bool IsInvoiceDetailGridVisible
        {
            get { return _isInvoiceDetailGridVisible; }
            set
            {
                SetProperty(ref _isInvoiceDetailGridVisible, value);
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

        public bool IsItemsGridVisible
        {
            get { return _isItemsGridVisible; }
            set
            {
                SetProperty(ref _isItemsGridVisible, value);
            }
        }

        /// <summary>
        /// Builds the filter used both for loading rows and for counting them: newest date first,
        /// every transaction status, SearchText and the date range. Sharing it keeps the count and
        /// the rows consistent.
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

        public GSTR1B2BViewModel Service
        {
            get;set;
        }

        /// <summary>
        /// Counts sale transaction heads that match the same SortData as the loaded rows. Any
        /// exception is logged and becomes 0 instead of reaching the caller.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                var sortData = GetSortData();
                return await this._manageTransactions.ListHeadCountAsync(sortData, TransactionType.Sale);
            }
            catch (System.Exception ex)
            {
                log.Error("TransactionsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// Only records the requested window, and the list it returns is always empty. The values
        /// take effect on the next ShowGridData; for example, 200 and 100 make the next load ask
        /// ListHead for 100 rows from index 200.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            _startingIndex = startingIndex;
            _numberOfRecords = numberOfRecords;
            return new List<object>();
        }

        public ICommand InvoiceCommand
        {
            get
            {
                if (_invoicesCommand == null)
                {
                    // Created once on first read and then reused; CanExecute is always true. The
                    // parameter must be a B2BInvoice, or the cast in InvoiceDetail throws.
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
            var b2bInv = (B2BInvoice)parameter;
            // Finds the group again in B2BInvoices by ctin rather than reading the parameter's own
            // b2b list. If several groups share a ctin, the first one wins; with no match,
            // invDetail is null.
            var invDetail = B2BInvoices.Where(x => x.ctin == b2bInv.ctin)?.FirstOrDefault()?.b2b;
            Invoices = CommonFunc.ConvertListToObservableCollection<Invoice>(invDetail);
            SetVisibleGrid(GridType.InvoiceDetail);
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
            var invoice = (Invoice)parameter;
            // Same lookup pattern by inum within the current Invoices; the first invoice with that
            // number supplies the items.
            var item = Invoices.Where(x => x.inum == invoice.inum)?.FirstOrDefault()?.items;
            Items = CommonFunc.ConvertListToObservableCollection<Item>(item);
            SetVisibleGrid(GridType.Items);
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

        public GridType GridType {
            get { return _gridType; }
            set {
                SetProperty(ref _gridType, value);
            } 
        }

        /// <summary>
        /// For the four drill-down levels, sets that grid's flag and clears the other three, so
        /// exactly one grid is visible. Any other value falls to default and leaves the flags
        /// unchanged, but TableName and _gridType still take the new value.
        /// </summary>
        public void SetVisibleGrid(GridType gridType)
        {
            switch (gridType)
            {
                case GridType.CTINDetail:
                    IsCTINDetailGridVisible = true;
                    IsInvoiceDetailGridVisible = false;
                    IsItemsGridVisible = false;
                    IsItemDetailGridVisible = false;
                    break;
                case GridType.InvoiceDetail:
                    IsCTINDetailGridVisible = false;
                    IsInvoiceDetailGridVisible = true;
                    IsItemsGridVisible = false;
                    IsItemDetailGridVisible = false;
                    break;
                case GridType.Items:
                    IsCTINDetailGridVisible = false;
                    IsInvoiceDetailGridVisible = false;
                    IsItemsGridVisible = true;
                    IsItemDetailGridVisible =false;
                    break;
                case GridType.ItemDetail:
                    IsCTINDetailGridVisible = false;
                    IsInvoiceDetailGridVisible = false;
                    IsItemsGridVisible = false;
                    IsItemDetailGridVisible = true;
                    break;
                default:
                    break;
            }
            TableName = gridType.ToString();
            // Writes the backing field rather than the GridType property, so SetProperty is not
            // called for GridType here.
            _gridType = gridType;
        }

        /// <summary>
        /// Runs when typing in SearchText stops; GetSortData carries the text into the sales query.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            ShowGridData(FromDate, ToDate);
        }

        /// <summary>
        /// Reloads with the current dates, which also rebuilds the filter from SearchText and
        /// returns to the ctin grid.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            ShowGridData(FromDate, ToDate);
        }
    }

}
