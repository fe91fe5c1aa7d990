/*
 * Declares the transaction contract: next and maximum receipt numbers per document kind, and head
 * and body listings filtered by receipt, partner, type, date, payment, reference or vehicle. It
 * also covers inventory and remaining-quantity queries, opening stock and balances, and adding,
 * modifying and removing transactions. Many queries come as synchronous and Task-returning pairs
 * with matching parameters, and a settable ErrorMessage string sits beside the methods. Paged
 * calls take a start index, a record count and sortData, which is object in some signatures and
 * SortData in others.
 */
using BusinessLayer;
using CommonLib;
using PagingControlProject;
using EntityLayer;
using EntityLayer.ListEntity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BusinessLayer.Interface
{
    public interface IManageTransactions
    {
        string ErrorMessage { get; set; }
        /// <summary>
        /// NextPaymentNumber and MaxPaymentNumber take an isPaymentIn flag instead of a
        /// TransactionType, and MaxInvoiceNumber takes an isGSTInvoice flag.
        /// </summary>
        string NextPaymentNumber(bool isPaymentIn);
        /// <summary>
        /// NextReceiptNumber is keyed by TransactionType, while each Max*Number method below covers
        /// one document kind and returns a string.
        /// </summary>
        string NextReceiptNumber(TransactionType transactionType);
        Task<string> NextReceiptNumberAsync(TransactionType transactionType);
        List<ProductListEntity> GetProductsByPartner(string partnerId);
        string MaxInvoiceNumber(bool isGSTInvoice);
        string MaxQuotationNumber();
        string MaxSaleReturnNumber();
        string MaxPurchaseReturnNumber();
        string MaxDebitNoteNumber();
        string MaxCreditNoteNumber();
        string MaxWorkOrderEntryNumber();
        string MaxDeliveryChallanNumber();
        string MaxBillOfMaterialNumber();
        string MaxPurchaseOrderNumber();
        string MaxBillNumber();
        string MaxPaymentNumber(bool isPaymentIn);
        string MaxExpenseNumber();
        /// <summary>
        /// The two-argument ListHead takes a receipt number, not a partner id; filtering by partner
        /// needs the four-argument overload or the one with boolean flags.
        /// </summary>
        List<TransactionHeadListEntity> ListHead(string receiptNumber, TransactionType transactionType);
        TransactionHeadEntity GetHead(string receiptNumber, TransactionType transactionType);
        Task<TransactionHeadEntity> GetHeadAsync(string receiptNumber, TransactionType transactionType);
        List<TransactionHeadListEntity> ListHead(TransactionType transactionType);
        /// <summary>
        /// accountType defaults to AccountType.Both, sortData to null and isLastPriceCall to false,
        /// and ListHeadAsync and GetVehicleDetail share these defaults.
        /// </summary>
        List<TransactionHeadListEntity> ListHead(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null,bool isLastPriceCall=false);
        Task< List<TransactionHeadListEntity>> ListHeadAsync(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null,bool isLastPriceCall=false);
        List<TransactionHeadListEntity> ListHead(string partnerId, TransactionType transactionType, object sortData,bool getGSTInvoice);
        List<TransactionBodyListEntity> ListBody(string transactionId);
        Task<List<TransactionBodyListEntity>> ListBodyAsync(string transactionId);
        List<TransactionBodyListEntity> ListBodyById(string Id);
        /// <summary>
        /// The only overload that reports a head id, which it does through the out parameter;
        /// autoSync defaults to false.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body,out string transactionHeadId, bool autoSync=false);
        /// <summary>
        /// imageModels defaults to null, so AddOrModifyTransaction(head, body) binds here rather
        /// than to the overload with the out parameter.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body,List<ImageModel> imageModels=null);
        Task< bool> AddOrModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body,List<ImageModel> imageModels=null);
        /// <summary>
        /// Takes a payment head and body plus a separate invoice head.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity paymentHead,List<TransactionBodyListEntity> paymentBody,TransactionHeadEntity invoiceHead);
        bool AddOrModifyTransaction(TransactionHeadEntity head);
        /// <summary>
        /// averagePrices maps string keys to decimal values and defaults to null.
        /// </summary>
        bool RemoveTransaction(TransactionHeadEntity head,Dictionary<string,decimal> averagePrices = null);
        int ListHeadCount(object sortData, TransactionType transactionType);
        int ListInventoryCount(string searchText);
        Task<int> ListInventoryCountAsync(string searchText);
        List<TransactionBodyListEntity> ListInventory(string searchText, int startingIndex, int numberOfRecords, object sortData);
        List<TransactionBodyListEntity> ListInventoryByCategory(string searchText, int startingIndex, int numberOfRecords, object sortData,string categorydId,string subcategoryId);
        /// <summary>
        /// receiptNumber defaults to null when omitted.
        /// </summary>
        decimal GetRemainingQuantity(string productId, string receiptNumber=null);
        List<TransactionHeadListEntity> ListInventoryDetails(string productId);
        List<TransactionHeadListEntity> ListInventoryDetailsByBatchNumber(string batchNumber, string productId);
        (string, decimal?) GetOpeningStock(string productId);
        /// <summary>
        /// GetOpeningStock above returns an unnamed (string, decimal?) tuple read through Item1 and
        /// Item2, while this batch-level variant returns a plain decimal.
        /// </summary>
        decimal GetOpeningStockByBatchNumber(string batchNumber, string productId);
        List<TransactionHeadListEntity> ListPartnerTransactions(SortData sortData,AccountType accountType);
        List<TransactionHeadListEntity> GetSale(SortData sortData, AccountType accountType);
        decimal GetPreviousBalance(string partnerId, bool isCustomer, bool isDealer, string receiptNumber);
        int ListPartnerTransactionsCount();
        /// <summary>
        /// CreditCashBoth defaults to false, and this overload adds search text and paging to the
        /// two-argument ListPartnerTransactions.
        /// </summary>
        List<TransactionHeadListEntity> ListPartnerTransactions(string searchText, int startIndex, int numberOfRecord, SortData sortData, AccountType accountType, bool CreditCashBoth = false);
        List<TransactionHeadListEntity> TotalTransaction(SortData sortData, AccountType accountType);
        List<TransactionHeadListEntity> ListHead(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType);

        /// <summary>
        /// T appears in no parameter, so it cannot be inferred and callers must state it, as in
        /// ListHead&lt;TransactionHeadListEntity&gt;(0, 20, sortData, type). It is the only
        /// ListHead overload that returns a Task.
        /// </summary>
        Task<List<TransactionHeadListEntity>> ListHead<T>(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType);
        List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantity(string Category,string SubCategory, string searchText, int startIndex, int numberOfRecords, object sortData);
        List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantityForBatchNumber(string productId, string productName, string searchText, int startIndex, int numberOfRecords, object sortData);

        TransactionHeadEntity GetHeadByIdAndUpdated(string Id);
        TransactionHeadEntity GetHeadWithId(string Id);

        /// <summary>
        /// transactionId defaults to null when omitted.
        /// </summary>
        List<TransactionBodyListEntity> ListTransactionBodies(string transactionId = null);

        List<TransactionHeadListEntity> ListHeadByDate();

        List<TransactionHeadListEntity> ListHeadByGuids(List<System.Guid> guids);

        List<TransactionHeadListEntity> ListHeadUpdated();
        List<TransactionHeadListEntity> ListHeadAll();
        /// <summary>
        /// ListHeadPaymentByReference returns a list, while ListHeadPaymentByUPI below returns one
        /// entity for a receipt number.
        /// </summary>
        List<TransactionHeadListEntity> ListHeadPaymentByReference(string receiptNumber);

        List<TransactionHeadListEntity> ListHeadByReferenceReceipt(string referenceReceiptNumber);

        TransactionHeadListEntity GetSingleHeadById(string id);

        TransactionHeadListEntity ListHeadPaymentByUPI(string receiptNumber);
        TransactionBodyEntity FirstBody(string headId);
        List<TransactionHeadListEntity> ListHeadWithEWayBill();

        List<TransactionHeadListEntity> ListHeadDebitOrCredit(SortData sortData);

        List<TransactionHeadListEntity> ListHeadWithoutGuid();

        TransactionHeadListEntity ListHeadByTypeAndRef(TransactionType transactionType, string ReferenceReceiptNumber);

        /// <summary>
        /// Takes only a from date and a to date; no transaction type is passed.
        /// </summary>
        List<TransactionHeadListEntity> ListHeadByDateAndTransactionType(System.DateTime fromDate, System.DateTime toDate);
        /// <summary>
        /// These four partner queries share a partner id and an account type. The first two also
        /// take a transaction type and a reference type, and the last two take a reference type and
        /// a GST-bill flag.
        /// </summary>
        List<TransactionHeadListEntity> ListHeadByPartnerId(string partnerId, AccountType accountType, TransactionType transactionType, TransactionType referenceTransactionType);
        List<TransactionHeadListEntity> ListHeadByPaymentOpp(string partnerId, AccountType accountType, TransactionType transactionType, TransactionType referenceTransactionType);
        List<TransactionHeadListEntity> ListHeadByInvoiceType(string partnerId, AccountType accountType, TransactionType refTransactionType, bool getGSTBill);
        List<TransactionHeadListEntity> ListHeadByOppositeInvoiceType(string partnerId, AccountType accountType, TransactionType refOppositeTransactionType, bool getGSTBill);
        /// <summary>
        /// excludePaymentTransactionId is passed as an id string, and the Async variant below takes
        /// the same four parameters.
        /// </summary>
        List<TransactionHeadListEntity> ListHeadByPaymentDetails(PaymentType paymentType, string referenceReceiptNumber, System.DateTime date, string excludePaymentTransactionId);
        
        Task<List<TransactionHeadListEntity>> ListHeadByPaymentDetailsAsync(PaymentType paymentType, string referenceReceiptNumber, System.DateTime date, string excludePaymentTransactionId);

        List<TransactionBodyListEntity> ListInventoryByName(string searchText, int startingIndex, int numberOfRecords, object sortData);

        List<ProductBatchNumberListEntity> ListBatchNumbersWithRemainingQuantity(string productId, string productName, string searchText, int startIndex, int numberOfRecords, object sortData);

        /// <summary>
        /// Separate add and modify Task methods exist beside AddOrModifyTransactionAsync, each with
        /// imageModels defaulting to null.
        /// </summary>
        Task<bool> AddTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, System.Collections.Generic.List<ImageModel> imageModels = null);
        Task<bool> ModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, System.Collections.Generic.List<ImageModel> imageModels = null);
        Task<int> ListHeadCountAsync(object sortData, TransactionType transactionType);
        Task<List<TransactionBodyListEntity>> ListInventoryAsync(string searchText, int startingIndex, int numberOfRecords, object sortData);
        List<TransactionHeadListEntity> GetVehicleDetail(string vehicleNumber, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both, SortData sortData = null, bool isLastPriceCall = false);
        /// <summary>
        /// ListVehicleNumbersAsync is paged, while VehicleDetailsSearchByDateRange below takes only
        /// a date range.
        /// </summary>
        Task<List<TransactionHeadListEntity>> ListVehicleNumbersAsync(string searchText, int startingIndex, int numberOfRecords, object sortData);
        List<TransactionHeadListEntity> VehicleDetailsSearchByDateRange(DateTime fromDate, DateTime toDate);
    }
}
