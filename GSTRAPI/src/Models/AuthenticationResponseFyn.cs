/*
 * Flat response shape holding one Access_Token string, with the same fields as
 * AuthenticationResponse.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationResponseFyn
    {
        public string Access_Token { get; set; }
    }
}
