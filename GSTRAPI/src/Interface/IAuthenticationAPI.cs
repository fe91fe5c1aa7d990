/*
 * Authenticates asynchronously and returns an e-way bill model, with separate steps to generate
 * and verify an OTP.
 */
using GSTRAPI.Models;
using System.Threading.Tasks;
using GSTRAPI.Nill;

namespace GSTRAPI.Interface
{
    public interface IAuthenticationAPI
    {
        Task<AuthenticationEWayBillModel> Authenticate();
        Task GenerateOTP();
        Task VerifyOTP();
    }
}
