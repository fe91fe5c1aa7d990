using System.Collections.Generic;

namespace GSTRAPI
{
    /// <summary>
    /// One credit or debit note issued without a registered counterparty, with its own line items.
    /// </summary>
    public class CDNUR
    {
        //Document No
        public string nt_num { get; set; }
        //Document Date
        public string nt_dt { get; set; }
        //Document Type
        public string ntty { get; set; }
        //Document Value
        public decimal val { get; set; }
        //Type
        public string typ { get; set; }
        //POS
        public string pos { get; set; }
        //Items
        public List<ItemGSTR1Json> itms { get; set; }

    }
}
