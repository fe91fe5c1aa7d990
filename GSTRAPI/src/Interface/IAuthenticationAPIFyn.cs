/*
 * Has the same members as IAuthenticationAPI, but Authenticate returns the Fyn e-way bill model.
 */
using GSTRAPI.Models;
using System.Threading.Tasks;
using GSTRAPI.Nill;

namespace GSTRAPI.Interface
{
    public interface IAuthenticationAPIFyn
    {
        Task<AuthenticationEWayBillModelFyn> Authenticate();
        Task GenerateOTP();
        Task VerifyOTP();
    }
}
