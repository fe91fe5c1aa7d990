/*
 * Response to an e-way bill cancellation: status fields, alert, info and an Error block, with Data
 * holding the cancelled bill number and cancel date as strings.
 */
namespace GSTRAPI.Models
{
    public class CancelEWayBillResponse
    {
        public string status_cd { get; set; }
        public string Alert { get; set; }
        public string status { get; set; }
        public Error Error { get; set; }
        public string Info { get; set; }
        public CancelDataInfo Data { get; set; }
    }

    public class CancelDataInfo
    {
        public string ewayBillNo { get; set; }
        public string cancelDate { get; set; }
    }
}
