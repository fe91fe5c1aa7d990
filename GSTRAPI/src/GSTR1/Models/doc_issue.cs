/*
 * Maps the documents-issued section of the GSTR-1 JSON. JsonProperty attributes give the JSON key
 * names, such as doc_det, doc_num, docs and net_issue. A doc_issue holds a list of DocDetail
 * entries.
 */
using Newtonsoft.Json;

namespace GSTRAPI.GSTR1.Models
{
    public class doc_issue
    {
        [JsonProperty("doc_det")]
        public System.Collections.Generic.List<DocDetail> DocDetails { get; set; }
    }

    public class DocDetail
    {
        [JsonProperty("doc_num")]
        public int DocNum { get; set; }

        [JsonProperty("docs")]
        public System.Collections.Generic.List<DocInfo> Docs { get; set; }
    }

    /// <summary>
    /// A numbered document series: the From and To numbers with total, cancelled, net issued and
    /// serial counts.
    /// </summary>
    public class DocInfo
    {
        [JsonProperty("cancel")]
        public int Cancel { get; set; }

        [JsonProperty("from")]
        public string From { get; set; }

        [JsonProperty("to")]
        public string To { get; set; }

        [JsonProperty("totnum")]
        public int TotalNum { get; set; }

        [JsonProperty("net_issue")]
        public int NetIssue { get; set; }

        [JsonProperty("num")]
        public int Num { get; set; }
    }
}
