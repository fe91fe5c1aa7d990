/*
 * Create-user request like SignupPost but without an Id: password and phone with confirmation
 * fields, user id, company and client Guids and a role.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.User
{
    public class UserPost
    {
        public string Password { get; set; }
        public string PasswordConfirmed { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneNumberConfirmed { get; set; }
        public string UserId { get; set; }
        public Guid CompanyId { get; set; }
        public Guid ClientId { get; set; }
        public RoleEnum Role { get; set; }
    }
}
