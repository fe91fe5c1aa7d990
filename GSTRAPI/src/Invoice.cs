/*
 * Extends InvoiceBase with chksum, pos, inv_typ and rchrg, the last being an optional integer.
 */
namespace GSTRAPI
{
    public class Invoice : InvoiceBase
    {
        public string chksum { get; set; }
        public string pos { get; set; }
        public int? rchrg { get; set; }
        public string inv_typ { get; set; }
    }

}
