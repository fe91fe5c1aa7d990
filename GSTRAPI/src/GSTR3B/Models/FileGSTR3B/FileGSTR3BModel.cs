/*
 * Carries UploadGSTR3BModel's fields plus tx_pmt, whose Tx_Pmt holds an optional collection of
 * Tx_Py entries; members marked with ? may be null.
 */
namespace GSTRAPI.GSTR3B.Models.FileGSTR3B
{
    public class FileGSTR3BModel
    {
        public string ret_period { get; set; }
        public Inward_Sup inward_Sup { get; set; }
        public Sup_Details sup_details { get; set; }
        public Intr_LtFee? intr_ltfee { get; set; }
        public Inter_Sup? inter_sup { get; set; }
        public Itc_Elg? itc_elg { get; set; }
        public string gstin { get; set; }
        public Tx_Pmt tx_pmt { get; set; }
    }
}
