/*
 * Flat response shape with one Access_Token string, the same single field as
 * AuthenticationResponse.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationResponseSandbox
    {
        public string Access_Token { get; set; }
    }
}
