/*
 * Declares the contract for reading and writing transaction heads and their body lines, looked up
 * by receipt number, id, partner or type. Most writes return bool, with a settable ErrorMessage
 * beside them. Several operations come as both a synchronous method and a Task-returning one.
 * Paged listing takes a start index, a record count and an untyped sort object, the same shape as
 * the paging control contract.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonLib;
using EntityLayer;
using PagingControlProject;
using PagingControlProject.Custom_Control;

namespace BusinessLayer.Interface
{
    public interface IManageTransactionsSummary
    {
        string ErrorMessage { get; set; }

        string NextReceiptNumber(TransactionType transactionType);
        /// <summary>
        /// The async form takes TransactionSummaryType, not TransactionType, so it is not a drop-in
        /// swap for the synchronous overload.
        /// </summary>
        Task<string> NextReceiptNumberAsync(TransactionSummaryType transactionType);

        List<TransactionHeadListEntity> ListHead(string receiptNumber, TransactionType transactionType);

        TransactionHeadEntity GetHead(string receiptNumber, TransactionType transactionType);
        Task<TransactionHeadEntity> GetHeadAsync(string receiptNumber, TransactionType transactionType);

        List<TransactionHeadListEntity> ListHead(TransactionType transactionType);
        /// <summary>
        /// Only partnerId and the two flags are required; accountType defaults to Both and sortData
        /// to null.
        /// </summary>
        List<TransactionHeadListEntity> ListHead(string partnerId, bool isCustomer, bool isDealer, AccountType accountType = AccountType.Both,
            SortData sortData = null, bool isLastPriceCall = false);
        List<TransactionHeadListEntity> ListHead(string partnerId, TransactionType transactionType, object sortData, bool getGSTInvoice);

        List<TransactionSummaryBodyListEntity> ListBody(Guid transactionId);
        List<TransactionBodyListEntity> ListBodyById(string Id);

        /// <summary>
        /// The new or existing head id comes back through the out parameter as a string; autoSync
        /// is false unless passed.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, out string transactionHeadId, bool autoSync = false);
        bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null);
        Task<bool> AddOrModifyTransactionAsync(TransactionSummaryHeadEntity head, List<TransactionSummaryBodyListEntity> body, List<ImageModel> imageModels = null);
        /// <summary>
        /// Takes a payment head and body together with a separate invoice head in a single call.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity paymentHead, List<TransactionBodyListEntity> paymentBody, TransactionHeadEntity invoiceHead);
        bool AddOrModifyTransaction(TransactionSummaryHeadEntity head);
        /// <summary>
        /// averagePrices is an optional string-to-decimal map that defaults to null.
        /// </summary>
        bool RemoveTransaction(TransactionHeadEntity head, Dictionary<string, decimal> averagePrices= null);
        bool RemoveTransaction(TransactionSummaryHeadEntity head);

        int ListHeadCount(object sortData, TransactionType transactionType);
        List<TransactionHeadListEntity> TotalTransaction(SortData sortData, AccountType accountType);

        List<TransactionHeadListEntity> ListHead(int startingIndex, int numberOfRecords, object sortData, TransactionType transactionType);
        /// <summary>
        /// T appears in no parameter or return type, so the compiler cannot infer it and callers
        /// must write the type argument explicitly.
        /// </summary>
        Task<List<TransactionSummaryHeadListEntity>> ListHead<T>(int startingIndex, int numberOfRecords, object sortData, TransactionSummaryType transactionType);

        TransactionHeadEntity GetHeadByIdAndUpdated(string Id);
        TransactionHeadEntity GetHeadWithId(string Id);
        List<TransactionHeadListEntity> ListHeadByDate();
        List<TransactionHeadListEntity> ListHeadAll();
        TransactionHeadListEntity GetSingleHeadById(string id); 
        TransactionBodyEntity FirstBody(string headId);
        Task<bool> AddTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null);
        Task<bool> ModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels = null);
    }
}
