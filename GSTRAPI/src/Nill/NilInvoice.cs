/*
 * One nil-rated row: the nil, exempt and non-GST amounts for one supply type.
 */
namespace GSTRAPI.Nill
{
    public class NilInvoice
    {
        public decimal nil_amt { get; set; }
        public decimal expt_amt { get; set; }
        public decimal ngsup_amt { get; set; }
        public string sply_ty { get; set; }
    }
}
