/*
 * One ledger row whose dates, balance, amount and payment are held as strings beside a typed
 * InvoiceType.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.Ledger
{
    public class TransactionItemModel
    {
        public string HeadId { get; set; }
        public string SNumber { get; set; }
        public string TransactionDate { get; set; }
        public string Billdate { get; set; }
        public string ReceiptNumber { get; set; }
        public string Description { get; set; }
        public string Voucher { get; set; }
        /// <summary>
        /// Balance and Amount are strings, so any arithmetic must parse them first.
        /// </summary>
        public string Balance { get; set; }
        public string Amount { get; set; }
        public InvoiceType InvoiceType { get; set; }
        public string Payment { get; set; }
    }
}
