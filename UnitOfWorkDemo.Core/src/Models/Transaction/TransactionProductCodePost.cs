/*
 * Links a product code, by id and value, to a transaction body id and a transaction type.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionProductCodePost
    {
        public string Id { get; set; }
        public string ProductCodeId { get; set; }
        public string ProductCode { get; set; }
        public string TransactionBodyId { get; set; }
        public TransactionType TransactionType { get; set; }
    }
}
