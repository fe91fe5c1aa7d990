/*
 * One row per pos group, built from either B2CS or B2CL invoices.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Unreg_Details
    {
        public string pos { get; set; }
        public decimal txval { get; set; }
        public decimal iamt { get; set; }
    }
}
