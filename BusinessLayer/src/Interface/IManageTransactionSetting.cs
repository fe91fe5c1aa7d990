/*
 * Declares the operations for creating, updating, reading and deleting transaction settings, where
 * one company's stored setting is looked up by transaction type and, optionally, by payment
 * direction.
 */
using CommonLib;
using EntityLayer.TableEntity;
using PagingControlProject;
using UnitOfWorkDemo.Core.Models;
using UnitOfWorkDemo.Core.Models.SaleSetting;

namespace BusinessLayer.Interface
{
    public interface IManageTransactionSetting
    {
        bool AddTransactionSetting(TransactionSettingPost saleSettingPost);
        bool UpdateTransactionSetting(TransactionSettingUpdate saleSettingPost);
        TransactionSettingDetail GetTransactionSetting(string companyId, TransactionType transactionType, bool? isPaymentIn = null);
        bool DeleteTransactionSetting(string id);
    }
}
