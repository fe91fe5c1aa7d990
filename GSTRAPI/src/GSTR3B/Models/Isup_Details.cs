/*
 * One isup_details row; intra and inter default to zero, and ty defaults to null.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Isup_Details
    {
        public decimal intra { get; set; }
        public string ty { get; set; }
        public decimal inter { get; set; }
    }
}
