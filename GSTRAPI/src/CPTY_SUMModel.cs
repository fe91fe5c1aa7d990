/*
 * Plain record of a ctin, a checksum and totals, where every total is nullable, so an unset figure
 * stays null rather than zero.
 */
namespace GSTRAPI
{
    public class CPTY_SUMModel
    {
        public string ctin { get; set; }
        public string chksum { get; set; }
        public decimal? ttl_rec { get; set; }
        public decimal? ttl_val { get; set; }
        public decimal? ttl_igst { get; set; }
        public decimal? ttl_cgst { get; set; }
        public decimal? ttl_sgst { get; set; }
        public decimal? ttl_cess { get; set; }
        public decimal? ttl_tax { get; set; }
    } //CPTY_SUMModel
}
