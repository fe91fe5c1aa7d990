/*
 * Signup request with id, user id, a role, company and client Guids, and password and phone values
 * each paired with a confirmation string; nothing here compares each pair.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.User
{
    public class SignupPost
    {
        public string Id { get; set; }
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
