/*
 * Carries a client with its expiry state, remaining days, a token, separate keys for software and
 * mobile, and its companies and users.
 */
using System;
using System.Collections.Generic;
using UnitOfWorkDemo.Core.Models.Company;
using UnitOfWorkDemo.Core.Models.User;

namespace UnitOfWorkDemo.Core.Models.Client
{
    public class ClientDTO
    {
        public Guid Id { get; set; }
        public string MobileNumber { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }

        public string ReferralCode { get; set; }

        /// <summary>
        /// For software it's desktop software and for mobile it's native app
        /// </summary>
        public CommonLib.SoftwareType SoftwareType { get; set; }

        /// <summary>
        /// Nothing here ties this text to the SoftwareType enum above; the two are set separately.
        /// </summary>
        public string SoftwareTypeStr { get; set; }
        public bool IsExpired { get; set; }
		public string token { get; set; }
        public string KeyForSoftware { get; set; }

        public string KeyForMobile { get; set; }

        public int RemainingDays { get; set; }

        /// <summary>
        /// Neither collection has an initializer, so each is null until it is assigned.
        /// </summary>
        public ICollection<CompanyDTO> CompanyDTOs { get; set; }
        public ICollection<UserList> Users { get; set; }
    }
}
