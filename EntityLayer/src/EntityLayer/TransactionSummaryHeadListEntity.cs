/*
 * Wraps a transaction summary head with an optional amount, and sorts by the head's date.
 */
using System;

namespace EntityLayer
{
    public class TransactionSummaryHeadListEntity : IComparable<TransactionSummaryHeadListEntity>
    {
        public TransactionSummaryHeadListEntity() { }
        public TransactionSummaryHeadListEntity(TransactionSummaryHeadEntity head)
        {
            Head = head;
        }

        public TransactionSummaryHeadEntity Head { get; set; }
        public decimal? Amount { get; set; }
        /// <summary>
        /// Orders by Head.Date ascending, so this Head, other and other.Head must all be non-null.
        /// </summary>
        public int CompareTo(TransactionSummaryHeadListEntity? other)
        {
            return Head.Date.CompareTo(other.Head.Date);
        }
    }
}
