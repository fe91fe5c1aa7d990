/*
 * Wraps a transaction head with its partner, extra amounts, a payment and a party name. CompareTo
 * orders wrappers by head date, or by partner when the head is missing.
 */
using System;

namespace EntityLayer
{
    public class TransactionHeadListEntity : IComparable<TransactionHeadListEntity>
    {
        public TransactionHeadListEntity() { }
        public TransactionHeadListEntity(TransactionHeadEntity head, PartnerEntity partner):this()
        {
            Head = head;
            Partner = partner;
        }
        /// <summary>
        /// Sets Head and Partner through the two-argument constructor, then the list value and
        /// party name.
        /// </summary>
        public TransactionHeadListEntity(TransactionHeadEntity head, PartnerEntity partner, decimal listVariable, string partyName):this(head,partner)
        {
            ListVariable = listVariable;
            PartyName = partyName;
        }

        public TransactionHeadEntity Head { get; set; }
        public PartnerEntity Partner { get; set; }
        public decimal ListVariable { get; set; }
        public decimal? Amount { get; set; }
        public string PartyName { get; set; }
        public decimal? Payment { get; set; }
        public bool IsGeneratePDF { get; set; }

        /// <summary>
        /// When this Head is null, ordering falls back to Partner.CompareTo. Otherwise dates are
        /// compared, so an earlier head date returns a negative value. In that branch, other and
        /// other.Head must be non-null, or a NullReferenceException is thrown.
        /// </summary>
        public int CompareTo(TransactionHeadListEntity? other)
        {
            if (Head == null)
            {
                return Partner.CompareTo(other.Partner);
            }
            return Head.Date.CompareTo(other.Head.Date);
        }
    }
}
