/*
 * Deserialization shape for a flat auth response carrying one Access_Token string.
 */
namespace GSTRAPI.Models
{
    public class AuthenticationResponse
    {
        public string Access_Token { get; set; }
    }
}
