/*
 * Answers the transaction questions of the selected company: the next receipt numbers, filtered
 * and paged lists of heads and rows, saving, remaining stock and partner balances. Every head
 * query passes through the expression overload of Heads, which asks TransactionProvider for the
 * matching heads and then keeps only those whose CompanyId is the selected company's. The SortData
 * overload of Heads then filters those heads in memory and orders them by reflection, and Page
 * cuts the result to one page. Stock figures are built from StockMoves, and balances from Amount,
 * LedgerRow and Balance. The Async methods run their synchronous counterparts through Task.Run.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using DataLayer.DataProvider;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using PagingControlProject;

namespace BusinessLayer
{
    /// <summary>
    /// Transactions of the selected company in the local database. Receipt numbers, stock and
    /// balances are worked out from the stored heads and rows: a purchase or sale return brings
    /// stock in, a sale or purchase return sends it out; a credit invoice or a payment moves the
    /// partner's balance (positive: the partner owes the company).
    /// </summary>
    public class ManageTransactions : IManageTransactions
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IFileConfig _fileConfig;

        public ManageTransactions(IFileConfig fileConfig)
        {
            _fileConfig = fileConfig;
        }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Each read builds a new CommonFuncDI and asks it for the selected company again. Methods
        /// therefore copy the value into a local before building a query lambda, so the lookup runs
        /// once per call rather than once per row.
        /// </summary>
        private static string CompanyId => Convert.ToString(new CommonFuncDI().GetSelectedCompanyId());

        #region Receipt numbers

        /// <summary>
        /// The highest number of the type's series that the selected company has stored, null when
        /// there is none; a number of the same length and prefix sorts by its digits.
        /// </summary>
        private static string MaxNumber(Expression<Func<TransactionHeadEntity, bool>> where)
        {
            // Numbers are ordered by length first and then ordinally, so "INV-10" sorts after
            // "INV-9"; a plain ordinal order would put "INV-9" last. Null and empty receipt
            // numbers are dropped, and when nothing is left the result is null.
            return Heads(where).Select(x => x.Head.ReceiptNumber).Where(x => !string.IsNullOrEmpty(x))
                .OrderBy(x => x.Length).ThenBy(x => x, StringComparer.Ordinal).LastOrDefault();
        }

        private static string MaxNumber(TransactionType transactionType) => MaxNumber(x => x.TransactionType == transactionType);

        /// <summary>
        /// The GST and non-GST series are apart when their prefixes differ, else one series.
        /// </summary>
        public string MaxInvoiceNumber(bool isGSTInvoice)
        {
            // Asks the sale incrementer for a first number with no previous number, once for each
            // GST flag. If both numbers are equal, the two series share one prefix, so the highest
            // number is taken over every sale whatever its MarkForGST.
            bool oneSeries = CommonFunc.IncreamentReceiptNumberForSale(null, true) == CommonFunc.IncreamentReceiptNumberForSale(null, false);
            return MaxNumber(x => x.TransactionType == TransactionType.Sale && (oneSeries || x.MarkForGST == isGSTInvoice));
        }

        public string MaxQuotationNumber() => MaxNumber(TransactionType.Quotation);
        public string MaxSaleReturnNumber() => MaxNumber(TransactionType.SaleReturn);
        public string MaxPurchaseReturnNumber() => MaxNumber(TransactionType.PurchaseReturn);
        public string MaxDebitNoteNumber() => MaxNumber(TransactionType.DebitNote);
        public string MaxCreditNoteNumber() => MaxNumber(TransactionType.CreditNote);
        public string MaxWorkOrderEntryNumber() => MaxNumber(TransactionType.WorkOrderEntry);
        public string MaxDeliveryChallanNumber() => MaxNumber(TransactionType.DeliveryChallan);
        public string MaxBillOfMaterialNumber() => MaxNumber(TransactionType.BillOfMaterial);
        public string MaxPurchaseOrderNumber() => MaxNumber(TransactionType.PurchaseOrder);
        public string MaxBillNumber() => MaxNumber(TransactionType.Purchase);
        public string MaxExpenseNumber() => MaxNumber(TransactionType.Expense);

        /// <summary>
        /// Payments in settle sales; payments out everything else.
        /// </summary>
        public string MaxPaymentNumber(bool isPaymentIn)
        {
            // A payment counts as a payment in only when its ReferenceTransactionType is Sale.
            // With isPaymentIn false, the payments against every other reference type share one
            // series.
            return MaxNumber(x => x.TransactionType == TransactionType.Payment && (x.ReferenceTransactionType == TransactionType.Sale) == isPaymentIn);
        }

        public string NextPaymentNumber(bool isPaymentIn) => CommonFunc.IncreamentReceiptNumberForPayment(MaxPaymentNumber(isPaymentIn), isPaymentIn);

        /// <summary>
        /// The number after the stored highest; sales take the GST series. A number of an earlier
        /// financial year's prefix starts the series again.
        /// </summary>
        public string NextReceiptNumber(TransactionType transactionType)
        {
            if (transactionType == TransactionType.Sale)
                return CommonFunc.IncreamentReceiptNumberForSale(MaxInvoiceNumber(true), true);
            // A payment asked for here always takes the payment-in series.
            if (transactionType == TransactionType.Payment)
                return NextPaymentNumber(true);
            // Every type other than sale and payment has its own series, keyed by type alone.
            return CommonFunc.IncreamentReceiptNumber(transactionType, MaxNumber(transactionType));
        }

        public Task<string> NextReceiptNumberAsync(TransactionType transactionType) => Task.Run(() => NextReceiptNumber(transactionType));

        #endregion

        #region Heads and bodies

        private static List<TransactionHeadListEntity> Heads(Expression<Func<TransactionHeadEntity, bool>> where)
        {
            string companyId = CompanyId;
            // The provider applies the expression; the company filter runs afterwards, in memory,
            // on what the provider returned.
            return TransactionProvider.ListHead(where).Where(x => x.Head.CompanyId == companyId).ToList();
        }

        /// <summary>
        /// The heads in the SortData's dates, of its status and invoice type when it names one,
        /// that hold its search text, in its order.
        /// </summary>
        private static List<TransactionHeadListEntity> Heads(Func<TransactionHeadEntity, bool> where, SortData sortData)
        {
            // Loads every head of the company and filters in memory, so the caller's Func sees
            // only the head entity. A null SortData lets every head through and orders them by
            // date, ascending. Select_Status and All both mean any status, and a null or All
            // InvoiceType means any invoice type.
            return Sort(Heads(x => true).Where(x => where(x.Head) && InDateRange(x.Head, sortData) && Matches(x, sortData?.SearchText)
                && (sortData == null || sortData.TransactionStatus is TransactionStatus.Select_Status or TransactionStatus.All || x.Head.TransactionStatus == sortData.TransactionStatus)
                && (sortData?.InvoiceType is null or InvoiceType.All || x.Head.InvoiceType == sortData.InvoiceType)), sortData);
        }

        private static bool InDateRange(TransactionHeadEntity head, SortData sortData)
        {
            // The date bounds are inclusive and are ignored when dates are disabled or when ToDate
            // was never set.
            return sortData == null || sortData.IsDateEnable == false || sortData.ToDate == default
                || (head.Date >= sortData.FromDate && head.Date <= sortData.ToDate);
        }

        private static bool Matches(TransactionHeadListEntity row, string searchText)
        {
            // Both fields are matched ignoring case. The partner's name is used only when
            // PartyName is null; an empty PartyName does not fall back to it.
            return string.IsNullOrEmpty(searchText)
                || (row.Head.ReceiptNumber ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase)
                || (row.Head.PartyName ?? row.Partner?.Name ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsOfAccount(TransactionHeadEntity head, AccountType accountType)
        {
            // For AccountType.GST only heads marked for GST pass. Any other value except Both
            // passes only heads not marked for GST.
            return accountType == AccountType.Both || head.MarkForGST == (accountType == AccountType.GST);
        }

        /// <summary>
        /// By the SortData's column of the head (Name means the party), else by date.
        /// </summary>
        private static List<TransactionHeadListEntity> Sort(IEnumerable<TransactionHeadListEntity> rows, SortData sortData)
        {
            // "Name" is the one column name that is mapped, to PartyName; any other name is looked
            // up as a property of TransactionHeadEntity.
            string column = sortData?.ColumnName == "Name" ? nameof(TransactionHeadEntity.PartyName) : sortData?.ColumnName;
            // A column that is null, or that names no property, falls back to Date.
            var property = typeof(TransactionHeadEntity).GetProperty(column ?? nameof(TransactionHeadEntity.Date)) ?? typeof(TransactionHeadEntity).GetProperty(nameof(TransactionHeadEntity.Date));
            // Values are compared as boxed objects, so the chosen property must be comparable. A
            // string column uses string's own culture-aware comparison, which puts "INV-10" before
            // "INV-9", unlike MaxNumber. OrderBy is stable, so ties keep the provider's order.
            return (sortData?.ListSortDirection == ListSortDirection.Descending
                ? rows.OrderByDescending(x => property.GetValue(x.Head))
                : rows.OrderBy(x => property.GetValue(x.Head))).ToList();
        }

        /// <summary>
        /// A startingIndex past the end gives an empty list, and a negative one is treated as zero
        /// by Skip.
        /// </summary>
        private static List<T> Page<T>(IEnumerable<T> rows, int startingIndex, int numberOfRecords) => rows.Skip(startingIndex).Take(numberOfRecords).ToList();

        public List<TransactionHeadListEntity> ListHead(string receiptNumber, TransactionType transactionType)
        {
            return Heads(x => x.ReceiptNumber == receiptNumber && x.TransactionType == transactionType);
        }

        /// <summary>
        /// A blank head when none matches.
        /// </summary>
        public TransactionHeadEntity GetHead(string receiptNumber, TransactionType transactionType)
        {
            // Callers tell a missing head from a found one by the blank head's fields, never by
            // null.
            return ListHead(receiptNumber, transactionType).FirstOrDefault()?.Head ?? new TransactionHeadEntity();
        }

        public Task<TransactionHeadEntity> GetHeadAsync(string receiptNumber, TransactionType transactionType)
        {
            // Unlike GetHead, a null or empty receipt number gives null instead of a blank head.
            return Task.Run(() => string.IsNullOrEmpty(receiptNumber) ? null : GetHead(receiptNumber, transactionType));
        }

        public List<TransactionHeadListEntity> ListHead(TransactionType transactionType) => Heads(x => x.TransactionType == transactionType);

        public List<TransactionHeadListEntity> ListHead(string partnerId, TransactionType transactionType, object sortData, bool getGSTInvoice)
        {
            // Any sortData that is not a SortData becomes null, so no list filter applies and the
            // heads come in date order.
            return Heads(x => x.PartnerId == partnerId && x.TransactionType == transactionType && x.MarkForGST == getGSTInvoice, sortData as SortData);
        }

        public List<TransactionHeadListEntity> ListHead(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType)
        {
            // Filters and sorts the whole set before paging, so the page boundaries follow the
            // sorted order.
            return Page(Heads(x => x.TransactionType == transactionType, sortData as SortData), startingIndex, numberOfRecords);
        }

        /// <summary>
        /// Ordered by receipt number, whatever column the SortData names.
        /// </summary>
        public Task<List<TransactionHeadListEntity>> ListHead<T>(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType)
        {
            // A missing or foreign sortData becomes a new SortData.
            var sort = sortData as SortData ?? new SortData();
            // Only the direction, search text and date settings are copied. TransactionStatus and
            // InvoiceType are not copied and keep the new object's defaults, and the ordering is
            // the culture-aware string order described at Sort.
            var byReceipt = new SortData(nameof(TransactionHeadEntity.ReceiptNumber), sort.ListSortDirection, sort.SearchText) { FromDate = sort.FromDate, ToDate = sort.ToDate, IsDateEnable = sort.IsDateEnable };
            return Task.Run(() => ListHead(startingIndex, numberOfRecords, byReceipt, transactionType));
        }

        /// <summary>
        /// Uses the same filter as the paged ListHead, so the count matches the pages it serves.
        /// </summary>
        public int ListHeadCount(object sortData, TransactionType transactionType) => Heads(x => x.TransactionType == transactionType, sortData as SortData).Count;

        public Task<int> ListHeadCountAsync(object sortData, TransactionType transactionType) => Task.Run(() => ListHeadCount(sortData, transactionType));

        /// <summary>
        /// Filters rows by TransactionId alone, not by company.
        /// </summary>
        public List<TransactionBodyListEntity> ListBody(string transactionId) => TransactionProvider.ListBody(x => x.TransactionId == transactionId);

        public Task<List<TransactionBodyListEntity>> ListBodyAsync(string transactionId) => Task.Run(() => ListBody(transactionId));

        public List<TransactionBodyListEntity> ListBodyById(string Id) => TransactionProvider.ListBody(x => x.Id == Id);

        /// <summary>
        /// The head's rows, or every row of the selected company.
        /// </summary>
        public List<TransactionBodyListEntity> ListTransactionBodies(string transactionId = null)
        {
            string companyId = CompanyId;
            // Only null selects all of the company's rows; an empty string is passed on as a
            // transaction id.
            return transactionId == null ? TransactionProvider.ListBody(x => x.CompanyId == companyId) : ListBody(transactionId);
        }

        /// <summary>
        /// The head's first row.
        /// </summary>
        public TransactionBodyEntity FirstBody(string headId) => ListBody(headId).FirstOrDefault()?.Body;

        public TransactionHeadEntity GetHeadByIdAndUpdated(string Id)
        {
            // IsUpdated is set by Stamp to the opposite of autoSync, so this finds the head only
            // when it was last saved locally rather than by a sync. Otherwise it gives a blank
            // head.
            return Heads(x => x.Id == Id && x.IsUpdated == true).FirstOrDefault()?.Head ?? new TransactionHeadEntity();
        }

        /// <summary>
        /// A missing id yields a new TransactionHeadListEntity; whenever its Head is null, the ??
        /// supplies a blank head.
        /// </summary>
        public TransactionHeadEntity GetHeadWithId(string Id) => GetSingleHeadById(Id).Head ?? new TransactionHeadEntity();

        public TransactionHeadListEntity GetSingleHeadById(string id) => Heads(x => x.Id == id).FirstOrDefault() ?? new TransactionHeadListEntity();

        /// <summary>
        /// Every head of the company, oldest first.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByDate() => Heads(x => true).OrderBy(x => x.Head.Date).ToList();

        public List<TransactionHeadListEntity> ListHeadByGuids(List<Guid> guids)
        {
            // An empty or null list returns at once, without querying.
            if (guids == null || guids.Count == 0)
                return new List<TransactionHeadListEntity>();
            return Heads(x => guids.Contains(x.Guid));
        }

        public List<TransactionHeadListEntity> ListHeadUpdated() => Heads(x => x.IsUpdated == true);
        public List<TransactionHeadListEntity> ListHeadAll() => Heads(x => true);
        /// <summary>
        /// Stamp gives every new head a fresh Guid, so these are heads whose Guid was stored empty
        /// some other way.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadWithoutGuid() => Heads(x => x.Guid == Guid.Empty);
        public List<TransactionHeadListEntity> ListHeadWithEWayBill() => Heads(x => x.EWayBillNumber != null && x.EWayBillNumber != "");

        public List<TransactionHeadListEntity> ListHeadPaymentByReference(string receiptNumber)
        {
            // Matches payments by receipt number only, whatever type of transaction they refer to.
            return Heads(x => x.TransactionType == TransactionType.Payment && x.ReferenceReceiptNumber == receiptNumber);
        }

        public List<TransactionHeadListEntity> ListHeadByReferenceReceipt(string referenceReceiptNumber) => Heads(x => x.ReferenceReceiptNumber == referenceReceiptNumber);

        /// <summary>
        /// The UPI payment of the receipt, null when there is none.
        /// </summary>
        public TransactionHeadListEntity ListHeadPaymentByUPI(string receiptNumber)
        {
            if (receiptNumber is null)
                return null;
            // Only the first UPI payment is returned, in the provider's order.
            return ListHeadPaymentByReference(receiptNumber).FirstOrDefault(x => x.Head.PaymentType == PaymentType.UPI);
        }

        public List<TransactionHeadListEntity> ListHeadDebitOrCredit(SortData sortData)
        {
            return Heads(x => x.TransactionType == TransactionType.DebitNote || x.TransactionType == TransactionType.CreditNote, sortData);
        }

        public TransactionHeadListEntity ListHeadByTypeAndRef(TransactionType transactionType, string ReferenceReceiptNumber)
        {
            // Unlike GetHead, this gives null when nothing matches.
            return Heads(x => x.TransactionType == transactionType && x.ReferenceReceiptNumber == ReferenceReceiptNumber).FirstOrDefault();
        }

        public List<TransactionHeadListEntity> ListHeadByDateAndTransactionType(DateTime fromDate, DateTime toDate)
        {
            // Takes heads of every type inside the inclusive range, oldest first.
            return Heads(x => x.Date >= fromDate && x.Date <= toDate).OrderBy(x => x.Head.Date).ToList();
        }

        public List<TransactionHeadListEntity> ListHeadByPartnerId(string partnerId, AccountType accountType, TransactionType transactionType, TransactionType referenceTransactionType)
        {
            // The provider query selects by partner and both types; the account filter runs
            // afterwards, in memory.
            return Heads(x => x.PartnerId == partnerId && x.TransactionType == transactionType && x.ReferenceTransactionType == referenceTransactionType)
                .Where(x => IsOfAccount(x.Head, accountType)).ToList();
        }

        public List<TransactionHeadListEntity> ListHeadByPaymentOpp(string partnerId, AccountType accountType, TransactionType transactionType, TransactionType referenceTransactionType)
        {
            // Gives exactly what ListHeadByPartnerId gives for the same arguments.
            return ListHeadByPartnerId(partnerId, accountType, transactionType, referenceTransactionType);
        }

        public List<TransactionHeadListEntity> ListHeadByInvoiceType(string partnerId, AccountType accountType, TransactionType refTransactionType, bool getGSTBill)
        {
            // Both MarkForGST checks must pass. With AccountType.GST and getGSTBill false, no head
            // can pass and the list is empty.
            return Heads(x => x.PartnerId == partnerId && x.TransactionType == refTransactionType && x.MarkForGST == getGSTBill)
                .Where(x => IsOfAccount(x.Head, accountType)).ToList();
        }

        public List<TransactionHeadListEntity> ListHeadByOppositeInvoiceType(string partnerId, AccountType accountType, TransactionType refOppositeTransactionType, bool getGSTBill)
        {
            // Gives exactly what ListHeadByInvoiceType gives for the same arguments.
            return ListHeadByInvoiceType(partnerId, accountType, refOppositeTransactionType, getGSTBill);
        }

        /// <summary>
        /// The payments of that kind made for the receipt up to the date, leaving out the one being
        /// edited.
        /// </summary>
        public List<TransactionHeadListEntity> ListHeadByPaymentDetails(PaymentType paymentType, string referenceReceiptNumber, DateTime date, string excludePaymentTransactionId)
        {
            // The date bound is inclusive. A null exclude id removes only heads whose Id is null.
            return Heads(x => x.TransactionType == TransactionType.Payment && x.PaymentType == paymentType && x.ReferenceReceiptNumber == referenceReceiptNumber
                && x.Date <= date && x.Id != excludePaymentTransactionId);
        }

        public Task<List<TransactionHeadListEntity>> ListHeadByPaymentDetailsAsync(PaymentType paymentType, string referenceReceiptNumber, DateTime date, string excludePaymentTransactionId)
        {
            return Task.Run(() => ListHeadByPaymentDetails(paymentType, referenceReceiptNumber, date, excludePaymentTransactionId));
        }

        #endregion

        #region Saving

        /// <summary>
        /// A head or row with no Id (or "0") is new and gets one; every one is stamped with the
        /// selected company and the time and user of the change.
        /// </summary>
        private static void Stamp(Entity entity, Func<string> id, Action<string> setId, bool autoSync)
        {
            // A local save marks the entity as updated; an autoSync save marks it as not updated,
            // and ListHeadUpdated and GetHeadByIdAndUpdated rely on this.
            entity.IsUpdated = !autoSync;
            entity.LastUpdatedTime = DateTime.Now;
            // Falls back to the machine name when no user is logged in.
            entity.LastUpdatedBy = Common.CommonInfo.LoggedInUserId ?? Common.CommonInfo.MachineName;
            // The id is reached through delegates because heads and rows keep their Id on
            // different types.
            if (string.IsNullOrEmpty(id()) || id() == "0")
            {
                // Id and Guid come from two separate NewGuid calls, so they do not match. Created
                // fields are set only here and are kept on later saves.
                setId(Guid.NewGuid().ToString());
                entity.Guid = Guid.NewGuid();
                // CreatedBy is the machine name, not the user.
                entity.CreatedBy = Environment.MachineName;
                entity.CreatedTime = DateTime.Now;
            }
        }

        internal static bool Save(TransactionHeadEntity head, List<TransactionBodyListEntity> body, bool autoSync = false)
        {
            string companyId = CompanyId;
            head.CompanyId = companyId;
            // The head must be stamped first, so that a new head has its Id before the rows copy
            // it into TransactionId.
            Stamp(head, () => head.Id, x => head.Id = x, autoSync);
            int index = 0;
            foreach (var row in body ?? new List<TransactionBodyListEntity>())
            {
                Stamp(row.Body, () => row.Body.Id, x => row.Body.Id = x, autoSync);
                row.Body.IsUpdated = !autoSync;
                row.Body.CompanyId = companyId;
                row.Body.TransactionId = head.Id;
                // Keeps an Index that is already set; any other row gets its position in the list.
                // For rows [Index 5, null, null] the result is 5, 1, 2.
                row.Body.Index ??= index;
                // Product id and name are filled from the attached product only when the row has
                // none.
                row.Body.ProductId ??= row.Product?.Id;
                row.Body.ProductName ??= row.Product?.Name;
                index++;
            }
            // A null body is stored as an empty row list.
            return TransactionProvider.AddOrModifyTransaction(head, body ?? new List<TransactionBodyListEntity>());
        }

        public bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, out string transactionHeadId, bool autoSync = false)
        {
            bool isSaved = Save(head, body, autoSync);
            // Save assigns head.Id before storing, so a new id is returned even when the save
            // fails.
            transactionHeadId = head.Id;
            return isSaved;
        }

        /// <summary>
        /// The images not stored yet are stored with the head.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            if (!Save(head, body))
                return false;
            // Only images without an Id and with data are stored, each after the head and rows
            // have been saved. Each one blocks until it is done.
            foreach (var image in (imageModels ?? new List<ImageModel>()).Where(x => string.IsNullOrEmpty(x.Id) && x.Data != null))
                TransactionDocumentProvider.AddImageFromBytesAsync(image.Data, image.FileName, head.Id).Wait();
            // The image calls' results are not read; true follows once Save has succeeded.
            return true;
        }

        public Task<bool> AddOrModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            return Task.Run(() => AddOrModifyTransaction(head, body, imageModels));
        }

        public Task<bool> AddTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            // Adding and modifying share one path; which one happens depends on the ids and is
            // left to Stamp and the provider.
            return AddOrModifyTransactionAsync(head, body, imageModels);
        }

        public Task<bool> ModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null)
        {
            // Takes the same path as AddTransactionAsync.
            return AddOrModifyTransactionAsync(head, body, imageModels);
        }

        /// <summary>
        /// The payment with its rows, and the head of the invoice it settles.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity paymentHead, List<TransactionBodyListEntity> paymentBody, TransactionHeadEntity invoiceHead)
        {
            // The && stops the invoice head from being saved when the payment fails. A failure
            // saving the invoice leaves the payment already saved.
            return Save(paymentHead, paymentBody) && AddOrModifyTransaction(invoiceHead);
        }

        /// <summary>
        /// The head alone; its rows stay as they are.
        /// </summary>
        public bool AddOrModifyTransaction(TransactionHeadEntity head)
        {
            // Must be decided before Stamp, which gives a missing Id a new value. An Id that is
            // set but not found among the company's heads is added under that Id.
            bool isNew = string.IsNullOrEmpty(head.Id) || head.Id == "0" || GetSingleHeadById(head.Id).Head == null;
            head.CompanyId = CompanyId;
            Stamp(head, () => head.Id, x => head.Id = x, false);
            return isNew ? TableProvider<TransactionHeadEntity>.Add(head) : TableProvider<TransactionHeadEntity>.Modify(head);
        }

        public bool RemoveTransaction(TransactionHeadEntity head, Dictionary<string, decimal> averagePrices = null)
        {
            // Copies the id so the expression captures a string instead of the head.
            string id = head.Id;
            return TransactionProvider.RemoveTransaction(x => x.Id == id, averagePrices);
        }

        #endregion

        #region Stock

        /// <summary>
        /// Quantity and free quantity in (+) or out (-) of stock, by product, for each row of the
        /// company's heads that move stock.
        /// </summary>
        private static List<(TransactionHeadEntity Head, TransactionBodyEntity Body, decimal Quantity)> StockMoves(Func<TransactionBodyEntity, bool> where, string exceptReceiptNumber = null)
        {
            // Keeps only heads whose type moves stock, dropping every head with the excluded
            // receipt number, whatever its type. ToDictionary needs distinct head Ids and throws
            // on a duplicate.
            var heads = Heads(x => true).Select(x => x.Head)
                .Where(x => (TransactionProvider.IsStockIn(x.TransactionType) || TransactionProvider.IsStockOut(x.TransactionType)) && (exceptReceiptNumber == null || x.ReceiptNumber != exceptReceiptNumber))
                .ToDictionary(x => x.Id);
            var ids = heads.Keys.ToList();
            // A row's move is its Quantity plus Free, positive for a stock-in head and negative
            // otherwise. A sale row of 5 with 1 free gives -6.
            return TransactionProvider.ListBody(x => ids.Contains(x.TransactionId)).Select(x => x.Body).Where(where)
                .Select(x => (heads[x.TransactionId], x, (x.Quantity + x.Free) * (TransactionProvider.IsStockIn(heads[x.TransactionId].TransactionType) ? 1 : -1)))
                .ToList();
        }

        /// <summary>
        /// Opening stock and every move of the product, leaving out the given receipt's rows.
        /// </summary>
        public decimal GetRemainingQuantity(string productId, string receiptNumber = null)
        {
            // The product is looked up by id alone, and a missing product counts as zero opening
            // stock. With opening stock 10, a purchase of 4 and a sale of 3, the result is 11.
            decimal openingStock = TableProvider<ProductEntity>.List(x => x.Id == productId).FirstOrDefault()?.OpeningStock ?? 0;
            return openingStock + StockMoves(x => x.ProductId == productId, receiptNumber).Sum(x => x.Quantity);
        }

        public (string, decimal?) GetOpeningStock(string productId)
        {
            var product = TableProvider<ProductEntity>.List(x => x.Id == productId).FirstOrDefault();
            // Both values are null when no product has the id.
            return (product?.Name, product?.OpeningStock);
        }

        public decimal GetOpeningStockByBatchNumber(string batchNumber, string productId)
        {
            // Adds the opening stock of every matching batch record, which gives 0 when there is
            // none.
            return BatchNumberProvider.List(x => x.BatchNo == batchNumber && x.ProductId == productId).Sum(x => x.OpeningStock);
        }

        /// <summary>
        /// The heads that moved the product, each with the quantity it moved.
        /// </summary>
        public List<TransactionHeadListEntity> ListInventoryDetails(string productId) => InventoryDetails(x => x.ProductId == productId);

        public List<TransactionHeadListEntity> ListInventoryDetailsByBatchNumber(string batchNumber, string productId)
        {
            return InventoryDetails(x => x.ProductId == productId && x.BatchNumber == batchNumber);
        }

        private static List<TransactionHeadListEntity> InventoryDetails(Func<TransactionBodyEntity, bool> where)
        {
            // Rows are grouped by head, and their signed quantities are summed and passed with the
            // head. Heads are ordered by date.
            return StockMoves(where).GroupBy(x => x.Head.Id)
                .Select(x => new TransactionHeadListEntity(x.First().Head, null, x.Sum(m => m.Quantity), x.First().Head.PartyName))
                .OrderBy(x => x.Head.Date).ToList();
        }

        /// <summary>
        /// One row per product whose name or code holds the text: the body carries the remaining
        /// quantity, the product its prices.
        /// </summary>
        private static List<TransactionBodyListEntity> Inventory(string searchText, Func<ProductEntity, bool> where, object sortData)
        {
            // Reads every move once. A product with no moves gets an empty group from the lookup,
            // which sums to 0.
            var moves = StockMoves(x => true).ToLookup(x => x.Body.ProductId, x => x.Quantity);
            var rows = ManageProducts.Rows(x => true)
                .Where(x => where(x)
                    && (string.IsNullOrEmpty(searchText) || (x.Name ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase) || (x.Code ?? "") == searchText))
                .Select(x =>
                {
                    // Also writes the remaining quantity onto the product entity that is carried
                    // along.
                    x.RemainingQuantity = (x.OpeningStock ?? 0) + moves[x.Id].Sum();
                    return new TransactionBodyListEntity(new TransactionBodyEntity
                    {
                        ProductId = x.Id, ProductName = x.Name, Quantity = x.RemainingQuantity.Value, Unit = x.Unit, BatchNumber = x.BatchNumber,
                        ExpiryDate = x.ExpiryDate, MRP = x.MRP, Price = x.SellPriceA, CategoryId = x.CategoryId, SubCategoryId = x.SubCategoryId, CompanyId = x.CompanyId
                    }, x);
                });
            var sort = sortData as SortData;
            // Quantity and ExpiryDate are the only columns recognised; any other column name sorts
            // by product name.
            Func<TransactionBodyListEntity, object> key = sort?.ColumnName switch
            {
                "Quantity" => x => x.Body.Quantity,
                "ExpiryDate" => x => x.Body.ExpiryDate,
                _ => x => x.Body.ProductName
            };
            return (sort?.ListSortDirection == ListSortDirection.Descending ? rows.OrderByDescending(key) : rows.OrderBy(key)).ToList();
        }

        public List<TransactionBodyListEntity> ListInventory(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            // Builds, filters and sorts the whole inventory before taking one page.
            return Page(Inventory(searchText, x => true, sortData), startingIndex, numberOfRecords);
        }

        public Task<List<TransactionBodyListEntity>> ListInventoryAsync(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            return Task.Run(() => ListInventory(searchText, startingIndex, numberOfRecords, sortData));
        }

        public List<TransactionBodyListEntity> ListInventoryByName(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            // Gives exactly what ListInventory gives.
            return ListInventory(searchText, startingIndex, numberOfRecords, sortData);
        }

        /// <summary>
        /// A null sub-category takes the whole category.
        /// </summary>
        public List<TransactionBodyListEntity> ListInventoryByCategory(string searchText, int startingIndex, int numberOfRecords, object sortData, string categorydId, string subcategoryId)
        {
            // The category must equal categorydId exactly, so a null categorydId matches only
            // products without a category.
            return Page(Inventory(searchText, x => x.CategoryId == categorydId && (subcategoryId == null || x.SubCategoryId == subcategoryId), sortData), startingIndex, numberOfRecords);
        }

        /// <summary>
        /// Counts the same rows ListInventory pages for the same text.
        /// </summary>
        public int ListInventoryCount(string searchText) => Inventory(searchText, x => true, null).Count;

        public Task<int> ListInventoryCountAsync(string searchText) => Task.Run(() => ListInventoryCount(searchText));

        public List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantity(string Category, string SubCategory, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            // Here a null or empty category or sub-category means no filter on it, unlike
            // ListInventoryByCategory, where only a null sub-category widens the match.
            return Page(Inventory(searchText, x => (string.IsNullOrEmpty(Category) || x.CategoryId == Category) && (string.IsNullOrEmpty(SubCategory) || x.SubCategoryId == SubCategory), sortData)
                .Select(x => new ProductBatchNumberListEntity { ProductId = x.Product.Id, Name = x.Product.Name, BatchNumber = x.Product.BatchNumber, ExpiryDate = x.Product.ExpiryDate, RemainingQuantity = x.Body.Quantity }),
                startIndex, numberOfRecords);
        }

        /// <summary>
        /// The product's batches whose number holds the text, each with its opening stock and
        /// moves.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListBatchNumbersWithRemainingQuantity(string productId, string productName, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            // The product's moves are summed by the batch number on each row, so a row only counts
            // toward a batch whose BatchNo equals it exactly.
            var moves = StockMoves(x => x.ProductId == productId).ToLookup(x => x.Body.BatchNumber, x => x.Quantity);
            return Page(BatchNumberProvider.List(x => x.ProductId == productId)
                .Where(x => string.IsNullOrEmpty(searchText) || (x.BatchNo ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => x.ExpiryDate)
                .Select(x => new ProductBatchNumberListEntity { BatchNumberId = x.Id, ProductId = productId, Name = productName, BatchNumber = x.BatchNo, ExpiryDate = x.ExpiryDate ?? default, RemainingQuantity = x.OpeningStock + moves[x.BatchNo].Sum() }),
                startIndex, numberOfRecords);
        }

        public List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantityForBatchNumber(string productId, string productName, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            // Gives exactly what ListBatchNumbersWithRemainingQuantity gives.
            return ListBatchNumbersWithRemainingQuantity(productId, productName, searchText, startIndex, numberOfRecords, sortData);
        }

        /// <summary>
        /// The products of the partner's rows, once each.
        /// </summary>
        public List<ProductListEntity> GetProductsByPartner(string partnerId)
        {
            var ids = Heads(x => x.PartnerId == partnerId).Select(x => x.Head.Id).ToList();
            // A row counts if it belongs to one of the partner's heads or carries the partner's id
            // itself. Rows without a product are skipped, and the first row of each product id is
            // kept.
            return TransactionProvider.ListBody(x => ids.Contains(x.TransactionId) || x.PartnerId == partnerId)
                .Where(x => x.Product != null).Select(x => x.Product).GroupBy(x => x.Id).Select(x => new ProductListEntity(x.First())).ToList();
        }

        #endregion

        #region Ledger and balances

        private static readonly TransactionType[] CustomerSide = { TransactionType.Sale, TransactionType.SaleReturn, TransactionType.CreditNote, TransactionType.DeliveryChallan, TransactionType.Quotation };

        /// <summary>
        /// Sales side: sales and what goes with them, and the payments that settle sales.
        /// </summary>
        private static bool IsCustomerSide(TransactionHeadEntity head)
        {
            // A payment takes the side of the transaction it refers to.
            return CustomerSide.Contains(head.TransactionType == TransactionType.Payment ? head.ReferenceTransactionType : head.TransactionType);
        }

        /// <summary>
        /// What the head adds to what the partner owes: a sale, delivery, purchase return or debit
        /// note adds its total, a purchase, expense, sale return or credit note takes it off; a
        /// payment for a sale takes it off and any other payment adds it.
        /// </summary>
        internal static decimal Amount(TransactionHeadEntity head)
        {
            // A sale of 1000 gives +1000 and a payment against it of 400 gives -400, which leaves
            // 600 owed. Any type not named below, such as a quotation, gives 0.
            switch (head.TransactionType)
            {
                case TransactionType.Sale: case TransactionType.DeliveryChallan: case TransactionType.PurchaseReturn: case TransactionType.DebitNote:
                    return head.TotalPrice;
                case TransactionType.Purchase: case TransactionType.Expense: case TransactionType.SaleReturn: case TransactionType.CreditNote:
                    return -head.TotalPrice;
                case TransactionType.Payment:
                    return IsCustomerSide(head) ? -head.TotalPrice : head.TotalPrice;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A ledger row: ListVariable is the head's amount; an invoice's Amount is that too, and a
        /// cash invoice's Payment settles it at once; a payment's Payment is its amount.
        /// </summary>
        internal static TransactionHeadListEntity LedgerRow(TransactionHeadListEntity row)
        {
            decimal amount = Amount(row.Head);
            // Mutates the row it is given and returns that same row.
            row.ListVariable = amount;
            row.PartyName ??= row.Partner?.Name;
            // A payment row's Amount is left as it was.
            if (row.Head.TransactionType == TransactionType.Payment)
                row.Payment = amount;
            else
            {
                row.Amount = amount;
                // A cash sale of 500 gets Amount 500 and Payment -500, so it nets to 0 in Balance;
                // a credit invoice's Payment is null.
                row.Payment = row.Head.InvoiceType == InvoiceType.Cash ? -amount : null;
            }
            return row;
        }

        /// <summary>
        /// The opening balance as owed by the partner: a Receive balance is owed to the company.
        /// </summary>
        internal static decimal OpeningBalance(PartnerEntity partner)
        {
            // A null partner gives 0.
            decimal balance = partner?.OpeningBalance ?? 0;
            // Any value other than Receive, including a null partner, is owed by the company and
            // turns negative.
            return partner?.ReceivePay == ReceivePayType.Receive ? balance : -balance;
        }

        /// <summary>
        /// For a credit sale of 1000, a cash sale of 500 and a payment of 400 against a sale, the
        /// total is 1000 + (500 - 500) - 400 = 600.
        /// </summary>
        internal static decimal Balance(IEnumerable<TransactionHeadListEntity> rows) => rows.Select(LedgerRow).Sum(x => (x.Amount ?? 0) + (x.Payment ?? 0));

        public List<TransactionHeadListEntity> ListHead(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false)
        {
            // A head is kept when its side's flag is set, so passing both flags takes every head
            // of the partner. Heads whose Amount is 0, such as quotations, are still listed.
            return Heads(x => x.PartnerId == partnerId && (IsCustomerSide(x) ? isCustomer : isDealer) && IsOfAccount(x, accountType), sortData).Select(LedgerRow).ToList();
        }

        public Task<List<TransactionHeadListEntity>> ListHeadAsync(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false)
        {
            return Task.Run(() => ListHead(partnerId, isCustomer, isDealer, accountType, sortData, isLastPriceCall));
        }

        /// <summary>
        /// The opening balance and all that the partner's earlier heads moved, before the receipt.
        /// </summary>
        public decimal GetPreviousBalance(string partnerId, bool isCustomer, bool isDealer, string receiptNumber)
        {
            var rows = ListHead(partnerId, isCustomer, isDealer);
            // Finds the receipt among the partner's own rows only; when it is not there, every row
            // of the partner is counted.
            var receipt = rows.FirstOrDefault(x => x.Head.ReceiptNumber == receiptNumber)?.Head;
            var partner = TableProvider<PartnerEntity>.List(x => x.Id == partnerId).FirstOrDefault();
            // A row is earlier when its date is before the receipt's, or on the same date with an
            // earlier CreatedTime. The receipt itself is excluded by reference.
            return OpeningBalance(partner) + Balance(rows.Where(x => x.Head != receipt && (receipt == null || x.Head.Date < receipt.Date || (x.Head.Date == receipt.Date && x.Head.CreatedTime < receipt.CreatedTime))));
        }

        /// <summary>
        /// One row per partner, ListVariable the balance of its opening balance and heads up to the
        /// SortData's end date, by name; the text searches the partner's name. The Payable list
        /// holds only the partners the company owes.
        /// </summary>
        internal static List<TransactionHeadListEntity> PartnerBalances(string searchText, SortData sortData, AccountType accountType)
        {
            // Only the end date applies; FromDate is not used, so each balance runs from the very
            // start.
            var toDate = sortData == null || sortData.IsDateEnable == false || sortData.ToDate == default ? DateTime.MaxValue : sortData.ToDate;
            // Heads without a partner are left out.
            var heads = Heads(x => true).Where(x => x.Head.PartnerId != null && x.Head.Date <= toDate && IsOfAccount(x.Head, accountType)).ToLookup(x => x.Head.PartnerId);
            var partners = ManagePartners.List(x => true);
            partners.AddRange(heads.Select(x => x.Key).Except(partners.Select(x => x.Id)).Select(x => new PartnerEntity { Id = x, Name = heads[x].First().Head.PartyName }));
            var rows = partners.Where(x => string.IsNullOrEmpty(searchText) || (x.Name ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase))
                .Select(x => new TransactionHeadListEntity(heads[x.Id].OrderBy(h => h.Head.Date).LastOrDefault()?.Head, x, OpeningBalance(x) + Balance(heads[x.Id]), x.Name))
                .Where(x => sortData?.ColumnName != "Payable" || x.ListVariable < 0);
            // Always ordered by party name; the SortData column decides only the Payable filter.
            return (sortData?.ListSortDirection == ListSortDirection.Descending ? rows.OrderByDescending(x => x.PartyName) : rows.OrderBy(x => x.PartyName)).ToList();
        }

        /// <summary>
        /// The search text is taken from the SortData.
        /// </summary>
        public List<TransactionHeadListEntity> ListPartnerTransactions(SortData sortData, AccountType accountType) => PartnerBalances(sortData?.SearchText, sortData, accountType);

        public List<TransactionHeadListEntity> ListPartnerTransactions(string searchText, int startIndex, int numberOfRecord, SortData sortData, AccountType accountType, bool CreditCashBoth = false)
        {
            // The search text comes from the argument, not from the SortData.
            return Page(PartnerBalances(searchText, sortData, accountType), startIndex, numberOfRecord);
        }

        /// <summary>
        /// Counts every partner, with no search, no end date and no Payable filter.
        /// </summary>
        public int ListPartnerTransactionsCount() => PartnerBalances(null, null, AccountType.Both).Count;

        public List<TransactionHeadListEntity> TotalTransaction(SortData sortData, AccountType accountType) => ListPartnerTransactions(sortData, accountType);

        public List<TransactionHeadListEntity> GetSale(SortData sortData, AccountType accountType)
        {
            // Applies the account filter inside the SortData filter.
            return Heads(x => x.TransactionType == TransactionType.Sale && IsOfAccount(x, accountType), sortData);
        }

        #endregion

        #region Vehicles

        public List<TransactionHeadListEntity> GetVehicleDetail(string vehicleNumber, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false)
        {
            // Works like the partner ledger, but selects by vehicle number instead of partner.
            return Heads(x => x.VehicleNumber == vehicleNumber && (IsCustomerSide(x) ? isCustomer : isDealer) && IsOfAccount(x, accountType), sortData).Select(LedgerRow).ToList();
        }

        /// <summary>
        /// The vehicle numbers that hold the text, one head each.
        /// </summary>
        public Task<List<TransactionHeadListEntity>> ListVehicleNumbersAsync(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            // Grouping is case-sensitive, so differently cased numbers are listed apart. The first
            // head of each group, in provider order, represents it, and the groups are ordered by
            // vehicle number before paging.
            return Task.Run(() => Page(Heads(x => x.VehicleNumber != null && x.VehicleNumber != "")
                .Where(x => string.IsNullOrEmpty(searchText) || x.Head.VehicleNumber.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                .GroupBy(x => x.Head.VehicleNumber).Select(x => x.First()).OrderBy(x => x.Head.VehicleNumber), startingIndex, numberOfRecords));
        }

        public List<TransactionHeadListEntity> VehicleDetailsSearchByDateRange(DateTime fromDate, DateTime toDate)
        {
            // The date bounds are inclusive, and the heads come oldest first.
            return Heads(x => x.VehicleNumber != null && x.VehicleNumber != "" && x.Date >= fromDate && x.Date <= toDate).OrderBy(x => x.Head.Date).ToList();
        }

        #endregion
    }
}
