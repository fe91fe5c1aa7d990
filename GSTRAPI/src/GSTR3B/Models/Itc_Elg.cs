/*
 * Groups the itc_avl and itc_rev arrays with itc_net and itc_inelg; itc_rev may be null.
 */
namespace GSTRAPI.GSTR3B.Models
{
    public class Itc_Elg
    {
        public Itc_Avl[] itc_avl { get; set; }
        public Itc_Rev[]? itc_rev { get; set; }
        public Itc_Net itc_net { get; set; }
        public Itc_Inelg itc_inelg { get; set; }
    }
}
