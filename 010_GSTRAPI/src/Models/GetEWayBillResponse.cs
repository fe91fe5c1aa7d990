namespace GSTRAPI.Models
{
    /// <summary>
    /// Response for fetching an e-way bill. It has the same status and error fields as the other
    /// e-way bill responses.
    /// </summary>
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
