/*
 * Login request holding only a user id and a password.
 */
namespace UnitOfWorkDemo.Core.Models.User
{
    public class LoginWOCPost
    {
        public string UserId { get; set; }
        public string Password { get; set; }
    }
}
