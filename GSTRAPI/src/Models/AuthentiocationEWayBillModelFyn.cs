/*
 * Auth response shape whose token is nested as Data.accessToken inside DataFyn.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationEWayBillModelFyn
    {
        public DataFyn Data { get; set; }
    }

    public class DataFyn
    {
        public string accessToken { get; set; }
    }
}
