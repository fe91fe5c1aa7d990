/*
 * Authenticate is synchronous here, unlike the other authentication interfaces. There is also an
 * HSN-detail variant that takes an email, user name, password and GST number.
 */
using GSTRAPI.Models;
using System.Threading.Tasks;
using GSTRAPI.Nill;

namespace GSTRAPI.Interface
{
    public interface IAuthenticationAPIMaster
    {
        AuthenticationEWayBillModelMaster Authenticate();
        AuthenticationEWayBillModelMaster AuthenticateForHSNDetail(string email, string userName, string passwword, string gstNumber);
        Task GenerateOTP();
        Task VerifyOTP();
    }
}
