/*
 * Per-pos totals built by GSTR3BService.GetRegisteredTaxDetails; Inter_Sup sends uin_details as an
 * empty array.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Uin_Details
    {
        public string pos { get; set; }
        public decimal txVal { get; set; }
        public decimal iamt { get; set; }
    }
}
