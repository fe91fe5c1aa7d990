/*
 * Reads transaction settings, prefix and postfix for a client Guid, company id and
 * TransactionType.
 */
using Common;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using System;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface ITransactionSettingRepository : IGenericRepository<TransactionSettingEntity>
    {
        Task<string> GetPostfix(Guid clientId, string companyId, TransactionType transactionType);
        Task<TransactionSettingEntity> GetTransactionSetting(Guid clientId, string companyId, TransactionType transactionType);
        /// <summary>
        /// As in receipt numbering, omitted flags mean isGSTInvoice is false and isPaymentIn is
        /// true; GetPostfix takes no such flags.
        /// </summary>
        Task<string> GetPrefix(Guid clientId, string companyId, TransactionType transactionType, bool isGSTInvoice = false, bool isPaymentIn = true);

    }
}
