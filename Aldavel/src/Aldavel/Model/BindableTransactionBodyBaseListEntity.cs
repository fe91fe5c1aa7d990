/*
 * Bindable list row on BindableBase exposing only Name, a plain auto-property whose assignments
 * raise no change notification; neither constructor sets any state.
 */
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Model;

namespace Aldavel.Model
{
    public class BindableTransactionBodyBaseListEntity : BindableBase
    {
        public BindableTransactionBodyBaseListEntity()
        {

        }
        public BindableTransactionBodyBaseListEntity(TransactionBodyListEntity item, TransactionType transactionType, bool showGST = false)
        {
        }
        public string Name { get; set; }

    }
}
