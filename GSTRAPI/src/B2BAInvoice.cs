using System.Collections.Generic;

namespace GSTRAPI
{
    /// <summary>
    /// Amended B2B invoices grouped by the counterparty GSTIN in ctin.
    /// </summary>
    public class B2BAInvoice
    {
        //To Attach GSTIN 
        public string ctin { get; set; }

        //To Attach B2BInvoice
        public List<InvoiceB2BAmmended> b2ba { get; set; }

    } //B2BAInvoice
}
