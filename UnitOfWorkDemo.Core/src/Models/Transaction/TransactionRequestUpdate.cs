/*
 * Update request pairing a TransactionHeadUpdate with body lines and an AutoSync flag.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionRequestUpdate
    {
        public TransactionHeadUpdate Head { get; set; }
        public List<TransactionBodyListPost> Body { get; set; }
        public bool AutoSync { get; set; }
    }
}
