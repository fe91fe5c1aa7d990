/*
 * Adds oinum and oidt directly to InvoiceBase, so it lacks Invoice's chksum, pos, rchrg and
 * inv_typ.
 */
using System;

namespace GSTRAPI
{
    public class InvoiceB2CLAmmended : InvoiceBase
    {
        public string oinum { get; set; }
        public DateTime? oidt { get; set; }
    }

}
