// Stand-in for the web API server's Transaction routes (ConfigReadTransaction keys): documents, receipt numbers,
// stock, ledgers and vehicles through the local ManageTransactions; summary documents in WebApiStore.
using System.ComponentModel;
using System.Text.Json;
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using PagingControlProject;

namespace WebApi
{
    /// <summary>
    /// Maps each /Transaction/ route to a handler that reads its arguments from the query through
    /// Req and calls one ManageTransactions, built once in Map and shared by every handler. Summary
    /// documents take another path: a save whose headPost has noOfEntries, or a transactionType
    /// that names a TransactionSummaryType, goes to SummaryStore, and ListBody and
    /// DeleteTransactionSoft ask SummaryStore first, falling back to the transactions when it
    /// answers null. List calls get their SortData from the body, with listDirection and peopleType
    /// read as numbers. Document saves turn each posted row into a TransactionBodyListEntity and
    /// answer the head's id or true, else a 400 with the manager's ErrorMessage.
    /// </summary>
    public static class TransactionRoutes
    {
        /// <summary>
        /// A document as the API classes post it: head and rows (HeadPost/BodyPosts or Head/Body).
        /// </summary>
        public class DocumentIn<H, B>
        {
            public H HeadPost { get; set; }
            public H Head { get; set; }
            public List<RowIn<B>> BodyPosts { get; set; }
            public List<RowIn<B>> Body { get; set; }
            public H InvoiceHead { get; set; }
            public List<ImageModel> Images { get; set; }
        }

        public class RowIn<B>
        {
            public B Body { get; set; }
            public List<TransactionProductCodeEntity> ProductCode { get; set; }
        }

        public class OpeningStockOut
        {
            public string ProductName { get; set; }
            public decimal? OpeningStock { get; set; }
        }

        /// <summary>
        /// The SortDataAPI a list call posts, as the local managers read it.
        /// </summary>
        public static SortData Sort(Req r)
        {
            var sort = r.J<SortData>() ?? new SortData();
            if (string.IsNullOrEmpty(r.Body))
                return sort;
            var body = JsonDocument.Parse(r.Body).RootElement;
            if (body.TryGetProperty("listDirection", out var direction) && direction.ValueKind == JsonValueKind.Number)
                sort.ListSortDirection = (ListSortDirection)direction.GetInt32();
            if (body.TryGetProperty("peopleType", out var peopleType) && peopleType.ValueKind == JsonValueKind.Number)
                sort.PeopleType = (PeopleType)peopleType.GetInt32();
            return sort;
        }

        public static void Map(Routes routes)
        {
            IManageTransactions t = new ManageTransactions(new FileConfig());
            void R(string name, Func<Req, object> handler) => routes.Add("/Transaction/" + name, handler);

            // receipt numbers
            R("NextReceiptNumber", r => IsSummaryType(r) ? SummaryStore.NextReceiptNumber(r.E<TransactionSummaryType>("transactionType")) : t.NextReceiptNumber(r.E<TransactionType>("transactionType")));
            R("MaxInvoiceNumber", r => t.MaxInvoiceNumber(r.B("isGSTInvoice")));
            R("MaxQuotationNumber", r => t.MaxQuotationNumber());
            R("MaxSaleReturnNumber", r => t.MaxSaleReturnNumber());
            R("MaxPurchaseReturnNumber", r => t.MaxPurchaseReturnNumber());
            R("MaxDebitNoteNumber", r => t.MaxDebitNoteNumber());
            R("MaxCreditNoteNumber", r => t.MaxCreditNoteNumber());
            R("MaxWorkOrderEntryNumber", r => t.MaxWorkOrderEntryNumber());
            R("MaxDeliveryChallanNumber", r => t.MaxDeliveryChallanNumber());
            R("MaxBillOfMaterialNumber", r => t.MaxBillOfMaterialNumber());
            R("MaxPurchaseOrderNumber", r => t.MaxPurchaseOrderNumber());
            R("MaxBillNumber", r => t.MaxBillNumber());
            R("MaxExpenseNumber", r => t.MaxExpenseNumber());
            R("MaxPaymentNumber", r => t.MaxPaymentNumber(r.B("isPaymentIn")));
            R("NextPaymentNumber", r => t.NextPaymentNumber(r.B("isPaymentIn")));

            // saving and removing documents
            R("AddTransactionHead", r => t.AddOrModifyTransaction(r.J<TransactionHeadEntity>()));
            R("ModifyTransactionHead", r => t.AddOrModifyTransaction(r.J<TransactionHeadEntity>()));
            R("AddTransactionWithImages", r => IsSummary(r) ? SummaryStore.Add(r.J<DocumentIn<TransactionSummaryHeadEntity, TransactionSummaryBodyEntity>>()) : Save(t, r));
            R("ModifyTransactionWithImages", r => IsSummary(r) ? SummaryStore.Modify(r.J<DocumentIn<TransactionSummaryHeadEntity, TransactionSummaryBodyEntity>>()) : Save(t, r));
            R("AddTransactionForPayment", r => SavePayment(t, r));
            R("ModifyTransactionForPayment", r => SavePayment(t, r));
            R("DeleteTransactionSoft", r => SummaryStore.Remove(r.Q("transactionId")) ?? (t.GetSingleHeadById(r.Q("transactionId")).Head is { } head && t.RemoveTransaction(head)));

            // heads
            R("ListHeadByTransactionTypeNReceiptNum", r => t.ListHead(r.Q("receiptNumber"), r.E<TransactionType>("transactionType")));
            R("ListAllHeadByTransactionType", r => t.ListHead(r.E<TransactionType>("transactionType")));
            R("ListHeadLedger", r => t.ListHead(r.Q("partnerId"), r.B("isCustomer"), r.B("isDealer"), r.E<AccountType>("accountType"), Sort(r), r.B("isLastPriceCall")));
            R("ListHeadByPartnerId", r => t.ListHead(r.Q("partnerId"), r.E<TransactionType>("transactionType"), Sort(r), r.B("getGSTInvoice")));
            R("ListHeadTransactionTypeByRange", r => t.ListHead(r.I("startingIndex"), r.I("numberOfRecords"), Sort(r), r.E<TransactionType>("transactionType")));
            R("ListHeadAsync", r => IsSummaryType(r)
                ? SummaryStore.List(r.I("startingIndex"), r.I("numberOfRecords"), Sort(r), r.E<TransactionSummaryType>("transactionType"))
                : t.ListHead<DateTime>(r.I("startingIndex"), r.I("numberOfRecords"), Sort(r), r.E<TransactionType>("transactionType")).Result);
            R("ListHeadCount", r => t.ListHeadCount(Sort(r), r.E<TransactionType>("transactionType")));
            R("GetHeadByIdAndUpdated", r => t.GetHeadByIdAndUpdated(r.Q("id")));
            R("GetHeadWithId", r => t.GetHeadWithId(r.Q("id")));
            R("GetSingleHeadById", r => t.GetSingleHeadById(r.Q("id")));
            R("ListHeadByDate", r => t.ListHeadByDate());
            R("ListHeadByGuids", r => t.ListHeadByGuids(r.Context.Request.Query["guids"].Select(Guid.Parse).ToList()));
            R("ListHeadUpdated", r => t.ListHeadUpdated());
            R("ListHeadAll", r => t.ListHeadAll());
            R("ListHeadWithoutGuid", r => t.ListHeadWithoutGuid());
            R("ListHeadWithEWayBill", r => t.ListHeadWithEWayBill());
            R("ListHeadDebitOrCredit", r => t.ListHeadDebitOrCredit(new SortData()));
            R("ListHeadDebitOrCreditByDate", r => t.ListHeadDebitOrCredit(Sort(r)));
            R("ListHeadPaymentByReference", r => t.ListHeadPaymentByReference(r.Q("receiptNumber")));
            R("ListHeadByReferenceReceipt", r => t.ListHeadByReferenceReceipt(r.Q("referenceReceiptNumber")));
            R("ListHeadPaymentByUPI", r => t.ListHeadPaymentByUPI(r.Q("receiptNumber")));
            R("ListHeadByTypeAndRef", r => t.ListHeadByTypeAndRef(r.E<TransactionType>("transactionType"), r.Q("referenceReceiptNumber")));
            R("ListHeadByPartnerIdWithRefTransaction", r => t.ListHeadByPartnerId(r.Q("partnerId"), r.E<AccountType>("accountType"), r.E<TransactionType>("transactionType"), r.E<TransactionType>("referenceTransactionType")));
            R("ListHeadByPaymentOpp", r => t.ListHeadByPaymentOpp(r.Q("partnerId"), r.E<AccountType>("accountType"), r.E<TransactionType>("transactionType"), r.E<TransactionType>("referenceTransactionType")));
            R("ListHeadByInvoiceType", r => t.ListHeadByInvoiceType(r.Q("partnerId"), r.E<AccountType>("accountType"), r.E<TransactionType>("refTransactionType"), r.B("getGSTBill")));
            R("ListHeadByOppositeInvoiceType", r => t.ListHeadByOppositeInvoiceType(r.Q("partnerId"), r.E<AccountType>("accountType"), r.E<TransactionType>("refOppositeTransactionType"), r.B("getGSTBill")));
            R("ListHeadByPaymentDetails", r => t.ListHeadByPaymentDetails(r.E<PaymentType>("paymentType"), r.Q("referenceReceiptNumber"), r.D("date"), r.Q("excludePaymentTransactionId")));
            R("ListHeadByDateAndTransactionType", r => t.ListHeadByDateAndTransactionType(r.D("fromDate"), r.D("toDate")));

            // rows
            R("ListBody", r => (object)SummaryStore.Rows(r.Q("transactionId")) ?? t.ListBody(r.Q("transactionId")));
            R("ListBodyById", r => t.ListBodyById(r.Q("bodyId")));
            R("ListTransactionBodies", r => t.ListTransactionBodies(r.Q("transactionId")));

            // stock
            R("ListInventory", r => t.ListInventory(Sort(r).SearchText, r.I("startingIndex"), r.I("numberOfRecords"), Sort(r)));
            R("ListInventoryByCategory", r => t.ListInventoryByCategory(Sort(r).SearchText, r.I("startingIndex"), r.I("numberOfRecords"), Sort(r), r.Q("categoryId"), r.Q("subcategoryId")));
            R("ListInventoryCount", r => t.ListInventoryCount(r.Q("searchText")));
            R("ListInventoryDetails", r => t.ListInventoryDetails(r.Q("productId")));
            R("ListInventoryDetailsByBatchNumber", r => t.ListInventoryDetailsByBatchNumber(r.Q("batchNumber"), r.Q("productId")));
            R("GetOpeningStock", r => { var (name, stock) = t.GetOpeningStock(r.Q("productId")); return new OpeningStockOut { ProductName = name, OpeningStock = stock }; });
            R("GetOpeningStockByBatchNumber", r => t.GetOpeningStockByBatchNumber(r.Q("batchNumber"), r.Q("productId")));
            R("GetRemainingQuantityWithReceipt", r => t.GetRemainingQuantity(r.Q("productId"), r.Q("receiptNumber")));
            R("ListProductsWithRemainingQuantity", r => t.ListProductsWithRemainingQuantity(r.Q("categoryId"), r.Q("subCategoryId"), r.Q("searchText"), r.I("startIndex"), r.I("numberOfRecords"), Sort(r)));
            R("ListProductsWithRemainingQuantityForBatchNumber", r => t.ListProductsWithRemainingQuantityForBatchNumber(null, r.Q("productName"), Sort(r).SearchText, r.I("startIndex"), r.I("numberOfRecords"), Sort(r)));
            R("ListBatchNumbersWithRemainingQuantity", r => t.ListBatchNumbersWithRemainingQuantity(r.Q("productId"), r.Q("productName"), Sort(r).SearchText, r.I("startIndex"), r.I("numberOfRecords"), Sort(r)));
            R("GetProductsByPartner", r => t.GetProductsByPartner(r.Q("partnerId")));

            // parties' balances and sales
            R("ListPartnerTransactions", r => t.ListPartnerTransactions(Sort(r), r.E<AccountType>("accountType")));
            R("ListPartnerTransactionsByRange", r => t.ListPartnerTransactions(Sort(r).SearchText, r.I("startIndex"), r.I("numberOfRecord"), Sort(r), r.E<AccountType>("accountType"), r.B("creditCashBoth")));
            R("ListPartnerTransactionsCount", r => t.ListPartnerTransactionsCount());
            R("GetPreviousBalance", r => t.GetPreviousBalance(r.Q("partnerId"), r.B("isCustomer"), r.B("isDealer"), r.Q("receiptNumber")));
            R("GetSale", r => t.GetSale(Sort(r), r.E<AccountType>("accountType")));
            R("TotalTransaction", r => t.TotalTransaction(Sort(r), r.E<AccountType>("accountType")));

            // vehicles
            R("GetVehicleDetail", r => t.GetVehicleDetail(r.Q("vehicleNumber"), r.B("isCustomer"), r.B("isDealer"), r.E<AccountType>("accountType"), Sort(r), r.B("isLastPriceCall")));
            R("ListVehicleNumberAsync", r => t.ListVehicleNumbersAsync(r.Q("searchText"), 0, int.MaxValue, null).Result);
            R("VehicleDetailsSearchByDateRange", r => t.VehicleDetailsSearchByDateRange(r.D("fromDate"), r.D("toDate")));
        }

        /// <summary>
        /// A summary document's head carries its entry count, which a transaction head lacks.
        /// </summary>
        private static bool IsSummary(Req r) =>
            JsonDocument.Parse(r.Body).RootElement.TryGetProperty("headPost", out var head) && head.TryGetProperty("noOfEntries", out _);

        /// <summary>
        /// A summary type is sent by its name (B2B, B2C, ...), which no TransactionType bears.
        /// </summary>
        private static bool IsSummaryType(Req r) => Enum.IsDefined(typeof(TransactionSummaryType), r.Q("transactionType") ?? "");

        /// <summary>
        /// Saves a document with its rows, each with the product codes sent on it. Answers the head's id.
        /// </summary>
        private static object Save(IManageTransactions t, Req r)
        {
            var document = r.J<DocumentIn<TransactionHeadEntity, TransactionBodyEntity>>();
            var head = document.HeadPost ?? document.Head;
            var rows = Rows(document);
            if (!t.AddOrModifyTransaction(head, rows, document.Images))
                return Results.BadRequest(t.ErrorMessage);
            return head.Id;
        }

        /// <summary>
        /// Saves a payment with the head of the invoice it settles; a modify sends no invoice head, and saves only
        /// the payment.
        /// </summary>
        private static object SavePayment(IManageTransactions t, Req r)
        {
            var document = r.J<DocumentIn<TransactionHeadEntity, TransactionBodyEntity>>();
            var head = document.HeadPost ?? document.Head;
            bool saved = document.InvoiceHead == null ? t.AddOrModifyTransaction(head, Rows(document), document.Images) : t.AddOrModifyTransaction(head, Rows(document), document.InvoiceHead);
            return saved ? true : Results.BadRequest(t.ErrorMessage);
        }

        private static List<TransactionBodyListEntity> Rows(DocumentIn<TransactionHeadEntity, TransactionBodyEntity> document)
        {
            var rows = document.BodyPosts ?? document.Body ?? new();
            return rows.Select(row => new TransactionBodyListEntity
            {
                Body = row.Body,
                ProductCode = row.ProductCode
            }).ToList();
        }
    }
}
