/*
 * Model class in GSTR1.Models that declares no members.
 */
namespace GSTRAPI.GSTR1.Models
{
    public class Gstr1
    {
    }
}
