/*
 * Deserialization shape for an auth response whose token sits under data.accessToken.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationEWayBillModel
    {
        public Data data { get; set; }
    }

    public class Data
    {
        public string accessToken { get; set; }
    }
}
