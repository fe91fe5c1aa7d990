/*
 * Invoice fields shared by Invoice and InvoiceB2CLAmmended. No attribute skips nulls, so
 * Newtonsoft.Json's default settings write unset values as null.
 */
using System;
using System.Collections.Generic;

namespace GSTRAPI
{
    public class InvoiceBase
    {
        public string inum { get; set; }
        public DateTime? idt { get; set; }
        public decimal? val { get; set; }
        public char? flag { get; set; }
        public string etin { get; set; }
        public decimal? diff_percent { get; set; }
        public List<Item> items { get; set; }
    }

}
