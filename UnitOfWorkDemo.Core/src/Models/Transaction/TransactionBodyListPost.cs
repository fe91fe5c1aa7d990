/*
 * One body line in a request, paired with the product codes attached to it.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionBodyListPost
    {
        public TransactionBodyPost Body { get; set; }
        public List<TransactionProductCodePost> ProductCode { get; set; }
    }
}
