/*
 * Request body for cancelling an e-way bill: the bill number, a reason code and a remark.
 */
namespace GSTRAPI.Models
{
    public class CancelEWayBill
    {
        public Int64 ewbNo { get; set; }
        public int cancelRsnCode { get; set; }
        public string cancelRmrk { get; set; }
    }
}
