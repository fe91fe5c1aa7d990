/*
 * An Invoice plus oinum and an optional oidt date.
 */
using System;

namespace GSTRAPI
{
    public class InvoiceB2BAmmended : Invoice
    {
        public string oinum { get; set; }
        public DateTime? oidt { get; set; }
    }
}
