using System.Collections.Generic;

namespace GSTRAPI
{
    /// <summary>
    /// Large B2C invoices grouped by place of supply, in pos.
    /// </summary>
    public class B2CLInvoice
    {
        //To Attach POS
        public string pos { get; set; }
        //To Attach InvoiceBase
        public List<InvoiceBase> b2cl { get; set; }

    } //B2CLInvoice
}
