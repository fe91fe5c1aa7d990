/*
 * One user entry listing user id, phone number, password and role.
 */
using CommonLib;

namespace UnitOfWorkDemo.Core.Models.User
{
    public class UserList
    {
        public string UserId { get; set; }
        public string PhoneNumber { get; set; }
        public string Password { get; set; }
        public RoleEnum Role { get; set; }
    }
}
