/*
 * Summary entry labelled by sec_nm, with chksum, seven nullable ttl_ decimals that stay null when
 * absent, and a cpty_sum array of CPTY_SUMModel rows.
 */
namespace GSTRAPI
{
    public class SecSumModel
    {
        public string sec_nm { get; set; }
        public string chksum { get; set; }
        public decimal? ttl_rec { get; set; }
        public decimal? ttl_val { get; set; }
        public decimal? ttl_igst { get; set; }
        public decimal? ttl_cgst { get; set; }
        public decimal? ttl_sgst { get; set; }
        public decimal? ttl_cess { get; set; }
        public decimal? ttl_tax { get; set; }

        public CPTY_SUMModel[] cpty_sum { get; set; }

    }
}
