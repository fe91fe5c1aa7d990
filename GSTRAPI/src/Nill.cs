/*
 * Holds sply_ty entries with three amounts each, named through System.Text.Json attributes. Each
 * name equals its property name, so Newtonsoft.Json, which ignores those attributes, writes the
 * same keys. inv and sply_ty both start non-null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GSTRAPI
{
    public class Gstr1Nil
    {
        [JsonPropertyName("inv")]
        public List<Gstr1NilInvoice> inv { get; set; } = new List<Gstr1NilInvoice>();
    }

    public class Gstr1NilInvoice
    {
        [JsonPropertyName("expt_amt")]
        public decimal expt_amt { get; set; }

        [JsonPropertyName("nil_amt")]
        public decimal nil_amt { get; set; }

        [JsonPropertyName("ngsup_amt")]
        public decimal ngsup_amt { get; set; }

        [JsonPropertyName("sply_ty")]
        public string sply_ty { get; set; } = string.Empty;
    }

}
