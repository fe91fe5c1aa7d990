/*
 * Create-request summary head that inherits every TransactionSummaryHead member unchanged.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionSummaryHeadPost : TransactionSummaryHead
    {
    }
}
