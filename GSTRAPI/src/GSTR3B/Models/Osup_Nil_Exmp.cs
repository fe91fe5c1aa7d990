/*
 * GSTR3BService sets txval to the summed nil and exempt amounts.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Osup_Nil_Exmp
    {
        public decimal txval { get; set; }
    }
}
