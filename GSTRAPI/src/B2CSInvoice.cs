namespace GSTRAPI
{
    /// <summary>
    /// A small B2C summary row that inherits its rate and tax amounts from ItemDetail.
    /// </summary>
    public class B2CSInvoice : ItemDetail
    {
        //To Attach Flag
        public char flag { get; set; }
        //To Attach Supplies Type
        public string sply_ty { get; set; }
        //To Attach Value of Taxable Supply
        public decimal txval { get; set; }
        //To Attach Type
        public string typ { get; set; }
        //ECommerce GSTIN
        public string etin { get; set; }

        /// <summary>
        /// Left at 0 unless it is set. The same holds for the other non-nullable decimals.
        /// </summary>
        public decimal diff_percent { get; set; }

        public string pos { get; set; }

    } //B2CSInvoice
}
