/*
 * Offline-JSON form of the GSTR-1 save payload, mixing Newtonsoft.Json attributes with one
 * System.Text.Json attribute. Under Newtonsoft.Json, b2cl, b2cla, b2cs, b2csa, cdnr and cdnur are
 * left out when null. cdnr and cdnur are also written as null when empty. Every other section is
 * written even when null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using GSTRAPI.GSTR1.Models;
using Newtonsoft.Json;

namespace GSTRAPI
{
    public class SaveGSTR1OfflineJson
    {
        public string fp { get; set; }
        public string gstin { get; set; }
        
        #region Excel-Json-Version-2308

        public string version { get; set; }
        public string hash { get; set; }

        #endregion Excel-Json-Version-2308

        public decimal gt { get; set; }
        public decimal cur_gt { get; set; }
        /// <summary>
        /// Only b2b and b2cl use offline invoice types, while b2bA and b2cla reuse the SaveGSTR1
        /// models.
        /// </summary>
        public List<B2BInvoiceOfflineJson> b2b { get; set; }
        public List<B2BAInvoice> b2bA { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<B2CLInvoiceOfflineJson> b2cl { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<B2CLAInvoice> b2cla { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<B2CSInvoiceForOfflineJSON> b2cs { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<InvoiceB2CSAmmended> b2csa { get; set; }
        /// <summary>
        /// JsonPropertyName is a System.Text.Json attribute, so Newtonsoft.Json writes this as
        /// nilSupply. The nil key there comes from the nil property further down.
        /// </summary>
        [JsonPropertyName("nil")]
        public List<GSTRAPI.Nill.NilSupply> nilSupply { get; set; }
        public Array exp { get; set; }
        public Array expa { get; set; }
        public Array at { get; set; }
        public Array ata { get; set; }
        public Array txpd { get; set; }
        public Array txpda { get; set; }
        /// <summary>
        /// An object with hsn_b2b and hsn_b2c lists, not an Array as in SaveGSTR1.
        /// </summary>
        public HSNDataComplete hsn { get; set; }
        /// <summary>
        /// A null section is skipped; the converter writes an empty one as null, since its name is
        /// already written.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(IgnoreEmptyEnumerableConverter))]
        public Array cdnr { get; set; }
        public Array cdnra { get; set; }
        /// <summary>
        /// A zero-length array here gives "cdnur":null, while a null one leaves no key at all.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(IgnoreEmptyEnumerableConverter))]
        public Array cdnur { get; set; }
        public Array cdnura { get; set; }
        public doc_issue doc_issue { get; set; }
        public Array supeco { get; set; }
        public Array supecoa { get; set; }
        public Array ecom { get; set; }
        public Array ecoma { get; set; }
        public Gstr1Nil nil { get; set; }

    }
}
