/*
 * An offline-JSON note. nt_dt and rchrg are strings, val is a plain decimal written as 0 when
 * unset, and each entry in itms holds one ItemDetail.
 */
using System.Collections.Generic;

namespace GSTRAPI
{

    public class NoteOfflineJson
    {
        public string ntty { get; set; }
        public string nt_num { get; set; }
        public string nt_dt { get; set; }
        public decimal val { get; set; }
        public string pos { get; set; }
        public string rchrg { get; set; }
        public string inv_typ { get; set; }
        public IEnumerable<ItemGSTR1Json> itms { get; set; }
    }
}
