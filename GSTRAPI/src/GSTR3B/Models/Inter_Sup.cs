/*
 * GSTR3BService fills unreg_details and sends comp_details and uin_details as empty arrays.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Inter_Sup
    {
        public Comp_Details[] comp_details { get; set; }
        public Uin_Details[]? uin_details { get; set; }
        public Unreg_Details[] unreg_details { get; set; }
    }
}
