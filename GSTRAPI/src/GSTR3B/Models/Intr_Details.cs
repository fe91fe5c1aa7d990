/*
 * Four decimal amounts, each zero until set, held by Intr_LtFee.intr_details.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Intr_Details
    {
        public decimal iamt { get; set; }
        public decimal camt { get; set; }
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
    }
}
