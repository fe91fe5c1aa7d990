namespace TelveVex.Tables
{
    /// <summary>
    /// One row of the HSN-wise sales sheet: an HSN code at one rate sold into one state.
    /// </summary>
    public class HSNDetail
    {
        public string HSNNumber { get; set; }
        public decimal Quantity { get; set; }
        public string Unit { get; set; }
        public decimal TaxableValue { get; set; }
        public string GSTRate { get; set; }
        public decimal IGST { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public string State { get; set; }
    }
}
