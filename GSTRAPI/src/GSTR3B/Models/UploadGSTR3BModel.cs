/*
 * Top-level upload body built by GSTR3BService. intr_ltfee and itc_elg stay null, and because
 * PostGSTR3B drops null properties they are not sent.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class UploadGSTR3BModel
    {
        public string ret_period { get; set; }
        public Inward_Sup inward_Sup { get; set; }
        public Sup_Details sup_details { get; set; }
        public Intr_LtFee? intr_ltfee { get; set; }
        public Inter_Sup? inter_sup { get; set; }
        public Itc_Elg? itc_elg { get; set; }
        public string gstin { get; set; }
    }
}
