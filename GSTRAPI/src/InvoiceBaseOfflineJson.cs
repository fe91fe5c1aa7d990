/*
 * Offline-JSON form of InvoiceBase, where idt is a plain string and each item holds one
 * ItemDetail.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class InvoiceBaseOfflineJson
    {
        public string inum { get; set; }
        public string idt { get; set; }
        public decimal? val { get; set; }
        public List<ItemGSTR1Json> itms { get; set; }
    }
}
