/*
 * Same five members as Itc_Avl, used for the Itc_Elg.itc_rev entries.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Itc_Rev : Itc_Avl
    {
    }
}
