/*
 * Holds one party transaction's values for passing between layers. It carries the receipt number,
 * the amounts, balance and payment, the invoice type, the transaction head and partner entities,
 * and whether to generate a PDF.
 */
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;

namespace BusinessLayer
{
    public class PartyTransactionModel
    {
        public string ReceiptNumber { get; set; }
        public decimal? Amount { get; set; }
        public decimal ListVariable { get; set; }
        public decimal? Balance { get; set; }
        public InvoiceType InvoiceType { get; set; }
        public decimal? Payment { get; set; }
        public string? Description { get; set; }
        public string? Voucher { get; set; }
        public TransactionHeadEntity Head { get; set; }
        public PartnerEntity Partner { get; set; }
        public string PartyName { get; set; }
        public bool IsGeneratePDF { get; set; }
    }
}
