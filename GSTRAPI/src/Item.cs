/*
 * One numbered item holding a list of ItemDetail rows.
 */
using System.Collections.Generic;

namespace GSTRAPI
{
    public class Item
    {
        public int num { get; set; }
        public List<ItemDetail> itm_det { get; set; }
    }
}
