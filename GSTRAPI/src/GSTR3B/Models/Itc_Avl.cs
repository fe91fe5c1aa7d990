/*
 * Five decimal amounts for each itc_avl entry; Itc_Rev inherits all of them, ty included.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Itc_Avl
    {
        public decimal samt { get; set; }
        public decimal csamt { get; set; }
        public decimal camt { get; set; }
        public decimal ty { get; set; }
        public decimal iamt { get; set; }
    }
}
