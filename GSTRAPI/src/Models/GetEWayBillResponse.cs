/*
 * Response envelope for fetching one e-way bill: status code and description, alert, info and an
 * Error block, with Data holding the bill's document, party, value, item and vehicle details.
 * VehicleDetail is one vehicle row whose numeric codes sit beside their display names.
 */
namespace GSTRAPI.Models
{
    public class GetEWayBillResponse
    {
        public string status_cd { get; set; }
        public string status_desc { get; set; }
        public string Alert { get; set; }
        public string status { get; set; }
        public Error Error { get; set; }
        public string Info { get; set; }
        public DataInfoGetEWayBillResponse Data { get; set; }
    }
}

namespace GSTRAPI.Models
{
    /// <summary>
    /// One e-way bill as the portal returns it; the print fills its Name fields before the template.
    /// </summary>
    public class DataInfoGetEWayBillResponse
    {
        /// <summary>
        /// The bill number is a 64-bit integer here, while DataInfo and CancelDataInfo hold it as a
        /// string.
        /// </summary>
        public long ewbNo { get; set; }
        public string ewayBillDate { get; set; }
        public string validUpto { get; set; }
        public string status { get; set; }
        public string supplyType { get; set; }
        public string subSupplyType { get; set; }
        public int transactionType { get; set; }
        public string docNo { get; set; }
        public string docDate { get; set; }
        public string fromGstin { get; set; }
        public string fromTrdName { get; set; }
        public string toGstin { get; set; }
        public string toTrdName { get; set; }
        /// <summary>
        /// This is nullable, so an absent total deserializes to null rather than to zero.
        /// </summary>
        public decimal? totInvValue { get; set; }
        public List<EWayBill.ItemList> ItemList { get; set; }
        public List<VehicleDetail> VehiclListDetails { get; set; }
        /// <summary>
        /// Each Name field pairs with the code of the same stem above, for example supplyType with
        /// supplyTypeName.
        /// </summary>
        public string supplyTypeName { get; set; }
        public string subSupplyTypeName { get; set; }
        public string transactionTypeName { get; set; }
        public string Portal { get; set; }
        public string QRCodeImagePath { get; set; }
        public string HSNCodeList { get; set; }
    }

    public class VehicleDetail
    {
        public string vehicleNo { get; set; }
        public string transMode { get; set; }
        public string transModeName { get; set; }
        /// <summary>
        /// This is the numeric state code, and fromStateName holds its text form.
        /// </summary>
        public int fromState { get; set; }
        public string fromStateName { get; set; }
    }
}
