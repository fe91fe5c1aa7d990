/*
 * Response to e-way bill generation: status code and description, alert, info, an Error block and
 * Data holding the new bill number, its date and its validity end as strings. Error carries a
 * message, an error code and info, and other responses in this namespace reuse it.
 */
namespace GSTRAPI.Models
{
    public class EWayBillResponse
    {
        public string status_cd { get; set; }
        public string status_desc{get;set;}
        public string Alert { get; set; }
        public string status { get; set; }
        public Error Error { get; set; }
        public string Info { get; set; }
        public DataInfo Data { get; set; }
    }
    public class Error
    {
        public string Message { get; set; }
        public string error_cd { get; set; }
        public string info { get; set; }
    }

    public class DataInfo
    {
        public string EwayBillNo { get; set; }
        public string EwayBillDate { get; set; }
        public string validUpto { get; set; }

    }
}
