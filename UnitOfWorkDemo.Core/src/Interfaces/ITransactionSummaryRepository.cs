/*
 * Declares storage for summary transactions in parallel with the transaction repository, numbered
 * by CommonLib.TransactionSummaryType instead of TransactionType. Filters target
 * TransactionSummaryHeadEntity and TransactionSummaryBodyEntity, while most results come back in
 * the regular head and body types, such as TransactionHeadEntity and TransactionBodyListEntity.
 */
using EntityLayer;
using PagingControlProject;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface ITransactionSummaryRepository : IGenericRepository<TransactionSummaryHeadEntity>
    {
        Task<string> GetNextReceiptNumber(CommonLib.TransactionSummaryType transactionType);
        Task<string> GetMaxReceiptNumber(CommonLib.TransactionSummaryType transactionType);
        TransactionHeadEntity GetHead(Expression<Func<TransactionSummaryHeadEntity, bool>> condition);

        List<TransactionHeadListEntity> ListHead(Expression<Func<TransactionSummaryHeadEntity, bool>> condition);

        List<TransactionHeadListEntity> ListHead(Expression<Func<TransactionSummaryHeadEntity, bool>> condition, int startingIndex, int numberOfRecords, object sortData);
        /// <summary>
        /// T is used by no parameter and not by the return type, so callers must write it at the
        /// call.
        /// </summary>
        List<TransactionHeadListEntity> ListHead<T>(Expression<Func<TransactionSummaryHeadEntity, bool>> condition, int startingIndex, int numberOfRecords, object sortData);
        List<TransactionBodyEntity> GetBody(Expression<Func<TransactionSummaryBodyEntity, bool>> condition);

        bool IsExistHead(Expression<Func<TransactionSummaryHeadEntity, bool>> condition);

        bool IsExistBody(Expression<Func<TransactionSummaryBodyEntity, bool>> condition);
        /// <summary>
        /// Hands back transactionHeadId through the out parameter, which the overload taking only
        /// head, body and isNew does not.
        /// </summary>
        bool AddOrModifyTransaction(TransactionSummaryHeadEntity head, List<TransactionBodyListEntity> body, bool isNew, out string transactionHeadId);


        /// <summary>
        /// The payment head is a summary head, but invoiceHead is a regular TransactionHeadEntity.
        /// </summary>
        bool AddOrModifyTransaction(TransactionSummaryHeadEntity paymentHead, List<TransactionBodyListEntity> paymentBody, TransactionHeadEntity invoiceHead, bool isNew);
        /// <summary>
        /// Takes only a head and isNew, with no body lines.
        /// </summary>
        bool AddOrModifyTransaction(TransactionSummaryHeadEntity head, bool isNew);
        bool RemoveTransaction(Expression<Func<TransactionSummaryHeadEntity, bool>> condition);
        bool AddOrModifyTransaction(TransactionSummaryHeadEntity head, List<TransactionBodyListEntity> body, bool isNew);

        List<TransactionBodyListEntity> ListBody(Expression<Func<TransactionSummaryBodyEntity, bool>> condition);
        int ListHeadCount(Expression<Func<TransactionSummaryHeadEntity, bool>> condition);
        /// <summary>
        /// Adding takes TransactionSummaryBodyListEntity lines, while ModifyTransactionAsync takes
        /// TransactionBodyListEntity, so the two calls need differently typed lists.
        /// </summary>
        Task<bool> AddTransactionAsync(TransactionSummaryHeadEntity head, List<TransactionSummaryBodyListEntity> body, List<ImageModel> imageModels);
        Task<bool> ModifyTransactionAsync(TransactionSummaryHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels);
        Task<List<TransactionHeadListEntity>> ListHeadRepo(Expression<Func<TransactionSummaryHeadEntity, bool>> condition);
        Task<List<TransactionBodyListEntity>> ListBodyRepo(Expression<Func<TransactionSummaryBodyEntity, bool>> condition);
    }
}
