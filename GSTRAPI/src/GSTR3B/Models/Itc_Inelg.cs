/*
 * Has no properties, so an instance serializes as an empty JSON object.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Itc_Inelg
    {

    }
}
