/*
 * Amounts for one item at rate rt. iamt, camt and samt are left out of Newtonsoft.Json output when
 * null, while txval and csamt are always written, as 0 when unset.
 */
using Newtonsoft.Json;

namespace GSTRAPI
{
    public class ItemDetail
    {
        public decimal? rt { get; set; }
        public decimal txval { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? iamt { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? camt { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? samt { get; set; }
        public decimal csamt { get; set; }
    }
}
