/*
 * Declares transaction-setting storage: add and update from post and update models, fetch by
 * company and transaction type, and delete by an id string.
 */
using UnitOfWorkDemo.Core.Models.SaleSetting;
using CommonLib;

namespace BusinessLayer.Interface
{
    public interface IManageTransactionSetting
    {
        bool AddTransactionSetting(TransactionSettingPost saleSettingPost);
        bool UpdateTransactionSetting(TransactionSettingUpdate saleSettingUpdate);
        /// <summary>
        /// isPaymentIn is nullable and defaults to null when omitted.
        /// </summary>
        TransactionSettingDetail GetTransactionSetting(string companyId, TransactionType transactionType, bool? isPaymentIn = null);
        bool DeleteTransactionSetting(string id);
    }
}
