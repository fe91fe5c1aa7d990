/*
 * Five decimal amounts shared by Osup_Det and Isup_Rev, each zero until set.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public  class SupplyDetailBase
    {
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public decimal camt { get; set; }
        public decimal iamt { get; set; }

        public decimal txval { get; set; }
    }
}
