/*
 * Create request: a head, its body lines and an AutoSync flag that binds false when omitted.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionRequestPost
    {
        public TransactionHeadPost Head { get; set; }
        public List<TransactionBodyListPost> Body { get; set; }
        public bool AutoSync { get; set; }
    }
}
