/*
 * Loads the sales transaction heads for a date range, turns them into B2CS invoice rows through
 * the upload service, and exposes them to a paged grid. Construction, search and refresh all
 * reload through ShowGridData, which builds the sort filter from FromDate, ToDate and SearchText.
 * Paging calls only record the window that the next reload uses. GetTotalCount counts with the
 * same kind of filter, so the count matches the rows.
 */
using EntityLayer;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using Aldavel.Model;
using CommonLib;
using BusinessLayer.Interface;
using GSTRAPI;
using GSTRAPI.Interface;
using TelveVex;

namespace Aldavel.ViewModel.GST
{
    public class GSTR1B2CSViewModel : TableGSTModel<TransactionHeadListEntity>, IPageControlContract, IGSTR1ViewModel
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger
                                (MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The grid now shown. SetVisibleGrid writes this field directly, so that path raises no
        /// GridType change notification.
        /// </summary>
        private GridType _gridType;
        private GSTRAPI.Interface.IGSTR1API _gstr1API;
        private GSTRAPI.IFileGSTR1Service _fileGSTR1Service;
        private GSTRAPI.IUploadGSTR1Service _uploadGstr1Service;
        /// <summary>
        /// First record of the page window. It stays 0 until GetRecordsBy sets it.
        /// </summary>
        private int _startingIndex;
        private ObservableCollection<B2CSInvoice> _b2csInvoices;
        private IManageTransactions _manageTransactions;

        /// <summary>
        /// Starts as a Date-descending sort with no search text. ShowGridData replaces it with
        /// GetSortData's filter before the first query.
        /// </summary>
        private object filter = new SortData("Date", ListSortDirection.Descending, null);
        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }
        public GridType GridType
        {
            get { return _gridType; }
            set { SetProperty(ref _gridType, value); }
        }
        /// <summary>
        /// ShowGridData sets this to the instance itself.
        /// </summary>
        public GSTR1B2CSViewModel Service { get; set; }
        /// <summary>
        /// Builds a new filter on each call from the current SearchText and date range. It sorts by
        /// Date descending and covers all transaction statuses. ShowGridData and GetTotalCount both
        /// use it, so the rows and the count follow the same criteria.
        /// </summary>
        private SortData GetSortData()
        {
            return new SortData("Date", ListSortDirection
                       .Descending, SearchText)
            {
                FromDate = FromDate,
                ToDate = ToDate,
                TransactionStatus = TransactionStatus.All
            };
        }

        public ObservableCollection<B2CSInvoice> B2CSInvoices
        {
            get { return _b2csInvoices; }
            set { SetProperty(ref _b2csInvoices, value); }
        }
        /// <summary>
        /// The services must be stored before ShowGridData runs, because it queries
        /// _manageTransactions and _uploadGstr1Service at once.
        /// </summary>
        public GSTR1B2CSViewModel(IGSTR1API gstr1API,
            DateTime fromDate,
            DateTime toDate,
            IUploadGSTR1Service gstr1UploadService,
            IFileGSTR1Service fileGSTR1Service,
            IManageTransactions manageTransactions)
        {
            _gstr1API = gstr1API;
            _uploadGstr1Service = gstr1UploadService;
            _fileGSTR1Service = fileGSTR1Service;
            _manageTransactions = manageTransactions;
            ShowGridData(fromDate, toDate);
        }

        /// <summary>
        /// Page size passed to ListHead. It is 10 until GetRecordsBy supplies another value.
        /// </summary>
        int _numberOfRecords = 10;

        public void ShowGridData(DateTime fromDate, DateTime toDate)
        {
            Service = this;
            FromDate = fromDate;
            ToDate = toDate;
            Filter = GetSortData();

            // Fetches only sale heads in the window from _startingIndex. For example, 0 and 10
            // give the first ten rows; the filter carries the dates and search text.
            List = _manageTransactions.ListHead(_startingIndex, _numberOfRecords, Filter, TransactionType.Sale);
            // The upload service maps the fetched heads to B2CS invoice rows, which are then
            // wrapped for binding.
            IEnumerable<B2CSInvoice>  b2csInvoiceList = _uploadGstr1Service.GetB2CSInvoices(List);
            B2CSInvoices = CommonFunc.ConvertListToObservableCollection(b2csInvoiceList);
            SetVisibleGrid(GridType.B2CSInvoices);
        }

        /// <summary>
        /// Only B2CSInvoices sets the visibility flag; other grid types leave it as it was.
        /// TableName takes the enum member's name, for example "B2CSInvoices".
        /// </summary>
        public void SetVisibleGrid(GridType gridType)
        {
            if (gridType == GridType.B2CSInvoices)
                IsB2CSInvoiceVisible = true;
            TableName = gridType.ToString();
            _gridType = gridType;
        }
        /// <summary>
        /// Steps one level up: ItemDetail gives Items, Items gives InvoiceDetail, and InvoiceDetail
        /// gives B2CSInvoices. Any other value, including B2CSInvoices, gives CTINDetail.
        /// </summary>
        internal GridType GetPreviousGrid(GridType currentGridType)
        {
            GridType previousGridType = GridType.CTINDetail;
            switch (currentGridType)
            {
                case GridType.InvoiceDetail:
                    previousGridType = GridType.B2CSInvoices;
                    break;
                case GridType.Items:
                    previousGridType = GridType.InvoiceDetail;
                    break;
                case GridType.ItemDetail:
                    previousGridType = GridType.Items;
                    break;
                case GridType.B2CSInvoices:
                    break;
            }
            return previousGridType;
        }

        private bool _isB2CSInvoiceVisible;
        public bool IsB2CSInvoiceVisible
        {
            get { return _isB2CSInvoiceVisible; }
            set
            {
                SetProperty(ref _isB2CSInvoiceVisible, value);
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
        /// Reloads with the stored range and the current page window.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            ShowGridData(FromDate, ToDate);
        }
        /// <summary>
        /// Stores the window the pager asks for. The rows are loaded by the next ShowGridData call,
        /// not here.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            _startingIndex = startingIndex;
            _numberOfRecords = numberOfRecords;
            return new List<object>();
        }
        /// <summary>
        /// Counts sale heads with the grid's filter. Any exception is logged and reported as a
        /// count of 0.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                SortData sortData = GetSortData();

                return await _manageTransactions.ListHeadCountAsync(sortData, TransactionType.Sale);
            }
            catch (Exception ex)
            {
                log.Error("TransactionsViewModel-GetTotalCount", ex);
                return 0;
            }
        }
    }
}
