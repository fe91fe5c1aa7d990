/*
 * Wraps a single summary body line as one list entry.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionSummaryBodyListPost
    {
        public TransactionSummaryBodyPost Body { get; set; }
    }
}
