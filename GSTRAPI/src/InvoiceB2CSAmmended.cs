/*
 * A flat entry that does not derive from InvoiceBase, so flag and diff_percent are required here,
 * where the base makes them nullable.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class InvoiceB2CSAmmended
    {
        public char flag { get; set; }
        public string sply_ty { get; set; }
        public string typ { get; set; }
        public string etin { get; set; }
        public decimal diff_percent { get; set; }
        public string pos { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes this key as Items, unlike InvoiceBase's items.
        /// </summary>
        public List<Item> Items { get; set; }
    }

}
