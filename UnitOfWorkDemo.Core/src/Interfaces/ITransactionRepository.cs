/*
 * Declares storage for transactions made of TransactionHeadEntity heads and TransactionBodyEntity
 * lines: receipt numbering, head and body queries, inventory and batch stock figures, partner
 * ledgers, and adding, modifying or removing. Filters arrive as expression trees that a query
 * provider can translate, and paged members take a start index and a record count. Synchronous and
 * Task-returning members sit side by side, and many names are overloaded by parameter list alone,
 * so the argument list decides which one runs.
 */
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using PagingControlProject;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface ITransactionRepository : IGenericRepository<TransactionHeadEntity>
    {
        /// <summary>
        /// Omitting the flags means isGSTInvoice is false and isPaymentIn is true;
        /// GetMaxReceiptNumber uses the same defaults.
        /// </summary>
        Task<string> GetNextReceiptNumber(CommonLib.TransactionType transactionType, bool isGSTInvoice = false, bool isPaymentIn = true);
        Task<string> GetMaxReceiptNumber(CommonLib.TransactionType transactionType, bool isGSTInvoice = false, bool isPaymentIn = true);

        TransactionHeadEntity GetHead(Expression<Func<TransactionHeadEntity, bool>> condition);

        List<TransactionHeadListEntity> ListHead(Expression<Func<TransactionHeadEntity, bool>> condition);

        List<TransactionHeadListEntity> ListHead(Expression<Func<TransactionHeadEntity, bool>> condition,int startingIndex, int numberOfRecords,object sortData);
        /// <summary>
        /// T appears in no parameter and not in the return type, so it cannot be inferred and
        /// callers must write it explicitly, as in ListHead&lt;X&gt;(condition, 0, 10, sort).
        /// </summary>
        List<TransactionHeadListEntity> ListHead<T>(Expression<Func<TransactionHeadEntity, bool>> condition, int startingIndex, int numberOfRecords, object sortData);
        List<TransactionBodyEntity> GetBody(Expression<Func<TransactionBodyEntity, bool>> condition);
        
        List<TransactionBodyListEntity> ListInventory(Expression<Func<TransactionBodyEntity, bool>> condition);

        List<TransactionBodyListEntity> ListInventory(Expression<Func<TransactionBodyEntity, bool>> condition, string searchText, int startIndex, int numberOfRecords, object sortData);
        /// <summary>
        /// Takes one filter for body lines and another for products, plus search text and paging.
        /// </summary>
        List<ProductBatchNumberListEntity> ListProductsWithRemainingQuantity(Expression<Func<TransactionBodyEntity, bool>> conditionTransactionBodyEntity, Expression<Func<ProductEntity, bool>> conditionProducts, bool GetBatchNumberList, string searchText, int startIndex, int numberOfRecords, object sortData);

        List<ProductBatchNumberListEntity> GetBatchNumbersWithRemainingQuantity(Expression<Func<TransactionBodyEntity, bool>> conditionTransactionBodyEntity, Expression<Func<ProductEntity, bool>> conditionProducts, bool GetBatchNumberList, string searchText, int startIndex, int numberOfRecords, object sortData);

        /// <summary>
        /// A call with only productId binds here and not to the Task-returning overload below,
        /// because C# prefers the candidate that needs no default argument; pass receiptNumber,
        /// even as null, to reach the async one.
        /// </summary>
        decimal GetRemainingQuantity(string productId);

        /// <summary>
        /// Takes separate filters for heads and for body lines together with the search text.
        /// </summary>
        int ListInventoryCount(string searchText, Expression<Func<TransactionHeadEntity, bool>> expressionHead, Expression<Func<TransactionBodyEntity, bool>> expressionBody);

        List<TransactionHeadListEntity> ListInventoryDetails(string productId);

        (string, decimal?) GetOpeningStock(string productId,Expression<Func<ProductEntity, bool>> expression);
        /// <summary>
        /// Returns a decimal quantity for one product, unlike the int counts elsewhere.
        /// </summary>
        decimal ListInventoryCountByProductId(string productId);

     
        List<TransactionHeadListEntity> ListPartnerTransactions(Expression<Func<TransactionHeadEntity, bool>> condition,SortData filter);
        int ListPartnerTransactionsCount(Expression<Func<TransactionHeadEntity, bool>> condition);

        List<TransactionHeadListEntity> ListPartnerTransactions(Expression<Func<TransactionHeadEntity, bool>> condition, int startIndex, int numberOfRecords, object sortData);

        List<TransactionHeadListEntity> ListPartnerTransactions(Expression<Func<TransactionHeadEntity, bool>> condition, string searchText,int startIndex, int numberOfRecords, object sortData);
        bool IsExistHead(Expression<Func<TransactionHeadEntity, bool>> condition);

        bool IsExistBody(Expression<Func<TransactionBodyEntity, bool>> condition);
        /// <summary>
        /// The head id comes back through the out parameter; the three-argument overload below does
        /// not return it.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, bool isNew, out string transactionHeadId);
       

        /// <summary>
        /// Takes a payment head and its lines together with a separate invoice head in one call.
        /// </summary>
        bool AddOrModifyTransaction(TransactionHeadEntity paymentHead, List<TransactionBodyListEntity> paymentBody, TransactionHeadEntity invoiceHead, bool isNew);
        /// <summary>
        /// Saves a head with its images only; no body list is taken.
        /// </summary>
        Task<bool> AddOrModifyTransactionAsync(TransactionHeadEntity head, bool isNew, List<ImageModel> imageModels);
        bool RemoveTransaction(Expression<Func<TransactionHeadEntity, bool>> condition);
        bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body, bool isNew);

        List<TransactionBodyListEntity> ListBody(Expression<Func<TransactionBodyEntity, bool>> condition);
        int ListHeadCount(Expression<Func<TransactionHeadEntity, bool>> condition);
        Task<bool> AddTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body,List<ImageModel>imageModels);
        Task<bool> ModifyTransactionAsync(TransactionHeadEntity head, List<TransactionBodyListEntity> body, List<ImageModel> imageModels);
        Task<List<TransactionHeadListEntity>> ListHeadRepo(Expression<Func<TransactionHeadEntity, bool>> condition);
        Task<List<TransactionBodyListEntity>> ListBodyRepo(Expression<Func<TransactionBodyEntity, bool>> condition);


		Task<decimal> GetRemainingQuantity(string productId, string receiptNumber = null);

        /// <summary>
        /// averagePrices may be omitted and is then null; otherwise it maps string keys to decimal
        /// prices.
        /// </summary>
        Task<bool> RemoveTransactionWithAvgPrice(Expression<Func<TransactionHeadEntity, bool>> condition, Dictionary<string, decimal> averagePrices = null);
        Task<List<ProductBatchNumberListEntity>> ListBatchNumbersWithRemainingQuantity(Expression<Func<TransactionBodyEntity, bool>> conditionTransactionBodyEntity, Expression<Func<BatchNumberEntity, bool>> conditionBatchNumber, bool GetBatchNumberList, string searchText, int startIndex, int numberOfRecords, SortData sortData);
        Task<List<TransactionHeadListEntity>> ListInventoryDetailsByBatchNumber(string batchNumber, string productId, Guid clientId, string companyId);
        /// <summary>
        /// Differs from the product GetOpeningStock only in its expression's entity type, so a
        /// lambda whose body compiles for both ProductEntity and BatchNumberEntity is ambiguous;
        /// give its parameter an explicit type.
        /// </summary>
        Task<decimal> GetOpeningStock(string batchNumber, Expression<Func<BatchNumberEntity,bool>> expression);
    }

    
}
