/*
 * Describes a single e-way bill for JSON serialization: document details, consignor and consignee
 * addresses and state codes, tax totals, transport details, and an array of ItemList line items.
 * EWayBillUsingFyn and EWayBillUsingMaster post it as the body of their generate requests. Unset
 * numeric properties are nullable, so they serialize as null rather than zero.
 */
using Newtonsoft.Json;

namespace GSTRAPI.EWayBill
{
    public class EWayBill
    {
        public string supplyType { get; set; }
        public string subSupplyType { get; set; }
        public string subSupplyDesc { get; set; }
        public string docType { get; set; }
        public string docNo { get; set; }
        public string docDate { get; set; }
        public string fromGstin { get; set; }
        public string fromTrdName { get; set; }
        public string fromAddr1 { get; set; }
        public string fromAddr2 { get; set; }
        public string fromPlace { get; set; }
        public int? fromPincode { get; set; }
        public int? actFromStateCode { get; set; }
        public int? fromStateCode { get; set; }
        public string toGstin { get; set; }
        public string toTrdName { get; set; }
        public string toAddr1 { get; set; }
        public string toAddr2 { get; set; }
        public string toPlace { get; set; }
        public int? toPincode { get; set; }
        public int? actToStateCode { get; set; }
        public int? toStateCode { get; set; }
        public int? transactionType { get; set; }
        public decimal? otherValue { get; set; }
        public decimal? totalValue { get; set; }
        public decimal? cgstValue { get; set; }
        public decimal? sgstValue { get; set; }
        public decimal? igstValue { get; set; }
        public decimal? cessValue { get; set; }
        public decimal? cessNonAdvolValue { get; set; }
        public decimal? totInvValue { get; set; }
        public string transporterId { get; set; }
        /// <summary>
        /// Marked to be left out of the JSON when null, so a bill without transport details carries
        /// no transport keys. Properties without this attribute are written as explicit nulls.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string transporterName { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string transDocNo { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string transMode { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string transDistance { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string transDocDate { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string vehicleNo { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Othchrg { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string vehicleType { get; set; }
        /// <summary>
        /// Line items, each serialized as an ItemList object.
        /// </summary>
        public ItemList[] itemList { get; set; }
        public string dispatchFromGSTIN { get; set; }
        public string dispatchFromTradeName { get; set; }
        /// <summary>
        /// Only shipToGSTIN among the ship-to pair is dropped when null. shipToTradeName is still
        /// written, as null if unset.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string shipToGSTIN { get; set; }
        public string shipToTradeName { get; set; }
    }
}
