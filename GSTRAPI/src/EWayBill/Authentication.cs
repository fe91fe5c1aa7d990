/*
 * Request body of user name and password that AuthenicateeWaybill posts to obtain an e-way bill
 * access token.
 */
namespace GSTRAPI.EWayBill
{
    public class Authentication
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
