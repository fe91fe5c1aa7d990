/*
 * Has the same members as IAuthenticationAPI, but Authenticate returns the sandbox e-way bill
 * model asynchronously.
 */
using GSTRAPI.Models;
using System.Threading.Tasks;
using GSTRAPI.Nill;

namespace GSTRAPI.Interface
{
    public interface IAuthenticationAPISandbox
    {
        Task<AuthenticationEWayBillModelSandbox> Authenticate();
        Task GenerateOTP();
        Task VerifyOTP();
    }
}
