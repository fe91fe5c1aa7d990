/*
 * One HSN summary row of a GSTR-1 return for Newtonsoft.Json. val, iamt, camt and samt are
 * nullable and left out of the output when null. The other numbers are always written, as 0 when
 * unset.
 */
using Newtonsoft.Json;

namespace GSTRAPI
{
    /*
     https://developer.gst.gov.in/apiportal/taxpayer/returns/gstr1#hsn
     */
    public class HSNData
    {
        public int num { get; set; }
        public string hsn_sc { get; set; }
        public string user_desc { get; set; }
        public string desc { get; set; }
        public string uqc { get; set; }
        public decimal qty { get; set; }
        public decimal rt { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? val { get; set; }
        public decimal txval { get; set; }
        [JsonProperty(NullValueHandling=NullValueHandling.Ignore)]
        public decimal? iamt { get; set; }
        [JsonProperty(NullValueHandling= NullValueHandling.Ignore)]
        public decimal? camt { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? samt { get; set; }
        public decimal csamt { get; set; }
        /// <summary>
        /// Carried with the row but skipped by Newtonsoft.Json when both reading and writing.
        /// </summary>
        [JsonIgnore]
        public string ReceiptNumber { get; set; }
    }
}
