/*
 * User update request: new credentials and phone with confirmation fields, the old user id and
 * password, and a role; CompanyId is a string here while SignupPost holds it as a Guid.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.User
{
    public class UpdateUser
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public string PasswordConfirmed { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneNumberConfirmed { get; set; }
        public string UserId { get; set; }
        public string OldUserId { get; set; }
        public string OldPassword { get; set; }
        public string CompanyId { get; set; }
        public Guid ClientId { get; set; }
        public RoleEnum Role { get; set; }
    }
}
