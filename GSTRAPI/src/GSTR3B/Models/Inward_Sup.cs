/*
 * Holds the isup_details array; GSTR3BService puts one default row in it.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Inward_Sup
    {
        public Isup_Details[] isup_details { get; set; }
    }
}
