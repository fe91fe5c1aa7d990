/*
 * Declares building a JWT string from user, client and mobile identifiers.
 */
namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface IToken
    {
        string GenerateJwtToken(string userId, string clientId, string mobileNumber);
    }
}
