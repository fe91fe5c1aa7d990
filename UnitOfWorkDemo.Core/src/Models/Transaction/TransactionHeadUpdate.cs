/*
 * Update-request head with exactly the TransactionHead members, adding none.
 */
namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionHeadUpdate: TransactionHead
    {
    }
}
