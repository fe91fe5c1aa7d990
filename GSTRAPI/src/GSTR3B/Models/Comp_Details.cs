/*
 * Has no properties; GSTR3BService sends comp_details as an empty array of it.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Comp_Details
    {
    }
}
