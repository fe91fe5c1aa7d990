/*
 * Auth response shape whose token is nested as Data.Access_Token inside DataSandBox.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationEWayBillModelSandbox
    {
        public DataSandBox Data { get; set; }
    }

    public class DataSandBox
    {
        public string Access_Token { get; set; }
    }

}
