/*
 * Holds one pos value and the InvoiceBaseOfflineJson entries listed under it.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class B2CLInvoiceOfflineJson
    {        
        public string pos { get; set; }        
        public List<InvoiceBaseOfflineJson> b2cl { get; set; }

    } //B2CLInvoiceOfflineJson
}
