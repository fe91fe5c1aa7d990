/*
 * The five sections of sup_details; GSTR3BService fills all of them except isup_rev, which stays
 * null.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Sup_Details
    {
        public Osup_Nil_Exmp? osup_nil_exmp { get; set; }
        public Osup_Nongst? osup_nongst { get; set; }
        public Osup_Zero? osup_zero { get; set; }
        public Osup_Det? osup_det { get; set; }
        public Isup_Rev? isup_rev { get; set; }
    }
}
