/*
 * Offline-JSON item whose itm_det is a single ItemDetail, not a list as in Item.
 */
namespace GSTRAPI
{
    public class ItemGSTR1Json
    {
        public int num { get; set; }
        public ItemDetail itm_det { get; set; }
    }
}
