/*
 * Bindable summary row on BindableBase exposing only Name, a plain auto-property whose assignments
 * raise no change notification; neither constructor sets any state.
 */
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Model;

namespace Aldavel.Model
{
    public class BindableTransactionSummaryBodyBaseListEntity : BindableBase
    {
        public BindableTransactionSummaryBodyBaseListEntity()
        {

        }
        public BindableTransactionSummaryBodyBaseListEntity(TransactionSummaryBodyListEntity item, TransactionSummaryType transactionType, bool showGST = false)
        {
        }

        public string Name { get; set; }

    }
}
