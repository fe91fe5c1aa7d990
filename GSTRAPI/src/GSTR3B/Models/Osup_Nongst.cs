/*
 * GSTR3BService sets txval to the summed ngsup_amt of the nil invoices.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Osup_Nongst
    {
        public decimal txval { get; set; }
    }
}
