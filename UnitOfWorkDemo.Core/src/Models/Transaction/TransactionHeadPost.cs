/*
 * Create-request head that inherits every TransactionHead member and adds none.
 */
using CommonLib;
using UnitOfWorkDemo.Core.Models.User;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionHeadPost: TransactionHead
    {
    }
}
