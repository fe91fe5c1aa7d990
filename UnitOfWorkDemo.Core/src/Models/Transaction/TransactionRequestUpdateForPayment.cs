/*
 * Update request that, besides the updated head and body lines, carries an InvoiceHead built from
 * the post head type.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionRequestUpdateForPayment
    {
        public TransactionHeadUpdate Head { get; set; }
        public List<TransactionBodyListPost> Body { get; set; }
        public TransactionHeadPost InvoiceHead { get; set; }
        public bool AutoSync { get; set; }
    }
}
