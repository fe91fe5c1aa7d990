/*
 * Transaction request of head, body lines and a second invoice head, plus an AutoSync flag.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionRequest
    {
        public TransactionHeadPost Head { get; set; }
        public List<TransactionBodyListPost> Body { get; set; }
        public TransactionHeadPost InvoiceHead { get; set; }
        public bool AutoSync { get; set; }
    }
}
