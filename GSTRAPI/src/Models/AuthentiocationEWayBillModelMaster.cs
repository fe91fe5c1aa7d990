/*
 * Auth response with a status code and description, an Error block and the token nested in
 * Data.Access_Token.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationEWayBillModelMaster
    {
        public string status_cd { get; set; }
        public string status_desc { get; set; }
        public DataMaster Data { get; set; }
        public Error Error { get; set; }
    }

    public class DataMaster
    {
        public string Access_Token { get; set; }
    }
}
