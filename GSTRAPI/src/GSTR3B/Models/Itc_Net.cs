/*
 * Four decimal amounts, the same as Itc_Avl without its ty member.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Itc_Net
    {
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public decimal camt { get; set; }
        public decimal iamt { get; set; }
    }
}
