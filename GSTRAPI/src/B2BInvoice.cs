using System.Collections.Generic;

namespace GSTRAPI
{
    /// <summary>
    /// B2B invoices grouped under one counterparty GSTIN. Property names follow the portal's JSON
    /// keys.
    /// </summary>
    public class B2BInvoice
    {
        //To Attach GSTIN 
        public string ctin { get; set; }

        //To Attach B2BInvoice
        public List<Invoice> b2b { get; set; }

    } //B2BInvoice
}
