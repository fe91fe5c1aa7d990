/*
 * Pairs a receipt and invoice number with an optional bill amount.
 */
namespace EntityLayer.ListEntity
{
    public  class InvoiceListEntity
    {
        public string ReceiptNumber { get; set; }

        public string InvoiceNumber { get; set; }
        
        public decimal? BillAmount { get; set; }

    }
}
