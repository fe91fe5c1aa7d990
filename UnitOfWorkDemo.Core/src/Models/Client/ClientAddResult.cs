/*
 * Carries a client's id, mobile number, password, name, key, referral code and software type, the
 * last both as an enum and as text; ClientId may be null.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.Client
{
    public class ClientAddResult
    {
        public Guid? ClientId { get; set; }
        public string MobileNumber { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public CommonLib.SoftwareType SoftwareType { get; set; }
        public string SoftwareTypeStr { get; set; }

        public string Key { get; set; }
        public string ReferralCode { get; set; }
    }
}
