/*
 * Holds one ctin value and the InvoiceOfflineJson entries listed under it.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class B2BInvoiceOfflineJson
    {        
        public string ctin { get; set; }
        public List<InvoiceOfflineJson> inv { get; set; }

    } //B2BInvoiceOfflineJson
}
