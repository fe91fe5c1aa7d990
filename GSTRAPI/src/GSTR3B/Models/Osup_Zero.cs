/*
 * GSTR3BService sends a new instance, so all three amounts are zero.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Osup_Zero
    {
        public decimal csamt { get; set; }
        public decimal iamt { get; set; }
        public decimal txval { get; set; }
    }
}
