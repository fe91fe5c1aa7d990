using System.Collections.Generic;

namespace GSTRAPI
{
    /// <summary>
    /// Amended large B2C invoices grouped by place of supply. The list is serialized under the key
    /// b2c.
    /// </summary>
    public class B2CLAInvoice
    {
        //To Attach POS
        public string pos { get; set; }
        //To Attach InvoiceBase
        public List<InvoiceB2CLAmmended> b2c { get; set; }

    } //B2CLAInvoice
}
