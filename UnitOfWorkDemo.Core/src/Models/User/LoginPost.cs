/*
 * Login request with user id, password, company id and a non-nullable ClientId Guid.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.User
{
    public class LoginPost
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string CompanyId { get; set; }
        public Guid ClientId { get; set; }
    }
}
