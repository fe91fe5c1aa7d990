/*
 * Describes one line item of an e-way bill, serialized inside EWayBill.itemList. Its numeric
 * fields are nullable, so any left unset are written as JSON null.
 */
namespace GSTRAPI.EWayBill
{
    public class ItemList
    {
        public string productName { get; set; }
        public string productDesc { get; set; }
        public int? hsnCode { get; set; }
        public decimal? quantity { get; set; }
        public string qtyUnit { get; set; }
        public decimal? cgstRate { get; set; }
        public decimal? sgstRate { get; set; }
        public decimal? igstRate { get; set; }
        public decimal? cessRate { get; set; }
        public int? cessNonadvol { get; set; }
        public decimal? taxableAmount { get; set; }
    }
}
